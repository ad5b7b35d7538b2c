/*
 * Shapes for payments: the parameters for starting a payment, the result of a ticket purchase with
 * its payment URL, wallet views, and the details shown before paying for an event's tickets.
 */
using Lanvolio.Events.Models.DTO;

namespace Lanvolio.Models.Payments.DTO;

public class PaymentDetailsParam
{
    public decimal Amount { get; set; }
    public string Currency { get; set; }
    public string CustomerEmail { get; set; }
    public string CustomerPhoneNo { get; set; }
    public string CustomerName { get; set; }
    public string RedirectUrl { get; set; }
    public string TransactionRef { get; set; }
    public string ItemInfo { get; set; }
}

public record TicketPurchaseInfo(Guid TicketPurchaseId, string ReferenceNo, string Name, decimal Amount, string PaymentUrl);

public class WalletDetailsDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public decimal Balance { get; set; }
    public List<WalletTransactionDto> Transactions { get; set; }
}

public class WalletTransactionDto
{
    public Guid Id { get; set; }
    public decimal Amount { get; set; }
    public string Description { get; set; }
    public string DrCr { get; set; }
    public DateTime TransactionDate { get; set; }
    public string TransactionRef { get; set; }
}

public class EventPaymentDetailDto
{
    public Guid EventId { get; set; }
    public string Title { get; set; }
    public string Venue { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int TicketCount { get; set; }
    public int MaxTicketPurchase { get; set; }
    /// <summary>
    /// Computed from the two counts. TicketCount 3 with MaxTicketPurchase 4 allows payment, 4 with
    /// 4 does not, and a MaxTicketPurchase of 0 blocks any non-negative count.
    /// </summary>
    public bool IsPaymentAllowed => TicketCount < MaxTicketPurchase;
    public List<TicketTypeDto> TicketTypes { get; set; }
    /// <summary>
    /// One dictionary of string fields per payment provider.
    /// </summary>
    public Dictionary<string, string>[] PaymentProviders { get; set; }
}
