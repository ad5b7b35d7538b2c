/*
 * Deletes a ticket type when the current user owns its event and no purchases reference it. One
 * query loads the ticket type with its event and its purchases, so both checks run on loaded data.
 * Failures return a result with a message, and exceptions are logged with the ticket type id and
 * returned as a generic failure.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Models.Events.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Events.Application.Requests.Events;
public class DeleteEventTicketTypeCommand : Command<bool>
{
    public Guid TicketTypeId { get; set; }

    public DeleteEventTicketTypeCommand(Guid ticketTypeId)
    {
        TicketTypeId = ticketTypeId;
    }

    public class Handler : CommandHandler<DeleteEventTicketTypeCommand, bool>
    {
        private readonly ILanvolioContext _context;
        private readonly ILogger _logger;
        private readonly UserIdentity _userIdentity;

        public Handler(ILanvolioContext context, ILogger<DeleteEventTicketTypeCommand> logger, UserIdentity userIdentity)
        {
            _context = context;
            _logger = logger;
            _userIdentity = userIdentity;
        }
        public override async Task<IResult<bool>> Handle(DeleteEventTicketTypeCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Both Includes are needed, because the purchase count and the owner check below
                // read these navigations from the loaded entity.
                var ticketType = await _context.EventTickets.Include(d => d.Event).Include(d => d.TicketPurchases).FirstOrDefaultAsync(d => d.Id == request.TicketTypeId, cancellationToken);
                if (ticketType == null)
                {
                    return Result.Failure<bool>("Ticket type not found", ResultCode.Failure);
                }

                // This check runs before the ownership check, so a caller who does not own the
                // event still gets the purchased-tickets message when purchases exist.
                if (ticketType.TicketPurchases.Count > 0)
                {
                    return Result.Failure<bool>("Tickets have already been purchased and cannot be deleted", ResultCode.Failure);
                }

                if (ticketType.Event.UserId != _userIdentity.UserId)
                {
                    return Result.Failure<bool>("You are not the owner of this event", ResultCode.Failure);
                }

                _context.EventTickets.Remove(ticketType);

                await _context.SaveChangesAsync(cancellationToken);

                // The handler reaches true only after SaveChangesAsync has completed without
                // throwing.
                return Result.Success("Ticket type deleted successfully!", true, ResultCode.Success);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to delete ticket type {TicketTypeId}", request.TicketTypeId);
                return Result.Failure<bool>("Failed to delete ticket type", ResultCode.Failure);
            }
        }
    }
}
