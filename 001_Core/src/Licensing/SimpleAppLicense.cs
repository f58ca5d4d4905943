/*
 * Licenses a product with a single main module: one application, one main module name and one
 * license file name inside GalroTixLicense.LicenseFolder. The interactive check goes through
 * CheckLicenseDefault and the hidden check through CheckLicenseModuleNoGui, both using that main
 * module.
 */
namespace Licensing
{
   using System.IO;
   using LicProtector;

   [System.Reflection.ObfuscationAttribute(Feature = "preset(normal)", Exclude = false)]
   abstract class SimpleAppLicense : LicenseProjectBase
   {
      string _productName;
      string _mainModule;
      string _licenseFilename;
      GalroTixApplications _application;

      public SimpleAppLicense(string readKey, GalroTixApplications application, string productName, string mainModule, string licenseFile, GalroTixConfig config )
         : base( readKey, config )
      {
         _application = application;
         _productName = productName;
         _mainModule = mainModule;
         _licenseFilename = licenseFile;
      }

      public override bool CanHandleApplication( GalroTixApplications application )
      {
         return _application == application;
      }

      protected override bool TryFindLicenseFile( out string licenseFile )
      {
         licenseFile = "";
         // The folder and file name are joined by plain concatenation, so the folder value must
         // end with a path separator.
         var licFile = GalroTixLicense.LicenseFolder + _licenseFilename;
         if( File.Exists( licFile ) )
         {
            licenseFile = licFile;
            return true;
         }
         // When the file is missing, the out path is the empty string, not null.
         return false;
      }

      /// <summary>
      /// The application argument is ignored; this license checks only its own main module.
      /// </summary>
      protected override bool CheckLicense( GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail )
      {
         return CheckLicenseDefault( _mainModule, _productName, out serialNumber, out isDemo, out customerName, out customerEmail );
      }
      protected override bool CheckLicenseHidden( GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail, bool demoIsFailure )
      {
         return CheckLicenseModuleNoGui( _mainModule, out serialNumber, out isDemo, out customerName, out customerEmail, demoIsFailure );
      }

      /// <summary>
      /// The product name also serves as the name in the "already activated" message.
      /// </summary>
      internal override string Name { get{ return _productName; } }
   }
}
