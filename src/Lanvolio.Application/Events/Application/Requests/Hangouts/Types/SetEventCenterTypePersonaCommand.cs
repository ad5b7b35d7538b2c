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
            private readonly ILanvolioContext _IEventContext;

            public Handler(ILogger<SetEventCenterTypePersonaCommand> logger, ILanvolioContext IEventContext)
            {
                _logger = logger;
                _IEventContext = IEventContext;
            }

            public async Task<IResult> Handle(SetEventCenterTypePersonaCommand request, CancellationToken cancellationToken)
            {
                var eventCenterTypePersonas = request.PersonaIds.Select(d => new EventCentreTypePersona()
                {
                    EventCentreTypeId = request.EventCenterTypeId,
                    PersonaId = d
                });

                _IEventContext.EventCenterTypePersonas.RemoveRange(
                    _IEventContext.EventCenterTypePersonas.Where(d => d.EventCentreTypeId == request.EventCenterTypeId));
                _IEventContext.EventCenterTypePersonas.AddRange(eventCenterTypePersonas);
                if (await _IEventContext.SaveChangesAsync(cancellationToken) > 0)
                {
                    return Result.Success("");
                }

                return Result.Failure("Unable to set event center type persona");

            }
        }
    }
}
