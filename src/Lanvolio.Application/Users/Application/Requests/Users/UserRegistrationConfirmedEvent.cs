/*
 * Notification carrying a confirmed user's id, user name, first and last names, email and phone
 * number, each set once at creation.
 */
using MediatR;

namespace Lanvolio.Users.Application.Requests.Users;

public record UserRegistrationConfirmedEvent : INotification
{
    public Guid UserId { get; init; }
    public string UserName { get; init; }
    public string FirstName { get; init; }
    public string LastName { get; init; }
    public string Email { get; init; }
    public string PhoneNo { get; init; }
}
