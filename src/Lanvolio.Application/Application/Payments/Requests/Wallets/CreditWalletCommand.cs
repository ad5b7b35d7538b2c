/*
 * Credits the calling user's wallet with a stored payment identified by its reference number.
 * Handle checks, in order, that the caller has a wallet, that the payment belongs to the caller,
 * that the payment has not already produced a wallet transaction, and that the provider for its
 * payment channel confirms the amount. It then adds a credit transaction, saves, and publishes
 * WalletCreditedEvent. Any exception is logged and returned as a generic failure.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Models.Payments.Entities;
using Lanvolio.Payments.Application.Services;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Application.Payments.Requests.Wallets
{
    public class CreditWalletCommand : Command
    {
        /// <summary>
        /// Matched together with the caller's id, so a reference that belongs to another user is
        /// rejected as an invalid payment.
        /// </summary>
        public string ReferenceNo { get; set; }

        public class Handler : CommandHandler<CreditWalletCommand>
        {
            private readonly ILanvolioContext _context;
            private readonly ILogger _logger;
            private readonly IPublisher _publisher;
            private readonly IPaymentProviderFactory _paymentProviderFactory;
            private readonly UserIdentity _userIdentity;

            public Handler(ILanvolioContext context, ILogger<CreditWalletCommand> logger, IPublisher publisher, 
                IPaymentProviderFactory paymentProviderFactory, UserIdentity userIdentity)
            {
                _context = context;
                _logger = logger;
                _publisher = publisher;
                _paymentProviderFactory = paymentProviderFactory;
                _userIdentity = userIdentity;
            }

            public override async Task<IResult> Handle(CreditWalletCommand request, CancellationToken cancellationToken)
            {
                try
                {
                    // The wallet comes from the authenticated identity rather than from the
                    // command, so only the caller's own wallet can be credited.
                    var wallet = await _context.Wallets.FirstOrDefaultAsync(d => d.UserId == _userIdentity.UserId);
                    if(wallet == null)
                    {
                        return Result.Failure("Wallet does not exist!");
                    }

                    //get payment
                    var payment = await _context.Payments.FirstOrDefaultAsync(d => d.ReferenceNo == request.ReferenceNo && d.UserId == _userIdentity.UserId);
                    if (payment == null)
                    {
                        return Result.Failure("Invalid payment");
                    }

                    // An existing transaction that points at this payment id means it was already
                    // applied, which keeps one reference from funding the wallet twice through
                    // this handler.
                    if (await _context.WalletTransactions.AnyAsync(d => d.PaymentId == payment.Id))
                    {
                        return Result.Failure("Payment has already been applied");
                    }

                    // The provider is picked by the payment's channel; a null provider ends the
                    // request before anything is written.
                    var provider = _paymentProviderFactory.GetProvider(payment.PaymentChannelId);

                    if (provider == null)
                    {
                        return Result.Failure("Unable to verify the payment");
                    }

                    // Validation uses the stored amount, so the amount credited below is the one
                    // the provider confirmed; for example, a 5000 payment is credited as 5000.
                    if (!await provider.IsPaymentValid(request.ReferenceNo, payment.Amount))
                    {
                        return Result.Failure("Invalid payment record!");
                    }

                    // The wallet row itself is not modified here; the credit exists as this CR
                    // row, whose PaymentId is what the duplicate check above looks for.
                    var trans = new WalletTransaction
                        {
                            Id = Guid.NewGuid(),
                            Amount = payment.Amount,
                            CreatedBy = _userIdentity.UserId,
                            DateCreated = DateTime.UtcNow,
                            DRCR = "CR",
                            Description = $"Wallet funding",
                            Status = RecordStatus.Active,
                            WalletId = wallet.Id,
                            PaymentId = payment.Id
                    };

                    _context.WalletTransactions.Add(trans);

                    var result = await _context.SaveAsync(cancellationToken);
                    // The event is published only after the save reports success, and it receives
                    // the cancellation token.
                    if (result.Item1)
                    {
                        await _publisher.Publish(new WalletCreditedEvent
                        {
                            Command = request,
                            Amount= payment.Amount,
                            DateCredited = DateTime.UtcNow,
                            User = _userIdentity
                        }, cancellationToken);

                        return Result.Success("Wallet credit successfully");
                    }

                    return Result.Failure("Unable to credit account");
                }
                catch(Exception ex)
                {
                    _logger.LogError(ex, ex.ToString());
                    return Result.Failure("An error occured. Please try again");
                }
            }
        }

        /// <summary>
        /// Gives subscribers the original command, the credited amount, the time of crediting and
        /// the acting identity.
        /// </summary>
        public record WalletCreditedEvent : INotification
        {
            public CreditWalletCommand Command { get; init; }
            public decimal Amount { get; init; }
            public DateTime DateCredited { get; init; }
            public UserIdentity User { get; init;}
        }
    }
}
