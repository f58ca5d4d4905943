/*
 * Wraps a COM license protector that is created late-bound from its ProgID, and turns its numeric
 * status codes into the ErrorType enum. HandleLicenseResult creates the COM object, stores it in
 * _licenseProtector and maps the check result. GetLicenseResult returns that mapped result as an
 * int. The GetViolations and CheckLicense properties query the same stored object, so they reach a
 * protector only after HandleLicenseResult has run; before that, the dynamic call fails and they
 * report -1.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
namespace Licensing
{
    public class LicProtect
    {
        #region MyProperies


        /// <summary>
        /// Holds the last value read by GetViolations, or -1 after a failed call; it is written
        /// only inside the getter.
        /// </summary>
        private int _LP_GetViolations;
        /// <summary>
        /// Gets the violations.
        /// </summary>
        /// <value>The violations.</value>
        public int GetViolations
        {
            get
            {
                // Any exception from the dynamic call is swallowed and reported as -1 rather than
                // propagated, including the binder error raised while _licenseProtector is still
                // null.
                try
                {
                    _LP_GetViolations = _licenseProtector.LP_GetViolations();
                    return _LP_GetViolations;
                }
                catch (Exception)
                {
                    return _LP_GetViolations = -1;
                }
            }
        }

        /// <summary>
        /// Holds the last raw status read by the CheckLicense property, or -1 when the call threw.
        /// </summary>
        private int _LP_CheckLicense;
        /// <summary>
        /// Gets the check license.
        /// </summary>
        /// <value>The check license.</value>
        public int CheckLicense
        {
            get
            {
                // Calls the protector on every read and returns the raw code without mapping it to
                // ErrorType, unlike HandleLicenseResult.
                try
                {
                    _LP_CheckLicense = _licenseProtector.LP_CheckLicense();
                    return _LP_CheckLicense;
                }
                catch (Exception)
                {
                    return _LP_CheckLicense = -1;
                }
            }
        }

        #endregion MyProperies

        /// <summary>
        /// Gets the error type.
        /// </summary>
        /// <param name="error">The error.</param>
        public ErrorType GetErrorType(LicProtector.LPStatusEXE410 error)
        {
            // Maps each listed LPStatusEXE410 member one to one onto the matching ErrorType; any
            // value without a case, such as an unlisted integer cast in HandleLicenseResult, falls
            // through to NotDetermined.
            switch (error)
            {
                case LicProtector.LPStatusEXE410.lpLicencePassed:
                    return ErrorType.NoError;

                case LicProtector.LPStatusEXE410.lpLicenceDemoMode:
                    return ErrorType.DemoVersion;

                case LicProtector.LPStatusEXE410.lpLicFileNotRegistered:
                    return ErrorType.LicenseFileNotRegistered;

                case LicProtector.LPStatusEXE410.lpLicenceExpired:
                    return ErrorType.LicenseExpired;

                case LicProtector.LPStatusEXE410.lpDemoLicenceExpired:
                    return ErrorType.DemoLicenseExpired;

                case LicProtector.LPStatusEXE410.lpTooManyModuleUser:
                    return ErrorType.TooManyModuleUser;

                case LicProtector.LPStatusEXE410.lpUserIsDeactivated:
                    return ErrorType.UserIsDeactivated;

                case LicProtector.LPStatusEXE410.lpNoLicFileAccess:
                    return ErrorType.NoLicenseFileAccess;

                case LicProtector.LPStatusEXE410.lpModuleNotFound:
                    return ErrorType.ModuleNotFound;

                case LicProtector.LPStatusEXE410.lpInvalidLicence:
                    return ErrorType.InvalidLicence;

                case LicProtector.LPStatusEXE410.lpInvalidInstCode:
                    return ErrorType.InvalidInstCode;

                case LicProtector.LPStatusEXE410.lpInvalidLicFile:
                    return ErrorType.InvalidLicenceFile;

                case LicProtector.LPStatusEXE410.lpNoUser:
                    return ErrorType.NoUser;

                case LicProtector.LPStatusEXE410.lpUnsupportedVersion:
                    return ErrorType.UnsupportedVersion;

                case LicProtector.LPStatusEXE410.lpUnhandledError:
                    return ErrorType.UnhandledError;

                case LicProtector.LPStatusEXE410.lpKeyAlreadyUsed:
                    return ErrorType.KeyAlreadyUsed;

                case LicProtector.LPStatusEXE410.lpKeyNotReadable:
                    return ErrorType.KeyNotReadable;

                case LicProtector.LPStatusEXE410.lpNoItem:
                    return ErrorType.NoItem;

                case LicProtector.LPStatusEXE410.lpLicTampered:
                    return ErrorType.LicenseTampered;

                case LicProtector.LPStatusEXE410.lpUnknownLanguage:
                    return ErrorType.UnknownLanguage;

                case LicProtector.LPStatusEXE410.lpSysdateChanged:
                    return ErrorType.SysDateChanged;

                default:
                    return ErrorType.NotDetermined;
            }
        }

        /// <summary>
        /// Enum ErrorType
        /// </summary>
        public enum ErrorType
        {
            /// <summary>
            /// NotDetermined is zero, so it is the default value and also the result when no check
            /// ran; these explicit numbers are what GetLicenseResult returns.
            /// </summary>
            NotDetermined = 0,
            NoError = 1,
            DemoVersion = 2,
            LicenseFileNotRegistered = 3,
            LicenseExpired = 4,
            DemoLicenseExpired = 5,
            TooManyModuleUser = 6,
            UserIsDeactivated = 7,
            NoLicenseFileAccess = 8,
            ModuleNotFound = 9,
            InvalidLicence = 10,
            InvalidInstCode = 11,
            InvalidLicenceFile = 12,
            NoUser = 13,
            UnsupportedVersion = 14,
            UnhandledError = 15,
            KeyAlreadyUsed = 16,
            KeyNotReadable = 17,
            NoItem = 18,
            LicenseTampered = 19,
            UnknownLanguage = 20,
            SysDateChanged = 21
        }

        /// <summary>
        /// Handle License Result
        /// </summary>
        public ErrorType HandleLicenseResult()
        {
            // Stays NotDetermined when the caller's assembly has no GuidAttribute or when the
            // protector returns 0.
            ErrorType this_error_type = ErrorType.NotDetermined;

            // GetCallingAssembly is the assembly that invoked this method, so the check runs only
            // for callers whose assembly carries a GuidAttribute.
            GuidAttribute guidAttribute = (GuidAttribute)Attribute.GetCustomAttribute(Assembly.GetCallingAssembly(), typeof(GuidAttribute));
            if (guidAttribute != null)
            {
                // Creates a new COM instance on every call and keeps it in the field, where the
                // GetViolations and CheckLicense properties then use it.
                _licenseProtector = GetLicenseProtectorObject();
                // Unlike the properties, this call has no try/catch, so a COM failure propagates
                // to the caller.
                int licenseStatus = _licenseProtector.LP_CheckLicense();
                if (licenseStatus != 0)
                    this_error_type = GetErrorType((LicProtector.LPStatusEXE410)licenseStatus);

            }
            return this_error_type;
        }

        /// <summary>
        /// Gets the license protector object.
        /// </summary>
        private dynamic GetLicenseProtectorObject()
        {
            // GetTypeFromProgID returns null when the ProgID is not registered, and CreateInstance
            // then throws ArgumentNullException.
            Type licenseProtectorType = Type.GetTypeFromProgID("WPKFSvr.WPKFLicenceProtector410");
            return Activator.CreateInstance(licenseProtectorType);
        }

        /// <summary>
        /// Late-bound COM object, null until HandleLicenseResult assigns it.
        /// </summary>
        private dynamic _licenseProtector;

        /// <summary>
        /// Handle License Result
        /// </summary>
        public int GetLicenseResult()
        {
            // An int-based enum's GetHashCode equals its underlying value, so LicenseExpired
            // yields 4 and NotDetermined yields 0.
            return HandleLicenseResult().GetHashCode();
        }
    }
}
