/*
 * Changes a persona's name and description after confirming that it exists and that no other
 * persona has the requested name, then records the modification time and user. Success depends on
 * SaveChangesAsync reporting a written row.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests.Hangouts.Persona;
public class UpdatePersonaCommand : ICommand
{
    public string Name { get; set; }
    public string Description { get; set; }
    public Guid PersonaId { get; set; }

    public class Handler : ICommandHandler<UpdatePersonaCommand>
    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;

        public Handler(ILanvolioContext context, UserIdentity userIdentity)
        {
            _context = context;
            _userIdentity = userIdentity;
        }
        public async Task<IResult> Handle(UpdatePersonaCommand request, CancellationToken cancellationToken)
        {
            var persona = await _context.Personas.FirstOrDefaultAsync(d => d.Id == request.PersonaId);
            if (persona == null)
            {
                return Result.NotFound("Persona does not exist");
            }

            // Excluding the persona's own id lets a request that keeps the current name pass this
            // check. Names are compared with == as given, without the lowering used when creating
            // a persona.
            var personaExist = await _context.Personas.AnyAsync(d => d.Name == request.Name && d.Id != request.PersonaId);
            if (personaExist)
            {
                return Result.Failure("Persona already exist", ResultCode.Failure);
            }

            persona.Name = request.Name;
            persona.Description = request.Description;
            // DateModified changes on every call, so the tracked entity is modified even when the
            // name and description are unchanged, and the save still writes a row.
            persona.DateModified = DateTime.UtcNow;
            persona.ModifiedBy = _userIdentity.UserId;

            if (await _context.SaveChangesAsync(cancellationToken) > 0)
            {
                return Result.Success("Persona updated successfully");
            }
            return Result.Failure("Unable to update persona. Please try again", ResultCode.Failure);
        }
    }
}
