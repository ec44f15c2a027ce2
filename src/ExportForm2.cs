/*
 * Runs an export of the checked folders of PST files on a worker thread behind a small progress
 * dialog. Output is new PST files (merged or one per store, optionally split), uploads to an
 * Exchange mailbox through an EWS client, or ICS, vCard, CSV, mbox or per-message files. A
 * constructor stores the options and clones the caller's tree, and Load starts RunExport, which
 * picks a branch by format and walks the clone with recursive per-node methods. These share the
 * hasCheckedNode flag, which callers clear before each FindCheckedNode search. Worker updates go
 * through Invoke, and the run ends by setting DialogResult to OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Exchange;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;
using Aspose.Email.Outlook.Pst;
using Aspose.Email.Formats.Mbox;
public sealed partial class ExportForm2 : System.Windows.Forms.Form
{
    private string outputPath;
    private string namingPattern;
    private string exportFormat;
    /// <summary>
    /// When true, items are kept only if their date falls on or between the calendar days of
    /// startDate and endDate. The time of day is dropped on both bounds and on the item, so both
    /// ends are inclusive by whole day.
    /// </summary>
    private bool useDateFilter;
    private System.DateTime startDate;
    private System.DateTime endDate;
    /// <summary>
    /// When set, every per-folder loop stops after 25 items and every progress bar maximum is
    /// capped at 25.
    /// </summary>
    private bool isDemo;
    /// <summary>
    /// When set, a PST built by RunExport is cut into parts after all copying ends. splitUnit picks
    /// whether one unit of splitSize is 1,000,000 or 1,000,000,000 bytes.
    /// </summary>
    private bool splitOutput;
    private decimal splitSize;
    private string splitUnit;
    /// <summary>
    /// Exchange mode: when set, folders go under the mailbox's own root and some folders map onto
    /// the mailbox's well-known folders. Otherwise uploads go under a folder fetched by a fixed
    /// decoded identifier.
    /// </summary>
    private bool useMailboxRoot;
    /// <summary>
    /// Exchange mode: when non-empty, a folder of this name is found or created first and all
    /// uploads nest beneath it; empty means uploads start one level higher.
    /// </summary>
    private string targetFolderName;
    /// <summary>
    /// When enabled, each log line opens logFilePath in append mode, writes one line and closes the
    /// file again, so no writer stays open between lines.
    /// </summary>
    private bool enableLogging;
    /// <summary>
    /// Holds the log folder as passed in until the constructor replaces it with the full path of
    /// this run's log file.
    /// </summary>
    private string logFilePath;
    /// <summary>
    /// Exchange mode: either flag makes RunExport upload the predefined Calendar or Contacts folder
    /// of every store and skip the folder-by-folder mailbox upload.
    /// </summary>
    private bool exportCalendar;
    private bool exportContacts;
    private string optionText;
    /// <summary>
    /// PST mode: when set, all checked stores are copied into one new PST, each under a subfolder
    /// named after its source file; otherwise each store gets its own PST.
    /// </summary>
    private bool mergeStores;
    /// <summary>
    /// Runs RunExport; created in OnFormLoad and driven afterwards by the pause, cancel, close and
    /// network handlers through Suspend, Resume and Abort.
    /// </summary>
    private System.Threading.Thread workerThread;
    /// <summary>
    /// The EWS client used by every Exchange call; the upload methods read it through
    /// GetExchangeClient at each use.
    /// </summary>
    private Aspose.Email.Exchange.IEWSClient exchangeClient;
    /// <summary>
    /// Its caption doubles as the pause state: OnPauseClick reads it to choose between Suspend and
    /// Resume, and the network handler sets it to keep the two in step.
    /// </summary>
    private System.Windows.Forms.Button pauseButton;
    private System.Windows.Forms.Label statusLabel;
    private System.Windows.Forms.Button cancelButton;
    /// <summary>
    /// Updated from the worker only through Invoke. Increments are guarded by Value &lt; Maximum
    /// because examined items, not only written ones, advance it, and Maximum comes from the
    /// folder's ContentCount.
    /// </summary>
    private System.Windows.Forms.ProgressBar progressBar;
    /// <summary>
    /// Private tree that is never shown, holding a clone of the caller's root node; the worker
    /// reads Checked, Name, Text, ToolTipText and Tag from it. Nodes[0] is the root, and the Name
    /// of each store node holds the path of its PST file.
    /// </summary>
    private TreeView folderTree = new TreeView();
    /// <summary>
    /// Result slot of FindCheckedNode, which only ever sets it to true, so each caller sets it to
    /// false just before the search and reads it right after. Recursive export calls clear it
    /// again, so its value is only good until the next search.
    /// </summary>
    private bool hasCheckedNode = false;
    /// <summary>
    /// Estimated number of split parts, written by RunExport and read on the UI thread by
    /// PrepareSplitProgress and ShowSplitStatus as the progress maximum.
    /// </summary>
    private int splitPartCount = 0;
    /// <summary>
    /// The PST being written; CopyFolderToPst creates special folders on it and fetches a subfolder
    /// of its root. It is set before any copy starts and still refers to the disposed storage once
    /// its using block ends, so it is valid only during copying.
    /// </summary>
    private PersonalStorage outputStorage;
    /// <summary>
    /// Set by the worker in the Exchange modes that fetch a fixed root folder, when that folder is
    /// null or the lookup throws, after the login dialog closes. Public so the owner can read it
    /// once this form is gone.
    /// </summary>
    public bool IsCancelled = false;
    /// <summary>
    /// Each of these characters becomes '-' in generated file names: the characters Windows forbids
    /// in names, plus brackets, caret, backtick and tilde.
    /// </summary>
    private char[] invalidFileNameChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|', '[', ']', '^', '`', '~' };
    /// <summary>
    /// Shown modally from the worker thread when the Exchange root folder cannot be fetched.
    /// </summary>
    private LoginDialog loginDialog = new LoginDialog();
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Sets up a PST export: merged or per-store copies with optional splitting. The naming
    /// pattern, Exchange client and Exchange folder options are not set here and keep their
    /// defaults.
    /// </summary>
    public ExportForm2(System.Windows.Forms.TreeView sourceTree, string outputFolder, string format, decimal partSize, string partUnit, bool filterByDate, System.DateTime fromDate, System.DateTime toDate, string option, bool mergeAll, bool logEnabled, string logFolder, bool splitResult, bool demoMode)
    {
        InitializeComponent();
        // sourceTree must have at least one root node, or the index throws. Only that first root
        // and its subtree are cloned, on the UI thread, so the worker later walks this copy and
        // not the live control.
        folderTree.Nodes.Add((System.Windows.Forms.TreeNode)sourceTree.Nodes[0].Clone());
        this.outputPath = outputFolder;
        this.exportFormat = format;
        this.splitOutput = splitResult;
        this.splitSize = partSize;
        this.splitUnit = partUnit;
        this.useDateFilter = filterByDate;
        this.startDate = fromDate;
        this.endDate = toDate;
        this.optionText = option;
        this.mergeStores = mergeAll;
        this.isDemo = demoMode;
        this.enableLogging = logEnabled;
        this.logFilePath = logFolder;
        if (enableLogging)
        {
            // A folder is created from logFolder and a decoded suffix; CreateDirectory does
            // nothing when it already exists.
            System.IO.Directory.CreateDirectory(logFilePath + ResourceStrings.DecodeString(2082528123));
            // The log file name is the log folder, a decoded part, the current long time string
            // with two decoded substrings removed, and a decoded ending.
            logFilePath = logFilePath + ResourceStrings.DecodeString(2082528011) + System.DateTime.Now.ToLongTimeString().Replace(ResourceStrings.DecodeString(2082528036), string.Empty).Replace(ResourceStrings.DecodeString(2082528044), string.Empty) + ResourceStrings.DecodeString(2082528052);
        }
        // The handler is attached to a static event for each form created, so it stays registered
        // after the form closes until Dispose removes it.
        System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += new System.Net.NetworkInformation.NetworkAvailabilityChangedEventHandler(OnNetworkAvailabilityChanged);
    }
    /// <summary>
    /// Sets up an upload to an Exchange mailbox through client. outputPath, namingPattern,
    /// mergeStores and splitOutput are not set here.
    /// </summary>
    public ExportForm2(Aspose.Email.Exchange.IEWSClient client, System.Windows.Forms.TreeView sourceTree, string format, bool mailboxRoot, string folderName, bool filterByDate, System.DateTime fromDate, System.DateTime toDate, bool logEnabled, string logFolder, bool contactsOnly, bool calendarOnly, string option, bool demoMode)
    {
        InitializeComponent();
        folderTree.Nodes.Add((System.Windows.Forms.TreeNode)sourceTree.Nodes[0].Clone());
        SetExchangeClient(client);
        this.exportFormat = format;
        this.useMailboxRoot = mailboxRoot;
        this.targetFolderName = folderName;
        this.useDateFilter = filterByDate;
        this.startDate = fromDate;
        this.endDate = toDate;
        this.optionText = option;
        this.isDemo = demoMode;
        this.enableLogging = logEnabled;
        this.logFilePath = logFolder;
        this.exportContacts = contactsOnly;
        this.exportCalendar = calendarOnly;
        // Null becomes empty so that the many targetFolderName == string.Empty tests treat a
        // missing name as 'no named folder'.
        targetFolderName = targetFolderName == null ? string.Empty : targetFolderName;
        if (enableLogging)
        {
            System.IO.Directory.CreateDirectory(logFilePath + ResourceStrings.DecodeString(2082528123));
            logFilePath = logFilePath + ResourceStrings.DecodeString(2082528011) + System.DateTime.Now.ToLongTimeString().Replace(ResourceStrings.DecodeString(2082528036), string.Empty).Replace(ResourceStrings.DecodeString(2082528044), string.Empty) + ResourceStrings.DecodeString(2082528052);
        }
        System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += new System.Net.NetworkInformation.NetworkAvailabilityChangedEventHandler(OnNetworkAvailabilityChanged);
    }
    /// <summary>
    /// Sets up a file-based export whose per-message file names follow pattern. Merging, splitting
    /// and the Exchange options are not set here, so they keep their defaults.
    /// </summary>
    public ExportForm2(System.Windows.Forms.TreeView sourceTree, string pattern, string outputFolder, string format, bool filterByDate, System.DateTime fromDate, System.DateTime toDate, string option, bool logEnabled, string logFolder, bool demoMode)
    {
        InitializeComponent();
        folderTree.Nodes.Add((System.Windows.Forms.TreeNode)sourceTree.Nodes[0].Clone());
        this.namingPattern = pattern;
        this.outputPath = outputFolder;
        this.exportFormat = format;
        this.useDateFilter = filterByDate;
        this.startDate = fromDate;
        this.endDate = toDate;
        this.optionText = option;
        this.isDemo = demoMode;
        this.enableLogging = logEnabled;
        this.logFilePath = logFolder;
        if (enableLogging)
        {
            System.IO.Directory.CreateDirectory(logFilePath + ResourceStrings.DecodeString(2082528123));
            logFilePath = logFilePath + ResourceStrings.DecodeString(2082528011) + System.DateTime.Now.ToLongTimeString().Replace(ResourceStrings.DecodeString(2082528036), string.Empty).Replace(ResourceStrings.DecodeString(2082528044), string.Empty) + ResourceStrings.DecodeString(2082528052);
        }
        System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += new System.Net.NetworkInformation.NetworkAvailabilityChangedEventHandler(OnNetworkAvailabilityChanged);
    }
    /// <summary>
    /// The upload methods fetch the client through this getter at each use instead of keeping a
    /// copy.
    /// </summary>
    public IEWSClient GetExchangeClient()
    {
        return exchangeClient;
    }
    public void SetExchangeClient(IEWSClient client)
    {
        exchangeClient = client;
    }
    /// <summary>
    /// Load handler wired in InitializeComponent. The export runs on a new thread so the dialog
    /// keeps painting and handling clicks while the worker sends its updates back through Invoke.
    /// </summary>
    private void OnFormLoad(object sender, System.EventArgs e)
    {
        workerThread = new System.Threading.Thread(new System.Threading.ThreadStart(RunExport));
        workerThread.Start();
    }
    /// <summary>
    /// NetworkChange raises this event on a thread other than the UI thread, so the button caption
    /// is changed through Invoke.
    /// </summary>
    private void OnNetworkAvailabilityChanged(object sender, System.Net.NetworkInformation.NetworkAvailabilityEventArgs e)
    {
        if (e.IsAvailable)
        {
            // The pause caption is restored first, so it matches the worker state once the resume
            // below has run.
            this.Invoke(new System.Windows.Forms.MethodInvoker(ShowPauseCaption));
            // This resumes the worker whether the pause came from losing the network or from the
            // pause button, so a user pause is also lifted when the network returns. A worker that
            // the user already resumed, or that has finished, is left as it is.
            ResumeSuspendedWorker();
            if (enableLogging)
            {
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                {
                    writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082528199));
                }
            }
        }
        else
        {
            this.Invoke(new System.Windows.Forms.MethodInvoker(ShowResumeCaption));
            // Losing the network suspends the worker, with the same effect as the pause button.
            // The caption is switched first, so a later click on the button resumes it. A worker
            // that has finished cannot be suspended.
            if (workerThread.IsAlive)
            {
                workerThread.Suspend();
            }
            if (enableLogging)
            {
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                {
                    writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082528132));
                }
            }
            // The message box is shown on the event's thread and blocks that thread until it is
            // closed; the worker is already suspended by then.
            System.Windows.Forms.MessageBox.Show(ResourceStrings.DecodeString(2082527311), ResourceStrings.DecodeString(2082527271), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }
    }
    /// <summary>
    /// Worker body. It logs a start line, picks one export branch by comparing exportFormat with
    /// decoded names, then logs completion and sets DialogResult on the UI thread. Any format that
    /// matches none of the named ones falls through to the per-message file export at the end of
    /// the chain.
    /// </summary>
    private void RunExport()
    {
        if (enableLogging)
        {
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
            {
                writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527290));
            }
        }
        // The branch for this decoded format writes new PST files with PersonalStorage.Create in
        // Unicode format.
        if (exportFormat == ResourceStrings.DecodeString(2082521805))
        {
            if (mergeStores)
            {
                // The merged file's path is outputPath, a decoded part, the long time string with
                // two decoded substrings removed, and a decoded ending.
                using (PersonalStorage mergedStorage = PersonalStorage.Create(this.outputPath + ResourceStrings.DecodeString(2082527450) + System.DateTime.Now.ToLongTimeString().Replace(ResourceStrings.DecodeString(2082528036), string.Empty).Replace(ResourceStrings.DecodeString(2082528044), string.Empty) + ResourceStrings.DecodeString(2082533012), Aspose.Email.Outlook.Pst.FileFormatVersion.Unicode))
                {
                    mergedStorage.Store.ChangeDisplayName(ResourceStrings.DecodeString(2082527473));
                    // CopyFolderToPst creates special folders through outputStorage, so it has to
                    // refer to this file before any copy below starts.
                    outputStorage = mergedStorage;
                    // Sum of the source PST file sizes. It is divided by the part size later to
                    // estimate the number of parts; the merged output's own size is not measured.
                    long totalSize = 0;
                    // Each child of the root is taken as a store node whose Name is the path of a
                    // PST file.
                    foreach (System.Windows.Forms.TreeNode storeNode in folderTree.Nodes[0].Nodes)
                    {
                        // The flag is cleared first because FindCheckedNode only sets it; a store
                        // with nothing checked anywhere below it is skipped without its file being
                        // opened.
                        hasCheckedNode = false;
                        FindCheckedNode(storeNode);
                        if (hasCheckedNode)
                        {
                            using (PersonalStorage sourceStorage = PersonalStorage.FromFile(storeNode.Name))
                            {
                                totalSize = totalSize + new System.IO.FileInfo(storeNode.Name).Length;
                                // Each store gets a subfolder of the merged root named after its
                                // file without extension; a store whose path ends in archive.pst
                                // gets a subfolder named archive.
                                FolderInfo storeFolder = mergedStorage.RootFolder.AddSubFolder(Path.GetFileNameWithoutExtension(storeNode.Name));
                                foreach (System.Windows.Forms.TreeNode folderNode in storeNode.Nodes)
                                {
                                    // Top-level folder nodes of the store; CopyFolderToPst decides
                                    // for each node whether to copy it or only descend into its
                                    // children.
                                    CopyFolderToPst(sourceStorage, folderNode, storeFolder);
                                }
                            }
                        }
                    }
                    // Splitting runs after every store is copied, while mergedStorage is still
                    // open inside its using block.
                    if (splitOutput)
                    {
                        try
                        {
                            if (enableLogging)
                            {
                                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                                {
                                    writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527290));
                                }
                            }
                            this.Invoke(new System.Windows.Forms.MethodInvoker(PrepareSplitProgress));
                            // Part size in bytes: splitSize times 1,000,000 when splitUnit equals
                            // the decoded unit name, otherwise times 1,000,000,000. For example,
                            // 2.5 with the first unit gives 2,500,000 bytes; the cast to long
                            // drops any fraction.
                            long partBytes = (long)(splitUnit == ResourceStrings.DecodeString(2082532426) ? splitSize * 1000000 : splitSize * 1000000000);
                            // Integer division drops the remainder: 5,300,000 bytes of sources
                            // split into 2,500,000-byte parts gives 2.
                            splitPartCount = (int)(totalSize / partBytes);
                            // These handlers are attached only when splitting; StorageProcessed
                            // reports each part file that SplitInto finishes.
                            mergedStorage.StorageProcessed += new Aspose.Email.Outlook.Pst.StorageProcessedEventHandler(OnStorageProcessed);
                            mergedStorage.ItemMoved += new Aspose.Email.Outlook.Pst.ItemMovedEventHandler(OnItemMoved);
                            // Parts are written under outputPath plus a decoded separator.
                            mergedStorage.SplitInto(partBytes, outputPath + ResourceStrings.DecodeString(2082528044));
                            this.Invoke(new System.Windows.Forms.MethodInvoker(ShowSplitDone));
                            if (enableLogging)
                            {
                                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                                {
                                    writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527362));
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // A failed split is only logged when logging is on; the merged PST is
                            // already complete, and the run goes on to its closing steps.
                            if (enableLogging)
                            {
                                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                                {
                                    writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527394) + ex.Message);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Separate mode: one new PST per store node that has a checked node somewhere
                // below it.
                foreach (System.Windows.Forms.TreeNode storeNode in folderTree.Nodes[0].Nodes)
                {
                    // The context carries the store node to ShowSplitStatus, which runs on the UI
                    // thread through Invoke and shows the store's Text in the status label.
                    NodeExportContext context = new NodeExportContext();
                    context.Form = this;
                    context.Node = storeNode;
                    hasCheckedNode = false;
                    FindCheckedNode(context.Node);
                    if (hasCheckedNode)
                    {
                        // Output path: outputPath, a decoded separator, the store's file name
                        // without extension, a decoded part, the cleaned time string and a decoded
                        // ending.
                        using (PersonalStorage storeCopy = PersonalStorage.Create(this.outputPath + ResourceStrings.DecodeString(2082528044) + Path.GetFileNameWithoutExtension(context.Node.Name) + ResourceStrings.DecodeString(2082527560) + System.DateTime.Now.ToLongTimeString().Replace(ResourceStrings.DecodeString(2082528036), string.Empty).Replace(ResourceStrings.DecodeString(2082528044), string.Empty) + ResourceStrings.DecodeString(2082533012), Aspose.Email.Outlook.Pst.FileFormatVersion.Unicode))
                        {
                            // The new store's display name is the source file name without its
                            // extension.
                            storeCopy.Store.ChangeDisplayName(Path.GetFileNameWithoutExtension(context.Node.Name));
                            outputStorage = storeCopy;
                            long storeSize = 0;
                            using (PersonalStorage sourceStorage = PersonalStorage.FromFile(context.Node.Name))
                            {
                                // Only this store's source size feeds its part estimate, where the
                                // merged branch sums every store.
                                storeSize = new System.IO.FileInfo(context.Node.Name).Length;
                                foreach (System.Windows.Forms.TreeNode folderNode in context.Node.Nodes)
                                {
                                    // Folders are copied straight under the new PST's root, with
                                    // no per-store subfolder between them.
                                    CopyFolderToPst(sourceStorage, folderNode, storeCopy.RootFolder);
                                }
                            }
                            if (splitOutput)
                            {
                                try
                                {
                                    if (enableLogging)
                                    {
                                        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                                        {
                                            writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527290));
                                        }
                                    }
                                    this.Invoke(new System.Windows.Forms.MethodInvoker(context.ShowSplitStatus));
                                    long partBytes = (long)(splitUnit == ResourceStrings.DecodeString(2082532426) ? splitSize * 1000000 : splitSize * 1000000000);
                                    // The same truncating estimate as in the merged branch, from
                                    // this one store's source size.
                                    splitPartCount = (int)(storeSize / partBytes);
                                    storeCopy.StorageProcessed += new Aspose.Email.Outlook.Pst.StorageProcessedEventHandler(OnStorageProcessed);
                                    storeCopy.ItemMoved += new Aspose.Email.Outlook.Pst.ItemMovedEventHandler(OnItemMoved);
                                    // Parts of every store are written into the same folder,
                                    // outputPath plus the decoded separator.
                                    storeCopy.SplitInto(partBytes, outputPath + ResourceStrings.DecodeString(2082528044));
                                    this.Invoke(new System.Windows.Forms.MethodInvoker(ShowStoreSplitDone));
                                    if (enableLogging)
                                    {
                                        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                                        {
                                            writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527362));
                                        }
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    if (enableLogging)
                                    {
                                        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                                        {
                                            writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527394) + ex.Message);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Either of these two decoded formats selects the upload to the Exchange mailbox held
            // in exchangeClient.
            if (exportFormat == ResourceStrings.DecodeString(2082521811) || exportFormat == ResourceStrings.DecodeString(2082521966))
            {
                // The contacts and calendar flags each take their own pass over every root child,
                // opening the PST named by the node's Name; check marks are not consulted in these
                // passes.
                if (exportContacts)
                {
                    foreach (System.Windows.Forms.TreeNode storeNode in folderTree.Nodes[0].Nodes)
                    {
                        using (PersonalStorage storage = PersonalStorage.FromFile(storeNode.Name))
                        {
                            // The store's predefined Contacts folder is uploaded, and the node's
                            // Text names the per-store folder created on the server.
                            UploadContactsFolder(storage.GetPredefinedFolder(Aspose.Email.Outlook.Pst.StandardIpmFolder.Contacts), storeNode.Text);
                        }
                    }
                }
                if (exportCalendar)
                {
                    foreach (System.Windows.Forms.TreeNode storeNode in folderTree.Nodes[0].Nodes)
                    {
                        using (PersonalStorage storage = PersonalStorage.FromFile(storeNode.Name))
                        {
                            // A null parent tells UploadCalendarFolder to pick the top target
                            // folder itself from useMailboxRoot and targetFolderName.
                            UploadCalendarFolder(storage.GetPredefinedFolder(Aspose.Email.Outlook.Pst.StandardIpmFolder.Appointments), storeNode.Text, null);
                        }
                    }
                }
                // The folder-by-folder upload runs only when neither flag is set, so the flags
                // replace it rather than add to it.
                if (!exportContacts && !exportCalendar)
                {
                    if (useMailboxRoot)
                    {
                        // In the folder-by-folder modes the root's children are group nodes and
                        // their children are store nodes, one level deeper than the store nodes in
                        // the other branches.
                        if (targetFolderName == string.Empty)
                        {
                            // Any exception in this mode ends the whole upload pass without a log
                            // line, and IsCancelled stays false.
                            try
                            {
                                foreach (System.Windows.Forms.TreeNode listNode in folderTree.Nodes[0].Nodes)
                                {
                                    hasCheckedNode = false;
                                    FindCheckedNode(listNode);
                                    if (hasCheckedNode)
                                    {
                                        foreach (System.Windows.Forms.TreeNode storeNode in listNode.Nodes)
                                        {
                                            hasCheckedNode = false;
                                            FindCheckedNode(storeNode);
                                            if (hasCheckedNode)
                                            {
                                                using (PersonalStorage storage = PersonalStorage.FromFile(storeNode.Name))
                                                {
                                                    // The mailbox root folder is fetched again for each
                                                    // store and passed as the parent of the store's
                                                    // folders.
                                                    UploadFolderToMailboxRoot(storage, storeNode, GetExchangeClient().GetFolderInfo(GetExchangeClient().MailboxInfo.RootUri));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                        else
                        {
                            try
                            {
                                // These new objects are placeholders; FolderExists overwrites each
                                // through its out argument.
                                ExchangeFolderInfo rootFolder = new ExchangeFolderInfo();
                                ExchangeFolderInfo listFolder = new ExchangeFolderInfo();
                                // Find-or-create: FolderExists fills rootFolder when a folder of
                                // that name exists under the mailbox root, otherwise one is
                                // created there. The same pattern repeats for each level below.
                                if (!GetExchangeClient().FolderExists(GetExchangeClient().MailboxInfo.RootUri, targetFolderName, out rootFolder))
                                {
                                    rootFolder = GetExchangeClient().CreateFolder(GetExchangeClient().MailboxInfo.RootUri, targetFolderName);
                                }
                                foreach (System.Windows.Forms.TreeNode listNode in folderTree.Nodes[0].Nodes)
                                {
                                    hasCheckedNode = false;
                                    FindCheckedNode(listNode);
                                    if (hasCheckedNode)
                                    {
                                        // Each group with something checked gets a folder named by
                                        // its node's ToolTipText under the named folder, and the
                                        // group's stores upload into it.
                                        if (!GetExchangeClient().FolderExists(rootFolder.Uri, listNode.ToolTipText, out listFolder))
                                        {
                                            listFolder = GetExchangeClient().CreateFolder(rootFolder.Uri, listNode.ToolTipText);
                                        }
                                        foreach (System.Windows.Forms.TreeNode storeNode in listNode.Nodes)
                                        {
                                            hasCheckedNode = false;
                                            FindCheckedNode(storeNode);
                                            if (hasCheckedNode)
                                            {
                                                using (PersonalStorage storage = PersonalStorage.FromFile(storeNode.Name))
                                                {
                                                    // This path uses UploadFolderToMailbox, so no folder
                                                    // is mapped onto the mailbox's well-known folders.
                                                    UploadFolderToMailbox(storage, storeNode, listFolder);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        if (targetFolderName == string.Empty)
                        {
                            try
                            {
                                // The parent for this mode is fetched by a fixed decoded
                                // identifier; a null result or any exception leads to the login
                                // dialog.
                                ExchangeFolderInfo rootFolder = GetExchangeClient().GetFolderInfo(ResourceStrings.DecodeString(2082527584));
                                if (rootFolder != null)
                                {
                                    foreach (System.Windows.Forms.TreeNode listNode in folderTree.Nodes[0].Nodes)
                                    {
                                        hasCheckedNode = false;
                                        FindCheckedNode(listNode);
                                        if (hasCheckedNode)
                                        {
                                            foreach (System.Windows.Forms.TreeNode storeNode in listNode.Nodes)
                                            {
                                                hasCheckedNode = false;
                                                FindCheckedNode(storeNode);
                                                if (hasCheckedNode)
                                                {
                                                    using (PersonalStorage storage = PersonalStorage.FromFile(storeNode.Name))
                                                    {
                                                        // Stores upload straight into the fetched folder,
                                                        // with no group folder between them.
                                                        UploadFolderToMailbox(storage, storeNode, rootFolder);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The dialog is shown modally from the worker thread and
                                    // IsCancelled is set once it closes; the worker then still
                                    // writes its final log line and sets the OK result.
                                    loginDialog.ShowDialog();
                                    IsCancelled = true;
                                }
                            }
                            catch (System.Exception)
                            {
                                loginDialog.ShowDialog();
                                IsCancelled = true;
                            }
                        }
                        else
                        {
                            try
                            {
                                ExchangeFolderInfo rootFolder = GetExchangeClient().GetFolderInfo(ResourceStrings.DecodeString(2082527584));
                                ExchangeFolderInfo namedFolder = new ExchangeFolderInfo();
                                ExchangeFolderInfo listFolder = new ExchangeFolderInfo();
                                // Three levels are found or created under the fetched folder: the
                                // named folder, one folder per group, and then the store's own
                                // folders inside that.
                                if (rootFolder != null)
                                {
                                    if (!GetExchangeClient().FolderExists(rootFolder.Uri, targetFolderName, out namedFolder))
                                    {
                                        namedFolder = GetExchangeClient().CreateFolder(rootFolder.Uri, targetFolderName);
                                    }
                                    foreach (System.Windows.Forms.TreeNode listNode in folderTree.Nodes[0].Nodes)
                                    {
                                        hasCheckedNode = false;
                                        FindCheckedNode(listNode);
                                        if (hasCheckedNode)
                                        {
                                            if (!GetExchangeClient().FolderExists(namedFolder.Uri, listNode.ToolTipText, out listFolder))
                                            {
                                                listFolder = GetExchangeClient().CreateFolder(namedFolder.Uri, listNode.ToolTipText);
                                            }
                                            foreach (System.Windows.Forms.TreeNode storeNode in listNode.Nodes)
                                            {
                                                hasCheckedNode = false;
                                                FindCheckedNode(storeNode);
                                                if (hasCheckedNode)
                                                {
                                                    using (PersonalStorage storage = PersonalStorage.FromFile(storeNode.Name))
                                                    {
                                                        UploadFolderToMailbox(storage, storeNode, listFolder);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    loginDialog.ShowDialog();
                                    IsCancelled = true;
                                }
                            }
                            catch (System.Exception)
                            {
                                loginDialog.ShowDialog();
                                IsCancelled = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // This decoded format saves only each store's predefined calendar as ICS files;
                // check marks are not consulted.
                if (exportFormat == ResourceStrings.DecodeString(2082522089))
                {
                    string storeFolderPath = string.Empty;
                    foreach (System.Windows.Forms.TreeNode storeNode in folderTree.Nodes[0].Nodes)
                    {
                        using (PersonalStorage storage = PersonalStorage.FromFile(storeNode.Name))
                        {
                            // Each store gets a directory named after its PST file without
                            // extension, created when missing.
                            storeFolderPath = this.outputPath + ResourceStrings.DecodeString(2082528044) + Path.GetFileNameWithoutExtension(storeNode.Name);
                            System.IO.Directory.CreateDirectory(storeFolderPath);
                            FolderInfo calendarFolder = storage.GetPredefinedFolder(Aspose.Email.Outlook.Pst.StandardIpmFolder.Appointments);
                            SaveAppointments(calendarFolder, storeFolderPath);
                        }
                    }
                }
                else
                {
                    // Contacts as vCard files, again for every store regardless of check marks.
                    if (exportFormat == ResourceStrings.DecodeString(2082522014))
                    {
                        string storeFolderPath = string.Empty;
                        foreach (System.Windows.Forms.TreeNode storeNode in folderTree.Nodes[0].Nodes)
                        {
                            using (PersonalStorage storage = PersonalStorage.FromFile(storeNode.Name))
                            {
                                storeFolderPath = this.outputPath + ResourceStrings.DecodeString(2082528044) + Path.GetFileNameWithoutExtension(storeNode.Name);
                                System.IO.Directory.CreateDirectory(storeFolderPath);
                                FolderInfo contactsFolder = storage.GetPredefinedFolder(Aspose.Email.Outlook.Pst.StandardIpmFolder.Contacts);
                                SaveContactFolderAsVCards(contactsFolder, storeFolderPath);
                            }
                        }
                    }
                    else
                    {
                        // Contacts as one CSV file per store, regardless of check marks.
                        if (exportFormat == ResourceStrings.DecodeString(2082521992))
                        {
                            string storeFolderPath = string.Empty;
                            foreach (System.Windows.Forms.TreeNode storeNode in folderTree.Nodes[0].Nodes)
                            {
                                using (PersonalStorage storage = PersonalStorage.FromFile(storeNode.Name))
                                {
                                    storeFolderPath = this.outputPath + ResourceStrings.DecodeString(2082528044) + Path.GetFileNameWithoutExtension(storeNode.Name);
                                    System.IO.Directory.CreateDirectory(storeFolderPath);
                                    FolderInfo contactsFolder = storage.GetPredefinedFolder(Aspose.Email.Outlook.Pst.StandardIpmFolder.Contacts);
                                    ExportContactsToCsv(contactsFolder, storeFolderPath);
                                }
                            }
                        }
                        else
                        {
                            // This decoded format writes one mboxrd file per store that has
                            // something checked, holding the messages of all its checked folders.
                            if (exportFormat == ResourceStrings.DecodeString(2082521904))
                            {
                                string storeFolderPath = string.Empty;
                                foreach (System.Windows.Forms.TreeNode storeNode in folderTree.Nodes[0].Nodes)
                                {
                                    hasCheckedNode = false;
                                    FindCheckedNode(storeNode);
                                    if (hasCheckedNode)
                                    {
                                        storeFolderPath = this.outputPath + ResourceStrings.DecodeString(2082528044) + Path.GetFileNameWithoutExtension(storeNode.Name);
                                        System.IO.Directory.CreateDirectory(storeFolderPath);
                                        using (PersonalStorage storage = PersonalStorage.FromFile(storeNode.Name))
                                        {
                                            // The mbox path joins the store directory, the store's
                                            // file name, the long time string with two decoded
                                            // substrings removed, and a decoded ending.
                                            string mboxPath = storeFolderPath + ResourceStrings.DecodeString(2082528044) + Path.GetFileNameWithoutExtension(storeNode.Name) + System.DateTime.Now.ToLongTimeString().Replace(ResourceStrings.DecodeString(2082528036), string.Empty).Replace(ResourceStrings.DecodeString(2082528044), string.Empty) + ResourceStrings.DecodeString(2082527493);
                                            // FileMode.Create empties a file of the same name
                                            // before writing. The nested using blocks dispose the
                                            // writer before the stream.
                                            using (System.IO.FileStream mboxStream = new System.IO.FileStream(mboxPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                                            {
                                                using (MboxrdStorageWriter mboxWriter = new MboxrdStorageWriter(mboxStream, false))
                                                {
                                                    foreach (System.Windows.Forms.TreeNode folderNode in storeNode.Nodes)
                                                    {
                                                        hasCheckedNode = false;
                                                        FindCheckedNode(folderNode);
                                                        if (hasCheckedNode)
                                                        {
                                                            WriteFolderToMbox(storage, folderNode, mboxWriter);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // This decoded format writes one mboxrd file per checked folder
                                // and keeps the folder tree as nested directories.
                                if (exportFormat == ResourceStrings.DecodeString(2082522052))
                                {
                                    string storeFolderPath = string.Empty;
                                    foreach (System.Windows.Forms.TreeNode storeNode in folderTree.Nodes[0].Nodes)
                                    {
                                        hasCheckedNode = false;
                                        FindCheckedNode(storeNode);
                                        if (hasCheckedNode)
                                        {
                                            storeFolderPath = this.outputPath + ResourceStrings.DecodeString(2082528044) + Path.GetFileNameWithoutExtension(storeNode.Name);
                                            System.IO.Directory.CreateDirectory(storeFolderPath);
                                            using (PersonalStorage storage = PersonalStorage.FromFile(storeNode.Name))
                                            {
                                                foreach (System.Windows.Forms.TreeNode folderNode in storeNode.Nodes)
                                                {
                                                    hasCheckedNode = false;
                                                    FindCheckedNode(storeNode);
                                                    if (hasCheckedNode)
                                                    {
                                                        ExportFolderToMboxFiles(storage, folderNode, storeFolderPath);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other format saves each message as its own file;
                                    // SaveMessageAs turns exportFormat into the file type.
                                    string storeFolderPath = string.Empty;
                                    foreach (System.Windows.Forms.TreeNode storeNode in folderTree.Nodes[0].Nodes)
                                    {
                                        hasCheckedNode = false;
                                        FindCheckedNode(storeNode);
                                        if (hasCheckedNode)
                                        {
                                            storeFolderPath = this.outputPath + ResourceStrings.DecodeString(2082528044) + Path.GetFileNameWithoutExtension(storeNode.Name);
                                            System.IO.Directory.CreateDirectory(storeFolderPath);
                                            using (PersonalStorage storage = PersonalStorage.FromFile(storeNode.Name))
                                            {
                                                foreach (System.Windows.Forms.TreeNode folderNode in storeNode.Nodes)
                                                {
                                                    hasCheckedNode = false;
                                                    // Top-level folders with nothing checked at or below
                                                    // them are skipped before any recursion starts.
                                                    FindCheckedNode(folderNode);
                                                    if (hasCheckedNode)
                                                    {
                                                        ExportFolderToFiles(storage, folderNode, storeFolderPath);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Reached after every branch, including the Exchange paths that set IsCancelled.
        if (enableLogging)
        {
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
            {
                writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527497));
            }
        }
        // Sets DialogResult to OK on the UI thread; for a form shown with ShowDialog this closes
        // it, and OnFormClosed then leaves the worker alone.
        this.Invoke(new System.Windows.Forms.MethodInvoker(CloseWithSuccess));
    }
    private void OnItemMoved(object sender, Aspose.Email.Outlook.Pst.ItemMovedEventArgs e)
    {
    }
    /// <summary>
    /// Runs on the worker during SplitInto and waits for the UI thread. It appends each finished
    /// part's file name and a decoded separator, so the label grows by one entry per part.
    /// </summary>
    private void OnStorageProcessed(object sender, Aspose.Email.Outlook.Pst.StorageProcessedEventArgs e)
    {
        this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
        {
            statusLabel.Text += e.FileName + ResourceStrings.DecodeString(2082527465);
        }));
    }
    /// <summary>
    /// Uploads one store's Contacts folder. In the mailbox-root mode without a name, each item goes
    /// through CreateContact; every other mode finds or creates a chain of folders and appends each
    /// item as a message. Errors outside the per-item try are swallowed without a log line.
    /// </summary>
    private void UploadContactsFolder(FolderInfo folder, string storeName)
    {
        try
        {
            int count = 0;
            ExchangeFolderInfo targetFolder = new ExchangeFolderInfo();
            MailMessage mailMessage;
            if (useMailboxRoot)
            {
                if (targetFolderName == string.Empty)
                {
                    // In this mode the mailbox contacts folder is fetched but only its Uri is
                    // unused by the write below, since items go through CreateContact.
                    targetFolder = GetExchangeClient().GetFolderInfo(GetExchangeClient().MailboxInfo.ContactsUri);
                }
                else
                {
                    // The chain is the named folder under the mailbox root, a folder named after
                    // the store, and a folder with a decoded name inside that.
                    ExchangeFolderInfo namedFolder = new ExchangeFolderInfo();
                    ExchangeFolderInfo storeFolder = new ExchangeFolderInfo();
                    if (!GetExchangeClient().FolderExists(GetExchangeClient().MailboxInfo.RootUri, targetFolderName, out namedFolder))
                    {
                        namedFolder = GetExchangeClient().CreateFolder(GetExchangeClient().MailboxInfo.RootUri, targetFolderName);
                    }
                    if (!GetExchangeClient().FolderExists(namedFolder.Uri, storeName, out storeFolder))
                    {
                        storeFolder = GetExchangeClient().CreateFolder(namedFolder.Uri, storeName);
                    }
                    if (!GetExchangeClient().FolderExists(storeFolder.Uri, ResourceStrings.DecodeString(2082530067), out targetFolder))
                    {
                        targetFolder = GetExchangeClient().CreateFolder(storeFolder.Uri, ResourceStrings.DecodeString(2082530067));
                    }
                }
            }
            else
            {
                // Without a name the chain starts at the folder fetched by the fixed decoded
                // identifier: a store folder, then the decoded contacts folder inside it.
                if (targetFolderName == string.Empty)
                {
                    ExchangeFolderInfo rootFolder = GetExchangeClient().GetFolderInfo(ResourceStrings.DecodeString(2082527584));
                    if (rootFolder != null)
                    {
                        ExchangeFolderInfo storeFolder = new ExchangeFolderInfo();
                        if (!GetExchangeClient().FolderExists(rootFolder.Uri, storeName, out storeFolder))
                        {
                            storeFolder = GetExchangeClient().CreateFolder(rootFolder.Uri, storeName);
                        }
                        if (!GetExchangeClient().FolderExists(storeFolder.Uri, ResourceStrings.DecodeString(2082530067), out targetFolder))
                        {
                            targetFolder = GetExchangeClient().CreateFolder(storeFolder.Uri, ResourceStrings.DecodeString(2082530067));
                        }
                    }
                }
                else
                {
                    ExchangeFolderInfo rootFolder = GetExchangeClient().GetFolderInfo(ResourceStrings.DecodeString(2082527584));
                    ExchangeFolderInfo namedFolder = new ExchangeFolderInfo();
                    ExchangeFolderInfo storeFolder = new ExchangeFolderInfo();
                    if (rootFolder != null)
                    {
                        if (!GetExchangeClient().FolderExists(rootFolder.Uri, targetFolderName, out namedFolder))
                        {
                            namedFolder = GetExchangeClient().CreateFolder(rootFolder.Uri, targetFolderName);
                        }
                        if (!GetExchangeClient().FolderExists(namedFolder.Uri, storeName, out storeFolder))
                        {
                            storeFolder = GetExchangeClient().CreateFolder(namedFolder.Uri, storeName);
                        }
                        if (!GetExchangeClient().FolderExists(storeFolder.Uri, ResourceStrings.DecodeString(2082530067), out targetFolder))
                        {
                            targetFolder = GetExchangeClient().CreateFolder(storeFolder.Uri, ResourceStrings.DecodeString(2082530067));
                        }
                    }
                }
            }
            this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
            {
                // Maximum is the folder's ContentCount, capped at 25 in demo mode; 40 items with
                // isDemo give 25, and 12 items give 12 either way.
                progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
                progressBar.Value = 0;
                statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folder.DisplayName + ResourceStrings.DecodeString(2082527984);
            }));
            // Set before the loop so the error log can read a Subject even if the first conversion
            // throws; after a failed conversion it still holds the previous item's message.
            mailMessage = new MailMessage();
            foreach (MapiMessage message in folder.EnumerateMapiMessages())
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    statusLabel.Text = ResourceStrings.DecodeString(2082527932) + folder.DisplayName + ResourceStrings.DecodeString(2082528087) + message.Subject + ResourceStrings.DecodeString(2082527984);
                }));
                // The demo check follows the status update, so with isDemo the 26th item's subject
                // is shown just before the loop stops.
                if (isDemo && count >= 25)
                {
                    break;
                }
                try
                {
                    mailMessage = message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true });
                    if (useMailboxRoot && targetFolderName == string.Empty)
                    {
                        // In this mode the item is sent as the MapiContact built from it, and the
                        // converted message is not used.
                        GetExchangeClient().CreateContact((MapiContact)message.ToMapiMessageItem());
                    }
                    else
                    {
                        // In every other mode the converted message is appended into the folder
                        // chosen above.
                        GetExchangeClient().AppendMessage(targetFolder.Uri, mailMessage);
                    }
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        if (progressBar.Value < progressBar.Maximum)
                        {
                            progressBar.Value++;
                        }
                    }));
                }
                catch (System.Exception ex)
                {
                    if (enableLogging)
                    {
                        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                        {
                            writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527531) + mailMessage.Subject + ResourceStrings.DecodeString(2082527708) + count + ResourceStrings.DecodeString(2082527731) + ex.Message);
                        }
                    }
                }
                // Counted for failed items too, so the logged position and the demo cap both count
                // items examined, not items uploaded.
                count++;
            }
            count = 0;
            this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
            {
                progressBar.Value = 0;
            }));
        }
        catch (System.Exception)
        {
        }
    }
    /// <summary>
    /// Recursive upload of a calendar folder tree. With a null parent it picks the top target as
    /// UploadContactsFolder does, using a decoded calendar folder name. With a parent it finds or
    /// creates a folder named after this folder's display name. Items are appended, and then
    /// subfolders repeat the process under the target just chosen.
    /// </summary>
    private void UploadCalendarFolder(FolderInfo folder, string storeName, ExchangeFolderInfo parentFolder)
    {
        try
        {
            int count = 0;
            string folderName = folder.DisplayName;
            ExchangeFolderInfo targetFolder = new ExchangeFolderInfo();
            MailMessage mailMessage;
            // Only the top call comes in with a null parent; every recursive call passes the
            // target of its caller.
            if (parentFolder == null)
            {
                if (useMailboxRoot)
                {
                    if (targetFolderName == string.Empty)
                    {
                        // In this mode items land in the mailbox's own calendar, and subfolders
                        // are created beneath it.
                        targetFolder = GetExchangeClient().GetFolderInfo(GetExchangeClient().MailboxInfo.CalendarUri);
                    }
                    else
                    {
                        ExchangeFolderInfo namedFolder = new ExchangeFolderInfo();
                        ExchangeFolderInfo storeFolder = new ExchangeFolderInfo();
                        if (!GetExchangeClient().FolderExists(GetExchangeClient().MailboxInfo.RootUri, targetFolderName, out namedFolder))
                        {
                            namedFolder = GetExchangeClient().CreateFolder(GetExchangeClient().MailboxInfo.RootUri, targetFolderName);
                        }
                        if (!GetExchangeClient().FolderExists(namedFolder.Uri, storeName, out storeFolder))
                        {
                            storeFolder = GetExchangeClient().CreateFolder(namedFolder.Uri, storeName);
                        }
                        if (!GetExchangeClient().FolderExists(storeFolder.Uri, ResourceStrings.DecodeString(2082529284), out targetFolder))
                        {
                            targetFolder = GetExchangeClient().CreateFolder(storeFolder.Uri, ResourceStrings.DecodeString(2082529284));
                        }
                    }
                }
                else
                {
                    if (targetFolderName == string.Empty)
                    {
                        ExchangeFolderInfo rootFolder = GetExchangeClient().GetFolderInfo(ResourceStrings.DecodeString(2082527584));
                        if (rootFolder != null)
                        {
                            ExchangeFolderInfo storeFolder = new ExchangeFolderInfo();
                            if (!GetExchangeClient().FolderExists(rootFolder.Uri, storeName, out storeFolder))
                            {
                                storeFolder = GetExchangeClient().CreateFolder(rootFolder.Uri, storeName);
                            }
                            if (!GetExchangeClient().FolderExists(storeFolder.Uri, ResourceStrings.DecodeString(2082529284), out targetFolder))
                            {
                                targetFolder = GetExchangeClient().CreateFolder(storeFolder.Uri, ResourceStrings.DecodeString(2082529284));
                            }
                        }
                    }
                    else
                    {
                        ExchangeFolderInfo rootFolder = GetExchangeClient().GetFolderInfo(ResourceStrings.DecodeString(2082527584));
                        ExchangeFolderInfo namedFolder = new ExchangeFolderInfo();
                        ExchangeFolderInfo storeFolder = new ExchangeFolderInfo();
                        if (rootFolder != null)
                        {
                            if (!GetExchangeClient().FolderExists(rootFolder.Uri, targetFolderName, out namedFolder))
                            {
                                namedFolder = GetExchangeClient().CreateFolder(rootFolder.Uri, targetFolderName);
                            }
                            if (!GetExchangeClient().FolderExists(namedFolder.Uri, storeName, out storeFolder))
                            {
                                storeFolder = GetExchangeClient().CreateFolder(namedFolder.Uri, storeName);
                            }
                            if (!GetExchangeClient().FolderExists(storeFolder.Uri, ResourceStrings.DecodeString(2082529284), out targetFolder))
                            {
                                targetFolder = GetExchangeClient().CreateFolder(storeFolder.Uri, ResourceStrings.DecodeString(2082529284));
                            }
                        }
                    }
                }
            }
            else
            {
                // Subfolder calls use the source folder's display name, so the server tree mirrors
                // the PST's calendar subfolders.
                if (!GetExchangeClient().FolderExists(parentFolder.Uri, folderName, out targetFolder))
                {
                    targetFolder = GetExchangeClient().CreateFolder(parentFolder.Uri, folderName);
                }
            }
            this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
            {
                statusLabel.Text = ResourceStrings.DecodeString(2082527911) + folderName + ResourceStrings.DecodeString(2082527984);
            }));
            this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
            {
                progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
                progressBar.Value = 0;
                statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folderName + ResourceStrings.DecodeString(2082527984);
            }));
            mailMessage = new MailMessage();
            foreach (MapiMessage message in folder.EnumerateMapiMessages())
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    statusLabel.Text = ResourceStrings.DecodeString(2082527932) + folderName + ResourceStrings.DecodeString(2082528087) + message.Subject + ResourceStrings.DecodeString(2082527984);
                }));
                if (isDemo && count >= 25)
                {
                    break;
                }
                try
                {
                    mailMessage = message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true });
                    GetExchangeClient().AppendMessage(targetFolder.Uri, mailMessage);
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        if (progressBar.Value < progressBar.Maximum)
                        {
                            progressBar.Value++;
                        }
                    }));
                }
                catch (System.Exception ex)
                {
                    if (enableLogging)
                    {
                        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                        {
                            writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527618) + folderName + ResourceStrings.DecodeString(2082527646) + mailMessage.Subject + ResourceStrings.DecodeString(2082527708) + count + ResourceStrings.DecodeString(2082527731) + ex.Message);
                        }
                    }
                }
                count++;
            }
            count = 0;
            this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
            {
                progressBar.Value = 0;
            }));
            // Recursion passes targetFolder, so a subfolder of a subfolder ends up two levels
            // below the top target.
            if (folder.HasSubFolders)
            {
                foreach (FolderInfo subFolder in folder.EnumerateFolders())
                {
                    UploadCalendarFolder(subFolder, storeName, targetFolder);
                }
            }
        }
        catch (System.Exception)
        {
        }
    }
    /// <summary>
    /// Recursive upload for one tree node. A checked node gets a mailbox folder named by its
    /// ToolTipText under parentFolder, its items are converted by container class and appended, and
    /// its children follow under that new folder. An unchecked node only passes its children on
    /// with the same parent, so unchecked A holding checked B puts B straight under parentFolder.
    /// </summary>
    private void UploadFolderToMailbox(PersonalStorage storage, System.Windows.Forms.TreeNode node, ExchangeFolderInfo parentFolder)
    {
        if (node.Checked)
        {
            ExchangeFolderInfo targetFolder = new ExchangeFolderInfo();
            // The Tag holds a FolderInfo for this node's folder; only its EntryId is used after
            // the lookup below.
            FolderInfo folder = (FolderInfo)node.Tag;
            // Any exception in this block, such as a folder that cannot be created, skips the rest
            // of this node and all its children without a log line.
            try
            {
                int count = 0;
                string folderName = node.ToolTipText;
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    statusLabel.Text = ResourceStrings.DecodeString(2082527911) + folderName + ResourceStrings.DecodeString(2082527984);
                }));
                MailMessage mailMessage;
                if (!GetExchangeClient().FolderExists(parentFolder.Uri, folderName, out targetFolder))
                {
                    targetFolder = GetExchangeClient().CreateFolder(parentFolder.Uri, folderName);
                }
                // The folder is looked up again by EntryId in the storage opened for this run, so
                // its messages are read through that open file.
                folder = storage.GetFolderById(folder.EntryId);
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
                    progressBar.Value = 0;
                    statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folderName + ResourceStrings.DecodeString(2082527984);
                }));
                mailMessage = new MailMessage();
                foreach (MapiMessage message in folder.EnumerateMapiMessages())
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        statusLabel.Text = ResourceStrings.DecodeString(2082527932) + folderName + ResourceStrings.DecodeString(2082528087) + message.Subject + ResourceStrings.DecodeString(2082527984);
                    }));
                    if (isDemo && count >= 25)
                    {
                        break;
                    }
                    try
                    {
                        // A fresh placeholder for each item; it is replaced only when the
                        // container class matches the first decoded class.
                        MapiCalendar appointment = new MapiCalendar();
                        // Items are converted by the folder's container class: calendar, contact,
                        // journal and note items are saved into a memory stream and loaded back as
                        // a MailMessage. Any other class, including the last one tested, uses a
                        // direct conversion with ConvertAsTnef set.
                        if (folder.ContainerClass == ResourceStrings.DecodeString(2082527668))
                        {
                            appointment = (MapiCalendar)message.ToMapiMessageItem();
                            MapiCalendar calendarItem = (MapiCalendar)message.ToMapiMessageItem();
                            System.IO.MemoryStream calendarStream = new System.IO.MemoryStream();
                            calendarItem.Save(calendarStream, Aspose.Email.Mail.AppointmentSaveFormat.Msg);
                            // The stream is rewound after Save so MailMessage.Load reads from its
                            // start.
                            calendarStream.Position = 0;
                            mailMessage = MailMessage.Load(calendarStream);
                        }
                        else
                        {
                            if (folder.ContainerClass == ResourceStrings.DecodeString(2082528846))
                            {
                                MapiContact contact = (MapiContact)message.ToMapiMessageItem();
                                System.IO.MemoryStream contactStream = new System.IO.MemoryStream();
                                contact.Save(contactStream, Aspose.Email.Outlook.ContactSaveFormat.Msg);
                                contactStream.Position = 0;
                                mailMessage = MailMessage.Load(contactStream);
                            }
                            else
                            {
                                if (folder.ContainerClass == ResourceStrings.DecodeString(2082528860))
                                {
                                    MapiJournal journal = (MapiJournal)message.ToMapiMessageItem();
                                    System.IO.MemoryStream journalStream = new System.IO.MemoryStream();
                                    journal.Save(journalStream);
                                    journalStream.Position = 0;
                                    mailMessage = MailMessage.Load(journalStream);
                                }
                                else
                                {
                                    if (folder.ContainerClass == ResourceStrings.DecodeString(2082528874))
                                    {
                                        MapiNote note = (MapiNote)message.ToMapiMessageItem();
                                        System.IO.MemoryStream noteStream = new System.IO.MemoryStream();
                                        note.Save(noteStream, Aspose.Email.Outlook.NoteSaveFormat.Msg);
                                        noteStream.Position = 0;
                                        mailMessage = MailMessage.Load(noteStream);
                                    }
                                    else
                                    {
                                        if (folder.ContainerClass == ResourceStrings.DecodeString(2082528773))
                                        {
                                            mailMessage = message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true });
                                        }
                                        else
                                        {
                                            mailMessage = message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true });
                                        }
                                    }
                                }
                            }
                        }
                        // For the container class tested here the date filter checks the
                        // appointment's EndDate; every other class checks the converted message's
                        // Date.
                        if (folder.ContainerClass == ResourceStrings.DecodeString(2082528790))
                        {
                            if (useDateFilter)
                            {
                                // Both bounds compare whole days: with startDate at 18:00 on one
                                // day and endDate at 09:00 on a later day, an item at 23:00 on
                                // that later day still passes, and so does one at 00:30 on the
                                // first day.
                                if (appointment.EndDate.Date >= startDate.Date && appointment.EndDate.Date <= endDate.Date)
                                {
                                    GetExchangeClient().AppendMessage(targetFolder.Uri, mailMessage);
                                }
                            }
                            else
                            {
                                GetExchangeClient().AppendMessage(targetFolder.Uri, mailMessage);
                            }
                        }
                        else
                        {
                            if (useDateFilter)
                            {
                                if (mailMessage.Date.Date >= startDate.Date && mailMessage.Date.Date <= endDate.Date)
                                {
                                    GetExchangeClient().AppendMessage(targetFolder.Uri, mailMessage);
                                }
                            }
                            else
                            {
                                GetExchangeClient().AppendMessage(targetFolder.Uri, mailMessage);
                            }
                        }
                        // Progress advances for every item handled, including ones the date filter
                        // leaves out.
                        this.Invoke(new System.Windows.Forms.MethodInvoker(IncrementMailboxProgress));
                    }
                    catch (System.Exception ex)
                    {
                        if (enableLogging)
                        {
                            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                            {
                                writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527618) + folderName + ResourceStrings.DecodeString(2082527646) + mailMessage.Subject + ResourceStrings.DecodeString(2082527708) + count + ResourceStrings.DecodeString(2082527731) + ex.Message);
                            }
                        }
                    }
                    count++;
                }
                count = 0;
                this.Invoke(new System.Windows.Forms.MethodInvoker(ResetMailboxProgress));
                // Children are visited only after this folder's items are done, and only when the
                // node's subtree has something checked.
                if (node.Nodes.Count > 0)
                {
                    hasCheckedNode = false;
                    FindCheckedNode(node);
                    if (hasCheckedNode)
                    {
                        foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                        {
                            // Children of a checked node go under the folder just found or created
                            // for it.
                            UploadFolderToMailbox(storage, childNode, targetFolder);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        else
        {
            if (node.Nodes.Count > 0)
            {
                hasCheckedNode = false;
                FindCheckedNode(node);
                if (hasCheckedNode)
                {
                    foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                    {
                        // An unchecked node passes its children the same parent it was given.
                        UploadFolderToMailbox(storage, childNode, parentFolder);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Places a store's folder when uploading to the mailbox root. Contacts and calendar folders go
    /// to the mailbox's own contacts and calendar, and the method returns without visiting
    /// children. Some names and container classes map onto well-known mailbox folders; anything
    /// else is found or created under parentFolder. Items are appended with the date filter, then
    /// children go through UploadFolderToMailbox.
    /// </summary>
    private void UploadFolderToMailboxRoot(PersonalStorage storage, System.Windows.Forms.TreeNode node, ExchangeFolderInfo parentFolder)
    {
        ExchangeFolderInfo targetFolder = new ExchangeFolderInfo();
        FolderInfo folder = (FolderInfo)node.Tag;
        // Errors outside the per-item and folder-resolution handlers end this node without a log
        // line.
        try
        {
            if (node.Checked)
            {
                int count = 0;
                string folderName = node.ToolTipText;
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    statusLabel.Text = ResourceStrings.DecodeString(2082527911) + folderName + ResourceStrings.DecodeString(2082527984);
                }));
                MailMessage mailMessage;
                try
                {
                    // The lookup by EntryId sits in the inner try, so a folder missing from the
                    // opened store is logged and skipped like a folder that cannot be placed.
                    folder = storage.GetFolderById(folder.EntryId);
                    if (folder.ContainerClass == ResourceStrings.DecodeString(2082528846))
                    {
                        UploadContacts(GetExchangeClient(), folder);
                        // The return skips this folder's tree children; UploadContacts walks the
                        // PST subfolders on its own.
                        return;
                    }
                    else
                    {
                        if (folder.ContainerClass == ResourceStrings.DecodeString(2082527668))
                        {
                            UploadAppointments(GetExchangeClient(), folder);
                            return;
                        }
                        else
                        {
                            // Tested on the node's ToolTipText with Contains, after the two
                            // container-class tests, so contacts and calendar folders never reach
                            // it.
                            if (folderName.Contains(ResourceStrings.DecodeString(2082529318)))
                            {
                                UploadCalendarSubfolderItems(GetExchangeClient(), folder);
                                return;
                            }
                            else
                            {
                                if (folderName == ResourceStrings.DecodeString(2082528815))
                                {
                                    // The first decoded name maps onto the mailbox Inbox only when
                                    // the parent's Uri equals the mailbox RootUri; under any other
                                    // parent it becomes an ordinary folder of that name.
                                    if (parentFolder.Uri == GetExchangeClient().MailboxInfo.RootUri)
                                    {
                                        targetFolder = GetExchangeClient().GetFolderInfo(GetExchangeClient().MailboxInfo.InboxUri);
                                    }
                                    else
                                    {
                                        if (!GetExchangeClient().FolderExists(parentFolder.Uri, folderName, out targetFolder))
                                        {
                                            targetFolder = GetExchangeClient().CreateFolder(parentFolder.Uri, folderName);
                                        }
                                    }
                                }
                                else
                                {
                                    if (folderName == ResourceStrings.DecodeString(2082528819))
                                    {
                                        // Unlike the Inbox case, these exact names map to the
                                        // mailbox's Drafts, Outbox, Sent Items, Junk and Deleted
                                        // Items folders whatever parentFolder is.
                                        targetFolder = GetExchangeClient().GetFolderInfo(GetExchangeClient().MailboxInfo.DraftsUri);
                                    }
                                    else
                                    {
                                        if (folderName == ResourceStrings.DecodeString(2082528966))
                                        {
                                            targetFolder = GetExchangeClient().GetFolderInfo(GetExchangeClient().MailboxInfo.OutboxUri);
                                        }
                                        else
                                        {
                                            if (folderName == ResourceStrings.DecodeString(2082528969))
                                            {
                                                targetFolder = GetExchangeClient().GetFolderInfo(GetExchangeClient().MailboxInfo.SentItemsUri);
                                            }
                                            else
                                            {
                                                if (folderName == ResourceStrings.DecodeString(2082528984))
                                                {
                                                    targetFolder = GetExchangeClient().GetFolderInfo(GetExchangeClient().MailboxInfo.JunkeMailsUri);
                                                }
                                                else
                                                {
                                                    if (folderName == ResourceStrings.DecodeString(2082529014))
                                                    {
                                                        targetFolder = GetExchangeClient().GetFolderInfo(GetExchangeClient().MailboxInfo.DeletedItemsUri);
                                                    }
                                                    else
                                                    {
                                                        // Container classes, not names, select Notes, Tasks
                                                        // and Journal, and only after every name test has
                                                        // failed.
                                                        if (folder.ContainerClass == ResourceStrings.DecodeString(2082528874))
                                                        {
                                                            targetFolder = GetExchangeClient().GetFolderInfo(GetExchangeClient().MailboxInfo.NotesUri);
                                                        }
                                                        else
                                                        {
                                                            if (folder.ContainerClass == ResourceStrings.DecodeString(2082528773))
                                                            {
                                                                targetFolder = GetExchangeClient().GetFolderInfo(GetExchangeClient().MailboxInfo.TasksUri);
                                                            }
                                                            else
                                                            {
                                                                if (folder.ContainerClass == ResourceStrings.DecodeString(2082528860))
                                                                {
                                                                    targetFolder = GetExchangeClient().GetFolderInfo(GetExchangeClient().MailboxInfo.JournalUri);
                                                                }
                                                                else
                                                                {
                                                                    // A parent with a null Uri falls back to the mailbox
                                                                    // root as the parent.
                                                                    if (parentFolder.Uri == null)
                                                                    {
                                                                        // FolderExists is called twice: first to test, then
                                                                        // with the out argument to fetch the existing
                                                                        // folder.
                                                                        if (GetExchangeClient().FolderExists(GetExchangeClient().MailboxInfo.RootUri, folderName))
                                                                        {
                                                                            GetExchangeClient().FolderExists(GetExchangeClient().MailboxInfo.RootUri, folderName, out targetFolder);
                                                                        }
                                                                        else
                                                                        {
                                                                            targetFolder = GetExchangeClient().CreateFolder(GetExchangeClient().MailboxInfo.RootUri, folderName);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (GetExchangeClient().FolderExists(parentFolder.Uri, folderName))
                                                                        {
                                                                            GetExchangeClient().FolderExists(parentFolder.Uri, folderName, out targetFolder);
                                                                        }
                                                                        else
                                                                        {
                                                                            targetFolder = GetExchangeClient().CreateFolder(parentFolder.Uri, folderName);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Without its mailbox folder, none of this folder's items or children can be
                    // placed: the cause is logged and the folder is skipped.
                    if (enableLogging)
                    {
                        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                        {
                            writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527618) + folderName + ResourceStrings.DecodeString(2082527731) + ex.Message);
                        }
                    }
                    return;
                }
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
                    progressBar.Value = 0;
                    statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folderName + ResourceStrings.DecodeString(2082527984);
                }));
                mailMessage = new MailMessage();
                foreach (MapiMessage message in folder.EnumerateMapiMessages())
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        statusLabel.Text = ResourceStrings.DecodeString(2082527932) + folderName + ResourceStrings.DecodeString(2082528087) + message.Subject + ResourceStrings.DecodeString(2082527984);
                    }));
                    if (isDemo && count >= 25)
                    {
                        break;
                    }
                    try
                    {
                        mailMessage = message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true });
                        if (useDateFilter)
                        {
                            if (mailMessage.Date.Date >= startDate.Date && mailMessage.Date.Date <= endDate.Date)
                            {
                                GetExchangeClient().AppendMessage(targetFolder.Uri, mailMessage);
                            }
                        }
                        else
                        {
                            GetExchangeClient().AppendMessage(targetFolder.Uri, mailMessage);
                        }
                        this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                        {
                            if (progressBar.Value < progressBar.Maximum)
                            {
                                progressBar.Value++;
                            }
                        }));
                    }
                    catch (System.Exception ex)
                    {
                        if (enableLogging)
                        {
                            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                            {
                                writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527618) + folderName + ResourceStrings.DecodeString(2082527646) + mailMessage.Subject + ResourceStrings.DecodeString(2082527708) + count + ResourceStrings.DecodeString(2082527731) + ex.Message);
                            }
                        }
                    }
                    count++;
                }
                count = 0;
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    progressBar.Value = 0;
                }));
                if (node.Nodes.Count > 0)
                {
                    hasCheckedNode = false;
                    FindCheckedNode(node);
                    if (hasCheckedNode)
                    {
                        foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                        {
                            // Only this level uses the well-known mapping; children go through
                            // UploadFolderToMailbox, which finds or creates folders by name alone.
                            UploadFolderToMailbox(storage, childNode, targetFolder);
                        }
                    }
                }
            }
            else
            {
                if (node.Nodes.Count > 0)
                {
                    hasCheckedNode = false;
                    FindCheckedNode(node);
                    if (hasCheckedNode)
                    {
                        foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                        {
                            // An unchecked store node hands its children straight to
                            // UploadFolderToMailbox, so those top-level folders are placed by name
                            // and not mapped onto the mailbox's special folders.
                            UploadFolderToMailbox(storage, childNode, parentFolder);
                        }
                    }
                }
            }
        }
        catch (System.Exception)
        {
        }
    }
    /// <summary>
    /// Saves each contact of a folder as a vCard file in a subdirectory of directory, named from
    /// the contact's display name cleaned by ToFileNamePart. Used by ExportFolderToFiles and
    /// ExportFolderToMboxFiles for contacts-named folders.
    /// </summary>
    private void SaveContactsAsVCards(FolderInfo folder, string directory)
    {
        int count = 0;
        // The decoded suffix makes a subdirectory of the given directory, created when missing.
        directory = directory + ResourceStrings.DecodeString(2082528926);
        System.IO.Directory.CreateDirectory(directory);
        this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
        {
            progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
            progressBar.Value = 0;
            statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folder.DisplayName + ResourceStrings.DecodeString(2082527984);
        }));
        // An empty folder skips the loop; the directory and the progress setup still happen.
        if (folder.ContentCount > 0)
        {
            foreach (MapiMessage message in folder.EnumerateMapiMessages())
            {
                try
                {
                    // The demo cap is checked inside the try, and count rises only after a
                    // successful save, so contacts that fail don't count toward the 25.
                    if (isDemo && count >= 25)
                    {
                        break;
                    }
                    // The cast throws for an item that is not a contact; the catch skips it with
                    // no log line and no progress step.
                    MapiContact contact = (MapiContact)message.ToMapiMessageItem();
                    contact.Save(directory + ResourceStrings.DecodeString(2082528044) + ToFileNamePart(contact.NameInfo.DisplayName) + ResourceStrings.DecodeString(2082528941), Aspose.Email.Outlook.ContactSaveFormat.VCard);
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        if (progressBar.Value < progressBar.Maximum)
                        {
                            progressBar.Value++;
                        }
                    }));
                    count++;
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
    /// <summary>
    /// Writes the same output as SaveContactsAsVCards; RunExport's vCard format calls this one for
    /// each store's predefined Contacts folder.
    /// </summary>
    private void SaveContactFolderAsVCards(FolderInfo folder, string directory)
    {
        int count = 0;
        directory = directory + ResourceStrings.DecodeString(2082528926);
        System.IO.Directory.CreateDirectory(directory);
        this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
        {
            progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
            progressBar.Value = 0;
            statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folder.DisplayName + ResourceStrings.DecodeString(2082527984);
        }));
        if (folder.ContentCount > 0)
        {
            foreach (MapiMessage message in folder.EnumerateMapiMessages())
            {
                try
                {
                    if (isDemo && count >= 25)
                    {
                        break;
                    }
                    MapiContact contact = (MapiContact)message.ToMapiMessageItem();
                    contact.Save(directory + ResourceStrings.DecodeString(2082528044) + ToFileNamePart(contact.NameInfo.DisplayName) + ResourceStrings.DecodeString(2082528941), Aspose.Email.Outlook.ContactSaveFormat.VCard);
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        if (progressBar.Value < progressBar.Maximum)
                        {
                            progressBar.Value++;
                        }
                    }));
                    count++;
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
    /// <summary>
    /// Writes one CSV per contacts folder: a decoded header line, then one line per contact with
    /// its fields joined by a decoded separator. The text is built in memory and written once the
    /// loop ends, so an empty folder writes nothing.
    /// </summary>
    private void ExportContactsToCsv(FolderInfo folder, string directory)
    {
        int count = 0;
        this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
        {
            progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
            progressBar.Value = 0;
            statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folder.DisplayName + ResourceStrings.DecodeString(2082527984);
        }));
        if (folder.ContentCount > 0)
        {
            // The builder starts with the decoded header, and AppendLine ends that header line.
            System.Text.StringBuilder csvBuilder = new System.Text.StringBuilder(ResourceStrings.DecodeString(2082528946));
            csvBuilder.AppendLine();
            foreach (MapiMessage message in folder.EnumerateMapiMessages())
            {
                try
                {
                    if (isDemo && count >= 25)
                    {
                        break;
                    }
                    MapiContact contact = (MapiContact)message.ToMapiMessageItem();
                    // The separator is decoded again for each contact.
                    string separator = ResourceStrings.DecodeString(2082528551);
                    // An unset birthday, whose date equals the date of DateTime.MinValue, becomes
                    // an empty field; any other birthday is written in the current culture's short
                    // date form.
                    string birthday = contact.Events.Birthday.Date != System.DateTime.MinValue.Date ? contact.Events.Birthday.Date.ToShortDateString() : string.Empty;
                    // Null strings concatenate as empty, so a missing value leaves an empty field
                    // between two separators. An exception from any property drops the whole
                    // contact, as the catch adds no line.
                    string line = contact.NameInfo.GivenName + separator + contact.NameInfo.MiddleName + separator + contact.NameInfo.Surname + separator + contact.ProfessionalInfo.Title + separator + contact.NameInfo.Initials + separator
                        + contact.PersonalInfo.BusinessHomePage + separator + contact.PersonalInfo.Gender + separator + birthday + separator + contact.Events.WeddingAnniversary.Date + separator
                        + contact.ProfessionalInfo.OfficeLocation + separator + contact.PersonalInfo.Language + separator + contact.PersonalInfo.FreeBusyLocation + separator + contact.Body + separator
                        + contact.ElectronicAddresses.Email1.EmailAddress + separator + contact.ElectronicAddresses.Email2.EmailAddress + separator + contact.ElectronicAddresses.Email3.EmailAddress + separator
                        + contact.Telephones.PrimaryTelephoneNumber + separator + contact.Telephones.HomeTelephoneNumber + separator + contact.Telephones.Home2TelephoneNumber + separator
                        + contact.Telephones.MobileTelephoneNumber + separator + contact.Telephones.PagerTelephoneNumber + separator + contact.ElectronicAddresses.BusinessFax.FaxNumber + separator
                        + contact.PhysicalAddresses.HomeAddress.Address + separator + contact.PhysicalAddresses.HomeAddress.Street + separator + contact.PhysicalAddresses.HomeAddress.PostOfficeBox + separator
                        + contact.PhysicalAddresses.HomeAddress.City + separator + contact.PhysicalAddresses.HomeAddress.StateOrProvince + separator + contact.PhysicalAddresses.HomeAddress.PostalCode + separator
                        + contact.PhysicalAddresses.HomeAddress.CountryCode + separator + contact.PersonalInfo.SpouseName + separator + contact.PersonalInfo.Children + separator
                        + contact.ProfessionalInfo.ManagerName + separator + contact.ProfessionalInfo.Assistant + separator + contact.PersonalInfo.ReferredByName + separator
                        + contact.Telephones.CompanyMainTelephoneNumber + separator + contact.Telephones.BusinessTelephoneNumber + separator + contact.Telephones.Business2TelephoneNumber + separator
                        + contact.ElectronicAddresses.BusinessFax.FaxNumber + separator + contact.Telephones.AssistantTelephoneNumber + separator + contact.Companies + separator
                        + contact.ProfessionalInfo.Title + separator + contact.ProfessionalInfo.DepartmentName + separator + contact.ProfessionalInfo.OfficeLocation + separator
                        + contact.PersonalInfo.OrganizationalIdNumber + separator + contact.ProfessionalInfo.Profession + separator + contact.PersonalInfo.Account + separator
                        + contact.PhysicalAddresses.WorkAddress.Address + separator + contact.PhysicalAddresses.WorkAddress.Street + separator + contact.PhysicalAddresses.WorkAddress.PostOfficeBox + separator
                        + contact.PhysicalAddresses.WorkAddress.City + separator + contact.PhysicalAddresses.WorkAddress.StateOrProvince + separator + contact.PhysicalAddresses.WorkAddress.PostalCode + separator
                        + contact.PhysicalAddresses.WorkAddress.Country + separator + contact.Telephones.OtherTelephoneNumber + separator
                        + contact.PhysicalAddresses.OtherAddress.Address + separator + contact.PhysicalAddresses.OtherAddress.Street + separator + contact.PhysicalAddresses.OtherAddress.PostOfficeBox + separator
                        + contact.PhysicalAddresses.OtherAddress.City + separator + contact.PhysicalAddresses.OtherAddress.StateOrProvince + separator + contact.PhysicalAddresses.OtherAddress.PostalCode + separator
                        + contact.PhysicalAddresses.OtherAddress.Country + separator + contact.Telephones.CallbackTelephoneNumber + separator + contact.Telephones.CarTelephoneNumber + separator
                        + contact.Telephones.IsdnNumber + separator + contact.Telephones.TtyTddPhoneNumber + separator + contact.Telephones.TelexNumber + separator
                        + contact.OtherFields.UserField1 + separator + contact.OtherFields.UserField2 + separator + contact.OtherFields.UserField3 + separator + contact.OtherFields.UserField4 + separator
                        + contact.Mileage + separator + contact.PersonalInfo.Hobbies + separator + contact.Billing + separator + contact.Sensitivity + separator + contact.Categories;
                    // Two decoded substrings are removed from each contact line before it is
                    // added; the header line skips this step.
                    csvBuilder.AppendLine(line.Replace(ResourceStrings.DecodeString(2082528559), string.Empty).Replace(ResourceStrings.DecodeString(2082528562), string.Empty));
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        if (progressBar.Value < progressBar.Maximum)
                        {
                            progressBar.Value++;
                        }
                    }));
                    count++;
                }
                catch (System.Exception)
                {
                }
            }
            // AppendAllText creates the file when missing and otherwise writes after its end, so
            // exporting twice into one directory leaves two headers and both sets of rows in that
            // file.
            System.IO.File.AppendAllText(directory + ResourceStrings.DecodeString(2082528569), csvBuilder.ToString());
        }
    }
    /// <summary>
    /// Saves each calendar item of a folder as an ICS file in a subdirectory of directory with a
    /// decoded suffix, naming each file after its subject. Used by the ICS format,
    /// ExportFolderToFiles and ExportFolderToMboxFiles.
    /// </summary>
    private void SaveAppointments(FolderInfo folder, string directory)
    {
        int count = 0;
        // The subdirectory is created when missing, even for a folder with no items.
        directory = directory + ResourceStrings.DecodeString(2082528725);
        System.IO.Directory.CreateDirectory(directory);
        this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
        {
            progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
            progressBar.Value = 0;
            statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folder.DisplayName + ResourceStrings.DecodeString(2082527984);
        }));
        if (folder.ContentCount > 0)
        {
            foreach (MapiMessage message in folder.EnumerateMapiMessages())
            {
                try
                {
                    if (isDemo && count >= 25)
                    {
                        break;
                    }
                    MapiCalendar appointment = (MapiCalendar)message.ToMapiMessageItem();
                    string fileName = appointment.Subject;
                    // A null or empty subject gets a decoded default name; otherwise each listed
                    // character becomes '-', so 'Q1/Q2: plan' becomes 'Q1-Q2- plan'.
                    if (fileName == string.Empty || fileName == null)
                    {
                        fileName = ResourceStrings.DecodeString(2082530789);
                    }
                    else
                    {
                        foreach (char invalidChar in invalidFileNameChars)
                        {
                            fileName = fileName.Replace(invalidChar, '-');
                        }
                    }
                    // GetUniqueFileName picks a numbered variant when the path is taken, so
                    // meetings with the same subject don't overwrite each other.
                    appointment.Save(GetUniqueFileName(directory + ResourceStrings.DecodeString(2082528044) + fileName + ResourceStrings.DecodeString(2082536180), ResourceStrings.DecodeString(2082536180)), Aspose.Email.Mail.AppointmentSaveFormat.Ics);
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        if (progressBar.Value < progressBar.Maximum)
                        {
                            progressBar.Value++;
                        }
                    }));
                    count++;
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
    /// <summary>
    /// Recursive copy of one node's folder into outputStorage. A checked node gets a target, either
    /// a special folder of the output PST chosen by name or a subfolder of parentFolder. Its
    /// messages are added with the date filter, and its children follow under that target. An
    /// unchecked node passes its children on with the same parent, flattening unchecked levels.
    /// </summary>
    private void CopyFolderToPst(PersonalStorage storage, System.Windows.Forms.TreeNode node, FolderInfo parentFolder)
    {
        if (node.Checked)
        {
            FolderInfo targetFolder = new FolderInfo();
            // Taken from the Tag; it is replaced by the lookup by EntryId below before its
            // messages are read.
            FolderInfo sourceFolder = (FolderInfo)node.Tag;
            try
            {
                int count = 0;
                string folderName = node.ToolTipText;
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    statusLabel.Text = ResourceStrings.DecodeString(2082527911) + folderName + ResourceStrings.DecodeString(2082527984);
                }));
                // The tests run in order: exact-name matches come before the Contains checks, so a
                // name that passes an earlier test never reaches a later one. For example, a name
                // matched exactly is never tested with Contains.
                if (folderName == ResourceStrings.DecodeString(2082528898))
                {
                    // The first decoded name is fetched as an existing folder under the output
                    // root, not under parentFolder.
                    targetFolder = outputStorage.RootFolder.GetSubFolder(folderName);
                }
                else
                {
                    // Either of two exact names maps to an Appointments-type folder named with the
                    // first of them.
                    if (folderName == ResourceStrings.DecodeString(2082529284) || folderName == ResourceStrings.DecodeString(2082528740))
                    {
                        targetFolder = outputStorage.CreatePredefinedFolder(ResourceStrings.DecodeString(2082529284), Aspose.Email.Outlook.Pst.StandardIpmFolder.Appointments);
                    }
                    else
                    {
                        // A third exact name gets an Appointments-type folder under that same
                        // name.
                        if (folderName == ResourceStrings.DecodeString(2082529318))
                        {
                            targetFolder = outputStorage.CreatePredefinedFolder(ResourceStrings.DecodeString(2082529318), Aspose.Email.Outlook.Pst.StandardIpmFolder.Appointments);
                        }
                        else
                        {
                            // Names containing this decoded text keep their own name as an
                            // Appointments-type folder.
                            if (folderName.Contains(ResourceStrings.DecodeString(2082529301)))
                            {
                                targetFolder = outputStorage.CreatePredefinedFolder(folderName, Aspose.Email.Outlook.Pst.StandardIpmFolder.Appointments);
                            }
                            else
                            {
                                // Names containing the next four decoded texts map to Contacts,
                                // Journal, Notes or Tasks folders of the output PST with fixed
                                // decoded names.
                                if (folderName.Contains(ResourceStrings.DecodeString(2082530067)))
                                {
                                    targetFolder = outputStorage.CreatePredefinedFolder(ResourceStrings.DecodeString(2082530067), Aspose.Email.Outlook.Pst.StandardIpmFolder.Contacts);
                                }
                                else
                                {
                                    if (folderName.Contains(ResourceStrings.DecodeString(2082529455)))
                                    {
                                        targetFolder = outputStorage.CreatePredefinedFolder(ResourceStrings.DecodeString(2082529455), Aspose.Email.Outlook.Pst.StandardIpmFolder.Journal);
                                    }
                                    else
                                    {
                                        if (folderName.Contains(ResourceStrings.DecodeString(2082529513)))
                                        {
                                            targetFolder = outputStorage.CreatePredefinedFolder(ResourceStrings.DecodeString(2082529513), Aspose.Email.Outlook.Pst.StandardIpmFolder.Notes);
                                        }
                                        else
                                        {
                                            if (folderName.Contains(ResourceStrings.DecodeString(2082529639)))
                                            {
                                                targetFolder = outputStorage.CreatePredefinedFolder(ResourceStrings.DecodeString(2082529639), Aspose.Email.Outlook.Pst.StandardIpmFolder.Tasks);
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    // AddSubFolder is tried first; if it throws, the
                                                    // existing subfolder of that name under parentFolder
                                                    // is used instead.
                                                    targetFolder = parentFolder.AddSubFolder(folderName);
                                                }
                                                catch (System.Exception)
                                                {
                                                    targetFolder = parentFolder.GetSubFolder(folderName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    progressBar.Maximum = isDemo && sourceFolder.ContentCount > 25 ? 25 : sourceFolder.ContentCount;
                    progressBar.Value = 0;
                    statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folderName + ResourceStrings.DecodeString(2082527984);
                }));
                // The folder is fetched again by EntryId from the source storage opened for this
                // store, and its messages are read through that storage.
                sourceFolder = storage.GetFolderById(sourceFolder.EntryId);
                foreach (MapiMessage message in sourceFolder.EnumerateMapiMessages())
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        statusLabel.Text = ResourceStrings.DecodeString(2082527932) + folderName + ResourceStrings.DecodeString(2082528087) + message.Subject + ResourceStrings.DecodeString(2082527984);
                    }));
                    if (isDemo && count >= 25)
                    {
                        break;
                    }
                    try
                    {
                        if (useDateFilter)
                        {
                            // Both bounds compare whole days of DeliveryTime, so every time of day
                            // on the first and last day is included.
                            if (message.DeliveryTime.Date >= startDate.Date && message.DeliveryTime.Date <= endDate.Date)
                            {
                                targetFolder.AddMessage(message);
                            }
                        }
                        else
                        {
                            targetFolder.AddMessage(message);
                        }
                        // Advances for filtered-out items too, so the bar counts items examined.
                        this.Invoke(new System.Windows.Forms.MethodInvoker(IncrementPstProgress));
                    }
                    catch (System.Exception ex)
                    {
                        if (enableLogging)
                        {
                            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                            {
                                writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527618) + folderName + ResourceStrings.DecodeString(2082527646) + message.Subject + ResourceStrings.DecodeString(2082527708) + count + ResourceStrings.DecodeString(2082527731) + ex.Message);
                            }
                        }
                    }
                    count++;
                }
                count = 0;
                this.Invoke(new System.Windows.Forms.MethodInvoker(ResetPstProgress));
                if (node.Nodes.Count > 0)
                {
                    hasCheckedNode = false;
                    FindCheckedNode(node);
                    if (hasCheckedNode)
                    {
                        foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                        {
                            // Children of a checked node are copied into its target, so checked
                            // subfolders of a special folder nest inside that special folder.
                            CopyFolderToPst(storage, childNode, targetFolder);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        else
        {
            if (node.Nodes.Count > 0)
            {
                hasCheckedNode = false;
                FindCheckedNode(node);
                if (hasCheckedNode)
                {
                    foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                    {
                        // An unchecked node creates nothing; its checked descendants land under
                        // parentFolder.
                        CopyFolderToPst(storage, childNode, parentFolder);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Recursive per-message file export. A checked node becomes a directory named from its
    /// ToolTipText under directory. Calendar-named folders go to ICS and contacts-named folders to
    /// vCards, while every other folder saves each message through SaveMessage with the date
    /// filter. Children of a checked node nest under its directory; an unchecked node's children go
    /// into the same directory.
    /// </summary>
    private void ExportFolderToFiles(PersonalStorage storage, System.Windows.Forms.TreeNode node, string directory)
    {
        if (node.Checked)
        {
            string folderName = node.ToolTipText;
            // Directory for this folder: directory, a decoded separator, and the ToolTipText
            // cleaned by ToFileNamePart.
            string folderPath = directory + ResourceStrings.DecodeString(2082528044) + ToFileNamePart(folderName);
            FolderInfo folder = (FolderInfo)node.Tag;
            try
            {
                int count = 0;
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    statusLabel.Text = ResourceStrings.DecodeString(2082527911) + folderName + ResourceStrings.DecodeString(2082527984);
                }));
                // Created even when the content goes to ICS or vCards, which then add their own
                // decoded subdirectory inside it.
                System.IO.Directory.CreateDirectory(folderPath);
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
                    progressBar.Value = 0;
                    statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folderName + ResourceStrings.DecodeString(2082527984);
                }));
                folder = storage.GetFolderById(folder.EntryId);
                // Tests run in order: two exact calendar names, a third exact name, a Contains
                // test, then a Contains test for contacts. The first match wins.
                if (folderName == ResourceStrings.DecodeString(2082529284) || folderName == ResourceStrings.DecodeString(2082528740))
                {
                    // SaveAppointments and SaveContactsAsVCards do not apply the date filter.
                    SaveAppointments(folder, folderPath);
                }
                else
                {
                    if (folderName == ResourceStrings.DecodeString(2082529318))
                    {
                        SaveAppointments(folder, folderPath);
                    }
                    else
                    {
                        if (folderName.Contains(ResourceStrings.DecodeString(2082529301)))
                        {
                            SaveAppointments(folder, folderPath);
                        }
                        else
                        {
                            if (folderName.Contains(ResourceStrings.DecodeString(2082530067)))
                            {
                                SaveContactsAsVCards(folder, folderPath);
                            }
                            else
                            {
                                // The general case: each message is saved as its own file when it
                                // passes the date filter.
                                foreach (MapiMessage message in folder.EnumerateMapiMessages())
                                {
                                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                                    {
                                        statusLabel.Text = ResourceStrings.DecodeString(2082527932) + folderName + ResourceStrings.DecodeString(2082528087) + message.Subject + ResourceStrings.DecodeString(2082527984);
                                    }));
                                    if (isDemo && count >= 25)
                                    {
                                        break;
                                    }
                                    try
                                    {
                                        if (useDateFilter)
                                        {
                                            if (message.DeliveryTime.Date >= startDate.Date && message.DeliveryTime.Date <= endDate.Date)
                                            {
                                                SaveMessage(message, folderPath);
                                            }
                                        }
                                        else
                                        {
                                            SaveMessage(message, folderPath);
                                        }
                                        this.Invoke(new System.Windows.Forms.MethodInvoker(IncrementFileProgress));
                                    }
                                    catch (System.Exception ex)
                                    {
                                        if (enableLogging)
                                        {
                                            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                                            {
                                                writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527618) + folderName + ResourceStrings.DecodeString(2082527646) + message.Subject + ResourceStrings.DecodeString(2082527708) + count + ResourceStrings.DecodeString(2082527731) + ex.Message);
                                            }
                                        }
                                    }
                                    count++;
                                }
                            }
                        }
                    }
                }
                // The progress reset and the recursion run after every branch, so children of
                // calendar and contacts folders are exported too.
                count = 0;
                this.Invoke(new System.Windows.Forms.MethodInvoker(ResetFileProgress));
                if (node.Nodes.Count > 0)
                {
                    hasCheckedNode = false;
                    FindCheckedNode(node);
                    if (hasCheckedNode)
                    {
                        foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                        {
                            // Children nest in this folder's directory.
                            ExportFolderToFiles(storage, childNode, folderPath);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        else
        {
            if (node.Nodes.Count > 0)
            {
                hasCheckedNode = false;
                FindCheckedNode(node);
                if (hasCheckedNode)
                {
                    foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                    {
                        // An unchecked folder gets no directory; its checked descendants are
                        // placed in directory itself.
                        ExportFolderToFiles(storage, childNode, directory);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Writes each message of every checked folder in the node's subtree into the one mbox writer
    /// passed in, so the folder hierarchy is not kept in the output. Unchecked nodes only pass
    /// through to their children.
    /// </summary>
    private void WriteFolderToMbox(PersonalStorage storage, System.Windows.Forms.TreeNode node, MboxrdStorageWriter mboxWriter)
    {
        if (node.Checked)
        {
            string folderName = node.ToolTipText;
            FolderInfo folder = (FolderInfo)node.Tag;
            try
            {
                int count = 0;
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    statusLabel.Text = ResourceStrings.DecodeString(2082527911) + folderName + ResourceStrings.DecodeString(2082527984);
                }));
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
                    progressBar.Value = 0;
                    statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folderName + ResourceStrings.DecodeString(2082527984);
                }));
                // The folder is fetched again by EntryId from the open source storage before its
                // messages are read.
                folder = storage.GetFolderById(folder.EntryId);
                foreach (MapiMessage message in folder.EnumerateMapiMessages())
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        statusLabel.Text = ResourceStrings.DecodeString(2082527932) + folderName + ResourceStrings.DecodeString(2082528087) + message.Subject + ResourceStrings.DecodeString(2082527984);
                    }));
                    if (isDemo && count >= 25)
                    {
                        break;
                    }
                    try
                    {
                        if (useDateFilter)
                        {
                            if (message.DeliveryTime.Date >= startDate.Date && message.DeliveryTime.Date <= endDate.Date)
                            {
                                // Each MapiMessage is converted to a MailMessage before it is
                                // written to the mbox file.
                                mboxWriter.WriteMessage(message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true }));
                            }
                        }
                        else
                        {
                            mboxWriter.WriteMessage(message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true }));
                        }
                        this.Invoke(new System.Windows.Forms.MethodInvoker(IncrementMboxProgress));
                    }
                    catch (System.Exception ex)
                    {
                        if (enableLogging)
                        {
                            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                            {
                                writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527618) + folderName + ResourceStrings.DecodeString(2082527646) + message.Subject + ResourceStrings.DecodeString(2082527708) + count + ResourceStrings.DecodeString(2082527731) + ex.Message);
                            }
                        }
                    }
                    count++;
                }
                count = 0;
                this.Invoke(new System.Windows.Forms.MethodInvoker(ResetMboxProgress));
                // Children write into the same writer, so their messages follow this folder's in
                // the one file.
                if (node.Nodes.Count > 0)
                {
                    hasCheckedNode = false;
                    FindCheckedNode(node);
                    if (hasCheckedNode)
                    {
                        foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                        {
                            WriteFolderToMbox(storage, childNode, mboxWriter);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        else
        {
            if (node.Nodes.Count > 0)
            {
                hasCheckedNode = false;
                FindCheckedNode(node);
                if (hasCheckedNode)
                {
                    foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                    {
                        WriteFolderToMbox(storage, childNode, mboxWriter);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Writes one mbox file per checked folder, named from its ToolTipText. Contacts- and
    /// calendar-named folders are saved as vCards or ICS instead, and folders whose names contain
    /// any of three decoded texts are skipped. Children go into a subdirectory named after the
    /// folder plus a decoded suffix, created even for an unchecked folder that has a checked
    /// descendant.
    /// </summary>
    private void ExportFolderToMboxFiles(PersonalStorage storage, System.Windows.Forms.TreeNode node, string directory)
    {
        if (node.Checked)
        {
            string folderName = node.ToolTipText;
            FolderInfo folder = (FolderInfo)node.Tag;
            folder = storage.GetFolderById(folder.EntryId);
            // Branch order: contacts text first, then calendar text, then the three skipped texts,
            // then mbox; a name containing both contacts and calendar text goes to vCards.
            if (folderName.Contains(ResourceStrings.DecodeString(2082530067)))
            {
                // The contacts and calendar branches don't recurse, so subfolders of such a folder
                // are not exported here.
                SaveContactsAsVCards(folder, directory);
            }
            else
            {
                if (folderName.Contains(ResourceStrings.DecodeString(2082529284)))
                {
                    SaveAppointments(folder, directory);
                }
                else
                {
                    if (folderName.Contains(ResourceStrings.DecodeString(2082529455)) || folderName.Contains(ResourceStrings.DecodeString(2082529513)) || folderName.Contains(ResourceStrings.DecodeString(2082529639)))
                    {
                        // The return also skips every child of such a folder.
                        return;
                    }
                    else
                    {
                        // mbox path: directory, a decoded separator, the cleaned folder name and a
                        // decoded ending.
                        string mboxPath = directory + ResourceStrings.DecodeString(2082528044) + ToFileNamePart(folderName) + ResourceStrings.DecodeString(2082527493);
                        try
                        {
                            int count = 0;
                            this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                            {
                                statusLabel.Text = ResourceStrings.DecodeString(2082527911) + folderName + ResourceStrings.DecodeString(2082527984);
                            }));
                            this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                            {
                                progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
                                progressBar.Value = 0;
                                statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folderName + ResourceStrings.DecodeString(2082527984);
                            }));
                            // FileMode.Create empties any existing file at this path before
                            // writing.
                            using (System.IO.FileStream mboxStream = new System.IO.FileStream(mboxPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                            {
                                // The writer is disposed before the stream, so the mbox file is
                                // closed before the children below are handled.
                                using (MboxrdStorageWriter mboxWriter = new MboxrdStorageWriter(mboxStream, false))
                                {
                                    foreach (MapiMessage message in folder.EnumerateMapiMessages())
                                    {
                                        this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                                        {
                                            statusLabel.Text = ResourceStrings.DecodeString(2082527932) + folderName + ResourceStrings.DecodeString(2082528087) + message.Subject + ResourceStrings.DecodeString(2082527984);
                                        }));
                                        if (isDemo && count >= 25)
                                        {
                                            break;
                                        }
                                        try
                                        {
                                            if (useDateFilter)
                                            {
                                                if (message.DeliveryTime.Date >= startDate.Date && message.DeliveryTime.Date <= endDate.Date)
                                                {
                                                    mboxWriter.WriteMessage(message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true }));
                                                }
                                            }
                                            else
                                            {
                                                mboxWriter.WriteMessage(message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true }));
                                            }
                                            this.Invoke(new System.Windows.Forms.MethodInvoker(IncrementMboxFileProgress));
                                        }
                                        catch (System.Exception ex)
                                        {
                                            if (enableLogging)
                                            {
                                                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                                                {
                                                    writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082527618) + folderName + ResourceStrings.DecodeString(2082527646) + message.Subject + ResourceStrings.DecodeString(2082527708) + count + ResourceStrings.DecodeString(2082527731) + ex.Message);
                                                }
                                            }
                                        }
                                        count++;
                                    }
                                }
                            }
                            count = 0;
                            this.Invoke(new System.Windows.Forms.MethodInvoker(ResetMboxFileProgress));
                            if (node.Nodes.Count > 0)
                            {
                                hasCheckedNode = false;
                                FindCheckedNode(node);
                                if (hasCheckedNode)
                                {
                                    // Child folders get their own directory beside this folder's
                                    // mbox file.
                                    string subDirectory = directory + ResourceStrings.DecodeString(2082528044) + ToFileNamePart(folderName) + ResourceStrings.DecodeString(2082528640);
                                    System.IO.Directory.CreateDirectory(subDirectory);
                                    foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                                    {
                                        ExportFolderToMboxFiles(storage, childNode, subDirectory);
                                    }
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
        }
        else
        {
            if (node.Nodes.Count > 0)
            {
                hasCheckedNode = false;
                FindCheckedNode(node);
                if (hasCheckedNode)
                {
                    // Unchecked nodes name the child directory the same way, so the tree shape is
                    // kept even through unchecked levels.
                    string subDirectory = directory + ResourceStrings.DecodeString(2082528044) + ToFileNamePart(node.ToolTipText) + ResourceStrings.DecodeString(2082528640);
                    System.IO.Directory.CreateDirectory(subDirectory);
                    foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                    {
                        ExportFolderToMboxFiles(storage, childNode, subDirectory);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Builds a file path for one message from directory and namingPattern, then saves it through
    /// SaveMessageAs. Each layout combines the cleaned subject, the delivery time in a decoded
    /// format, and for some layouts the sender's representing name, joined with decoded separators.
    /// </summary>
    private void SaveMessage(MapiMessage message, string directory)
    {
        string subject = message.Subject;
        // A null or empty subject gets a decoded default; any other subject has each listed
        // character replaced by '-'.
        if (subject == string.Empty || subject == null)
        {
            subject = ResourceStrings.DecodeString(2082530789);
        }
        else
        {
            foreach (char invalidChar in invalidFileNameChars)
            {
                subject = subject.Replace(invalidChar, '-');
            }
        }
        subject = subject.Length > 25 ? subject.Substring(0, 24) : subject;
        // Patterns are compared in order by exact string equality; the first that equals
        // namingPattern decides the layout.
        if (namingPattern == ResourceStrings.DecodeString(2082522329))
        {
            SaveMessageAs(message, directory + ResourceStrings.DecodeString(2082528044) + subject, exportFormat);
        }
        else if (namingPattern == ResourceStrings.DecodeString(2082522347))
        {
            // Replace(':', '-') is applied only to the name in parentheses, not to directory, so a
            // drive colon in the directory path is kept. Substring(0, 10) keeps the first ten
            // characters of the formatted delivery time.
            SaveMessageAs(message, directory + ResourceStrings.DecodeString(2082528044) + (subject + ResourceStrings.DecodeString(2082530052) + message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528661)).Substring(0, 10) + ResourceStrings.DecodeString(2082530059)).Replace(':', '-'), exportFormat);
        }
        else if (namingPattern == ResourceStrings.DecodeString(2082522252))
        {
            // This layout swaps each '/' in the formatted time for '-' instead of cutting it to
            // ten characters.
            SaveMessageAs(message, directory + ResourceStrings.DecodeString(2082528044) + (subject + ResourceStrings.DecodeString(2082530052) + message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528669)).Replace('/', '-') + ResourceStrings.DecodeString(2082530059)).Replace(':', '-'), exportFormat);
        }
        else if (namingPattern == ResourceStrings.DecodeString(2082522285))
        {
            SaveMessageAs(message, directory + ResourceStrings.DecodeString(2082528044) + (ResourceStrings.DecodeString(2082530052) + message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528661)).Substring(0, 10) + ResourceStrings.DecodeString(2082528677) + subject).Replace(':', '-'), exportFormat);
        }
        else if (namingPattern == ResourceStrings.DecodeString(2082522446))
        {
            // The sender name is cleaned with ToFileNamePart; a null name becomes empty, leaving
            // the decoded separator at the start.
            SaveMessageAs(message, directory + ResourceStrings.DecodeString(2082528044) + (ToFileNamePart(message.SentRepresentingName) + ResourceStrings.DecodeString(2082528684) + subject + ResourceStrings.DecodeString(2082530052) + message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528669)).Replace('/', '-') + ResourceStrings.DecodeString(2082530059)).Replace(':', '-'), exportFormat);
        }
        else if (namingPattern == ResourceStrings.DecodeString(2082522474))
        {
            SaveMessageAs(message, directory + ResourceStrings.DecodeString(2082528044) + (ToFileNamePart(message.SentRepresentingName) + ResourceStrings.DecodeString(2082528684) + subject + ResourceStrings.DecodeString(2082530052) + message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528661)).Substring(0, 10) + ResourceStrings.DecodeString(2082530059)).Replace(':', '-'), exportFormat);
        }
        else if (namingPattern == ResourceStrings.DecodeString(2082522390))
        {
            SaveMessageAs(message, directory + ResourceStrings.DecodeString(2082528044) + (ResourceStrings.DecodeString(2082530052) + message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528669)).Replace('/', '-') + ResourceStrings.DecodeString(2082528677) + ToFileNamePart(message.SentRepresentingName) + ResourceStrings.DecodeString(2082528684) + subject).Replace(':', '-'), exportFormat);
        }
        else if (namingPattern == ResourceStrings.DecodeString(2082522418))
        {
            SaveMessageAs(message, directory + ResourceStrings.DecodeString(2082528044) + (ResourceStrings.DecodeString(2082530052) + message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528661)).Substring(0, 10) + ResourceStrings.DecodeString(2082528677) + ToFileNamePart(message.SentRepresentingName) + ResourceStrings.DecodeString(2082528684) + subject).Replace(':', '-'), exportFormat);
        }
        else
        {
            // A pattern that matches none of the listed values gets the same layout as the third
            // pattern.
            SaveMessageAs(message, directory + ResourceStrings.DecodeString(2082528044) + (subject + ResourceStrings.DecodeString(2082530052) + message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528669)).Replace('/', '-') + ResourceStrings.DecodeString(2082530059)).Replace(':', '-'), exportFormat);
        }
    }
    /// <summary>
    /// Converts the message to a MailMessage and writes it in the file type chosen by format. Each
    /// path goes through GetUniqueFileName with its decoded extension, so an existing file gets a
    /// numbered neighbour instead of being overwritten.
    /// </summary>
    private void SaveMessageAs(MapiMessage message, string filePath, string format)
    {
        MailMessage mailMessage = message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true });
        // format is compared with decoded names; the branches write, in order, EMLX, EML, MSG,
        // HTML, MHTML and plain text.
        if (format == ResourceStrings.DecodeString(2082522084))
        {
            mailMessage.Save(GetUniqueFileName(filePath + ResourceStrings.DecodeString(2082528692), ResourceStrings.DecodeString(2082528692)), new Aspose.Email.Mail.EmlSaveOptions(Aspose.Email.Mail.MailMessageSaveType.EmlxFormat));
        }
        else if (format == ResourceStrings.DecodeString(2082522078))
        {
            mailMessage.Save(GetUniqueFileName(filePath + ResourceStrings.DecodeString(2082536039), ResourceStrings.DecodeString(2082536039)), Aspose.Email.Mail.SaveOptions.DefaultEml);
        }
        else if (format == ResourceStrings.DecodeString(2082522056))
        {
            mailMessage.Save(GetUniqueFileName(filePath + ResourceStrings.DecodeString(2082530464), ResourceStrings.DecodeString(2082530464)), Aspose.Email.Mail.SaveOptions.DefaultMsg);
        }
        else if (format == ResourceStrings.DecodeString(2082522111))
        {
            mailMessage.Save(GetUniqueFileName(filePath + ResourceStrings.DecodeString(2082531295), ResourceStrings.DecodeString(2082531295)), Aspose.Email.Mail.SaveOptions.DefaultHtml);
        }
        else if (format == ResourceStrings.DecodeString(2082521988))
        {
            mailMessage.Save(GetUniqueFileName(filePath + ResourceStrings.DecodeString(2082535971), ResourceStrings.DecodeString(2082535971)), Aspose.Email.Mail.SaveOptions.DefaultMhtml);
        }
        else if (format == ResourceStrings.DecodeString(2082522020))
        {
            // The text branch writes only mailMessage.Body, with no headers, through a
            // StreamWriter whose default encoding is UTF-8 without a byte-order mark.
            using (System.IO.FileStream textStream = new System.IO.FileStream(GetUniqueFileName(filePath + ResourceStrings.DecodeString(2082531269), ResourceStrings.DecodeString(2082531269)), System.IO.FileMode.Create))
            using (System.IO.TextWriter textWriter = new System.IO.StreamWriter(textStream))
            {
                textWriter.Write(mailMessage.Body);
                textWriter.Flush();
            }
        }
        else
        {
            // Unknown formats fall back to EML, with the same decoded extension as the EML branch.
            mailMessage.Save(GetUniqueFileName(filePath + ResourceStrings.DecodeString(2082536039), ResourceStrings.DecodeString(2082536039)), Aspose.Email.Mail.SaveOptions.DefaultEml);
        }
    }
    /// <summary>
    /// Makes a string usable inside a file name: null becomes empty, every listed character becomes
    /// '-', and a non-empty name made only of dots and spaces has its dots turned into '-'. So
    /// 'a/b:c' gives 'a-b-c', '..' gives '--', and ' . ' gives ' - '.
    /// </summary>
    private string ToFileNamePart(string name)
    {
        if (name == null)
        {
            return string.Empty;
        }
        foreach (char invalidChar in invalidFileNameChars)
        {
            name = name.Replace(invalidChar, '-');
        }
        // A name made only of dots and spaces would name the current or parent directory, or be
        // trimmed away by Windows; replacing its dots keeps a visible name.
        if (name.Length > 0 && name.Trim('.', ' ') == string.Empty)
        {
            name = name.Replace('.', '-');
        }
        return name;
    }
    /// <summary>
    /// Returns filePath unchanged when no file is there; otherwise it tries numbered variants in
    /// the same directory until one is free. The counter starts at 0, or at the number the decoded
    /// pattern captures from the name, and rises before each try, so a captured 3 makes the first
    /// candidate use 4.
    /// </summary>
    private string GetUniqueFileName(string filePath, string extension)
    {
        if (System.IO.File.Exists(filePath))
        {
            var directory = System.IO.Path.GetDirectoryName(filePath);
            var fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            var fileExtension = string.Empty;
            // An empty extension argument keeps the extension already on filePath.
            if (extension == string.Empty)
            {
                fileExtension = System.IO.Path.GetExtension(filePath);
            }
            else
            {
                fileExtension = extension;
            }
            int counter = 0;
            // Group 1 of this decoded pattern holds the number that is parsed into counter.
            Regex counterPattern = new Regex(ResourceStrings.DecodeString(2082535990));
            var match = counterPattern.Match(fileName);
            // The decoded suffix is used only when the name carried no number; a renumbered name
            // gets an empty suffix.
            string suffix = ResourceStrings.DecodeString(2082529759);
            if (match.Success)
            {
                suffix = string.Empty;
                var number = match.Groups[1].Captures[0].Value;
                counter = int.Parse(number);
                // The old number, together with the two decoded strings around it, is removed from
                // the base name, so the new number replaces it instead of being added after it.
                fileName = fileName.Replace(ResourceStrings.DecodeString(2082536130) + number + ResourceStrings.DecodeString(2082530059), string.Empty);
            }
            do
            {
                counter++;
                // Each candidate is built from the base name, counter, extension and suffix with a
                // decoded format string and joined to the original directory.
                filePath = System.IO.Path.Combine(directory, string.Format(ResourceStrings.DecodeString(2082536138), fileName, counter, fileExtension, suffix));
            } while (System.IO.File.Exists(filePath));
        }
        return filePath;
    }
    /// <summary>
    /// Creates each item of a PST contacts folder as a contact in the mailbox, then repeats for
    /// every subfolder. Progress is set up and reset once for each folder.
    /// </summary>
    private void UploadContacts(IEWSClient client, FolderInfo folder)
    {
        try
        {
            int count = 0;
            this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
            {
                progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
                progressBar.Value = 0;
                statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folder.DisplayName + ResourceStrings.DecodeString(2082527984);
            }));
            // Declared outside the loop so the error log can name a contact; after a failed cast
            // it still names the previous one.
            MapiContact contact = new MapiContact();
            foreach (MapiMessage message in folder.EnumerateMapiMessages())
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    statusLabel.Text = ResourceStrings.DecodeString(2082527932) + folder.DisplayName + ResourceStrings.DecodeString(2082528087) + message.Subject + ResourceStrings.DecodeString(2082527984);
                }));
                if (isDemo && count >= 25)
                {
                    break;
                }
                try
                {
                    contact = (MapiContact)message.ToMapiMessageItem();
                    // CreateContact is called without a folder, the same way for every folder, so
                    // contacts from nested folders are created the same way as the top folder's.
                    client.CreateContact(contact);
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        if (progressBar.Value < progressBar.Maximum)
                        {
                            progressBar.Value++;
                        }
                    }));
                }
                catch (System.Exception ex)
                {
                    if (enableLogging)
                    {
                        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                        {
                            writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082528696) + contact.NameInfo.DisplayName + ResourceStrings.DecodeString(2082527708) + count + ResourceStrings.DecodeString(2082527731) + ex.Message);
                        }
                    }
                }
                count++;
            }
            count = 0;
            this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
            {
                progressBar.Value = 0;
            }));
            // Subfolders recurse through the same method, each with its own progress cycle.
            if (folder.HasSubFolders)
            {
                foreach (FolderInfo subFolder in folder.EnumerateFolders())
                {
                    UploadContacts(client, subFolder);
                }
            }
        }
        catch (System.Exception)
        {
        }
    }
    /// <summary>
    /// Appends each item of a PST calendar folder to the mailbox calendar and recurses into
    /// subfolders. A folder whose display name contains a decoded text goes to
    /// UploadCalendarSubfolderItems instead, and that test is made again for each subfolder the
    /// recursion reaches.
    /// </summary>
    private void UploadAppointments(IEWSClient client, FolderInfo folder)
    {
        // Tested on DisplayName with Contains before any upload, so a matching folder's items stay
        // out of the main calendar.
        if (folder.DisplayName.Contains(ResourceStrings.DecodeString(2082529318)))
        {
            UploadCalendarSubfolderItems(client, folder);
        }
        else
        {
            try
            {
                int count = 0;
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
                    progressBar.Value = 0;
                    statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folder.DisplayName + ResourceStrings.DecodeString(2082527984);
                }));
                MailMessage mailMessage = new MailMessage();
                foreach (MapiMessage message in folder.EnumerateMapiMessages())
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        statusLabel.Text = ResourceStrings.DecodeString(2082527932) + folder.DisplayName + ResourceStrings.DecodeString(2082528087) + message.Subject + ResourceStrings.DecodeString(2082527984);
                    }));
                    if (isDemo && count >= 25)
                    {
                        break;
                    }
                    try
                    {
                        mailMessage = message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true });
                        // Every item goes to CalendarUri, so items from subfolders are flattened
                        // into the main calendar unless redirected above.
                        client.AppendMessage(client.MailboxInfo.CalendarUri, mailMessage);
                        this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                        {
                            if (progressBar.Value < progressBar.Maximum)
                            {
                                progressBar.Value++;
                            }
                        }));
                    }
                    catch (System.Exception ex)
                    {
                        if (enableLogging)
                        {
                            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                            {
                                writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082525804) + mailMessage.Subject + ResourceStrings.DecodeString(2082527708) + count + ResourceStrings.DecodeString(2082527731) + ex.Message);
                            }
                        }
                    }
                    count++;
                }
                count = 0;
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    progressBar.Value = 0;
                }));
                // Each subfolder takes the same test and upload path as its parent.
                if (folder.HasSubFolders)
                {
                    foreach (FolderInfo subFolder in folder.EnumerateFolders())
                    {
                        UploadAppointments(client, subFolder);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
    /// <summary>
    /// Appends each item of the folder to a mailbox Calendar subfolder with a decoded name.
    /// Subfolders of the source folder are not visited.
    /// </summary>
    private void UploadCalendarSubfolderItems(IEWSClient client, FolderInfo folder)
    {
        try
        {
            int count = 0;
            this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
            {
                progressBar.Maximum = isDemo && folder.ContentCount > 25 ? 25 : folder.ContentCount;
                progressBar.Value = 0;
                statusLabel.Text = ResourceStrings.DecodeString(2082528093) + folder.DisplayName + ResourceStrings.DecodeString(2082527984);
            }));
            foreach (MapiMessage message in folder.EnumerateMapiMessages())
            {
                this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    statusLabel.Text = ResourceStrings.DecodeString(2082527932) + folder.DisplayName + ResourceStrings.DecodeString(2082528087) + message.Subject + ResourceStrings.DecodeString(2082527984);
                }));
                if (isDemo && count >= 25)
                {
                    break;
                }
                try
                {
                    ExchangeFolderInfo targetFolder = new ExchangeFolderInfo();
                    // The Calendar subfolders are listed again for every item. If several have the
                    // matching name the last one wins, and if none does, it is created.
                    foreach (ExchangeFolderInfo calendarSubFolder in client.ListSubFolders(client.MailboxInfo.CalendarUri))
                    {
                        if (calendarSubFolder.DisplayName == ResourceStrings.DecodeString(2082529318))
                        {
                            targetFolder = calendarSubFolder;
                        }
                    }
                    if (targetFolder.Uri == null)
                    {
                        targetFolder = client.CreateFolder(client.MailboxInfo.CalendarUri, ResourceStrings.DecodeString(2082529318));
                    }
                    MailMessage mailMessage = message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true });
                    // Each item is appended to the subfolder found or created just above.
                    client.AppendMessage(targetFolder.Uri, mailMessage);
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        if (progressBar.Value < progressBar.Maximum)
                        {
                            progressBar.Value++;
                        }
                    }));
                }
                catch (System.Exception ex)
                {
                    if (enableLogging)
                    {
                        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                        {
                            writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082525804) + message.Subject + ResourceStrings.DecodeString(2082527708) + count + ResourceStrings.DecodeString(2082527731) + ex.Message);
                        }
                    }
                }
                count++;
            }
            count = 0;
            this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
            {
                progressBar.Value = 0;
            }));
        }
        catch (System.Exception)
        {
        }
    }
    private void OnCancelClick(object sender, System.EventArgs e)
    {
        // Cancel acts while the worker is alive: running, paused, or waiting in Invoke for the UI
        // thread. The log line and the form close also happen only inside this branch.
        if (workerThread != null && workerThread.IsAlive)
        {
            // A paused worker is resumed first, as a suspended thread cannot be aborted.
            ResumeSuspendedWorker();
            workerThread.Abort();
            // The worker is waited for, so that its own last log lines are written before the
            // cancel line, not at the same time into the same file.
            workerThread.Join();
            if (enableLogging)
            {
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                {
                    writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082525724));
                }
            }
            // Abort as the result lets the owner tell a cancelled run from the OK set by
            // CloseWithSuccess; OnFormClosed then finds the worker already ended.
            this.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.Close();
        }
    }
    /// <summary>
    /// Toggles the worker by the button caption. The pause caption suspends the worker and switches
    /// to the resume caption, and any other caption resumes it and switches back. The caption is
    /// the only record of the pause state.
    /// </summary>
    private void OnPauseClick(object sender, System.EventArgs e)
    {
        if (pauseButton.Text == ResourceStrings.DecodeString(2082525747))
        {
            if (enableLogging)
            {
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                {
                    writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082525895));
                }
            }
            pauseButton.Text = ResourceStrings.DecodeString(2082525918);
            // The caption is changed before Suspend, the same order the network handler uses.
            workerThread.Suspend();
        }
        else
        {
            if (enableLogging)
            {
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(logFilePath, true))
                {
                    writer.WriteLine(System.DateTime.Now + ResourceStrings.DecodeString(2082525921));
                }
            }
            pauseButton.Text = ResourceStrings.DecodeString(2082525747);
            workerThread.Resume();
        }
    }
    /// <summary>
    /// Depth-first search that sets hasCheckedNode when node or any descendant is checked. It never
    /// clears the flag and does not descend below a checked node, so callers clear the flag first;
    /// a subtree with nothing checked leaves it false.
    /// </summary>
    private void FindCheckedNode(System.Windows.Forms.TreeNode node)
    {
        if (node.Checked)
        {
            hasCheckedNode = true;
        }
        else
        {
            if (node.Nodes.Count > 0)
            {
                foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                {
                    FindCheckedNode(childNode);
                }
            }
        }
    }
    /// <summary>
    /// Resumes the worker when it is suspended or about to be. Resume throws for a worker in any
    /// other state.
    /// </summary>
    private void ResumeSuspendedWorker()
    {
        if ((workerThread.ThreadState & (System.Threading.ThreadState.Suspended | System.Threading.ThreadState.SuspendRequested)) != 0)
        {
            workerThread.Resume();
        }
    }
    protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
    {
        // A window closed before the worker set the result stops a worker that is still alive, as
        // Cancel does, so it never calls Invoke on a closed form.
        if (DialogResult != System.Windows.Forms.DialogResult.OK && workerThread != null && workerThread.IsAlive)
        {
            ResumeSuspendedWorker();
            workerThread.Abort();
        }
        base.OnFormClosed(e);
    }
    protected override void Dispose(bool disposing)
    {
        // A new delegate for the same method and instance compares equal to the one added in the
        // constructor, so this removes that registration.
        System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged -= new System.Net.NetworkInformation.NetworkAvailabilityChangedEventHandler(OnNetworkAvailabilityChanged);
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Builds the fixed-size, centred dialog with a status label, progress bar, Cancel and Pause
    /// buttons, and hooks Load to OnFormLoad, which starts the worker. The pause button starts with
    /// the decoded caption that OnPauseClick compares against and ShowPauseCaption restores.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportForm2));
        this.pauseButton = new System.Windows.Forms.Button();
        this.statusLabel = new System.Windows.Forms.Label();
        this.cancelButton = new System.Windows.Forms.Button();
        this.progressBar = new System.Windows.Forms.ProgressBar();
        this.SuspendLayout();
        this.pauseButton.BackColor = System.Drawing.Color.Navy;
        this.pauseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.pauseButton.Font = new System.Drawing.Font(ResourceStrings.DecodeString(2082531969), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.pauseButton.ForeColor = System.Drawing.Color.White;
        this.pauseButton.Location = new System.Drawing.Point(305, 92);
        this.pauseButton.Name = ResourceStrings.DecodeString(2082525831);
        this.pauseButton.Size = new System.Drawing.Size(105, 31);
        this.pauseButton.TabIndex = 33;
        this.pauseButton.Text = ResourceStrings.DecodeString(2082525747);
        this.pauseButton.UseVisualStyleBackColor = false;
        this.pauseButton.Click += new System.EventHandler(OnPauseClick);
        this.statusLabel.AutoSize = true;
        this.statusLabel.Font = new System.Drawing.Font(ResourceStrings.DecodeString(2082525832), 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.statusLabel.Location = new System.Drawing.Point(16, 14);
        this.statusLabel.MaximumSize = new System.Drawing.Size(485, 38);
        this.statusLabel.MinimumSize = new System.Drawing.Size(485, 38);
        this.statusLabel.Name = ResourceStrings.DecodeString(2082525850);
        this.statusLabel.Size = new System.Drawing.Size(485, 38);
        this.statusLabel.TabIndex = 32;
        this.statusLabel.Text = ResourceStrings.DecodeString(2082525878);
        this.cancelButton.BackColor = System.Drawing.Color.Navy;
        this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.cancelButton.Font = new System.Drawing.Font(ResourceStrings.DecodeString(2082531969), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.cancelButton.ForeColor = System.Drawing.Color.White;
        this.cancelButton.Location = new System.Drawing.Point(114, 92);
        this.cancelButton.Name = ResourceStrings.DecodeString(2082526019);
        this.cancelButton.Size = new System.Drawing.Size(105, 31);
        this.cancelButton.TabIndex = 31;
        this.cancelButton.Text = ResourceStrings.DecodeString(2082526036);
        this.cancelButton.UseVisualStyleBackColor = false;
        this.cancelButton.Click += new System.EventHandler(OnCancelClick);
        this.progressBar.Location = new System.Drawing.Point(12, 55);
        this.progressBar.Name = ResourceStrings.DecodeString(2082526040);
        this.progressBar.Size = new System.Drawing.Size(491, 23);
        this.progressBar.TabIndex = 30;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.ClientSize = new System.Drawing.Size(515, 137);
        this.Controls.Add(this.pauseButton);
        this.Controls.Add(this.statusLabel);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.progressBar);
        Icon = (System.Drawing.Icon)resources.GetObject(ResourceStrings.DecodeString(2082532154));
        this.MaximizeBox = false;
        this.MaximumSize = new System.Drawing.Size(531, 176);
        this.MinimizeBox = false;
        this.MinimumSize = new System.Drawing.Size(531, 176);
        this.Name = ResourceStrings.DecodeString(2082526067);
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = ResourceStrings.DecodeString(2082525966);
        Load += new System.EventHandler(OnFormLoad);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    /// <summary>
    /// Run through Invoke by the network handler when the network returns, before the worker is
    /// resumed.
    /// </summary>
    private void ShowPauseCaption()
    {
        pauseButton.Text = ResourceStrings.DecodeString(2082525747);
    }
    /// <summary>
    /// Run through Invoke when the network drops, so the next click on the button resumes the
    /// worker.
    /// </summary>
    private void ShowResumeCaption()
    {
        pauseButton.Text = ResourceStrings.DecodeString(2082525918);
    }
    /// <summary>
    /// Runs on the UI thread through Invoke before the merged split: sets a decoded status text,
    /// clears the bar and uses splitPartCount as its maximum.
    /// </summary>
    private void PrepareSplitProgress()
    {
        statusLabel.Text = ResourceStrings.DecodeString(2082525976);
        progressBar.Value = 0;
        progressBar.Maximum = splitPartCount;
    }
    /// <summary>
    /// Status text shown on the UI thread once the merged PST has been split.
    /// </summary>
    private void ShowSplitDone()
    {
        statusLabel.Text = ResourceStrings.DecodeString(2082526166);
    }
    /// <summary>
    /// Status text shown once one store's PST has been split; it is the same decoded text as
    /// ShowSplitDone.
    /// </summary>
    private void ShowStoreSplitDone()
    {
        statusLabel.Text = ResourceStrings.DecodeString(2082526166);
    }
    /// <summary>
    /// OK closes a modally shown form and tells OnFormClosed not to abort the worker.
    /// </summary>
    private void CloseWithSuccess()
    {
        DialogResult = System.Windows.Forms.DialogResult.OK;
    }
    /// <summary>
    /// Value above Maximum would throw, so extra calls leave the bar full: with Maximum 3, a fourth
    /// call keeps Value at 3.
    /// </summary>
    private void IncrementMailboxProgress()
    {
        if (progressBar.Value < progressBar.Maximum)
        {
            progressBar.Value++;
        }
    }
    /// <summary>
    /// Run after a folder's items are done, so the next folder's bar starts empty.
    /// </summary>
    private void ResetMailboxProgress()
    {
        progressBar.Value = 0;
    }
    /// <summary>
    /// The same bounded step, used by CopyFolderToPst for each examined message.
    /// </summary>
    private void IncrementPstProgress()
    {
        if (progressBar.Value < progressBar.Maximum)
        {
            progressBar.Value++;
        }
    }
    private void ResetPstProgress()
    {
        progressBar.Value = 0;
    }
    /// <summary>
    /// The same bounded step, used by ExportFolderToFiles for each examined message.
    /// </summary>
    private void IncrementFileProgress()
    {
        if (progressBar.Value < progressBar.Maximum)
        {
            progressBar.Value++;
        }
    }
    private void ResetFileProgress()
    {
        progressBar.Value = 0;
    }
    /// <summary>
    /// The same bounded step, used by WriteFolderToMbox for each examined message.
    /// </summary>
    private void IncrementMboxProgress()
    {
        if (progressBar.Value < progressBar.Maximum)
        {
            progressBar.Value++;
        }
    }
    private void ResetMboxProgress()
    {
        progressBar.Value = 0;
    }
    /// <summary>
    /// The same bounded step, used by ExportFolderToMboxFiles for each examined message.
    /// </summary>
    private void IncrementMboxFileProgress()
    {
        if (progressBar.Value < progressBar.Maximum)
        {
            progressBar.Value++;
        }
    }
    private void ResetMboxFileProgress()
    {
        progressBar.Value = 0;
    }
    /// <summary>
    /// Carries a store node and its form into ShowSplitStatus, so a parameterless MethodInvoker can
    /// show which store is being split.
    /// </summary>
    private sealed class NodeExportContext
    {
        public System.Windows.Forms.TreeNode Node;
        public ExportForm2 Form;
        /// <summary>
        /// Runs on the UI thread and reads Form.splitPartCount at the moment it is called.
        /// </summary>
        public void ShowSplitStatus()
        {
            Form.statusLabel.Text = ResourceStrings.DecodeString(2082525976) + Node.Text;
            Form.progressBar.Value = 0;
            Form.progressBar.Maximum = Form.splitPartCount;
        }
    }
}
