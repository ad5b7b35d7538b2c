/*
 * Defines a request to remove a role by id, and the handler that loads the role, deletes it and
 * reports whether the save succeeded.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Utility.DTO.Results;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Requests.Roles;

public class DeleteRoleCommand :IRequest<Result<bool>>
{
    
    public Guid RoleId { get; set; }
    public string Reason { get; set; }
}

public class DeleteRoleCommandHandler : IRequestHandler<DeleteRoleCommand, Result<bool>>
{
    private readonly ILanvolioContext _context;

    public DeleteRoleCommandHandler(ILanvolioContext context)
    {
        _context = context;
    }
    public async Task<Result<bool>> Handle(DeleteRoleCommand request, CancellationToken cancellationToken)
    {
        var role = await _context.Roles.FirstOrDefaultAsync(d => d.Id == request.RoleId);

        if (role == null)
        {
            return Result.NotFound<bool>("Role does not exist");
        }

        // Unlike the menu and permission commands, which flag rows as deleted, this removes the
        // role entity itself through the context.
        _context.Roles.Remove(role);
        
        // Success carries true; a save that affects no rows returns Failure with a retry message.
        if (await _context.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success("Role deleted successful", true);
        }
        
        return Result.Failure<bool>("Unable to delete role at this time. Please try again");
        
    }
}
