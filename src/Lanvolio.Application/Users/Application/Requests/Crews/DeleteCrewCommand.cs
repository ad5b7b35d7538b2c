/*
 * Deletes one or several crews owned by the current user. The handler selects crews by CrewId
 * and/or CrewIds, always restricted to the caller's UserId, and removes them in one save. It then
 * publishes a CrewDeletedEvent for each removed crew. Exceptions are logged, and their message is
 * returned as the failure text.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Models;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ICommand = Lanvolio.Utility.Requests.ICommand;

namespace Lanvolio.Users.Application.Requests.Crews;

public class DeleteCrewCommand : ICommand
{
    public Guid? CrewId { get; set; }
    public Guid[] CrewIds { get; set; }

    public class Handler : ICommandHandler<DeleteCrewCommand>

    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;
        private readonly ILogger _logger;
        private readonly IPublisher _publisher;

        public Handler(ILanvolioContext context,
            UserIdentity userIdentity,
            ILogger<DeleteCrewCommand> logger, IPublisher publisher)
        {
            _context = context;
            _userIdentity = userIdentity;
            _logger = logger;
            _publisher = publisher;
        }

        public async Task<IResult> Handle(DeleteCrewCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Whatever the If filters select, the Where on UserId keeps only the caller's
                // crews, so ids of other users' crews are dropped rather than rejected.
                var crew = await _context.Crews
                    .If(request.CrewId.HasValue, d => d.Id == request.CrewId.Value)
                    .If(request.CrewIds is { Length: > 0 }, d => request.CrewIds.Contains(d.Id))
                    .Where(d => d.UserId == _userIdentity.UserId)
                    .ToListAsync();

                // An empty match returns NotFound without saving, including a match where every id
                // belongs to another user.
                if (crew.Count == 0)
                {
                    return Result.NotFound("Crew does not exist");
                }

                _context.Crews.RemoveRange(crew);
                var affectedRows =
                    await _context.SaveChangesAsync(cancellationToken);
                if (affectedRows > 0)
                {
                    // Events go out one per crew, only after the save succeeds, and each one
                    // carries the same command instance.
                    foreach (var crew_ in crew)
                    {
                        await _publisher.Publish(new CrewDeletedEvent
                        {
                            Crew = crew_,
                            DeletedBy = _userIdentity,
                            DateDeleted = DateTime.UtcNow,
                            Command = request,
                        }, cancellationToken);
                    }

                    return Result.Success("Crew deleted successfully");
                }

                return Result.Failure("Unable to delete the Crew. Please try again!", ResultCode.Error);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occured while deleting the crew");
                _logger.LogError(ex.ToString());
                // The caller receives the exception's own message instead of a fixed text.
                return Result.Failure(ex.Message, ResultCode.Error);
            }
        }
    }
}
