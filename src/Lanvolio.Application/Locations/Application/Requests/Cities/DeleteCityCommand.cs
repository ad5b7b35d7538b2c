/*
 * Deletes a city by its id. It gives not-found when no row matches, and a success message naming
 * the deleted city after a save that writes at least one row.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Locations.Application.Requests.Cities;

public class DeleteCityCommand : Command
{
    /// <summary>
    /// ASP.NET Core model binding fills this from the route value of the same name.
    /// </summary>
    [FromRoute]
    public Guid CityId { get; set; }

    public DeleteCityCommand(Guid cityId)
    {
        CityId = cityId;
    }

    public class Handler : CommandHandler<DeleteCityCommand>
    {
        private readonly ILanvolioContext _context;
        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public override async Task<IResult> Handle(DeleteCityCommand request, CancellationToken cancellationToken)
        {
            // Looks the city up by Id, so a missing row gives null instead of an exception.
            var city = await _context.Cities.FirstOrDefaultAsync(d => d.Id == request.CityId);

            if(city == null)
            {
                return Result.NotFound("City does not exist");
            }

            _context.Cities.Remove(city);
            
            if(await _context.SaveChangesAsync() > 0)
            {
                // city.Name can still be read after Remove and the save, because the object stays
                // in memory.
                return Result.Success($"City {city.Name} deleted");
            }

            return Result.Failure("Unable to delete city. Please try again");
        } 
    }
}
