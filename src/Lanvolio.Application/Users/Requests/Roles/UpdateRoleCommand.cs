/*
 * Updates the name and description of an active role and stamps DateModified with the UTC time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Requests.Roles;

public class UpdateRoleCommand :Command
{
    public string Name { get; set; }
    public string Description { get; set; }
    public Guid RoleId { get; set; }
}

public class UpdateRoleCommandHandler : CommandHandler<UpdateRoleCommand>
{
    private readonly ILanvolioContext _context;

    public UpdateRoleCommandHandler(ILanvolioContext context)
    {
        _context = context;
    }

    public override async Task<IResult> Handle(UpdateRoleCommand request, CancellationToken cancellationToken)
    {
        var role = await _context.Roles.FirstOrDefaultAsync(d => d.Id == request.RoleId);

        // The null-conditional gives a missing role a null status, which is not ACTIVE, so absent
        // and non-active roles both return NotFound.
        if (role?.Status != RecordStatus.ACTIVE)
        {
            return Result.NotFound("Role does not exist");
        }
        
        role.Name = request.Name;
        role.Description = request.Description;
        // Because the timestamp changes on each call, the save normally writes the row even when
        // name and description are unchanged.
        role.DateModified = DateTime.UtcNow;
        
        if (await _context.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success("Role updated successfully");
        }
        
        return Result.Failure("Unable to update role. Please try again!");

    }
}
