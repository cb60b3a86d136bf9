/*
 * Sends HTML e-mail through three SMTP routes: a fixed hosted account whose password comes from
 * configuration, a host named in configuration with no login or TLS, and Gmail with credentials
 * supplied by the caller. The first and third catch every failure, record it with
 * LogDac.Usp_Web_Log_insert and return a status number, while the local route lets exceptions
 * reach the caller. Each method creates and disposes its own message and client, so no state is
 * shared between calls.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Text;
using System.Net.Mail;
using System.Net;
using System.Reflection;

using Velveria.Framework.DataValue.Log;
using Velveria.Framework.Manager;


namespace Velveria.Framework.Util
{
    public class MailLib
    {

        /// <summary>
        /// Returns 1 once the server accepts the message, and the frameworkExeption error code when
        /// anything fails, including a malformed recipient address rejected by mail.To.Add.
        /// </summary>
        public int sendMsSmtp(string email, string title, string body) {

            int intResult = 0;

            try
            {
                using (SmtpClient SmtpServer = new SmtpClient("smtp.live.com"))
                using (MailMessage mail = new MailMessage())
                {
                    mail.From = new MailAddress("sender@mail.example");
                    mail.To.Add(email);
                    mail.Subject = title;
                    mail.IsBodyHtml = true;
                    string htmlBody;
                    htmlBody = body;
                    mail.Body = htmlBody;



                    // Port 587 with EnableSsl makes SmtpClient switch the connection to TLS with
                    // STARTTLS before it sends the credentials.
                    SmtpServer.Port = 587;
                    SmtpServer.UseDefaultCredentials = false;
                    // The account's password comes from the MsSmtpPassword appSetting.
                    SmtpServer.Credentials = new System.Net.NetworkCredential("sender@mail.example", ConfigurationManager.AppSettings["MsSmtpPassword"]);
                    SmtpServer.EnableSsl = true;
                    SmtpServer.Send(mail);
                }

                intResult = 1;
                
            }
            catch (Exception e)
            {
                // The log row names the method that called this one and the class that method
                // belongs to, taken from stack frame 1, along with the exception message; the
                // stack trace itself is not stored.
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message,
                        "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");
                intResult = (int)EnumMgr.ErrorCode.frameworkExeption;
            }

            return intResult;
        }
        #region sendLocalSmtp(string _receiverMail, string _senderEmail, string _senderName, string _title, string _body, int _port)
        /// <summary>
        /// Has no try/catch, so an invalid address or a failed send throws to the caller. The
        /// sender display name and the subject are UTF-8 encoded.
        /// </summary>
        public void sendLocalSmtp(string _receiverMail, string _senderEmail, string _senderName,
            string _title, string _body, int _port)
        {
            using (MailMessage message = new MailMessage())
            {
                message.From = new MailAddress(_senderEmail, _senderName, System.Text.Encoding.UTF8);
                message.To.Add(_receiverMail);
                message.Subject = _title;
                message.SubjectEncoding = System.Text.Encoding.UTF8;
                message.Body = _body;
                message.IsBodyHtml = true;


                // The host comes from the LocalSmtpHost appSetting; no TLS.
                using (SmtpClient smtp = new SmtpClient(ConfigurationManager.AppSettings["LocalSmtpHost"], _port))
                {
                    smtp.UseDefaultCredentials = false;
                    smtp.EnableSsl = false;
                    smtp.Send(message);
                }
            }

        }
        #endregion

        #region sendGoogleSmtp(string _receiverMail, string _senderEmail, string _senderPwd, string _title, string _body)
        /// <summary>
        /// 구글용 SMTP
        /// </summary>
        /// <param name="_receiverMail"></param>
        /// <param name="_senderEmail"></param>
        /// <param name="_senderPwd"></param>
        /// <param name="_title"></param>
        /// <param name="_body"></param>
        public int sendGoogleSmtp(string _receiverMail, string _senderEmail, string _senderPwd,
            string _title, string _body)
        {
            int intResult = 1;
            try
            {
                using (MailMessage message = new MailMessage())
                {
                    // The sender's address doubles as its display name.
                    message.From = new MailAddress(_senderEmail, _senderEmail, System.Text.Encoding.UTF8);
                    message.To.Add(_receiverMail);
                    message.Subject = _title;
                    message.SubjectEncoding = System.Text.Encoding.UTF8;
                    message.Body = _body;
                    message.IsBodyHtml = true;
                    message.BodyEncoding = System.Text.Encoding.UTF8;

                    using (SmtpClient smtp2 = new SmtpClient("smtp.gmail.com", 587))
                    {
                        smtp2.UseDefaultCredentials = false;
                        smtp2.EnableSsl = true;
                        smtp2.DeliveryMethod = SmtpDeliveryMethod.Network;
                        // The caller's address and password are the login, so the From address is
                        // also the authenticated account.
                        smtp2.Credentials = new NetworkCredential(_senderEmail, _senderPwd);
                        smtp2.Send(message);
                    }
                }
                // Success is reported as 500 and failure as -1, unlike sendMsSmtp's 1 and error
                // code, so callers must check against each method's own values.
                intResult = 500;
            }
            catch (Exception e)
            {
                intResult = -1;
                new LogDac().Usp_Web_Log_insert((int)EnumMgr.ErrorCode.frameworkExeption, new StackFrame(1, true).GetMethod().Name + "|" + new StackTrace().GetFrame(1).GetMethod().ReflectedType.Name, e.Message,
                        "Framework", "Exception", MethodBase.GetCurrentMethod().Name, "", "", "");
            }

            return intResult;
        }

        #endregion
    }
}
