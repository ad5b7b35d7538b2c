/*
 * Payloads for NotificationService: TextMessage is posted as JSON unchanged, while EmailMessage is
 * copied into a MailMessage.
 */
namespace Lanvolio.Utility.Services.Notifications.Models;

public class TextMessage
{
    public string[] Destination { get; set; }
    public string Message { get; set; }
}

public class EmailMessage
{
    public string From { get; set; }
    public string[] To { get; set; }
    public string Subject { get; set; }
    public string Body { get; set; }
}
