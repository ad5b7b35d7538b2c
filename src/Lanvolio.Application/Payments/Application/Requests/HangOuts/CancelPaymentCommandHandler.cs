/*
 * Cancels a payment for the signed-in user. The checks run in a fixed order: the payment must
 * exist, belong to the caller, and not be confirmed. Only then is its status set to Cancelled and
 * saved.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Payments.Models.Enums;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Payments.Application.Requests.HangOuts;


/// <summary>
/// UserIdentity supplies the caller's user id, which is compared with the payment's owner.
/// </summary>
public class CancelPaymentCommandHandler: ICommandHandler<CancelPaymentCommand>
{
    private readonly UserIdentity _userIdentity;
    private readonly ILanvolioContext _context;

    public CancelPaymentCommandHandler(
        UserIdentity userIdentity,
        ILanvolioContext context)
    {
        _userIdentity = userIdentity;
        _context = context;
    }
    public async Task<IResult> Handle(CancelPaymentCommand request, CancellationToken cancellationToken)
    {
        var payment = await _context.Payments.FirstOrDefaultAsync(d => d.Id == request.PaymentId);

        if (payment == null)
        {
            return Result.NotFound("Invalid payment entry");
        }

        // Existence is checked first, so an unknown id gives not-found. Another user's payment
        // gives a Forbidden failure, with nothing changed.
        if (payment.UserId != _userIdentity.UserId)
        {
            return Result.Failure("You do not have permission to cancel this payment", ResultCode.Forbidden);
        }

        // Only Confirmed blocks cancellation, so any other status goes on to be set to Cancelled.
        if (payment.PaymentStatus == PaymentStatus.Confirmed)
        {
            return Result.Failure("Payment has already been confirmed");
        }

        payment.PaymentStatus = PaymentStatus.Cancelled;

        // A count above zero means the status change was written. A save that writes no rows gives
        // the failure result.
        if (await _context.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success("Payment cancelled successsful");
        }

        return Result.Failure("Unable to cancel payment");
    }
}
