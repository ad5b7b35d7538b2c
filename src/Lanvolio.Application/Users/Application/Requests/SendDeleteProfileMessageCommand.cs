/*
 * Suspends a user and then tells them by SMS and email that their profile is due for deletion. The
 * handler loads the user by key, changes its status and saves. Only after a save that wrote rows
 * does it run the two sends side by side. Both send helpers use the injected notification service,
 * and the email one also reads a template from the web root and a sender address from
 * configuration.
 */
using Lanvolio.Application.Repository;
using Lanvolio.Users.DTO;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Requests;
using Lanvolio.Utility.Services.Notifications;
using Lanvolio.Utility.Services.Notifications.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lanvolio.Users.Application.Requests
{
    public class SendDeleteProfileMessageCommand : Command
    {
        public Guid UserId { get; set; }
        public DateTime DateDeleted { get; set; }

        public class Handler : CommandHandler<SendDeleteProfileMessageCommand>
        {
            private readonly ILanvolioContext _context;
            private readonly ILogger<SendDeleteProfileMessageCommand> _logger;
            private readonly NotificationService _notificationService;
            private readonly IWebHostEnvironment _webHostEnvironment;
            private readonly IConfiguration _configuration;

            public Handler(ILanvolioContext context,
                ILogger<SendDeleteProfileMessageCommand> logger,
                 NotificationService notificationService,
                IWebHostEnvironment webHostEnvironment,
                IConfiguration configuration)
            {
                _context = context;
                _logger = logger;
                _notificationService = notificationService;
                _webHostEnvironment = webHostEnvironment;
                _configuration = configuration;
            }

            public override async Task<IResult> Handle(SendDeleteProfileMessageCommand request, CancellationToken cancellationToken)
            {
                // FindAsync looks the user up by primary key; a missing id leads to a critical log
                // entry and a NotFound result, with nothing changed.
                var user = await _context.Users.FindAsync(request.UserId);

                if (user == null)
                {
                    _logger.LogCritical($"User {request.UserId} does not exist!");
                    return Result.NotFound("User does not exist");
                }

                // Suspension is the only change made to the record. If the user is already
                // SUSPENDED the value does not change, so the save below can report zero rows and
                // the handler returns Failure without sending anything.
                user.Status = Utility.Enums.RecordStatus.SUSPENDED;

                if (await _context.SaveChangesAsync(cancellationToken) > 0)
                {
                    // The sends run only after the status is stored, so a failed SMS or email
                    // surfaces as an exception from WhenAll while the suspension stays saved.
                    await Task.WhenAll(new List<Task>
                    {
                        SendDeleteProfileNotificationViaSMS(user),
                        SendDeleteProfileNotificationViaEmail(user)
                    });

                    return Result.Success("Message sent");
                }

                return Result.Failure("Unable to send message");
            }
            
            public async Task SendDeleteProfileNotificationViaSMS(User user)
            {
                if (user == null)
                {
                    return;
                }

                await _notificationService.SendSMS(new TextMessage()
                {
                    Destination = new string[] { user.PhoneNo },
                    Message = $"Your profile will be deleted in 90days. To activate your account login within 90days"
                });

            }
            
             public async Task SendDeleteProfileNotificationViaEmail(User user)
            {
                if (user == null)
                {
                    return;
                }

                // The template is read from disk on each call and sent unchanged as the body, and
                // the sender comes from the Emails:Senders:Registration configuration key.
                var path = _webHostEnvironment.WebRootPath + "/email_templates/delete_profile.html";

                await _notificationService.SendEmail(new EmailMessage()
                {
                    Body = await File.ReadAllTextAsync(path),
                    From = _configuration["Emails:Senders:Registration"],
                    To = new string[] { user.Email }
                });
            }
        }
    }
}
