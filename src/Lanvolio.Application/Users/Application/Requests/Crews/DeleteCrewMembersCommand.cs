/*
 * Removes the given members from a crew owned by the current user. Ownership is checked first with
 * AnyAsync. The matching CrewMember rows are then loaded and removed in one SaveAsync call. Save
 * failures and exceptions become failed results through the base-class helpers.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Users.Application.Requests.Crews;

public class DeleteCrewMembersCommand: Command
{
    public Guid CrewId { get; set; }
    public string [] MemberIds { get; set; }

    public class Handler(ILanvolioContext context,
        ILogger<DeleteCrewMembersCommand> logger,
        UserIdentity userIdentity): CommandHandler<DeleteCrewMembersCommand>
    {
        private readonly ILanvolioContext _context = context;
        private readonly ILogger<DeleteCrewMembersCommand> _logger = logger;
        private readonly UserIdentity _userIdentity = userIdentity;

        public override async Task<IResult> Handle(DeleteCrewMembersCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // This ownership check is what stops removal from another user's crew, because the
                // member query below filters only by CrewId.
                var crewExists = await _context.Crews
                    .AnyAsync(d => d.Id == request.CrewId && d.UserId == _userIdentity.UserId);
                if (!crewExists)
                {
                    return Result.NotFound("Crew does not exist");
                }

                // Contains over MemberIds selects only rows of this crew whose MemberId is listed,
                // so ids that are not in the crew are ignored.
                var crewMembers = await _context.CrewMembers
                    .Where(d => d.CrewId == request.CrewId && request.MemberIds.Contains(d.MemberId))
                    .ToListAsync();

                _context.CrewMembers.RemoveRange(crewMembers);

                var (isSuccess, message) = await _context.SaveAsync(cancellationToken);
                if (isSuccess)
                {
                    return Success("Members removed successfully");
                }
                return Failed("Unable to remove members. Please try again");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.ToString());
                return Failed("An error occured. Please try again.");
            }
        }
    }
}
