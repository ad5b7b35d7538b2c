/*
 * Issues a signed JWT access token for a user found by id, and can also create a refresh token
 * that is saved to the user tokens table. GetAccessToken loads the user through the EF context,
 * gets the claims from GetClaims, signs the token with HMAC-SHA256 using the configured key and
 * wraps everything in an AuthResponse. The refresh token row is saved before the response is
 * built.
 */
using Lanvolio.Infrastructure.Repository;
using Lanvolio.Users.Application.Services;
using Lanvolio.Models.Users.Configuration;
using Lanvolio.Users.Models.DTO;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility.DTO;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;

namespace Lanvolio.Users.Infrastructure.Authentication
{
    public class TokenService(LanvolioContext context, IOptions<JwtConfiguration> options) : ITokenService
    {
        private readonly LanvolioContext _context = context;

        /// <summary>
        /// The JWT settings are captured once, when the service is constructed.
        /// </summary>
        private readonly JwtConfiguration _jwtConfig = options.Value;
        
        public static class Constants
        {
            public const string JwtKey = "JWT:Key";
            public const string JwtAudience = "JWT:Audience";
            public const string JwtExpireInMinutes = "JWT:ExpireInMinutes";
            public const string JwtAuthority = "JWT:Authority";
        }

        public async Task<IResult<AuthResponse>> GetAccessToken(Guid userId, bool generateRefreshToken = false)
        {
            User? user = await _context.Users.FirstOrDefaultAsync(d => d.Id == userId);
            if (user == null)
            {
                // A missing user gives a failure result instead of an exception, and no token or
                // refresh row is created.
                return Result.Failure<AuthResponse>("Invalid UserName or Password", ResultCode.Error);
            }

            IEnumerable<Claim> userClaims = GetClaims(user);

            var claimsIdentity = new ClaimsIdentity(userClaims);

            var jwtSecurityToken = new JwtSecurityTokenHandler();
            // The UTF-8 bytes of the configured key are the HMAC secret, so whatever validates the
            // token must use the same key string.
            var signingCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_jwtConfig.Key)), SecurityAlgorithms.HmacSha256);
            var now = DateTime.UtcNow;
            // The token expires at the current UTC time plus ExpirationInMinutes. For example, 60
            // gives a token valid for one hour. Audience and Issuer must match the validation
            // settings.
            var securityTokenDescriptor = new SecurityTokenDescriptor()
            {
                Subject = claimsIdentity,
                Expires = now.AddMinutes(_jwtConfig.ExpirationInMinutes),
                SigningCredentials = signingCredentials,
                Audience = _jwtConfig.Audience,
                Issuer = _jwtConfig.Issuer
            };
            SecurityToken securityToken = jwtSecurityToken.CreateToken(securityTokenDescriptor);
            // WriteToken turns the token into the compact header.payload.signature string.
            var accessToken = jwtSecurityToken.WriteToken(securityToken);
            // When no refresh token is requested, the caller gets an empty string, not null.
            var refreshToken = string.Empty;
            if (generateRefreshToken)
            {
                // The refresh token is the text of a random GUID, stored as given with Active
                // status.
                refreshToken = Guid.NewGuid().ToString();
                _context.UserTokens.Add(new UserToken()
                {
                    Id = Guid.NewGuid(),
                    UserId = user.Id,
                    RefreshToken = refreshToken,
                    DateCreated = DateTime.UtcNow,
                    Status = RecordStatus.Active
                });

                // Saving happens only in this branch, so a call for an access token alone writes
                // nothing to the database.
                await _context.SaveChangesAsync();
            }
            // The response holds the same claims that were written into the token.
            var jwtResult = new AuthResponse(new UserAccessToken(user.Id, user.FirstName, user.LastName, user.PhoneNo, user.Email, accessToken, refreshToken), userClaims);

            return Result.Success(string.Empty, jwtResult);
        }

        /// <summary>
        /// The claim types are plain names. UserType falls back to "User" when it is null. Claim
        /// rejects null values, so the other user fields must be non-null.
        /// </summary>
        private static IEnumerable<Claim> GetClaims(User user)
        {
            IEnumerable<Claim> claims =
            [
                new Claim("UserId",user.Id.ToString()),
                new Claim("UserName", user.FirstName),
                new Claim("FirstName", user.FirstName),
                new Claim("LastName", user.LastName),
                new Claim("UserType", user.UserType?.ToString() ?? "User"),
                new Claim("Email", user.Email),
                new Claim("PhoneNo", user.PhoneNo)
            ];
            return claims;
        }
    }
}
