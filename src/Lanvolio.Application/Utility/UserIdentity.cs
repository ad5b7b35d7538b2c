/*
 * Maps the six named claims into a typed identity, falling back to null strings, an empty UserId
 * or UserType.User when a claim is absent or unparsable.
 */
using System.Security.Claims;
using Lanvolio.Utility.Enums;

namespace Lanvolio.Utility;

/// <summary>
/// The caller, read from the claims of the request's bearer token. An anonymous caller has an
/// empty UserId.
/// </summary>
public class UserIdentity
{
    public Guid UserId { get; init; }
    public UserType UserType { get; init; }
    public string Email { get; init; }
    public string PhoneNo { get; init; }
    public string FirstName { get; init; }
    public string LastName { get; init; }
    public string FullName => $"{FirstName} {LastName}";

    /// <summary>
    /// A null principal yields an all-default identity. For UserType, "Admin" or "1" give Admin,
    /// "Customer" gives User since both share 0, and a case mismatch falls back to User. With both
    /// names null, FullName is a single space.
    /// </summary>
    public static UserIdentity From(ClaimsPrincipal principal) => new()
    {
        UserId = Guid.TryParse(principal?.FindFirst("UserId")?.Value, out var userId) ? userId : Guid.Empty,
        UserType = Enum.TryParse<UserType>(principal?.FindFirst("UserType")?.Value, out var userType) ? userType : UserType.User,
        Email = principal?.FindFirst("Email")?.Value,
        PhoneNo = principal?.FindFirst("PhoneNo")?.Value,
        FirstName = principal?.FindFirst("FirstName")?.Value,
        LastName = principal?.FindFirst("LastName")?.Value
    };
}
