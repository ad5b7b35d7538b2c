/*
 * Records pairing a user's identity with an access token and a refresh token, and pairing that
 * record with a set of claims. Also a user-to-role row that carries the role name.
 */
using System.Security.Claims;

namespace Lanvolio.Users.Models.DTO;

public record UserAccessToken(Guid UserId, string FirstName, string LastName, string PhoneNo, string Email,
    string AccessToken, string RefreshToken);

public record AuthResponse(UserAccessToken AccessToken, IEnumerable<Claim> Claims);

public class UserRoleDto
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public Guid RoleId { get; set; }
    public string RoleName { get; set; }
}
