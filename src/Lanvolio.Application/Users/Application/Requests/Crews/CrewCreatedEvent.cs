/*
 * Notification published after a new crew is saved, carrying the creator, entity, time and
 * originating command.
 */
using Lanvolio.Utility;
using MediatR;

namespace Lanvolio.Users.Application.Requests.Crews;

public class CrewCreatedEvent:INotification
{
    public UserIdentity CreatedBy { get; set; }
    public DateTime DateCreated { get; set; }
    public Models.Entities.Crew  Crew { get; set; }
    public CreateCrewCommand Command { get; set; }
}
