/*
 * Toggles whether the current user follows a target user, then reports the resulting state
 * together with the target's follower and following counts. The nested Handler loads the target
 * and the caller, then adds or removes the follow link while adjusting the stored counters on both
 * users. It saves, and publishes an event when the save succeeds. The counts returned are
 * recomputed from the follow links rather than read from those counters, and any exception becomes
 * a generic failure result.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Models.Users.DTO;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Users.Application.Requests.Users;

/// <summary>
/// The command carries only the target's id; the follower is always the caller taken from the
/// injected UserIdentity.
/// </summary>
public class FollowUserCommand(Guid userId) : Command<FollowUserResponseDto>
{
    public Guid UserId { get; } = userId;

    public class Handler(
        ILanvolioContext context,
        UserIdentity userIdentity,
        IPublisher publisher,
        ILogger<FollowUserCommand> logger
    ) : CommandHandler<FollowUserCommand, FollowUserResponseDto>
    {
        private readonly ILanvolioContext _context = context;
        private readonly UserIdentity _userIdentity = userIdentity;
        private readonly IPublisher _publisher = publisher;
        private readonly ILogger _logger = logger;

        public override async Task<IResult<FollowUserResponseDto>> Handle(
            FollowUserCommand request,
            CancellationToken cancellationToken
        )
        {
            try
            {
                User? user = await _context.Users.FirstOrDefaultAsync(d => d.Id == request.UserId);
                // A missing target returns not-found before any link or counter is touched.
                if (user == null)
                {
                    return Result.NotFound<FollowUserResponseDto>("");
                }

                User? follower = await _context.Users.FirstOrDefaultAsync(d =>
                    d.Id == _userIdentity.UserId
                );

                // The existing link decides the toggle: no row means follow, a row means unfollow,
                // so sending the command twice undoes the first call.
                UserFollower? userFollower = await _context.UserFollowers.FirstOrDefaultAsync(d =>
                    d.UserId == request.UserId && d.FollowerUserId == _userIdentity.UserId
                );

                bool isFollowing = false;
                if (userFollower == null)
                {
                    _context.UserFollowers.Add(
                        new()
                        {
                            UserId = request.UserId,
                            FollowerUserId = _userIdentity.UserId
                        }
                    );
                    isFollowing = true;
                    // These counters change on tracked entities, so they are written by the same
                    // SaveAsync call as the link.
                    user.Followers++;
                    follower.Following++;
                }
                else
                {
                    _context.UserFollowers.Remove(userFollower);
                    user.Followers--;
                    follower.Following--;
                }

                // The event fires only after a successful save, and isFollowing tells handlers
                // whether this was a follow or an unfollow.
                if ((await _context.SaveAsync(cancellationToken)).isSuccess)
                {
                    await _publisher.Publish(
                        new UserFollowedEvent(
                            request,
                            request.UserId,
                            _userIdentity.UserId,
                            DateTime.UtcNow,
                            isFollowing
                        ),
                        cancellationToken
                    );
                }

                // Matches every link where the target is on either side, so one query can yield
                // both counts.
                IQueryable<UserFollower> query = _context.UserFollowers.Where(d =>
                    d.UserId == request.UserId || d.FollowerUserId == request.UserId
                );

                // Grouping by a constant folds all matched rows into one group. For example, a
                // target with 3 followers who follows 2 users gives Followers 3 and Following 2.
                // When no rows match there is no group, and the result is null.
                var result = await query
                    .GroupBy(d => 1)
                    .Select(g => new
                    {
                        Following = g.Count(s => s.FollowerUserId == request.UserId),
                        Followers = g.Count(s => s.UserId == request.UserId)
                    })
                    .FirstOrDefaultAsync();

                if (result is not null)
                {
                    return Result.Success(
                        string.Empty,
                        new FollowUserResponseDto(
                            isFollowing,
                            result.Followers,
                            result.Following
                        )
                    );
                }

                // With no links left on either side, both counts fall back to zero.
                return Result.Success(
                    string.Empty,
                    new FollowUserResponseDto(isFollowing, default, default)
                );
            }
            catch (System.Exception ex)
            {
                // The full exception text is logged, while the caller only receives the generic
                // message.
                _logger.LogError(ex, ex.ToString());
                return Result.Failure<FollowUserResponseDto>(
                    "An error occured. Please try again",
                    ResultCode.Error
                );
            }
        }
    }
}
