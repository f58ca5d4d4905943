/*
 * Works out which core license level this machine holds and records it on the core application's
 * configuration object. CheckLicense first probes every known module silently through
 * CheckLicenseHidden, from the largest pro screen count down to the classic ones. Only when none
 * of them is accepted does it read the variant from the registry and pass it to
 * CheckLicenseDefault. Both paths write IsPro and Screens onto _coreConfig, so the licensed level
 * lives on that shared object. The bool results only say whether a license was accepted.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using InputFramework.MultiUserControls.Utilities;

namespace Licensing
{
    [Obfuscation(Exclude = false, Feature = "preset(normal)")]
    internal class CoreLicense : LicenseProjectBase
    {
        internal override string Name { get; } = "galrotix core";
        /// <summary>
        /// Combined with the fixed file name on each read rather than cached; TryFindLicenseFile
        /// checks only this exact path.
        /// </summary>
        internal static string LicenseFilePath => Path.Combine(GalroTixLicense.LicenseFolder, _licenseFilename);

        private static readonly string _productNamePro = "galrotix core pro";
        private static readonly string _productNameClassic = "galrotix core classic";

        private static readonly string _licenseFilename = "wall-core.lic";

        /// <summary>
        /// Typed view of the core application's settings; the license checks store their findings
        /// here, namely the pro flag and the screen count.
        /// </summary>
        private CoreLicenseConfiguration _coreConfig;

        public CoreLicense(GalroTixConfig config) :
            base("EY/ePDG/7a16tjvr3G1WUlH1cg+JLaWuEg8aY5FJoT1Rd0I5fnzafxhy1KAzvhxLiJR9B8LWqSp3iID1I4F95qvXA9+bxkVggAKCnjFW6x1RpzVu7gl9CnOSqJpjXJSTeEB+3V6EzXsD3cFo8+lEquubYjPSHyQ1RN6wYekgzFU37yNIMbxcD4k0kTwW8hnZAJxKdH5+g+SGjaJAyk6uBmFBpG/s5Z9MuTggkYrt7HTL6uoxXzYg4d0PzABYXmWjNRDQSJ1ZVAH1ErtpJOhuNw5W1zJ5W2kG179O8/J7885Nsb9/hfUqceifhHSoR4CSy8qADIFUWR4UQFixB5yKLkZcFnKd30W9IR8DiHh4NT/RYY5gUI2BYjN1naEwCz6rFuD4KFpanbHDFMmWsMt84KjJX4Nx5spezAOFH6OyUdFFZEtwnXE6WTr7cKLZZC9R7Ox9GFQnCKLDVDgOdm2jydMgqtmPVy0bgbo1KpqQy0Pef5rU/FYikWJOiY9wrlW2fXa2nFMvEFQoItgVFTnjHQRUFfqvAT0sAkqfDLmWe+RXUB58EUdqoXQYq7Kye8Klpl4VUsTreVZ2/SLJwO0GxohoEhS1jOWbcA1GXLbqNvKv4ym09VhC/yDF8CmFG1omLBi/k+b28rrwCqqTy3ZJaZ/YLLkUFekKfLkG4yGA/1p/9g+DfYrPgXy3A4wOOf7YgG6edo97h6dTMxbBzL1E73Td+TFpFX/AAdJrI564hUGsTT1+RfUY9R3bVH5okTykRiuqqhMQxImbboEqHEavaqoukDrlyJ5m70pk/5BoYeB8pyTBUp1dh6CzBJfPWLDqCe1240XSGt2mNhFmI+JwmzJ1T4+cUPr9SViET6LBiBHt7AQh7REGnCCEebd9u7nwwCtcffDby9/4VQHV54ZSjKbkrPRFR74LdYTQgTRnrHS9wYPw2HD+oFnIK+mP9Kda8YUcNN2ui/DJbCI0CMOTM9aGP6vMZk9HhLDDU1tHxr2wBTJO8rnnneBlrRzn9jTTUmMH1opmwzre3TaCvWMLubM1PCT3Nv1fVI6bLGh5QZdmKjlxQxmetg2HqeX448KAPYwnXIcjgyXpLbtlJ84TzI0hVk/YS2/d0ODig3V+jTic+os95fBeo+JZ2OKPSoDWksYKOcAGNt+9fRMS6l/84FzTMcRO70fBh9jAd5omYaCq263N4wf5yjWs/l/Q9V7JlAA57avWQnPj0NSRkRTnLsE9UQsFwiGz+Hq3orJj3QbRL7lgYoJArumfvxsfW9tRhesFkyxBE8WAaw9/lWDUyUtBLAfKxkpbgrodUdIgOhl9DCZqF3FKF65NAK14C3T2HCvKufZO321JiloHhopkpNx0QwiNXkFHk7gKD6hUPt9PXpX+eXbqbaV9GB0/edqHHem0DVlT7j0jKWSHI7oJlhjKPdlWoajxlaBrgjTgi6I/pTj1b25s4ICVeeMX7MX3UQa/FYFUBnDEf2c0AZTxX/1J0EkydRsmwCz1t55X7xREDuE+3RSwZzzsqKDf1I0zUST4CtxrUFICTKqB9lEyzb6fb85h0h34/nGpK9W7YNsm/vu12ZcTGdSuXNEZNNfyl9uimPYHHJwzp3HSyIO4l35cxyqsw+2LBn8k9nwtBhkNh62TR4hEjegiiGTwX/4NQDKJkAT8WY0W8a8eLengnJRJ2moG5c+PpRwz58R7lz8DAtxkvHWUe7d7HICePUvSS9oV/9kAdhDUnyiiBgopfIByfqeOhBIychCHlU6SOdR1XlxiHSWEFh1hinfQ1ZVEuhtPR5niHt8wmJMc78TszwGDElkvnrrfvJi3QNEAxi+zD0j8rpQP77U3u9BopyuoS0x+dOnQczVefwYd5rQ66ASTjypEhSBCLYWHNFHJC7klb+7+Rx7c4MmMPJ7QaqiowxOSnlTqYuspWyn/UcBGzxV6wJkKDYvANaejdJs8kAly/xxG7Wh0m1I/bZ+M6IKjqUgs5tnxXsIJagqiJc3jA4SL2eKqdBphXs9SR+U6Rf+VRevMrPuNV+KMPXACfZEHQASIjWOf2QisPUh+fdsqK1rz1bpi6z785ZLXV/XOv9X2mM/C42p51Cns8p/JmKFGBR+nXTx0JPh2nxgkOfRt1uifzafEUJrEkQc7rtBP+ive4/LGEOldULKjcyuKo1xpmtmQtMweePAoME629fFQ1o7LqlbvLD26xr48AOTe/7qlY5QJGHqq8Hfc4zN76Mf+1ZyIW7Asd8PBAKv+lj7lhvly0KFGNB+8AQZ9bwXMTtCplHZot0lE08266jZfPtsjmP+wRRY7bKjxeAEDNAwpN5VfzTPVZWRCmh6X5yUaT9M/o1gZ8zi12Nn0ZUZCM2V3cYvmjBPJEr3Yc5v6WSg64Q==", config)
        {
            // The cast assumes GetAppConfig returns a CoreLicenseConfiguration for Core; any other
            // type throws InvalidCastException during construction.
            _coreConfig = (CoreLicenseConfiguration)config.GetAppConfig(GalroTixApplications.Core);
        }

        protected override bool TryFindLicenseFile(out string licenseFile)
        {
            // licenseFile must be assigned before returning, so it starts empty and stays empty
            // when the file is absent.
            licenseFile = "";
            if (File.Exists(LicenseFilePath))
            {
                licenseFile = LicenseFilePath;
                return true;
            }

            return false;
        }

        public override bool CanHandleApplication(GalroTixApplications application) => application == GalroTixApplications.Core;

        protected override bool CheckLicense(GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail)
        {
            // The silent probe runs first with demoIsFailure set to true; if it accepts any
            // module, its outputs are returned as they are and the registry is never read.
            if( CheckLicenseHidden(
                    application,
                    out isDemo,
                    out serialNumber,
                    out customerName,
                    out customerEmail,
                    true
                ))
            {
                return true;
            }
            // A missing or non-string registry value falls back to PROF99 through the as-cast and
            // the null-coalescing operator.
            string variant = (GalroTixLicense.GetValueFromRegistry("core", "variant", "PROF99") as string) ?? "PROF99";
            // Any variant without CLAS, including an unrecognized one, gets the pro product name.
            string productName = variant.Contains("CLAS")
                ? _productNameClassic
                : _productNamePro;

            // IsPro depends only on PROF, so a variant containing neither CLAS nor PROF is named
            // as pro but flagged as not pro.
            _coreConfig.IsPro = variant.Contains("PROF");
            // Everything after the fourth character is parsed as the screen count: PROF04 gives 4
            // and CLAS02 gives 2. A variant of four characters or fewer, or one with non-digits
            // there, throws.
            _coreConfig.Screens = Int32.Parse(variant.Substring(4));

            
            // The raw variant is the module, and the product name gets a dot plus the screen count
            // padded by D2. For example, PROF04 checks the pro name with .04 appended, and CLAS01
            // checks the classic name with .01.
            return CheckLicenseDefault(variant, productName+"."+ String.Format("{0:D2}",_coreConfig.Screens), out serialNumber, out isDemo, out customerName, out customerEmail);
        }
        /// <summary>
        /// Probes the fixed module list in order and stops at the first one CheckLicenseModuleNoGui
        /// accepts. When several modules are licensed, the highest pro screen count wins, and
        /// classic modules are reached only after all five pro modules fail.
        /// </summary>
        protected override bool CheckLicenseHidden(GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail, bool demoIsFailure)
        {
            isDemo = false;
            // Set before the pro probes so that it is already true when one of them returns early.
            _coreConfig.IsPro = true;

            //test 99 screens
            if (CheckLicenseModuleNoGui("PROF99", out serialNumber, out isDemo, out customerName, out customerEmail, demoIsFailure))
            {
                _coreConfig.Screens = 99;
                return true;
            }

            //test 4 screens
            if (CheckLicenseModuleNoGui("PROF04", out serialNumber, out isDemo, out customerName, out customerEmail, demoIsFailure))
            {
                _coreConfig.Screens = 4;
                return true;
            }

            //test 3 screens
            if (CheckLicenseModuleNoGui("PROF03", out serialNumber, out isDemo, out customerName, out customerEmail, demoIsFailure))
            {
                _coreConfig.Screens = 3;
                return true;
            }

            //test 2 (pro) screens
            if (CheckLicenseModuleNoGui("PROF02", out serialNumber, out isDemo, out customerName, out customerEmail, demoIsFailure))
            {
                _coreConfig.Screens = 2;
                return true;
            }

            //test 1 (pro) screens
            if (CheckLicenseModuleNoGui("PROF01", out serialNumber, out isDemo, out customerName, out customerEmail, demoIsFailure))
            {
                _coreConfig.Screens = 1;
                return true;
            }


            // Cleared before the classic probes; it stays false if they fail as well.
            _coreConfig.IsPro = false;
            //test 2 (classic) screens
            if (CheckLicenseModuleNoGui("CLAS02", out serialNumber, out isDemo, out customerName, out customerEmail, demoIsFailure))
            {
                _coreConfig.Screens = 2;
                return true;
            }

            //test 1 (classic) screens
            if (CheckLicenseModuleNoGui("CLAS01", out serialNumber, out isDemo, out customerName, out customerEmail, demoIsFailure))
            {
                _coreConfig.Screens = 1;
                return true;
            }

            // On total failure the serial number and demo flag are reset, Screens keeps whatever
            // it held before, and customerName and customerEmail keep the values from the last
            // probe.
            serialNumber = "";
            isDemo = false;
            return false;
        }

    }
}
