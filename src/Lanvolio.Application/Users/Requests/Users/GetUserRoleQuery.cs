/*
 * Returns the active role assignments of one user as UserRoleDto items, wrapped in a success
 * result. The nested Handler filters the context's UserRoles by the query's UserId and an Active
 * status, then projects each row with its role name.
 */
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.DTO;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Requests.Users;

public class GetUserRoleQuery : IQuery<List<UserRoleDto>>
{
    public Guid UserId { get; }

    public GetUserRoleQuery(Guid userId)
    {
        UserId = userId;
    }

    public class Handler(ILanvolioContext context) : QueryHandler<GetUserRoleQuery, List<UserRoleDto>>
    {
        private readonly ILanvolioContext _context = context;

        public override async Task<IResult<List<UserRoleDto>>> Handle(GetUserRoleQuery request,
            CancellationToken cancellationToken)
        {
            // Rows that SetUserRoleCommand marks Deleted fail the Active filter. A user with no
            // active rows gets an empty list, still returned as success.
            List<UserRoleDto> roles = await _context.UserRoles.Include(d => d.Role)
                .Where(d => d.UserId == request.UserId && d.Status == RecordStatus.Active)
                .Select(d => new UserRoleDto
                {
                    RoleName = d.Role.Name,
                    RoleId = d.RoleId,
                    UserId = d.UserId,
                    Id = d.Id
                }).ToListAsync(cancellationToken);

            return Success("", roles);
        }
    }
}
