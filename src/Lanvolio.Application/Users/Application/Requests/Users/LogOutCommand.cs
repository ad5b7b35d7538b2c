/*
 * Logs the current user out by loading every Active token row for the identity's user id and
 * setting each one to Invalidated in a single save. Those rows then no longer match the Active
 * filter that the refresh handler uses.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvolio.Users.Application.Requests.Users
{
    public class LogOutCommand : ICommand
    {
        public class Handler : ICommandHandler<LogOutCommand>
        {
            private readonly ILanvolioContext _context;
            private readonly UserIdentity _userIdentity;
            public Handler(ILanvolioContext context, UserIdentity userIdentity)
            {
                _context = context;
                _userIdentity = userIdentity;
            }

            public async Task<IResult> Handle(LogOutCommand request, CancellationToken cancellationToken)
            {
                var activeTokens = await _context.UserTokens.Where(d => d.UserId == _userIdentity.UserId && d.Status == RecordStatus.Active).ToListAsync();

                activeTokens.ForEach(d => d.Status = RecordStatus.Invalidated);
                // The save's row count is not inspected, so with no active tokens nothing changes
                // and the call still returns success.
                await _context.SaveChangesAsync();

                return Result.Success("Logout successfull");
            }
        }

    }
}
