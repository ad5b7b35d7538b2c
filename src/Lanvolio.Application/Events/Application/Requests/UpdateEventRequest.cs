/*
 * Updates an existing event on behalf of its creator. The handler checks that the event is active
 * and was created by the caller, then optionally uploads a new image. If a venue is given, it is
 * resolved and used to cap ticket numbers. The handler then overwrites the event fields and saves.
 * Only after a successful save does it publish an EventUpdatedEvent and return details reloaded
 * from the context.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Application.Repository.Extensions;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Events.Models.Enums;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using Lanvolio.Utility.Services.Files;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests;

/// <summary>
/// Inherits every field of the create request and adds EventId to identify the event to change.
/// </summary>
public class UpdateEventCommand : CreateEventRequest, ICommand<EventDto>
{
  public Guid EventId { get; set; }
}

public class UpdateEventCommandHandler : ICommandHandler<UpdateEventCommand, EventDto>
{
    private readonly ILanvolioContext _context;
    private readonly IMediator _mediator;
    private readonly UserIdentity _userIdentity;
    private readonly IFileUploadService _fileService;
    private readonly IPublisher _publisher;

    public UpdateEventCommandHandler(IMediator mediator, ILanvolioContext context, UserIdentity userIdentity, IPublisher publisher, IFileUploadService fileService)
    {
        _mediator = mediator;
        _context = context;
        _userIdentity = userIdentity;
        _publisher = publisher;
        _fileService = fileService;
    }

    public async Task<IResult<EventDto>> Handle(UpdateEventCommand request, CancellationToken cancellationToken)
    {
        var eventRecord = await _context.Events.FirstOrDefaultAsync(d => d.Id == request.EventId);
        // Inactive events are reported exactly like missing ones, as not found.
        if (eventRecord == null || eventRecord.Status != RecordStatus.Active)
            return Result.NotFound<EventDto>("Event does not exist");

        // Ownership is checked against CreatedBy, not against the UserId field that is reassigned
        // further down.
        if (eventRecord.CreatedBy != _userIdentity.UserId)
            return Result.Failure<EventDto>("You do not have permission to update this event");

        UploadResult? uploadResult = null;
        // An absent or empty image keeps the current ImageUrl; a failed upload returns before any
        // field is changed.
        if (request.Image != null && request.Image.Length > 0)
        {
            uploadResult = await _fileService.Upload(request.Image, "/uploads/events/");
            if(!uploadResult.IsSuccessful)
                return Result.Failure<EventDto>(uploadResult.Message);
        }

        EventCentre? venue = default;
        // Zero or negative means unlimited, held as int.MaxValue. For example, 0 tickets at a
        // 500-capacity venue becomes 500 for a non-InPerson event, but an InPerson event with the
        // same request is rejected by the capacity check.
        var maxTicket = request.NumberOfTickets <= 0 ? int.MaxValue : request.NumberOfTickets;
        if(request.VenueId != null && request.VenueId != Guid.Empty)
        {
            venue = await _context.EventCentres.FirstOrDefaultAsync(d => d.Id == request.VenueId);
            if (venue == null)
                return Result.Failure<EventDto>("Invalid venue");

            // The capacity limit is enforced only for InPerson events; other types are clamped
            // silently by the next line.
            if (maxTicket > venue.Capacity && request.EventType == EventType.InPerson)
                return Result.Failure<EventDto>("Tickets exceed centre capacity");

            maxTicket = Math.Min(maxTicket, venue.Capacity);
        }
            

        // uploadResult is non-null exactly when this test holds, because Length >= 1 matches the
        // earlier Length > 0 check.
        eventRecord.ImageUrl = request.Image?.Length >= 1 ? uploadResult?.Path : eventRecord.ImageUrl;
        eventRecord.Title = request.Title;
        eventRecord.Description = request.Description;
        eventRecord.StartDate = request.StartDate;
        eventRecord.EndDate = request.EndDate;
        // Daily times are fixed at 08:00 to 23:00 whatever the request contains.
        eventRecord.StopTime = new(23, 0, 0);
        eventRecord.StartTime = new(8, 0, 0);
        if (venue != null)
        {
            eventRecord.Venue = venue.Address;
            eventRecord.VenueName = venue.Name;
            eventRecord.VenueLat = venue.Lat;
            eventRecord.VenueLng = venue.Lng;
        }
        eventRecord.Amount = request.Amount;
        eventRecord.FundingType = request.FundingType;
        eventRecord.ModifiedBy = _userIdentity.UserId;
        eventRecord.DateModified = DateTime.UtcNow;
        eventRecord.EventType = request.EventType;
        eventRecord.MaxTicketPurchase = maxTicket;
        // Without a venue, the previous centre id and venue fields stay as they were.
        eventRecord.EventCentreId = venue?.Id ?? eventRecord.EventCentreId;
        // UserId is reassigned to the caller, who by the check above is the creator.
        eventRecord.UserId = _userIdentity.UserId;
        eventRecord.AdCoverageTypeId = request.AdCoverageTypeId;
        eventRecord.AdPaymentTypeId = request.AdPaymentTypeId;
        eventRecord.Status = RecordStatus.Active;

        var record = await _context.SaveChangesAsync(cancellationToken);
        if (record > 0)
        {
            // Publishing happens only after a save that wrote rows, so handlers never see an
            // unsaved update.
            await _publisher.Publish(new EventUpdatedEvent(_userIdentity, DateTime.UtcNow, request, eventRecord));
            // The returned data is reloaded through GetEventDetails with the caller's id, rather
            // than being mapped from eventRecord.
            var data = await _context.GetEventDetails(request.EventId, _userIdentity.UserId);
            return Result.Success("Event updated successfully", data);
        }

        return Result.Failure<EventDto>("Unable to update the event");
    }
}
