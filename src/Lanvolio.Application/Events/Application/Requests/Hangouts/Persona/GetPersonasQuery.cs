/*
 * Lists active personas as DTOs, optionally narrowed by a case-insensitive substring match on the
 * name, and returns them in a success result with an empty message. The handler gets the context
 * through its constructor and runs one projected query per call, so only the three DTO columns are
 * read.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Models.Events.Entities;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Events.Application.Requests.Hangouts.Persona;
public class GetPersonasQuery : IQuery<List<PersonaDto>>
{
    public string Name { get; set; }

    public class Handler : IQueryHandler<GetPersonasQuery, List<PersonaDto>>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public async Task<IResult<List<PersonaDto>>> Handle(GetPersonasQuery request, CancellationToken cancellationToken)
        {
            // Only Active personas are listed. The name filter applies only when Name holds
            // non-whitespace text, and it matches substrings, so "gam" finds "Gamer".
            var personas = await _context.Personas
                .Where(d => d.Status == GenericStatus.Active)
                .If(!string.IsNullOrWhiteSpace(request.Name), d => d.Name.ToLower().Contains(request.Name.ToLower()))
                .Select(d => new PersonaDto
                {
                    Id = d.Id,
                    Name  = d.Name,
                    Description = d.Description
                })
                .ToListAsync();
            // A query that matches nothing still returns success, with an empty list rather than a
            // failure.
            return Result.Success("", personas);
        }
    }
}
