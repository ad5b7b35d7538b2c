/*
 * Records a pending boost purchase for an event centre. The handler refuses when any boost
 * purchase row already exists for that centre. Otherwise it inserts a new row stamped with a
 * tick-based reference number and the current user, and returns that reference on success. The
 * confirm-boost handler later looks purchases up by this reference.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Payments.Application.Requests.HangOuts;

public class BoostEventCenterCommand : ICommand
{
    public Guid EventCentreId { get; set; }

    public int PaymentChannelId { get; set; }

    public decimal Amount { get; set; }
}

public class BoostHangOutLocationCommandHandler(ILanvolioContext context, UserIdentity userIdentity)
    : ICommandHandler<BoostEventCenterCommand>
{
    public async Task<IResult> Handle(BoostEventCenterCommand request, CancellationToken cancellationToken)
    {

        // The check looks at every boost purchase for the centre whatever its status, so any
        // earlier row blocks a new one.
        if (await context.EventCenterBoostPurchases.AnyAsync(d => d.EventCentreId == request.EventCentreId))
        {
            return Result.Failure("You already have a pending boost payment.\nPlease complete the existing payment or cancel to proceed");
        }

        var entity = new Models.Entities.EventCentreBoostPurchase();
        // The reference is the current UTC tick count written as a decimal string.
        entity.ReferenceNo = DateTime.UtcNow.Ticks.ToString();
        entity.Amount = request.Amount;
        entity.PaymentChannelId = request.PaymentChannelId;
        entity.EventCentreId = request.EventCentreId;
        entity.CreatedBy = userIdentity.UserId;

        context.EventCenterBoostPurchases.Add(entity);
        // SaveChangesAsync returns the number of rows written, and zero means the insert was not
        // persisted.
        if (await context.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success("Boost purchase logged successfully", entity.ReferenceNo);
        }

        return Result.Failure("Unable to initiate payment process");
    }
}
