/*
 * Abstracts a payment gateway that validates a payment by reference and amount and builds a
 * payment URL, with a factory choosing a provider by name.
 */
using System.Threading.Tasks;
using Lanvolio.Models.Payments.DTO;

namespace Lanvolio.Payments.Application.Services
{
    public interface IPaymentProvider
    {
        string Name { get; }
        Task<bool> IsPaymentValid(string referenceNo, decimal amount);
        Task<string> GetPaymentUrl(PaymentDetailsParam  paymentInfo);
    }

    public interface IPaymentProviderFactory
    {
        IPaymentProvider GetProvider(string paymentProvider);
    }
}
