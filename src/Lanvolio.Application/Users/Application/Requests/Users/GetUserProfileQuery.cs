/*
 * Looks up one user by id and returns a profile summary wrapped in a Result. The query object
 * carries only the id, and its nested handler, run through MediatR, builds the profile in a single
 * projected database query covering crew count, first wallet id, active hosted events and
 * personas.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Users.DTO;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Lanvolio.Users.Application.Requests.Users;

public class GetUserProfileQuery : IRequest<Result<UserProfileDto>>
{
    public Guid UserId { get; }
    public GetUserProfileQuery(Guid userId)
    {
        UserId = userId;
    }
    /// <summary>
    /// Needs an ILanvolioContext from the caller, usually dependency injection.
    /// </summary>
    public class Handler : IRequestHandler<GetUserProfileQuery, Result<UserProfileDto>>
    {
        private readonly ILanvolioContext _userContext;
        public Handler(ILanvolioContext userContext)
        {
            _userContext = userContext;
        }
        public async Task<Result<UserProfileDto>> Handle(GetUserProfileQuery request, CancellationToken cancellationToken)
        {
            // The Select shapes the result inside the query, so counts and nested lists are
            // computed by the database for the matching user only. A user with no wallets gets the
            // default WalletId, and HostedEvents counts only that user's Active events.
            var userProfile = await _userContext.Users
                .Include(d => d.UserPersonas)
                .Include(d => d.Crews)
                .Where(d => d.Id == request.UserId)
                .Select(d => new UserProfileDto
                {
                    Id = d.Id,
                    FirstName = d.FirstName,
                    LastName = d.LastName,
                    Email = d.Email,
                    PhoneNo = d.PhoneNo,
                    ProfilePicture = d.ProfilePicture,
                    UserHandle = d.Handle,
                    CrewCount = d.Crews.Count,
                    Followers = d.Followers,
                    Following = d.Following,
                    Bio = d.Bio,
                    WalletId = d.Wallets.Where(s => s.UserId == request.UserId).Select(s => s.Id)
                        .FirstOrDefault(),
                    HostedEvents = _userContext.Events.Count(d => d.UserId == request.UserId && d.Status == Lanvolio.Utility.Enums.RecordStatus.Active),
                    Personas = d.UserPersonas.Select(d => new Events.Models.DTO.PersonaDto()
                    {
                        Name = d.Persona.Name,
                        Id = d.PersonaId,
                        Description = d.Persona.Description
                    }).ToArray(),

                })
                .FirstOrDefaultAsync();
            
            // A missing user gives null here, which becomes a not-found result with an empty
            // message.
            if (userProfile == null) return Result.NotFound<UserProfileDto>("");

            return Result.Success<UserProfileDto>("", userProfile);
        }

    }

}
