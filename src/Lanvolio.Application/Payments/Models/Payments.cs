/*
 * Payment-side enums and entities. A Payment records a user's amount, reference, channel and
 * PaymentStatus. A TicketPurchase ties together an event, one of its ticket types, the buyer's
 * contact details, a ticket count and a Payment. Payment providers keep their settings as Field
 * and Value rows in PaymentProviderConfiguration.
 */
using Lanvolio.Payments.Models.Enums;
using Lanvolio.Utility.Enums;

namespace Lanvolio.Payments.Models.Enums
{
    public enum PaymentStatus
    {
        Pending,
        Success,
        /// <summary>
        /// Confirmed shares the value of Success, so the two cannot be told apart once stored or
        /// compared.
        /// </summary>
        Confirmed = Success,
        Cancelled
    }
}

namespace Lanvolio.Payments.Models.Entities
{
    public class Payment
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public decimal Amount { get; set; }
        public string ReferenceNo { get; set; }
        public string Narration { get; set; }
        /// <summary>
        /// Held as a string here, while EventCentreBoostPurchase holds its PaymentChannelId as an
        /// int.
        /// </summary>
        public string PaymentChannelId { get; set; }
        public PaymentStatus PaymentStatus { get; set; }
        public RecordStatus Status { get; set; } = RecordStatus.Active;
        public DateTime DateEntered { get; set; }
    }

    public class PaymentProvider
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class PaymentProviderConfiguration
    {
        public Guid Id { get; set; }
        public Guid PaymentProviderId { get; set; }
        public PaymentProvider PaymentProvider { get; set; }
        public string Field { get; set; }
        public string Value { get; set; }
    }

    public class TicketPurchase
    {
        public Guid Id { get; set; }
        public Guid EventId { get; set; }
        public Guid EventTicketId { get; set; }
        public Guid UserId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// The ticket type's name is stored on the purchase itself, beside its EventTicketId.
        /// </summary>
        public string TicketTypeName { get; set; }
        public int TicketCount { get; set; }
        public decimal Amount { get; set; }
        public Guid PaymentId { get; set; }
        public Payment Payment { get; set; }
    }

    public class EventCentreBoostPurchase
    {
        public Guid Id { get; set; }
        public Guid EventCentreId { get; set; }
        public string ReferenceNo { get; set; }
        public decimal Amount { get; set; }
        public int PaymentChannelId { get; set; }
        public PaymentStatus PaymentStatus { get; set; }
        public Guid CreatedBy { get; set; }
    }

    public class EventAdvertPaymentType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Amount { get; set; }
    }

    public class EventAdvertCoverageType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
