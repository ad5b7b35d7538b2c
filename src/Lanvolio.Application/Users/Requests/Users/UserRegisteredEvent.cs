/*
 * MediatR notification carrying a User to every handler registered for this notification type.
 */
using Lanvolio.Users.Models.Entities;
using MediatR;

namespace Lanvolio.Users.Requests.Users;

public record UserRegisteredEvent(User User) : INotification;
