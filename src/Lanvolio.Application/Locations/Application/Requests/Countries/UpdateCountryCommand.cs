/*
 * Renames an existing country found by primary key, and gives not-found when the key is unknown.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Locations.Application.Requests.Countries;

public class UpdateCountryCommand : ICommand
{
    public Guid Id { get; set; }
    public string Name { get; set; }

    public class Handler : ICommandHandler<UpdateCountryCommand>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public async Task<IResult> Handle(UpdateCountryCommand request, CancellationToken cancellationToken)
        {
            // FindAsync returns a tracked entity, or null when no country has this key.
            var country = await _context.Countries.FindAsync(request.Id);

            if(country == null)
            {
                return Result.NotFound("Country does not exist!");
            }

            country.Name = request.Name;
            // Update marks every property of the country as modified, so the save issues an update
            // whenever the country exists.
            _context.Countries.Update(country);

            // One or more rows written counts as success.
            if(await _context.SaveChangesAsync() >= 1)
            {
                return Result.Success("Country updated successfully");
            }

            return Result.Failure("Failed to update country");
        }
    }
}
