/*
 * Lists the ticket types of one event as DTOs. The mapping runs inside the query, so only the
 * mapped columns are read and PurchaseCount is computed by the database from the purchase rows.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests.Events;
public class GetEventTicketTypesQuery : IQuery<List<TicketTypeDto>>
{
    public GetEventTicketTypesQuery(Guid eventId)
    {
        EventId = eventId;
    }

    public Guid EventId { get; }

    public class Handler : IQueryHandler<GetEventTicketTypesQuery, List<TicketTypeDto>>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public async Task<IResult<List<TicketTypeDto>>> Handle(GetEventTicketTypesQuery request, CancellationToken cancellationToken)
        {
            // An unknown event id gives an empty list with a success result, since nothing checks
            // that the event exists, and no exception handling wraps this query.
            var result = await _context.EventTickets.Where(d => d.EventId == request.EventId).Select(d => new TicketTypeDto
            {
                Id = d.Id,
                Name = d.Name,
                Amount = d.Amount,
                EventId = d.EventId,
                Description = d.Description,
                Quantity = d.Quantity,
                PurchaseCount = d.TicketPurchases.Count
            }).ToListAsync(cancellationToken);

            return Result.Success("", result);
        }
    }
}
