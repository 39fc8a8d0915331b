using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading;
using BRARARIO.Common;
using Xunit;

namespace BRARARIO.Common.Tests
{
    // Mail goes to the SMTP stand-in on 127.0.0.1:25 (stubs/start.sh), which stores each message
    // it receives in the Maildir stubs/.run/mail.
    public class MailTests
    {
        /// <summary>
        /// Four levels up from the output directory, then into the Maildir's new folder, where
        /// delivered messages appear.
        /// </summary>
        private static readonly string MailDir = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", ".run", "mail", "new"));

        // Waits, bounded, for the stored message whose text holds the given subject.
        private static string Received(string subject)
        {
            // Up to 100 tries with 100 ms sleeps, about ten seconds, before the TimeoutException.
            // CRLF is turned into LF so the assertions can use \n.
            for (int i = 0; i < 100; i++)
            {
                if (Directory.Exists(MailDir))
                {
                    string found = Directory.GetFiles(MailDir)
                        .Select(f => File.ReadAllText(f, Encoding.Default).Replace("\r\n", "\n"))
                        .FirstOrDefault(t => t.Contains(subject));
                    if (found != null) return found;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("no message with subject " + subject);
        }

        [Fact]
        public void SendSpeaksSmtpToEveryRecipientWithDotStuffing()
        {
            string subject = "住院通知 " + Guid.NewGuid();
            // The empty entry between the two commas is skipped. Body lines that start with a dot
            // must arrive unchanged, which needs dot-stuffing on the wire, because a line holding
            // a lone dot ends SMTP DATA.
            Mail.Send("127.0.0.1", "25", "his@example.org", "a@example.org,,b@example.org", subject, ".first\r\nmid\r\n.last");

            string text = Received(subject);

            Assert.Contains("X-RcptTo: a@example.org, b@example.org", text);
            Assert.Contains("Subject: " + subject + "\n", text);
            // \n\n is the blank line between the headers and the body.
            Assert.Contains("\n\n.first\nmid\n.last\n", text);
        }

        [Fact]
        public void SendWithTheFixedHostReachesTheRecipient()
        {
            string subject = Guid.NewGuid().ToString();
            // This overload takes only subject, body and recipient; the host comes from inside
            // Mail.
            Mail.Send(subject, "discharge list ready", "ward@example.org");

            string text = Received(subject);

            Assert.Contains("X-RcptTo: ward@example.org", text);
            Assert.Contains("\n\ndischarge list ready\n", text);
        }

        [Fact]
        public void TwoSendsCloseTogetherEachReachTheirOwnRecipient()
        {
            // A shared prefix with distinct suffixes, so each send's message can be found on its
            // own.
            string subject = "I22 " + Guid.NewGuid();
            Mail.Send("127.0.0.1", "25", "his@example.org", "a@example.org", subject + " first", "first body");
            Mail.Send("127.0.0.1", "25", "his@example.org", "b@example.org", subject + " second", "second body");

            string first = Received(subject + " first");
            string second = Received(subject + " second");

            // The trailing \n shows each message went to exactly one recipient.
            Assert.Contains("X-RcptTo: a@example.org\n", first);
            Assert.Contains("\n\nfirst body\n", first);
            Assert.Contains("X-RcptTo: b@example.org\n", second);
            Assert.Contains("\n\nsecond body\n", second);
        }

        [Fact]
        public void SendMailAndSendHtmlMailCarryBodyAndContentType()
        {
            string subject = Guid.NewGuid().ToString();
            Mail.SendMail("127.0.0.1", "HIS", "his@example.org", "Ward", "a@example.org", subject + " plain", "plain body");
            Mail.SendHtmlMail("127.0.0.1", "HIS", "his@example.org", "Ward", "a@example.org", subject + " html", "<b>html body</b>");

            string plain = Received(subject + " plain");
            string html = Received(subject + " html");

            // SendMail is expected to send plain text in big5.
            Assert.Contains("Content-Type: text/plain; charset=big5", plain);
            Assert.Contains("\n\nplain body", plain);
            Assert.Contains("Content-Type: text/html", html);
            Assert.Contains("\n\n<b>html body</b>", html);
        }

        [Fact]
        public void SendMailAppFileCarriesTheAttachment()
        {
            string subject = Guid.NewGuid().ToString();
            byte[] content = Encoding.ASCII.GetBytes("bill of admission 123");
            // The attachment is disposed right after sending, so its content must already be in
            // the sent message.
            using (Attachment attachment = new Attachment(new MemoryStream(content), "bill.txt"))
            {
                Mail.SendMailAppFile("127.0.0.1", "HIS", "his@example.org", "Ward", "a@example.org", subject, "see attachment", attachment);
            }

            string text = Received(subject);
            Assert.Contains("filename=bill.txt", text);
            // The attachment is expected base64-encoded, so the encoded bytes appear verbatim in
            // the stored text.
            Assert.Contains(Convert.ToBase64String(content), text);
        }

        [Fact]
        public void SplitStringWrapsALongMessage()
        {
            // Width 3 gives abc, def and the remainder g, each followed by \n, the last one
            // included.
            Assert.Equal("abc\ndef\ng\n", Mail.SplitString(3, "abcdefg"));
        }
    }
}
