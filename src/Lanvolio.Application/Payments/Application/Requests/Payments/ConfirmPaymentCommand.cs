/*
 * Confirms a general payment by reference for the signed-in user. The handler loads the payment
 * and rejects it if it is missing, belongs to another user or is already Confirmed. It then checks
 * the payment with the FlutterWave provider and marks it Confirmed. Because each check returns
 * early, the provider is only called for an unconfirmed payment owned by the caller.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Payments.Application.Services;
using Lanvolio.Payments.Models.Enums;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Payments.Application.Requests.Payments;
public class ConfirmPaymentCommand : ICommand
{
    public string ReferenceNo { get; set; }
}

public class ConfirmPaymentCommandHandler(ILanvolioContext context,
    UserIdentity userIdentity, IPaymentProviderFactory paymentProviderFactory) : ICommandHandler<ConfirmPaymentCommand>
{
    public async Task<IResult> Handle(ConfirmPaymentCommand request, CancellationToken cancellationToken)
    {
        var payment = await context.Payments
            .FirstOrDefaultAsync(d => d.ReferenceNo == request.ReferenceNo);

        if (payment is null)
        {
            return Result.NotFound("Invalid payment");
        }

        // Ownership is compared with the user id from the injected identity, and a mismatch maps
        // to the Forbidden result code rather than a plain failure.
        if (payment.UserId != userIdentity.UserId)
        {
            return Result.Failure("You do not have permission to cancel this payment", ResultCode.Forbidden);
        }

        if (payment.PaymentStatus == PaymentStatus.Confirmed)
        {
            return Result.Failure("Purchase has already been confirmed");
        }

        var isPaymentValid = await paymentProviderFactory.GetProvider("FlutterWave")
            .IsPaymentValid(payment.ReferenceNo, payment.Amount);

        if (!isPaymentValid)
        {
            return Result.Failure("Invalid payment", ResultCode.Failure);
        }

        payment.PaymentStatus = PaymentStatus.Confirmed;

        // A positive count means the status change was persisted, and the success result carries
        // no data.
        if (await context.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success("Payment confirmed successfully", null);
        }

        return Result.Failure("Unable to confirm payment", ResultCode.Failure);
    }
}
