/*
 * Confirms an event-centre boost purchase by its reference number. The handler loads the purchase
 * and asks the FlutterWave payment provider whether a payment with that reference and amount is
 * valid. When it is, the handler marks the purchase Confirmed and saves. Each failure returns
 * early with a message and writes nothing.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Payments.Application.Services;
using Lanvolio.Payments.Models.Enums;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Payments.Application.Requests.HangOuts;

public class ConfirmEventCenterBoostPurchaseCommand: ICommand
{
    public string ReferenceNo { get; set; }
}

public class ConfirmEventCenterBoostPurchaseCommandHandler(ILanvolioContext context,
    IPaymentProviderFactory paymentProviderFactory)
    : ICommandHandler<ConfirmEventCenterBoostPurchaseCommand>
{
    public async Task<IResult> Handle(ConfirmEventCenterBoostPurchaseCommand request, CancellationToken cancellationToken)
    {
        var purchase = await context.EventCenterBoostPurchases
                    .FirstOrDefaultAsync(d => d.ReferenceNo == request.ReferenceNo);

        if (purchase is null)
        {
            return Result.Failure("Invalid purchase");
        }

        // The amount checked comes from the stored purchase, not from the request.
        var isPaymentValid = await paymentProviderFactory.GetProvider("FlutterWave")
            .IsPaymentValid(purchase.ReferenceNo, purchase.Amount);


        if (!isPaymentValid)
        {
            return Result.Failure("Invalid transaction reference");
        }

        purchase.PaymentStatus = PaymentStatus.Confirmed;

        // If the purchase was already Confirmed, assigning the same status leaves nothing to save,
        // so SaveChangesAsync returns 0 and the handler reports failure.
        if (await context.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success("Hangout boost payment confirmed successfully");
        }

        return Result.Failure("Failed to confirm payment");
    }
}
