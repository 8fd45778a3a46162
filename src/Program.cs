using System;
using System.Windows.Forms;
using Free_Youtube_Downloader.Classes;
using Free_Youtube_Downloader.Controls;
using GoogleMeasurementProtocol;

namespace Free_Youtube_Downloader
{
    static class Program
    {
        /// <summary>
        /// The licence is loaded and tracking set up before any window; the splash runs its update
        /// check and closes, then the main window runs until it is closed.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            BasicInformation.LoadLicense();
            Track.factory = new GoogleAnalyticsRequestFactory(BasicInformation.Analytics_ID);
            Track.clientGuid = Guid.NewGuid();
            Track.host = new Uri(BasicInformation.Website).Host;
            CustomThreadPool.ThreadPool.Start();
            Application.Run(new frmSplash());
            Application.Run(new frmMain());
        }
    }
}
