/*
 * Overwrites an active user's first name, last name, email and phone number with the values in the
 * command.
 */
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Users.DTO;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Requests.Users;

public class UpdateUserCommandHandler :ICommandHandler<UpdateUserCommand>
{
    private readonly ILanvolioContext _userContext;

    public UpdateUserCommandHandler(ILanvolioContext context)
    {
        _userContext = context;
    }

    public async Task<IResult> Handle(UpdateUserCommand request, CancellationToken cancellationToken)
    {
        var user = await _userContext.Users.FirstOrDefaultAsync(d => d.Id == request.UserId);

        // A missing user yields a null status, so both a missing user and any non-active user
        // return NotFound.
        if (user?.Status != RecordStatus.ACTIVE)
        {
            return Result.NotFound("User profile does not exist!");
        }
        
        user.FirstName = request.FirstName;
        user.LastName = request.LastName;
        user.Email = request.Email;
        user.PhoneNo = request.PhoneNo;

        // Nothing else is modified, so a request that repeats the stored values can leave no
        // change to save, which makes the count zero and returns Failure.
        if (await _userContext.SaveChangesAsync(cancellationToken) > 0)
        {
            return Result.Success("Profile updated successfully");
        }
        
        return Result.Failure("Failed to update profile. Please try again!");

    }
}
