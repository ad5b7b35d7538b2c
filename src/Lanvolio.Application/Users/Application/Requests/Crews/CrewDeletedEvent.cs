/*
 * MediatR notification describing a deleted crew: who deleted it, when, and the command that
 * triggered it, for registered handlers.
 */
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility;
using MediatR;

namespace Lanvolio.Users.Application.Requests.Crews;

public record CrewDeletedEvent : INotification
{
    public UserIdentity DeletedBy { get; set; }
    /// <summary>
    /// Init-free setters: left unset, this stays DateTime.MinValue.
    /// </summary>
    public DateTime DateDeleted { get; set; }
    public Crew Crew { get; set; }
    public DeleteCrewCommand Command { get; set; }
}
