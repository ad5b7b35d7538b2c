/*
 * Replaces the full set of personas linked to one event centre type with the ids given in the
 * request. Every existing link is deleted and one link is added per requested persona, all in a
 * single save.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Events.Application.Requests.Hangouts.Types
{
    public class SetEventCenterTypePersonaCommand : ICommand
    {
        public Guid EventCenterTypeId { get; set; }
        public Guid[] PersonaIds { get; set; } = null!;

        public class Handler : ICommandHandler<SetEventCenterTypePersonaCommand>
        {
            private readonly ILogger _logger;
            private readonly ILanvolioContext _context;

            public Handler(ILogger<SetEventCenterTypePersonaCommand> logger, ILanvolioContext context)
            {
                _logger = logger;
                _context = context;
            }

            public async Task<IResult> Handle(SetEventCenterTypePersonaCommand request, CancellationToken cancellationToken)
            {
                // The projection is lazy; it is enumerated when AddRange runs, producing one
                // EventCentreTypePersona per id in the array.
                var eventCenterTypePersonas = request.PersonaIds.Select(d => new EventCentreTypePersona()
                {
                    EventCentreTypeId = request.EventCenterTypeId,
                    PersonaId = d
                });

                _context.EventCenterTypePersonas.RemoveRange(
                    _context.EventCenterTypePersonas.Where(d => d.EventCentreTypeId == request.EventCenterTypeId));
                _context.EventCenterTypePersonas.AddRange(eventCenterTypePersonas);
                // The count includes removals and inserts: a type with three links set to two
                // personas gives five changes. With no existing links and an empty PersonaIds
                // array nothing changes, and the failure result is returned.
                if (await _context.SaveChangesAsync(cancellationToken) > 0)
                {
                    return Result.Success("");
                }

                return Result.Failure("Unable to set event center type persona");

            }
        }
    }
}
