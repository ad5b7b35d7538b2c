/*
 * Reads the configuration rows of the payment provider with the given name and returns them as a
 * field-to-value dictionary, queried asynchronously through Entity Framework Core.
 */
using Lanvolio.Models.Payments.Entities;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Application.Repository.Extensions;

public static class PaymentContextExtension
{
    public static Task<Dictionary<string, string>> GetPaymentProviderConfigurations(this ILanvolioContext context, string providerName)
    {
        // An unknown provider name yields an empty dictionary, while two rows sharing a Field make
        // ToDictionaryAsync throw.
        return context.PaymentProviderConfigurations
            .Include(d => d.PaymentProvider)
            .Where(d => d.PaymentProvider.Name == providerName)
            .ToDictionaryAsync(d => d.Field, d => d.Value);
    }
}
