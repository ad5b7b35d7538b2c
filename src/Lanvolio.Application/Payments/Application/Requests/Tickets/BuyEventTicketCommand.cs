/*
 * Carries the buyer's details, target event, ticket type, ticket count, payment channel and
 * attendance flag for a ticket purchase command whose result is a TicketPurchaseInfo.
 */
using Lanvolio.Models.Payments.DTO;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Payments.Application.Requests.Tickets
{
	public class BuyEventTicketCommand : ICommand<TicketPurchaseInfo>
	{
		public Guid EventId { get; set; }

		public string Name { get; set; }

		public string Email { get; set; }

		public string PhoneNo { get; set; }

		public Guid TicketTypeId { get; set; }

		public int TicketCount { get; set; }

		public string PaymentChannelId { get; set; }

		public bool Attending { get; set; }
	}
}
