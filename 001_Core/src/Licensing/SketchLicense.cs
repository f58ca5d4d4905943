/*
 * Ties the sketchboard product to the shared licence base class: the constructor hands
 * SimpleAppLicense a fixed verification literal, the application value, a display name, a product
 * code, the licence file name and the caller's configuration. A static property builds the full
 * path of that same file, so callers can find it without creating a licence object.
 */
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Licensing
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly even though its constructor is
    /// public; no member is overridden, so all checking comes from SimpleAppLicense.
    /// </summary>
    [Obfuscation(Exclude = false, Feature = "preset(normal)")]
    class SketchLicense : SimpleAppLicense
    {
        /// <summary>
        /// Recomputed on every read from GalroTixLicense.LicenseFolder, so a changed folder is seen
        /// next time; with a folder of C:\Licences this yields C:\Licences\sketch.lic.
        /// </summary>
        internal static string LicenseFilePath => Path.Combine(GalroTixLicense.LicenseFolder, _licenseFilename);
        /// <summary>
        /// Used both here and in the base call, so the path and the licence object always name the
        /// same file.
        /// </summary>
        private static readonly string _licenseFilename = "sketch.lic";

        /// <summary>
        /// The literal and config go to the base class unchanged; SKETCH is six characters, like
        /// the other three product codes.
        /// </summary>
        public SketchLicense(GalroTixConfig config) :
            base(@"bsWPVD3jIeQ00NdVjTxvR6h0IhJF3kcf7nA0scLVoL/5267lGSyy/I2lwzATbHdEe9rWSkOMft4U258oOvd7S33YEadaTKXNdmvNNRItHrzmO8HIs0UH4WxzfnzEH/l7wOoQoNDY93yXa/LFXixhmcyvODu3vzqm6ttw592zt/GSXxREw4G9eemOAy+1O50pIBXaqZz66veR7m9RBWvNIrQ+CmuNMZXlIHW5ys/Eiu+rfLDmhpQNt0RXbhIu3KjCvBW6YC5HNCNsOhhXOeDDu0GrLHPW/4MndFKUdtGWHISuVet03YgvWvSiBnhotixH8LSr22wVMKpHrWXNteTHWz/txmXo2l55dcNGR8MjWI9ZHL5Fo8yfWT/gSkZjYUlMFc6ajfonpblVrosicDlJjTg5fqxQSz84RpRGeNYI2xVCtOOJdFa/P/DeSgcBB/UqWgtk1D4OyMaRd2q0VsPtxQizS98HhVXbI0u4+Y2glt6lTfrZwj3QQzuufHaaMS5BzqWobU3UrxXHCPV7mEWDsTriHi7WprGSKdIeMADDH3/AreXZfyfLD2vb6SrtmR384GgxoUhudDZXG5HjBCfDBJHKNOIJOoRR5XxaqFp6dvwIW7BuRti4WqLDf3jmpNfGJzChGzn1LafdhENTkXZ99ma5BEJLHxC7WPA2EMRWUmZ3Vs0qgnK2Zidw9k95EIElv+wNkEebbKhIbx/zfnwrJMp3NlMZDuIrWI+7nSuAaASU3m/zS+/nVo/Zwuq5Cozs1S8RYxDQzPQRo6Fv12VytT45e3t88dVFn7VhhQKzmrVQmTyXdk5QX5TiexgkbS4aYElSGcEoqIRV1XZKhOrrpoUecpNXpQaAGFTor9U/MyUhsdf6Yn6sDrJlfJI0VVBD7DP1ZUx/5veD11sCoLXNFLrp9NphNxvMfq1Y0kl9Fu+w1UGnctGiuS4xRrh7/H9f2As3FYv7Q7DWZJcRJuwCIqqRlbaOQfnLksdnVNJkw3IBBFdTnoiWb8zIrqi79yeg94s8rG1oGipwR0iPLzUuPYiwW9997APv5rA1QiPJRtUg1a0kdr2rrlKDh9LcQlPIHXm5l+MYU/qgPly9uyuslR4no2rb7vKhT4toqyv7I8AtqmyBZtCIr5wlqgx7KlO/8D2r+iy8YaCLf+v7a7oVaPSoeKzm9gR9j3j1bn0+qq8ug+dY0uCX7Cih9Yq/BZheIwQMJcSIKyWaD0jvoKXPi2GzzEFq4yk5vZVtpJKrChU60zZlolGs/QE/Di5a/7D7cjngnseHrjJWSJE99fkm+lLk9VhiZgHT5Xuv0izCDg1s6p1I7UoTIBIcDLZf8JxddWk2krXQ5+pudIrASfxMiQLmG0achyl3VhTsMYYfzbSH21R2G/5sLvtTJd9UMFYlihenB86pgmkN4TFC2smwGE8NqYAE695cEr8LIhThYifN0TZ3Nhe/jNhUMjTSxtnFo7moThL0AR7iZ2AZSF3FLaK427/gwra10K1ftAbUg9hgvDm7KG/lm9PgC9eO8YwwELeuMr89BR3hhW3nHU/GlQztDeEyvH9W5V3VrRD4ICRCspq4AVyQbd3grunx3LWbP79/etyQht/oeYugfie2ikNxEdMNOEuYAl5AMkiGOiR+D8o+VsPMRx3o35lDu49hp0HVrNzH8J9hcZ9LydMm8uQiJdHjf4dGnWbOY65OdciLQGUD9JtI8W9MIPIkhSuVVzrd0wzxeFEl0ZnGU01Kbs+0ecGnbLft3zVQS6yoNQBt/zPFqzC5MYyHZ3FImduE84Iwo3kNQbLBmKeJjWJ5D1Qtq95k/gMhvMBNwMlHqES/U672VKItMofI4ruTLSxkStMBEMn/BxfmdNGTfUNFs2Yb68BZ6jhvq84+3SSs25/N+tOuN5tn6sjKeboNmFIirkKx55FNWsjDXaXaXiRZ8RfzKv9JWi2Ih/wwJyubDG1ALR4CK+AzIWsxclpyk3p30sVb8aRQ5h/qpYXsSD3k4TC1828bs+CYzqHfna8Mi1NQGERY+IhBi5DLP8l1LrJo4GYaOaMw31LGqDFxN2XwX7zjwSVaVaW5vWpp7ybdEEOdoYa031WW3kMKo7+H4WAUI9O0c0zKOJYZ/rcCiL74u1chhmA5U65Mnk/b5y3JYvi18r5ZOGymkw0Jz4JB/p9MipwULcdbtic/M/C1ZgpxVUXIRt8gXT89fUHjPlxgv5dXLsNW+h4Cg9izpTCQEnWPDLPxvgTtCRguyBA3eDVwonOH7qnm90iZjdUmOXrRtCbAliib6kb/REXtnLz8HN0OzdAzAvwheANPgACrt8+euYcBQPwUeYjHSoLcQTA4OJZJAP70YLnEXZ4fdityet+7eWTKc/3IjB0=",
                GalroTixApplications.Sketch, @"galrotix sketchboard", "SKETCH", _licenseFilename, config)
        {
        }
    }
}
