/*
 * Builds checkout details for buying tickets to an event. A single database projection loads the
 * active event, its total tickets sold and the selected ticket type with that type's own purchase
 * count. The handler then rejects the request when the DTO reports that payment is not allowed.
 * Otherwise it attaches the FlutterWave provider configuration. Any exception is logged and turned
 * into a generic failure.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Application.Repository.Extensions;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Models.Payments.DTO;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Payments.Application.Requests.Payments;

public class GetEventPaymentDetailsQuery : IQuery<EventPaymentDetailDto>
{
    public Guid EventId { get; set; }
    public int TicketCount { get; set; }
    public Guid TicketTypeId { get; set; }

    public class Handler(ILanvolioContext context,
        ILogger<GetEventPaymentDetailsQuery> logger)
        : IQueryHandler<GetEventPaymentDetailsQuery, EventPaymentDetailDto>
    {
        public async Task<IResult<EventPaymentDetailDto>> Handle(GetEventPaymentDetailsQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // The Where keeps only an Active event with the given id, and since the Select
                // projects to a DTO the Include does not change what is loaded. TicketCount sums
                // tickets over all the event's purchases, so purchases of 2 and 3 give 5.
                // PurchaseCount instead counts purchase rows for the chosen type, not tickets.
                // TicketTypes is filtered to the requested type id and is empty when no ticket of
                // the event has that id.
                var paymentDetails = await context.Events.Include(d => d.TicketPurchases)
                        .Where(d => d.Id == request.EventId && d.Status == Lanvolio.Utility.Enums.RecordStatus.Active)
                        .Select(d => new EventPaymentDetailDto
                        {
                            EventId = d.Id,
                            TicketCount = d.TicketPurchases.Sum(p => p.TicketCount),
                            MaxTicketPurchase = d.MaxTicketPurchase,
                            EndDate = d.EndDate,
                            StartDate = d.StartDate,
                            Title = d.Title,
                            Venue = d.Venue,
                            TicketTypes = d.EventTickets
                                .Where(s => s.Id == request.TicketTypeId)
                                .Select(s =>  new TicketTypeDto
                                {
                                    Id = s.Id,
                                    Name = s.Name,
                                    EventId = s.EventId,
                                    Amount = s.Amount,
                                    Description =  s.Description,
                                    Quantity =  s.Quantity,
                                    PurchaseCount = d.TicketPurchases.Count(p => p.EventTicketId == s.Id)
                                }).ToList()
                        }).FirstOrDefaultAsync();

                // A null result means no event matched both the id and the Active status.
                if (paymentDetails == null)
                {
                    return Result.NotFound<EventPaymentDetailDto>("Event does not exist");
                }

                // When the DTO's IsPaymentAllowed is false, the request fails before any provider
                // configuration is read.
                if (!paymentDetails.IsPaymentAllowed)
                {
                    return Result.Failure<EventPaymentDetailDto>("Capacity exceeded");
                }

                var paymentProvider = await context.GetPaymentProviderConfigurations("FlutterWave");

                // The providers list is replaced with a one-element list holding the FlutterWave
                // configuration.
                paymentDetails.PaymentProviders = [paymentProvider];
                return Result.Success(string.Empty, paymentDetails);
            }
            catch (Exception ex)
            {
                // The full exception text is used as the log message with the exception attached,
                // while the caller only sees a generic message.
                logger.LogError(ex, ex.ToString());
                return Result.Failure<EventPaymentDetailDto>("Unable to fetch payment details");
            }
        }
    }
}
