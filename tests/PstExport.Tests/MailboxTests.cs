/*
 * Checks uploads to a mailbox that is modelled as a server folder, where each mail folder becomes
 * a directory of .eml files. Targets go under "msgfolderroot" when root=1 is given, or under a
 * fixed root directory when that directory exists. The tests cover the sign-in dialog, date
 * filtering, special-folder mapping, per-store folders under a named folder, contact and calendar
 * placement for every root and folder pairing, typed folders and the message list. Root and
 * Subjects are shared helpers. Subjects sorts its result, so asserts don't depend on file order.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class MailboxTests
{
    [Fact]
    public void MissingFixedRootShowsTheSignInDialogAndSetsIsCancelled()
    {
        // The server folder starts empty and root=1 is not passed, so neither target root exists.
        string server = Harness.NewFolder();
        bool signIn = false;
        ExportForm2 upload = null;

        // The callback keeps the dialog as ExportForm2 and closes any LoginDialog it finds. ToList
        // copies OpenForms first, because closing a form changes that collection while it is being
        // enumerated.
        DialogResult result = Harness.Drive(new[] { "format=2082521811", "server=" + server, Harness.Sample }, 200,
            dialog =>
            {
                upload = (ExportForm2)dialog;
                foreach (Form login in Application.OpenForms.OfType<LoginDialog>().ToList())
                {
                    signIn = true;
                    login.Close();
                }
            });

        Assert.True(signIn);
        // The result is still OK, so the cancellation shows only through IsCancelled.
        Assert.Equal(DialogResult.OK, result);
        Assert.True(upload.IsCancelled);
    }

    private static string Root(string server) => Path.Combine(server, "msgfolderroot");

    /// <summary>
    /// Reads only .eml files directly in the folder, not in subfolders. GetFiles throws if the
    /// directory is missing, so every folder passed in must exist.
    /// </summary>
    private static string[] Subjects(string folder) => Directory.GetFiles(folder, "*.eml").Select(file => MimeKit.MimeMessage.Load(file).Subject).OrderBy(subject => subject).ToArray();

    [Fact]
    public void UploadToTheMailboxRootPutsEachCheckedFolderInTheMailboxWithTheDateFilter()
    {
        string server = Harness.NewFolder();

        Assert.Equal(DialogResult.OK, Harness.Run("format=2082521811", "server=" + server, "root=1", "from=2024-03-02", "to=2024-03-05", Harness.Sample));

        // Four of Inbox's six messages fall within 2024-03-02 to 2024-03-05. The empty subject
        // sorts first.
        Assert.Equal(new[] { "", "Lunch on Friday?", "Meeting notes", "Meeting notes" }, Subjects(Path.Combine(Root(server), "Inbox")));
        Assert.Equal(new[] { "Re: Lunch on Friday?" }, Subjects(Path.Combine(Root(server), "Sent Items")));
        // Projects' directory is created even though its one message falls outside the range.
        Assert.Empty(Subjects(Path.Combine(Root(server), "Inbox", "Projects")));
    }

    [Fact]
    public void SpecialFoldersGoToTheMailboxsFoldersOfThatKind()
    {
        string server = Harness.NewFolder();
        // The folders get different item counts (1, 2, 3 and two appointments), so the asserts can
        // tell which mailbox folder each one reached.
        string store = Harness.WriteStore(Harness.NewFolder(), "special",
            "<folder DisplayName=\"" + ResourceStrings.DecodeString(2082528815) + "\">" + Harness.Items(1) + "</folder>"
            + "<folder DisplayName=\"" + ResourceStrings.DecodeString(2082528819) + "\">" + Harness.Items(2) + "</folder>"
            + "<folder DisplayName=\"Stickies\" ContainerClass=\"" + ResourceStrings.DecodeString(2082528874) + "\">" + Harness.Items(3) + "</folder>"
            + "<folder DisplayName=\"People\" ContainerClass=\"" + ResourceStrings.DecodeString(2082528846) + "\"><item MessageClass=\"IPM.Contact\" NameInfo.DisplayName=\"Ann\" /></folder>"
            + "<folder DisplayName=\"Our " + ResourceStrings.DecodeString(2082529318) + "\">" + Harness.Items(2, "IPM.Appointment") + "</folder>");

        Harness.Run("format=2082521966", "server=" + server, "root=1", store);

        Assert.Single(Subjects(Path.Combine(Root(server), "Inbox")));
        Assert.Equal(2, Subjects(Path.Combine(Root(server), "Drafts")).Length);
        Assert.Equal(3, Subjects(Path.Combine(Root(server), "Notes")).Length);
        // The "People" contact arrives as a single .vcf with an FN line.
        Assert.Contains("FN:Ann", File.ReadAllText(Directory.GetFiles(Path.Combine(Root(server), "Contacts"), "*.vcf").Single()));
        // The appointment folder named "Our " plus a decoded string lands in a Calendar subfolder
        // named by the decoded string alone.
        Assert.Equal(2, Subjects(Path.Combine(Root(server), "Calendar", ResourceStrings.DecodeString(2082529318))).Length);
        // Only the eleven standard folders exist, so "Stickies" and "People" went into Notes and
        // Contacts without adding directories.
        Assert.Equal(new[] { "Calendar", "Contacts", "Deleted Items", "Drafts", "Inbox", "Journal", "Junk Email", "Notes", "Outbox", "Sent Items", "Tasks" },
            Directory.GetDirectories(Root(server)).Select(Path.GetFileName).OrderBy(name => name));
    }

    [Fact]
    public void UploadIntoANamedFolderMakesAFolderPerStoreAndARerunAddsToIt()
    {
        string server = Harness.NewFolder();
        string[] args = { "format=2082521811", "server=" + server, "root=1", "folder=Archive", "folders=Sent Items", Harness.Sample };

        Harness.Run(args);
        Harness.Run(args);

        // Both runs share one directory named after the store file.
        Assert.Equal(new[] { "sample" }, Directory.GetDirectories(Path.Combine(Root(server), "Archive")).Select(Path.GetFileName));
        // The single Sent Items message appears twice, so a rerun adds to the folder and does not
        // replace it.
        Assert.Equal(new[] { "Re: Lunch on Friday?", "Re: Lunch on Friday?" }, Subjects(Path.Combine(Root(server), "Archive", "sample", "Sent Items")));
    }

    [Theory]
    [InlineData(null, "Sent Items")]
    [InlineData("folder=Old", "Old/sample/Sent Items")]
    public void UploadUnderTheFixedRootWhenItExists(string folder, string target)
    {
        string server = Harness.NewFolder();
        // This fixed root exists and root=1 is not passed, so uploads go under it.
        string fixedRoot = Directory.CreateDirectory(Path.Combine(server, ResourceStrings.DecodeString(2082527584))).FullName;

        // The dialog is created and shown directly so that IsCancelled can be read once it closes.
        ExportForm2 upload = (ExportForm2)Program.CreateDialog(new[] { "format=2082521811", "server=" + server, "folders=Sent Items", folder ?? "x=", Harness.Sample });
        upload.ShowDialog();

        Assert.False(upload.IsCancelled);
        // With no folder option the message goes straight under the fixed root; with folder=Old it
        // goes to Old/sample/Sent Items.
        Assert.Equal(new[] { "Re: Lunch on Friday?" }, Subjects(Path.Combine(fixedRoot, target)));
    }

    [Theory]
    [InlineData("contacts=1", "root=1", null, "msgfolderroot/Contacts", "*.vcf")]
    [InlineData("contacts=1", "root=1", "folder=Old", "msgfolderroot/Old/sample/2082530067{1}", "*.eml")]
    [InlineData("contacts=1", null, null, "2082527584{1}/sample/2082530067{1}", "*.eml")]
    [InlineData("contacts=1", null, "folder=Old", "2082527584{1}/Old/sample/2082530067{1}", "*.eml")]
    [InlineData("calendar=1", "root=1", null, "msgfolderroot/Calendar", "*.eml")]
    [InlineData("calendar=1", "root=1", "folder=Old", "msgfolderroot/Old/sample/2082529284{1}", "*.eml")]
    [InlineData("calendar=1", null, null, "2082527584{1}/sample/2082529284{1}", "*.eml")]
    [InlineData("calendar=1", null, "folder=Old", "2082527584{1}/Old/sample/2082529284{1}", "*.eml")]
    public void ContactsAndCalendarUploadInEveryRootAndFolderCombination(string kind, string root, string folder, string target, string files)
    {
        string server = Harness.NewFolder();
        // The fixed root exists in every row, so the rows without root=1 use it.
        Directory.CreateDirectory(Path.Combine(server, ResourceStrings.DecodeString(2082527584)));

        Harness.Run("format=2082521811", "server=" + server, kind, root ?? "x=", folder ?? "y=", Harness.Sample);

        // Two files each time, since the sample holds two contacts and two calendar items.
        Assert.Equal(2, Directory.GetFiles(Path.Combine(server, target), files).Length);
    }

    [Fact]
    public void CalendarContactJournalAndNoteFoldersRoundTripThroughMsg()
    {
        string server = Harness.NewFolder();
        // Four folders, each with one item of a different message class under a matching decoded
        // container class.
        string store = Harness.WriteStore(Harness.NewFolder(), "typed",
            "<folder DisplayName=\"Cal\" ContainerClass=\"" + ResourceStrings.DecodeString(2082527668) + "\"><item MessageClass=\"IPM.Appointment\" Subject=\"Meeting\" Body=\"Agenda\" /></folder>"
            + "<folder DisplayName=\"Con\" ContainerClass=\"" + ResourceStrings.DecodeString(2082528846) + "\"><item MessageClass=\"IPM.Contact\" NameInfo.DisplayName=\"Ann Lee\" /></folder>"
            + "<folder DisplayName=\"Jou\" ContainerClass=\"" + ResourceStrings.DecodeString(2082528860) + "\"><item MessageClass=\"IPM.Activity\" Subject=\"Call\" /></folder>"
            + "<folder DisplayName=\"Not\" ContainerClass=\"" + ResourceStrings.DecodeString(2082528874) + "\"><item MessageClass=\"IPM.StickyNote\" Subject=\"Milk\" /></folder>");

        Harness.Run("format=2082521811", "server=" + server, "root=1", "folder=Typed", store);

        string typed = Path.Combine(Root(server), "Typed", "typed");
        // The contact has no Subject attribute, so its message's subject comes out as the display
        // name "Ann Lee".
        Assert.Equal(new[] { "Meeting", "Ann Lee", "Call", "Milk" }, new[] { "Cal", "Con", "Jou", "Not" }.Select(name => Subjects(Path.Combine(typed, name)).Single()));
        // The appointment body survives the round trip. TrimEnd drops any trailing line break.
        Assert.Equal("Agenda", MimeKit.MimeMessage.Load(Directory.GetFiles(Path.Combine(typed, "Cal")).Single()).TextBody.TrimEnd());
    }

    [Fact]
    public void MessagesListIsUploadedIntoAFolderUnderTheMailboxRoot()
    {
        string server = Harness.NewFolder();

        Assert.Equal(DialogResult.OK, Harness.Run("messages=1", "format=2082526095", "server=" + server, "folders=Sent Items,Projects", Harness.Sample));

        // Messages from both checked folders land together in one folder directly under the
        // mailbox root.
        Assert.Equal(new[] { "Project kickoff", "Re: Lunch on Friday?" }, Subjects(Path.Combine(Root(server), ResourceStrings.DecodeString(2082527473))));
    }
}
