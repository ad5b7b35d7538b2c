/*
 * Hosts the HTTP API. It registers infrastructure services, JWT options, a named payment-provider
 * HttpClient and bearer authentication, then migrates and seeds the database before serving any
 * request. Endpoints are mapped under /api through small local helpers, which turn a JSON body, a
 * multipart form or the query string into a MediatR request. Each answers the handler's result
 * with status 200, so success or failure travels in the body. Endpoints on the api group take
 * anonymous callers; those on the user group need a valid bearer token.
 */
using System.ComponentModel;
using System.Text;
using Lanvolio.Application.Payments.Requests.Wallets;
using Lanvolio.Events.Application.Requests;
using Lanvolio.Events.Application.Requests.Comments;
using Lanvolio.Events.Application.Requests.Events;
using Lanvolio.Events.Application.Requests.Hangouts.Locations;
using Lanvolio.Events.Application.Requests.Hangouts.Persona;
using Lanvolio.Events.Application.Requests.Hangouts.Types;
using Lanvolio.Events.Application.Requests.Ratings;
using Lanvolio.Events.Application.Requests.Reactions;
using Lanvolio.Infrastructure;
using Lanvolio.Infrastructure.Repository;
using Lanvolio.Locations.Application.Requests.Cities;
using Lanvolio.Locations.Application.Requests.Countries;
using Lanvolio.Locations.Application.Requests.LGA;
using Lanvolio.Locations.Application.Requests.States;
using Lanvolio.Models.Users.Configuration;
using Lanvolio.Payments.Application.Requests.HangOuts;
using Lanvolio.Payments.Application.Requests.Payments;
using Lanvolio.Payments.Application.Requests.Tickets;
using Lanvolio.Users.Application.Requests;
using Lanvolio.Users.Application.Requests.Crews;
using Lanvolio.Users.Application.Requests.Users;
using Lanvolio.Users.Application.Services;
using Lanvolio.Users.Requests.Roles;
using Lanvolio.Users.Requests.Users;
using MediatR;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;

// The code writes UTC, local and unspecified DateTime values alike into timestamp columns.
AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddInfrastructure(builder.Configuration);
builder.Services.Configure<JwtConfiguration>(builder.Configuration.GetSection("JWT"));
builder.Services.AddHttpClient("PaymentProviders");
// Resolving a plain HttpClient yields the named PaymentProviders client, one per scope, so
// services taking HttpClient in their constructor use that registration.
builder.Services.AddScoped(provider => provider.GetRequiredService<IHttpClientFactory>().CreateClient("PaymentProviders"));

// Validates tokens with the same settings TokenService signs them with.
var jwt = builder.Configuration.GetSection("JWT").Get<JwtConfiguration>();
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
{
    // Claim names stay as written in the token, such as sub, instead of being mapped to the long
    // ClaimTypes URIs, so code reading claims must use the JWT names.
    options.MapInboundClaims = false;
    // Only issuer, audience and signing key are set here; lifetime and the other checks keep the
    // library defaults.
    options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidIssuer = jwt.Issuer,
        ValidAudience = jwt.Audience,
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwt.Key))
    };
});
builder.Services.AddAuthorization();

var app = builder.Build();

// Migration runs before seeding so the seed writes into the current schema, and both finish before
// the app accepts requests; an exception here stops startup.
using (var scope = app.Services.CreateScope())
{
    var context = scope.ServiceProvider.GetRequiredService<LanvolioContext>();
    context.Database.Migrate();
    DbInitializer.SeedData(context);
}

app.UseStaticFiles();
// Authentication must run before authorization so the bearer token has set the user by the time
// RequireAuthorization is checked.
app.UseAuthentication();
app.UseAuthorization();

// Both groups share the /api prefix; they differ only in that routes on user require an
// authenticated caller.
var api = app.MapGroup("/api");
var user = app.MapGroup("/api").RequireAuthorization();

// Users and sign-in
Post<RegisterUserCommand>(api, "/users/register");
// Login is mapped by hand because a successful login answers with the token from ITokenService
// rather than the login result. A failed login answers the login result itself, still with status
// 200.
api.MapPost("/auth/login", async (LoginCommand request, ISender sender, ITokenService tokenService) =>
{
    var login = await sender.Send(request);
    return Results.Ok(login.IsSuccess ? await tokenService.GetAccessToken(login.Data.Id, request.RememberMe) : login);
});
// Refresh is on the open group, so it needs no valid access token.
Post<RefreshTokenCommand>(api, "/auth/refresh");
Post<LogOutCommand>(user, "/auth/logout");
Post<SendRegistrationConfirmationCodeCommand>(user, "/users/confirmation-code");
Post<ConfirmRegistrationCommand>(user, "/users/confirm");
// Route ids are constrained to GUIDs, so a malformed id matches no route; here the request is
// built from the route id instead of the query string.
user.MapGet("/users/{userId:guid}", (Guid userId, ISender sender) => Send(sender, new GetUserProfileQuery(userId)));
Put<UpdateUserCommand>(user, "/users");
user.MapPost("/users/{userId:guid}/follow", (Guid userId, ISender sender) => Send(sender, new FollowUserCommand(userId)));
Put<SetUserPersonaCommand>(user, "/users/personas");
Post<DeleteProfileCommand>(user, "/users/profile/delete");
Post<SendDeleteProfileMessageCommand>(user, "/users/profile/delete-message");
Get<GetUsersQuery>(user, "/users");
Post<DeleteUserCommand>(user, "/users/delete");
Post<DisableOrEnableUserProfileCommand>(user, "/users/status");
Post<ResetPasswordCommand>(user, "/users/reset-password");
Put<SetUserRoleCommand>(user, "/users/roles");
user.MapGet("/users/{userId:guid}/roles", (Guid userId, ISender sender) => Send(sender, new GetUserRoleQuery(userId)));

// Roles
Post<AddRoleCommand>(user, "/roles");
Put<UpdateRoleCommand>(user, "/roles");
Post<DeleteRoleCommand>(user, "/roles/delete");
Get<GetRolesQuery>(user, "/roles");
Put<SetRolePermissionCommand>(user, "/roles/permissions");
Put<SetRoleMenuCommand>(user, "/roles/menus");

// Crews
Form<CreateCrewCommand>(user, "/crews");
Get<GetCrewQuery>(user, "/crews");
Put<UpdateCrewCommand>(user, "/crews");
Post<DeleteCrewCommand>(user, "/crews/delete");
Post<AddCrewMembersCommand>(user, "/crews/members");
Post<DeleteCrewMembersCommand>(user, "/crews/members/delete");

// Locations
Post<AddCountryCommand>(user, "/countries");
// Location reads are open to anonymous callers, while adding, updating and deleting them needs a
// token.
Get<GetCountriesQuery>(api, "/countries");
Put<UpdateCountryCommand>(user, "/countries");
Post<DeleteCountryCommand>(user, "/countries/delete");
Post<AddStateCommand>(user, "/states");
Get<GetStatesQuery>(api, "/states");
Put<UpdateStateCommand>(user, "/states");
Post<DeleteStateCommand>(user, "/states/delete");
Post<AddLgaCommand>(user, "/lgas");
Get<GetLgaQuery>(api, "/lgas");
Put<UpdateLgaCommand>(user, "/lgas");
Post<DeleteLgaCommand>(user, "/lgas/delete");
Post<AddCityCommand>(user, "/cities");
Get<GetCitiesQuery>(api, "/cities");
// Unlike the other locations, cities are deleted with HTTP DELETE and the id in the route.
user.MapDelete("/cities/{cityId:guid}", (Guid cityId, ISender sender) => Send(sender, new DeleteCityCommand(cityId)));

// Events
Form<CreateEventCommand>(user, "/events");
Form<UpdateEventCommand>(user, "/events/update");
Post<CancelEventCommand>(user, "/events/cancel");
user.MapGet("/events/{eventId:guid}", (Guid eventId, ISender sender) => Send(sender, new GetEventDetailsQuery(eventId)));
Get<GetEventsQuery>(user, "/events");
Get<GetEventsFeedQuery>(user, "/events/feed");
user.MapGet("/events/{eventId:guid}/insight", (Guid eventId, ISender sender) => Send(sender, new GetEventInsightQuery(eventId)));
Post<AddEventTicketTypeCommand>(user, "/events/ticket-types");
Put<UpdateEventTicketTypeCommand>(user, "/events/ticket-types");
user.MapDelete("/events/ticket-types/{id:guid}", (Guid id, ISender sender) => Send(sender, new DeleteEventTicketTypeCommand(id)));
user.MapGet("/events/{eventId:guid}/ticket-types", (Guid eventId, ISender sender) => Send(sender, new GetEventTicketTypesQuery(eventId)));
Post<SetEventReminderCommand>(user, "/events/reminders");
Post<DeleteEventReminderCommand>(user, "/events/reminders/delete");
Post<SendEventInviteCommand>(user, "/events/invite");
Post<ReactToEventCommand>(user, "/events/reactions");
Post<AddEventCommentCommand>(user, "/events/comments");
Get<GetEventCommentQuery>(user, "/events/comments");
Put<UpdateEventCommentCommand>(user, "/events/comments");
Post<RateEventCommand>(user, "/events/ratings");
Post<RateEventCenterCommand>(user, "/hangouts/ratings");
Get<GetRatingOptionsQuery>(api, "/ratings/options");

// Hangouts
Post<CreateEventCenterCommand>(user, "/hangouts");
Post<DeleteEventCenterCommand>(user, "/hangouts/delete");
Post<AddEventCenterTypeCommand>(user, "/hangouts/types");
Put<UpdateEventCenterTypeCommand>(user, "/hangouts/types");
user.MapDelete("/hangouts/types/{id:guid}", (Guid id, ISender sender) => Send(sender, new DeleteEventCenterTypeCommand(id)));
Get<GetEventCenterTypesQuery>(api, "/hangouts/types");
Put<SetEventCenterTypePersonaCommand>(user, "/hangouts/types/personas");
Post<CreatePersonaCommand>(user, "/personas");
Put<UpdatePersonaCommand>(user, "/personas");
user.MapDelete("/personas/{id:guid}", (Guid id, ISender sender) => Send(sender, new DeletePersonaCommand(id)));
Get<GetPersonasQuery>(api, "/personas");

// Wallets and payments
Post<FundMyWalletCommand>(user, "/wallets/fund");
Post<CreditWalletCommand>(user, "/wallets/credit");
Get<GetWalletDetailsQuery>(user, "/wallets");
Get<GetWalletTransactionsQuery>(user, "/wallets/transactions");
Post<BuyEventTicketCommand>(user, "/tickets/buy");
Post<ConfirmTicketPurchaseCommand>(user, "/tickets/confirm");
Get<GetEventPaymentDetailsQuery>(user, "/payments/event-details");
Post<ConfirmPaymentCommand>(user, "/payments/confirm");
Post<CancelPaymentCommand>(user, "/payments/cancel");
Get<GetPaymentHistoryQuery>(user, "/payments/history");
Post<BoostEventCenterCommand>(user, "/hangouts/boost");
Post<ConfirmEventCenterBoostPurchaseCommand>(user, "/hangouts/boost/confirm");

// Blocks until the host stops. The helpers below are local functions of the top-level program, so
// the mappings above can call them.
app.Run();

// Each endpoint sends its request through MediatR and answers the handler's result as JSON.
static async Task<IResult> Send(ISender sender, object request) => Results.Ok(await sender.Send(request));

// A command sent without a body is sent with its defaults.
static void Post<T>(RouteGroupBuilder group, string route) where T : new() =>
    group.MapPost(route, (T request, ISender sender) => Send(sender, request ?? new T()));

// Put binds the JSON body the same way Post does.
static void Put<T>(RouteGroupBuilder group, string route) where T : new() =>
    group.MapPut(route, (T request, ISender sender) => Send(sender, request ?? new T()));

// GET requests carry no body, so the request object is built from the query string by FromQuery.
static void Get<T>(RouteGroupBuilder group, string route) where T : new() =>
    group.MapGet(route, (HttpContext http, ISender sender) => Send(sender, FromQuery<T>(http.Request.Query)));

// Form binds a multipart form, which lets requests carry files such as images; DisableAntiforgery
// marks these endpoints as not needing an antiforgery token.
static void Form<T>(RouteGroupBuilder group, string route) =>
    group.MapPost(route, ([FromForm] T request, ISender sender) => Send(sender, request)).DisableAntiforgery();

// Query string values set the request's public properties of the same name; the others keep
// their defaults. A repeated key fills an array.
static T FromQuery<T>(IQueryCollection query) where T : new()
{
    // A new T supplies the default for every property the query string does not name.
    var request = new T();
    // Only properties with a public setter and a matching key are filled. ASP.NET Core query keys
    // compare case-insensitively, so the key page sets a property named Page.
    foreach (var property in typeof(T).GetProperties().Where(d => d.SetMethod?.IsPublic == true && query.ContainsKey(d.Name)))
    {
        // For an array property the element type drives conversion; GetElementType returns null
        // for non-array types, so the property's own type is used.
        var type = property.PropertyType.GetElementType() ?? property.PropertyType;
        var converter = TypeDescriptor.GetConverter(type);
        // Every value under the key is converted with the invariant culture, so decimals use a dot
        // whatever the server locale. For example, page=2 gives one boxed int 2, and two GUIDs
        // repeated under one key give two Guid values.
        var values = query[property.Name].Select(d => converter.ConvertFromInvariantString(d)).ToArray();
        // The converted values are typed as object, so they are copied into an array of the
        // element type, which Array.Copy unboxes for value types; an object[] could not be
        // assigned to a Guid[] property.
        var array = Array.CreateInstance(type, values.Length);
        Array.Copy(values, array, values.Length);
        // A non-array property takes the first value, so repeats of its key after the first are
        // ignored.
        property.SetValue(request, property.PropertyType.IsArray ? array : values[0]);
    }

    return request;
}

public partial class Program;
