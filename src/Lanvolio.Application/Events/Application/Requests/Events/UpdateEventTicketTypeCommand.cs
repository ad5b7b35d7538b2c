/*
 * Overwrites a ticket type's name, amount, description and quantity when the ticket type is active
 * and the current user owns its event. The ticket is loaded as a tracked entity with its event and
 * purchases, and its fields are changed in place. SaveChangesAsync writes the changes, and the
 * response DTO is built from the same entity. Exceptions are logged with the ticket id and
 * returned as a generic failure.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Models.Events.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Events.Application.Requests.Events;
public class UpdateEventTicketTypeCommand : Command<TicketTypeDto>
{
    /// <summary>
    /// If TicketId is left at Guid.Empty, the lookup below matches no ticket and the handler
    /// reports not found.
    /// </summary>
    public Guid TicketId { get; set; } = Guid.Empty;
    public string Name { get; set; } = string.Empty;
    public decimal Amount { get; set; } = 0.0m;
    public string Description { get; set; } = string.Empty;
    public int Quantity { get; set; }

    public class Handler : CommandHandler<UpdateEventTicketTypeCommand, TicketTypeDto>
    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;
        private readonly ILogger _logger;

        public Handler(ILanvolioContext context, UserIdentity userIdentity, ILogger<UpdateEventTicketTypeCommand> logger)
        {
            _context = context;
            _userIdentity = userIdentity;
            _logger = logger;
        }
        public override async Task<IResult<TicketTypeDto>> Handle(UpdateEventTicketTypeCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Tickets whose Status is not Active are treated as missing. Event is included for
                // the owner check, and TicketPurchases is included for the PurchaseCount in the
                // response.
                var ticket = await _context.EventTickets.Include(d => d.Event).Include(d => d.TicketPurchases).FirstOrDefaultAsync(d => d.Id == request.TicketId && d.Status == GenericStatus.Active, cancellationToken);
                if (ticket == null)
                {
                    return Result.Failure<TicketTypeDto>("Ticket type not found", ResultCode.Failure);
                }

                if (ticket.Event.UserId != _userIdentity.UserId)
                {
                    return Result.Failure<TicketTypeDto>("You are not the owner of this event", ResultCode.Failure);
                }

                // Every field is replaced by the request value, so omitted values overwrite stored
                // ones: an unset Quantity writes 0 and an unset Name writes an empty string.
                ticket.Name = request.Name;
                ticket.Amount = request.Amount;
                ticket.Description = request.Description;
                ticket.Quantity = request.Quantity;
                ticket.DateModified = DateTime.UtcNow;
                ticket.ModifiedBy = _userIdentity.UserId;

                await _context.SaveChangesAsync(cancellationToken);

                // PurchaseCount comes from the purchases loaded by the Include above, so it
                // reflects the rows present at load time.
                return Result.Success("Ticket type updated successfully!", new TicketTypeDto
                {
                    Id = ticket.Id,
                    Name = ticket.Name,
                    Amount = ticket.Amount,
                    Description = ticket.Description,
                    EventId = ticket.EventId,
                    Quantity = ticket.Quantity,
                    PurchaseCount = ticket.TicketPurchases.Count
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to update ticket type {TicketTypeId}", request.TicketId);
                return Result.Failure<TicketTypeDto>("Failed to update ticket type", ResultCode.Failure);
            }
        }
    }
}
