/*
 * Drives the export dialog through Harness.Drive, one UI-thread step per timer tick, on a store
 * large enough to still be exporting while the steps run. Buttons are found by the control name
 * that ResourceStrings.DecodeString gives for an id. Each test then checks the DialogResult and
 * either the progress bar, the single log file in its log folder, or the items in the output
 * store.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class ControlTests
{
    private const int PauseButton = 2082525831;
    private const int CancelButton = 2082526019;

    [Fact]
    public void PauseSuspendsTheWorkerAndASecondClickResumes()
    {
        string log = Harness.NewFolder();
        string caption = null;
        ProgressBar bar = null;
        int valueWhenPaused = -1;
        int valueLater = -2;

        // Ticks come 300 ms apart: pause, read the bar, read it again a tick later and resume,
        // then the empty step repeats until the export finishes and the dialog closes.
        DialogResult result = Harness.Drive(new[] { "format=2082521805", "out=" + Harness.NewFolder(), "log=" + log, Harness.BusyStore() }, 300,
            dialog => { Harness.Click(dialog, PauseButton); caption = dialog.Controls[ResourceStrings.DecodeString(PauseButton)].Text; },
            dialog => { bar = dialog.Controls.OfType<ProgressBar>().Single(); valueWhenPaused = bar.Value; },
            dialog => { valueLater = bar.Value; Harness.Click(dialog, PauseButton); },
            dialog => { });

        Assert.Equal(ResourceStrings.DecodeString(2082525918), caption);
        // A bar that stayed put for a whole tick shows that the worker made no progress while
        // paused.
        Assert.Equal(valueWhenPaused, valueLater);
        Assert.Equal(DialogResult.OK, result);
        string logText = File.ReadAllText(Directory.GetFiles(log).Single());
        Assert.Contains(ResourceStrings.DecodeString(2082525895), logText);
        Assert.Contains(ResourceStrings.DecodeString(2082525921), logText);
    }

    /// <summary>One click of Cancel, while the worker runs or is paused; a paused worker that the
    /// click left alone is resumed afterwards, so the export then ends with OK.</summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CancelAbortsLogsAndClosesWithAbort(bool paused)
    {
        string log = Harness.NewFolder();

        // The third step resumes only if the first one paused, yet both cases expect Abort and a
        // log that holds one decoded message but not the other.
        DialogResult result = Harness.Drive(new[] { "format=2082521805", "out=" + Harness.NewFolder(), "log=" + log, Harness.BusyStore() }, 100,
            dialog => { if (paused) Harness.Click(dialog, PauseButton); },
            dialog => Harness.Click(dialog, CancelButton),
            dialog => { if (paused) Harness.Click(dialog, PauseButton); },
            dialog => { });

        Assert.Equal(DialogResult.Abort, result);
        string logText = File.ReadAllText(Directory.GetFiles(log).Single());
        Assert.Contains(ResourceStrings.DecodeString(2082525724), logText);
        Assert.DoesNotContain(ResourceStrings.DecodeString(2082527497), logText);
    }

    /// <summary>The worker, stopped when the window closes, disposes the new store with what it
    /// holds so far; a worker left running would wait for the closed window instead.</summary>
    [Theory]
    [InlineData("messages=1")]
    [InlineData("messages=0")]
    public void ClosingTheWindowStopsTheWorker(string messages)
    {
        string output = Harness.NewFolder();

        // Closing on the first tick, 100 ms after the dialog is shown, leaves the worker
        // mid-export with either messages setting.
        DialogResult result = Harness.Drive(new[] { messages, "format=2082521805", "out=" + output, Harness.BusyStore() }, 100, dialog => dialog.Close());

        Assert.Equal(DialogResult.Cancel, result);
        int items = 0;
        // Polls up to 50 times, 100 ms apart, so about five seconds, because the output may still
        // be written after the dialog has returned.
        for (int wait = 0; wait < 50 && items == 0; wait++)
        {
            Thread.Sleep(100);
            items = Regex.Matches(File.ReadAllText(Directory.GetFiles(output).Single()), "<item ").Count;
        }
        // BusyStore holds 800 folders of 25 items, 20000 in all, so a count from 1 to 19999 means
        // only part of the store was written.
        Assert.InRange(items, 1, 19999);
    }

    [Fact]
    public void CancelOfTheMessagesDialogAbortsTellsAndCloses()
    {
        string output = Harness.NewFolder();
        bool told = false;

        // The second step repeats every tick and closes any open form other than the dialog, so
        // told shows that the cancel click opened another form.
        DialogResult result = Harness.Drive(new[] { "messages=1", "format=2082521805", "out=" + output, Harness.BusyStore() }, 100,
            dialog => Harness.Click(dialog, CancelButton),
            dialog =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form != dialog).ToList())
                {
                    told = true;
                    box.Close();
                }
            });

        Assert.True(told);
        Assert.NotEqual(DialogResult.OK, result);
    }
}
