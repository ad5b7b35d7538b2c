/*
 * Lists roles as pages of RoleDto, optionally narrowed by a name fragment and by a set of ids. The
 * filters build one query, which is projected to DTOs, read without tracking and handed to
 * AsPaginatedList with the request's Page and PageSize.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Users.DTO;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;
using MediatR;
using Microsoft.AspNetCore.Http.Features;

namespace Lanvolio.Users.Requests.Roles;

public class GetRolesQuery :IPaginatedQuery<PaginatedList<RoleDto>>
{
    public string Name { get; set; }
    
    public Guid[] Id { get; set; }


    #region IPaginatedQuery<PaginatedList<RoleDto>> Members

    public int Page { get; set; }
    public int PageSize { get; set; }

    #endregion
}

public class GetRolesQueryHandler : IPaginatedQueryHandler<GetRolesQuery, PaginatedList<RoleDto>>
{
    private readonly ILanvolioContext _context;

    public GetRolesQueryHandler(ILanvolioContext context)
    {
        _context = context;
    }
    
    public async Task<IResult<PaginatedList<RoleDto>>> Handle(GetRolesQuery request, CancellationToken cancellationToken)
    {
        // The guard passed with the name filter is true only for a non-empty Name, and the one
        // with the id filter only for a non-null array with at least one element, so Id = [] gives
        // false. Contains makes the name test a substring match.
        var query = _context.Roles
            .If(!string.IsNullOrEmpty(request.Name),d=>d.Name.Contains(request.Name))
            .If(request.Id is {Length: > 0}, d => request.Id.Contains(d.Id));

        
        var results = await query    
            .Select(d => new RoleDto()
            {
                Id = d.Id,
                Name = d.Name,
                Description = d.Description
            }).AsNoTracking()
            .AsPaginatedList(request.Page, request.PageSize);
        
        return Result.Success("", results);
    }
}
