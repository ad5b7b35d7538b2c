/*
 * Replaces a user's role assignments with the given role ids. Existing UserRole rows are kept but
 * marked Deleted, a new row is appended for each id, and one save persists both changes.
 */
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;

using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Requests.Users;

public class SetUserRoleCommand : ICommand
{
    public Guid UserId { get; set; }
    public Guid[] RoleIds { get; set; }
}

public class SetUserRoleCommandHandler(ILanvolioContext context) : ICommandHandler<SetUserRoleCommand>
{
    private readonly ILanvolioContext _context = context;

    public async Task<IResult> Handle(SetUserRoleCommand request, CancellationToken cancellationToken)
    {
        var user = await _context.Users.Include(d => d.UserRoles).FirstOrDefaultAsync(d => d.Id == request.UserId);
        if (user == null)
        {
            return Result.NotFound("User profile does not exist");
        }

        // Rows stay in the table with Deleted status, and GetUserRoleQuery returns only Active
        // rows, so the old assignments disappear from it. An empty RoleIds array leaves every
        // existing assignment deleted and adds none.
        user.UserRoles.ForEach(d => d.Status = RecordStatus.Deleted);
        user.UserRoles.AddRange(request.RoleIds.Select(d => new UserRole
        {
            RoleId = d,
            UserId = request.UserId
        }));

        if ((await _context.SaveChangesAsync(cancellationToken)) > 0)
        {
            return Result.Success("User role assigned successfully");
        }

        return Result.Failure("Unable to assign roles at the moment. Please try again");
    }
}
