/*
 * Notification carrying the reaction command, the reacting user, when the reaction happened and
 * the event.
 */
using Lanvolio.Events.Application.Requests.Reactions;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility;
using MediatR;

namespace Lanvolio.Events.Application.Events;

public record EventReactionEvent(ReactToEventCommand Command, UserIdentity User, DateTime DateReacted, Event Event) : INotification;
