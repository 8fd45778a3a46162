/*
 * Builds a fixed-size dialog with no minimize or maximize box; OK, which Enter also presses, sets
 * DialogResult.OK and closes the dialog when it is shown with ShowDialog.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Free_Youtube_Downloader;

/// <summary>
/// The program's message dialog: the message and an OK button.
/// </summary>
public class frmMessage : ComponentFactory.Krypton.Toolkit.KryptonForm
{
	private Label lblMessage;

	private Button btnOK;

	public frmMessage(string message)
	{
		InitializeComponent();
		lblMessage.Text = message;
	}

	private void InitializeComponent()
	{
		lblMessage = new Label();
		btnOK = new Button();
		SuspendLayout();
		lblMessage.Location = new Point(12, 12);
		lblMessage.Name = "lblMessage";
		lblMessage.Size = new Size(360, 60);
		lblMessage.TabIndex = 0;
		lblMessage.TextAlign = ContentAlignment.MiddleLeft;
		btnOK.DialogResult = DialogResult.OK;
		btnOK.Location = new Point(297, 80);
		btnOK.Name = "btnOK";
		btnOK.Size = new Size(75, 25);
		btnOK.TabIndex = 1;
		btnOK.Text = "OK";
		AcceptButton = btnOK;
		ClientSize = new Size(384, 117);
		Controls.Add(btnOK);
		Controls.Add(lblMessage);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "frmMessage";
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = BasicInformation.Title;
		ResumeLayout(false);
	}
}
