using System.Threading.Tasks;
using Licensing;

namespace Licensing
{
    /// <summary>
    /// Bridge to Licensing::GalroTixLicence to support ILicProtectorLicense
    /// </summary>
    internal class GalroTixLicenseService : ILicProtectorLicense
    {
        /// <inheritdoc />
        public string PersonalInformationConsentInfo => GalroTixLicense.PersonalInformationConsentInfo;

        /// <inheritdoc />
        public void SetPersonalInformationConsentInfo() =>
            GalroTixLicense.SetPersonalInformationConsentInfo();
        
        /// <inheritdoc />
        public CheckLicenseResults CheckLicense()
            => GalroTixLicense.CheckLicense();

        /// <inheritdoc />
        public bool IsPersonalEdition => GalroTixLicense.Config.Edition == EditionType.Personal;

        /// <inheritdoc />
        public bool IsDemo => GalroTixLicense.IsDemo;

        /// <inheritdoc />
        public string MainSerialNumber => GalroTixLicense.MainSerialNumber;

        /// <inheritdoc />
        public Task<bool> VerifyLicenseOnlineAsync() => GalroTixLicense.VerifyLicenseOnlineAsync();
    }
}
