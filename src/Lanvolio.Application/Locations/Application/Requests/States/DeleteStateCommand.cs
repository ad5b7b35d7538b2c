/*
 * Deletes a state by primary key, returning not-found when none exists.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Locations.Application.Requests.States;

public class DeleteStateCommand: ICommand
{
    public Guid StateId { get; set; }

    public class Handler : CommandHandler<DeleteStateCommand>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public override async Task<IResult> Handle(DeleteStateCommand request, CancellationToken cancellationToken)
        {
            // FindAsync checks tracked entities first and then queries by key.
            var state = await _context.States.FindAsync(request.StateId);

            if(state == null)
            {
                // NotFound, Success and Failed are helpers from the CommandHandler base class.
                return NotFound("Resource not found");
            }

            _context.States.Remove(state);

            // A count above zero means the delete was written.
            if (await _context.SaveChangesAsync() > 0)
            {
                return Success("State deleted successfully");
            }

            return Failed("Failed to delete state");
        }
    }
}
