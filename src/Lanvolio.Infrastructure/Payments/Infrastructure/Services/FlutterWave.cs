/*
 * Talks to the FlutterWave payments API. GetPaymentUrl posts a payment request and returns the
 * hosted checkout link, and IsPaymentValid looks a transaction up by its reference and checks it.
 * Both read the base URL and secret key through GetDetails, which loads them from the database and
 * keeps them in a static dictionary shared by every instance. GetPaymentUrl reports failures as an
 * empty string rather than an exception.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Lanvolio.Application.Repository;
using Lanvolio.Application.Repository.Extensions;
using Lanvolio.Models.Payments.DTO;
using Lanvolio.Payments.Application.Services;

namespace Lanvolio.Payments.Infrastructure.Services;

public class FlutterWave : IPaymentProvider
{
    private readonly HttpClient _httpClient;
    private readonly ILanvolioContext _context;
    private static Dictionary<string, string> ProviderDetails;
    public string Name => "FlutterWave";

    public FlutterWave(HttpClient httpClient, ILanvolioContext context)
    {
        _httpClient = httpClient;
        _context = context;
    }

    private async Task<Dictionary<string, string>> GetDetails()
    {
        // The cache is reloaded only while it is null or empty, so once a non-empty set is loaded,
        // later changes to the stored configuration are not seen for the rest of the process.
        if(ProviderDetails == null || (ProviderDetails?.Keys.Count ?? 0) == 0)
        {
            ProviderDetails = await _context.GetPaymentProviderConfigurations(Name);
        }

        return ProviderDetails;
    }

    public async Task<string> GetPaymentUrl(PaymentDetailsParam paymentInfo)
    {
        var details = await GetDetails();
        var providerBaseUrl = $"{details.GetValueOrDefault("baseUrl")}/v3/payments";
        var secretKey = details.GetValueOrDefault("secretKey");

        // The URL is built before this check but only used after it. A missing baseUrl or
        // secretKey ends the call with an empty string, and no request is sent.
        if (string.IsNullOrEmpty(details.GetValueOrDefault("baseUrl")) || string.IsNullOrEmpty(secretKey))
        {
            return string.Empty;
        }
        
        _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", $"Bearer {secretKey}");
        var resp = await _httpClient.PostAsJsonAsync(providerBaseUrl, new
        {
            tx_ref = paymentInfo.TransactionRef,
            amount = paymentInfo.Amount,
            currency = paymentInfo.Currency,
            redirect_url = "https://tickets.example/ticket-payment",
            customer = new
            {
                email = paymentInfo.CustomerEmail,
                name = paymentInfo.CustomerName
            },
            meta = new
            {
                consumer_id = paymentInfo.ItemInfo
            }
        });
        var response = await resp.Content.ReadAsStringAsync();
        
        if (!resp.IsSuccessStatusCode)
        {
            Console.WriteLine(response);
            return string.Empty;
        }

        var url = JsonSerializer
                .Deserialize<Response<PaymentLinkInfo>>(response, 
                    new JsonSerializerOptions {PropertyNameCaseInsensitive = true});

        // Deserialization is case-insensitive, so JSON fields such as status, data and link fill
        // these properties; any status other than success gives an empty string.
        if (url!.Status=="success")
        {
            return url.Data.Link;
        }
        else
        {
            return string.Empty;
        }
    }

    public async Task<bool> IsPaymentValid(string referenceNo, decimal amount)
    {
        var details = await GetDetails();
        var providerBaseUrl = $"{details.GetValueOrDefault("baseUrl")}/v3/transactions/verify_by_reference?tx_ref={Uri.EscapeDataString(referenceNo ?? string.Empty)}";
        var secretKey = details.GetValueOrDefault("secretKey");
        _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", $"Bearer {secretKey}");
        
        var response = JsonNode.Parse(await _httpClient.GetStringAsync(providerBaseUrl));
        
        var data = response?["data"];

        // All four checks must pass. Amounts compare as decimals, so a reported 100.00 matches an
        // expected 100. A non-success HTTP status makes GetStringAsync throw instead of returning
        // false.
        return (string?)response?["status"] == "success"
               && (string?)data?["status"] == "successful"
               && (string?)data?["tx_ref"] == referenceNo
               && (decimal?)data?["amount"] == amount;
    }

    private class PaymentLinkInfo
    {
        public string Link { get; set; }
    }

    private class Response<T>
    {
        public string Status { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
