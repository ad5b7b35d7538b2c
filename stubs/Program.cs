// Stand-in, for local runs of the service, for two outside services:
// - FlutterWave (billing): the two calls FlutterWave.cs makes. POST /v3/payments answers a link
//   built from the request's tx_ref and amount; GET /v3/transactions/verify_by_reference always
//   answers unpaid. Both refuse a call without "Authorization: Bearer {SecretKey}".
// - The SMS gateway (Notifications:Sms:GatewayUrl): POST /sms records each message; GET /sms
//   lists them, and each is also appended as a line to sms.log.
using System.Text.Json.Nodes;

var app = WebApplication.Create(args);
var secretKey = app.Configuration["SecretKey"] ?? throw new InvalidOperationException("SecretKey is not set.");
var smsLog = Path.Combine(app.Environment.ContentRootPath, "sms.log");
var messages = new List<ReceivedSms>();

bool Authorized(HttpRequest request) => request.Headers.Authorization == $"Bearer {secretKey}";

app.MapPost("/v3/payments", (HttpRequest request, JsonObject body) =>
{
    if (!Authorized(request))
    {
        return Results.Unauthorized();
    }

    var link = $"{request.Scheme}://{request.Host}/pay/{Uri.EscapeDataString((string)body["tx_ref"])}?amount={body["amount"]}";
    return Results.Json(new { status = "success", message = "Hosted Link", data = new { link } });
});

app.MapGet("/v3/transactions/verify_by_reference", (HttpRequest request, string tx_ref) =>
{
    if (!Authorized(request))
    {
        return Results.Unauthorized();
    }

    return Results.Json(new { status = "success", message = "Transaction fetched", data = new { status = "pending", tx_ref, amount = (decimal?)null } });
});

app.MapPost("/sms", (TextMessage sms) =>
{
    var received = new ReceivedSms(DateTime.UtcNow, sms.Destination, sms.Message);
    lock (messages)
    {
        messages.Add(received);
        File.AppendAllText(smsLog, $"{received.ReceivedAt:O} to {string.Join(",", received.Destination)}: {received.Message}{Environment.NewLine}");
    }

    return Results.Ok();
});

app.MapGet("/sms", () =>
{
    lock (messages)
    {
        return messages.ToList();
    }
});

app.Run();

record TextMessage(string[] Destination, string Message);

record ReceivedSms(DateTime ReceivedAt, string[] Destination, string Message);
