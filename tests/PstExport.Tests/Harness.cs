using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email.Outlook.Pst;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs a job the way the start does, on stores and folders that each test makes.</summary>
internal static class Harness
{
    /// <summary>The placeholder that the dialogs put where the program had a directory separator.</summary>
    public static readonly string Separator = ResourceStrings.DecodeString(2082528044);

    public static string Sample => Path.Combine(RepositoryRoot(), "stubs", "sample.pst");

    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "pstexport-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>Writes a store file whose root holds the given folder elements.</summary>
    public static string WriteStore(string folder, string name, string foldersXml)
    {
        string path = Path.Combine(folder, name + ".pst");
        File.WriteAllText(path, "<store DisplayName=\"" + name + "\">" + foldersXml + "</store>");
        return path;
    }

    public static string Items(int count, string messageClass = "IPM.Note")
    {
        return string.Concat(Enumerable.Range(1, count).Select(i => "<item MessageClass=\"" + messageClass + "\" Subject=\"Item " + i + "\" DeliveryTime=\"2024-01-" + (i % 28 + 1).ToString("00") + "T10:00:00\" SenderEmailAddress=\"a@example.com\" SentRepresentingName=\"A\" DisplayTo=\"b@example.com\" Body=\"Body " + i + "\" />"));
    }

    /// <summary>Creates the dialog through the start and shows it until it closes.</summary>
    public static DialogResult Run(params string[] args)
    {
        using (Form dialog = Program.CreateDialog(args))
        {
            return dialog.ShowDialog();
        }
    }

    /// <summary>Shows the dialog and runs each step on its UI thread, one every tick of the given
    /// interval, the last step again until the dialog closes.</summary>
    public static DialogResult Drive(string[] args, int interval, params Action<Form>[] steps)
    {
        using (Form dialog = Program.CreateDialog(args))
        using (Timer timer = new Timer { Interval = interval })
        {
            int next = 0;
            // Queued rather than run inside the tick, so that ticks go on while a step shows a message box.
            timer.Tick += (sender, e) => dialog.BeginInvoke(steps[Math.Min(next++, steps.Length - 1)], dialog);
            dialog.Shown += (sender, e) => timer.Start();
            return dialog.ShowDialog();
        }
    }

    public static void Click(Form dialog, int buttonNameId)
    {
        ((Button)dialog.Controls[ResourceStrings.DecodeString(buttonNameId)]).PerformClick();
    }

    /// <summary>A store with enough folders to keep the worker busy for a while.</summary>
    public static string BusyStore()
    {
        return WriteStore(NewFolder(), "busy", string.Concat(Enumerable.Range(1, 800).Select(i => "<folder DisplayName=\"F" + i + "\">" + Items(25) + "</folder>")));
    }

    public static PersonalStorage OpenSingleStore(string folder)
    {
        return PersonalStorage.FromFile(Directory.GetFiles(folder).Single());
    }

    /// <summary>Display name and item count of every folder, depth first, as "Parent/Child:count".</summary>
    public static string[] Outline(FolderInfo folder, string prefix = "")
    {
        return folder.EnumerateFolders().SelectMany(sub => new[] { prefix + sub.DisplayName + ":" + sub.ContentCount }.Concat(Outline(sub, prefix + sub.DisplayName + "/"))).ToArray();
    }

    private static string RepositoryRoot()
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(folder, "stubs")))
        {
            folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
        }
        return folder;
    }
}
