/*
 * Creates an event for the calling user, with validation as early returns in a fixed order:
 * overlapping periods, past dates, venue lookup and capacity, then an optional image upload. The
 * event is saved with one default ticket tier. Only when the save writes rows is an
 * EventCreatedEvent published and the event reloaded as the returned EventDto. Any exception is
 * logged and becomes a generic failure.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Services.Files;
using Microsoft.Extensions.Logging;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Application.Repository.Extensions;
using Lanvolio.Models.Events.Entities;
using Lanvolio.Events.Models.Entities;

namespace Lanvolio.Events.Application.Requests;

public record EventCreatedEvent(Guid EventId, CreateEventCommand Command) : INotification;

public  class CreateEventCommandHandler:ICommandHandler<CreateEventCommand,EventDto>
{
    private readonly ILanvolioContext _context;
    private readonly IPublisher _publisher;
    private readonly UserIdentity _userIdentity;
    private readonly IFileUploadService _fileUploader;
    private readonly ILogger _logger;

    public CreateEventCommandHandler(IPublisher mediator, ILanvolioContext context, UserIdentity userIdentity, 
        IFileUploadService fileUploader, ILogger<CreateEventCommandHandler> logger)
    {
        _publisher = mediator;
        _context = context;
        _userIdentity = userIdentity;
        _fileUploader = fileUploader;
        _logger = logger;
    }

    public async Task<IResult<EventDto>> Handle(CreateEventCommand request, CancellationToken cancellationToken)
    {
        try
        {
            // Rejects a request whose period overlaps one of the caller's existing events. For
            // example, an existing event on days 1–10 blocks a request for 3–5 and one for 8–12.
            if (await _context.Events.AnyAsync(d => d.CreatedBy == _userIdentity.UserId && request.StartDate <= d.EndDate && request.EndDate >= d.StartDate))
            {
                return Result.Failure<EventDto>("You already have an existing event slated for the same period");
            } 
            
            // The start is compared by calendar date and the end against today's midnight UTC, so
            // an event ending today passes. The overlap check runs first, so a past request that
            // also overlaps gets the overlap message.
            if (request.StartDate.Date < DateTime.UtcNow.Date || (request.EndDate < DateTime.UtcNow.Date))
            {
                return Result.Failure<EventDto>("You can not create or update event for past dates");
            }
            // Zero or negative means no limit, and int.MaxValue holds that until the venue
            // capacity clamps it.
            var maxNumberOfTickets = request.NumberOfTickets <= 0 ? int.MaxValue : request.NumberOfTickets;
            // Every path that reaches the entity construction has assigned a non-null venue,
            // because the else branch and the null check both return early.
            EventCentre? venue;
            if (request.VenueId.HasValue && request.VenueId.Value != Guid.Empty)
            {
                 venue = await _context.EventCentres.FirstOrDefaultAsync(d => d.Id == request.VenueId);
                if(venue == null)
                {
                    return Result.Failure<EventDto>("Invalid venue");
                }

                // Only free events are rejected for exceeding capacity, and other types are
                // clamped below. An uncapped free request fails too, because 0 tickets becomes
                // int.MaxValue, which is above any capacity.
                if (maxNumberOfTickets > venue.Capacity && request.EventType == Models.Enums.EventType.Free)
                {
                    return Result.Failure<EventDto>("Tickets exceed centre capacity");
                }

                // The stored cap is the requested count, at most the venue capacity. For example,
                // 50 requested at a venue with capacity 200 stores 50, and uncapped stores 200.
                maxNumberOfTickets = Math.Min(maxNumberOfTickets, venue.Capacity);
            }
            else
            {
                return Result.Failure<EventDto>("Please select a valid venue");
            }

            UploadResult? uploadResult = null;
            // An empty image counts as none and leaves ImageUrl null, and a failed upload stops
            // creation before anything is written.
            if (request.Image != null && request.Image.Length > 0)
            {
                uploadResult = await _fileUploader.Upload(request.Image, "/uploads/events/"); 
                if (!uploadResult.IsSuccessful)
                    return Result.Failure<EventDto>(uploadResult.Message);
            }

            // Daily times are fixed at 08:00 to 23:00. A MinAge of 0 becomes 18 and a MaxAge of 0
            // becomes int.MaxValue, and a null persona list leaves EventPersonas null.
            var evt = new Models.Entities.Event()
            {
                ImageUrl = uploadResult?.Path,
                Title = request.Title,
                Description = request.Description,
                StartDate = request.StartDate,
                EndDate = request.EndDate,
                StopTime = TimeSpan.FromHours(23),
                StartTime = TimeSpan.FromHours(8),
                Venue = venue.Address,
                VenueName = venue.Name,
                VenueLat = venue.Lat,
                VenueLng = venue.Lng,
                Amount = request.Amount,
                FundingType = request.FundingType,
                CreatedBy = _userIdentity.UserId,
                DateCreated = DateTime.UtcNow,
                EventType = request.EventType,
                MaxTicketPurchase = maxNumberOfTickets,
                EventCentreId = request.VenueId,
                UserId = _userIdentity.UserId,
                MinAge = request.MinAge == 0 ? 18 : request.MinAge,
                MaxAge = request.MaxAge == 0 ? int.MaxValue : request.MaxAge,
                AdCoverageTypeId = request.AdCoverageTypeId,
                AdPaymentTypeId = request.AdPaymentTypeId,
                Status = RecordStatus.Active,
                EventPersonas = request.Personas?.Select(d => new EventPersona() { PersonaId = d }).ToList()
            };
            // The single Regular tier is priced at the event amount and sized to the stored cap,
            // so 50 requested at a 200-capacity venue gives a Quantity of 50.
            evt.EventTickets = new List<EventTicket>
                {
                    
                    new EventTicket()
                    {
                        Id = Guid.NewGuid(),
                        Name = "Regular",
                        Amount = request.Amount,
                        Quantity = maxNumberOfTickets,
                        CreatedBy = _userIdentity.UserId,
                        DateCreated = DateTime.UtcNow
                    }
                };
            _context.Events.Add(evt);
            
            // When the save writes zero rows, the notification is skipped and the retry failure
            // below is returned.
            if (await  _context.SaveChangesAsync(cancellationToken) > 0)
            {
                 
                await _publisher.Publish(new EventCreatedEvent(evt.Id, request), cancellationToken);

                var evtDto = await _context.GetEventDetails(evt.Id, _userIdentity.UserId);
                var message = request.EventType == Models.Enums.EventType.Free ? "Event created successfully" : "Event created successfully. Your event will be reviewed and published shortly";
                return Result.Success(message, evtDto);
            }
            return Result.Failure<EventDto>("Unable to create event.Please try again");
        }
        catch (Exception e)
        {
            // Exceptions from publishing or reloading also land here after the event is saved, so
            // a stored event can be reported to the caller as a failure.
            _logger.LogError(e, e.ToString());
            return Result.Failure<EventDto>("Oops. An error occured. Please try again");
        }
    }
}
