/*
 * Runs all license operations for one product's license file through the LicProtector library,
 * with a named system-wide mutex so that processes sharing the file take turns. Each operation
 * creates its own LicProtectorEXE410 instance, waits on the mutex, prepares the file with the read
 * key, does its work and, in a finally block, calls Quit and releases the mutex only if this call
 * acquired it. Subclasses say where the file lives, which applications they serve and how the GUI
 * and hidden checks run, mostly by calling CheckLicenseDefault or CheckLicenseModuleNoGui. Within
 * this class only Initialize assigns _licenseFile, so it has to run before the operations that
 * read the file. The public checks store their results in the main-module fields that the
 * properties expose.
 */
namespace Licensing
{

   using LicProtector;
   using System;
   using System.Collections.Generic;
   using System.Diagnostics;
   using System.IO;
   using System.Net;
   using System.Reflection;
   using System.Runtime.InteropServices;
   using System.Security.AccessControl;
   using System.Security.Principal;
   using System.Threading;
   using System.Threading.Tasks;
   using System.Windows;

   using InputFramework.MultiUserControls.Utilities;

   [Obfuscation(Feature = "preset(normal)", Exclude = false)]
   abstract class LicenseProjectBase : IDisposable
   {
      /// <summary>
      /// Passed with the file path to every Prepare call and hashed into the mutex name, so
      /// instances built with the same key share one lock.
      /// </summary>
      protected string _readKey;
      protected string _licenseFile;
      /// <summary>
      /// Written directly through the out parameters of CheckLicense and CheckLicenseNoGui, which
      /// bypasses the property setters below.
      /// </summary>
      private bool _mainModuleIsDemo;
      string _mainModuleSerial = "";
      string _mainModuleCustomerName = "";
      string _mainModuleCustomerEmail = "";
      private string _activatedMainModule;
      /// <summary>
      /// Built lazily by ParseAvailableModules; stays null until AvailableModules is first read.
      /// </summary>
      private Dictionary<string, string> _availableModules;
      /// <summary>
      /// Created unowned in the constructor, so every method must call WaitOne before it touches
      /// the license file.
      /// </summary>
      private Mutex _licenseFileMutex;
      protected string _licenseDialogImage;
      private bool _isInitialized;
      /// <summary>
      /// Exposed through IsGuiEnabled and true by default.
      /// </summary>
      private bool _guiEnabled = true;

      public bool IsGuiEnabled
      {
         get { return _guiEnabled; }
         set { _guiEnabled = value; }
      }

      /// <summary>
      /// Creates or opens the shared mutex and builds the dialog image path from the folder that
      /// holds the entry assembly.
      /// </summary>
      public LicenseProjectBase( string readKey, GalroTixConfig config )
      {
         Config = config;
         _readKey = readKey;
         // Everyone gets full control so that a process running under another account can open and
         // wait on the same named mutex.
         var rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
         MutexSecurity ms = new MutexSecurity();
         ms.AddAccessRule(rule);
         var autoLock = false;
         // The Global\\ prefix puts the name in the namespace shared by all sessions; the hash
         // suffix separates products with different read keys.
         var mutexName = "Global\\galrotix" + readKey.GetHashCode();
         // With initiallyOwned false, the constructor does not hold the lock; the out flag
         // reporting whether the mutex already existed is not checked.
         _licenseFileMutex = new Mutex(autoLock, mutexName, out var result, ms);
         _licenseDialogImage = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Resources\galrotix.jpg";
      }

      public string LicenseFile
      {
         get { return _licenseFile; }
      }

      public string MainModuleSerialnumber
      {
         get { return _mainModuleSerial; }
      }

      /// <summary>
      /// Return if the check has found a demo license ( inside trial period )
      /// false if has full license
      /// </summary>
      public bool MainModuleIsDemo
      {
         get { return _mainModuleIsDemo; }
      }

      /// <summary>
      /// Return the customer name saved on the license
      /// </summary>
      public string MainModuleCustomerName
      {
         get { return _mainModuleCustomerName; }
         // A null or whitespace value is ignored and the previous name is kept.
         protected set
         {
            if( !string.IsNullOrWhiteSpace( value ) )
               _mainModuleCustomerName = value;
         }
      }

      /// <summary>
      /// Return the cistomer email saved on the license
      /// </summary>
      public string MainModuleCustomerEmail
      {
         get { return _mainModuleCustomerEmail; }
         // Like the name setter, a blank value leaves the stored email unchanged.
         protected set
         {
            if( !string.IsNullOrWhiteSpace( value ) )
               _mainModuleCustomerEmail = value;
         }
      }

      /// <summary>
      /// Return the module for which the license was checked
      /// </summary>
      public string ActivatedMainModule
      {
         get { return _activatedMainModule; }
         // Also set by CheckLicenseModuleNoGui and CheckLicenseDefault on a successful check;
         // OpenLicenseDialog uses it to choose the module the viewer shows.
         protected set
         {
            _activatedMainModule = value;
         }
      }

      /// <summary>
      /// The first read parses the module list from the license file. If preparing the file fails,
      /// the result is an empty dictionary rather than null, so later reads do not try again.
      /// </summary>
      internal Dictionary<string, string> AvailableModules
      {
         get
         {
            if( _availableModules == null )
               ParseAvailableModules();
            return _availableModules;
         }
      }

      protected GalroTixConfig Config { get; private set; }

      /// <summary>
      /// Implementations return true and the full path when the file exists, otherwise false with
      /// their own fallback value.
      /// </summary>
      protected abstract bool TryFindLicenseFile( out string licenseFile );

      /// <summary>
      /// Opens the license dialog window
      /// </summary>
      public virtual void OpenLicenseDialog()
      {
         // A fresh instance per call; the finally block always calls Quit on it, even after a
         // failure.
         LicProtectorEXE410 lic = GalroTixLicense.CreateLicProtectorEXE410();
         var result = false;
         try {
            Trace.WriteLine( "Checking license file " + _licenseFile + ". Entering mutex session and (potentially) waiting for other processes to finish their license check." );
            try {
               // WaitOne with no timeout blocks until every other holder in any process has
               // released the mutex.
               result = _licenseFileMutex.WaitOne();
               if( !result )
                  throw new TimeoutException( "Could not acquire lock to license file" );
            } catch( AbandonedMutexException ) {
               // An AbandonedMutexException means this thread now owns the mutex, so result is set
               // to true and the finally block still releases it.
               Trace.TraceWarning( "OpenLD: Mutex " + _licenseFileMutex.ToString() + " was abandoned! Continue anyways." );
               result = true;
            }
            Trace.WriteLine( "Mutex is free" );
            lic.Prepare( _licenseFile, _readKey );
            // When no check has recorded a module yet, the viewer keeps whatever main module the
            // file itself reports.
            if( this.ActivatedMainModule != null )
            {
               if( lic.MainModuleID != this.ActivatedMainModule )
               {
                  lic.MainModuleID = this.ActivatedMainModule;
               }
            }
            lic.ShowLicViewer();
         } catch( Exception ex ) {
            // Any failure, including a failed Prepare or viewer error, is logged and shown as an
            // information box instead of being thrown to the caller.
            Trace.WriteLine( "Opening License Viewer failed: " + ex );
            ShowMessageBox( "The license dialog could not be opened.", "Opening license dialog failed.", MessageBoxButton.OK, MessageBoxImage.Information );
         } finally {
            Trace.WriteLine( "Check done, releasing mutex." );
            lic.Quit();
            if( result )
               _licenseFileMutex.ReleaseMutex();
         }
      }

      /// <summary>
      /// Initializes this license instance.
      /// </summary>
      public bool Initialize()
      {
         // Once initialized, reports whether the stored path is set and the file still exists,
         // without searching again.
         if( _isInitialized )
            return !string.IsNullOrWhiteSpace( _licenseFile ) && File.Exists( _licenseFile );
         // Stores the found path in _licenseFile; on failure it holds whatever fallback value the
         // subclass returned.
         return TryFindLicenseFile( out _licenseFile );
      }

      /// <summary>
      /// Checks whether app is licensed to be used optionally aski for activation to the user
      /// returns true if licensed
      /// </summary>
      public bool CheckLicense(GalroTixApplications application)
      {
            // Delegates to the subclass check, which may show registration dialogs, and writes the
            // results into the fields behind the main-module properties.
            return CheckLicense(application, out _mainModuleIsDemo, out _mainModuleSerial, out _mainModuleCustomerName, out _mainModuleCustomerEmail);        
      }

      /// <summary>
      /// Checks whether app is licensed to be used and failed otherwhise
      /// </summary>
      public bool CheckLicenseNoGui( GalroTixApplications application, bool demoIsFailure )
      {
         // Same as CheckLicense but through the hidden check; with demoIsFailure true, a trial
         // license counts as a failed check.
         return CheckLicenseHidden( application, out _mainModuleIsDemo, out _mainModuleSerial, out _mainModuleCustomerName, out _mainModuleCustomerEmail, demoIsFailure );
      }

      /// <summary>
      /// Check interal the passed application or if not possible 
      /// </summary>
      protected abstract bool CheckLicense( GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail );

      /// <summary>
      /// Check interal the passed application
      /// </summary>
      protected abstract bool CheckLicenseHidden( GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail, bool demoIsFailure );

      /// <summary>
      /// Activates a given licence module and provides customer infos *without* GUI
      /// <param name="customerName">Name of customer/language to add</param>
      /// <param name="customerEmail">Email of customer</param>
      /// </summary>
      public LPStatusEXE410 ActivateLicenseNoGui( string module, string serialNumber, string customerName, string customerEmail )
      {
         // Set when the file or module is tampered or expired but the module was activated without
         // offline verification; then the online registration below runs even if the key status
         // would not otherwise require it.
         bool needsReactivation = false;
         LicProtectorEXE410 lic = GalroTixLicense.CreateLicProtectorEXE410();
         var result = false;
         try {
            Trace.WriteLine( "Checking license file " + _licenseFile + ". Entering mutex session and (potentially) waiting for other processes to finish their license check." );
            try {
               result = _licenseFileMutex.WaitOne();
               if( !result )
                  throw new TimeoutException( "Could not acquire lock to license file" );
            } catch( AbandonedMutexException ) {
               Trace.TraceWarning( "OpenLD: Mutex " + _licenseFileMutex.ToString() + " was abandoned! Continue anyways." );
               result = true;
            }

            // Makes a locked license count as an error in the calls that follow.
            lic.LockIsError = true;
            LPStatusEXE410 status = lic.PrepareAdvanced( _licenseFile, _readKey );
            // A tampered file is reopened with PrepareForce; the method continues only if that
            // succeeds and the module needs reactivation, otherwise it returns the PrepareForce
            // status.
            if( status == LPStatusEXE410.lpLicTampered )
            {
               var fixStatus = lic.PrepareForce( _licenseFile, _readKey );
               if( fixStatus == LPStatusEXE410.lpStatusOK )
               {
                  if( lic.GetVerificationOfModule( module ) == 2 ) // 2 <-> module has been activated but not verified offline
                     needsReactivation = true;
                  else
                     return fixStatus; // return main statis if not offline activated
               }
               else
                  return fixStatus; // return fixStatus otherwhise
            }
            else if( status != LPStatusEXE410.lpStatusOK )
               return status;

            if( !needsReactivation )
            {
               string sv = "";
               // Checks the module before any change, so an already activated module is reported
               // and the activation key is not applied again.
               LPStatusEXE410 ls = lic.ValidateEx( module, "", true, ref sv );
               if( (ls == LPStatusEXE410.lpLicTampered) || (ls == LPStatusEXE410.lpLicenceExpired) )
               {
                  if( lic.GetVerificationOfModule( module ) == 2 ) // 2 <-> module has been activated but not verified offline
                     needsReactivation = true;
                  else
                     return ls;
               }
               else if( ls == LPStatusEXE410.lpLicencePassed )
               {
                  ShowMessageBox( "License for " + Name + " " + module + " is already activated", "License Activation", MessageBoxButton.OK, MessageBoxImage.Information );
                  return ls;
               }
               if( !needsReactivation )
               {
                  // Only reached when no reactivation is needed; a status of 2 returns the
                  // validation result from before.
                  var activationStatus = lic.GetWebActivation( module );
                  if( activationStatus == 2 ) // need online activation or deactivation
                     return ls;
                  if( activationStatus == -1 ) // module not existing?
                     return LPStatusEXE410.lpModuleNotFound;
               }
            }

            // The customer values are written into the module under RNM and REM before the key is
            // applied, so the registration request carries them.
            lic.MainModuleID = module;
            lic.SetVal( module, "RNM", customerName );
            lic.SetVal( module, "REM", customerEmail );

            // All three web activation wizard pages are turned off so the online step runs without
            // showing them.
            lic.ShowWAProgressPage = false;
            lic.ShowWAResultPage = false;
            lic.ShowWAStartPage = false;
            lic.SetRegisterSerialNo( serialNumber, false );
            // Applying the key decides the path: passed or already used may go online, any other
            // status is returned as the failure.
            LPStatusEXE410 st = lic.ApplyActivationKey( serialNumber );

            switch( st )
            {
               case LPStatusEXE410.lpLicencePassed:
               case LPStatusEXE410.lpKeyAlreadyUsed:
                  var activationStatusInner = lic.GetWebActivation( module );
                  // Web registration runs when the module reports web activation status 1 or 3, or
                  // when reactivation was flagged above; otherwise the key status is returned as
                  // an offline activation.
                  if( activationStatusInner == 1 || activationStatusInner == 3 || needsReactivation )
                  {
                     LPStatusEXE410 ret;
                     // Up to five attempts, retried only on a web service error with a one second
                     // pause. For example, after the first failure retries is 4 and the box says
                     // Retrying (4); after the fifth failure it shows Retrying (0), sleeps, the
                     // loop ends and lpWebserviceError is returned.
                     var retries = 5;
                     do
                     {
                        ret = lic.WebRegisterExt( "", module, serialNumber, customerEmail, true, "default", "ACTIVATION_SERVICE_PASSWORD", false );
                        --retries;
                        if( ret == LPStatusEXE410.lpWebserviceError )
                        {
                           ShowMessageBox( "Failed to connect to activation server. Retrying (" + retries + ")...", "License Activation", MessageBoxButton.OK, MessageBoxImage.Information );
                           System.Threading.Thread.Sleep( 1000 );
                        }
                     } while( ret == LPStatusEXE410.lpWebserviceError && retries > 0 );
                     // status still holds the first PrepareAdvanced result, so the local run
                     // number is reset to 0 only when a tampered file was registered online again
                     // with success.
                     if( status == LPStatusEXE410.lpLicTampered && ret == LPStatusEXE410.lpStatusOK)
                     {
                        lic.ResetLocalRunNo( 0 );
                     }
                     return ret;
                  }
                  else
                     return st; /* if return from offline activation */
               default:
                  return st; /* if failed to activate */
            }
         } finally {
            // Here the mutex is released before Quit; the other methods call Quit first.
            Trace.WriteLine( "Check done, releasing mutex." );
            if( result )
               _licenseFileMutex.ReleaseMutex();
            lic.Quit();
         }
      }

      /// <summary>
      /// Deactivates a given licence module online *without* GUI
      /// </summary>
      public LPStatusEXE410 DeactivateLicenseNoGui( string module, out string serial )
      {
         // Set early so the out parameter has a value on every return path, including failed
         // prepare.
         serial = "";
         LicProtectorEXE410 lic = GalroTixLicense.CreateLicProtectorEXE410();
         var result = false;
         try {
            Trace.WriteLine( "Checking license file " + _licenseFile + ". Entering mutex session and (potentially) waiting for other processes to finish their license check." );
            try {
               result = _licenseFileMutex.WaitOne();
               if( !result )
                  throw new TimeoutException( "Could not acquire lock to license file" );
            } catch( AbandonedMutexException ) {
               Trace.TraceWarning( "OpenLD: Mutex " + _licenseFileMutex.ToString() + " was abandoned! Continue anyways." );
               result = true;
            }

            // PrepareForce opens the file even when its state would make a normal prepare fail.
            LPStatusEXE410 status = lic.PrepareForce( _licenseFile, _readKey );
            if( status != LPStatusEXE410.lpStatusOK )
               return status;
            // Only modules that report web activation status 2 can be deactivated online; any
            // other status returns lpEntryNotFound without contacting the server.
            if( lic.GetWebActivation( module ) != 2 )
               return LPStatusEXE410.lpEntryNotFound;

            lic.ShowWAProgressPage = false;
            lic.ShowWAResultPage = false;
            lic.ShowWAStartPage = false;
            // The serial is read from the file and handed back to the caller even when
            // deactivation later fails.
            serial = lic.GetSerial( module );
            if( string.IsNullOrEmpty( serial ) )
               return LPStatusEXE410.lpModuleNotFound;

            // Same retry scheme as activation: up to five calls, another attempt only after
            // lpWebserviceError, with a message and a one second pause each time.
            var retries = 5;
            do
            {
               status = lic.DeactivateModule( "", module, serial, true, "default", "ACTIVATION_SERVICE_PASSWORD" );
               --retries;
               if( status == LPStatusEXE410.lpWebserviceError )
               {
                  ShowMessageBox( "Failed to connect to activation server. Retrying (" + retries + ")...", "License Activation", MessageBoxButton.OK, MessageBoxImage.Information );
                  System.Threading.Thread.Sleep( 1000 );
               }
            } while( status == LPStatusEXE410.lpWebserviceError && retries > 0 );
            return status;
         } finally {
            Trace.WriteLine( "Check done, releasing mutex." );
            if( result )
               _licenseFileMutex.ReleaseMutex();
            lic.Quit();
         }
      }

      /// <summary>
      /// Check LI module target without GUIs
      /// </summary>
      /// <param name="module">Name of LI module to check interaction with</param>
      /// <param name="demoIsFailure">If true, a demo/evaluation license will indicate failed check</param>
      /// <returns>True on successful interaction, false if failed</returns>
      protected bool CheckLicenseModuleNoGui( string module, bool demoIsFailure )
      {
         // Runs the full check and discards the serial, demo flag and customer details.
         return CheckLicenseModuleNoGui( module, out string serialNumber, out bool isDemo, out string customerName, out string customerEmail, demoIsFailure );
      }

      /// <summary>
      /// Check LI module target without GUI
      /// </summary>
      /// <param name="module">Name of LI module to check interaction with</param>
      /// <param name="serialNumber">Module seral number</param>
      /// <param name="isDemo">True if a demo/evaluation license module was found</param>
      /// <param name="customerName">Customer name</param>
      /// <param name="customerEmail">Customer email</param>
      /// <param name="demoIsFailure">If false, a demo/evaluation license module will return true on success</param>
      /// <returns>True on successful interaction, false if failed</returns>
      protected bool CheckLicenseModuleNoGui( string module, out string serialNumber, out bool isDemo, out string customerName, out string customerEmail, bool demoIsFailure )
      {
         // Becomes true only for a passed license, or for a demo license when demoIsFailure is
         // false.
         var corrected = false;
         // The out values start empty so they are defined when preparing the file fails and the
         // switch below never runs.
         serialNumber = "";
         customerEmail = "";
         customerName = "";
         isDemo = false;
         LicProtectorEXE410 lic = GalroTixLicense.CreateLicProtectorEXE410();
         var result = false;
         try {
            Trace.TraceInformation( "Licensing::CheckModule {1}: Checking license file {0}. Entering mutex session and (potentially) waiting for other processes to finish their license check.", _licenseFile, module );
            try {
               result = _licenseFileMutex.WaitOne();
               if( !result )
                  throw new TimeoutException( "Could not acquire lock to license file" );
            } catch( AbandonedMutexException ) {
               Trace.TraceWarning( "Licensing::CheckModule {1}: Mutex {0} was abandoned! Continue anyways.", _licenseFileMutex, module );
               result = true;
            }

            Trace.TraceInformation( "Licensing::CheckModule: Mutex is free" );
            // A failed PrepareForce skips the whole check and returns false with empty outputs;
            // exceptions are not caught here and reach the caller after the finally block.
            if( lic.PrepareForce( _licenseFile, _readKey ) == LPStatusEXE410.lpStatusOK )
            {
               lic.LockIsError = true;
               if( lic.MainModuleID != module )
               {
                  // Validation runs against the requested module, so the file's main module is
                  // switched to it first.
                  lic.MainModuleID = module;
               }
               LPStatusEXE410 status = lic.Validate( module, "", true );

               // Serial and customer values are read whatever the validation status, so a failed
               // check can still return them.
               serialNumber = lic.GetSerial( module );
               customerName = lic.GetVal( module, "RNM" ) ?? "";
               customerEmail = lic.GetVal( module, "REM" ) ?? "";
               switch( status )
               {
                  case LPStatusEXE410.lpLicencePassed:
                     corrected = true;
                     break;
                  case LPStatusEXE410.lpLicenceDemoMode:
                     corrected = !demoIsFailure;
                     // isDemo is true for any demo result, even when the check is counted as a
                     // failure.
                     isDemo = true;
                     break;
                  default:
                     Trace.TraceWarning( "Licensing::CheckModule: Result = {0}", status );
                     corrected = false;
                     break;
               }
               if( corrected )
               {
                  // Only a positive check records the module, which OpenLicenseDialog later shows.
                  _activatedMainModule = module;
               }
            }
         } finally {
            Trace.TraceInformation( "Licensing::CheckModule: Releasing mutex." );
            lic.Quit();
            if( result )
               _licenseFileMutex.ReleaseMutex();
         }
         Trace.TraceInformation( "Licensing::CheckModule {1}: {0}", (corrected) ? "positive":"negative", module );
         return corrected;
      }

      /// <summary>
      /// Runs the interactive check: it sets up the registration dialog, fills in saved customer
      /// details, calls PrepareAndCheck, which may show registration UI, and then saves any
      /// customer details the user entered. It returns true only when the second stage reports
      /// lpStatusOK.
      /// </summary>
      protected bool CheckLicenseDefault( string module, string displayProductName, out string serialNumber, out bool isDemo, out string customerName, out string customerEmail )
      {
         isDemo = false;
         serialNumber = "";
         customerName = "";
         customerEmail = "";
         var success = false;

         LicProtectorEXE410 lic = GalroTixLicense.CreateLicProtectorEXE410();
         var result = false;
         try {
            Trace.TraceInformation( "Licensing: Checking license file {0}. Entering mutex session and (potentially) waiting for other processes to finish their license check.", _licenseFile );
            try {
               result = _licenseFileMutex.WaitOne();
               if( !result )
                  throw new TimeoutException( "Could not acquire lock to license file" );
            } catch( AbandonedMutexException ) {
               Trace.TraceWarning( "Licensing: Mutex {0} was abandoned! Continue anyways.", _licenseFileMutex );
               result = true;
            }

            Trace.TraceInformation( "Licensing: Mutex is free" );
            // The registration and dialog settings below are applied before Prepare and
            // PrepareAndCheck, which both follow further down.
            lic.SetRegisterLanguages( "2" ); /* 2 = english */
            lic.CheckSysdateChanged = true;
            lic.UseMAPI = true;
            LPStatusEXE410 status = lic.SetRegisterLicTransfer( true, "default", "ACTIVATION_SERVICE_PASSWORD" );
            // Replaces selected dialog texts with the German and English wording from
            // ChangeLicenseText.
            ChangeLicenseText( lic );
            lic.SetRegisterSettings(
               _licenseDialogImage,
               true,
               true,
               "Jalnezo",
               displayProductName,
               true,
               false,
               "support@vendor.example",
               "",
               true,
               "support@vendor.example",
               false,
               "support@vendor.example",
               "Your registration information is sent to our Activation Center. Please allow 1 to 2 business days to send an unlock key.",
               0,
               "http://vendor.example/buy?" + WebUtility.HtmlEncode( displayProductName ),
               "http://support.vendor.example",
               Path.GetDirectoryName( Assembly.GetEntryAssembly().Location ) + @"\Resources\license-background.png",
               1,0,                  "support@vendor.example",false
            );
            lic.SetEasyGoProperty( "ActionAfterSuccess", "", "1" );

            // A failed first stage is only logged; the second stage below decides the result.
            status = lic.Prepare( _licenseFile, _readKey );
            if( status != LPStatusEXE410.lpStatusOK )
               Trace.TraceWarning( "Licensing: Stage 1 result = {0}", status );
            // PrepareAndCheck runs against the requested module, so the main module is switched to
            // it first.
            if( lic.MainModuleID != module )
            {
               lic.MainModuleID = module;
            }
            lic.LockIsError = true;

            // Saved customer details are copied into the module only when it has no RNM value yet,
            // and only the fields that are not empty.
            LicenseSettings settings = LicenseSettings.Load();
            if( lic.GetVal( module, "RNM" ) == null )
            {
               if( settings.Name != "" )
                  lic.SetVal( module, "RNM", settings.Name );
               if( settings.Email != "" )
                  lic.SetVal( module, "REM", settings.Email );
            }
            string sv = "";
            // Its status alone decides success; a non-OK result is logged and the method goes on
            // to read the customer values.
            status = lic.PrepareAndCheck( _licenseFile, _readKey, module, "", true, false, ref sv );
            if( status != LPStatusEXE410.lpStatusOK )
               Trace.TraceWarning( "Licensing: Stage 2 result = {0}", status );

            customerName = lic.GetVal( module, "RNM" ) ?? "";
            customerEmail = lic.GetVal( module, "REM" ) ?? "";
            // When the action string contains U or A, the non-empty name and email are written
            // back to the saved settings, so the next check can fill them in.
            string action = lic.GetActionsOfLastPrepareAndCheck();
            if( action != null )
            {
               if( action.Contains( "U" ) || action.Contains( "A" ) )
               {
                  if( customerName != "" )
                     settings.Name = customerName;
                  if( customerEmail != "" )
                     settings.Email = customerEmail;
                  settings.Save();
               }
            }
            // A null serial becomes an empty string.
            serialNumber = lic.GetSerial( module ) ?? "";
            if( status == LPStatusEXE410.lpStatusOK )
            {
               success = true;
               _activatedMainModule = module;
               // The demo check calls ValidateEx with false as its third argument, unlike the
               // validation in CheckLicenseModuleNoGui.
               isDemo = lic.ValidateEx(module, "", false, ref sv) == LPStatusEXE410.lpLicenceDemoMode;
               if(isDemo) 
               {
                  Trace.TraceInformation( "Licensing: Is in trial mode" );
               }
            }
         } catch( Exception ex ) {
            // Exceptions are logged and shown to the user with the product name as caption; the
            // method then returns false.
            Trace.TraceError( "Licensing: Exception while checking license {0}", ex );
            ShowMessageBox( "Error validating licence: " + ex.Message, displayProductName, MessageBoxButton.OK, MessageBoxImage.Error );
         } finally {
            Trace.TraceInformation( "Licensing: Releasing mutex." );
            lic.Quit();
            if( result )
               _licenseFileMutex.ReleaseMutex();
         }
         Trace.TraceInformation( "Licensing: Check was {0}", success ? "positive" : "negative" );
         return success;
      }

      /// <summary>
      /// Does same as <see cref="VerifyLicenseOnline"/> but in an Task.
      /// </summary>
      public Task<bool> VerifyLicenseOnlineAsync()
      {
         // Task.Run moves the blocking work, which includes waiting on the mutex and a web
         // request, off the calling thread.
         return Task.Run( () => VerifyLicenseOnline() ).AwaitInSeprateThreadAsync();
      }

      /// <summary>
      /// Verifies if the license is still active online if the user is online.
      /// On error the user is considered online.
      /// </summary>
      private bool VerifyLicenseOnline()
      {
         LicProtectorEXE410 lic = GalroTixLicense.CreateLicProtectorEXE410();
         var result = false;
         try
         {
            Trace.WriteLine( "Checking license file " + _licenseFile + ". Entering mutex session and (potentially) waiting for other processes to finish their license check." );
            try
            {
               result = _licenseFileMutex.WaitOne();
               if( !result )
                  throw new TimeoutException( "Could not acquire lock to license file" );
            }
            catch( AbandonedMutexException )
            {
               Trace.TraceWarning( $"OpenLD: Mutex {_licenseFileMutex.ToString()} was abandoned! Continue anyways." );
               result = true;
            }
            Trace.WriteLine( "Mutex is free" );

            // Only a prepared file whose main module validates as lpStatusOK goes on to the online
            // step; any other status is logged and gives false.
            var prepareResult = lic.PrepareForce( _licenseFile, _readKey );
            if( prepareResult == LPStatusEXE410.lpStatusOK )
            {
               lic.LockIsError = true;
               LPStatusEXE410 status = lic.Validate( lic.MainModuleID, "", true );
               if( status == LPStatusEXE410.lpStatusOK )
               {
                  return VerifyLicenseOnline( lic );
               }
               else
               {
                  Trace.TraceWarning( $"Verification of license not possible because of {status}" );
                  return false;
               }
            }
            else
            {
               Trace.TraceWarning( $"Verification of license not possible because of {prepareResult}" );
               return false;
            }
         }
         finally
         {
            Trace.WriteLine( "Check done, releasing mutex." );
            lic.Quit();
            if( result )
               _licenseFileMutex.ReleaseMutex();
         }
      }

      private bool VerifyLicenseOnline( LicProtectorEXE410 lic )
      {
         // Works on the instance the caller has already prepared and locked; it does not take the
         // mutex itself.
         var serial = lic.GetSerial( lic.MainModuleID );
         Trace.TraceInformation( $"Verify license online ({lic.Projectname} {lic.MainModuleID})" );
         lic.ShowWAStartPage
            = lic.ShowWAResultPage
            = lic.ShowWAProgressPage
            = false;
         try
         {
            var verifyResult = lic.CheckModuleSubscription( "", lic.MainModuleID, serial, true, false, "", "", false );
            Trace.TraceInformation( $"Verify license online result: {verifyResult}" );
            // Only a definite answer from the server fails the check: a passed license, a web
            // service error, an unhandled error or no file access all return true. For example,
            // when the server cannot be reached, lpWebserviceError keeps the user licensed.
            switch( verifyResult )
            {
               case LPStatusEXE410.lpLicencePassed:
               case LPStatusEXE410.lpWebserviceError:
               case LPStatusEXE410.lpUnhandledError:
               case LPStatusEXE410.lpNoLicFileAccess:
                  return true;
               default:
                  return false;
            }
         }
         catch( COMException e )
         {
            // A COM error during the request is also logged and treated as verified.
            Trace.TraceInformation( $"Verify license online exception (is ignored): {e}." );
            return true;
         }
      }

      public abstract bool CanHandleApplication( GalroTixApplications application );
      internal abstract string Name { get; }

      /// <summary>
      /// Returns the module the given key belongs to when the file recognizes it as a serial,
      /// otherwise an empty string; the return inside try still runs the finally block.
      /// </summary>
      internal string CheckSerial(string serialnumber)
      {
         LicProtectorEXE410 lic = GalroTixLicense.CreateLicProtectorEXE410();
         var result = false;
         try {
            Trace.WriteLine( "Checking license file " + _licenseFile + ". Entering mutex session and (potentially) waiting for other processes to finish their license check." );
            try {
               result = _licenseFileMutex.WaitOne();
               if( !result )
                  throw new TimeoutException( "Could not acquire lock to license file" );
            } catch( AbandonedMutexException ) {
               Trace.TraceWarning( "OpenLD: Mutex " + _licenseFileMutex.ToString() + " was abandoned! Continue anyways." );
               result = true;
            }

            // The PrepareForce status is not checked, so the lookups run on whatever state the
            // file is in.
            lic.PrepareForce( _licenseFile, _readKey );
            if( lic.GetKeyIsSerial( serialnumber ) )
               return lic.GetKeyModule( serialnumber );
         } finally {
            Trace.WriteLine( "Check done, releasing mutex." );
            lic.Quit();
            if( result )
               _licenseFileMutex.ReleaseMutex();
         }
         return "";
      }

      private void ParseAvailableModules()
      {
         string str = null;
         LicProtectorEXE410 lic = GalroTixLicense.CreateLicProtectorEXE410();
         var result = false;
         try {
            Trace.WriteLine( "Checking license file " + _licenseFile + ". Entering mutex session and (potentially) waiting for other processes to finish their license check." );
            try {
               result = _licenseFileMutex.WaitOne();
               if( !result )
                  throw new TimeoutException( "Could not acquire lock to license file" );
            } catch( AbandonedMutexException ) {
               Trace.TraceWarning( "OpenLD: Mutex " + _licenseFileMutex.ToString() + " was abandoned! Continue anyways." );
               result = true;
            }

            if( lic.PrepareForce( _licenseFile, _readKey ) == LPStatusEXE410.lpStatusOK )
               str = lic.GetModuleList( true, false );
         } finally {
            Trace.WriteLine( "Check done, releasing mutex." );
            if( result )
               _licenseFileMutex.ReleaseMutex();
            lic.Quit();
         }
         // Built after the mutex is released, so parsing happens outside the lock.
         _availableModules = new Dictionary<string, string>();
         if( str != null )
         {
            // The semicolon-separated list is read as consecutive pairs. For example, "M1;A;M2;B;"
            // splits into 5 parts, 5 / 2 = 2 pairs give M1 to A and M2 to B, and the trailing
            // empty part is dropped. A repeated first element makes Add throw.
            var keys = str.Split( new char[]{';'} );
            for( var iModule = 0; iModule < keys.Length / 2; ++iModule )
               _availableModules.Add( keys[iModule * 2].Trim(), keys[iModule * 2 + 1].Trim() );
         }
      }

      /// <summary>
      /// Each text id gets a German string under language 1 and an English one under language 2;
      /// placeholders such as $email, $product and $1 are passed through unchanged.
      /// </summary>
      internal static void ChangeLicenseText( LicProtectorEXE410 lic )
      {
         lic.SetCustomText( "1", 1765, "Um das Produkt zu aktivieren, benötigen Sie eine Seriennummer. Die Seriennummer sollten Sie von ihrem Händler erhalten haben. Bei Fragen wenden Sie sich per E-Mail an unser Support-Team: support@vendor.example." );
         lic.SetCustomText( "2", 1765, "To activate the product you need a Serial Number. You should already have received a Serial Number from Jalnezo or your reseller. If that is not the case, please contact our support team at support@vendor.example" );

         lic.SetCustomText( "1", 611, "Manuelle Aktivierung" );
         lic.SetCustomText( "2", 611, "Manual Activation" );

         lic.SetCustomText( "1", 643, "Manuelle Aktivierung" );
         lic.SetCustomText( "2", 643, "Manual Activation" );

         lic.SetCustomText( "1", 612, "Verwenden Sie diese Option, wenn Sie auf diesem Computer keinen Zugang zum Internet haben." );
         lic.SetCustomText( "2", 612, "Use this option, if this computer is not connected to the internet." );

         lic.SetCustomText( "1", 705, "Ein Aktvierungsformular (PDF) wurde generiert und sollte nun angezeigt werden." );
         lic.SetCustomText( "2", 705, "The activation form (PDF) was generated and should have been opened already." );

         lic.SetCustomText( "1", 751, "Bitte senden Sie dieses PDF an $email." );
         lic.SetCustomText( "2", 751, "Please send this PDF to $email." );

         lic.SetCustomText( "1", 1776, "Manuelle Registrierung für $product" );
         lic.SetCustomText( "2", 1776, "Manual registration for $product" );

         lic.SetCustomText( "1", 1777, "Bitte senden Sie dieses Dokument an $1" );
         lic.SetCustomText( "2", 1777, "Please send this document to $1" );

         lic.SetCustomText( "1", 1786, "Der folgende Block enthält die Information in automatisch auswertbarer Form. \n--- STARTBLOCK ---\n$1\n--- ENDBLOCK ---" );
         lic.SetCustomText( "2", 1786, "The following block contains the information in an automatically processable form. \n--- STARTBLOCK ---\n$1\n--- ENDBLOCK ---" );

         lic.SetCustomText( "1", 1055,"Zugriff auf Lizenzdatei ist fehlgeschlagen. Ihre Lizenzdatei ist beschädigt oder wurde gesperrt. Bitte kontaktieren sie den Supportdienst.");
         lic.SetCustomText( "2", 1055,"Failed to access license file. The license file is damaged or has been locked. Please contact support.");
      }

      /// <summary>
      /// Uses the application's main window as owner when one exists, so the box stays on top of
      /// it; without one, for example before a main window is shown, it opens without an owner.
      /// </summary>
      private void ShowMessageBox(string messageBoxText, string caption, System.Windows.MessageBoxButton button, MessageBoxImage icon)
      {
         if( Application.Current?.MainWindow != null )
            MessageBox.Show( Application.Current.MainWindow, messageBoxText, caption, button, icon );
         else
            MessageBox.Show( messageBoxText, caption, button, icon );
      }

      /// <summary>
      /// Only disposes the mutex handle; the instance must not be used after this call.
      /// </summary>
      public void Dispose()
      {
         _licenseFileMutex?.Dispose();
      }
   }
}
