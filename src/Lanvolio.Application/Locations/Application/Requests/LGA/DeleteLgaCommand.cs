/*
 * Deletes an LGA by primary key, returning a failure when none exists.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Locations.Application.Requests.LGA;

public class DeleteLgaCommand : ICommand
{
    public Guid Id { get; set; }

    public class Handler : CommandHandler<DeleteLgaCommand>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public override async Task<IResult> Handle(DeleteLgaCommand request, CancellationToken cancellationToken)
        {
            var lga = await _context.Lgas.FindAsync(request.Id);

            if(lga == null)
            {
                // A missing LGA gives a plain failure carrying the message "Lga not found", not a
                // not-found result.
                return Result.Failure("Lga not found");
            }
            _context.Lgas.Remove(lga);
            // Remove only marks the entity for deletion, and the row goes when SaveChangesAsync
            // writes at least one row.
            if(await _context.SaveChangesAsync() >= 1)
            {
                return Result.Success("Lga deleted successfully");
            }

            return Result.Failure("Failed to delete lga");
        }
    }
}
