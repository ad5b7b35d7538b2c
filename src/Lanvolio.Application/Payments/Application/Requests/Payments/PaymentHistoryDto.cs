/*
 * Flat view of one past payment with its amount, date, description and reference number.
 */
namespace Lanvolio.Payments.Application.Requests.Payments;

public class PaymentHistoryDto
{
    public Guid Id { get; set; }
    public decimal Amount { get; set; }
    public DateTime DatePaid { get; set; }
    public string Description { get; set; }
    public string ReferenceNo { get; set; }
}
