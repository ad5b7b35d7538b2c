/*
 * Confirms a ticket purchase using the reference number of its linked payment. The handler loads
 * the purchase together with its payment and lets only a Pending payment proceed. It then checks
 * the payment with the FlutterWave provider and marks it Confirmed. Each failed step returns a
 * Failure result and saves nothing.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Payments.Application.Services;
using Lanvolio.Payments.Models.Enums;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Payments.Application.Requests.Tickets;

public class ConfirmTicketPurchaseCommand : ICommand
{
    public string ReferenceNo { get; set; }
}

public class ConfirmTicketPurchaseCommandHandler(ILanvolioContext context,
    IPaymentProviderFactory paymentProviderFactory,
    IPublisher publisher)
    : ICommandHandler<ConfirmTicketPurchaseCommand>
{

    public async Task<IResult> Handle(ConfirmTicketPurchaseCommand request, CancellationToken cancellationToken)
    {
        // Include loads the Payment navigation so its status and amount can be read and changed on
        // the tracked entity, and the lookup matches on the payment's reference, not on a purchase
        // field.
        var purchase = await context.TicketPurchases
            .Include(d => d.Payment)
            .FirstOrDefaultAsync(d => d.Payment.ReferenceNo == request.ReferenceNo);

        if (purchase is null)
        {
            return Result.Failure("Invalid ticket purchase", ResultCode.Failure);
        }

        // Only a Pending payment proceeds, so a Confirmed payment or one in any other status is
        // rejected before the provider is called.
        if (purchase.Payment.PaymentStatus != PaymentStatus.Pending)
        {
            return Result.Failure("Invalid action. Please try again", ResultCode.Failure);
        }

        var isPaymentValid = await paymentProviderFactory.GetProvider("FlutterWave")
            .IsPaymentValid(purchase.Payment.ReferenceNo, purchase.Payment.Amount);
            

        if (!isPaymentValid)
        {
            return Result.Failure("Invalid payment entry", ResultCode.Failure);
        }

        // The status change is made on the payment row, not the purchase, and SaveChangesAsync
        // persists it.
        purchase.Payment.PaymentStatus = PaymentStatus.Confirmed;

        if (await context.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success("Payment successful", null);
        }

        return Result.Failure("Unable to validate payment", ResultCode.Failure);
    }
}
