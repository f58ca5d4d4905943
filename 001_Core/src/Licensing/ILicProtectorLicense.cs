/*
 * Defines what a license object exposes to callers: consent handling, a synchronous license check,
 * an asynchronous online verification and edition details.
 */
using System.Threading.Tasks;

namespace Licensing
{
    public interface ILicProtectorLicense
    {
        string PersonalInformationConsentInfo { get; }
        void SetPersonalInformationConsentInfo();
        CheckLicenseResults CheckLicense();
        bool IsPersonalEdition { get; }
        bool IsDemo { get; }
        string MainSerialNumber { get; }
        Task<bool> VerifyLicenseOnlineAsync();
    }
}
