/*
 * Soft-deletes the calling user's reminder for an event by marking its status Deleted rather than
 * removing the row, and reports success only if the save writes a change.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests;

public  class DeleteEventReminderCommand:ICommand
{
    public Guid EventId { get; set; }
}

public class DeleteEventReminderCommandHandler:ICommandHandler<DeleteEventReminderCommand>
{
    private readonly ILanvolioContext _context;

    private readonly UserIdentity _userIdentity;

    public DeleteEventReminderCommandHandler(ILanvolioContext context, UserIdentity userIdentity)
    {
        _context = context;
        _userIdentity = userIdentity;
    }
    public async Task<IResult> Handle(DeleteEventReminderCommand request, CancellationToken cancellationToken)
    {
        // The match is on event and creator only, not on status, so the first match is taken even
        // if it is already deleted; re-marking it changes nothing, the save can then report zero
        // rows, and the failure below is returned.
        var reminder = await _context.EventReminders.Where(d => d.EventId == request.EventId && d.CreatedBy == _userIdentity.UserId).FirstOrDefaultAsync();

        if (reminder == null)
        {
            return Result.NotFound("Reminder does not exist");
        }

        reminder.Status = RecordStatus.Deleted;
        if (await _context.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success("Reminder deleted successfully");
        }
        return Result.Failure("Unable to remove reminder at this time. Please try again");
    }
}
