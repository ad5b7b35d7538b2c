/*
 * User, role, persona, follower, crew and token entities. A User holds its personal fields, a
 * stored password with its salt, location keys and follower counts, and lists its persona, role,
 * crew and wallet rows. Roles in turn list permission codes and menu ids. Link rows such as
 * UserPersona and UserRole carry both keys plus a navigation to the linked side. Most status
 * properties start as Active through RecordStatus, while Persona and Crew use single-member enums
 * whose zero value is Active.
 */
using Lanvolio.Models.Enums;
using Lanvolio.Models.Events.Entities;
using Lanvolio.Models.Payments.Entities;
using Lanvolio.Utility.Enums;

namespace Lanvolio.Users.Models.Entities;

public class User
{
    public Guid Id { get; set; }
    public string UserName { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    /// <summary>
    /// Computed, not stored: the first and last names joined by one space. A null part becomes
    /// empty, which leaves a leading or trailing space.
    /// </summary>
    public string FullName => $"{FirstName} {LastName}";
    public string Email { get; set; }
    public string PhoneNo { get; set; }
    public string Handle { get; set; }
    public string Bio { get; set; }
    public string ProfilePicture { get; set; }
    public UserType? UserType { get; set; }
    public string Salt { get; set; }
    public string Password { get; set; }
    public bool MustChangePassword { get; set; }
    public int YearOfBirth { get; set; }
    public Guid? CountryId { get; set; }
    public Guid? StateId { get; set; }
    public Guid? LgaId { get; set; }
    public Guid? TownId { get; set; }
    /// <summary>
    /// Stored counts; nothing in this class derives them from UserFollower rows.
    /// </summary>
    public int Followers { get; set; }
    public int Following { get; set; }
    public RecordStatus Status { get; set; } = RecordStatus.Active;
    public DateTime DateCreated { get; set; }
    public List<UserPersona> UserPersonas { get; set; } = [];
    public List<UserRole> UserRoles { get; set; } = [];
    public List<Crew> Crews { get; set; } = [];
    public List<Wallet> Wallets { get; set; } = [];
}

public class UserPersona
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public Guid PersonaId { get; set; }
    public Persona Persona { get; set; }
}

public class Persona
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public GenericStatus Status { get; set; }
    public Guid CreatedBy { get; set; }
    public Guid? ModifiedBy { get; set; }
    public DateTime? DateModified { get; set; }
}

public class Role
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public RecordStatus Status { get; set; } = RecordStatus.Active;
    public Guid CreatedBy { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime? DateModified { get; set; }
    public List<RolePermission> RolePermissions { get; set; } = [];
    public List<RoleMenu> RoleMenus { get; set; } = [];
}

public class RolePermission
{
    public Guid Id { get; set; }
    public Guid RoleId { get; set; }
    public string PermissionCode { get; set; }
    /// <summary>
    /// Rows are flagged as deleted with a date, not given a RecordStatus as Role is.
    /// </summary>
    public bool IsDeleted { get; set; }
    public DateTime? DateDeleted { get; set; }
}

public class RoleMenu
{
    public Guid Id { get; set; }
    public Guid RoleId { get; set; }
    public string MenuId { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime? DateEntered { get; set; }
}

public class UserRole
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public Guid RoleId { get; set; }
    public Role Role { get; set; }
    public RecordStatus Status { get; set; } = RecordStatus.Active;
    public Guid EnteredBy { get; set; }
    public DateTime DateEntered { get; set; }
}

public class UserFollower
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public Guid FollowerUserId { get; set; }
}

public class UserRegistrationConfirmationCode
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public string ConfirmationCode { get; set; }
    /// <summary>
    /// Each code row starts Active, as does each UserToken.
    /// </summary>
    public RecordStatus Status { get; set; } = RecordStatus.Active;
}

public class UserToken
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public string RefreshToken { get; set; }
    public RecordStatus Status { get; set; } = RecordStatus.Active;
    public DateTime DateCreated { get; set; }
}

public class Crew
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string ImageUrl { get; set; }
    /// <summary>
    /// The only member of StatusEnum is Active, so an unset Crew status is Active without an
    /// initializer.
    /// </summary>
    public StatusEnum Status { get; set; }
    public Guid EnteredBy { get; set; }
    public DateTime DateCreated { get; set; }
    public Guid? ModifiedBy { get; set; }
    public DateTime? DateModified { get; set; }
    public List<CrewMember> CrewMembers { get; set; } = [];
}

public class CrewMember
{
    public Guid Id { get; set; }
    public Guid CrewId { get; set; }
    /// <summary>
    /// A string, unlike the Guid keys used elsewhere.
    /// </summary>
    public string MemberId { get; set; }
    public DateTime DateCreated { get; set; }
}
