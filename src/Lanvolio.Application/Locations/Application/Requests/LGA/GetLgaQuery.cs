/*
 * Lists LGAs, optionally limited to one state, to states of one country, or to both, as DTOs
 * holding id and name.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Locations.Models.DTO;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Locations.Application.Requests.LGA;

public class GetLgaQuery: IQuery<List<LgaDto>>
{
    public Guid? CountryId { get; set; }
    public Guid? StateId { get; set; }

    public class Handler : QueryHandler<GetLgaQuery, List<LgaDto>>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public override async Task<IResult<List<LgaDto>>> Handle(GetLgaQuery request, CancellationToken cancellationToken)
        {
            // Each filter lambda is handed to If together with a check that its request field is
            // set.
            var lgas = await _context.Lgas.If(request.StateId != null, d => d.StateId == request.StateId)
                .If(request.CountryId != null, d => _context.States.Any(s => s.Id == d.StateId && s.CountryId == request.CountryId))
                .Select(d => new LgaDto
            {
                Id = d.Id,
                Name = d.Name
            }).ToListAsync();

            return Success("", lgas);
        }
    }
}
