/*
 * Sends one EmailRequest over SMTP with SSL and credentials, from a fixed robot account. The
 * constructor validates the request. Only if it passes does it build the SMTP client and the
 * message, with the client address as reply-to. An invalid request leaves both null, and
 * SendEmailAsync then returns InvalidInputData without sending. SendEmailAsync tries up to
 * tryCount times and logs each failure. Dispose releases the attachments, the message and the
 * client.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using Common.Logger;
using Common.Primitives.Enums;

namespace WelroTor.Lib.Services.Email
{
  public class EmailSender : IDisposable
  {
    private const string HOST = "mail.copier-support.example";
    private const int PORT = 587;
    private const bool ENABLE_SSL = true;
    private const string ROBOT_EMAIL = "robot@copier-support.example";
    private const string PASSWORD = "<SMTP_PASSWORD>";

    /// <summary>
    /// The SMTP server; a run or test on another machine points these at its own server.
    /// </summary>
    public static string SmtpHost { get; set; } = HOST;
    public static int SmtpPort { get; set; } = PORT;

    private readonly MailMessage _mailMessage;
    private readonly SmtpClient _smtpClient;

    /// <summary>
    /// Set only by the constructor. When it is true, _mailMessage and _smtpClient stay null, so
    /// SendEmailAsync must test it before sending.
    /// </summary>
    private readonly bool invalidRequest;

    public EmailSender(EmailRequest emailRequest)
    {
      if (!emailRequest.IsValid())
      {
        invalidRequest = true;
        return;
      }

      _smtpClient = new SmtpClient(SmtpHost, SmtpPort)
      {
        EnableSsl = ENABLE_SSL,
        Credentials = new NetworkCredential(ROBOT_EMAIL, PASSWORD),
        Timeout = emailRequest.Timeout
      };

      _mailMessage = emailRequest.GetMessage(ROBOT_EMAIL);
      _mailMessage.ReplyToList.Add(emailRequest.ClientEmail);
    }

    public async Task<SendEmailResult> SendEmailAsync(int tryCount = 1)
    {
      if (invalidRequest)
      {
        return SendEmailResult.InvalidInputData;
      }

      // A tryCount of zero or less skips the loop and reports Fail. Retries follow each other with
      // no delay.
      for (int i = 0; i < tryCount; i++)
      {
        try
        {
          await _smtpClient.SendMailAsync(_mailMessage);
          return SendEmailResult.Success;
        }
        catch (SmtpFailedRecipientsException ex)
        {
          Logger.Error(LoggerTag.FC_Main, ex, "Server is not responding with SendEmail");
        }
        catch (SmtpException ex)
        {
          Logger.Error(LoggerTag.FC_Main, ex, "Failed to send email");
        }
        catch (Exception ex)
        {
          Logger.Error(LoggerTag.FC_Main, ex, "Unknown email send error");
        }
      }
      return SendEmailResult.Fail;
    }

    public void Dispose()
    {
      if (_mailMessage != null)
      {
        // Attachments are disposed one by one before the message. The null checks cover an invalid
        // request, where nothing was built.
        foreach (Attachment attachment in _mailMessage.Attachments)
        {
          attachment.Dispose();
        }
      }
      _mailMessage?.Dispose();
      _smtpClient?.Dispose();
    }
  }
}
