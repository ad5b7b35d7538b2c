/*
 * Declares issuing an access token for a user, with an optional refresh token that is off by
 * default.
 */
using System;
using System.Threading.Tasks;
using Lanvolio.Users.Models.DTO;
using Lanvolio.Utility.DTO.Results;

namespace Lanvolio.Users.Application.Services
{
    public interface ITokenService
    {
        Task<IResult<AuthResponse>> GetAccessToken(Guid userId, bool generateRefreshToken = false);
    }
}
