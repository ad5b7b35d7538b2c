/*
 * Inserts an LGA under the given state and returns its id, name and state id.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Locations.Models.DTO;
using Lanvolio.Locations.Models.Entities;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Locations.Application.Requests.LGA;

public class AddLgaCommand : ICommand<LgaDto>
{
    public string Name { get; set; }
    public Guid StateId { get; set; }

    public class Handler : ICommandHandler<AddLgaCommand, LgaDto>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public async Task<IResult<LgaDto>> Handle(AddLgaCommand request, CancellationToken cancellationToken)
        {
            var lga = new Models.Entities.Lga();
            // The LGA is tracked before its fields are filled, and the context reads those values
            // only at save time.
            _context.Lgas.Add(lga);

            lga.Name = request.Name;
            lga.StateId = request.StateId;

            // The DTO is built from the entity after the save, so its Id is whatever key was
            // assigned during add or save.
            if (await _context.SaveChangesAsync() >= 1)
            {
                return Result.Success("Lga saved successfully", new LgaDto() { Id = lga.Id, Name = lga.Name, StateId = lga.StateId});
            }

            return Result.Failure<LgaDto>("Failed to add lga");
        }
    }
}
