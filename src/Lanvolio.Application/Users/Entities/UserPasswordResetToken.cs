/*
 * Stores a password reset token against a user id.
 */
namespace Lanvolio.Users.Entities;

public class UserPasswordResetToken
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public string Token { get; set; }
}
