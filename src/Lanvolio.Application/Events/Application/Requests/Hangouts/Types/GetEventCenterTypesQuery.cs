/*
 * Lists active event centre types as DTOs, optionally narrowed by a name fragment, and wraps the
 * list, even an empty one, in a success result with an empty message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.DTO;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;


namespace Lanvolio.Events.Application.Requests.Hangouts.Types
{
    public class GetEventCenterTypesQuery : IQuery<List<EventCenterTypeDto>>
    {
        /// <summary>
        /// A null, empty or whitespace name means no name filter is requested.
        /// </summary>
        public string Name { get; set; } = null!;


        public class Handler : IQueryHandler<GetEventCenterTypesQuery, List<EventCenterTypeDto>>
        {
            ILanvolioContext _context;

            public Handler(ILanvolioContext context)
            {
                _context = context;
            }

            public async Task<IResult<List<EventCenterTypeDto>>> Handle(GetEventCenterTypesQuery request,
                CancellationToken cancellationToken)
            {
                // The projection runs inside the query, so only Id, Name and Description are read.
                // The name condition is passed to the If extension together with the not-blank
                // test; when applied, it keeps types whose Name contains the text, e.g. "hall"
                // matching "Town hall".
                var types = await _context.EventCentreTypes.Where(d => d.Status == Lanvolio.Utility.Enums.RecordStatus.Active)
                    .If(!string.IsNullOrWhiteSpace(request.Name), d => d.Name.Contains(request.Name))
                    .Select(d => new EventCenterTypeDto()
                    {
                        Id = d.Id,
                        Name = d.Name,
                        Description = d.Description
                    })
                    .ToListAsync();

                return Result.Success("", types);
            }
        }
    }
}
