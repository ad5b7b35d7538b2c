/*
 * Buys tickets for an event for the current user. It loads the active event with the requested
 * ticket type and the caller's earlier purchases, then rejects repeat buyers, sold-out requests
 * and non-positive counts. For ticketed events it gets a payment URL from the FlutterWave
 * provider. It then saves a TicketPurchase with a nested Payment in one SaveChanges call and
 * publishes TicketPurchasedEvent only after that save, so handlers never see an unsaved purchase.
 * Every outcome, exceptions included, comes back as an IResult and is not thrown.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Enums;
using Lanvolio.Models.Payments.DTO;
using Lanvolio.Payments.Application.Services;
using Lanvolio.Payments.Models.Enums;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Payments.Application.Requests.Tickets;

/// <summary>
/// MediatR command handler; the logger's category is BuyEventTicketCommand, not the handler type.
/// </summary>
public class BuyEventTicketCommandHandler : ICommandHandler<BuyEventTicketCommand, TicketPurchaseInfo>
{
    private readonly ILanvolioContext _context;
    private readonly UserIdentity _userIdentity;
    private readonly IPublisher _publisher;
    private readonly IPaymentProviderFactory _paymentProviderFactory;
    private readonly ILogger _logger;

    public BuyEventTicketCommandHandler(ILanvolioContext context, UserIdentity userIdentity, IPublisher publisher,
        IPaymentProviderFactory paymentProviderFactory, ILogger<BuyEventTicketCommand> logger)
    {
        _context = context;
        _userIdentity = userIdentity;
        _publisher = publisher;
        _paymentProviderFactory = paymentProviderFactory;
        _logger = logger;
    }

    /// <summary>
    /// Checks run in a fixed order: duplicate purchase, event or ticket found, sold out, ticket
    /// count, then payment URL. So a request can fail on an earlier check before a later one is
    /// reached.
    /// </summary>
    public async Task<IResult<TicketPurchaseInfo>> Handle(BuyEventTicketCommand request,
        CancellationToken cancellationToken)
    {
        try
        {
            // Read-only projection. It yields null when the event id doesn't match or the event
            // isn't Active. EventTicketTypes holds at most the requested ticket type, and
            // TicketPurchases holds only the caller's own rows, each with its payment status.
            var eventInfo = await _context.Events
                .Include(d => d.EventTickets.Where(s => s.Id == request.TicketTypeId))
                .Where(d => d.Id == request.EventId && d.Status == RecordStatus.Active)
                .AsNoTracking()
                .Select(d => new
                {
                    d.Id,
                    d.Title,
                    d.EventType,
                    d.MaxTicketPurchase,
                    d.StartDate,
                    d.EndDate,
                    EventTicketTypes = d.EventTickets
                        .Where(s => s.Id == request.TicketTypeId)
                        .Select(s => new { s.Id, s.Amount, s.Name, s.Quantity })
                        .ToList(),
                    TicketPurchases = d.TicketPurchases
                        .Where(s => s.UserId == _userIdentity.UserId)
                        .Select(s => new
                        {
                            s.Name,
                            s.Amount,
                            s.Email,
                            s.Phone,
                            s.EventTicketId,
                            PaymentStatus = s.Payment.PaymentStatus
                        }).ToList()
                })
                .FirstOrDefaultAsync(cancellationToken);

            // A repeat counts only when a stored name matches request.Name case-insensitively and
            // that payment succeeded, so pending or failed attempts can be retried. This returns
            // Success with a message and no TicketPurchaseInfo.
            if (eventInfo != null && eventInfo.TicketPurchases.Any(d =>
                    string.Compare(d.Name, request.Name, StringComparison.OrdinalIgnoreCase) == 0 &&
                    d.PaymentStatus == PaymentStatus.Success))
                return Result.Success<TicketPurchaseInfo>(
                    eventInfo.EventType == EventType.Ticketed
                        ? "Ticket already purchased"
                        : "You're already part of this hangout");

            // Because the projection already filtered ticket types to TicketTypeId, the first
            // entry is the requested type, or null if it doesn't belong to this event.
            var ticketInfo = eventInfo?.EventTicketTypes?.FirstOrDefault();
            if (eventInfo == null || ticketInfo == null)
                return Result.NotFound<TicketPurchaseInfo>("Invalid event or ticket");

            //CHECK IF SOLD OUT
            var ticketSold = await _context.TicketPurchases.Include(d => d.Payment)
                .Where(d => d.EventId == request.EventId &&
                                 d.Payment.PaymentStatus == PaymentStatus.Success &&
                                 d.EventTicketId == request.TicketTypeId)
                .SumAsync(d => d.TicketCount);

            // Only successful payments for this event and ticket type are summed. With
            // MaxTicketPurchase 100, 98 already sold and a request for 3, the total of 101 exceeds
            // 100, so the request is refused.
            if (ticketSold + request.TicketCount > eventInfo.MaxTicketPurchase)
                return Result.Failure<TicketPurchaseInfo>("Tickets sold out", ResultCode.Warning);

            // Because this check runs after the sold-out sum, a zero or negative count reaches it
            // only when that sum didn't already exceed the limit.
            if (request.TicketCount <= 0)
                return Result.Failure<TicketPurchaseInfo>("Invalid ticket count", ResultCode.Warning);

            //GENERATE REFERENCE NO
            var refNo = Guid.NewGuid().ToString();
            // The total is the unit price times the count, for example 5000 × 2 = 10000. The
            // Payment stores this total, while TicketPurchase.Amount keeps the unit price.
            var amountToPay = ticketInfo.Amount * request.TicketCount;
            var paymentChannelId = request.PaymentChannelId;

            //GENERATE PAYMENT URL
            var paymentUrl = "";
            if (eventInfo.EventType == EventType.Ticketed)
            {
                // The channel id defaults to FlutterWave when none is given. The provider is
                // looked up by the fixed name "FlutterWave" whatever the channel id says.
                paymentChannelId ??= "FlutterWave";
                var paymentProvider = _paymentProviderFactory.GetProvider("FlutterWave");
                if (paymentProvider == null)
                    return Result.Failure<TicketPurchaseInfo>("No payment provider configured!",
                        ResultCode.Warning);
                // Contact details fall back to the user identity. refNo is sent as the transaction
                // reference and is also stored as the Payment's ReferenceNo, which ties the
                // provider transaction to this record.
                paymentUrl = await paymentProvider.GetPaymentUrl(new PaymentDetailsParam
                {
                    CustomerEmail = request.Email ?? _userIdentity.Email,
                    Amount = amountToPay,
                    CustomerPhoneNo = request.PhoneNo ?? _userIdentity.PhoneNo,
                    CustomerName = request.Name ?? _userIdentity.FullName,
                    Currency = "NGN",
                    TransactionRef = refNo
                });

                // An empty or whitespace URL stops the purchase before anything is saved.
                if (string.IsNullOrWhiteSpace(paymentUrl))
                    return Result.Failure<TicketPurchaseInfo>("Invalid payment url", ResultCode.Warning);
            }
            else
            {
                // Free events skip the provider, paymentUrl stays empty, and the Payment below is
                // marked Success at once.
                paymentChannelId = "Lanvolio"; //no payment required
            }

            // The Payment is nested in the purchase, so both rows are written by the same
            // SaveChangesAsync call.
            var ticketPurchase = new Lanvolio.Payments.Models.Entities.TicketPurchase
            {
                Id = Guid.NewGuid(),
                EventId = request.EventId,
                UserId = _userIdentity.UserId,
                Name = request.Name ?? _userIdentity.FullName,
                Phone = request.PhoneNo ?? _userIdentity.PhoneNo,
                Email = request.Email ?? _userIdentity.Email,
                EventTicketId = request.TicketTypeId,
                TicketCount = request.TicketCount,
                Amount = ticketInfo.Amount,
                TicketTypeName = ticketInfo.Name,
                Payment = new Lanvolio.Payments.Models.Entities.Payment
                {
                    Id = Guid.NewGuid(),
                    Amount = amountToPay,
                    DateEntered = DateTime.UtcNow,
                    ReferenceNo = refNo,
                    Narration = $"{request.Name} purchase for event {eventInfo.Title}",
                    PaymentChannelId = paymentChannelId,
                    UserId = _userIdentity.UserId,
                    Status = RecordStatus.Active,
                    PaymentStatus = eventInfo.EventType == EventType.Ticketed
                        ? PaymentStatus.Pending
                        : PaymentStatus.Success
                }
            };

            //CREATE NEW TICKET
            _context.TicketPurchases.Add(ticketPurchase);
            // The event is published and the response built only when at least one row was
            // written. Otherwise a retry message is returned and nothing is published.
            if (await _context.SaveChangesAsync(cancellationToken) > 0)
            {
                //publish event: OTHER SERVICES THAT NEEDS TO RESPOND TO THIS IS LISTENED TO BY THEIR HANLDER
                await _publisher.Publish(new TicketPurchasedEvent(request, ticketPurchase, _userIdentity),
                    cancellationToken);

                // For non-ticketed events the returned URL is the empty string.
                var response = new TicketPurchaseInfo(ticketPurchase.Id, ticketPurchase.Payment.ReferenceNo,
                    ticketPurchase.Name, amountToPay, paymentUrl);

                return Result.Success("Ticket purchase successfully", response);
            }

            return Result.Failure<TicketPurchaseInfo>(
                "Unable to purchase ticket at this time. Please try again",
                ResultCode.Warning);
        }
        catch (HttpRequestException hre)
        {
            // An HTTP failure from the provider call is logged and mapped to a warning result.
            _logger.LogError(hre, hre.ToString());
            return Result.Failure<TicketPurchaseInfo>("Failed to get payment url", ResultCode.Warning);
        }
        catch (Exception ex)
        {
            // Any other exception, database errors included, is logged and returns the same
            // payment-URL message.
            _logger.LogError(ex, ex.ToString());
            return Result.Failure<TicketPurchaseInfo>("Failed to get payment url", ResultCode.Warning);
        }
    }
}
