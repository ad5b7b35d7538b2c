/*
 * MediatR notification bundling the follow command, both user ids, timestamp and isFollowed flag.
 */
using MediatR;
using System;

namespace Lanvolio.Users.Application.Requests.Users
{
    public record UserFollowedEvent(FollowUserCommand Command, Guid UserFollowed, Guid FollowedBy, DateTime DateFollowed, bool isFollowed) : INotification;
}
