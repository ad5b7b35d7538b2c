/*
 * MediatR notification carrying the acting user, update time, originating command and saved event
 * entity.
 */
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.Requests;
using MediatR;

namespace Lanvolio.Events.Application.Requests;

public record EventUpdatedEvent(UserIdentity User, DateTime DateUpdated, UpdateEventCommand Command, Event @event) : INotification;
