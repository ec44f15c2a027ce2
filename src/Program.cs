using Aspose.Email.Exchange;
using Aspose.Email.Outlook;
using Aspose.Email.Outlook.Pst;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// The start: PstExport.exe key=value ... STORE [STORE ...]. Opens the stores, builds the folder
/// tree that the dialogs expect, shows the dialog for the format and prints its result.
/// </summary>
public static class Program
{
    private const string Usage = "usage: PstExport.exe format=ID [out=DIR] [naming=ID] [from=yyyy-MM-dd to=yyyy-MM-dd] [log=DIR] [merge=1] [split=SIZE unit=ID] [server=DIR user=U password=P] [root=1] [folder=NAME] [contacts=1] [calendar=1] [messages=1] [folders=A,B] STORE [STORE ...]";

    [STAThread]
    public static int Main(string[] args)
    {
        Form dialog = CreateDialog(args);
        if (dialog == null)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        Console.WriteLine(dialog.ShowDialog());
        ExportForm2 folderDialog = dialog as ExportForm2;
        if (folderDialog != null && folderDialog.GetExchangeClient() != null)
        {
            Console.WriteLine("IsCancelled=" + folderDialog.IsCancelled);
        }
        return 0;
    }

    /// <summary>
    /// Makes the dialog that the arguments call for, as the start shows it; null when the format
    /// or a store is missing.
    /// </summary>
    public static Form CreateDialog(string[] args)
    {
        Dictionary<string, string> options = args.Where(arg => arg.Contains('=')).ToDictionary(arg => arg.Substring(0, arg.IndexOf('=')), arg => arg.Substring(arg.IndexOf('=') + 1));
        List<string> stores = args.Where(arg => !arg.Contains('=')).ToList();
        string formatId;
        if (!options.TryGetValue("format", out formatId) || stores.Count == 0 || !stores.All(File.Exists))
        {
            return null;
        }
        string format = ResourceStrings.DecodeString(int.Parse(formatId));
        string output = WithSeparator(Option(options, "out") ?? Directory.GetCurrentDirectory());
        string naming = Option(options, "naming") == null ? null : ResourceStrings.DecodeString(int.Parse(options["naming"]));
        bool byDate = Option(options, "from") != null && Option(options, "to") != null;
        DateTime from = byDate ? DateTime.ParseExact(options["from"], "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.MinValue;
        DateTime to = byDate ? DateTime.ParseExact(options["to"], "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.MaxValue;
        bool logging = Option(options, "log") != null;
        string logFolder = logging ? WithSeparator(options["log"]) : string.Empty;
        HashSet<string> checkedNames = Option(options, "folders") == null ? null : new HashSet<string>(options["folders"].Split(','));
        TreeView tree = BuildTree(stores, checkedNames);
        IEWSClient client = Option(options, "server") == null ? null : EWSClient.GetEWSClient(options["server"], Option(options, "user"), Option(options, "password"));
        // Demo mode is always on: there is no licence code that could lift it.
        const bool demo = true;
        if (Option(options, "messages") == "1")
        {
            List<MapiMessage> messages = CheckedMessages(tree.Nodes[0]);
            return formatId == "2082526095"
                ? new ExportForm(client, messages, naming, output, format, byDate, from, to)
                : new ExportForm(messages, naming, output, format, byDate, from, to);
        }
        if (formatId == "2082521805")
        {
            string split = Option(options, "split");
            string unit = Option(options, "unit") == null ? string.Empty : ResourceStrings.DecodeString(int.Parse(options["unit"]));
            return new ExportForm2(tree, output, format, split == null ? 0 : decimal.Parse(split, CultureInfo.InvariantCulture), unit, byDate, from, to, string.Empty, Option(options, "merge") == "1", logging, logFolder, split != null, demo);
        }
        if (formatId == "2082521811" || formatId == "2082521966")
        {
            return new ExportForm2(client, tree, format, Option(options, "root") == "1", Option(options, "folder"), byDate, from, to, logging, logFolder, Option(options, "contacts") == "1", Option(options, "calendar") == "1", string.Empty, demo);
        }
        return new ExportForm2(tree, naming, output, format, byDate, from, to, string.Empty, logging, logFolder, demo);
    }

    private static string Option(Dictionary<string, string> options, string key)
    {
        string value;
        return options.TryGetValue(key, out value) ? value : null;
    }

    private static string WithSeparator(string folder)
    {
        return folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
    }

    /// <summary>The root node, a node per store, and under each its folders, checked as the
    /// folders= option says (all when it is not given).</summary>
    private static TreeView BuildTree(List<string> stores, HashSet<string> checkedNames)
    {
        TreeView tree = new TreeView { CheckBoxes = true };
        TreeNode root = tree.Nodes.Add(string.Empty);
        foreach (string store in stores)
        {
            string name = Path.GetFileNameWithoutExtension(store);
            TreeNode storeNode = root.Nodes.Add(store, name);
            storeNode.ToolTipText = name;
            using (PersonalStorage storage = PersonalStorage.FromFile(store))
            {
                AddFolders(storeNode, storage.RootFolder, store, checkedNames);
            }
        }
        return tree;
    }

    private static void AddFolders(TreeNode parent, FolderInfo folder, string store, HashSet<string> checkedNames)
    {
        foreach (FolderInfo subFolder in folder.EnumerateFolders())
        {
            TreeNode node = parent.Nodes.Add(store, subFolder.DisplayName);
            node.Tag = subFolder;
            node.ToolTipText = subFolder.DisplayName;
            node.Checked = checkedNames == null || checkedNames.Contains(subFolder.DisplayName);
            AddFolders(node, subFolder, store, checkedNames);
        }
    }

    private static List<MapiMessage> CheckedMessages(TreeNode node)
    {
        List<MapiMessage> messages = new List<MapiMessage>();
        foreach (TreeNode child in node.Nodes)
        {
            if (child.Checked)
            {
                messages.AddRange(((FolderInfo)child.Tag).EnumerateMapiMessages());
            }
            messages.AddRange(CheckedMessages(child));
        }
        return messages;
    }
}
