/*
 * Read shapes for events and related lookups. The SelectEventDto projection fills EventDto and its
 * TicketTypeDto list. The other classes are flat records for personas, event centres with their
 * types, and rating options.
 */
using Lanvolio.Events.Models.Enums;
using Lanvolio.Utility.Enums;

namespace Lanvolio.Events.Models.DTO;

public class EventDto
{
    public Guid Id { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string ImageUrl { get; set; }
    public string Venue { get; set; }
    public string VenueName { get; set; }
    /// <summary>
    /// Taken from the event's EventCentreId; null when the event is not linked to a centre.
    /// </summary>
    public Guid? VenueId { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public EventType EventType { get; set; }
    public decimal Amount { get; set; }
    public int MaxTicketPurchase { get; set; }
    public RecordStatus Status { get; set; }
    public Guid UserId { get; set; }
    /// <summary>
    /// True only when the viewer's id passed to the projection equals UserId.
    /// </summary>
    public bool IsOwner { get; set; }
    public List<TicketTypeDto> TicketTypes { get; set; }
}

public class TicketTypeDto
{
    public Guid Id { get; set; }
    public Guid EventId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public decimal Amount { get; set; }
    public int Quantity { get; set; }
    /// <summary>
    /// Number of purchase records for this ticket type, not the sum of the tickets within them.
    /// </summary>
    public int PurchaseCount { get; set; }
}

public class PersonaDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
}

public class EventCenterDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public Guid CountryId { get; set; }
    public Guid? StateId { get; set; }
    public Guid? LgaId { get; set; }
    public Guid? TownId { get; set; }
    public EventCenterTypeDto[] EventCenterTypes { get; set; }
}

public class EventCenterTypeDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
}

public class RatingOptionDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    /// <summary>
    /// Named RatingValue here, while the RatingOption entity calls it Value.
    /// </summary>
    public int RatingValue { get; set; }
}
