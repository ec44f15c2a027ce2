// Stand-in for Aspose.Email's mbox writer (Aspose.Email.Formats.Mbox): writes mboxrd files by hand.
// Only the members the project calls.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email.Mail;
using MimeKit;

namespace Aspose.Email.Formats.Mbox
{
    public sealed class MboxrdStorageWriter : IDisposable
    {
        private static readonly Regex FromLine = new Regex("^>*From ", RegexOptions.Multiline);
        private static readonly Encoding Bytes = Encoding.GetEncoding("ISO-8859-1");
        private readonly Stream stream;
        private readonly bool leaveOpen;

        public MboxrdStorageWriter(Stream stream, bool leaveOpen)
        {
            this.stream = stream;
            this.leaveOpen = leaveOpen;
        }

        /// <summary>Writes a "From " separator line, then the message with one more '>' before
        /// each line that starts with any number of '>' and "From ", then an empty line.</summary>
        public void WriteMessage(MailMessage message)
        {
            MemoryStream mime = new MemoryStream();
            message.Mime.WriteTo(FormatOptions.Default, mime);
            string sender = message.Mime.From.Mailboxes.Select(mailbox => mailbox.Address).FirstOrDefault(address => address.Length > 0) ?? "MAILER-DAEMON";
            string text = "From " + sender + " " + message.Date.ToString("ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "\n"
                + FromLine.Replace(Bytes.GetString(mime.ToArray()), ">$0").TrimEnd('\n') + "\n\n";
            byte[] bytes = Bytes.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            stream.Flush();
            if (!leaveOpen)
            {
                stream.Dispose();
            }
        }
    }
}
