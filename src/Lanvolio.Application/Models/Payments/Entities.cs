/*
 * A wallet belongs to a user and lists its transactions. Each transaction may point at a payment
 * and carries a DRCR string beside its amount.
 */
using Lanvolio.Payments.Models.Entities;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility.Enums;

namespace Lanvolio.Models.Payments.Entities;

public class Wallet
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public User User { get; set; }
    public RecordStatus Status { get; set; } = RecordStatus.Active;
    public Guid CreatedBy { get; set; }
    public DateTime DateCreated { get; set; }
    public List<WalletTransaction> WalletTransactions { get; set; } = [];
}

public class WalletTransaction
{
    public Guid Id { get; set; }
    public Guid WalletId { get; set; }
    public Wallet Wallet { get; set; }
    /// <summary>
    /// Null when the transaction is not tied to a payment.
    /// </summary>
    public Guid? PaymentId { get; set; }
    public Payment Payment { get; set; }
    public decimal Amount { get; set; }
    public string DRCR { get; set; }
    public string Description { get; set; }
    public RecordStatus Status { get; set; } = RecordStatus.Active;
    public Guid CreatedBy { get; set; }
    public DateTime DateCreated { get; set; }
}
