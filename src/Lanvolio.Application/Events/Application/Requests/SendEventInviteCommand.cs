/*
 * Sends an invitation for one event to each contact in the request, by both SMS and email. The
 * Handler loads the event once and builds each message from the event's title, venue name and
 * start date. It then works through Contacts one at a time.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Utility;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using Lanvolio.Utility.Services.Notifications;
using Lanvolio.Utility.Services.Notifications.Models;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Events.Application.Requests;

public class SendEventInviteCommand:Command
{
    public Guid EventId { get; set; }

    /// <summary>
    /// Each entry produces one SMS to PhoneNo and one email to Email.
    /// </summary>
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
        private readonly NotificationService _notificationService;

        public Handler(ILanvolioContext context, ILogger<SendEventInviteCommand> logger, NotificationService notificationService)
        {
            _context = context;
            _logger = logger;
            _notificationService = notificationService;
        }
        /// <summary>
        /// Returns NotFound when EventId matches no event. Otherwise the result is always the
        /// success message below.
        /// </summary>
        public override async Task<IResult> Handle(SendEventInviteCommand request, CancellationToken cancellationToken)
        {
            // The event is read once, before the loop, and every contact's message uses it.
            var evt = await _context.Events.FirstOrDefaultAsync(d => d.Id == request.EventId);
            if(evt == null)
            {
                return NotFound("Event does not exist!");
            }

            // Contacts are handled in list order, and each pass waits before the next contact
            // starts.
            foreach (var contact in request.Contacts)
            {
                // The :d format writes StartDate as a short date in the current culture's pattern.
                var message = $"Dear {contact.FirstName} {contact.LastName}. You are invited to {evt.Title} at {evt.VenueName} on {evt.StartDate:d}";
                // WhenAny finishes as soon as the first of the two sends finishes, whether it
                // succeeded or failed. The other send may still be running when the loop moves to
                // the next contact.
                await Task.WhenAny([
                    _notificationService.SendSMS(new TextMessage { Destination = [contact.PhoneNo], Message = message }),
                    _notificationService.SendEmail(new EmailMessage { Body = message, From = "noreply@mailer.example", Subject = $"Invitation to {evt.Title}", To = [contact.Email] })
                ]);
            }
            return Result.Success("Invitation sent to contacts");
        }
    }
}
