/*
 * Reports page views to Google Analytics through the measurement protocol library, off the calling
 * thread. factory, host and clientGuid have to be set first. Any failure while building or sending
 * the hit, including an unset factory, is swallowed.
 */
using System;
using System.Threading;
using GoogleMeasurementProtocol;
using GoogleMeasurementProtocol.Parameters;
using GoogleMeasurementProtocol.Parameters.ContentInformation;
using GoogleMeasurementProtocol.Parameters.User;
using GoogleMeasurementProtocol.Requests;


namespace Free_Youtube_Downloader.Classes
{
    /*
     * Description: Track function usage.
     */ 
    public static class Track
    {
        public static GoogleAnalyticsRequestFactory factory { get; set; }
        public static Guid clientGuid { get; set; }
        public static string host { get; set; }
        /*
        * Description: sends the page view on a background thread.
        */
        public static void Action(string page)
        {
            // A background thread, so the caller never waits on the network and the thread does
            // not keep the process alive at exit.
            new Thread(new ThreadStart(() => {start(page);})) { IsBackground = true }.Start();
        }

        public static void start(string page)
        {
            try
            {
                IGoogleAnalyticsRequest pageview = factory.CreateRequest("pageview", null);
                pageview.Parameters.Add(new DocumentHostName(host));
                // The path is the page name lowercased with spaces turned into hyphens, so
                // "Download Video" becomes "download-video".
                pageview.Parameters.Add(new DocumentPath(page.ToLower().Replace(" ", "-")));
                pageview.Parameters.Add(new DocumentTitle(page));
                ClientId id = new ClientId(clientGuid);
                pageview.Get(id);
                pageview.PostAsync(id);
                Console.WriteLine(clientGuid.ToString());
            }
            catch (Exception) { }
        }
    }
}
