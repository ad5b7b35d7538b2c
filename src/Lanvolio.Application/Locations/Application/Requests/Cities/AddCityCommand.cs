/*
 * Creates a city under a state and an optional LGA. It first rejects a request whose name, LGA and
 * state together match an existing row, then inserts the new city and returns its data.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Locations.Models.DTO;
using Lanvolio.Locations.Models.Entities;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Locations.Application.Requests.Cities;


/// <summary>
/// Name and StateId are plain values on the request, while a null LgaId stands for a city with no
/// LGA.
/// </summary>
public class AddCityCommand : Command<CityDto>
{
    public string Name { get; set; }
    public Guid? LgaId { get; set; }
    public Guid StateId { get; set; }

    public class Handler : CommandHandler<AddCityCommand, CityDto>
    {
        private readonly ILanvolioContext _context;
        private readonly ILogger _logger;

        public Handler(ILanvolioContext context, ILogger<AddCityCommand> logger)
        {
            _context = context;
            _logger = logger;
        }

        public override async Task<IResult<CityDto>> Handle(AddCityCommand request, CancellationToken cancellationToken)
        {
            // All three fields must match for a duplicate. A city with the same name and state but
            // a different LgaId passes this check and is inserted.
            if(await _context.Cities.AnyAsync(d => d.Name == request.Name && d.LgaId == request.LgaId && d.StateId == request.StateId))
            {
                return Result.Failure<CityDto>("City already exist");
            }

            // The Id is created here, so it is known before saving and can go into the returned
            // DTO.
            City city = new() {
                Id = Guid.NewGuid(),
                Name = request.Name,
                LgaId = request.LgaId,
                StateId = request.StateId
            };

            _context.Cities.Add(city);

            // SaveChangesAsync returns the number of rows written, and zero sends the handler to
            // the failure result.
            if (await _context.SaveChangesAsync() > 0)
            {
                return Result.Success("City added successfully", new CityDto
                {
                    Id = city.Id,
                    Name = city.Name,
                    StateId = request.StateId,
                    LgaId = request.LgaId
                });
            }

            return Result.Failure<CityDto>("Unable to add city. Please try again");
        }
    }
}
