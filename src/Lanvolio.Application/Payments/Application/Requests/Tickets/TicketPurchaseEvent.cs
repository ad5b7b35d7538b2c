/*
 * Wraps a single TicketPurchaseInfo in an immutable record that compares by value.
 */
using Lanvolio.Models.Payments.DTO;
namespace Lanvolio.Payments.Application.Requests.Tickets {
  public record TicketPurchaseEvent(TicketPurchaseInfo purchaseInfo);
}
