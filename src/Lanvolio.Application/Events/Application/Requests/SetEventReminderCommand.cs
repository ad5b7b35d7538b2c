/*
 * Holds a reminder request for one event: an Interval and a daily start and stop time. The
 * command's result is a Guid.
 */
using FluentValidation;
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;

namespace Lanvolio.Events.Application.Requests;

public  class SetEventReminderCommand:ICommand<Guid>
{
    public Guid EventId { get; set; }

    public int Interval { get; set; }
    public TimeSpan StartTime { get; set; }
    public TimeSpan StopTime { get; set; }
}
