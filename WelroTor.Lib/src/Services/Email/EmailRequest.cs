/*
 * Describes one support email and turns it into a MailMessage. IsValid checks the client address
 * and each semicolon-separated recipient with EmailChecker, then applies the data-annotation
 * limits on the properties. GetMessage builds a message sent from a given address, with the client
 * address and a send timestamp written into the body.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Net.Mail;
using Common.Constants;
using Common.Logger;

namespace WelroTor.Lib.Services.Email
{
  public class EmailRequest
  {
    [Required]
    [EmailAddress]
    [StringLength(100)]
    public string ClientEmail { get; set; }

    [Required]
    [StringLength(100)]
    public string Recipient { get; set; }

    [StringLength(100)]
    public string Subject { get; set; }

    [StringLength(3000)]
    public string Body { get; set; }

    public List<string> Attachments { get; set; }

    public bool IsHtml { get; set; }

    /// <summary>
    /// The value goes to SmtpClient.Timeout, which counts milliseconds, so the default is 30
    /// seconds.
    /// </summary>
    public int Timeout { get; set; } = 30000;

    public EmailRequest()
    {
      Attachments = new List<string>();
    }

    public bool IsValid()
    {
      if (!EmailChecker.IsValid(ClientEmail))
      {
        Logger.Error(LoggerTag.FC_Main, $"Client email is invalid: {ClientEmail}");
        return false;
      }

      // A null Recipient gives an empty array and fails here. Split on a non-null string never
      // returns an empty array, so an empty Recipient reaches the per-address check as one empty
      // entry.
      string[] recipientList = Recipient?.Split(';') ?? new string[0];
      if (recipientList.Length < 1)
      {
        Logger.Error(LoggerTag.FC_Main, "No recipient");
        return false;
      }

      foreach (string recipient in recipientList)
      {
        if (!EmailChecker.IsValid(recipient))
        {
          Logger.Error(LoggerTag.FC_Main, $"Recipient email is invalid: {recipient}");
          return false;
        }
      }

      // With validateAllProperties set to true, Required, EmailAddress and StringLength are all
      // checked; for example, a 101-character Subject fails.
      ValidationContext context = new System.ComponentModel.DataAnnotations.ValidationContext(this);
      var errors = new List<ValidationResult>();
      return Validator.TryValidateObject(this, context, errors, true);
    }

    public MailMessage GetMessage(string email, string ccRecipient = "")
    {
      MailMessage mail = new MailMessage();
      mail.From = new MailAddress(email);
      // MailAddressCollection.Add accepts a comma-separated list, so semicolons are turned into
      // commas to add each recipient.
      mail.To.Add(Recipient.Replace(';', ','));
      mail.Subject = Subject;
      mail.Body = $"From: {ClientEmail}{Env.NL}";
      mail.Body += Body;
      mail.Body += $"{Env.NL}---{Env.NL}";
      // DateTime.Now gives the local time of the sending machine.
      mail.Body += $"Sent: {DateTime.Now}";

      mail.IsBodyHtml = IsHtml;
      foreach (string attachmentPath in Attachments)
      {
        Attachment attachment = new Attachment(attachmentPath);
        // The file's creation, write and access times are copied into the attachment's content
        // disposition.
        attachment.ContentDisposition.CreationDate = File.GetCreationTime(attachmentPath);
        attachment.ContentDisposition.ModificationDate = File.GetLastWriteTime(attachmentPath);
        attachment.ContentDisposition.ReadDate = File.GetLastAccessTime(attachmentPath);
        mail.Attachments.Add(attachment);
      }

      if (!string.IsNullOrEmpty(ccRecipient))
      {
        mail.CC.Add(ccRecipient);
      }
      return mail;
    }
  }



}
