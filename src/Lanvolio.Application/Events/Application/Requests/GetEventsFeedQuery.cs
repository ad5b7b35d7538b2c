/*
 * Returns one page of events as EventDto, each shaped for the calling user by SelectEventDto. The
 * nested Handler takes the user Id from UserIdentity and the page settings from the query.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Application.Repository.Extensions;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests;

public class GetEventsFeedQuery:PaginatedQuery<EventDto>
{
  
        private string SearchQuery { get;  set; }

        private Guid[] PersonaIds { get; set; }



        
    /// <summary>
    /// The context is copied into _context, while userIdentity is used directly inside Handle.
    /// </summary>
    public class Handler(ILanvolioContext context, UserIdentity userIdentity) : PaginatedQueryHandler<GetEventsFeedQuery,EventDto>
        {
            private readonly ILanvolioContext _context = context;
            /// <summary>
            /// No filter is applied before paging, so the page is drawn from all events.
            /// </summary>
            public override async Task<PagedResult<EventDto>> Handle(GetEventsFeedQuery request, CancellationToken cancellationToken)
            {
                // AsNoTracking because the rows are only read and projected, never saved.
                var query = _context.Events.AsNoTracking().SelectEventDto(userIdentity.UserId);
                // Page and PageSize come from PaginatedQuery and are passed straight to
                // AsPaginatedList.
                return new PagedResult<EventDto>(await query.AsPaginatedList(request.Page,request.PageSize));
            }
        }
}
