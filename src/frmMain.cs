/*
 * Queues YouTube downloads and shows their progress in a grid. A click checks the link, then adds
 * a grid row and an ItemInfo at the same index. It gives CustomThreadPool a delegate that runs
 * Download on a pool thread, and the row's Tag keeps the ClientHandler that Cancel and Retry later
 * pass back to the pool. Worker threads report through updateRowStatus, which finds the item by
 * its thread id and writes on the UI thread. ThreadPoolChanged copies Canceled and Aborted states
 * into the Status column.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Free_Youtube_Downloader.Classes;
using Free_Youtube_Downloader.Properties;
using ThreadState = Free_Youtube_Downloader.Classes.ThreadState;

namespace Free_Youtube_Downloader;

/// <summary>
/// The main window: one grid row a download, each run by Download on CustomThreadPool.
/// </summary>
public class frmMain : ComponentFactory.Krypton.Toolkit.KryptonForm
{
	private TextBox txtURL;

	private ComboBox cmbFormat;

	private Button btnDownload;

	private Button btnCancel;

	private Button btnRetry;

	private Label lblLicense;

	private DataGridView dgvDownloads;

	/// <summary>
	/// One item a grid row, at the row's index; the row's Tag holds the task's ClientHandler.
	/// </summary>
	private List<ItemInfo> items = new List<ItemInfo>();

	public frmMain()
	{
		InitializeComponent();
		lblLicense.Text = BasicInformation.LicenseStatus;
		lblLicense.ForeColor = BasicInformation.LicenseColor;
		// The pool is a static instance that outlives this form, so Dispose removes this handler
		// again.
		CustomThreadPool.ThreadPool.ThreadPoolChanged += ThreadPool_ThreadPoolChanged;
	}

	private void btnDownload_Click(object sender, EventArgs e)
	{
		string url = txtURL.Text.Trim();
		if (!Helper.IsValidYoutubeLink(url))
		{
			BasicInformation.Msg("Please enter a valid Youtube link.");
			return;
		}
		// Index 1 is "MP3 audio" in the list filled in InitializeComponent; index 0 or any other
		// index gives mp4.
		string format = cmbFormat.SelectedIndex == 1 ? "mp3" : "mp4";
		// Command is a format string whose numbered slots Download fills; only the mp3 form has
		// slot {1}, after --ffmpeg-location. Rows.Add returns the new row's index, and since rows
		// can't be deleted it stays equal to this item's place in items.
		ItemInfo info = new ItemInfo
		{
			VideoURL = url,
			Format = format,
			Command = (format == "mp3" ? "-x --audio-format mp3 --ffmpeg-location \"{1}\" " : "-f mp4 ") + "-o \"{2}\"{4}{5}{6} \"{0}\"",
			TempName = Guid.NewGuid().ToString("N"),
			ParseTitle = true,
			Index = dgvDownloads.Rows.Add(url, "Queued", 0)
		};
		items.Add(info);
		// The settings are read now, once, so changing them later doesn't touch this download, and
		// a retry of this task runs the same delegate with the same values.
		object[] vars = DownloadVars();
		dgvDownloads.Rows[info.Index].Tag = CustomThreadPool.ThreadPool.AddThread(delegate
		{
			// Runs on the pool thread; the id saved here is how updateRowStatus finds this item's
			// row.
			info.ThreadID = Thread.CurrentThread.ManagedThreadId;
			new Download(info, vars).download();
		});
		Track.Action("Download Started");
	}

	/// <summary>
	/// Download's positional options, read from the settings at the time of the click.
	/// </summary>
	private object[] DownloadVars()
	{
		string outputFolder = Settings.Default.outputFolder;
		if (string.IsNullOrEmpty(outputFolder))
		{
			// An empty or unset outputFolder falls back to the user's Videos folder.
			outputFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
		}
		// Does nothing when the folder already exists.
		Directory.CreateDirectory(outputFolder);
		string core = Application.StartupPath + "\\core\\";
		// The output folder ends with exactly one separator: "C:\Videos" and "C:\Videos\" both
		// give "C:\Videos\".
		return new object[]
		{
			this,
			Settings.Default.cookie,
			Settings.Default.useCookie,
			Settings.Default.useProxy,
			Settings.Default.useFilterDuration,
			Settings.Default.filterDurationOperator,
			Settings.Default.filterDurationSeconds,
			Path.GetTempPath(),
			core + "youtube-dl.exe",
			core + "ffmpeg.exe",
			outputFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar,
			true
		};
	}

	private void btnCancel_Click(object sender, EventArgs e)
	{
		// CurrentRow is null when no row is selected, e.g. before the first download.
		if (dgvDownloads.CurrentRow == null) return;
		// Rows and items share indexes, so the selected row's index picks its item.
		items[dgvDownloads.CurrentRow.Index].Cancelled = true;
		CustomThreadPool.ThreadPool.CancelThread((ClientHandler)dgvDownloads.CurrentRow.Tag);
	}

	private void btnRetry_Click(object sender, EventArgs e)
	{
		if (dgvDownloads.CurrentRow == null) return;
		items[dgvDownloads.CurrentRow.Index].Cancelled = false;
		CustomThreadPool.ThreadPool.Retry((ClientHandler)dgvDownloads.CurrentRow.Tag);
	}

	private void ThreadPool_ThreadPoolChanged(object sender, EventArgs e)
	{
		foreach (ClientHandler handle in CustomThreadPool.ThreadPool.GetThreadList())
		{
			// Only Canceled and Aborted are shown from here; other statuses reach the grid through
			// updateRowStatus.
			if (handle.Status != ThreadState.Canceled && handle.Status != ThreadState.Aborted) continue;
			foreach (DataGridViewRow row in dgvDownloads.Rows)
			{
				if (((ClientHandler)row.Tag).ID == handle.ID)
				{
					row.Cells["status"].Value = handle.Status.ToString();
				}
			}
		}
	}

	/// <summary>
	/// Shows value in the cell kind of the row whose download runs on thread threadId; the
	/// progress cell gets progress instead. The last-added item wins, as a finished thread's id may
	/// be given to a later one.
	/// </summary>
	public void updateRowStatus(int threadId, string kind, string value, int progress)
	{
		// Called from pool threads, so the grid is changed on the UI thread; BeginInvoke returns
		// at once and doesn't make the worker wait.
		BeginInvoke(new MethodInvoker(delegate
		{
			ItemInfo info = items.Last(item => item.ThreadID == threadId);
			// E.g. kind "progress" with progress 40 puts 40 in the progress bar cell, while kind
			// "speed" puts value in the Speed column.
			dgvDownloads.Rows[info.Index].Cells[kind].Value = kind == "progress" ? progress : value;
		}));
	}

	/// <summary>
	/// The value of name in the query-string part of text after the first separator, e.g. v of a
	/// watch URL with '?'; null when it is not there.
	/// </summary>
	public string GetArgs(string text, string name, char separator)
	{
		return HttpUtility.ParseQueryString(text.Substring(text.IndexOf(separator) + 1))[name];
	}

	public string safeFileName(string name)
	{
		// Splitting on every invalid file-name character and joining the pieces drops those
		// characters, e.g. "a/b" becomes "ab".
		return string.Concat(name.Split(Path.GetInvalidFileNameChars()));
	}

	/// <summary>
	/// The file in folder whose name without extension is baseName, else "".
	/// </summary>
	public string findFileInDirectory(string folder, string baseName)
	{
		// The name comparison is case-sensitive, and only the folder's top level is searched.
		return Directory.GetFiles(folder).FirstOrDefault(file => Path.GetFileNameWithoutExtension(file) == baseName) ?? "";
	}

	/// <summary>
	/// path when no file is there, else the first free "name (1).ext", "name (2).ext", ...
	/// </summary>
	public string getNextFileName(string path)
	{
		string next = path;
		for (int i = 1; File.Exists(next); i++)
		{
			// Always built from the original path, so "clip.mp4" gives "clip (1).mp4", then "clip
			// (2).mp4", never "clip (1) (2).mp4".
			next = Path.Combine(Path.GetDirectoryName(path), $"{Path.GetFileNameWithoutExtension(path)} ({i}){Path.GetExtension(path)}");
		}
		return next;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			CustomThreadPool.ThreadPool.ThreadPoolChanged -= ThreadPool_ThreadPoolChanged;
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		txtURL = new TextBox();
		cmbFormat = new ComboBox();
		btnDownload = new Button();
		btnCancel = new Button();
		btnRetry = new Button();
		lblLicense = new Label();
		dgvDownloads = new DataGridView();
		((System.ComponentModel.ISupportInitialize)dgvDownloads).BeginInit();
		SuspendLayout();
		txtURL.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		txtURL.Location = new Point(12, 13);
		txtURL.Name = "txtURL";
		txtURL.Size = new Size(430, 23);
		txtURL.TabIndex = 0;
		cmbFormat.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		cmbFormat.DropDownStyle = ComboBoxStyle.DropDownList;
		cmbFormat.Items.AddRange(new object[] { "MP4 video", "MP3 audio" });
		cmbFormat.Location = new Point(448, 12);
		cmbFormat.Name = "cmbFormat";
		cmbFormat.SelectedIndex = 0;
		cmbFormat.Size = new Size(100, 23);
		cmbFormat.TabIndex = 1;
		btnDownload.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		btnDownload.Location = new Point(554, 11);
		btnDownload.Name = "btnDownload";
		btnDownload.Size = new Size(75, 25);
		btnDownload.TabIndex = 2;
		btnDownload.Text = "Download";
		btnDownload.Click += btnDownload_Click;
		btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		btnCancel.Location = new Point(635, 11);
		btnCancel.Name = "btnCancel";
		btnCancel.Size = new Size(75, 25);
		btnCancel.TabIndex = 3;
		btnCancel.Text = "Cancel";
		btnCancel.Click += btnCancel_Click;
		btnRetry.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		btnRetry.Location = new Point(716, 11);
		btnRetry.Name = "btnRetry";
		btnRetry.Size = new Size(75, 25);
		btnRetry.TabIndex = 4;
		btnRetry.Text = "Retry";
		btnRetry.Click += btnRetry_Click;
		dgvDownloads.AllowUserToAddRows = false;
		dgvDownloads.AllowUserToDeleteRows = false;
		dgvDownloads.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		dgvDownloads.Columns.Add("title", "Title");
		dgvDownloads.Columns.Add("status", "Status");
		dgvDownloads.Columns.Add(new DataGridViewColumn(new DataGridViewProgressCell { ProgressBarColor = Color.LimeGreen }) { Name = "progress", HeaderText = "Progress" });
		dgvDownloads.Columns.Add("size", "Size");
		dgvDownloads.Columns.Add("speed", "Speed");
		dgvDownloads.Columns.Add("eta", "ETA");
		dgvDownloads.Columns.Add("info", "Info");
		dgvDownloads.Columns["title"].Width = 200;
		dgvDownloads.Columns["info"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
		dgvDownloads.Location = new Point(12, 45);
		dgvDownloads.MultiSelect = false;
		dgvDownloads.Name = "dgvDownloads";
		dgvDownloads.ReadOnly = true;
		dgvDownloads.RowHeadersVisible = false;
		dgvDownloads.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
		dgvDownloads.Size = new Size(779, 370);
		dgvDownloads.TabIndex = 5;
		lblLicense.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		lblLicense.AutoSize = true;
		lblLicense.Location = new Point(12, 424);
		lblLicense.Name = "lblLicense";
		lblLicense.TabIndex = 6;
		AcceptButton = btnDownload;
		ClientSize = new Size(803, 450);
		Controls.Add(dgvDownloads);
		Controls.Add(lblLicense);
		Controls.Add(btnRetry);
		Controls.Add(btnCancel);
		Controls.Add(btnDownload);
		Controls.Add(cmbFormat);
		Controls.Add(txtURL);
		Name = "frmMain";
		StartPosition = FormStartPosition.CenterScreen;
		Text = BasicInformation.Title;
		((System.ComponentModel.ISupportInitialize)dgvDownloads).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}
}
