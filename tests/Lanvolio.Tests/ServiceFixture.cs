/*
 * Runs the web application in-process against a PostgreSQL database named lanvolio_test, which is
 * dropped first so no rows from an earlier run remain. Outgoing HTTP for payments and SMS goes to
 * in-memory handlers instead of the network, and mail goes to a loopback SMTP listener. Tests read
 * what was sent from their queues and mark payments as paid. The constructor drops the database
 * before CreateClient starts the host, and seeds the payment provider settings only after the host
 * exists.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using Lanvolio.Infrastructure.Repository;
using Lanvolio.Payments.Models.Entities;
using Lanvolio.Utility.Services.Notifications;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;

namespace Lanvolio.Tests;

/// <summary>
/// The service as Program.cs joins it, on a new test database. FlutterWave and the SMS gateway
/// are reached through handlers of the tests; email goes to a small SMTP listener.
/// </summary>
public class ServiceFixture : WebApplicationFactory<Program>
{
    /// <summary>
    /// Server-level connection with no database name. The constructor uses it to drop the test
    /// database, and ConfigureWebHost appends the database name to give the application its
    /// connection.
    /// </summary>
    public const string Postgres = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";

    /// <summary>
    /// Property initializers run before the constructor body, so all three fakes exist when
    /// CreateClient calls ConfigureWebHost, which reads Smtp.Port and hands out these handler
    /// instances.
    /// </summary>
    public FlutterWaveHandler FlutterWave { get; } = new();
    public SmsHandler Sms { get; } = new();
    public SmtpSink Smtp { get; } = new();
    public HttpClient Client { get; }

    public ServiceFixture()
    {
        // As Program.cs does, before this process first touches Npgsql.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        // The connection targets the server's default database because the database being dropped
        // cannot be the open one; FORCE ends any sessions still attached to it.
        using (var connection = new NpgsqlConnection(Postgres))
        {
            connection.Open();
            new NpgsqlCommand("DROP DATABASE IF EXISTS lanvolio_test WITH (FORCE)", connection).ExecuteNonQuery();
        }

        // CreateClient builds and starts the host, and Services is only usable after that, so
        // seeding must come after this line.
        Client = CreateClient();
        using var scope = Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<LanvolioContext>();
        // Both configuration rows reference one provider object, so SaveChanges inserts that
        // provider once and links both rows to it.
        var provider = new PaymentProvider { Name = "FlutterWave" };
        context.PaymentProviderConfigurations.AddRange(
            new PaymentProviderConfiguration { PaymentProvider = provider, Field = "baseUrl", Value = "http://flutterwave.test" },
            new PaymentProviderConfiguration { PaymentProvider = provider, Field = "secretKey", Value = "test-key" });
        context.SaveChanges();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // These settings override the application's own configuration values for the keys given.
        builder.UseSetting("ConnectionStrings:DefaultConnection", Postgres + ";Database=lanvolio_test");
        builder.UseSetting("Notifications:Sms:GatewayUrl", "http://sms.test/sms");
        builder.UseSetting("Notifications:Smtp:Port", Smtp.Port.ToString());
        // ConfigureTestServices runs after the application's registrations, so these clients take
        // the test handlers as their primary handler, and every factory call returns the same
        // shared instance.
        builder.ConfigureTestServices(services =>
        {
            services.AddHttpClient("PaymentProviders").ConfigurePrimaryHttpMessageHandler(() => FlutterWave);
            services.AddHttpClient<NotificationService>().ConfigurePrimaryHttpMessageHandler(() => Sms);
        });
    }
}

/// <summary>
/// FlutterWave for the tests: a link for every payment, and paid only for the references that a
/// test puts in Paid, with their amount.
/// </summary>
public class FlutterWaveHandler : HttpMessageHandler
{
    /// <summary>
    /// Keyed by transaction reference; a test adds a reference and amount here to turn that
    /// payment's verification from pending into successful.
    /// </summary>
    public ConcurrentDictionary<string, decimal> Paid { get; } = new();

    /// <summary>
    /// A POST is treated as payment creation; every other method is treated as verification, which
    /// reads tx_ref from the query string.
    /// </summary>
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (request.Method == HttpMethod.Post)
        {
            var payment = JsonNode.Parse(await request.Content.ReadAsStringAsync(cancellationToken));
            // The link is built from the tx_ref of the posted JSON body, so each payment gets its
            // own link.
            return Answer(new { status = "success", data = new { link = $"http://flutterwave.test/pay/{payment["tx_ref"]}" } });
        }

        // Example: a GET with ?tx_ref=abc while Paid holds abc → 500 answers status successful
        // with amount 500, and otherwise pending; the outer status is success in both cases.
        string reference = QueryHelpers.ParseQuery(request.RequestUri.Query)["tx_ref"];
        return Paid.TryGetValue(reference, out var amount)
            ? Answer(new { status = "success", data = new { status = "successful", tx_ref = reference, amount } })
            : Answer(new { status = "success", data = new { status = "pending", tx_ref = reference } });
    }

    private static HttpResponseMessage Answer(object body) => new(HttpStatusCode.OK) { Content = JsonContent.Create(body) };
}

/// <summary>
/// Records each text message posted to the SMS gateway.
/// </summary>
public class SmsHandler : HttpMessageHandler
{
    /// <summary>
    /// Whole request bodies in arrival order; tests look for text inside them.
    /// </summary>
    public ConcurrentQueue<string> Messages { get; } = new();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Messages.Enqueue(await request.Content.ReadAsStringAsync(cancellationToken));
        return new HttpResponseMessage(HttpStatusCode.OK);
    }
}

/// <summary>
/// Accepts every mail sent over SMTP on a local port and keeps its data.
/// </summary>
public class SmtpSink
{
    /// <summary>
    /// Port 0 lets the operating system pick a free loopback port, which Port reads back after
    /// Start.
    /// </summary>
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);

    public ConcurrentQueue<string> Messages { get; } = new();
    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public SmtpSink()
    {
        _listener.Start();
        // The accept loop runs for the life of the process and hands each connection to its own
        // task, so several mails can arrive at once.
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var client = await _listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        });
    }

    /// <summary>
    /// A minimal SMTP exchange: a greeting, 250 to every command, 354 after DATA, collection of
    /// lines up to a lone dot, then 250 and finally 221 on QUIT.
    /// </summary>
    private async Task Serve(TcpClient client)
    {
        using var _ = client;
        var reader = new StreamReader(client.GetStream());
        var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
        await writer.WriteLineAsync("220 ready");
        // The loop also ends when the client closes the stream, because ReadLineAsync then yields
        // null.
        while (await reader.ReadLineAsync() is { } line && !line.StartsWith("QUIT"))
        {
            if (line.StartsWith("DATA"))
            {
                await writer.WriteLineAsync("354 send");
                var data = new StringBuilder();
                while (await reader.ReadLineAsync() is { } dataLine && dataLine != ".")
                {
                    data.AppendLine(dataLine);
                }

                // The stored text holds the message headers as well as the body, so tests can
                // match the recipient address and the content in one string.
                Messages.Enqueue(data.ToString());
            }

            await writer.WriteLineAsync("250 ok");
        }

        await writer.WriteLineAsync("221 bye");
    }
}
