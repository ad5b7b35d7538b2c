/*
 * Records a user's rating of an event, but only after the event has ended. The checks run in a
 * fixed order: the event exists, it has ended, the value matches a stored rating option, and the
 * user has not rated this event before. Unlike centre ratings, this allows one rating per user per
 * event for all time.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.Requests;
using Lanvolio.Utility.DTO.Results;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests.Ratings
{
    public class RateEventCommand : ICommand
    {
        public Guid EventId { get; set; }

        public int Rating { get; set; }
    }

    public class RateEventCommandHandler : ICommandHandler<RateEventCommand>
    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;

        public RateEventCommandHandler(ILanvolioContext context, UserIdentity userIdentity)
        {
            _context = context;
            _userIdentity = userIdentity;
        }
        public async Task<IResult> Handle(RateEventCommand request, CancellationToken cancellationToken)
        {
            var eventObj = await _context.Events.FirstOrDefaultAsync(d => d.Id == request.EventId);

            if (eventObj is null)
            {
                return Result.NotFound("Event not found!");
            }

            // Only an EndDate strictly later than the current UTC time is rejected, so an event
            // ending exactly now can be rated.
            if (eventObj.EndDate > DateTime.UtcNow)
            {
                return Result.Failure("Invalid attempt to rate event when not ended");
            }

            if (!await _context.RatingOptions.AnyAsync(d => d.Value == request.Rating, cancellationToken))
            {
                return Result.Failure("Invalid rating value");
            }

            // There is no date condition here, so any earlier rating by this user blocks every
            // later attempt.
            if (await _context.EventRatings.AnyAsync(d => d.UserId == _userIdentity.UserId && d.EventId == request.EventId))
            {
                return Result.Failure("You have already rated this event");
            }

            var rating = new EventRating
            {
                EventId = request.EventId,
                UserId = _userIdentity.UserId,
                Rating = request.Rating,
                DateCreated = DateTime.UtcNow
            };

            _context.EventRatings.Add(rating);

            // A result of zero written rows is reported as failure, even though no exception was
            // thrown.
            if ((await _context.SaveChangesAsync(cancellationToken) > 0))
            {
                return Result.Success("Rating successful");
            }

            return Result.Failure("Unable to rate event at this time");
        }
    }
}
