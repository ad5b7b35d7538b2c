/*
 * Creates a random six-digit confirmation code for a user, stores it as an active record, then
 * sends it by SMS and by email. The handler runs either when dispatched as a command or when a
 * UserRegisteredEvent is published, in which case it routes the registered user's Id through the
 * same command path. Messages go out only after the code row is saved, so a code that is delivered
 * always exists in the store.
 */
using System.Security.Cryptography;
using Lanvolio.Application.Repository;
using Lanvolio.Users.Models.Entities;
using Lanvolio.Users.Requests.Users;
using Lanvolio.Utility.DTO.Results;
using Lanvolio.Utility.Enums;
using Lanvolio.Utility.Requests;
using Lanvolio.Utility.Services.Notifications;
using Lanvolio.Utility.Services.Notifications.Models;
using MediatR;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Users.Application.Requests.Users
{
	public class SendRegistrationConfirmationCodeCommand : Command
	{
		public Guid UserId { get; set; }

		public class Handler(ILanvolioContext context,
			IWebHostEnvironment webHostEnvironment,
			NotificationService notificationService,
			ILogger<SendRegistrationConfirmationCodeCommand> logger,
			IConfiguration configuration) : CommandHandler<SendRegistrationConfirmationCodeCommand>,
			INotificationHandler<UserRegisteredEvent>
		{
			private readonly ILanvolioContext _userContext = context;
			private readonly IWebHostEnvironment _webHostEnvironment = webHostEnvironment;
			private readonly NotificationService _notificationService = notificationService;
			private readonly IConfiguration _configuration = configuration;
			private readonly ILogger _logger = logger;

			public override async Task<IResult> Handle(SendRegistrationConfirmationCodeCommand request, CancellationToken cancellationToken)
			{
				var user = await _userContext.Users.FindAsync([request.UserId]);

				if (user == null)
				{
					return Result.NotFound("Invalid user profile!");
				}

				// GetInt32 returns 0 to 999999, and D6 left-pads with zeros, so 4821 becomes
				// "004821" and every code is exactly six characters.
				var code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");

				UserRegistrationConfirmationCode userRegistrationConfirmationCode = new()
				{
					ConfirmationCode = code,
					Id = Guid.NewGuid(),
					Status = RecordStatus.ACTIVE,
					UserId = request.UserId,
				};

				_userContext.UserRegistrationConfirmationCodes.Add(userRegistrationConfirmationCode);

				// Sends nothing unless the save wrote at least one row, and returns Failure in
				// that case.
				if (await _userContext.SaveChangesAsync(cancellationToken) >= 1)
				{
					// Both sends run concurrently, and the awaited WhenAll rethrows if either one
					// throws, so Success is returned only when both complete.
					await Task.WhenAll([SendConfirmationCodeViaSMS(user, code), SendConfirmationCodeViaEmail(user, code)]);

					return Result.Success("Confirmation code sent successfully!");
				}

				return Result.Failure("Unable to send confirmation. Please try again!");
			}

			private async Task SendConfirmationCodeViaSMS(User user, string confirmationCode)
			{
				var message = $"Dear {user.FirstName} {user.LastName}. Your confirmation code is {confirmationCode}";

				await _notificationService.SendSMS(new TextMessage()
				{
					Destination = [user.PhoneNo],
					Message = message,
				});
			}

			private async Task SendConfirmationCodeViaEmail(User user, string confirmationCode)
			{
				// Unlike the SMS path, email is skipped with a critical log when the user has no
				// address, and the command still reports success.
				if (string.IsNullOrWhiteSpace(user.Email))
				{
					_logger.LogCritical("Unable to send confirmation code via email for user {user}", user.UserName);
					return;
				}

				// Reads the template from the web root on every call, then fills the @firstName,
				// @lastName and @confirmationCode placeholders by plain string replacement.
				string body = await File.ReadAllTextAsync(_webHostEnvironment.WebRootPath + "/email_templates/registration_confirmation_email.html");

				body = body.Replace("@firstName", user.FirstName);
				body = body.Replace("@lastName", user.LastName);
				body = body.Replace("@confirmationCode", confirmationCode);

				await _notificationService.SendEmail(new EmailMessage()
				{
					Body = body,
					From = _configuration["Emails:Registration:Sender"],
					Subject = _configuration["Emails:Registration:Subject"],
					To = [user.Email]
				});
			}

			/// <summary>
			/// Implemented explicitly so that the event entry point reuses Handle, but the IResult
			/// is discarded, so NotFound or Failure outcomes are not surfaced to the publisher.
			/// </summary>
			async Task INotificationHandler<UserRegisteredEvent>.Handle(UserRegisteredEvent notification, CancellationToken cancellationToken)
			{
				await Handle(new SendRegistrationConfirmationCodeCommand()
				{
					UserId = notification.User.Id
				}, cancellationToken);
			}
		}
	}
}
