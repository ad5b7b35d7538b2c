/*
 * Changes a state's name and country in one save, after looking the state up by id.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Locations.Application.Requests.States;

public class UpdateStateCommand: ICommand
{
    public Guid StateId { get; set; }
    public string Name { get; set; }
    public Guid CountryId { get; set; }

    public class Handler : CommandHandler<UpdateStateCommand>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public override async Task<IResult> Handle(UpdateStateCommand request, CancellationToken cancellationToken)
        {
            var state = await _context.States.FindAsync(request.StateId);

            // A missing state gives a failure tagged ValidationError, not a not-found result.
            if (state == null)
                return Failed("State does not exist!", Utility.DTO.Results.ResultCode.ValidationError);

            state.Name = request.Name;
            // CountryId is always overwritten, so a caller that only wants to rename must still
            // send the state's current country id.
            state.CountryId = request.CountryId;

            // The entity is tracked from FindAsync, so the changed fields are written without a
            // call to Update.
            if (await _context.SaveChangesAsync() >= 1)
            {
                return Success("State updated successfully");
            }
            return Failed("Unable to add state");
        }
    }
}
