/*
 * Runs the exporter through Harness against the sample store, or against a store built from folder
 * markup, and then reads the output folder to check each item format. The formats checked are
 * calendar text, contact cards, a separated contacts table, mbox files per store or per folder,
 * and pages named by a pattern for a message list. Every test takes a fresh folder from
 * Harness.NewFolder and passes options as "key=value" strings followed by the store path. Files is
 * the shared lookup used to find what a run wrote.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MimeKit;
using System.Text.RegularExpressions;
using Xunit;

public class ItemFormatTests
{
    /// <summary>
    /// Searches only the top level of the output folder, since GetFiles is not recursive, and keeps
    /// names ending in the decoded suffix. It sorts by path because GetFiles gives no order, which
    /// keeps Single and positional asserts stable.
    /// </summary>
    private static string[] Files(string output, int extension) => Directory.GetFiles(output).Where(file => file.EndsWith(ResourceStrings.DecodeString(extension))).OrderBy(file => file).ToArray();

    [Fact]
    public void CalendarExportWritesAnICalendarFilePerAppointment()
    {
        string output = Harness.NewFolder();

        Harness.Run("format=2082522089", "out=" + output, Harness.Sample);

        string[] files = Files(output, 2082536180);
        Assert.Equal(2, files.Length);
        // Single throws unless exactly one of the two files has "Dentist" in its name, so this
        // also checks that the item's subject reaches the file name.
        string dentist = File.ReadAllText(files.Single(file => file.Contains("Dentist")));
        // Lines end in CRLF, as iCalendar requires, and these two lines must come first.
        Assert.StartsWith("BEGIN:VCALENDAR\r\nVERSION:2.0\r\n", dentist);
        Assert.Contains("BEGIN:VEVENT\r\n", dentist);
        // Times carry no zone suffix, and the four properties must be adjacent and in this order.
        Assert.Contains("DTSTART:20240314T163000\r\nDTEND:20240314T170000\r\nSUMMARY:Dentist\r\nLOCATION:Main Street 12\r\n", dentist);
    }

    [Fact]
    public void VCardExportWritesAVCardPerContactWithEscapedValues()
    {
        string output = Harness.NewFolder();

        Harness.Run("format=2082522014", "out=" + output, Harness.Sample);

        string[] files = Files(output, 2082528941);
        Assert.Equal(2, files.Length);
        string alice = File.ReadAllText(files.Single(file => file.Contains("Alice Martin")));
        // N holds family;given;additional;prefix;suffix, so the two trailing empty fields show
        // that a missing prefix and suffix keep their places.
        Assert.Contains("\r\nFN:Alice Martin\r\nN:Martin;Alice;Jane;;\r\n", alice);
        // ADR has seven fields: PO box, extended address, street, locality, region, postal code
        // and country. The first two are empty here.
        Assert.Contains("\r\nADR;TYPE=HOME:;;1 Oak Road;Springfield;IL;62701;USA\r\n", alice);
        Assert.Contains("\r\nBDAY:1980-05-17\r\n", alice);
        Assert.Contains("\r\nNOTE:Met at the 2023 conference.\r\n", alice);
        // Organization and department share ORG, split by a semicolon. The ampersand is written as
        // it stands.
        Assert.Contains("\r\nORG:Stone & Sons;Sales\r\n", File.ReadAllText(files.Single(file => file.Contains("Bob Stone"))));
    }

    [Fact]
    public void ContactsTableHasAHeaderRowAndARowPerContact()
    {
        string output = Harness.NewFolder();

        Harness.Run("format=2082521992", "out=" + output, Harness.Sample);

        // Single requires exactly one table file for the whole store.
        string[] rows = File.ReadAllLines(Files(output, 2082528569).Single());
        string separator = ResourceStrings.DecodeString(2082528551);
        Assert.Equal(ResourceStrings.DecodeString(2082528946), rows[0]);
        // One header row plus one row for each of the sample's two contacts.
        Assert.Equal(3, rows.Length);
        Assert.StartsWith("Alice" + separator + "Jane" + separator + "Martin" + separator + "Dr.", rows[1]);
        // StringSplitOptions.None keeps empty fields, so indexes stay aligned. Fields 16 to 19 are
        // four phone values, and the empty third value shows that a missing number still takes its
        // column.
        Assert.Equal(new[] { "+1 555 0101", "+1 555 0102", "", "+1 555 0104" }, rows[1].Split(new[] { separator }, System.StringSplitOptions.None).Skip(16).Take(4));
        // Bob has no middle name, so two separators sit side by side.
        Assert.StartsWith("Bob" + separator + separator + "Stone", rows[2]);
        // Both rows have the same field count, so every contact writes every column.
        Assert.Equal(rows[1].Split(new[] { separator }, System.StringSplitOptions.None).Length, rows[2].Split(new[] { separator }, System.StringSplitOptions.None).Length);
    }

    [Fact]
    public void OneMailboxFilePerStoreHoldsEveryCheckedItemAndQuotesFromLines()
    {
        string output = Harness.NewFolder();

        // Only Inbox and Sent Items are checked, so Inbox's Projects subfolder is left out.
        Harness.Run("format=2082521904", "out=" + output, "folders=Inbox,Sent Items", Harness.Sample);

        // Every checked folder of the store goes into one mailbox file.
        string mbox = Files(output, 2082527493).Single();
        // A body line that starts with "From " is prefixed with ">" so that mbox readers don't
        // take it for a message separator.
        Assert.Contains("\n>From the usual place, of course.\n", File.ReadAllText(mbox));
        List<string> subjects = new List<string>();
        using (FileStream stream = File.OpenRead(mbox))
        {
            MimeParser parser = new MimeParser(stream, MimeFormat.Mbox, false);
            while (!parser.IsEndOfStream)
            {
                subjects.Add(parser.ParseMessage().Subject);
            }
        }
        // Seven messages: Inbox's six in folder order, then Sent Items' one. The empty subject is
        // a message without one, and both "Meeting notes" copies are kept.
        Assert.Equal(new[] { "Quarterly report", "Lunch on Friday?", "", "Meeting notes", "Meeting notes", "Invoice 2024/17: due <March 31>", "Re: Lunch on Friday?" }, subjects);
    }

    [Fact]
    public void MailboxFilePerFolderPutsChildrenInTheirOwnDirectoryAndDivertsCalendarAndContacts()
    {
        string output = Harness.NewFolder();
        // The store has Mail with two items and a Child subfolder with one. It also has a folder
        // of two IPM.Appointment items and a folder with one IPM.Contact, named by decoded
        // strings.
        string store = Harness.WriteStore(Harness.NewFolder(), "kinds",
            "<folder DisplayName=\"Mail\">" + Harness.Items(2) + "<folder DisplayName=\"Child\">" + Harness.Items(1) + "</folder></folder>"
            + "<folder DisplayName=\"" + ResourceStrings.DecodeString(2082529284) + "\">" + Harness.Items(2, "IPM.Appointment") + "</folder>"
            + "<folder DisplayName=\"" + ResourceStrings.DecodeString(2082530067) + "\"><item MessageClass=\"IPM.Contact\" NameInfo.DisplayName=\"Ann\" /></folder>");

        Harness.Run("format=2082522052", "out=" + output, store);

        string mbox = ResourceStrings.DecodeString(2082527493);
        string storeFolder = Path.Combine(output, Harness.Separator + "kinds");
        // The Multiline "^From " pattern counts separator lines, so Mail's file holds its own two
        // messages and not Child's.
        Assert.Equal(2, Regex.Matches(File.ReadAllText(storeFolder + Harness.Separator + "Mail" + mbox), "^From ", RegexOptions.Multiline).Count);
        // Child folders go into a directory named Mail plus a decoded suffix, next to Mail's
        // mailbox file.
        string children = storeFolder + Harness.Separator + "Mail" + ResourceStrings.DecodeString(2082528640);
        Assert.True(Directory.Exists(children));
        Assert.True(File.Exists(children + Harness.Separator + "Child" + mbox));
        // The appointments become two separate files at the top of the output, with the same
        // suffix as in the calendar test, and do not go into a mailbox file.
        Assert.Equal(2, Files(output, 2082536180).Length);
        // The contact becomes its own file, named by its display name, in a directory formed from
        // the store folder plus a decoded suffix.
        Assert.True(File.Exists(storeFolder + ResourceStrings.DecodeString(2082528926) + Harness.Separator + "Ann" + ResourceStrings.DecodeString(2082528941)));

        // A second run into the same output, with from and to set to the same day.
        Harness.Run("format=2082522052", "out=" + output, "from=2024-01-02", "to=2024-01-02", store);

        // Mail's file now holds exactly one message. Appending would have given three, so the
        // rerun replaces the file, and one-day ranges are inclusive.
        Assert.Single(Regex.Matches(File.ReadAllText(storeFolder + Harness.Separator + "Mail" + mbox), "^From ", RegexOptions.Multiline).Cast<Match>());
    }

    [Fact]
    public void MessagesListIsWrittenAsFilesNamedByThePattern()
    {
        string output = Harness.NewFolder();

        // messages=1 exports a message list; naming picks the pattern for file names.
        DialogResult result = Harness.Run("messages=1", "format=2082522111", "naming=2082522329", "out=" + output, "folders=Sent Items", Harness.Sample);

        Assert.Equal(DialogResult.OK, result);
        // The name comes from the subject with ':' and '?' turned into '-', so "Re: Lunch on
        // Friday?" becomes "Re- Lunch on Friday-".
        string page = Path.Combine(output, Harness.Separator + "Re- Lunch on Friday-" + ResourceStrings.DecodeString(2082531295));
        Assert.Contains("<title>Re: Lunch on Friday?</title>", File.ReadAllText(page));
    }

    [Fact]
    public void MessagesListWithAMessageThatCannotBeSavedIsNotReportedAsComplete()
    {
        string output = Harness.NewFolder();
        // A directory already at that page's path makes saving the message fail.
        Directory.CreateDirectory(Path.Combine(output, Harness.Separator + "Re- Lunch on Friday-" + ResourceStrings.DecodeString(2082531295)));

        DialogResult result = Harness.Run("messages=1", "format=2082522111", "naming=2082522329", "out=" + output, "folders=Sent Items,Projects", Harness.Sample);

        // Any failed message turns the result into Abort instead of OK.
        Assert.Equal(DialogResult.Abort, result);
        // The Projects message is still written, so one failure does not stop the others.
        Assert.True(File.Exists(Path.Combine(output, Harness.Separator + "Project kickoff" + ResourceStrings.DecodeString(2082531295))));
    }
}
