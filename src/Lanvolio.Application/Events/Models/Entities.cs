/*
 * Persisted shapes for events, their tickets, personas, comments, reactions, ratings and
 * reminders, and for event centres with their types. Rows point at each other by Guid key
 * properties, and some also carry navigation lists. Collections start as empty lists and most
 * Status properties start as Active, so a freshly built instance can be added to without null
 * checks and saved with an active status.
 */
using Lanvolio.Events.Models.Enums;
using Lanvolio.Models.Events.Entities;
using Lanvolio.Payments.Models.Entities;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility.Enums;

namespace Lanvolio.Events.Models.Entities;

public enum ReactionType;

/// <summary>
/// Dates and times are held apart: StartDate and EndDate as DateTime, StartTime and StopTime as
/// TimeSpan. The event listing filters only on the dates.
/// </summary>
public class Event
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string ImageUrl { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public TimeSpan StartTime { get; set; }
    public TimeSpan StopTime { get; set; }
    /// <summary>
    /// Null when the event is not linked to a registered centre; the projection passes it on as
    /// VenueId.
    /// </summary>
    public Guid? EventCentreId { get; set; }
    public string Venue { get; set; }
    public string VenueName { get; set; }
    public double? VenueLat { get; set; }
    public double? VenueLng { get; set; }
    public decimal Amount { get; set; }
    public FundingType FundingType { get; set; }
    public EventType EventType { get; set; }
    /// <summary>
    /// A limit that EventPaymentDetailDto copies and compares against its TicketCount.
    /// </summary>
    public int MaxTicketPurchase { get; set; }
    public int MinAge { get; set; }
    public int MaxAge { get; set; }
    public int? AdCoverageTypeId { get; set; }
    public int? AdPaymentTypeId { get; set; }
    public RecordStatus Status { get; set; } = RecordStatus.Active;
    public Guid CreatedBy { get; set; }
    public DateTime DateCreated { get; set; }
    public Guid? ModifiedBy { get; set; }
    public DateTime? DateModified { get; set; }
    /// <summary>
    /// The listing's persona filter keeps an event when any of these rows has a requested
    /// PersonaId.
    /// </summary>
    public List<EventPersona> EventPersonas { get; set; } = [];
    /// <summary>
    /// Projected into EventDto.TicketTypes, together with each ticket type's purchase count.
    /// </summary>
    public List<EventTicket> EventTickets { get; set; } = [];
    public List<TicketPurchase> TicketPurchases { get; set; } = [];
}

public class EventPersona
{
    public Guid Id { get; set; }
    public Guid EventId { get; set; }
    public Guid PersonaId { get; set; }
}

public class EventComment
{
    public Guid Id { get; set; }
    public Guid EventId { get; set; }
    public Guid UserId { get; set; }
    public User User { get; set; }
    public string Comment { get; set; }
    public RecordStatus RecordStatus { get; set; } = RecordStatus.Active;
    public DateTime DateEntered { get; set; }
    public Guid? ModifiedBy { get; set; }
    public DateTime? DateModified { get; set; }
    /// <summary>
    /// Replies to this comment. AddEventCommentCommand appends new replies here instead of adding
    /// them to EventComments directly.
    /// </summary>
    public List<EventComment> PostEventComments { get; set; } = [];
}

/// <summary>
/// One row per user reaction. The summary query groups these by ReactionType within an event and
/// finds the caller's row by EventId and UserId.
/// </summary>
public class EventReaction
{
    public Guid Id { get; set; }
    public Guid EventId { get; set; }
    public Guid UserId { get; set; }
    public ReactionType ReactionType { get; set; }
    public Guid CreatedBy { get; set; }
    public Guid? ModifiedBy { get; set; }
    public DateTime? DateModified { get; set; }
}

public class EventRating
{
    public Guid Id { get; set; }
    public Guid EventId { get; set; }
    public Guid UserId { get; set; }
    public int Rating { get; set; }
    public DateTime DateCreated { get; set; }
}

public class EventReminder
{
    public Guid Id { get; set; }
    public Guid EventId { get; set; }
    public int Interval { get; set; }
    public TimeSpan StartTime { get; set; }
    public TimeSpan StopTime { get; set; }
    public RecordStatus Status { get; set; } = RecordStatus.Active;
    public Guid CreatedBy { get; set; }
}

public class RatingOption
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public int Value { get; set; }
}

public class EventCentre
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Address { get; set; }
    public string ImageUrl { get; set; }
    public int Capacity { get; set; }
    public double? Lat { get; set; }
    public double? Lng { get; set; }
    public Guid CountryId { get; set; }
    public Guid? StateId { get; set; }
    public Guid? LgaId { get; set; }
    public Guid? TownId { get; set; }
    public RecordStatus Status { get; set; } = RecordStatus.Active;
    public Guid CreatedBy { get; set; }
    public DateTime DateCreated { get; set; }
    public Guid? ModifiedBy { get; set; }
    public DateTime? DateModified { get; set; }
    /// <summary>
    /// Links a centre to its types through EventCentreTypeMapping rows, each of which carries the
    /// type as a navigation.
    /// </summary>
    public List<EventCentreTypeMapping> EventCenterTypeMappings { get; set; } = [];
}

public class EventCentreType
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public RecordStatus Status { get; set; } = RecordStatus.Active;
    public Guid CreatedBy { get; set; }
    public DateTime DateCreated { get; set; }
    public Guid? ModifiedBy { get; set; }
    public DateTime? DateModified { get; set; }
}

public class EventCentreTypeMapping
{
    public Guid Id { get; set; }
    public Guid EventCentreId { get; set; }
    public Guid EventCentreTypeId { get; set; }
    public EventCentreType EventCentreType { get; set; }
    public Guid EnteredBy { get; set; }
    public DateTime DateEntered { get; set; }
}

/// <summary>
/// Pairs a centre type with a persona by key only, with no navigation properties.
/// </summary>
public class EventCentreTypePersona
{
    public Guid Id { get; set; }
    public Guid EventCentreTypeId { get; set; }
    public Guid PersonaId { get; set; }
}

public class EventCentreRating
{
    public Guid Id { get; set; }
    public Guid EventCentreId { get; set; }
    public Guid UserId { get; set; }
    public int Rating { get; set; }
    public DateTime DateCreated { get; set; }
}

/// <summary>
/// Holds only its key, as does EventCentreApproval.
/// </summary>
public class EventCentreMedia
{
    public Guid Id { get; set; }
}

public class EventCentreApproval
{
    public Guid Id { get; set; }
}
