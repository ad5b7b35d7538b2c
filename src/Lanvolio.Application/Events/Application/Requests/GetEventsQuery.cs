/*
 * Carries paged event-listing filters and hands the whole request, with the caller's id, to the
 * GetEventListing extension, which does all filtering and paging.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Application.Repository.Extensions;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Events.Application.Requests;

public  class GetEventsQuery:IPaginatedQuery<PaginatedList<EventDto>>
{
    public Guid? EventId { get; set; }
    public int? CountryId { get; set; }

    public string StateId { get; set; }

    /// <summary>
    /// TownId and LgaId are non-nullable, so an unset value arrives as 0 rather than null, unlike
    /// CountryId.
    /// </summary>
    public int TownId { get; set; }

    public int LgaId { get; set; } 

    public int Page { get; set; }

    public int PageSize { get; set; }

    public Guid? UserId { get; set; }

    public DateTime? StartDate { get; set; }

    public DateTime? EndDate { get; set; }
    public string?  SearchQuery { get; set; }

    public string[]? PersonaIds { get; set; }

    public Models.Enums.EventType? EventType { get; set; }
    
    /// <summary>
    /// The handler adds no checks of its own: it never returns NotFound or a failure, and an empty
    /// page is still a success with an empty message.
    /// </summary>
    public class Handler : IPaginatedQueryHandler<GetEventsQuery, PaginatedList<EventDto>>
    {
        private ILanvolioContext _context;
        private UserIdentity _userIdentity;

        public Handler(ILanvolioContext context, UserIdentity userIdentity)
        {
            _context = context;
            _userIdentity = userIdentity;
        }
        public async Task<IResult<PaginatedList<EventDto>>> Handle(GetEventsQuery request, CancellationToken cancellationToken)
        {
            var data =  await _context.GetEventListing(request, _userIdentity.UserId);
            return Result.Success("", data);
        }
    }
}
