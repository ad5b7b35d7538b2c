/*
 * Renames an LGA found by its id.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Locations.Application.Requests.LGA;

public class UpdateLgaCommand : ICommand
{
    public string Name { get; set; }
    public Guid LgaId { get; set; }

    public class Handler : CommandHandler<UpdateLgaCommand>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public override async Task<IResult> Handle(UpdateLgaCommand request, CancellationToken cancellationToken)
        {
            // FindAsync returns a tracked entity, so the new Name is picked up at save time
            // without a call to Update.
            var lga = await _context.Lgas.FindAsync(request.LgaId);
            if(lga == null)
            {
                return Result.Failure("Lga not found");
            }

            lga.Name = request.Name;

            // One or more rows written counts as success, and any other count gives the failure
            // result.
            if(await _context.SaveChangesAsync() >= 1)
            {
                return Result.Success("Lga updated successfully");
            }
            return Result.Failure("Failed to update lga");
        }
    }
}
