using System.Windows.Forms;

/// <summary>
/// The sign-in dialog that ExportForm2 shows when the mailbox's fixed root folder cannot be
/// reached. A plain modal form: ExportForm2 only constructs it and calls ShowDialog.
/// </summary>
public sealed class LoginDialog : Form
{
    public LoginDialog()
    {
        this.StartPosition = FormStartPosition.CenterScreen;
        this.ClientSize = new System.Drawing.Size(300, 120);
    }
}
