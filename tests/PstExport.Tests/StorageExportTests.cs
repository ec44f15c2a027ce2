/*
 * Exports into new personal storage files and reopens them with Aspose.Email's PersonalStorage
 * through Harness.OpenSingleStore. The tests check the folder tree, item counts, the date filter,
 * the per-folder item cap, the mapping to predefined folders, and that the source file keeps the
 * same bytes. Harness.Outline flattens a folder tree into "path:count" strings.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email.Outlook.Pst;
using Xunit;

public class StorageExportTests
{
    [Fact]
    public void StorageExportWritesOneNewStoreWithTheFoldersAndItems()
    {
        string output = Harness.NewFolder();

        Assert.Equal(DialogResult.OK, Harness.Run("format=2082521805", "out=" + output, Harness.Sample));

        using (PersonalStorage copy = Harness.OpenSingleStore(output))
        {
            // The output store's display name is the source file name.
            Assert.Equal("sample", copy.Store.DisplayName);
            Assert.Equal(new[] { "Inbox:6", "Inbox/Projects:1", "Sent Items:1", "Calendar:2", "Contacts:2", "Journal:1", "Notes:1", "Tasks:1" }, Harness.Outline(copy.RootFolder));
        }
    }

    [Fact]
    public void UncheckedLevelsAreFlattenedAndTheDateRangeIncludesBothEnds()
    {
        string output = Harness.NewFolder();
        // Each boundary has one item a minute outside and one just inside.
        string store = Harness.WriteStore(Harness.NewFolder(), "dated",
            "<folder DisplayName=\"Top\"><folder DisplayName=\"Mid\">"
            + "<item Subject=\"before\" DeliveryTime=\"2024-02-29T23:59:00\" /><item Subject=\"first\" DeliveryTime=\"2024-03-01T00:00:00\" />"
            + "<item Subject=\"last\" DeliveryTime=\"2024-03-03T23:59:00\" /><item Subject=\"after\" DeliveryTime=\"2024-03-04T00:00:00\" />"
            + "</folder></folder>");

        // Only Mid is checked; its parent Top is not.
        Harness.Run("format=2082521805", "out=" + output, "folders=Mid", "from=2024-03-01", "to=2024-03-03", store);

        using (PersonalStorage copy = Harness.OpenSingleStore(output))
        {
            // Mid sits directly under the root, and no Top folder is made.
            FolderInfo mid = copy.RootFolder.EnumerateFolders().Single();
            Assert.Equal("Mid", mid.DisplayName);
            // The range runs from the start of the from day to the end of the to day: 03-01 00:00
            // and 03-03 23:59 are kept, while 02-29 23:59 and 03-04 00:00 are dropped.
            Assert.Equal(new[] { "first", "last" }, mid.EnumerateMapiMessages().Select(m => m.Subject));
        }
    }

    [Fact]
    public void DemoModeLooksAtNoMoreThanTwentyFiveItemsPerFolder()
    {
        string output = Harness.NewFolder();
        string store = Harness.WriteStore(Harness.NewFolder(), "many", "<folder DisplayName=\"Bulk\">" + Harness.Items(30) + "</folder>");

        Harness.Run("format=2082521805", "out=" + output, store);

        using (PersonalStorage copy = Harness.OpenSingleStore(output))
        {
            // Only 25 of the folder's 30 items are copied.
            Assert.Equal(25, copy.RootFolder.GetSubFolder("Bulk").ContentCount);
        }
    }

    [Fact]
    public void SpecialNamedFolderLandsInTheOutputStoresPredefinedFolderAndTheSourceIsUnchanged()
    {
        string output = Harness.NewFolder();
        string calendarName = ResourceStrings.DecodeString(2082529284);
        string store = Harness.WriteStore(Harness.NewFolder(), "special", "<folder DisplayName=\"" + calendarName + "\" ContainerClass=\"IPF.Appointment\">" + Harness.Items(2, "IPM.Appointment") + "</folder>");
        // The source bytes are captured before the run so they can be compared afterwards.
        byte[] before = File.ReadAllBytes(store);

        Harness.Run("format=2082521805", "out=" + output, store);

        Assert.Equal(before, File.ReadAllBytes(store));
        using (PersonalStorage copy = Harness.OpenSingleStore(output))
        {
            // The folder maps onto the output's predefined appointments folder, keeps its source
            // name and holds both items.
            FolderInfo calendar = copy.GetPredefinedFolder(StandardIpmFolder.Appointments);
            Assert.Equal(calendarName, calendar.DisplayName);
            Assert.Equal(2, calendar.ContentCount);
        }
    }
}
