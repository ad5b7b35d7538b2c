/*
 * Creates a role from an AddRoleCommand after rejecting names already in use, and returns the new
 * role's Id on success.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility.DTO.Results;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Requests.Roles;

public class AddRoleCommandHandler : IRequestHandler<AddRoleCommand, Result<Guid>>
{
    private readonly ILanvolioContext _context;

    public AddRoleCommandHandler(ILanvolioContext context)
    {
        _context = context;
    }


    public async Task<Result<Guid>> Handle(AddRoleCommand request, CancellationToken cancellationToken)
    {
        // check if role already exist

        if (await _context.Roles.AnyAsync(d => d.Name.ToLower() == request.Name.ToLower()))
        {
            return Result.Failure<Guid>("Role already exist");
        }

        var role = new Role()
        {
            Name = request.Name,
            Description = request.Description,
        };

        _context.Roles.Add(role);

        // A save that writes no rows yields Failure; otherwise role.Id is read after saving and
        // returned with an empty message.
        if (await _context.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success("", role.Id);
        }

        return Result.Failure<Guid>("Unable to create role");
    }

}
