/*
 * Turns a provider name into the IPaymentProvider registered under that key; an unknown name makes
 * GetRequiredKeyedService throw instead of returning null.
 */
using Lanvolio.Payments.Application.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvolio.Payments.Infrastructure.Services;

public class PaymentProviderFactory : IPaymentProviderFactory
{
    private readonly IServiceProvider _serviceProvider;

    public PaymentProviderFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public IPaymentProvider GetProvider(string paymentProvider) 
        => _serviceProvider.GetRequiredKeyedService<IPaymentProvider>(paymentProvider);
}
