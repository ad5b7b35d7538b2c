/*
 * Lets an admin switch a user profile between active and disabled. The command carries the target
 * id and the wanted state. The handler rejects missing or deleted users and non-admin callers,
 * then sets the status and saves.
 */
using Lanvolio.Utility.Requests;
using Lanvolio.Application.Repository;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Requests.Users;

public class DisableOrEnableUserProfileCommand : Command
{
    public Guid UserId { get; set; }
    /// <summary>
    /// True asks for Active and false asks for Disabled.
    /// </summary>
    public bool Value { get; set; }
}

public class DisableOrEnableUserProfileCommandHandler : CommandHandler<DisableOrEnableUserProfileCommand>
{
    private readonly ILanvolioContext _context;
    private readonly UserIdentity _userIdentity;

    public DisableOrEnableUserProfileCommandHandler(ILanvolioContext context, UserIdentity userIdentity)
    {
        _context = context;
        _userIdentity = userIdentity;
    }

    public override async Task<IResult> Handle(DisableOrEnableUserProfileCommand request, CancellationToken cancellationToken)
    {
        var user = await _context.Users.FirstOrDefaultAsync((d) => d.Id == request.UserId);
        
        // Disabled users pass this check so they can be enabled again; only missing or deleted
        // users are rejected.
        if (user == null || user.Status == RecordStatus.Deleted)
        {
            return Result.Failure("User does not exist!", ResultCode.NotFound);
        }

        if (_userIdentity.UserType != UserType.Admin)
        {
            // Non-admins are refused, with an empty message.
            return Result.NoPermission("");
        }
        
        user.Status = request.Value ? RecordStatus.Active : RecordStatus.Disabled;
        // If the status already had the requested value, Entity Framework may save zero rows, and
        // the failure result below is returned.
        if (await _context.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success($"Profile {(request.Value ? "Enabled" : "Disabled")}");
        }
        
        return Result.Failure("Unable to update status", ResultCode.NotFound);

    }
}
