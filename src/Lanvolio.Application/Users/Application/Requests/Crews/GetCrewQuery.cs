/*
 * Lists the current user's crews, optionally narrowed by Name or Id, by passing the query object
 * itself to GetCrewList.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Application.Repository.Extensions;
using Lanvolio.Users.DTO;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;

namespace Lanvolio.Users.Application.Requests.Crews;

public class GetCrewQuery : IQuery<List<CrewDto>>
{
    public string Name { get; set; }
    /// <summary>
    /// Internal, so callers outside this assembly cannot set it; the handler fills it before
    /// querying.
    /// </summary>
    internal Guid? UserId { get; set; }
    public Guid? Id { get; set; }
    public class Handler : IQueryHandler<GetCrewQuery, List<CrewDto>>
    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;

        public Handler(ILanvolioContext context, UserIdentity userIdentity)
        {
            _context = context;
            _userIdentity = userIdentity;
        }

        public async Task<IResult<List<CrewDto>>> Handle(GetCrewQuery request, CancellationToken cancellationToken)
        {
            // Overwrites any preset value so the list is built for the calling user.
            request.UserId = _userIdentity.UserId;
            var crew = await _context.GetCrewList(request);
            return Result.Success("",crew.ToList());
        }
    }
}
