/*
 * Implements ILicProtectorLicense by forwarding each member to the static license class, so
 * callers depend on the interface instead of that shared static state.
 */
using System.Threading.Tasks;

namespace Licensing
{
    internal class GalroTixLicenseService : ILicProtectorLicense
    {
        public string PersonalInformationConsentInfo => GalroTixLicense.PersonalInformationConsentInfo;

        public void SetPersonalInformationConsentInfo()
        {
            GalroTixLicense.SetPersonalInformationConsentInfo();
        }

        public CheckLicenseResults CheckLicense()
        {
            return GalroTixLicense.CheckLicense();
        }

        /// <summary>
        /// Reads the edition the shared config derived from which licence files exist.
        /// </summary>
        public bool IsPersonalEdition => GalroTixLicense.Config.Edition == EditionType.Personal;

        public bool IsDemo => GalroTixLicense.IsDemo;

        public string MainSerialNumber => GalroTixLicense.MainSerialNumber;

        public Task<bool> VerifyLicenseOnlineAsync()
        {
            return GalroTixLicense.VerifyLicenseOnlineAsync();
        }
    }
}
