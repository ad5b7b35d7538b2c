/*
 * Loads one event by Id and turns it, in a single database query, into insight figures: the
 * tickets sold and the amount paid, both taken only from purchases whose payment succeeded, plus
 * counts of reactions, comments and ratings. The nested Handler reads the query's EventId and
 * returns NotFound when no event has that Id, otherwise Success with an empty message.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Models.Events.DTO;
using Lanvolio.Payments.Models.Enums;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests;

/// <summary>
/// Requests insight figures for a single event identified by EventId.
/// </summary>
public class GetEventInsightQuery:IQuery<EventInsightDto>
{
    public Guid EventId { get; }

    public GetEventInsightQuery(Guid eventId)
    {
        EventId = eventId;
    }

    /// <summary>
    /// Counts what the event's own rows hold: paid tickets and their amount, reactions, comments
    /// and ratings.
    /// </summary>
    public class Handler(ILanvolioContext context) : IQueryHandler<GetEventInsightQuery, EventInsightDto>
    {
        public async Task<IResult<EventInsightDto>> Handle(GetEventInsightQuery request, CancellationToken cancellationToken)
        {
            // Only purchases whose Payment is PaymentStatus.Success count. For example, purchases
            // of 2 and 3 tickets where the 3-ticket payment failed give TicketsSold 2.
            var insight = await context.Events.Where(d => d.Id == request.EventId).Select(d => new EventInsightDto
            {
                EventId = d.Id,
                TicketsSold = d.TicketPurchases.Where(s => s.Payment.PaymentStatus == PaymentStatus.Success).Sum(s => s.TicketCount),
                TicketSales = d.TicketPurchases.Where(s => s.Payment.PaymentStatus == PaymentStatus.Success).Sum(s => s.Payment.Amount),
                Reactions = context.EventReactions.Count(s => s.EventId == d.Id),
                Comments = context.EventComments.Count(s => s.EventId == d.Id),
                Ratings = context.EventRatings.Count(s => s.EventId == d.Id)
            }).FirstOrDefaultAsync(cancellationToken);

            // The result is null only when the Where matched no event.
            return insight == null
                ? Result.NotFound<EventInsightDto>("Event does not exist")
                : Result.Success(string.Empty, insight);
        }
    }
}
