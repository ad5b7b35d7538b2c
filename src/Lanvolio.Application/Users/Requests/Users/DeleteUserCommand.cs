/*
 * Command naming the user to delete by id.
 */
using Lanvolio.Utility.Requests;

namespace Lanvolio.Users.Requests.Users;

public class DeleteUserCommand : Command
{
    public Guid UserId { get; set; }
}
