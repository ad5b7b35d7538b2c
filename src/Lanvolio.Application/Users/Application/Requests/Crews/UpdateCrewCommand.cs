/*
 * Renames a crew after checking that the current user owns it, and stamps ModifiedBy and
 * DateModified. Unlike the other crew handlers it has no try/catch, so database exceptions
 * propagate to the caller.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using ICommand = Lanvolio.Utility.Requests.ICommand;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Application.Requests.Crews;

public class UpdateCrewCommand : ICommand
{
    public Guid CrewId { get; set; }
    public string Name { get; set; }

    public class Handler : ICommandHandler<UpdateCrewCommand>

    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;

        public Handler(ILanvolioContext context, UserIdentity userIdentity)
        {
            _context = context;
            _userIdentity = userIdentity;
        }

        public async Task<IResult> Handle(UpdateCrewCommand request, CancellationToken cancellationToken)
        {
            // Loaded by id alone, so the two checks below can return NotFound for a missing crew
            // and a separate failure for a crew owned by someone else.
            var crew = await _context.Crews.Where(d => d.Id == request.CrewId)
                .FirstOrDefaultAsync();
            if (crew == null)
            {
                return Result.NotFound("Group does not exist!");
            }

            if (crew.UserId != _userIdentity.UserId)
            {
                return Result.Failure("You do not have permissison to update this group");
            }

            // The name is taken as sent, without the duplicate-name check that creation performs.
            crew.Name = request.Name;
            crew.ModifiedBy = _userIdentity.UserId;
            crew.DateModified = DateTime.UtcNow;
            var affectedRows = await _context.SaveChangesAsync(cancellationToken);
            if (affectedRows > 0)
            {
                return Result.Success("Group updated successfully");
            }

            return Result.Failure("Unable to update the group. Please try again!", ResultCode.Error);
        }
    }
}
