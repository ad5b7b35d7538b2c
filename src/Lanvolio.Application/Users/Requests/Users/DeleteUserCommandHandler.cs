/*
 * Soft-deletes a user account: it looks the user up by id, accepts only an existing active record,
 * lets only an admin or the user themself proceed, and then marks the record deleted and saves.
 */
using Lanvolio.Utility.Requests;
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Requests.Users;

public class DeleteUserCommandHandler : CommandHandler<DeleteUserCommand>
{
    private readonly ILanvolioContext _userContext;
    private readonly UserIdentity   _userIdentity;

    public DeleteUserCommandHandler(ILanvolioContext userContext, UserIdentity userIdentity)
    {
        _userContext  = userContext;
        _userIdentity = userIdentity;
    }
    
    public override async Task<IResult> Handle(DeleteUserCommand request, CancellationToken cancellationToken)
    {
        var user = await _userContext.Users.FirstOrDefaultAsync(d => d.Id == request.UserId);

        // Disabled or already deleted users are reported as not found, so a second delete fails
        // instead of succeeding again.
        if (user == null || user.Status != RecordStatus.Active)
        {
            return Result.Failure("Invalid user profile", ResultCode.NotFound);
        }

        // A non-admin may delete only their own account, while an admin may delete anyone's.
        if (_userIdentity.UserType != UserType.Admin && user.Id != _userIdentity.UserId)
        {
            return Result.NoPermission("You do not have permission to carry out this operation");
        }

        // The row stays in the store and only its status changes to Deleted.
        user.Status = RecordStatus.Deleted;
        // Success requires at least one written row; zero changes fall through to the failure
        // result.
        if (await _userContext.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success("Account deleted successfully");
        }
        
        return Result.Failure("Unable to delete account. Please try again", ResultCode.NotFound);

    }
}
