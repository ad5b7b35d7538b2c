/*
 * Bundles a ticket-buying command, a TicketPurchase and a UserIdentity into one immutable record.
 */
using Lanvolio.Models.Payments;
using Lanvolio.Models.Payments.DTO;
using Lanvolio.Payments.Models.Entities;
using Lanvolio.Utility;
using MediatR;

namespace Lanvolio.Payments.Application.Requests.Tickets {
  
  /// <summary>
  /// As an INotification, MediatR's Publish delivers it to every registered handler, including zero
  /// handlers without error.
  /// </summary>
  public record TicketPurchasedEvent(BuyEventTicketCommand Command, TicketPurchase Ticket, UserIdentity User) : INotification;
}
