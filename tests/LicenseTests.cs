/*
 * Loads the license using the embedded RSA public key and expects the status Invalid. It then
 * checks that a newly built main window shows this in lblLicense as red text.
 */
using System.Drawing;
using Xunit;

namespace Free_Youtube_Downloader.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void LoadLicenseReadsTheEmbeddedKeyAndTheMainWindowShowsTheRefusalInRed()
        {
            Assert.Contains("<Modulus>", BasicInformation.RSAPublicKey());

            BasicInformation.LoadLicense();

            Assert.Equal(Activatar.LicenseStatus.Invalid, BasicInformation.license.Status);
            using (var window = new frmMain())
            {
                var label = window.Controls["lblLicense"];
                Assert.Equal("Invalid License", label.Text);
                Assert.Equal(Color.Red, label.ForeColor);
            }
        }
    }
}
