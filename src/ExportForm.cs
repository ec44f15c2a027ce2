/*
 * Exports a list of MAPI messages on a worker thread that starts when the form loads, sending them
 * to one of three targets picked by saveasFormat: a new PST file, a folder on an Exchange server
 * reached through the client, or one file per message named by namingPattern. The worker updates
 * every control through Invoke. It calls InitializeProgress first, steps the progress bar once for
 * each message it saves, and ends with FinishProgress, which sets DialogResult from the saveFailed
 * flag. The Cancel button and closing the window both abort the worker thread.
 */
using Aspose.Email.Exchange;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;
using Aspose.Email.Outlook.Pst;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

public sealed partial class ExportForm : Form
{
    /// <summary>
    /// Each of these characters is replaced with '-' in the subject and sender parts of a file name
    /// before they are joined into a path.
    /// </summary>
    private char[] invalidFilenameChars = new char[] { 
        '\\', '/', ':', '*', '?', '"', '<', '>', '|', '[',
        ']', '^', '`', '~'
     };
    private char[] IndesirableChars = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '(', ')', ' ' };
    /// <summary>
    /// Stays null unless components are added, in which case Dispose skips it.
    /// </summary>
    private IContainer components = null;
    /// <summary>
    /// Only the Exchange branch of SaveMessages reads this, and it uses its members without a null
    /// check, so that format needs a client set through the second constructor or SetClient.
    /// </summary>
    private IEWSClient client;
    /// <summary>
    /// The worker thread enumerates this list and the UI thread reads its Count, so it should not
    /// be changed while an export runs.
    /// </summary>
    private List<MapiMessage> messages;
    private string resultPath;
    private string saveasFormat;
    private bool useDateFilter;
    private DateTime start;
    private DateTime end;
    private string namingPattern;
    /// <summary>
    /// The worker sets this when a message fails to save, and FinishProgress reads it on the UI
    /// thread after the worker has finished its loop.
    /// </summary>
    private bool saveFailed;
    private Thread workerThread;
    private Label lblCount;
    private Label lblStatusValue;
    private Label lblLocationValue;
    private PictureBox pictureBox1;
    private Button button1;
    private Label lblStatus;
    private ProgressBar progressBar1;

    /// <summary>
    /// Builds the form without an Exchange client, so it suits the PST and file formats only.
    /// </summary>
    public ExportForm(List<MapiMessage> messages, string pattern, string resultPath, string saveasFormat, bool filterByDate, DateTime start, DateTime end)
    {
        this.InitializeComponent();
        this.messages = messages;
        this.resultPath = resultPath;
        this.namingPattern = pattern;
        this.saveasFormat = saveasFormat;
        this.useDateFilter = filterByDate;
        this.start = start;
        this.end = end;
    }

    /// <summary>
    /// Same as the first constructor but also stores the client that the Exchange branch needs.
    /// </summary>
    public ExportForm(IEWSClient client, List<MapiMessage> messages, string pattern, string resultPath, string saveasFormat, bool filterByDate, DateTime start, DateTime end)
    {
        this.InitializeComponent();
        this.SetClient(client);
        this.messages = messages;
        this.resultPath = resultPath;
        this.namingPattern = pattern;
        this.saveasFormat = saveasFormat;
        this.useDateFilter = filterByDate;
        this.start = start;
        this.end = end;
    }

    public IEWSClient GetClient()
    {
        return this.client;
    }

    public void SetClient(IEWSClient client)
    {
        this.client = client;
    }

    /// <summary>
    /// Runs on the worker thread, and every step that touches controls goes through Invoke. Invoke
    /// blocks until the UI thread has run the delegate.
    /// </summary>
    private void SaveMessages()
    {
        // The bar's Maximum and Step have to be set before the first PerformStep call further
        // down.
        base.Invoke(new MethodInvoker(this.InitializeProgress));
        // CreateDirectory does nothing when the folder already exists, and it also creates any
        // missing parent folders.
        Directory.CreateDirectory(this.resultPath);
        if (this.saveasFormat == ResourceStrings.DecodeString(2082521805))
        {
            // The PST name includes the current time with ':' replaced by '-', because Windows
            // does not allow colons in file names, and this keeps repeated exports from clashing.
            // The using block disposes the storage when the loop ends.
            using (PersonalStorage storage = PersonalStorage.Create(this.resultPath + ResourceStrings.DecodeString(2082513074) + DateTime.Now.ToLongTimeString().Replace(':', '-') + ResourceStrings.DecodeString(2082513227), FileFormatVersion.Unicode))
            {
                storage.Store.ChangeDisplayName(ResourceStrings.DecodeString(2082513247));
                // The messages go into a predefined folder of the Inbox kind.
                FolderInfo folder = storage.CreatePredefinedFolder(ResourceStrings.DecodeString(2082528815), StandardIpmFolder.Inbox);
                foreach (MapiMessage message in this.messages)
                {
                    // Only the calendar dates are compared, so both ends are inclusive whole days.
                    // For example, with start at 1 March 10:00 and end at 3 March 08:00, a message
                    // delivered on 3 March at 23:59 is kept, and one delivered on 28 February is
                    // skipped without a progress step.
                    if (useDateFilter && (!(message.DeliveryTime.Date >= start.Date) || !(message.DeliveryTime.Date <= end.Date)))
                    {
                        continue;
                    }
                    folder.AddMessage(message);
                    base.Invoke(new MethodInvoker(this.progressBar1.PerformStep));
                }
            }
        }
        else if (this.saveasFormat == ResourceStrings.DecodeString(2082526095))
        {
            ExchangeFolderInfo folderInfo = new ExchangeFolderInfo();
            // Uses the folder under the mailbox root if it already exists and creates it
            // otherwise, so running the export again appends to the same folder.
            if (!this.GetClient().FolderExists(this.GetClient().MailboxInfo.RootUri, ResourceStrings.DecodeString(2082527473), out folderInfo))
            {
                folderInfo = this.GetClient().CreateFolder(this.GetClient().MailboxInfo.RootUri, ResourceStrings.DecodeString(2082527473));
            }
            foreach (MapiMessage message in this.messages)
            {
                if (useDateFilter && (!(message.DeliveryTime.Date >= start.Date) || !(message.DeliveryTime.Date <= end.Date)))
                {
                    continue;
                }
                // Each message is converted to a MailMessage with TNEF conversion before it is
                // appended to the server folder.
                this.GetClient().AppendMessage(folderInfo.Uri, message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true }));
                base.Invoke(new MethodInvoker(this.progressBar1.PerformStep));
            }
        }
        else
        {
            foreach (MapiMessage message in this.messages)
            {
                if (useDateFilter && (!(message.DeliveryTime.Date >= start.Date) || !(message.DeliveryTime.Date <= end.Date)))
                {
                    continue;
                }
                // Failures here are caught inside SaveMessageToFile, so one bad message does not
                // stop the loop.
                this.SaveMessageToFile(message);
                base.Invoke(new MethodInvoker(this.progressBar1.PerformStep));
            }
        }
        // Runs even when messages were skipped, so the UI always reaches its finished state once
        // the loop is done.
        base.Invoke(new MethodInvoker(this.FinishProgress));
    }

    /// <summary>
    /// Builds a base path from the subject, the sender and the delivery time following
    /// namingPattern, then passes it to SaveMessage, which adds the extension and makes the name
    /// unique.
    /// </summary>
    private void SaveMessageToFile(MapiMessage message)
    {
        // The context object gives UpdateStatus, a parameterless delegate, access to the current
        // message.
        MessageFileNameContext context = new MessageFileNameContext {
            parent = this,
            message = message
        };
        // Shows the current subject in the status label before the file is written.
        base.Invoke(new MethodInvoker(context.UpdateStatus));
        try
        {
            // A subject longer than 25 characters is cut to its first 24. For example, a
            // 30-character subject becomes 24 characters, while a subject of exactly 25 is kept
            // whole.
            string fileName = (context.message.Subject != null && context.message.Subject.Length > 25) ? context.message.Subject.Substring(0, 24) : context.message.Subject;
            // A null subject reaches this check as null, and an empty one as empty, and both fall
            // back to a default name.
            if ((fileName == string.Empty) || (fileName == null))
            {
                fileName = ResourceStrings.DecodeString(2082530789);
            }
            else
            {
                foreach (char oldChar in this.invalidFilenameChars)
                {
                    fileName = fileName.Replace(oldChar, '-');
                }
            }
            // A missing sender becomes an empty string, so the replace loop and the concatenations
            // below never see null.
            string senderName = context.message.SentRepresentingName ?? string.Empty;
            foreach (char oldChar in this.invalidFilenameChars)
            {
                senderName = senderName.Replace(oldChar, '-');
            }
            // Each pattern picks which of subject, sender and delivery time appear in the name and
            // in what order. In every branch Replace(':', '-') applies only to the part in
            // parentheses, so a drive colon in resultPath is left alone.
            if (this.namingPattern == ResourceStrings.DecodeString(2082522329))
            {
                this.SaveMessage(context.message, this.resultPath + ResourceStrings.DecodeString(2082528044) + fileName, this.saveasFormat);
            }
            else if (this.namingPattern == ResourceStrings.DecodeString(2082522347))
            {
                // The delivery time is formatted and only its first 10 characters are kept, so
                // this pattern carries the date part alone.
                this.SaveMessage(context.message, this.resultPath + ResourceStrings.DecodeString(2082528044) + (fileName + ResourceStrings.DecodeString(2082530052) + context.message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528661)).Substring(0, 10) + ResourceStrings.DecodeString(2082530059)).Replace(':', '-'), this.saveasFormat);
            }
            else if (this.namingPattern == ResourceStrings.DecodeString(2082522252))
            {
                // This form keeps the whole formatted time, turning '/' and then ':' into '-' so
                // the text is valid in a file name.
                this.SaveMessage(context.message, this.resultPath + ResourceStrings.DecodeString(2082528044) + (fileName + ResourceStrings.DecodeString(2082530052) + context.message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528669)).Replace('/', '-') + ResourceStrings.DecodeString(2082530059)).Replace(':', '-'), this.saveasFormat);
            }
            else if (this.namingPattern == ResourceStrings.DecodeString(2082522285))
            {
                this.SaveMessage(context.message, this.resultPath + ResourceStrings.DecodeString(2082528044) + (ResourceStrings.DecodeString(2082530052) + context.message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528661)).Substring(0, 10) + ResourceStrings.DecodeString(2082528677) + fileName).Replace(':', '-'), this.saveasFormat);
            }
            else if (this.namingPattern == ResourceStrings.DecodeString(2082522446))
            {
                this.SaveMessage(context.message, this.resultPath + ResourceStrings.DecodeString(2082528044) + (senderName + ResourceStrings.DecodeString(2082528684) + fileName + ResourceStrings.DecodeString(2082530052) + context.message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528669)).Replace('/', '-') + ResourceStrings.DecodeString(2082530059)).Replace(':', '-'), this.saveasFormat);
            }
            else if (this.namingPattern == ResourceStrings.DecodeString(2082522474))
            {
                this.SaveMessage(context.message, this.resultPath + ResourceStrings.DecodeString(2082528044) + (senderName + ResourceStrings.DecodeString(2082528684) + fileName + ResourceStrings.DecodeString(2082530052) + context.message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528661)).Substring(0, 10) + ResourceStrings.DecodeString(2082530059)).Replace(':', '-'), this.saveasFormat);
            }
            else if (this.namingPattern == ResourceStrings.DecodeString(2082522390))
            {
                this.SaveMessage(context.message, this.resultPath + ResourceStrings.DecodeString(2082528044) + (ResourceStrings.DecodeString(2082530052) + context.message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528669)).Replace('/', '-') + ResourceStrings.DecodeString(2082528677) + senderName + ResourceStrings.DecodeString(2082528684) + fileName).Replace(':', '-'), this.saveasFormat);
            }
            else if (this.namingPattern == ResourceStrings.DecodeString(2082522418))
            {
                this.SaveMessage(context.message, this.resultPath + ResourceStrings.DecodeString(2082528044) + (ResourceStrings.DecodeString(2082530052) + context.message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528661)).Substring(0, 10) + ResourceStrings.DecodeString(2082528677) + senderName + ResourceStrings.DecodeString(2082528684) + fileName).Replace(':', '-'), this.saveasFormat);
            }
            else
            {
                // Any pattern not matched above gets the same subject-then-time name as the third
                // branch.
                this.SaveMessage(context.message, this.resultPath + ResourceStrings.DecodeString(2082528044) + (fileName + ResourceStrings.DecodeString(2082530052) + context.message.DeliveryTime.ToString(ResourceStrings.DecodeString(2082528669)).Replace('/', '-') + ResourceStrings.DecodeString(2082530059)).Replace(':', '-'), this.saveasFormat);
            }
        }
        catch (Exception)
        {
            // The export goes on with the next message; FinishProgress reports the failure.
            this.saveFailed = true;
        }
    }

    /// <summary>
    /// Converts the message once with TNEF conversion, then picks the extension and save options by
    /// format. Each branch passes GetUniqueFileName the full path with the extension and the
    /// extension alone.
    /// </summary>
    private void SaveMessage(MapiMessage message, string filename, string format)
    {
        MailMessage mailMessage = message.ToMailMessage(new MailConversionOptions { ConvertAsTnef = true });
        if (format == ResourceStrings.DecodeString(2082522084))
        {
            mailMessage.Save(this.GetUniqueFileName(filename + ResourceStrings.DecodeString(2082528692), ResourceStrings.DecodeString(2082528692)), new EmlSaveOptions(MailMessageSaveType.EmlxFormat));
        }
        else if (format == ResourceStrings.DecodeString(2082522078))
        {
            mailMessage.Save(this.GetUniqueFileName(filename + ResourceStrings.DecodeString(2082536039), ResourceStrings.DecodeString(2082536039)), SaveOptions.DefaultEml);
        }
        else if (format == ResourceStrings.DecodeString(2082522111))
        {
            mailMessage.Save(this.GetUniqueFileName(filename + ResourceStrings.DecodeString(2082531295), ResourceStrings.DecodeString(2082531295)), SaveOptions.DefaultHtml);
        }
        else if (format == ResourceStrings.DecodeString(2082521988))
        {
            mailMessage.Save(this.GetUniqueFileName(filename + ResourceStrings.DecodeString(2082535971), ResourceStrings.DecodeString(2082535971)), SaveOptions.DefaultMhtml);
        }
        else if (format == ResourceStrings.DecodeString(2082522020))
        {
            // Writes only the message body as text. FileMode.Create would overwrite a file, but
            // the path comes from GetUniqueFileName.
            using (FileStream stream = new FileStream(this.GetUniqueFileName(filename + ResourceStrings.DecodeString(2082531269), ResourceStrings.DecodeString(2082531269)), FileMode.Create))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(mailMessage.Body);
                writer.Flush();
            }
        }
        else
        {
            // An unrecognised format is saved the same way as the second branch.
            mailMessage.Save(this.GetUniqueFileName(filename + ResourceStrings.DecodeString(2082536039), ResourceStrings.DecodeString(2082536039)), SaveOptions.DefaultEml);
        }
    }

    /// <summary>
    /// Returns inputPath unchanged when no file exists there. Otherwise it builds numbered
    /// candidates in the same folder until one is free.
    /// </summary>
    private string GetUniqueFileName(string inputPath, string filterOption)
    {
        if (File.Exists(inputPath))
        {
            string directoryName = Path.GetDirectoryName(inputPath);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(inputPath);
            string extension = string.Empty;
            // An empty filterOption means the extension is taken from the path itself.
            if (filterOption == string.Empty)
            {
                extension = Path.GetExtension(inputPath);
            }
            else
            {
                extension = filterOption;
            }
            int counter = 0;
            Regex regex = new Regex(ResourceStrings.DecodeString(2082535990));
            Match match = regex.Match(fileNameWithoutExtension);
            string suffix = ResourceStrings.DecodeString(2082529759);
            // When the regex finds a number already in the name, counting resumes after it and the
            // old numbered part is removed from the name. For example, a captured 3 makes the
            // first candidate use 4. With no match, counting starts at 1, and suffix supplies extra
            // text for the format.
            if (match.Success)
            {
                suffix = string.Empty;
                string number = match.Groups[1].Captures[0].Value;
                counter = int.Parse(number);
                // Removes the old numbered part so the new number is not added next to it.
                fileNameWithoutExtension = fileNameWithoutExtension.Replace(ResourceStrings.DecodeString(2082536130) + number + ResourceStrings.DecodeString(2082530059), string.Empty);
            }
            // Counting starts after the current counter. For example, if files with 1 and 2 exist,
            // a start of 0 tries 1, then 2, then returns the path with 3.
            do
            {
                counter++;
                inputPath = Path.Combine(directoryName, string.Format(ResourceStrings.DecodeString(2082536138), fileNameWithoutExtension, counter.ToString(), extension, suffix));
            }
            while (File.Exists(inputPath));
        }
        return inputPath;
    }

    /// <summary>
    /// Cancel aborts the worker, tells the user, and closes the form while DialogResult is still
    /// unset.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
        this.workerThread.Abort();
        MessageBox.Show(ResourceStrings.DecodeString(2082513263), ResourceStrings.DecodeString(2082533156), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        // By now the worker is in AbortRequested or Stopped, so OnFormClosed does not abort it
        // again.
        base.Close();
    }

    /// <summary>
    /// The worker starts in Load, when the window handle already exists, which the worker's Invoke
    /// calls need.
    /// </summary>
    private void ExportForm_Load(object sender, EventArgs e)
    {
        this.workerThread = new Thread(new ThreadStart(this.SaveMessages));
        this.workerThread.Start();
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        // A window closed before FinishProgress set the result, and not by Cancel, which has
        // aborted the worker already, stops the worker, so it never calls Invoke on a closed form.
        if (base.DialogResult != DialogResult.OK && base.DialogResult != DialogResult.Abort && (this.workerThread.ThreadState & (ThreadState.AbortRequested | ThreadState.Stopped)) == 0)
        {
            this.workerThread.Abort();
        }
        base.OnFormClosed(e);
    }

    /// <summary>
    /// Follows the standard dispose pattern: managed components are released only when called with
    /// disposing true.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out the controls and gives the window one fixed size by setting MinimumSize equal to
    /// MaximumSize. It also wires the button to button1_Click and Load to ExportForm_Load, which
    /// starts the export.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager manager = new ComponentResourceManager(typeof(ExportForm));
        this.lblCount = new Label();
        this.lblLocationValue = new Label();
        this.lblStatus = new Label();
        this.button1 = new Button();
        this.lblStatusValue = new Label();
        this.progressBar1 = new ProgressBar();
        this.pictureBox1 = new PictureBox();
        ((ISupportInitialize)this.pictureBox1).BeginInit();
        base.SuspendLayout();
        this.lblCount.AutoSize = true;
        this.lblCount.Location = new Point(126, 63);
        this.lblCount.Name = ResourceStrings.DecodeString(2082537433);
        this.lblCount.Size = new System.Drawing.Size(56, 13);
        this.lblCount.TabIndex = 33;
        this.lblCount.Text = ResourceStrings.DecodeString(2082537449);
        this.lblLocationValue.AutoSize = true;
        this.lblLocationValue.Font = new Font(ResourceStrings.DecodeString(2082531969), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.lblLocationValue.Location = new Point(126, 125);
        this.lblLocationValue.Name = ResourceStrings.DecodeString(2082537420);
        this.lblLocationValue.Size = new System.Drawing.Size(70, 15);
        this.lblLocationValue.TabIndex = 32;
        this.lblLocationValue.Text = ResourceStrings.DecodeString(2082530836);
        this.lblStatus.AutoSize = true;
        this.lblStatus.Location = new Point(126, 93);
        this.lblStatus.Name = ResourceStrings.DecodeString(2082537381);
        this.lblStatus.Size = new System.Drawing.Size(50, 13);
        this.lblStatus.TabIndex = 31;
        this.lblStatus.Text = ResourceStrings.DecodeString(2082537397);
        this.button1.BackColor = Color.Navy;
        this.button1.FlatStyle = FlatStyle.Flat;
        this.button1.Font = new Font(ResourceStrings.DecodeString(2082531969), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.button1.ForeColor = Color.White;
        this.button1.Location = new Point(227, 203);
        this.button1.Name = ResourceStrings.DecodeString(2082526019);
        this.button1.Size = new System.Drawing.Size(105, 31);
        this.button1.TabIndex = 29;
        this.button1.Text = ResourceStrings.DecodeString(2082526036);
        this.button1.UseVisualStyleBackColor = false;
        this.button1.Click += new EventHandler(this.button1_Click);
        this.lblStatusValue.Font = new Font(ResourceStrings.DecodeString(2082525832), 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.lblStatusValue.Location = new Point(18, 13);
        this.lblStatusValue.Name = ResourceStrings.DecodeString(2082525850);
        this.lblStatusValue.Size = new System.Drawing.Size(518, 42);
        this.lblStatusValue.TabIndex = 28;
        this.lblStatusValue.Text = ResourceStrings.DecodeString(2082525878);
        this.progressBar1.Location = new Point(15, 163);
        this.progressBar1.Name = ResourceStrings.DecodeString(2082513272);
        this.progressBar1.Size = new System.Drawing.Size(521, 23);
        this.progressBar1.TabIndex = 27;
        this.pictureBox1.Image = (Image) manager.GetObject(ResourceStrings.DecodeString(2082533794));
        this.pictureBox1.Location = new Point(17, 58);
        this.pictureBox1.Name = ResourceStrings.DecodeString(2082532140);
        this.pictureBox1.Size = new System.Drawing.Size(73, 71);
        this.pictureBox1.TabIndex = 30;
        this.pictureBox1.TabStop = false;
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.White;
        base.ClientSize = new System.Drawing.Size(551, 246);
        base.Controls.Add(this.lblCount);
        base.Controls.Add(this.lblLocationValue);
        base.Controls.Add(this.lblStatus);
        base.Controls.Add(this.pictureBox1);
        base.Controls.Add(this.button1);
        base.Controls.Add(this.lblStatusValue);
        base.Controls.Add(this.progressBar1);
        base.Icon = (Icon) manager.GetObject(ResourceStrings.DecodeString(2082532154));
        base.MaximizeBox = false;
        base.MaximumSize = new System.Drawing.Size(567, 285);
        base.MinimizeBox = false;
        base.MinimumSize = new System.Drawing.Size(567, 285);
        base.Name = ResourceStrings.DecodeString(2082513168);
        base.StartPosition = FormStartPosition.CenterScreen;
        this.Text = ResourceStrings.DecodeString(2082525966);
        base.Load += new EventHandler(this.ExportForm_Load);
        ((ISupportInitialize)this.pictureBox1).EndInit();
        base.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Runs on the UI thread through Invoke. Maximum counts every message, including those the date
    /// filter will skip.
    /// </summary>
    private void InitializeProgress()
    {
        this.progressBar1.Value = 0;
        this.progressBar1.Maximum = this.messages.Count;
        this.progressBar1.Step = 1;
    }

    /// <summary>
    /// The bar is forced to full because messages skipped by the date filter never stepped it.
    /// </summary>
    private void FinishProgress()
    {
        this.progressBar1.Value = this.progressBar1.Maximum;
        this.lblStatusValue.Text = ResourceStrings.DecodeString(2082513203);
        // Setting DialogResult closes the form when it was shown with ShowDialog. When a message
        // could not be saved, the result is Abort, so the export is not reported as complete.
        base.DialogResult = this.saveFailed ? DialogResult.Abort : DialogResult.OK;
    }

    /// <summary>
    /// Pairs the form with one message so the status update can run as a parameterless
    /// MethodInvoker on the UI thread.
    /// </summary>
    private sealed class MessageFileNameContext
    {
        public ExportForm parent;
        public MapiMessage message;
        /// <summary>
        /// Runs on the UI thread through Invoke, so it can set the parent's label directly.
        /// </summary>
        public void UpdateStatus()
        {
            parent.lblStatusValue.Text = ResourceStrings.DecodeString(2082527932) + message.Subject + ResourceStrings.DecodeString(2082527984);
        }
    }
}
