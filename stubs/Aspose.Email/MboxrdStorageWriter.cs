// Stand-in for Aspose.Email's mbox writer (Aspose.Email.Formats.Mbox). Only the members the
// project calls.
using System;
using System.IO;
using Aspose.Email.Mail;

namespace Aspose.Email.Formats.Mbox
{
    public sealed class MboxrdStorageWriter : IDisposable
    {
        public MboxrdStorageWriter(Stream stream, bool leaveOpen)
        {
        }

        public void WriteMessage(MailMessage message)
        {
            throw new NotSupportedException("Mailbox files are not part of this stand-in yet.");
        }

        public void Dispose()
        {
        }
    }
}
