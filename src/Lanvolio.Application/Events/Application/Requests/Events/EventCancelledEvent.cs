/*
 * Notification carrying a cancel command, the cancellation time, the acting user and the cancelled
 * event.
 */
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility;
using MediatR;

namespace Lanvolio.Events.Application.Requests.Events;

public record EventCancelledEvent(CancelEventCommand Command, DateTime DateCancelled, UserIdentity User, Event Event) : INotification;
