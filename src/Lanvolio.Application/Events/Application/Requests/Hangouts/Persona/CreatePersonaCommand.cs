/*
 * Creates a persona whose name is not yet used by any persona, compared without regard to case,
 * and returns it as a DTO. Success is judged by SaveChangesAsync reporting at least one written
 * row. Exceptions are not caught here and reach the caller.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests.Hangouts.Persona;
public class CreatePersonaCommand : ICommand<PersonaDto>
{
    public string Name { get; set; }
    public string Description { get; set; }
    public class Handler : ICommandHandler<CreatePersonaCommand, PersonaDto>
    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;

        public Handler(ILanvolioContext context, UserIdentity userIdentity)
        {
            _context = context;
            _userIdentity = userIdentity;
        }
        public async Task<IResult<PersonaDto>> Handle(CreatePersonaCommand request, CancellationToken cancellationToken)
        {
            // Lowering both sides makes "Host" and "host" collide, and the check spans all
            // personas, not only the current user's.
            var exist = await _context.Personas.AnyAsync(d => d.Name.ToLower() == request.Name.ToLower());
            if (exist)
            {
                return Result.Failure<PersonaDto>("Persona already exist!. Please try again", ResultCode.Failure);
            }

            var persona = new Users.Models.Entities.Persona()
            {
                Id = Guid.NewGuid(),
                Name = request.Name,
                Description = request.Description,
                CreatedBy = _userIdentity.UserId
            };

            _context.Personas.Add(persona);

            // A count of zero means nothing was written, which leads to the failure result below
            // instead of the DTO.
            if (await _context.SaveChangesAsync(cancellationToken) > 0)
            {
                return Result.Success("Persona created successfully", new PersonaDto
                {
                    Id = persona.Id,
                    Name = persona.Name,
                    Description = persona.Description
                });
            }
            return Result.Failure<PersonaDto>("Unable to create the persona. Please try again", ResultCode.Failure);
        }
    }
}
