/*
 * Supplies a payment provider behind IPaymentProvider that reports its name as PayPal and takes an
 * HttpClient through its constructor; its validation and payment-URL methods return tasks that are
 * already completed.
 */
using Lanvolio.Payments.Application.Services;
using Lanvolio.Models.Payments.DTO;
using System.Net.Http;

namespace Lanvolio.Payments.Infrastructure.Services
{
    public class PayPal : IPaymentProvider
    {
        private readonly HttpClient _httpClient;

        public string Name => "PayPal";

        public PayPal(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public Task<bool> IsPaymentValid(string referenceNo, decimal amount) => Task.FromResult(false);

        public Task<string> GetPaymentUrl(PaymentDetailsParam paymentInfo) => Task.FromResult(string.Empty);
    }
}
