/*
 * Lists cities as id and name pairs, optionally narrowed by LGA and state. The handler builds one
 * database query and wraps the list in a success result.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Locations.Models.DTO;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Locations.Application.Requests.Cities;

public class GetCitiesQuery : IQuery<List<CityDto>>
{
	public Guid? LgaId { get; set; }
	public Guid? StateId { get; set; }

	public class Handler : IQueryHandler<GetCitiesQuery, List<CityDto>>
	{
		private readonly ILanvolioContext _context;
		public Handler(ILanvolioContext context) => _context = context;

		public async Task<IResult<List<CityDto>>> Handle(GetCitiesQuery request, CancellationToken cancellationToken)
		{
			// Each filter applies only when its id has a value. With both ids, a city must match
			// both. With neither, every city is returned.
			var cities = await _context.Cities
				.If(request.LgaId.HasValue, d => d.LgaId == request.LgaId)
				.If(request.StateId.HasValue, d => d.StateId == request.StateId)
				.Select(d => new CityDto { Id = d.Id, Name = d.Name }).ToListAsync();
			
			// An empty match still succeeds, with the message "0 cities found".
			return Result.Success($"{cities.Count} cities found", cities);
		}
	}
}
