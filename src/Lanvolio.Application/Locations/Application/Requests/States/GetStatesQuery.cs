/*
 * Lists states, optionally only those of one country, as DTOs holding id and name.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Locations.Models.DTO;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Locations.Application.Requests.States;

public class GetStatesQuery: IQuery<List<StateDto>>
{
    public Guid? CountryId { get; set; }

    public class Handler : IQueryHandler<GetStatesQuery, List<StateDto>>
    {
        private readonly ILanvolioContext _context;

        public Handler(ILanvolioContext context)
        {
            _context = context;
        }

        public async Task<IResult<List<StateDto>>> Handle(GetStatesQuery request, CancellationToken cancellationToken)
        {
            // The CountryId filter is handed to If along with whether CountryId was supplied, and
            // the DTO leaves CountryId unset.
            var states = await _context.States.If(request.CountryId != null, x => x.CountryId == request.CountryId).Select(x => new StateDto
            {
                Id = x.Id,
                Name = x.Name


            }).ToListAsync(cancellationToken);

            // Success is returned with an empty message, even when no state matched.
            return Result.Success("", states);
        }
    }
}
