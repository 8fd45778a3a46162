/*
 * Holds application-wide constants, links and license state, and turns a loaded license into a
 * status text and color for display. LoadLicense reads the public key from an embedded resource,
 * loads the license with it, and writes the result into the shared static properties. Those
 * properties stay null or default until LoadLicense has run, so callers must run it first. Msg
 * shows a message in a modal form.
 */
using System;
using Free_Youtube_Downloader.Properties;

namespace Free_Youtube_Downloader
{
    public static class BasicInformation
    {
        public static Activatar.ProductLicense license { get; set; }
        public static string LicenseStatus { get; set; }
        public static System.Drawing.Color LicenseColor { get; set; }

        public const string Version = "1.0.0.0";
        public const string Title = "EVD - Extreme Video Downloader";
        public const string Description = "Download youtube, facebook, twitter videos";
        public static string LicensingTitle = "Extreme Video Downloader";
        public static short LicensingID = 82;
        public static string Website = "https://www.product-site.example";
        public static string BuyLink = "https://www.product-site.example/pro";
        public static string SupportLink = "https://www.product-site.example/support";
        public static string YTDL_XML = "https://www.product-site.example/updates/ytdl.xml";
        public static string APP_XML = "https://www.product-site.example/updates/app.xml";
        public static string Analytics_ID = "UA-XXXXXXXXX-X";
        /// <summary>
        /// This is read once, when the class is first initialized, so later changes to the setting
        /// are not reflected here.
        /// </summary>
        public static bool TrailActivated = Settings.Default.trailActivated;
       
        public static void LoadLicense()
        {
            // The license name is the ID followed by the title: 82 becomes the text "82" with the
            // title appended directly after it.
            license = new Activatar.ProductLicenseManager(RSAPublicKey()).LoadLicense(LicensingID + LicensingTitle);
            switch (license.Status)
            {
                case Activatar.LicenseStatus.Valid:
                    LicenseStatus = "Licensed";
                    LicenseColor = System.Drawing.Color.Green;
                    break;
                case Activatar.LicenseStatus.ValidInTrial:
                    // The day count comes from the loaded license, so 5 gives "Trial - 5 days
                    // left".
                    LicenseStatus = $"Trial - {license.TrialDaysLeft} days left";
                    LicenseColor = System.Drawing.Color.Green;
                    break;

                case Activatar.LicenseStatus.TrialExpired:
                    LicenseStatus = "Expired";
                    LicenseColor = System.Drawing.Color.Red;
                    break;

                case Activatar.LicenseStatus.LicenseErrors:
                    LicenseStatus = "License Error";
                    LicenseColor = System.Drawing.Color.Red;
                    break;
                case Activatar.LicenseStatus.Invalid:
                    LicenseStatus = "Invalid License";
                    LicenseColor = System.Drawing.Color.Red;
                    break;

                // Any status not matched above is shown as not activated in red.
                default:
                    LicenseStatus = "Not Activated";
                    LicenseColor = System.Drawing.Color.Red;
                    break;
            }
        }
        public static string RSAPublicKey()
        {
            return GetResourceString("Free_Youtube_Downloader.RSAKeys.PublicKey.xml");
        }
        public static string GetResourceString(string resourceName)
        {
            // GetManifestResourceStream returns null for an unknown resource name, which the check
            // below turns into an exception.
            var resource = System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream(resourceName);
            if (resource == null)
            {
                throw new System.IO.FileNotFoundException("Resource not found.");
            }
            // Disposing the reader also closes the resource stream.
            using (var reader = new System.IO.StreamReader(resource))
            {
                return reader.ReadToEnd();
            }
        }

        public static void Msg(string message)
        {
            frmMessage msg = new frmMessage(message);
            // ShowDialog blocks until the form closes, and a form shown this way is not disposed
            // on close, so Dispose is called explicitly.
            msg.ShowDialog();
            msg.Dispose();
        }
    }
}
