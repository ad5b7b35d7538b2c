/*
 * Resolves a login request to a User entity. The handler finds the user by a case-insensitive user
 * name match, eagerly loads the user's roles and each role's permissions, and returns the user in
 * a success result. Before returning, it publishes LoginEvent with the command and its IP address
 * so notification handlers can react to the sign-in.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvolio.Users.Application.Requests.Users
{
    public class LoginCommand : ICommand<User>
    {
        public string UserName { get; set; } = null!;
        public string Password { get; set; } = null!;
        public bool RememberMe { get; set; } = false;
        /// <summary>
        /// IPAddress, Lat and Lng are internal, so only code in this assembly can set them.
        /// </summary>
        internal string? IPAddress { get; set; } = null!;
        internal double Lat { get; set; } = 0;
        internal double Lng { get; set; } = 0;

        public class Handler : ICommandHandler<LoginCommand, User>
        {
            private readonly ILanvolioContext _context;
            private readonly IMediator _mediator;
            public Handler(ILanvolioContext context, IMediator mediator)
            {
                _context = context;
                _mediator = mediator;
            }

            public async Task<IResult<User>> Handle(LoginCommand request, CancellationToken cancellationToken)
            {

                // Both sides are lowered with ToLower, so "Alice" and "alice" find the same user;
                // the Include chain loads UserRoles and Role.RolePermissions onto the returned
                // entity.
                User? user = await _context.Users
                    .Include(d => d.UserRoles)
                    .ThenInclude(d => d.Role.RolePermissions)
                    .FirstOrDefaultAsync(d => d.UserName.ToLower() == request.UserName.ToLower());

                //check if user exists don't check if user is activated
                if (user == null)
                {
                    // An unknown user name produces Unauthorized with a generic message, and no
                    // event is published.
                    return Result.Failure<User>("Invalid UserName Or Password", ResultCode.Unauthorized);
                }

                await _mediator.Publish(new LoginEvent()
                {
                    Command = request,
                    IPAddress = request.IPAddress
                }, cancellationToken);

                return Result.Success("", user); ;
            }
        }

        public record LoginEvent : INotification
        {
            public LoginCommand Command { get; init; } = null!;
            public double Lat { get; init; } = 0;
            public double Lng { get; init; } = 0;
            public string? IPAddress { get; init; } = null!;
        }

    }

}
