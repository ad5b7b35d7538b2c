/*
 * Creates an event centre for the current user and returns it as a DTO. The handler rejects a name
 * already used by an active centre in the same country. It then builds the entity with one type
 * mapping per requested type id and saves it. After the save it loads the referenced types so the
 * DTO can carry their names, and publishes an EventCentreCreatedEvent notification through MediatR
 * before answering. Outcomes come back as Result values.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests.Hangouts.Locations
{
    /// <summary>
    /// Input for creating a centre; Name and EventCenterTypes are declared non-null, and each Guid
    /// in EventCenterTypes becomes one mapping row.
    /// </summary>
    public class CreateEventCenterCommand : ICommand<EventCenterDto>
    {
        public CreateEventCenterCommand() { }
        public string Name { get; set; } = null!;
        public string? Description { get; set; }
        public string? Address { get; set; }
        public Guid? StateId { get; set; }
        public Guid CountryId { get; set; }
        public Guid? LgaId { get; set; }
        public Guid? TownId { get; set; }
        public Guid[] EventCenterTypes { get; set; } = null!;
    }

    public class CreateEventCenterCommandHandler : ICommandHandler<CreateEventCenterCommand, EventCenterDto>
    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;
        private readonly IPublisher _publisher;

        public CreateEventCenterCommandHandler(ILanvolioContext context,
            UserIdentity userIdentity, IPublisher publisher)
        {
            _context = context;
            _userIdentity = userIdentity;
            _publisher = publisher;
        }

        public async Task<IResult<EventCenterDto>> Handle(CreateEventCenterCommand request,
            CancellationToken cancellationToken)
        {

            // Both sides of the name match are lowered, so "Hall A" and "hall a" in the same
            // country count as one centre; inactive centres are ignored, so their names can be
            // reused.
            var isExist = await _context.EventCentres
                .Where(d => d.CountryId == request.CountryId
                            && d.Name.ToLower() == request.Name.ToLower()
                            && d.Status == Lanvolio.Utility.Enums.RecordStatus.Active)
                .AnyAsync();

            if (isExist)
            {
                return Result.Failure<EventCenterDto>("Event location already exist!");
            }

            // Both UserId and CreatedBy come from the current identity; the delete handler later
            // compares CreatedBy with the caller to decide who may delete.
            var location = new EventCentre
            {
                CountryId = request.CountryId,
                StateId = request.StateId,
                TownId = request.TownId,
                LgaId = request.LgaId,
                Name = request.Name,
                Description = request.Description,
                Address = request.Address,
                UserId = _userIdentity.UserId,
                CreatedBy = _userIdentity.UserId
            };

            // create the location type.
            location.EventCenterTypeMappings = request.EventCenterTypes.Select(d => new EventCentreTypeMapping()
            {
                EventCentreTypeId = d,
                DateEntered = DateTime.UtcNow,
                EnteredBy = _userIdentity.UserId
            }).ToList();

            _context.EventCentres.Add(location);

            // The count covers the centre and its mappings, e.g. two type ids give three inserted
            // rows; zero means nothing was written and the failure result is returned.
            var isSave = await _context.SaveChangesAsync(cancellationToken) > 0;
            if (isSave)
            {
                // Loading the types into the context lets EF Core fill in each mapping's
                // EventCentreType navigation; without it the DTO projection below would read Name
                // from a null reference.
                await _context.EventCentreTypes.Where(d => request.EventCenterTypes.Contains(d.Id)).LoadAsync(cancellationToken);
                //Raise the event center created. 
                await _publisher.Publish(new EventCentreCreatedEvent(location, request, DateTime.UtcNow,
                    _userIdentity.UserId));


                return Result.Success("Event center created successfully", new EventCenterDto()
                {
                    Id = location.Id,
                    Name = location.Name,
                    Description = location.Description,
                    CountryId = location.CountryId,
                    StateId = location.StateId,
                    TownId = location.TownId,
                    LgaId = location.LgaId,
                    EventCenterTypes = location
                        .EventCenterTypeMappings.Select(d => new EventCenterTypeDto()
                        {
                            Id = d.EventCentreTypeId,
                            Name = d.EventCentreType.Name,
                            Description = d.EventCentreType.Description
                        }).ToArray()
                });
            }

            return Result.Failure<EventCenterDto>("Unable to create location. Please try again");
        }
    }

    /// <summary>
    /// Notification raised after a successful save, carrying the saved entity, the original
    /// command, the UTC time and the creating user's id.
    /// </summary>
    public record EventCentreCreatedEvent(EventCentre EventCentre, CreateEventCenterCommand Command, DateTime DateCreated
        , Guid CreatedBy) : INotification
    {
    }
}
