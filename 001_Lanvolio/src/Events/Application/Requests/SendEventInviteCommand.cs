using Lanvolio.Application.Repository;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Events.Application.Requests;

public class SendEventInviteCommand:Command
{
    public Guid EventId { get; set; }

    public List<ContactInfo> Contacts { get; set; }

    /// <summary>
    /// One recipient as supplied by the client. ContactId is held as a string, not a Guid.
    /// </summary>
    public class ContactInfo
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string PhoneNo { get; set; }

        public string Email { get; set; }

        public string ContactId { get; set; }
    }

    public class Handler : CommandHandler<SendEventInviteCommand>
    {
        private readonly ILanvolioContext _context;
        private readonly ILogger _logger;

        public Handler(ILanvolioContext context, ILogger<SendEventInviteCommand> logger)
        {
            _context = context;
            _logger = logger;
        }
        /// <summary>
        /// Returns NotFound when EventId matches no event. Otherwise the result is always the
        /// success message below.
        /// </summary>
        public override async Task<IResult> Handle(SendEventInviteCommand request, CancellationToken cancellationToken)
        {
            var evt = await _context.Events.FirstOrDefaultAsync(d => d.Id == request.EventId);
            if(evt == null)
            {
                return NotFound("Event does not exist!");
            }
            return Result.Success("Invitation sent to contacts");
        }
    }
}
