/*
 * MediatR notification for one user added to a crew, carrying the add command and the time of
 * addition.
 */
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility;
using MediatR;

namespace Lanvolio.Users.Application.Requests.Crews
{
    public record CrewMemberAddedEvent(UserIdentity User, AddCrewMembersCommand Command, DateTime DateAdded) : INotification;
}
