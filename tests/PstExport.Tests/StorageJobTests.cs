/*
 * Covers storage-export runs: merging into one output with a top folder per source, splitting by
 * size into parts, the run log, and writing a message list into new storage. Each test runs
 * through Harness and reopens its outputs with PersonalStorage to check them.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email.Outlook.Pst;
using Xunit;

public class StorageJobTests
{
    [Fact]
    public void MergedExportHoldsATopFolderPerSourceStore()
    {
        string output = Harness.NewFolder();
        string sources = Harness.NewFolder();
        string first = Harness.WriteStore(sources, "first", "<folder DisplayName=\"Inbox\">" + Harness.Items(2) + "</folder>");
        string second = Harness.WriteStore(sources, "second", "<folder DisplayName=\"Archive\">" + Harness.Items(3) + "</folder>");

        Harness.Run("format=2082521805", "merge=1", "out=" + output, first, second);

        using (PersonalStorage merged = Harness.OpenSingleStore(output))
        {
            // Each source becomes an empty top folder named after its file, and the source's
            // folders sit beneath it.
            Assert.Equal(new[] { "first:0", "first/Inbox:2", "second:0", "second/Archive:3" }, Harness.Outline(merged.RootFolder));
        }
    }

    [Fact]
    public void SplitPartsOpenKeepTheFoldersAndTogetherHoldEveryItemOnce()
    {
        string output = Harness.NewFolder();
        string store = Harness.WriteStore(Harness.NewFolder(), "large", "<folder DisplayName=\"A\">" + Harness.Items(10) + "<folder DisplayName=\"B\">" + Harness.Items(10) + "</folder></folder>");

        Harness.Run("format=2082521805", "split=0.001", "unit=2082532426", "out=" + output, store);

        // The parts sit in a single subdirectory of the output.
        string[] parts = Directory.GetFiles(Directory.GetDirectories(output).Single());
        Assert.True(parts.Length > 2);
        var items = parts.SelectMany(part =>
        {
            using (PersonalStorage storage = PersonalStorage.FromFile(part))
            {
                FolderInfo a = storage.RootFolder.GetSubFolder("A");
                // Each part keeps the A and B hierarchy. Items are tagged "A/" or with B's name,
                // so the totals below can be checked.
                var partItems = a.EnumerateMapiMessages().Select(m => "A/" + m.Subject).Concat(a.EnumerateFolders().SelectMany(b => b.EnumerateMapiMessages().Select(m => b.DisplayName + "/" + m.Subject))).ToList();
                // A part may pass 1000 bytes only when it holds a single item.
                Assert.True(new FileInfo(part).Length <= 1000 || partItems.Count == 1);
                return partItems;
            }
        }).ToList();
        // 20 items with no duplicates and 10 of them from B, so every item lands in exactly one
        // part.
        Assert.Equal(20, items.Count);
        Assert.Equal(20, items.Distinct().Count());
        Assert.Equal(10, items.Count(item => item.StartsWith("B/")));
    }

    [Fact]
    public void LogHoldsTheStartEachFailedItemTheSplitAndTheEnd()
    {
        string log = Harness.NewFolder();
        string store = Harness.WriteStore(Harness.NewFolder(), "logged", "<folder DisplayName=\"" + ResourceStrings.DecodeString(2082528898) + "\">" + Harness.Items(2) + "</folder>");

        Harness.Run("format=2082521805", "merge=1", "split=1", "unit=2082532426", "log=" + log, "out=" + Harness.NewFolder(), store);

        string[] lines = File.ReadAllLines(Directory.GetFiles(log).Single());
        // Each line becomes the first of four decoded markers it contains, and First throws if a
        // line has none. The second marker appears twice, once for each of the folder's two items.
        Assert.Equal(new[] { 2082527290, 2082527618, 2082527618, 2082527290, 2082527362, 2082527497 }.Select(ResourceStrings.DecodeString),
            lines.Select(line => new[] { 2082527290, 2082527618, 2082527362, 2082527497 }.Select(ResourceStrings.DecodeString).First(line.Contains)));
    }

    [Fact]
    public void MessagesListGoesIntoANewStoreWithTheDateRangeInclusive()
    {
        string output = Harness.NewFolder();

        // The same start as the mailbox test, but the range ends one day later, on 03-06.
        DialogResult result = Harness.Run("messages=1", "format=2082521805", "from=2024-03-02", "to=2024-03-06", "out=" + output, "folders=Inbox,Projects", Harness.Sample);

        Assert.Equal(DialogResult.OK, result);
        using (PersonalStorage store = Harness.OpenSingleStore(output))
        {
            // All messages go into one folder directly under the root.
            FolderInfo folder = store.RootFolder.EnumerateFolders().Single();
            Assert.Equal("IPF.Note", folder.ContainerClass);
            // Inbox's four are joined by the Invoice message, which the 03-05 bound left out,
            // showing that 03-06 is included. Projects' only message is outside the range.
            Assert.Equal(new[] { "Lunch on Friday?", "", "Meeting notes", "Meeting notes", "Invoice 2024/17: due <March 31>" },
                folder.EnumerateMapiMessages().Select(m => m.Subject));
        }
    }
}
