using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Lanvolio.Infrastructure.Repository;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvolio.Tests;

[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<ServiceFixture>;

public record TestUser(Guid Id, string Email, string Token);

/// <summary>
/// Calls the service through HTTP as a client does, with the few shared steps the tests need.
/// </summary>
[Collection("service")]
public abstract class TestBase(ServiceFixture service)
{
    protected ServiceFixture Service { get; } = service;

    protected static string Day(int days) => DateTime.UtcNow.Date.AddDays(days).ToString("s");

    protected async Task<JsonNode> Send(HttpMethod method, string path, string token = null, object body = null, HttpContent content = null)
    {
        var request = new HttpRequestMessage(method, "/api" + path) { Content = content ?? (body == null ? null : JsonContent.Create(body)) };
        if (token != null)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        var response = await Service.Client.SendAsync(request);
        response.EnsureSuccessStatusCode();
        return JsonNode.Parse(await response.Content.ReadAsStringAsync());
    }

    protected Task<JsonNode> Post(string path, string token, object body = null) => Send(HttpMethod.Post, path, token, body);
    protected Task<JsonNode> Put(string path, string token, object body) => Send(HttpMethod.Put, path, token, body);
    protected Task<JsonNode> Get(string path, string token = null) => Send(HttpMethod.Get, path, token);
    protected Task<JsonNode> Delete(string path, string token) => Send(HttpMethod.Delete, path, token);

    /// <summary>
    /// Posts multipart form data; a byte array is sent as a file and another array as repeated fields.
    /// </summary>
    protected Task<JsonNode> Form(string path, string token, Dictionary<string, object> fields)
    {
        var content = new MultipartFormDataContent();
        foreach (var (name, value) in fields)
        {
            if (value is byte[] file)
            {
                content.Add(new ByteArrayContent(file), name, "image.png");
            }
            else
            {
                foreach (var item in value is Array items ? items.Cast<object>() : [value])
                {
                    content.Add(new StringContent(item.ToString()), name);
                }
            }
        }

        return Send(HttpMethod.Post, path, token, content: content);
    }

    /// <summary>
    /// Asserts a successful result and answers its data.
    /// </summary>
    protected static JsonNode Ok(JsonNode result)
    {
        Assert.True((bool)result["isSuccess"], (string)result["message"]);
        return result["data"];
    }

    protected static void Failed(JsonNode result, string message)
    {
        Assert.False((bool)result["isSuccess"]);
        Assert.Equal(message, (string)result["message"]);
    }

    protected T Db<T>(Func<LanvolioContext, T> query)
    {
        using var scope = Service.Services.CreateScope();
        return query(scope.ServiceProvider.GetRequiredService<LanvolioContext>());
    }

    protected object Registration(string email, int yearOfBirth = 1990, Guid[] personas = null, Guid? countryId = null) => new
    {
        firstName = "Ada",
        lastName = "Obi",
        email,
        password = "secret",
        phoneNo = "080" + Random.Shared.Next(10000000, 99999999),
        yearOfBirth,
        personas = personas ?? Db(c => c.Personas.Select(d => d.Id).Take(3).ToArray()),
        countryId = countryId ?? Db(c => c.Countries.First().Id)
    };

    protected async Task<string> Login(string userName, bool rememberMe = false)
    {
        var login = Ok(await Post("/auth/login", null, new { userName, password = "secret", rememberMe }));
        return (string)login["accessToken"]["accessToken"];
    }

    /// <summary>
    /// A new user, registered and logged in.
    /// </summary>
    protected async Task<TestUser> NewUser()
    {
        var email = $"{Guid.NewGuid():N}@mail.example";
        var id = (Guid)Ok(await Post("/users/register", null, Registration(email)));
        return new TestUser(id, email, await Login(email));
    }

    protected Task<string> Admin() => Login("admin");

    protected Guid Venue() => Db(c => c.EventCentres.First(d => d.Name == "Event Center one").Id);

    /// <summary>
    /// The form of an event at the seeded venue (capacity 500) from the given day to two days later.
    /// </summary>
    protected Dictionary<string, object> EventForm(int startDay = 0, int eventType = 1, int numberOfTickets = 100, string title = "Launch party") => new()
    {
        ["title"] = title,
        ["description"] = "Music and food",
        ["venueId"] = Venue(),
        ["startDate"] = Day(startDay),
        ["endDate"] = Day(startDay + 2),
        ["eventType"] = eventType,
        ["amount"] = 500,
        ["numberOfTickets"] = numberOfTickets
    };

    /// <summary>
    /// Creates a ticketed event (type 1, 500 a ticket) or a free one (type 0).
    /// </summary>
    protected async Task<Guid> NewEvent(string token, int eventType = 1, int startDay = 0) =>
        (Guid)Ok(await Form("/events", token, EventForm(startDay, eventType)))["id"];

    /// <summary>
    /// Waits for what the service does after it has answered, such as an email on its way.
    /// </summary>
    protected static async Task Eventually(Func<bool> condition)
    {
        for (var i = 0; i < 50 && !condition(); i++)
        {
            await Task.Delay(100);
        }

        Assert.True(condition());
    }
}
