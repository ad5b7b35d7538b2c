/*
 * Returns active crews as DTOs with their member ids, narrowed by the query's user, crew id and
 * name when those are given.
 */
using Lanvolio.Users.DTO;
using Lanvolio.Users.Models.Entities;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanvolio.Users.Application.Requests.Crews;
using Lanvolio.Utility.Extensions;

namespace Lanvolio.Application.Repository.Extensions
{
  public static class CrewQueryExtension
  {

    /// <summary>
    /// Runs untracked, so the result is a read-only snapshot; when nothing matches, the awaited
    /// ToListAsync returns an empty list, not null.
    /// </summary>
    public static async Task<IList<CrewDto>> GetCrewList(this ILanvolioContext context, GetCrewQuery request)
    {
      // Name filtering uses Contains, which Entity Framework translates to a substring match whose
      // case sensitivity follows the database collation.
      return await context.Crews
        .Include(d => d.CrewMembers)
        .AsNoTracking()
        .Where(d => d.Status == Models.Enums.StatusEnum.Active)
        .If(request.UserId != null, d => d.UserId == request.UserId)
        .If(request.Id != null, d => d.Id == request.Id)
        .If(!string.IsNullOrWhiteSpace(request.Name), d => d.Name.Contains(request.Name))
        .Select(d => new CrewDto
        {
          Id = d.Id,
          Name = d.Name,
          ImageUrl = d.ImageUrl,
          Description = d.Description,
          Members = d.CrewMembers
          .Select(s => new CrewMemberDto
          {
            Id = s.Id,
            MemberId = s.MemberId,
          })
          .ToList()
        })
        .ToListAsync();
    }

  }
}
