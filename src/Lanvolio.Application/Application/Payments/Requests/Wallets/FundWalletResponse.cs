/*
 * Data record with a payment URL, amount, reference and wallet id.
 */
using System;

namespace Lanvolio.Application.Payments.Requests.Wallets
{
    public record FundWalletResponse
    {
        public string PaymentUrl { get; init; }
        public decimal Amount { get; init; }
        public string Reference { get; init; }
        /// <summary>
        /// Unlike the other properties, WalletId can still be set after construction.
        /// </summary>
        public Guid WalletId { get; set; }
    }
}
