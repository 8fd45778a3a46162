/*
 * Shows a borderless splash form that, on load, runs the bundled executable under core with a
 * cache-clearing argument and then checks a remote update descriptor. If the descriptor's version
 * differs from the saved setting, it downloads the new executable to a temp file while showing
 * live progress. It replaces the bundled copy only when the downloaded size matches the
 * descriptor, then records the version. Load awaits all this work before calling Close, so the
 * form stays up until both steps end. An exception in either step ends that step without any
 * message. Left-button drags anywhere on the form or its labels move the window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Free_Youtube_Downloader.Classes;
using Free_Youtube_Downloader.Properties;

namespace Free_Youtube_Downloader.Controls;

public class frmSplash : ComponentFactory.Krypton.Toolkit.KryptonForm
{
	public const int WM_NCLBUTTONDOWN = 161;

	public const int HT_CAPTION = 2;

	private IContainer components;

	private PictureBox pictureBox1;

	private ProgressBar pbUpdateProgress1;

	private Label label1;

	private Label lblStatus;

	private PictureBox btnClose;

	private string youtube_dl_xml = BasicInformation.YTDL_XML;

	/// <summary>
	/// Started just before the file download; ProgressChanged divides bytes received by its elapsed
	/// seconds to get the transfer rate.
	/// </summary>
	private Stopwatch sw = new Stopwatch();

	private string youtubedl = "";

	private string appPath = Application.StartupPath + "\\";

	[System.Runtime.InteropServices.DllImport("user32.dll")]
	public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

	[System.Runtime.InteropServices.DllImport("user32.dll")]
	public static extern bool ReleaseCapture();

	public frmSplash()
	{
		InitializeComponent();
		// Relies on appPath ending in a backslash so the core folder joins correctly.
		youtubedl = appPath + "core\\youtube-dl.exe";
	}

	private async void frmSplash_Load(object sender, EventArgs e)
	{
		// Sets the process-wide protocol list before any web request in this form is made.
		ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
		await DownloadFiles();
		Close();
	}

	private async Task DownloadFiles()
	{
		await DownloadFile();
	}

	private async Task DownloadFile()
	{
		try
		{
			ProcessStartInfo pConfig = new ProcessStartInfo(youtubedl)
			{
				WindowStyle = ProcessWindowStyle.Normal,
				CreateNoWindow = true,
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				Arguments = " --rm-cache-dir "
			};
			Process process = new Process
			{
				StartInfo = pConfig
			};
			process.OutputDataReceived += youtube_dl_OutputDataReceived;
			process.ErrorDataReceived += youtube_dl_ErrorDataReceived;
			process.Start();
			process.BeginErrorReadLine();
			process.BeginOutputReadLine();
			// Waits on a pool thread so the UI thread stays free to pump messages and show
			// progress.
			await Task.Run(() => process.WaitForExit());
			process.Dispose();
		}
		catch (Exception)
		{
		}
		try
		{
			string updateList = "";
			using (MyWebClient myWebClient = new MyWebClient())
			{
				updateList = await Task.Run(() => myWebClient.DownloadString(new Uri(youtube_dl_xml)));
			}
			if (string.IsNullOrEmpty(updateList))
			{
				return;
			}
			string[] remote = updateList.Split('|');
			if (remote.Length != 3 || Settings.Default.youtubedlVersion == remote[0])
			{
				return;
			}
			string tempFile = Path.GetTempFileName();
			Invoke(new MethodInvoker(delegate
			{
				lblStatus.Text = "Downloading updates.";
				pbUpdateProgress1.Visible = true;
			}));
			using (MyWebClient webClient = new MyWebClient())
			{
				webClient.DownloadFileCompleted += Completed;
				webClient.DownloadProgressChanged += ProgressChanged;
				BeginInvoke(new MethodInvoker(delegate
				{
					pbUpdateProgress1.Visible = true;
				}));
				sw.Start();
				await webClient.DownloadFileTaskAsync(new Uri(remote[1]), tempFile);
			}
			Console.WriteLine("Finished 3");
			// Compares the byte length as a decimal string, so a 1048576-byte file must match the
			// text "1048576" exactly.
			if (File.Exists(tempFile) && new FileInfo(tempFile).Length.ToString() == remote[2])
			{
				File.Copy(tempFile, youtubedl, true);
				Settings.Default.youtubedlVersion = remote[0];
				Settings.Default.Save();
				Console.WriteLine("Download complete");
			}
			// Runs whether or not the copy happened, so the temp file does not linger.
			File.Delete(tempFile);
		}
		catch (Exception)
		{
		}
	}

	private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
	{
		BeginInvoke(new MethodInvoker(delegate
		{
			// For example, 5242880 bytes received of 10485760 after 2 seconds shows "5.00 MB's
			// from 10.00 MB's @ 2560.00 KB/s".
			lblStatus.Text = string.Format("Downloading {0} MB's from {1} MB's @ {2} KB/s", (e.BytesReceived / 1024.0 / 1024.0).ToString("0.00"), (e.TotalBytesToReceive / 1024.0 / 1024.0).ToString("0.00"), (e.BytesReceived / 1024.0 / sw.Elapsed.TotalSeconds).ToString("0.00"));
			pbUpdateProgress1.Value = e.ProgressPercentage;
		}));
	}

	private void Completed(object sender, AsyncCompletedEventArgs e)
	{
	}

	private void youtube_dl_ErrorDataReceived(object sender, DataReceivedEventArgs e)
	{
	}

	private void youtube_dl_OutputDataReceived(object sender, DataReceivedEventArgs e)
	{
	}

	private void btnClose_Click(object sender, EventArgs e)
	{
		Close();
	}

	private void frmSplash_MouseMove(object sender, MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left)
		{
			ReleaseCapture();
			// Releasing capture and sending a caption hit makes Windows treat the press as a
			// title-bar drag, which lets the borderless form be moved.
			SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		pictureBox1 = new PictureBox();
		pbUpdateProgress1 = new ProgressBar();
		label1 = new Label();
		lblStatus = new Label();
		btnClose = new PictureBox();
		((ISupportInitialize)pictureBox1).BeginInit();
		((ISupportInitialize)btnClose).BeginInit();
		SuspendLayout();
		pictureBox1.Dock = DockStyle.Bottom;
		pictureBox1.Image = Resources.logo;
		pictureBox1.Location = new Point(0, 143);
		pictureBox1.Name = "pictureBox1";
		pictureBox1.Size = new Size(472, 128);
		pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
		pictureBox1.TabIndex = 0;
		pictureBox1.TabStop = false;
		pictureBox1.MouseMove += frmSplash_MouseMove;
		pbUpdateProgress1.Dock = DockStyle.Top;
		pbUpdateProgress1.Location = new Point(0, 0);
		pbUpdateProgress1.Name = "pbUpdateProgress1";
		pbUpdateProgress1.Size = new Size(472, 2);
		pbUpdateProgress1.Step = 1;
		pbUpdateProgress1.TabIndex = 1;
		pbUpdateProgress1.Visible = false;
		label1.AutoSize = true;
		label1.Font = new Font("Calibri", 18f, FontStyle.Regular, GraphicsUnit.Point, 0);
		label1.ForeColor = Color.White;
		label1.Location = new Point(8, 68);
		label1.Name = "label1";
		label1.Size = new Size(336, 37);
		label1.TabIndex = 2;
		label1.Text = "Free Youtube Downloader";
		label1.MouseMove += frmSplash_MouseMove;
		lblStatus.Font = new Font("Microsoft Sans Serif", 7.2f, FontStyle.Regular, GraphicsUnit.Point, 0);
		lblStatus.ForeColor = Color.Gainsboro;
		lblStatus.Location = new Point(12, 20);
		lblStatus.Name = "lblStatus";
		lblStatus.Size = new Size(430, 38);
		lblStatus.TabIndex = 3;
		lblStatus.Text = "Getting ready";
		lblStatus.TextAlign = ContentAlignment.MiddleLeft;
		lblStatus.MouseMove += frmSplash_MouseMove;
		btnClose.Cursor = Cursors.Hand;
		btnClose.Dock = DockStyle.Right;
		btnClose.Image = Resources.iconfinder_Cancel_1493282;
		btnClose.Location = new Point(456, 2);
		btnClose.Name = "btnClose";
		btnClose.Size = new Size(16, 141);
		btnClose.SizeMode = PictureBoxSizeMode.AutoSize;
		btnClose.TabIndex = 4;
		btnClose.TabStop = false;
		btnClose.Visible = false;
		btnClose.Click += btnClose_Click;
		AutoScaleDimensions = new SizeF(8f, 16f);
		AutoScaleMode = AutoScaleMode.Font;
		BackColor = Color.Red;
		ClientSize = new Size(472, 271);
		Controls.Add(btnClose);
		Controls.Add(lblStatus);
		Controls.Add(label1);
		Controls.Add(pbUpdateProgress1);
		Controls.Add(pictureBox1);
		FormBorderStyle = FormBorderStyle.None;
		Name = "frmSplash";
		ShowIcon = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterScreen;
		Text = "Start";
		TopMost = true;
		Load += frmSplash_Load;
		MouseMove += frmSplash_MouseMove;
		((ISupportInitialize)pictureBox1).EndInit();
		((ISupportInitialize)btnClose).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}
}
