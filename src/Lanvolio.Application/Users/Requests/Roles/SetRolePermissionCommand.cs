/*
 * Replaces a role's permissions by soft-deleting the old ones and adding new ones. The role is
 * loaded with its RolePermissions. Each existing entry gets IsDeleted and a UTC DateDeleted, and
 * one RolePermission per requested code is appended before a single save.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Requests.Roles;

public class SetRolePermissionCommand :Command
{
    public Guid RoleId { get; set; }

    public string[] PermissionCode { get; set; }
}

public class SetRolePermissionCommandHandler : CommandHandler<SetRolePermissionCommand>
{
    private readonly ILanvolioContext _context;

    public SetRolePermissionCommandHandler(ILanvolioContext context)
    {
        _context = context;
    }
    
    public override async Task<IResult> Handle(SetRolePermissionCommand request, CancellationToken cancellationToken)
    {
        //verify role
        
        var role = await _context.Roles.Include(d => d.RolePermissions).FirstOrDefaultAsync(d => d.Id == request.RoleId);

        if (role == null)
        {
            return Result.NotFound("Role does not exist");
        }
        
        // Old rows are kept and flagged rather than removed, so earlier grants stay in the table
        // marked deleted.
        role.RolePermissions.ForEach(d =>
        {
            d.IsDeleted = true;
            d.DateDeleted = DateTime.UtcNow;
        });
        
        //add permission
        role.RolePermissions.AddRange(request.PermissionCode.Select(d => new RolePermission()
        {
            RoleId = request.RoleId,
            PermissionCode = d
        }));

        // For example, a role with two old permissions and PermissionCode = ["A"] ends with three
        // rows, one of them active; a null PermissionCode throws before the save is reached.
        if (await _context.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success("Permission saved successfully");
        }
        
        return Result.Failure("Unable to set permission please try again");
    }
}
