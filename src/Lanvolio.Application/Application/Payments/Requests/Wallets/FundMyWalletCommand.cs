/*
 * Starts a wallet top-up for the signed-in user: it finds or creates their wallet, asks a payment
 * provider for a checkout URL, then stores a pending payment and returns the URL with the wallet
 * and reference. The steps run in a fixed order (wallet, provider, user details, payment link,
 * payment record), and each failed check returns a failure result early. One generated reference
 * is sent to the provider and stored on the payment record, so both carry the same value. Any
 * exception is logged and turned into a failure result rather than thrown to the caller.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Models.Payments.DTO;
using Lanvolio.Models.Payments.Entities;
using Lanvolio.Payments.Application.Services;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvolio.Application.Payments.Requests.Wallets
{
    public class FundMyWalletCommand : Command<FundWalletResponse>
    {
        /// <summary>
        /// Used unchanged as the provider charge amount, the stored payment amount and the response
        /// amount.
        /// </summary>
        public decimal Amount { get; set; }


        public class Handler : CommandHandler<FundMyWalletCommand, FundWalletResponse>
        {
            private readonly ILanvolioContext _context;
            private readonly ILogger _logger;
            /// <summary>
            /// Its UserId scopes the wallet lookup, the user query, and the owner of any wallet or
            /// payment created here.
            /// </summary>
            private readonly UserIdentity _userIdentity;
            private readonly IPaymentProviderFactory _paymentProviderFactory;

            public Handler(ILogger<FundMyWalletCommand> logger, ILanvolioContext context, UserIdentity userIdentity, IPaymentProviderFactory paymentProviderFactory)
            {
                _logger = logger;
                _context = context;
                _userIdentity = userIdentity;
                _paymentProviderFactory = paymentProviderFactory;
            }

            public override async Task<IResult<FundWalletResponse>> Handle(FundMyWalletCommand request, CancellationToken cancellationToken)
            {
                try
                {
                    //where user has no wallet
                    var wallet = await _context.Wallets.FirstOrDefaultAsync(d => d.UserId == _userIdentity.UserId);
                    // A first-time funder gets a wallet saved at once, so wallet.Id exists for the
                    // response. This save is separate from the payment save below, so the wallet
                    // remains even if a later step returns failure.
                    if(wallet is null)
                    {
                        //then create wallet for the user
                        wallet = new Wallet()
                        {
                            Id = Guid.NewGuid(),
                            UserId = _userIdentity.UserId,
                            DateCreated = DateTime.UtcNow,
                            Status = Utility.Enums.RecordStatus.Active,
                            CreatedBy = _userIdentity.UserId,
                        };

                        _context.Wallets.Add(wallet);
                        await _context.SaveChangesAsync();
                    }
                    // The provider is picked by a fixed key, and the same key is stored later as
                    // PaymentChannelId; a null provider ends the request before anything else is
                    // saved.
                    var paymentProvider = _paymentProviderFactory.GetProvider("FlutterWave");

                    if (paymentProvider is null)
                        return Result.Failure<FundWalletResponse>("Unable to initiate the fund wallet process. Please try again");

                    // A fresh GUID string serves as the transaction reference for both the
                    // provider request and the stored payment.
                    var reference = Guid.NewGuid().ToString();

                    // Only an active user matches, and only email, phone and a name joined with
                    // one space are read, e.g. first "A" and last "B" give "A B".
                    var userDetails = await _context.Users.Where(s => s.Id == _userIdentity.UserId && s.Status == Utility.Enums.RecordStatus.Active).Select(s => new
                    {
                        Email = s.Email,
                        PhoneNo = s.PhoneNo,
                        FullName = s.FirstName + " " + s.LastName
                    }).FirstOrDefaultAsync();

                    if (userDetails is null)
                        return Result.Failure<FundWalletResponse>("Something went wrong!");

                    var paymentLink = await paymentProvider.GetPaymentUrl(new PaymentDetailsParam()
                    {
                        Amount = request.Amount,
                        Currency = "NGN",
                        CustomerEmail = userDetails.Email,
                        CustomerPhoneNo = userDetails.PhoneNo,
                        CustomerName = userDetails.FullName,
                        RedirectUrl = "https://wallet-shop.example/fund-wallet",
                        TransactionRef = reference
                    });

                    // A null or empty link ends the request, so no pending payment is recorded
                    // without a URL.
                    if (string.IsNullOrEmpty(paymentLink))
                        return Result.Failure<FundWalletResponse>("Unable to initiate payment");

                    // The record starts as Pending with the shared reference and stays that way in
                    // this handler.
                    var paymentRecord = new Lanvolio.Payments.Models.Entities.Payment()
                    {
                        Amount = request.Amount,
                        Id = Guid.NewGuid(),
                        Narration = "Wallet funding",   
                        DateEntered = DateTime.UtcNow,
                        ReferenceNo = reference,
                        PaymentStatus = Lanvolio.Payments.Models.Enums.PaymentStatus.Pending,
                        UserId = _userIdentity.UserId,
                        PaymentChannelId = "FlutterWave",
                    };

                    _context.Payments.Add(paymentRecord);
                    // The first item of the returned tuple is treated as the success flag; this is
                    // the only save that receives the cancellation token.
                    if ((await _context.SaveAsync(cancellationToken)).Item1)
                    {
                        // WalletId comes from the wallet either found or just created above.
                        return Result.Success("Wallet funding intiated successfully", new FundWalletResponse()
                        {
                            PaymentUrl = paymentLink,
                            Amount = request.Amount,
                            Reference = paymentRecord.ReferenceNo,
                            WalletId = wallet.Id,

                        });
                    }
                    return Result.Failure<FundWalletResponse>("Unable to intiate wallet funding. Please try again");

                }
                catch(Exception e)
                {
                    // The whole exception, stack trace included, is logged as the message text.
                    _logger.LogError(e, e.ToString());
                    return Result.Failure<FundWalletResponse>("An error occured while initiating the wallet funding!");
                }
            }
        }
    }
}
