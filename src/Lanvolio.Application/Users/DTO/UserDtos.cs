/*
 * Read shapes for users, profiles, roles and crews. The profile gathers counts, one wallet id and
 * the user's personas, using PersonaDto from the events models.
 */
using Lanvolio.Events.Models.DTO;

namespace Lanvolio.Users.DTO;

public class UserDto
{
    public Guid Id { get; set; }
    public string UserName { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
}

public class UserProfileDto
{
    public Guid Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string PhoneNo { get; set; }
    public string ProfilePicture { get; set; }
    public string UserHandle { get; set; }
    public string Bio { get; set; }
    /// <summary>
    /// CrewCount, Followers, Following and HostedEvents are counts, not lists.
    /// </summary>
    public int CrewCount { get; set; }
    public int Followers { get; set; }
    public int Following { get; set; }
    /// <summary>
    /// A single wallet id, while the User entity holds a list of wallets.
    /// </summary>
    public Guid WalletId { get; set; }
    public int HostedEvents { get; set; }
    public PersonaDto[] Personas { get; set; }
}

public class RoleDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
}

public class CrewDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string ImageUrl { get; set; }
    public List<CrewMemberDto> Members { get; set; }
}

public class CrewMemberDto
{
    public Guid Id { get; set; }
    /// <summary>
    /// Held as a string, as in the CrewMember entity.
    /// </summary>
    public string MemberId { get; set; }
}
