/*
 * Cancels an event by setting its status to Cancelled rather than deleting the row, after checking
 * that the event exists and that the caller may change it. The nested Handler receives the
 * caller's identity, the data context, a logger and a MediatR publisher through its constructor.
 * After a successful save it publishes a cancellation notification. Any exception is logged and
 * returned as a generic failure result.
 */
using Microsoft.AspNetCore.Mvc;
using Lanvolio.Utility;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Lanvolio.Events.Models.Entities;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using MediatR;
using Lanvolio.Application.Repository;

namespace Lanvolio.Events.Application.Requests.Events
{
    public class CancelEventCommand : Command
    {
        public Guid EventId { get; set; }
        public string Reason { get; set; }
        public string Remark { get; set; }
        public class Handler : CommandHandler<CancelEventCommand>
        {
            private readonly ILanvolioContext _context;
            private readonly UserIdentity _userIdentity;
            private readonly ILogger _logger;
            private readonly IPublisher _publisher;

            public Handler(UserIdentity userIdentity, ILanvolioContext context, ILogger<CancelEventCommand> logger, IPublisher publisher)
            {
                _userIdentity = userIdentity;
                _context = context;
                _logger = logger;
                _publisher = publisher;
            }

            public override async Task<IResult> Handle(CancelEventCommand request, CancellationToken cancellationToken)
            {
                try
                {
                    var evt = await _context.Events.FirstOrDefaultAsync(d => d.Id == request.EventId);

                    if (evt == null)
                    {
                        return NotFound("Event does not exist");
                    }

                    // Owners may cancel any event; any other user may cancel only an event whose
                    // UserId matches their own.
                    if (_userIdentity.UserType != UserType.Owner && evt.UserId != _userIdentity.UserId)
                    {
                        return NoPermission("You do not have permission to delete this event!");
                    }

                    // The audit fields are set in the same save as the status change, so both are
                    // stored together.
                    evt.Status = RecordStatus.Cancelled;
                    evt.ModifiedBy = _userIdentity.UserId;
                    evt.DateModified = DateTime.UtcNow;

                    // Item1 of the returned tuple is the success flag that the check below relies
                    // on.
                    var saveRes = await _context.SaveAsync(cancellationToken);

                    if (saveRes.Item1)
                    {
                        // Publishing comes after a successful save, so subscribers only hear about
                        // cancellations that were stored, and they receive the updated entity.
                        await _publisher.Publish(new EventCancelledEvent(request, DateTime.UtcNow, _userIdentity, evt), cancellationToken);
                        return Result.Success("Event cancelled successfully");
                    }

                    return Result.Failure("Unable to cancel event at this time. Please try again");

                }
                catch (Exception e)
                {
                    // The catch also covers the publish step, so a publish failure returns Failure
                    // even though the cancellation was already saved.
                    _logger.LogError(e, e.ToString());
                    return Result.Failure("Oops. An error occured. Please try again");
                }
            }
        }
    }
}
