/*
 * Attaches a reminder to an event for the current user. The handler loads the event by id and
 * rejects it if it is missing or already ended. Otherwise it stores a new reminder with the
 * request's start, interval and stop times and the caller as creator. It returns the reminder's id
 * once the save succeeds.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests;

public class SetEventReminderCommandHandler : ICommandHandler<SetEventReminderCommand, Guid>
{
    private readonly ILanvolioContext _context;
    private readonly UserIdentity _userIdentity;

    public SetEventReminderCommandHandler(ILanvolioContext context, UserIdentity userIdentity)
    {
        _context = context;
        _userIdentity = userIdentity;
    }

    public async Task<IResult<Guid>> Handle(SetEventReminderCommand request, CancellationToken cancellationToken)
    {
        var eventRecord = await _context.Events.FirstOrDefaultAsync(d => d.Id == request.EventId);
        if (eventRecord == null)
            return Result.NotFound<Guid>("Event does not exist");

        // Compares with midnight of the current UTC date, so an event whose EndDate falls anywhere
        // within today still accepts reminders.
        if (eventRecord.EndDate < DateTime.UtcNow.Date)
            return Result.Failure<Guid>("You cannot set reminder for past events");

        var reminder = new EventReminder()
        {
            EventId = request.EventId,
            StartTime = request.StartTime,
            Interval = request.Interval,
            StopTime = request.StopTime,
            CreatedBy = _userIdentity.UserId
        };
        _context.EventReminders.Add(reminder);

        // The id is returned only when the save reports at least one written row; zero rows gives
        // the failure below.
        if (await _context.SaveChangesAsync(cancellationToken) > 0)
            return Result.Success("Reminder set", reminder.Id);

        return Result.Failure<Guid>("Unable to set reminder. Please try again");
    }
} 
