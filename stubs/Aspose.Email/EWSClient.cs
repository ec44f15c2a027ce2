// Stand-in for Aspose.Email's Exchange client (Aspose.Email.Exchange). Only the members the project
// calls.
using System;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;

namespace Aspose.Email.Exchange
{
    public interface IEWSClient
    {
        MailboxInfo MailboxInfo { get; }

        ExchangeFolderInfo GetFolderInfo(string folderUri);

        bool FolderExists(string parentFolderUri, string folderName);

        bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo);

        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);

        ExchangeFolderInfo[] ListSubFolders(string folderUri);

        void AppendMessage(string folderUri, MailMessage message);

        void CreateContact(MapiContact contact);
    }

    public class ExchangeFolderInfo
    {
        public string Uri { get; set; }

        public string DisplayName { get; set; }
    }

    public class MailboxInfo
    {
        public string RootUri { get; set; }

        public string InboxUri { get; set; }

        public string DraftsUri { get; set; }

        public string OutboxUri { get; set; }

        public string SentItemsUri { get; set; }

        public string JunkeMailsUri { get; set; }

        public string DeletedItemsUri { get; set; }

        public string NotesUri { get; set; }

        public string TasksUri { get; set; }

        public string JournalUri { get; set; }

        public string CalendarUri { get; set; }

        public string ContactsUri { get; set; }
    }

    public static class EWSClient
    {
        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password)
        {
            throw new NotSupportedException("The mailbox is not part of this stand-in yet.");
        }
    }
}
