/*
 * Removes a persona by id. It returns a not-found result when no persona has that id, and a plain
 * failure when saving writes no rows.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests.Hangouts.Persona;
public class DeletePersonaCommand : ICommand
{
    public Guid Id { get; }

    public DeletePersonaCommand(Guid id)
    {
        Id = id;
    }

    public class Handler : ICommandHandler<DeletePersonaCommand>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public async Task<IResult> Handle(DeletePersonaCommand request, CancellationToken cancellationToken)
        {
            var persona = await _context.Personas.FirstOrDefaultAsync(d => d.Id == request.Id);

            if (persona == null)
            {
                // NotFound separates a missing persona from a failed save, which uses
                // Result.Failure below.
                return Result.NotFound("Persona does not exist");
            }
            _context.Personas.Remove(persona);

            // The delete counts as done only when SaveChangesAsync reports at least one written
            // row.
            if (await _context.SaveChangesAsync() > 0)
            {
                return Result.Success("Persona deleted successfully");
            }

            return Result.Failure("Unable to delete persona at this time. Please try again");
        }
    }
}
