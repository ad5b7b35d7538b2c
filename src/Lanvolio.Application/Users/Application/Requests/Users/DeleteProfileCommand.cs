/*
 * Soft-deletes a customer profile. The handler loads the user by the requested id and rejects it
 * if it is missing, not Active, or not the caller's own customer account. Otherwise it sets the
 * status to Deleted instead of removing the row. After a save that writes at least one row, it
 * publishes ProfileDeletedEvent, which carries the whole command including the optional Reason.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvolio.Users.Application.Requests.Users
{
    public class DeleteProfileCommand : Command
    {
        public Guid UserId { get; set; }
        public string? Reason { get; set; }

        public class Handler : CommandHandler<DeleteProfileCommand>
        {
            private readonly ILanvolioContext _context;
            private readonly IMediator _mediator;
            private readonly UserIdentity _userIdentity;

            public Handler(ILanvolioContext context, IMediator mediator, UserIdentity userIdentity)
            {
                _context = context;
                _mediator = mediator;
                _userIdentity = userIdentity;
            }

            public override async Task<IResult> Handle(DeleteProfileCommand request, CancellationToken cancellationToken)
            {
                User user = await _context.Users.FindAsync(request.UserId);

                if (user == null)
                {
                    return Result.NotFound("User does not exist");
                }

                // The checks run in a fixed order, so a missing user gives NotFound and an already
                // Deleted user gives InvalidRequest before any permission check is made.
                if (user.Status != RecordStatus.Active)
                {
                    return Result.Failure("User profile not active", ResultCode.InvalidRequest);
                }

                // Callers may delete only their own profile, and only when their user type is
                // Customer; any other user type gets NoPermission even for its own id.
                if (user.Id != _userIdentity.UserId || _userIdentity.UserType != UserType.Customer)
                {
                    return Result.NoPermission("Permission error!");
                }

                user.Status = RecordStatus.Deleted;

                if ((await _context.SaveChangesAsync(cancellationToken)) >= 1)
                {
                    await _mediator.Publish(new ProfileDeletedEvent(request), cancellationToken);
                    return Result.Success("Account deleted!");
                }

                return Result.Failure("Unable to delete account. Please try again");

            }


        }
    }

    public class ProfileDeletedEvent : INotification
    {
        public ProfileDeletedEvent(DeleteProfileCommand command)
        {
            Command = command;
        }

        public DeleteProfileCommand Command { get; }
    }
}
