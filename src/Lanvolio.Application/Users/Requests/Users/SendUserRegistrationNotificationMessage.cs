/*
 * Sends the welcome email for a newly registered user. The request handler reads an HTML template
 * from the web root, puts the user's names into it and sends it to the user's email through
 * NotificationService. The UserRegisteredEvent handler wraps the event's user in a request and
 * calls that same method. Every early exit returns Unit.Value rather than throwing.
 */
using Lanvolio.Utility.Services.Notifications;
using Lanvolio.Utility.Services.Notifications.Models;
using MediatR;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;

namespace Lanvolio.Users.Requests.Users
{
    internal class SendUserRegistrationNotificationMessage : IRequest<Unit>
    {
        public User User { get; }
        /// <summary>
        /// Leaves User null, so Handle logs and returns without sending.
        /// </summary>
        public SendUserRegistrationNotificationMessage()
        {
            
        }

        public SendUserRegistrationNotificationMessage(User user)
        {
            User = user;
        }
    }
    internal class SendUserRegistrationNotificationMessageHandler(ILanvolioContext context, ILogger<SendUserRegistrationNotificationMessageHandler>logger, IWebHostEnvironment environment, NotificationService notificationService) : IRequestHandler<SendUserRegistrationNotificationMessage, Unit>, INotificationHandler<UserRegisteredEvent>
    {
        private readonly ILanvolioContext _userContext = context;
        private readonly ILogger _logger = logger;
        private readonly IWebHostEnvironment _environment = environment;
        private readonly NotificationService _notificationService = notificationService;

        public async Task<Unit> Handle(SendUserRegistrationNotificationMessage request, CancellationToken cancellationToken)
        {
            var user = request.User;
            if (request.User == null) {
                _logger.LogError("User does not exist");
                return Unit.Value;
            }
            // The path is built by plain concatenation with forward slashes. A missing template
            // returns without a log.
            var filePath = _environment.WebRootPath + "/email_templates/welcome_message.html";
            if (!File.Exists(filePath))
            {
                return Unit.Value;
            }
            var text = File.ReadAllText(filePath);
            // Each Replace swaps every occurrence of its placeholder. A null name removes the
            // placeholder, because string.Replace drops matches when the replacement is null.
            text = text.Replace("@firstName", user.FirstName);
            text = text.Replace("@lastName", user.LastName);
            await _notificationService.SendEmail(new EmailMessage
            {
                Body = text,
                From = "noreply@mailer.example",
                Subject = "Welcome",
                To = [user.Email]
            });
            return Unit.Value;
        }

        public async Task Handle(UserRegisteredEvent notification, CancellationToken cancellationToken)
        {
            // Calls the request method directly on the same handler instance and passes the
            // cancellation token along.
            await Handle(new SendUserRegistrationNotificationMessage(notification.User), cancellationToken);
        }
    }
}
