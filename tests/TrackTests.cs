/*
 * Sets Track's factory, client id and host, fires one Action and captures what is written to the
 * console. Once the client guid followed by a newline appears, the page-view query is checked for
 * a hyphenated lowercase path and an encoded title.
 */
using System;
using System.IO;
using Free_Youtube_Downloader.Classes;
using GoogleMeasurementProtocol;
using Xunit;

namespace Free_Youtube_Downloader.Tests
{
    public class TrackTests
    {
        [Fact]
        public void ActionSendsThePageViewOfTheClient()
        {
            var console = Console.Out;
            var output = new StringWriter();
            // A synchronized writer keeps the test's reads and Track's write from interleaving on
            // the StringWriter.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                Track.factory = new GoogleAnalyticsRequestFactory(BasicInformation.Analytics_ID);
                Track.clientGuid = Guid.NewGuid();
                Track.host = "host.example";

                Track.Action("Download Started");

                Assert.True(Wait.Until(() => output.ToString().Contains(Track.clientGuid + Environment.NewLine)));
                Assert.Contains("t=pageview&cid=" + Track.clientGuid + "&dh=host.example&dp=download-started&dt=Download%20Started", output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
