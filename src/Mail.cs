/*
 * Builds and sends plain-text and HTML notification mail. On the socket path ProcessMail runs the
 * SMTP dialog in order: wait for the 220 greeting, HELO, MAIL FROM, one RCPT TO per address, DATA,
 * headers and body, the end marker, then QUIT. SMTPSend and SMTPResponse close the socket at the
 * first failed write or unexpected reply code, and ProcessMail then returns. The SmtpClient
 * methods each build a MailMessage from a comma-separated address list and send it synchronously
 * to port 25 with the process's default network credentials. SplitString is a separate helper that
 * breaks text into fixed-length lines.
 */
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Text;
using System.Net.Mail;
using System;

namespace BRARARIO.Common
{
    /// <summary>
    /// Sends notification mail in two ways. The Send overloads speak SMTP directly over a raw
    /// socket on a background thread. SendMail and the related methods use
    /// System.Net.Mail.SmtpClient. All fields are static and per thread: each Send overload sets
    /// them on the caller's thread, and ProcessMailWith hands their values to its own worker
    /// thread, so each worker keeps its own message and socket.
    /// </summary>
    public class Mail
    {
        /// <summary>
        /// The socket of the current dialog; SMTPSend, SMTPResponse and ProcessMail all use this
        /// per-thread field, so they must run on the thread that set it.
        /// </summary>
        [ThreadStatic]
        private static Socket _skSMTP;
        [ThreadStatic]
        private static string _sHost;
        [ThreadStatic]
        private static string _sPort;
        [ThreadStatic]
        private static string _sFrom;
        [ThreadStatic]
        private static string _sTo;
        [ThreadStatic]
        private static string strSubject;
        [ThreadStatic]
        private static string strMsg;
        [ThreadStatic]
        private static IPAddress _IPAddress;
        [ThreadStatic]
        private static IPEndPoint _IPEndPoint;
        [ThreadStatic]
        private static IPHostEntry _IPHostEntry;
        /// <summary>
        /// Holds the line most recently handed to SMTPSend; it is rewritten before each send.
        /// </summary>
        [ThreadStatic]
        private static string _Message;


        /// <summary>
        /// Only replaces the calling thread's socket. Send is static and ProcessMail creates its own
        /// socket, so creating an instance is not needed to send.
        /// </summary>
        public Mail()
        {
            _skSMTP = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        /// <summary>
        /// Uses the fixed sender, recipient and host on port 25 and returns at once; the outcome is
        /// only written to the console by the worker thread, so the caller cannot learn whether the
        /// mail went out.
        /// </summary>
        public static void Send(string Subject, string Message)
        {
            _sTo = "notify@mail.example";
            _sHost = "mail.example";
            _sPort = "25";
            _sFrom = "notify@mail.example";
            strSubject = Subject;
            strMsg = Message;
            // ProcessMailWith() runs here on the caller's thread, so it reads the values just set;
            // the [ThreadStatic] fields on the new thread would otherwise be null.
            Thread t = new Thread(ProcessMailWith());
            t.Start();
        }

        /// <summary>
        /// Same as the two-argument Send with a caller-given To, which may list several addresses
        /// separated by commas.
        /// </summary>
        public static void Send(string Subject, string Message,string To)
        {
            _sTo = To;
            _sHost = "mail.example";
            _sPort = "25";
            _sFrom = "notify@mail.example";
            strSubject = Subject;
            strMsg = Message;
            Thread t = new Thread(ProcessMailWith());
            t.Start();
        }

        /// <summary>
        /// Port is parsed with int.Parse on the worker thread; a non-numeric value throws there, is
        /// caught in ProcessMail, and ends that send with only a console message.
        /// </summary>
        public static void Send(string Host, string Port,string From,string To, string Subject, string Message)
        {
            _sHost = Host;
            _sPort = Port;
            _sFrom = From;
            _sTo = To;
            strSubject = Subject;
            strMsg = Message;
            Thread t = new Thread(ProcessMailWith());
            t.Start();
        }

        /// <summary>
        /// Same as the six-argument Send with the port fixed at 25.
        /// </summary>
        public static void Send(string Host, string From, string To, string Subject, string Message)
        {
            _sHost = Host;
            _sPort = "25";
            _sFrom = From;
            _sTo = To;
            strSubject = Subject;
            strMsg = Message;
            Thread t = new Thread(ProcessMailWith());
            t.Start();
        }

        /// <summary>
        /// Takes the values the caller's Send has just set and gives a start for a worker thread
        /// that sets them again on that thread before it runs ProcessMail.
        /// </summary>
        private static ThreadStart ProcessMailWith()
        {
            // Copying into locals is what lets the lambda carry the values; capturing the fields
            // themselves would read the worker thread's own null copies.
            string sHost = _sHost, sPort = _sPort, sFrom = _sFrom, sTo = _sTo, sSubject = strSubject, sMsg = strMsg;
            return () => { _sHost = sHost; _sPort = sPort; _sFrom = sFrom; _sTo = sTo; strSubject = sSubject; strMsg = sMsg; ProcessMail(); };
        }

        /// <summary>
        /// Text is encoded with Encoding.Default, the system ANSI code page on .NET Framework, so
        /// characters outside that code page are replaced before they reach the server. On any
        /// exception the socket is shut down and closed and false is returned, which makes each
        /// caller in ProcessMail stop the dialog.
        /// </summary>
        private static bool SMTPSend(string strText)
        {
            try
            {
                Console.WriteLine("C: " + strText);
                Byte[] bSend = Encoding.Default.GetBytes(strText.ToCharArray());
                _skSMTP.Send(bSend, bSend.Length, 0);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("SMTPSend Error: " + ex.ToString());
                _skSMTP.Shutdown(SocketShutdown.Both);
                _skSMTP.Close();
                return false;
            }
        }

        /// <summary>
        /// Reads once, at most 256 bytes, and checks only that the reply starts with the expected
        /// code; e.g. for 250 a reply of 250 OK passes and 550 fails. A mismatch or an exception
        /// shuts down and closes the socket and returns false.
        /// </summary>
        private static bool SMTPResponse(string strEcho)
        {
            byte[] bRec = new byte[256];
            string strReply = "";
            try
            {
                int bytesRead = _skSMTP.Receive(bRec, bRec.Length, 0);
                strReply = Encoding.ASCII.GetString(bRec, 0, bytesRead);
                Console.WriteLine("S: " + strReply);
                if (!strReply.StartsWith(strEcho))
                {
                    Console.WriteLine("SMTPResponse Error.");
                    _skSMTP.Shutdown(SocketShutdown.Both);
                    _skSMTP.Close();
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("SMTPResponse Error: " + ex.ToString());
                _skSMTP.Shutdown(SocketShutdown.Both);
                _skSMTP.Close();
                return false;
            }
        }

        /// <summary>
        /// Removing CR and LF keeps a value on its own line, so it cannot start another command or
        /// header; e.g. a\r\nb becomes ab. Null is returned unchanged.
        /// </summary>
        private static string StripLineBreaks(string value)
        {
            if (value == null) return value;
            return value.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }

        /// <summary>
        /// A body line consisting of one dot would end DATA, so every dot that starts a line is
        /// doubled; e.g. a\n.\nb becomes a\n..\nb, and text beginning with a dot gets one extra
        /// dot. CRLF text is matched too, since its LF comes just before the dot.
        /// </summary>
        private static string StuffDots(string value)
        {
            if (value == null) return value;
            string result = value.Replace("\n.", "\n..");
            if (result.StartsWith(".")) result = "." + result;
            return result;
        }

        /// <summary>
        /// Two try blocks split the work: a failed lookup, parse, connect or greeting is handled by
        /// the first catch, which closes the socket itself, while a later failure has already been
        /// closed by SMTPSend or SMTPResponse before the return.
        /// </summary>
        private static void ProcessMail()
        {
            //與SMTP Server 連線
            try
            {
                Console.WriteLine("C: Trying to connect to host " + _sHost + ", port: " + _sPort);
                // A failed lookup throws and is handled by the catch below in the same way as a
                // failed connect.
                _IPHostEntry = System.Net.Dns.GetHostEntry(_sHost);
                // The socket below takes the family of the first address returned by the lookup,
                // IPv4 or IPv6.
                _IPAddress = _IPHostEntry.AddressList[0];
                _IPEndPoint = new IPEndPoint(_IPAddress, int.Parse(_sPort));
                _skSMTP = new Socket(_IPAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                _skSMTP.Connect(_IPEndPoint);
                // No command is sent until the server greets with 220.
                if (!SMTPResponse("220")) return;
            }
            catch (Exception socketEx)
            {
                Console.WriteLine("Socket: " + socketEx.ToString());
                if (_skSMTP != null) _skSMTP.Close();
                return;
            }
            //寄送郵件
            try
            {
                //1.HELO
                _Message = "HELO " + StripLineBreaks(_sHost) + "\r\n";
                // HELO names the mail server host the caller gave, not this machine.
                if (!SMTPSend(_Message))
                {
                    return;
                }
                if (!SMTPResponse("250"))
                {
                    return;
                }
                //2.MAIL FROM...
                _Message = "MAIL FROM: " + StripLineBreaks(_sFrom) + "\r\n";
                if (!SMTPSend(_Message))
                {
                    return;
                }
                if (!SMTPResponse("250"))
                {
                    return;
                }
                //3.RCPT TO...
                string[] To = StripLineBreaks(_sTo).Split(",".ToCharArray());
                // Each non-blank comma-separated part, trimmed, gets its own RCPT TO; e.g. a, ,b
                // sends two commands. One rejected recipient ends the whole send.
                for (int i = 0; i < To.Length; i++)
                    if (To[i].Trim() != "")
                    {
                        _Message = "RCPT TO: " + To[i].Trim() + "\r\n";
                        if (!SMTPSend(_Message))
                        {
                            return;
                        }
                        if (!SMTPResponse("250"))
                        {
                            return;
                        }
                    }

                //4.DATA...
                _Message = "DATA\r\n";
                if (!SMTPSend(_Message))
                {
                    return;
                }
                // 354 means the server now takes message text until the end marker.
                if (!SMTPResponse("354"))
                {
                    return;
                }
                //5.Send Mail
                string sDate = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();
                //Date
                _Message = "Date: " + sDate + "\r\n";
                // The Date header is built from the local short date and long time formats, so its
                // form follows the current culture.
                if (!SMTPSend(_Message))
                {
                    return;
                }
                //From
                _Message = "From: " + StripLineBreaks(_sFrom) + "\r\n";
                if (!SMTPSend(_Message))
                {
                    return;
                }
                //To
                _Message = "To: " + StripLineBreaks(_sTo) + "\r\n";
                if (!SMTPSend(_Message))
                {
                    return;
                }
                //Subject
                _Message = "Subject: " + StripLineBreaks(strSubject) + "\r\n\r\n";
                // The extra CRLF after Subject makes the blank line that separates the headers
                // from the body.
                if (!SMTPSend(_Message))
                {
                    return;
                }
                //Message
                _Message = StuffDots(strMsg) + "\r\n";
                if (!SMTPSend(_Message))
                {
                    return;
                }
                // The body already ends with CRLF, so this sends a blank line and then the lone
                // dot that ends DATA.
                _Message = "\r\n.\r\n";
                if (!SMTPSend(_Message))
                {
                    return;
                }
                // 250 here means the server accepted the message; the QUIT that follows only
                // closes the session.
                if (!SMTPResponse("250"))
                {
                    return;
                }
                //6.Quit
                _Message = "QUIT\r\n";
                if (!SMTPSend(_Message))
                {
                    return;
                }
                if (!SMTPResponse("221"))
                {
                    return;
                }
                // The socket is closed here only on the full success path.
                _skSMTP.Shutdown(SocketShutdown.Both);
                _skSMTP.Close();

            }
            catch (Exception ex)
            {
                // Errors in the dialog only reach the console; there is no caller to raise them to
                // on this worker thread.
                Console.WriteLine(ex.ToString());
            }

        }

        /// <summary>
        /// Every exception, including a bad address or an unreachable server, is swallowed, so the
        /// caller cannot tell whether the mail went out.
        /// </summary>
        public static void SendMail(string MailServer,
                    string FromUser, string FromAddress,
                    string ToUser, string ToAddress,
                    string Subject, string Message)
        {
            try
            {
                string[] UserList = ToAddress.Split(new char[] { ',' });
                MailAddress MailFrom = new MailAddress(FromAddress, FromUser);
                MailMessage ItemMail = new MailMessage();
                foreach (string ItemUser in UserList)
                {
                    // Each comma-separated part becomes a recipient with the same ToUser display
                    // name; an empty part, e.g. from a trailing comma, makes the MailAddress
                    // constructor throw, and the mail is not sent.
                    MailAddress MailTo = new MailAddress(ItemUser, ToUser);
                    ItemMail.To.Add(MailTo);
                }
                ItemMail.From = MailFrom;
                ItemMail.SubjectEncoding = Encoding.Default;
                ItemMail.BodyEncoding = Encoding.Default;

                ItemMail.Subject = Subject;
                ItemMail.Body = Message;
                ItemMail.BodyEncoding = Encoding.Default;
                ItemMail.SubjectEncoding = Encoding.Default;
                ItemMail.Priority = MailPriority.High;

                SmtpClient MailServerClient = new SmtpClient(MailServer);
                MailServerClient.Port = 25;
                // DefaultNetworkCredentials are the credentials of the process's current security
                // context, offered when the server asks for authentication.
                MailServerClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                MailServerClient.Send(ItemMail);


            }
            catch
            {

            }
        }

        /// <summary>
        /// Same as the seven-argument SendMail plus one blind copy; Bcc.Add parses BccAddress, so
        /// an empty or malformed value throws and, being caught, stops the whole send.
        /// </summary>
        public static void SendMail(string MailServer,
                    string FromUser, string FromAddress,
                    string ToUser, string ToAddress,
                    string Subject, string Message, string BccAddress)
        {
            try
            {
                string[] UserList = ToAddress.Split(new char[] { ',' });
                MailAddress MailFrom = new MailAddress(FromAddress, FromUser);
                MailMessage ItemMail = new MailMessage();
                foreach (string ItemUser in UserList)
                {
                    MailAddress MailTo = new MailAddress(ItemUser, ToUser);
                    ItemMail.To.Add(MailTo);
                }
                ItemMail.From = MailFrom;
                ItemMail.Bcc.Add(BccAddress);

                ItemMail.SubjectEncoding = Encoding.Default;
                ItemMail.BodyEncoding = Encoding.Default;

                ItemMail.Subject = Subject;
                ItemMail.Body = Message;
                ItemMail.BodyEncoding = Encoding.Default;
                ItemMail.SubjectEncoding = Encoding.Default;
                ItemMail.Priority = MailPriority.High;

                SmtpClient MailServerClient = new SmtpClient(MailServer);
                MailServerClient.Port = 25;
                MailServerClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                MailServerClient.Send(ItemMail);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets IsBodyHtml and leaves subject and body encodings at their defaults, unlike
        /// SendMail; errors are swallowed in the same way.
        /// </summary>
        public static void SendHtmlMail(
                    string MailServer,
                    string FromUser, string FromAddress,
                    string ToUser, string ToAddress,
                    string Subject, string Message, string BccAddress)
        {
            try
            {
                string[] UserList = ToAddress.Split(new char[] { ',' });
                MailAddress MailFrom = new MailAddress(FromAddress, FromUser);
                MailMessage ItemMail = new MailMessage();
                foreach (string ItemUser in UserList)
                {
                    MailAddress MailTo = new MailAddress(ItemUser, ToUser);
                    ItemMail.To.Add(MailTo);
                }
                ItemMail.From = MailFrom;
                ItemMail.Bcc.Add(BccAddress);

                ItemMail.Subject = Subject;
                ItemMail.IsBodyHtml = true;
                ItemMail.Body = Message;

                SmtpClient MailServerClient = new SmtpClient(MailServer);
                MailServerClient.Port = 25;
                MailServerClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                MailServerClient.Send(ItemMail);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same as the eight-argument SendHtmlMail without a blind copy.
        /// </summary>
        public static void SendHtmlMail(
                    string MailServer,
                    string FromUser, string FromAddress,
                    string ToUser, string ToAddress,
                    string Subject, string Message)
        {
            try
            {
                string[] UserList = ToAddress.Split(new char[] { ',' });
                MailAddress MailFrom = new MailAddress(FromAddress, FromUser);
                MailMessage ItemMail = new MailMessage();
                foreach (string ItemUser in UserList)
                {
                    MailAddress MailTo = new MailAddress(ItemUser, ToUser);
                    ItemMail.To.Add(MailTo);
                }
                ItemMail.From = MailFrom;

                ItemMail.Subject = Subject;
                ItemMail.IsBodyHtml = true;
                ItemMail.Body = Message;


                SmtpClient MailServerClient = new SmtpClient(MailServer);
                MailServerClient.Port = 25;
                MailServerClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                MailServerClient.Send(ItemMail);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike the methods above, this one has no try block, so address, attachment and SMTP
        /// errors reach the caller. The attachment is added as given.
        /// </summary>
        public static void SendMailAppFile(string MailServer,
                    string FromUser, string FromAddress,
                    string ToUser, string ToAddress,
                    string Subject, string Message, Attachment AttItem)
        {
            string[] UserList = ToAddress.Split(new char[] { ',' });
            MailAddress MailFrom = new MailAddress(FromAddress, FromUser);
            MailMessage ItemMail = new MailMessage();
            foreach (string ItemUser in UserList)
            {
                MailAddress MailTo = new MailAddress(ItemUser, ToUser);
                ItemMail.To.Add(MailTo);
            }
            ItemMail.From = MailFrom;

            ItemMail.Subject = Subject;
            ItemMail.Body = Message;
            ItemMail.Attachments.Add(AttItem);
            ItemMail.BodyEncoding = Encoding.Default;
            ItemMail.SubjectEncoding = Encoding.Default;
            ItemMail.Priority = MailPriority.High;

            SmtpClient MailServerClient = new SmtpClient(MailServer);
            MailServerClient.Port = 25;
            MailServerClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
            MailServerClient.Send(ItemMail);
        }

        /// <summary>
        /// Same as the previous overload plus a blind copy; an empty or malformed BccAddress throws
        /// to the caller.
        /// </summary>
        public static void SendMailAppFile(string MailServer,
                    string FromUser, string FromAddress,
                    string ToUser, string ToAddress,
                    string Subject, string Message, Attachment AttItem, string BccAddress)
        {
            string[] UserList = ToAddress.Split(new char[] { ',' });
            MailAddress MailFrom = new MailAddress(FromAddress, FromUser);
            MailMessage ItemMail = new MailMessage();
            foreach (string ItemUser in UserList)
            {
                MailAddress MailTo = new MailAddress(ItemUser, ToUser);
                ItemMail.To.Add(MailTo);
            }
            ItemMail.From = MailFrom;
            ItemMail.Bcc.Add(BccAddress);

            ItemMail.Subject = Subject;
            ItemMail.Body = Message;
            ItemMail.Attachments.Add(AttItem);
            ItemMail.BodyEncoding = Encoding.Default;
            ItemMail.SubjectEncoding = Encoding.Default;
            ItemMail.Priority = MailPriority.High;

            SmtpClient MailServerClient = new SmtpClient(MailServer);
            MailServerClient.Port = 25;
            MailServerClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
            MailServerClient.Send(ItemMail);
        }

        /// <summary>
        /// Only this overload skips the blind copy when BccAddress is empty; null is not
        /// string.Empty, still reaches Bcc.Add and throws there. A null AttItemList throws in the
        /// loop below.
        /// </summary>
        public static void SendMailAppFile(string MailServer,
                    string FromUser, string FromAddress,
                    string ToUser, string ToAddress,
                    string Subject, string Message, AttachmentCollection AttItemList, string BccAddress)
        {
            string[] UserList = ToAddress.Split(new char[] { ',' });
            MailAddress MailFrom = new MailAddress(FromAddress, FromUser);
            MailMessage ItemMail = new MailMessage();
            foreach (string ItemUser in UserList)
            {
                MailAddress MailTo = new MailAddress(ItemUser, ToUser);
                ItemMail.To.Add(MailTo);
            }
            ItemMail.From = MailFrom;
            if (BccAddress != string.Empty)
            {
                ItemMail.Bcc.Add(BccAddress);
            }
            ItemMail.Subject = Subject;
            ItemMail.Body = Message;
            foreach (Attachment ItemAtt in AttItemList)
            {
                ItemMail.Attachments.Add(ItemAtt);
            }
            ItemMail.BodyEncoding = Encoding.Default;
            ItemMail.SubjectEncoding = Encoding.Default;
            ItemMail.Priority = MailPriority.High;

            SmtpClient MailServerClient = new SmtpClient(MailServer);
            MailServerClient.Port = 25;
            MailServerClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
            MailServerClient.Send(ItemMail);
        }

        /// <summary>
        /// Marks the caller's attachment inline before adding it; this changes that Attachment
        /// object itself, so it stays inline if reused. Errors are swallowed as in SendHtmlMail.
        /// </summary>
        public static void SendHtmlMailAppFile(string MailServer,
                            string FromUser, string FromAddress,
                            string ToUser, string ToAddress,
                            string Subject, string Message, Attachment AttItem, string BccAddress)
        {
            try
            {
                string[] UserList = ToAddress.Split(new char[] { ',' });
                MailAddress MailFrom = new MailAddress(FromAddress, FromUser);
                MailMessage ItemMail = new MailMessage();
                foreach (string ItemUser in UserList)
                {
                    MailAddress MailTo = new MailAddress(ItemUser, ToUser);
                    ItemMail.To.Add(MailTo);
                }
                ItemMail.From = MailFrom;
                ItemMail.Bcc.Add(BccAddress);

                ItemMail.Subject = Subject;
                ItemMail.IsBodyHtml = true;
                ItemMail.Body = Message;
                ItemMail.BodyEncoding = Encoding.Default;
                ItemMail.SubjectEncoding = Encoding.Default;
                ItemMail.Priority = MailPriority.High;
                AttItem.ContentDisposition.Inline = true;
                AttItem.ContentDisposition.DispositionType = "inline";
                ItemMail.Attachments.Add(AttItem);
                SmtpClient MailServerClient = new SmtpClient(MailServer);
                MailServerClient.Port = 25;
                MailServerClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                MailServerClient.Send(ItemMail);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same as the single-attachment form, marking each attachment in the collection inline.
        /// </summary>
        public static void SendHtmlMailAppFile(string MailServer,
                            string FromUser, string FromAddress,
                            string ToUser, string ToAddress,
                            string Subject, string Message, AttachmentCollection AttItemList, string BccAddress)
        {
            try
            {
                string[] UserList = ToAddress.Split(new char[] { ',' });
                MailAddress MailFrom = new MailAddress(FromAddress, FromUser);
                MailMessage ItemMail = new MailMessage();
                foreach (string ItemUser in UserList)
                {
                    MailAddress MailTo = new MailAddress(ItemUser, ToUser);
                    ItemMail.To.Add(MailTo);
                }
                ItemMail.From = MailFrom;
                ItemMail.Bcc.Add(BccAddress);

                ItemMail.Subject = Subject;
                ItemMail.IsBodyHtml = true;
                ItemMail.Body = Message;
                ItemMail.BodyEncoding = Encoding.Default;
                ItemMail.SubjectEncoding = Encoding.Default;
                ItemMail.Priority = MailPriority.High;
                foreach (Attachment ItemAtt in AttItemList)
                {
                    ItemAtt.ContentDisposition.Inline = true;
                    ItemAtt.ContentDisposition.DispositionType = "inline";
                    ItemMail.Attachments.Add(ItemAtt);
                }
                SmtpClient MailServerClient = new SmtpClient(MailServer);
                MailServerClient.Port = 25;
                MailServerClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                MailServerClient.Send(ItemMail);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Cuts Message into pieces of SplitLen characters, each followed by \n, and then adds the
        /// remainder with its own \n. E.g. SplitLen 4 and abcdefghij give abcd\nefgh\nij\n; with
        /// abcdefgh the remainder is empty and the result ends in \n\n. A SplitLen of zero throws
        /// DivideByZeroException.
        /// </summary>
        public static string SplitString(int SplitLen, string Message)
        {
            string NewMessage = string.Empty;
            int TimeLen = Message.Length / SplitLen;

            for (int i = 0; i < TimeLen; i++)
            {
                NewMessage += Message.Substring(SplitLen * i, SplitLen) + "\n";
            }
            NewMessage += Message.Substring(TimeLen * SplitLen, Message.Length - TimeLen * SplitLen) + "\n";
            return NewMessage;
        }
    }
}
