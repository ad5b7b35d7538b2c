/*
 * Carries a role's name and description; its handler returns the new role's Guid.
 */
using System;
using MediatR;
using Lanvolio.Utility.DTO.Results;

namespace Lanvolio.Users.Requests.Roles;

public class AddRoleCommand : IRequest<Result<Guid>>
{
    public string Name { get; set; }
    public string Description { get; set; }
}
