/*
 * Sends one plain-text mail through System.Web.Mail and returns whether it went out, keeping the
 * failure text in ErrorMessage. When a server is given, its name, port, SSL and login go into the
 * message's CDO configuration fields. Otherwise none of those fields are set.
 */
using System;

using System.Web.Mail;

namespace Alvovio.Installation
{
  public class SendMail
  {
    public SendMail()
    {
      ErrorMessage = string.Empty;
    }

    public string ErrorMessage { get; private set; }

    public bool Send(string toEmail, string fromEmail, string subject, string body,
                     string SMTPServer, int port, string user, string password, bool enableSsl)
    {
      try
      {
        MailMessage mail = new MailMessage();
        mail = new MailMessage();
        mail.BodyFormat = MailFormat.Text; // As opposed to MailFormat.Html
        mail.From = fromEmail;
        mail.To = toEmail;
        mail.Subject = subject;
        mail.Body = body;

        // A sendusing value of 2 sends over the network to the named server. SmtpMail.SmtpServer
        // is static, so the server set here stays in effect for later sends in the process.
        if (SMTPServer != null && SMTPServer.Length > 0)
        {
          mail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserver", SMTPServer);
          SmtpMail.SmtpServer = SMTPServer;
          mail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", port);
          mail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusing", 2);
          if (enableSsl)
          {
            mail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpusessl", "true");
          }
          // An authentication value of 1 selects basic login; the password is added only together
          // with a non-empty user.
          if (user != null && user != String.Empty)
          {
            mail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", 1);
            mail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", user);
            mail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", password);
          }
        }

        SmtpMail.Send(mail);
      }
      catch (Exception ex)
      {
        // Takes the deepest of up to two inner exceptions: ex→A→B reports B's message, ex→A
        // reports A's, and ex alone reports its own.
        Exception inner = ex.InnerException != null && ex.InnerException.InnerException != null ? ex.InnerException.InnerException : (ex.InnerException ?? ex);
        ErrorMessage = inner.Message;
        return false;

      }

      return true;
    }
  }
}
