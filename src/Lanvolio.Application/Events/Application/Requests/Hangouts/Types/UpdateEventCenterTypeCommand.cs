/*
 * Renames and re-describes an existing event centre type, stamping the current user and UTC time
 * as the modifier. It returns NotFound for an unknown id and a failure when another type already
 * has the requested name. Otherwise it reports whether the save wrote anything.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests.Hangouts.Types
{
    public class UpdateEventCenterTypeCommand : ICommand
    {
        public string Name { get; set; } = null!;
        public string Description { get; set; } = null!;
        public Guid TypeId { get; set; }

        public class Handler : ICommandHandler<UpdateEventCenterTypeCommand>
        {
            private readonly ILanvolioContext _context;
            private readonly UserIdentity _userIdentity;

            public Handler(ILanvolioContext context, UserIdentity userIdentity)
            {
                _context = context;
                _userIdentity = userIdentity;
            }

            public async Task<IResult> Handle(UpdateEventCenterTypeCommand request,
                CancellationToken cancellationToken)
            {

                var type = await _context.EventCentreTypes.FirstOrDefaultAsync(d => d.Id == request.TypeId);
                if (type is null)
                {
                    return Result.NotFound("EventCenterType not found!");
                }

                // check if name already exist
                if (await _context.EventCentreTypes.AnyAsync(d => d.Name == request.Name && d.Id != request.TypeId))
                {
                    return Result.Failure("EventCenterType already exist");
                }

                type.Name = request.Name;
                type.Description = request.Description;

                // ModifiedBy and DateModified change on every pass that reaches here, so a request
                // repeating the same name and description still produces a save.
                type.ModifiedBy = _userIdentity.UserId;
                type.DateModified = DateTime.UtcNow;


                var IsSave = await _context.SaveChangesAsync() > 0;

                return IsSave
                    ? Result.Success("EventCenterType updated successfully")
                    : Result.Failure("Failed to update the EventCenterType");
            }
        }
    }
}
