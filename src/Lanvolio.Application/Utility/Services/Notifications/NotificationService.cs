/*
 * Delivers SMS and email without letting delivery errors reach the caller. Each send method wraps
 * all its work in a try block and logs any exception together with the recipients. Settings are
 * read from configuration at each call.
 */
using System.Net.Http.Json;
using System.Net.Mail;
using Lanvolio.Utility.Services.Notifications.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Lanvolio.Utility.Services.Notifications;

/// <summary>
/// Sends email over SMTP (Notifications:Smtp:Host and Port) and text messages as a JSON POST to
/// the SMS gateway (Notifications:Sms:GatewayUrl). A failed send is logged, not thrown.
/// </summary>
public class NotificationService(HttpClient httpClient, IConfiguration configuration, ILogger<NotificationService> logger)
{
    public async Task SendSMS(TextMessage message)
    {
        try
        {
            var response = await httpClient.PostAsJsonAsync(configuration["Notifications:Sms:GatewayUrl"], message);
            // Turns a non-2xx gateway reply into an exception, so it is logged like a network
            // failure.
            response.EnsureSuccessStatusCode();
        }
        catch (Exception e)
        {
            logger.LogError(e, "Unable to send SMS to {Destination}", string.Join(",", message.Destination));
        }
    }

    public async Task SendEmail(EmailMessage message)
    {
        try
        {
            // A new SmtpClient is created per email and disposed afterwards. A missing or
            // non-numeric port makes int.Parse throw into the catch.
            using var client = new SmtpClient(configuration["Notifications:Smtp:Host"], int.Parse(configuration["Notifications:Smtp:Port"]));
            using var mail = new MailMessage { From = new MailAddress(message.From), Subject = message.Subject, Body = message.Body, IsBodyHtml = true };
            foreach (var to in message.To)
            {
                // Add also splits a comma-separated string into several recipients. An empty To
                // list makes SendMailAsync throw, which is then logged.
                mail.To.Add(to);
            }

            await client.SendMailAsync(mail);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Unable to send email to {To}", string.Join(",", message.To));
        }
    }
}
