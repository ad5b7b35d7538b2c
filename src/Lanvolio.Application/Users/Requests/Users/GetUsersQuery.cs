/*
 * Lists users one page at a time, optionally narrowed by a user name fragment. The handler builds
 * a query over the context's Users, projects each row to UserDto, and passes the result to
 * AsPaginatedList with the request's Page and PageSize.
 */
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using Lanvolio.Application.Repository;
using Lanvolio.Users.DTO;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Requests.Users;

public class GetUsersQuery : PaginatedQuery<UserDto>
{
    public string? UserName { get; set; }
}

public class GetUsersQueryHandler(ILanvolioContext context) : PaginatedQueryHandler<GetUsersQuery, UserDto>
{
    private readonly ILanvolioContext _context = context;

    public override async Task<PagedResult<UserDto>> Handle(GetUsersQuery request, CancellationToken cancellationToken)
    {
        return new PagedResult<UserDto>(await (_context.Users.Include(d => d.UserRoles)
            .ThenInclude(d => d.Role)
            .If(!string.IsNullOrEmpty(request.UserName), d => d.UserName.Contains(request.UserName))
            .Select(d => new UserDto
            {
                Id = d.Id,
                UserName = d.UserName,
                LastName = d.LastName,
                FirstName = d.FirstName,
                Email = d.Email,
            })).AsPaginatedList(request.Page, request.PageSize));
    }
}
