/*
 * Inserts a country with the requested name and returns its id and name.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Locations.Models.DTO;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Locations.Application.Requests.Countries;

/// <summary>
/// Add Country command class
/// </summary>
/// <returns> IResult Success or Failure Addition of New Update Country Record and Parameter request</returns>
public class AddCountryCommand : ICommand<CountryDto>
{
    public Guid? Id { get; set; }
    public string Name { get; set; }

    public class Handler : ICommandHandler<AddCountryCommand, CountryDto>
    {
        private readonly ILanvolioContext _context;
        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public async Task<IResult<CountryDto>> Handle(AddCountryCommand request, CancellationToken cancellationToken)
        {
            var country = new Models.Entities.Country();
            // The entity is added before Name is set, which works because the context reads
            // tracked values only when saving.
            _context.Countries.Add(country);

            country.Name = request.Name;

            // One or more rows written means the insert went through. country.Id is read after
            // saving, so whatever key was assigned during add or save is the one returned.
            if(await _context.SaveChangesAsync() >= 1)
            {
                return Result.Success("Country saved successfully", new CountryDto() { Id = country.Id, Name = country.Name });
            }

            return Result.Failure<CountryDto>("Failed to add country");
        }
    }
}
