/*
 * Defines the pinboard product's licence by forwarding fixed values to SimpleAppLicense: a
 * verification literal, the Brainstorm application value, a display name, a product code and the
 * licence file name, plus the supplied configuration. A static property combines the shared
 * licence folder with the same file name, so the file's location is known without constructing the
 * licence.
 */
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Licensing
{
    /// <summary>
    /// Internal by default and adds no behaviour of its own; it only chooses the arguments that
    /// SimpleAppLicense receives.
    /// </summary>
    [Obfuscation(Exclude = false, Feature = "preset(normal)")]
    class BrainstormLicense : SimpleAppLicense
    {
        /// <summary>
        /// A getter, not a stored value, so it reads _licenseFilename only after static
        /// initialisation and is unaffected by the field being declared below it; as an inline
        /// field initialiser placed above that field it would see null, and Path.Combine would
        /// throw ArgumentNullException.
        /// </summary>
        internal static string LicenseFilePath => Path.Combine(GalroTixLicense.LicenseFolder, _licenseFilename);
        /// <summary>
        /// Shared by LicenseFilePath and the base constructor, which keeps both pointing at one
        /// file.
        /// </summary>
        private static readonly string _licenseFilename = "brainstorm.lic";

        /// <summary>
        /// The display name differs from the class name; BRAIN0 pads the code to six characters.
        /// </summary>
        public BrainstormLicense(GalroTixConfig config) :
            base(
                @"wj67XbEuRblxyN4vEES4ckqkReN1bIfLz8JyuK7OEySMB7ArvDTWovr8Ke1LPGFiAdj5Nuai8QYtZ2jfpyV5vqpCoDSfFD3BSeb3bn4vbNr6Mnl3ZU5WUGIuWCBKWdHAxzGrbbg8DNRD1Kqwv5noOUAWUoHKXUM05O7bvPHEfOF4ldgJbN4QNH3HlHRcFLYdVxsPGCdtFWzNQZ4F6jH+xF8LzPyDpqdienYcUxrYIJzZnOlgoBT4HSURu4xAW3kDZqssUIbmqD5bGZ1K9vHn941QpwhHZxCmOuTkUAJjPQDdIca/X8BKAnc1ZxMf0K9OrIU/22rvE66ez5SBNwewYBAaqDglRUVCUziFaRCdATtl8hvVjeE/5kbNGBBL8Y7hHG1+lVB9qeZopqvRpolh03ZfDDN02czc9d7p63JmVLapkJb51XEJ8yX4hOHzhY7OP/TiTbdE1qe5gc9xNsjjIBHasqhgB6QNQYbKFkOCrvbBUB/fZLACbKOXuOCJM+fS10ANE3KU5gP8/Q459qAVAsW7OwHPjFREb9ht79XrvRis/CnhUBHZN5EcSYznLDXRAe+nfMaX9VKyJZS8trtzJsHK5aTAoZ5WC1ZG+/3eO8fIwXfF5rpKDMpXb5/rVFC3n2Jcm/kLttfSQVu60rhuGCYL9m70Fy+rUDLNwboij3Ds9MDZQCCmwEWUSECnDCjg/Az1+Bv5FgaTUgY8wzuNmexT14u5Z67Hf2JjCuU0igcsViFhvVWVWdzOAWYekDlR6fHPZz4GKewp3I0+UKvpBHZtr4E9d3YbEc31k7McLMpdc4q9o0It9v42IYPiRA35l9evh8Sv1enVCxiim7mRokrlT0U0rguX9taJfN6gg/eMTrfLPb66mZTnttA0Ol6SovaLLKc4QG7pEPXiaBpxBEN0dHJm5rOf1X/lpJDZ66B1/fHxpIbMVEk8IkGedDOr6sPKgEdgbWuEqARgi7ga52lmNuH0lmfcaRCfZOsqpunCPbvY7ONE0CG1PmnEjVHOGSmsU1YMfz/Xuj8t9X0QjnoecMTRxrqz9zzw8WxQqLln2eSqoPTVwkjSsQlTGIIjOYZsFx8l84y085JUD+qv66/G+iRbgfQ0VBK8Svw3EPn/eimo/J9sVY66p6VlSjw4BD3D/tMPWduqfOkJciyBSt2Eu8n50VfIvNs9WrxwAZvoQ0A+3Ete+5VPdbLMD7RUEFEZMC7FdDfOIvGkx1qA+yMXqOAy9eckliYmAuyWtJHBB2L1td6mbuyhTdf2KzqbDbe7MbNdmOcvlAueCXFl+UWl941Bspmg//A1fOlW35VBZlk/H3xWKsbegec+bbaE8/eAjheXIdztRGWkQBwOH+DIE/D0CHI/GXUmlV2T4DTmR/yaSozyGO2kBzIsKoy5BXiipX4nP9G61S7C1jB/CsLxXibS7JodEmYInTzpdJpDorDu4g3MBeoeWhxZ0JYbcAXttA0AixSkaZXCLaVRHFkngxgp44f2ICcXD+9ODecHFwWsD+gb/ulbqnoAzBSygUGpDvL0U5JOJix4JMYL6vXWFGyuyPYH0thhgulWqR9oSwWzcN8b2YVZ+YDM9ooQ5M7Q4MjswTUvBZZDtD7n5zO/cUDX529k8FX5py5kcRGYyApc7XERjlBn3Nq8CiDuJnLyT2MMBieUCC4f73GHNW9ZDwsyyhKPKLyi/AZfy0H8JoozOjr2FEyLXXVUqno026vimeAUB3mIvXhZAWFR7NyxdN3M27qyAu794Kl1M72vcnhNeP5iD6VUsWyHXz/f0CMzpTSUV98vrOR/3o8hVhzf582b+zyt4lCXWUNIITHfAEqM+m/LpHMhvwvw3TwwYWNHv+uiytj8a9iRxyTddZEtU+UwJRXkL9fEVHHY9/BLytDi61ZlVEn056W5kz+jNAzEoRHS4hK4vTeUVaFBpyfF4sk2JU9EHaBOot5OcOiPyl4J+0oICm2UrcVqStSMPkfKA2BOdSEsAb3fMLRyCLRFvcgTV9aZp+D909ZkHGMTqPkcF+qKjp4ME6IAjo4IKjeYuG6pU9D269bzphOed8tW7DfSa+4JO4b/FpKsh8A6o1pL/D+LiGXoasbBZzzMNVEaPVnKjECX09M+hfDrZihqJ3v7BrqiX022ejZLFUNA6VPEMmIsjEyHcM0oN60Oaj1Voq5zY0m4fBhV6GkebfGtwqYtJ3YksQn+hABT7ES54JNAgv01P/vNtLobR9YfGBmsBzpcnKM40OMa4vJAu1Hr55YQpyr1GhLLoK+DKu+B54iwbGXgYEB2r/Y6iBgi79B5ICDreGWW4du9VDT0vtjwVkkzoRpm272GjRSDUPQDSLjYN5WT3berXNyprpO8ArG2Z06xIME=",
                GalroTixApplications.Brainstorm, @"galrotix pinboard", "BRAIN0", _licenseFilename, config)
        {
        }
    }
}
