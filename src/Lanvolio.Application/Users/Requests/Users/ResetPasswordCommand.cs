/*
 * Lets an administrator force a password reset for a user found by user name, phone number or
 * email. The handler looks the user up, rejects missing or deleted profiles and non-admin callers,
 * then adds a six-digit reset token. It also sets MustChangePassword, and one SaveChangesAsync
 * call saves both.
 */
using System.Security.Cryptography;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using Lanvolio.Utility.Services.Notifications;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Lanvolio.Application.Repository;
using Lanvolio.Users.Entities;

namespace Lanvolio.Users.Requests.Users
{
    public class ResetPasswordCommand : ICommand<bool>
    {
        public string UserName { get; set; }
        public string Reason { get; set; } = null!;
        public class Handler(ILanvolioContext context, UserIdentity userIdentity) : ICommandHandler<ResetPasswordCommand, bool>
        {
            private readonly ILanvolioContext _context = context;
            private readonly UserIdentity _userIdentity = userIdentity;
            public async Task<IResult<bool>> Handle(ResetPasswordCommand request, CancellationToken cancellationToken)
            {

                // The Active status condition binds only to the email match. User name and phone
                // matches ignore status here, and deleted rows are rejected just below.
                var user = await _context.Users.Where(d => d.UserName == request.UserName || d.PhoneNo == request.UserName || (d.Email == request.UserName && d.Status == RecordStatus.Active)).FirstOrDefaultAsync(cancellationToken);
                if (user == null || user.Status == RecordStatus.Deleted) {
                    return Result.NotFound<bool>("User profile does not exist!");
                }

                // The caller's type comes from the injected UserIdentity, not from the request.
                if (_userIdentity.UserType != UserType.Admin) {
                    return Result.Failure<bool>("You do not have permission to carry out this operation", ResultCode.Unauthorized);
                }

                // GetInt32 returns a value from 0 to 999999, and D6 pads it with leading zeros, so
                // 42 becomes 000042.
                string newToken = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
                _context.UserPasswordResetTokens.Add(new UserPasswordResetToken
                {
                    UserId = user.Id,
                    Token = newToken,
                });
                user.MustChangePassword = true;
                if (await _context.SaveChangesAsync(cancellationToken) > 0)
                {
                    return Result.Success("Password reset successful", true);
                }

               return Result.Failure<bool>("Failed to reset user password. Please try again");
            }
        }
    }
}
