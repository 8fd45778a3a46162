// Stand-in for the Activatar licensing library and its licence service, which no package registry
// serves. It reads the product's public key but can verify no licence: every licence it loads is
// refused as Invalid.
using System.Security.Cryptography;

namespace Activatar
{
    public enum LicenseStatus
    {
        Valid,
        ValidInTrial,
        TrialExpired,
        LicenseErrors,
        Invalid
    }

    public class ProductLicense
    {
        public LicenseStatus Status { get; internal set; }
        public int TrialDaysLeft { get; internal set; }
    }

    public class ProductLicenseManager
    {
        private readonly RSACryptoServiceProvider publicKey = new RSACryptoServiceProvider();

        /// <param name="publicKeyXml">The product's RSA public key in .NET XML form.</param>
        public ProductLicenseManager(string publicKeyXml)
        {
            publicKey.FromXmlString(publicKeyXml);
        }

        public ProductLicense LoadLicense(string productName)
        {
            return new ProductLicense { Status = LicenseStatus.Invalid };
        }
    }
}
