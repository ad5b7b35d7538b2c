/*
 * Confirms the signed-in user's registration. The handler looks up a confirmation code row that
 * matches both the current identity's user id and the submitted code, marks the user Active and
 * that code row Invalidated, and saves both in one SaveChangesAsync call. It publishes
 * UserRegistrationConfirmedEvent through MediatR only when the save reports at least one written
 * row, so listeners hear only of confirmations that were persisted.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvolio.Users.Application.Requests.Users
{
    internal class ConfirmRegistrationCommand : Command
    {
        public string ConfirmationCode { get; set; } = null!;

        public class Handler : CommandHandler<ConfirmRegistrationCommand>
        {
            private readonly ILanvolioContext _context;
            private readonly ILogger _logger;
            private readonly IMediator _mediator;
            private readonly UserIdentity _userIdentity;

            public Handler(ILanvolioContext context, ILogger<ConfirmRegistrationCommand> logger, IMediator mediator, UserIdentity userIdentity)
            {
                _context = context;
                _logger = logger;
                _mediator = mediator;
                _userIdentity = userIdentity;
            }

            public override async Task<IResult> Handle(ConfirmRegistrationCommand request, CancellationToken cancellationToken)
            {
                // Matching on the identity's user id as well as the code means a code issued to a
                // different user gives NotFound instead of confirming anyone.
                var confirmationToken = await _context.UserRegistrationConfirmationCodes.Where(d => d.UserId == _userIdentity.UserId && d.ConfirmationCode == request.ConfirmationCode)
                    .FirstOrDefaultAsync();

                if (confirmationToken == null)
                {
                    return Result.NotFound("Invalid confirmation code");
                }

                // The user is loaded by the token's UserId, which equals the identity's id because
                // of the filter above.
                var user = await _context.Users.FindAsync(confirmationToken.UserId);

                user.Status = RecordStatus.Active;
                confirmationToken.Status = RecordStatus.Invalidated;

                // Both status changes are tracked on the same context, so one save commits them
                // together; a result of zero rows falls through to the failure result.
                if ((await _context.SaveChangesAsync(cancellationToken)) >= 1)
                {
                    // The event's UserName is filled from the user's Email, not from a separate
                    // user name field.
                    await _mediator.Publish(new UserRegistrationConfirmedEvent()
                    {
                        Email = user.Email,
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        PhoneNo = user.PhoneNo,
                        UserId = confirmationToken.UserId,
                        UserName = user.Email
                    }, cancellationToken);
                    return Result.Success("User registered successfully", null);
                }

                return Result.Failure("Unable to confirm registration. Please try again");
            }
        }
    }
}
