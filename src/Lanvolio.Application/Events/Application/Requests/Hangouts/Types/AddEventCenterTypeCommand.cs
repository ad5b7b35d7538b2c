/*
 * Registers a new event centre type, refusing a name that already exists, and returns the saved
 * type as a DTO. The name check and the insert are separate database calls. The success message
 * speaks of a hangout type.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests.Hangouts.Types;

public class AddEventCenterTypeCommand : ICommand<EventCenterTypeDto>
{
    public string Name { get; set; }
    public string Description { get; set; }

    public class Handler : ICommandHandler<AddEventCenterTypeCommand, EventCenterTypeDto>
    {
        private ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;

        public Handler(ILanvolioContext context, UserIdentity userIdentity)
        {
            _context = context;
            _userIdentity = userIdentity;
        }
        public async Task<IResult<EventCenterTypeDto>> Handle(AddEventCenterTypeCommand request, CancellationToken cancellationToken)
        {
            // Names are compared with == as given, with no lowering or trimming in this code, and
            // the check covers every stored type rather than a per-user set.
            var exist = await _context.EventCentreTypes.AnyAsync(d => d.Name == request.Name);
            if (exist)
            {
                return Result.Failure<EventCenterTypeDto>("Type already exist", ResultCode.Failure);
            }

            // Id and DateCreated are set here in code, so the DTO returned below can report the id
            // without reloading the entity.
            EventCentreType type = new()
            {
                Id = Guid.NewGuid(),
                Name = request.Name,
                Description = request.Description,
                CreatedBy = _userIdentity.UserId,
                DateCreated = DateTime.UtcNow
            };

            _context.EventCentreTypes.Add(type);
            // A row count of zero from SaveChangesAsync leads to the failure branch, and
            // exceptions from the save are not caught here.
            if (await _context.SaveChangesAsync(cancellationToken) > 0)
            {
                return Result.Success("Hangout type added", new EventCenterTypeDto
                {
                    Id = type.Id,
                    Name = type.Name,
                    Description = type.Description
                });
            }
            else
            {
                return Result.Failure<EventCenterTypeDto>("Unable to add type. Please try again!", ResultCode.Failure);
            }
        }
    }
}
