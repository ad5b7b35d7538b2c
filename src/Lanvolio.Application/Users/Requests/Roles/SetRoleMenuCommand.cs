/*
 * Replaces the menu set of a role. The role is loaded with its RoleMenus, every existing entry is
 * flagged deleted, and a fresh RoleMenu is appended for each requested menu id, all in one save.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility.DTO.Results;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Requests.Roles;

public class SetRoleMenuCommand :IRequest<Result>
{
    public Guid RoleId { get; set; }

    public string[] MenuIds { get; set; }
}

public class SetRoleMenuCommandHandler : IRequestHandler<SetRoleMenuCommand, Result>
{
    private readonly ILanvolioContext _context;

    public SetRoleMenuCommandHandler(ILanvolioContext context)
    {
        _context = context;
    }
    public async Task<Result> Handle(SetRoleMenuCommand request, CancellationToken cancellationToken)
    {
        // Include loads the current entries so the loop below can flag them.
        var role = await _context.Roles.Include(d => d.RoleMenus).FirstOrDefaultAsync(d =>d.Id == request.RoleId);

        if (role is null)
        {
            return Result.NotFound<object>("Role does not exist");

        }

        role.RoleMenus.ForEach(d =>
        {
            d.IsDeleted = true;
            d.DateEntered = DateTime.UtcNow;
        });
        
        // MenuIds must not be null, and duplicates give duplicate rows. If the array is empty and
        // the role has no existing entries, nothing changes, so the save writes zero rows and
        // Failure is returned.
        role.RoleMenus.AddRange(request.MenuIds.Select(d => new RoleMenu()
        {
            MenuId = d,
            RoleId = request.RoleId
        }));
        
        if (await _context.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success<object>("Menu set successfully", null);
        }
        
        return Result.Failure("Unable to set role command");
    }
}
