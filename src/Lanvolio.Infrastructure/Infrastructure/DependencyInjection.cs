/*
 * Registers everything the infrastructure layer provides in one extension call, after the
 * application services: identity, file and notification services, the database context bound to
 * ILanvolioContext, the payment providers, the provider factory and the token service.
 */
using Lanvolio.Application;
using Lanvolio.Application.Repository;
using Lanvolio.Infrastructure.Repository;
using Lanvolio.Payments.Application.Services;
using Lanvolio.Payments.Infrastructure.Services;
using Lanvolio.Users.Application.Services;
using Lanvolio.Users.Infrastructure.Authentication;
using Lanvolio.Utility;
using Lanvolio.Utility.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Lanvolio.Infrastructure;

public static class DependencyInjection
{
    public static IServiceCollection AddInfrastructure(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddApplication(configuration);
        services.AddUserIdentity();

        services.AddFileService(configuration);
        services.AddNotificationService(configuration);
        services.AddDb<ILanvolioContext, LanvolioContext>(configuration);

        // Providers are keyed by name, and PaymentProviderFactory resolves them with the same
        // strings, so a caller must pass exactly FlutterWave, Paystack or PayPal.
        services.AddKeyedScoped<IPaymentProvider, FlutterWave>("FlutterWave");
        services.AddKeyedScoped<IPaymentProvider, Paystack>("Paystack");
        services.AddKeyedScoped<IPaymentProvider, PayPal>("PayPal");
        
        services.AddScoped<IPaymentProviderFactory, PaymentProviderFactory>();
        services.AddScoped<ITokenService, TokenService>();
        
        return services;
    }
}
