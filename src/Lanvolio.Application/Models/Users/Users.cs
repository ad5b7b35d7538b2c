namespace Lanvolio.Models.Users.DTO
{
    public record FollowUserResponseDto(bool IsFollowing, int Followers, int Following);
}

namespace Lanvolio.Models.Users.Configuration
{
    /// <summary>
    /// Bound from the JWT section of the settings.
    /// </summary>
    public class JwtConfiguration
    {
        public string Key { get; set; }
        public string Issuer { get; set; }
        public string Audience { get; set; }
        public int ExpirationInMinutes { get; set; }
    }
}
