/*
 * Appends members to a crew owned by the current user and returns the crew's member list. The
 * handler loads the crew by both id and owner, adds one CrewMember per requested id, and saves
 * through SaveAsync. Only when the save succeeds does it publish CrewMemberAddedEvent and build
 * the response. Any exception is logged and turned into a failed result.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Users.DTO;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Users.Application.Requests.Crews;

public class AddCrewMembersCommand: Command<List<CrewMemberDto>>
{
    public Guid CrewId { get; set; }
    public string [] MemberIds { get; set; }

    public class Handler(ILanvolioContext context,
        ILogger<AddCrewMembersCommand> logger,
        IPublisher publisher,
        UserIdentity userIdentity): CommandHandler<AddCrewMembersCommand,List<CrewMemberDto>>
    {
        private readonly ILanvolioContext _context = context;
        private readonly UserIdentity _userIdentity = userIdentity;
        private readonly ILogger _logger = logger;
        private readonly IPublisher _publisher = publisher;
       
        public override async Task<IResult<List<CrewMemberDto>>> Handle(AddCrewMembersCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // Because of the owner filter, a crew that belongs to another user looks the same
                // as a missing one, and both yield NotFound.
                var crew = await _context.Crews
                    .FirstOrDefaultAsync(d => d.Id == request.CrewId && d.UserId == _userIdentity.UserId);
                
                if (crew == null) return Result
                        .NotFound<List<CrewMemberDto>>("Crew does not exist. Please try again");

                // Each id adds one row, so an id that is repeated in the request or already in the
                // crew is added again. A null MemberIds throws here and ends in the catch block.
                foreach (var memberId in request.MemberIds)
                {
                    crew.CrewMembers.Add(new Models.Entities.CrewMember
                    {
                        MemberId = memberId,
                        DateCreated = DateTime.UtcNow,
                    });
                }

                var (isSuccess, message) = await _context.SaveAsync(cancellationToken);

                if (isSuccess)
                {
                    // Published only after the save reports success, so listeners never see
                    // members that were not stored.
                    await _publisher.Publish(
                        new CrewMemberAddedEvent(_userIdentity, request, DateTime.UtcNow), cancellationToken);

                    // Maps every entry crew.CrewMembers holds after the save, which includes the
                    // entries just added.
                    var response = crew.CrewMembers.Select(d =>
                    {
                        return new CrewMemberDto
                        {
                            Id = d.Id,
                            MemberId = d.MemberId
                        };
                    });
                    return Result
                      .Success("Members added succcesfully", response.ToList());
                }

                return Failed<List<CrewMemberDto>>("Failed to add members at this time. Please try again");

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.ToString());
                return Failed<List<CrewMemberDto>>("An error occured. Please try again");
            }
        }
    }
    
}
