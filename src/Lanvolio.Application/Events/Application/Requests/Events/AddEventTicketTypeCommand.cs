/*
 * Adds a ticket type to an event after a chain of guards, each of which returns a failure result
 * and stops. The event must exist, belong to the current user and not have ended. The name must
 * not already be used on that event, ignoring case, and the event must hold fewer than five ticket
 * types. Only then is the new EventTicket saved and mapped to a DTO. Any exception is logged with
 * the event id and returned as a generic failure result instead of being rethrown.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Models.Events.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Events.Application.Requests.Events;
public class AddEventTicketTypeCommand : Command<TicketTypeDto>
{
    public Guid EventId { get; set; }
    public string Name { get; set; } = string.Empty;
    public decimal Amount { get; set; } = 0.0m;
    public string Description { get; set; } = string.Empty;
    /// <summary>
    /// A request that leaves Quantity unset stores int.MaxValue as the ticket type's quantity.
    /// </summary>
    public int Quantity { get; set; } = int.MaxValue;

    public class Handler : CommandHandler<AddEventTicketTypeCommand, TicketTypeDto>
    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;
        private readonly ILogger _logger;

        public Handler(ILanvolioContext context, UserIdentity userIdentity, ILogger<AddEventTicketTypeCommand> logger)
        {
            _context = context;
            _userIdentity = userIdentity;
            _logger = logger;
        }
        public override async Task<IResult<TicketTypeDto>> Handle(AddEventTicketTypeCommand request, CancellationToken cancellationToken)
        {
            try
            {
                var @event = await _context.Events.FirstOrDefaultAsync(d => d.Id == request.EventId, cancellationToken);
                if (@event == null)
                {
                    return Result.Failure<TicketTypeDto>("Event not found", ResultCode.Failure);
                }
                
                if (@event.UserId != _userIdentity.UserId)
                {
                    return Result.Failure<TicketTypeDto>("You are not the owner of this event", ResultCode.Failure);
                }

                // EndDate is compared against UtcNow, so it is read as a UTC value; an event whose
                // end has passed by any margin is refused.
                if (@event.EndDate < DateTime.UtcNow)
                {
                    return Result.Failure<TicketTypeDto>("You cannot create ticket types for past events", ResultCode.Failure);
                }

                // Both sides are lowered, so "VIP" and "vip" collide, and the check is scoped to
                // this event, so other events may reuse the name. Because this check runs before
                // the count check, a duplicate name returns the duplicate message even when the
                // limit is also reached.
                var ticketTypeExist = await _context.EventTickets.AnyAsync(d => d.EventId == request.EventId && d.Name.ToLower() == request.Name.ToLower(), cancellationToken);
                if (ticketTypeExist)
                {
                    return Result.Failure<TicketTypeDto>("Ticket type already exist!", ResultCode.Failure);

                }

                var ticketTypeCount = await _context.EventTickets.CountAsync(d => d.EventId == request.EventId, cancellationToken);
                // With four existing types the count is 4, and the new one becomes the fifth; with
                // five, 5 >= 5 fails.
                if(ticketTypeCount >= 5)
                {
                    return Result.Failure<TicketTypeDto>("You can only create up to 5 ticket types", ResultCode.Failure);
                }

                var ticketType = new EventTicket
                {
                    Id = Guid.NewGuid(),
                    EventId = request.EventId,
                    Name = request.Name,
                    Amount = request.Amount,
                    Description = request.Description,
                    Quantity = request.Quantity,
                    DateCreated = DateTime.UtcNow,
                    CreatedBy = _userIdentity.UserId
                };

                _context.EventTickets.Add(ticketType);

                await _context.SaveChangesAsync(cancellationToken);

                // PurchaseCount is set to 0 because the type was just created and cannot have
                // purchases yet.
                return Result.Success("Ticket type created successfully!", new TicketTypeDto
                {
                    Id = ticketType.Id,
                    Name = ticketType.Name,
                    Amount = ticketType.Amount,
                    Description = ticketType.Description,
                    EventId = ticketType.EventId,
                    PurchaseCount = 0
                });

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to create ticket type for event {EventId}", request.EventId);
                return Result.Failure<TicketTypeDto>("Failed to create ticket type", ResultCode.Failure);
            }
        }
    }
}
