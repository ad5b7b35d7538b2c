/*
 * Records one user's numeric rating for an event centre. The value must equal the Value of some
 * stored rating option, so that table defines the scale. For example, if the options hold 1 to 5,
 * a request with 6 fails. A user may rate a given centre at most once per UTC calendar day.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.Requests;
using Lanvolio.Utility.DTO.Results;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests.Ratings
{
    public class RateEventCenterCommand : ICommand
    {
        public Guid EventCenterId { get; set; }

        public int Rating { get; set; }
    }

    public class RateEventCenterCommandHandler : ICommandHandler<RateEventCenterCommand>
    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;

        public RateEventCenterCommandHandler(ILanvolioContext context, UserIdentity userIdentity)
        {
            _context = context;
            _userIdentity = userIdentity;
        }
        public async Task<IResult> Handle(RateEventCenterCommand request, CancellationToken cancellationToken)
        {
            // The rating value is checked first, so an invalid value is rejected before any
            // duplicate check runs.
            if (!await _context.RatingOptions.AnyAsync(d => d.Value == request.Rating, cancellationToken))
            {
                return Result.Failure("Invalid rating value");
            }

            // validate if user has already rated on the same date
            if (await _context.EventCenterRatings.AnyAsync(d => d.UserId == _userIdentity.UserId
                                                                && d.EventCentreId == request.EventCenterId && d.DateCreated.Date == DateTime.UtcNow.Date))
            {
                return Result.Failure("You have already rated this hangout");
            }

            // DateCreated is stored as UTC so that the same-day check above compares like with
            // like.
            var rating = new EventCentreRating
            {
                EventCentreId = request.EventCenterId,
                Rating = request.Rating,
                DateCreated = DateTime.UtcNow,
                UserId = _userIdentity.UserId
            };

            _context.EventCenterRatings.Add(rating);

            // SaveChangesAsync returns the number of rows written, and zero is treated as failure.
            if ((await _context.SaveChangesAsync(cancellationToken) > 0))
            {
                return Result.Success("Rating successful");
            }

            return Result.Failure("Failed to rate hangout location!");
        }
    }
}
