/*
 * Runs whole exports of the sample store, or of a store that a test writes, through Harness.Run
 * and checks the files that appear in the output folder. Format and naming ids are passed as
 * dialog arguments. Extensions and name parts come from ResourceStrings.DecodeString. The value 1
 * checks what an id outside the list falls back to.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Aspose.Email.Mail;
using MimeKit;
using Xunit;

public class FileExportTests
{
    /// <summary>
    /// Prefix for sample Inbox items: output joined with [sep]sample[sep]Inbox[sep], where [sep] is
    /// the Separator placeholder, and the file name is appended right after it.
    /// </summary>
    private static string Inbox(string output) => Path.Combine(output, Harness.Separator + "sample" + Harness.Separator + "Inbox" + Harness.Separator);

    [Theory]
    [InlineData(2082522078, 2082536039)]
    [InlineData(2082522084, 2082528692)]
    [InlineData(2082522056, 2082530464)]
    [InlineData(2082522111, 2082531295)]
    [InlineData(2082521988, 2082535971)]
    [InlineData(2082522020, 2082531269)]
    [InlineData(1, 2082536039)]
    public void EachFileFormatWritesAFilePerItemInItsFormat(int format, int extension)
    {
        string output = Harness.NewFolder();

        Assert.Equal(DialogResult.OK, Harness.Run("format=" + format, "naming=2082522329", "out=" + output, Harness.Sample));

        Assert.Equal(15, Directory.GetFiles(output).Length);
        byte[] file = File.ReadAllBytes(Inbox(output) + "Quarterly report" + ResourceStrings.DecodeString(extension));
        string text = Encoding.UTF8.GetString(file);
        switch (format)
        {
            case 2082522084:
                // A decimal byte count sits on the first line. With "1234", the message fills the
                // 1234 bytes from offset 5, and the plist text starts at offset 1239.
                string count = text.Substring(0, text.IndexOf('\n'));
                Assert.Contains("Subject: Quarterly report", Encoding.UTF8.GetString(file, count.Length + 1, int.Parse(count)));
                Assert.Contains("<plist", text.Substring(count.Length + 1 + int.Parse(count)));
                break;
            case 2082522056:
                Assert.Equal(0xD0, file[0]);
                Assert.Equal("Quarterly report", MailMessage.Load(new MemoryStream(file)).Subject);
                break;
            case 2082522111:
                Assert.Contains("<title>Quarterly report</title>", text);
                Assert.Contains("<pre>The quarterly report is attached to the shared drive.</pre>", text);
                break;
            case 2082521988:
                MimeMessage archive = MimeMessage.Load(new MemoryStream(file));
                Assert.Equal("multipart/related", archive.Body.ContentType.MimeType);
                Assert.Contains("<title>Quarterly report</title>", archive.HtmlBody);
                break;
            case 2082522020:
                Assert.Equal("The quarterly report is attached to the shared drive.", text);
                break;
            // Format 1 ends up here alongside the first format, with the same extension, and both
            // parse with MimeKit.
            default:
                MimeMessage message = MimeMessage.Load(new MemoryStream(file));
                Assert.Equal("Alice Martin", message.From.Mailboxes.Single().Name);
                Assert.Equal("The quarterly report is attached to the shared drive.", message.TextBody.TrimEnd());
                break;
        }
    }

    /// <summary>In the patterns, [a], [b], [c] and [s] stand for the placeholders around the date and
    /// the sender, [t] for the date formatted with the whole format placeholder, [d] with its first
    /// ten characters.</summary>
    [Theory]
    [InlineData(2082522329, "Quarterly report")]
    [InlineData(2082522347, "Quarterly report[a][d][b]")]
    [InlineData(2082522252, "Quarterly report[a][t][b]")]
    [InlineData(2082522285, "[a][d][c]Quarterly report")]
    [InlineData(2082522446, "Alice Martin[s]Quarterly report[a][t][b]")]
    [InlineData(2082522474, "Alice Martin[s]Quarterly report[a][d][b]")]
    [InlineData(2082522390, "[a][t][c]Alice Martin[s]Quarterly report")]
    [InlineData(2082522418, "[a][d][c]Alice Martin[s]Quarterly report")]
    [InlineData(1, "Quarterly report[a][t][b]")]
    public void EachNamingPatternNamesTheFileAsItsBranchSays(int naming, string pattern)
    {
        string output = Harness.NewFolder();
        // Swaps each bracket code for its decoded string. For example, Quarterly report[a][d][b]
        // becomes the subject, then decoded [a], the first ten characters of decoded [d], then
        // decoded [b].
        string name = pattern.Replace("[a]", ResourceStrings.DecodeString(2082530052)).Replace("[b]", ResourceStrings.DecodeString(2082530059))
            .Replace("[c]", ResourceStrings.DecodeString(2082528677)).Replace("[s]", ResourceStrings.DecodeString(2082528684))
            .Replace("[t]", ResourceStrings.DecodeString(2082528669)).Replace("[d]", ResourceStrings.DecodeString(2082528661).Substring(0, 10));

        // Only Inbox is exported. The expected name is passed as the assert message so that a
        // failure shows it.
        Harness.Run("format=2082522078", "naming=" + naming, "out=" + output, "folders=Inbox", Harness.Sample);

        Assert.True(File.Exists(Inbox(output) + name + ResourceStrings.DecodeString(2082536039)), name);
    }

    [Fact]
    public void FilesGetADirectoryPerCheckedFolderAndCleanNumberedOrFallbackNames()
    {
        string output = Harness.NewFolder();

        Harness.Run("format=2082522078", "naming=2082522329", "out=" + output, "folders=Inbox,Projects", Harness.Sample);

        string eml = ResourceStrings.DecodeString(2082536039);
        // A checked subfolder becomes a real directory named after the Inbox prefix, and its items
        // are written inside it.
        Assert.True(Directory.Exists(Inbox(output) + "Projects"));
        Assert.True(File.Exists(Inbox(output) + "Projects" + Harness.Separator + "Project kickoff" + eml));
        Assert.True(File.Exists(Inbox(output) + "Invoice 2024-17- due -Ma" + eml));
        Assert.True(File.Exists(Inbox(output) + ResourceStrings.DecodeString(2082530789) + eml));
        // Both items are titled Meeting notes. The first keeps the plain name, and the second goes
        // straight into output under the decoded numbered pattern with {1} set to 1, with bodies
        // expected in this order.
        Assert.Equal(new[] { "Notes of Monday's meeting.", "Notes of Tuesday's meeting." },
            new[] { Inbox(output) + "Meeting notes" + eml, Path.Combine(output, ResourceStrings.DecodeString(2082536138).Replace("{1}", "1")) }.Select(file => MimeMessage.Load(file).TextBody.TrimEnd()));
    }

    [Fact]
    public void ThreeItemsWithTheSameNameAreAllWritten()
    {
        string output = Harness.NewFolder();
        // All three items share the subject Same, so two of them collide with an earlier name.
        string store = Harness.WriteStore(Harness.NewFolder(), "same", "<folder DisplayName=\"Mail\">" + string.Concat(Enumerable.Repeat("<item Subject=\"Same\" />", 3)) + "</folder>");

        Harness.Run("format=2082522078", "naming=2082522329", "out=" + output, store);

        Assert.Equal(3, Directory.GetFiles(output).Length);
    }
}
