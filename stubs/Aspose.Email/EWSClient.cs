// Stand-in for Aspose.Email's Exchange client (Aspose.Email.Exchange): a folder on this machine
// stands in for the server, a directory per mail folder, an item appended as a MIME file, a contact
// created as a vCard. Sign-in is not rebuilt: user and password are taken as given. Only the
// members the project calls.
using System;
using System.IO;
using System.Linq;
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
        /// <summary>The mailbox in the folder mailboxUri; its well-known folders are made under
        /// msgfolderroot when they are missing.</summary>
        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password)
        {
            // The mailbox uri is taken as a local directory, a relative one resolved against the
            // process's current directory, whereas Aspose.Email expects the Exchange Web Services
            // URL of a server there; building the mailbox also creates any missing well-known
            // folder directories, keeping those already present.
            return new FolderMailbox(Path.GetFullPath(mailboxUri));
        }
    }

    internal sealed class FolderMailbox : IEWSClient
    {
        private readonly string server;

        public FolderMailbox(string server)
        {
            this.server = server;
            string root = Path.Combine(server, "msgfolderroot");
            string[] names = { "Inbox", "Drafts", "Outbox", "Sent Items", "Junk Email", "Deleted Items", "Notes", "Tasks", "Journal", "Calendar", "Contacts" };
            string[] uris = names.Select(name => Directory.CreateDirectory(Path.Combine(root, name)).FullName).ToArray();
            MailboxInfo = new MailboxInfo
            {
                RootUri = root, InboxUri = uris[0], DraftsUri = uris[1], OutboxUri = uris[2], SentItemsUri = uris[3], JunkeMailsUri = uris[4],
                DeletedItemsUri = uris[5], NotesUri = uris[6], TasksUri = uris[7], JournalUri = uris[8], CalendarUri = uris[9], ContactsUri = uris[10],
            };
        }

        public MailboxInfo MailboxInfo { get; }

        /// <summary>The folder at that directory or, for a uri that is not a path, the server
        /// folder's directory of that name; null when it does not exist.</summary>
        public ExchangeFolderInfo GetFolderInfo(string folderUri)
        {
            string directory = Path.IsPathRooted(folderUri) ? folderUri : Path.Combine(server, folderUri);
            return Directory.Exists(directory) ? new ExchangeFolderInfo { Uri = directory, DisplayName = Path.GetFileName(directory) } : null;
        }

        public bool FolderExists(string parentFolderUri, string folderName)
        {
            ExchangeFolderInfo folderInfo;
            return FolderExists(parentFolderUri, folderName, out folderInfo);
        }

        public bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo)
        {
            folderInfo = GetFolderInfo(Path.Combine(parentFolderUri, folderName));
            return folderInfo != null;
        }

        public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName)
        {
            RequireFolder(parentFolderUri);
            string folderUri = Path.Combine(parentFolderUri, folderName);
            Directory.CreateDirectory(folderUri);
            return GetFolderInfo(folderUri);
        }

        public ExchangeFolderInfo[] ListSubFolders(string folderUri)
        {
            return Directory.GetDirectories(folderUri).Select(GetFolderInfo).ToArray();
        }

        public void AppendMessage(string folderUri, MailMessage message)
        {
            RequireFolder(folderUri);
            message.Save(Path.Combine(folderUri, Guid.NewGuid().ToString("N") + ".eml"), SaveOptions.DefaultEml);
        }

        public void CreateContact(MapiContact contact)
        {
            contact.Save(Path.Combine(MailboxInfo.ContactsUri, Guid.NewGuid().ToString("N") + ".vcf"), ContactSaveFormat.VCard);
        }

        private static void RequireFolder(string folderUri)
        {
            if (folderUri == null || !Directory.Exists(folderUri))
            {
                throw new DirectoryNotFoundException("The mailbox has no folder " + folderUri + ".");
            }
        }
    }
}
