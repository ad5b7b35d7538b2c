/*
 * Returns one event as an EventDto for the calling user, loaded through the shared GetEventDetails
 * extension that the create handler also uses to build its response.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Application.Repository.Extensions;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Events.Application.Requests;

public  class GetEventDetailsQuery:IQuery<EventDto>
{
    public Guid EventId { get; }

    public GetEventDetailsQuery(Guid eventId)
    {
        EventId = eventId;
    }

    public class Handler : IQueryHandler<GetEventDetailsQuery, EventDto>
    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;

        public Handler(ILanvolioContext context, UserIdentity userIdentity)
        {
            _context = context;
            _userIdentity = userIdentity;
        }
        public async Task<IResult<EventDto>> Handle(GetEventDetailsQuery request, CancellationToken cancellationToken)
        {
            var evt =  await _context.GetEventDetails(request.EventId, _userIdentity.UserId);
             
                // A null result from GetEventDetails becomes NotFound with the requested id in the
                // message, and a found event succeeds with an empty message.
                if (evt == null)
                    return Result.NotFound<EventDto>($"Event with Id {request.EventId} not found");
                return Result.Success("", evt);

        }
    }

}
