/*
 * Carries the input for creating an event: descriptive text, venue and location ids, start and end
 * dates, funding, an uploaded image, personas, ticket types and contacts. CreateEventCommand adds
 * age bounds and marks the request as a command that yields an EventDto.
 */
using Lanvolio.Events.Models.DTO;
using Lanvolio.Events.Models.Enums;
using Lanvolio.Utility.Requests;
using Microsoft.AspNetCore.Http;

namespace Lanvolio.Events.Application.Requests;

public abstract class CreateEventRequest
{
    public string Title { get; set; }
    public string Description { get; set; }
    public string Venue { get; set; }
    public Guid? VenueId { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
	/// <summary>
	/// Set to TicketSell unless the caller supplies another value.
	/// </summary>
	public EventType EventType { get; set; } = EventType.TicketSell;
    public FundingType FundingType { get; set; }
    public decimal Amount { get; set; }
    public IFormFile Image { get; set; }
    public Guid[] Personas { get; set; }
    public EventTicketType[] TicketTypes { get; set; }
    public string[] ContactList { get; set; }
    public Guid? StateId { get; set; }
    public Guid? CityId { get; set; }
    public Guid? LgaId { get; set; }
    public int NumberOfTickets { get; set; }
    public int? AdCoverageTypeId { get; set; }
    public int? AdPaymentTypeId { get; set; }
    /// <summary>
    /// Each ticket type has its own price and description.
    /// </summary>
    public class EventTicketType
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
    }
}

public class CreateEventCommand : CreateEventRequest, ICommand<EventDto>
{
    /// <summary>
    /// Only code in this assembly can assign MinAge and MaxAge.
    /// </summary>
    public int MinAge { get; internal set; }
    public int MaxAge { get; internal set; }
}
