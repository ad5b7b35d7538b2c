/*
 * Soft-deletes an event centre by marking its status as Deleted, but only for the user who created
 * it. A missing centre yields NotFound and another user's centre a failure. Any exception is
 * logged and turned into a generic failure result instead of propagating.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanvolio.Application.Repository;
using Lanvolio.Events.Models.Entities;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Extensions;
using Lanvolio.Utility.Requests;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Events.Application.Requests.Hangouts.Locations
{

    public class DeleteEventCenterCommand : ICommand
    {
        public Guid Id { get; set; }

    }

    public class DeleteEventCenterCommandHandler : ICommandHandler<DeleteEventCenterCommand>
    {
        private readonly ILanvolioContext _context;
        private readonly UserIdentity _userIdentity;
        private readonly ILogger _logger;

        public DeleteEventCenterCommandHandler(ILanvolioContext context, UserIdentity userIdentity, ILogger<DeleteEventCenterCommandHandler> logger)
        {
            _context = context;
            _userIdentity = userIdentity;
            _logger = logger;
        }

        public async Task<IResult> Handle(DeleteEventCenterCommand request, CancellationToken cancellationToken)
        {
            try
            {
                // The lookup does not filter by status, so a centre already marked Deleted is
                // still found here.
                var location = await _context.EventCentres.Where(d => d.Id == request.Id)
                 .FirstOrDefaultAsync();
                if (location is null)
                {
                    return Result.NotFound("Hangout location does not exist!");
                }

                // Ownership is checked against CreatedBy, which the create handler sets to the
                // creating user.
                if (location.CreatedBy != _userIdentity.UserId)
                {
                    return Result.Failure("You do not have permission to delete this location!.");
                }

                // The row stays in the table; queries that filter on RecordStatus.Active, such as
                // the duplicate-name check in creation, stop seeing it.
                location.Status = RecordStatus.Deleted;
                var isSave = await _context.SaveChangesAsync(cancellationToken) > 0;
                return isSave
                  ? Result.Success("Location deleted successfully")
                  : Result.Failure("Unable to delete location at this time!");

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.ToString());
                return Result.Failure("Oops. an error occured. Please try again");
            }
        }
    }
}
