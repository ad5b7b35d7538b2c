using Lanvolio.Models.Events.DTO;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Events.Application.Requests;

/// <summary>
/// Requests insight figures for a single event identified by EventId.
/// </summary>
public class GetEventInsightQuery:IQuery<EventInsightDto>
{
    public Guid EventId { get; }

    public GetEventInsightQuery(Guid eventId)
    {
        EventId = eventId;
    }
}
