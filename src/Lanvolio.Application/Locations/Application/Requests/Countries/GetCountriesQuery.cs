/*
 * Lists countries, optionally narrowed to one name, and projects each into a DTO. Each DTO holds
 * the country's id, name, code, a flag image path built from its name, and its states.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Locations.Models.DTO;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace Lanvolio.Locations.Application.Requests.Countries;

/// <summary>
/// Get Country Query command object
/// </summary>
/// <returns> IResult Success or Failure Query of New Update Country Object</returns>
public class GetCountriesQuery : IQuery<List<CountryDto>>
{
    /// <summary>
    /// When Name is null or empty, the condition passed to If alongside the name filter is false.
    /// </summary>
    public string? Name { get; set; }
    public bool IncludeStates { get; set; }

    public class Handler : IQueryHandler<GetCountriesQuery, List<CountryDto>>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public async Task<IResult<List<CountryDto>>> Handle(GetCountriesQuery request, CancellationToken cancellationToken)
        {
            var countries = await _context.Countries
            .If(!string.IsNullOrEmpty(request.Name), d => d.Name.ToLower() == request.Name.ToLower())
            .Select(d => new CountryDto
            {
                Id = d.Id,
                Name = d.Name,
                CountryCode = d.Code,
                FlagUrl = "https://files.example/files/flag/" + d.Name.ToLower() + ".png",
                States = d.States.Select(s => new StateDto
                {
                    Id = s.Id,
                    Name = s.Name,
                    CountryId = s.CountryId
                }).ToList()
            }).ToListAsync();

            // Success is returned with an empty message even when the list is empty.
            return Result.Success("", countries);
        }
    }
}
