/*
 * Licenses a bundle of three applications with a single module and product name, using a license
 * file with a fixed name in the shared license folder. The dialog-based CheckLicense and the
 * silent CheckLicenseHidden check the same module, and neither looks at which application asked.
 * One valid license therefore covers every application in _licensedApplications.
 * CanHandleApplication is what limits the bundle to that list.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using InputFramework.MultiUserControls.Utilities;

namespace Licensing
{
    [Obfuscation(Exclude = false, Feature = "preset(normal)")]
    internal class DesktopBundleLicense : LicenseProjectBase
    {
        internal override string Name => _productName;
        /// <summary>
        /// Combined with the fixed file name on each read; TryFindLicenseFile checks only that this
        /// exact path exists.
        /// </summary>
        internal static string LicenseFilePath => Path.Combine(GalroTixLicense.LicenseFolder, _licenseFilename);

        /// <summary>
        /// Applications this license answers for; CanHandleApplication does a linear Contains over
        /// the array, so their order has no effect.
        /// </summary>
        private static readonly GalroTixApplications[] _licensedApplications = new GalroTixApplications[]
        {
            GalroTixApplications.Brainstorm,
            GalroTixApplications.Sketch,
            GalroTixApplications.Write,
        };
        private static readonly string _productName = "Jalnezo Personal Edition";
        private static readonly string _licenseFilename = "desktop-bundle.lic";
        /// <summary>
        /// Shared by both check methods, so changing it changes what the dialog check and the
        /// silent check look for alike.
        /// </summary>
        private static readonly string _mainModule = "DESK";

        public DesktopBundleLicense(GalroTixConfig config) :
            base("82SNXJRWx+kIm9a2ugid/TK7pSKzAhg9N3YU0BCEuoHUktoMrReCf/sm1Rbhr/NV+00gzS9WjlP70HvJw48Y7pFUU7FDeLNrxouf6h7sJlNdOLaiL7T9Yd5K1vBh7SHV2TCNt1ILa1kOlhcMgNmbDsDC1AXm1Pzj6j28d0P8P7hsn4fnt/PRGcK5faUgjJQWgPfcHMhjIv2D2ruY0MnhdreuiI9ihCFePy8uZ3yzAzo/GxoKetNxxlwCJEjzEHSWX2KqNQzQXJYCLL9yzFscpBpfVA4O6yz7nPVn33qmSSCOlKJ2pY3yNn/zVAmSp8ckx/Ql01WFWXJlazgSDtLIxInefXQbR38VPn+PNpMk7vgi/3OCjbeE+8z0xzlt12scMl05XygzxEU6S1UydZs8nJfU7KtKS77qccmvEZ5TVyuoT6u4JXU1SPEEmlh8AP4RLfdIUgMiaypW5wcrqVOHQi8d8mN30Sr8PsX4T5jUDK/759GFKwFY9Ap2YgpixbTMEtc6Wxdrg4r3p/ZoIfyO6MGL7BzFv3JxLHmg1qU/Rgal5PUZAKmCe8TFqwr56+ywpnXis/qomrANNyWCm3fPoHXzVjWt48b6x3GkObFWoWexKV4b/xg+97/PwedLF81VCpUV4hXEuTD57gkBA5S0Ura514eXjmzlxrtPSq2NhizHakX7iXsLv2YVbqPcCAss64eSepS9Bt2OxNJWYTsEj8znoRv5qU4n5/s3oLafxKyDJaaOED8SPq6bbNjOr9sRQ0Eb1kbD05rt7FL5/3iUJapkN7vFG6IlAToNCLUJwMPlxGKHK838czV9crZ9kwQvOavbN98GprVpoZr4WzQ5p3lKitIuwXaI3/7yE8sndQWPiIpRPWVb7yjDCfNkP8VMiJ8hhnyQ4Zxyep3y61TmytYwAGUetAxASs9I9/9XVZzPw5Oy8axPP3pV8OnnSTiyOP+ZwWK0xux2mVx6u6ESrpWEd9Wa0MV9yqquLWi6o8yxWkpx4kKrKh52I/C2qOAT1ab1jI/JXrkbDOOf1Zzl/kzlwe8c6qFbqZp+qBYmk32Ua5Lhu05qHtT+Eph4LfjOdL0AZ8qzzL+8o8dKs6ARWhoclk3fdyzlQENwNJ4AbdaUt2bnjWIk5E1Fca4JweFTmJaH4FchVXXAjnT6V6bTzwHNdx95EydeCLNptfmsXZs2dZ55nz1SrfuMnzCjbau0x8Qy5Xyx9gQ0nvS83wl9W/zsch+HngTmAV8D86SshlmiOjxClfaY7L7bIfj63jTRDX+rJweDOVudyfOghF9KMTr1BIR+NSvELC3FfWslhrksQprowt4v2O6kOfpe3MG3MKtUpE5gXtx/D0TYqJ0ug35o04UafM90xJ1AO2IzmAmO/b5FlDejM+daA6j15AlSgRmPC043SpFg6sjXc8J8z6OwhT3WZlK81bYjZLdqXjXaggMEXxGMYISQ7o8Gw9FsqWw5su1dC8TFFPSgtXCgk25FKmzdl3CNvEynF55sfWEKFOPxOAE1KKsdlj8LUVNtm4xCp2Uc4sk1xaYD16pIW1whTedOlKW6ntXG5wyfEVZyPxeTp0P22EcxHontXmWqS/JsxZ2NuZHsLD+jt+pqAwoNZTWAWPI8S0uwO+ZrAhfUNIqTkWtkWgQn6i5wU8r0evTWvuLiDXqPEUA8EgIj3z+mcUrWkqKYVX4NZLKs5PNY3bXvelTWkggPrRcSlSSOBeU/6EVowqS+fjzZ1+PJE18T/87dJx+n8JwjUWv3jUUSmlidK7GVtyfFDw/7vQfDBQwb7skdCKxyzo51ywaX/1EQwswYZNeCAIEklFMS1btxR6bCdEcOeOzVqXkWJy5R16q2h5rhieH/qHTkdedYpQp0nQ8T7vFinvr6IWqKUVlDLbKRi63/53RWYP91cMr/bbhnu8bZeLUsObSA/vuFs6uQIFdFBnBjgY7Fvajook9EVy27kMvLqRGrrzL4oyqL4BQeDhnB/sRJIjKpMOuPk7HUStm43MCBRRh7WtAM7SRX53T9ZZkD3h8jxXLwgBT/gbPJOZf/9w19tIJS1jsIHHn/xgqFUBSVdodtzKWvBHF1MaxkduhRzewEt7zB2NdIiZIuRZENm4/O3fKmexDBGChtNB8rY+2JyeNh772AsSPdOf8Hr0o9qQAdN2ZbY1kMBCaRJX7QTvHBfmdxVbeozUr4CyME/Evw+z7I+tkeS1B9nzY223he43YkFnlQvhGn5eS+KV7QX4JDezUbrgexwi8s0Orgs7bIvjLojIunHXSIlo0MR+hJorIcroBeoaZVz+nsmwCoO3krtyIgY0CKAHHgAAAVTqeLP/xZACaLlcybWZ6OS2ZmjliJs2HKLkErBPeVtJKmuhNOp2LNlKnHSA==", config)
        {
            // Built by plain concatenation, so the path is only well formed when
            // GlobalSettingsBaseFolder already ends with a directory separator; the only separator
            // added here is the one before logo.jpg.
            _licenseDialogImage = $"{GalroTixLicense.GlobalSettingsBaseFolder}Personal Edition{Path.DirectorySeparatorChar}logo.jpg";
        }

        protected override bool TryFindLicenseFile(out string licenseFile)
        {
            // licenseFile has to be assigned on every path, so it starts empty and is replaced
            // only when the file exists.
            licenseFile = "";
            if (File.Exists(LicenseFilePath))
            {
                licenseFile = LicenseFilePath;
                return true;
            }

            return false;
        }

        public override bool CanHandleApplication(GalroTixApplications application) => _licensedApplications.Contains(application);

        /// <summary>
        /// The application argument is ignored; every application that reaches this check is judged
        /// by the same module and product name.
        /// </summary>
        protected override bool CheckLicense(GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail) => CheckLicenseDefault(_mainModule,
            _productName,
            out serialNumber,
            out isDemo,
            out customerName,
            out customerEmail
        );
        /// <summary>
        /// demoIsFailure is forwarded unchanged, so the caller decides how a demo license counts;
        /// the application argument is ignored here as in CheckLicense.
        /// </summary>
        protected override bool CheckLicenseHidden(GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail, bool demoIsFailure) => CheckLicenseModuleNoGui(
            _mainModule,
            out serialNumber,
            out isDemo,
            out customerName,
            out customerEmail,
            demoIsFailure
        );
    }
}
