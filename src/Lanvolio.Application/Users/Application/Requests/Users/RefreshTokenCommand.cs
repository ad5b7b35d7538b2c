/*
 * Exchanges a refresh token for a new access token. The handler finds a UserTokens row whose
 * RefreshToken equals the submitted string and whose status is Active, asks ITokenService for a
 * token for that row's user, and returns only the AccessToken part of the response.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Users.Application.Services;
using Lanvolio.Users.Models.DTO;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvolio.Users.Application.Requests.Users
{
    public class RefreshTokenCommand : ICommand<UserAccessToken>
    {
        public string RefreshToken { get; set; } = null!;

        public class Handler : ICommandHandler<RefreshTokenCommand, UserAccessToken>
        {
            private readonly ITokenService _tokenService;
            private readonly ILanvolioContext _context;

            public Handler(ITokenService tokenService, ILanvolioContext context)
            {
                _tokenService = tokenService;
                _context = context;
            }

            public async Task<IResult<UserAccessToken>> Handle(RefreshTokenCommand request, CancellationToken cancellationToken)
            {

                // Rows set to Invalidated, as logout does, fail this filter and give an
                // Unauthorized result.
                var allUsersToken = await _context.UserTokens.FirstOrDefaultAsync(d => d.RefreshToken == request.RefreshToken && d.Status == RecordStatus.Active);
                if (allUsersToken == null)
                {
                    return Result.Failure<UserAccessToken>("Invalid UserName or Password", ResultCode.Unauthorized);
                }

                // GetAccessToken is keyed on the user id alone, so the stored row only identifies
                // the user; its own fields and status are left unchanged here.
                var authResponse = await _tokenService.GetAccessToken(allUsersToken.UserId);
                return Result.Success("", authResponse.Data!.AccessToken);
            }
        }
    }
}
