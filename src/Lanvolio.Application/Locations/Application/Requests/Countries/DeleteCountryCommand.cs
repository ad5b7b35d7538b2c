/*
 * Deletes a country by primary key. It gives not-found when the key is unknown, and otherwise a
 * result that depends on whether the save wrote any rows.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Locations.Application.Requests.Countries;

public class DeleteCountryCommand : ICommand
{
    public Guid Id { get; set; }

    public class Handler : ICommandHandler<DeleteCountryCommand>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public async Task<IResult> Handle(DeleteCountryCommand request, CancellationToken cancellationToken)
        {
            // FindAsync checks entities the context already tracks before querying the database by
            // key.
            var country = await _context.Countries.FindAsync(request.Id);

            if(country == null)
            {
                return Result.NotFound("Country not found");
            }

            _context.Countries.Remove(country);

            // The request's cancellationToken is passed on, so a cancelled request stops the save.
            if(await _context.SaveChangesAsync(cancellationToken) >= 1)
            {
                return Result.Success("Country deleted successfully");
            }

            return Result.Failure("Unable to delete country");
        }
    }
}
