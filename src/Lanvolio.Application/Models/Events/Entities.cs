/*
 * EventTicket is one priced ticket type of an event with a quantity. The event projection counts
 * its purchase rows.
 */
using Lanvolio.Events.Models.Entities;
using Lanvolio.Payments.Models.Entities;

namespace Lanvolio.Models.Events.Entities;

public enum GenericStatus
{
    /// <summary>
    /// The only member, so an unset GenericStatus already reads as Active.
    /// </summary>
    Active
}

public class EventTicket
{
    public Guid Id { get; set; }
    public Guid EventId { get; set; }
    public Event Event { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public decimal Amount { get; set; }
    public int Quantity { get; set; }
    public GenericStatus Status { get; set; }
    public Guid CreatedBy { get; set; }
    public DateTime DateCreated { get; set; }
    public Guid? ModifiedBy { get; set; }
    public DateTime? DateModified { get; set; }
    public List<TicketPurchase> TicketPurchases { get; set; } = [];
}
