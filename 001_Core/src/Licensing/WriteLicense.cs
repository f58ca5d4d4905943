/*
 * Supplies the paper-writing product's licence settings to SimpleAppLicense: its constructor
 * forwards a fixed verification literal, the Write application value, a display name, a product
 * code, the licence file name and the caller's configuration. A static property joins the common
 * licence folder with that file name, so the file can be located before any licence object exists.
 */
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Licensing
{
    /// <summary>
    /// Internal to its assembly by default; it overrides nothing, so licence handling lies entirely
    /// in SimpleAppLicense.
    /// </summary>
    [Obfuscation(Exclude = false, Feature = "preset(normal)")]
    class WriteLicense : SimpleAppLicense
    {
        /// <summary>
        /// Built on each access, so it reflects the current GalroTixLicense.LicenseFolder; for a
        /// folder of D:\Lic it returns D:\Lic\write.lic.
        /// </summary>
        internal static string LicenseFilePath => Path.Combine(GalroTixLicense.LicenseFolder, _licenseFilename);
        /// <summary>
        /// The same value reaches the base constructor, so the path reported here and the file the
        /// licence object uses cannot drift apart.
        /// </summary>
        private static readonly string _licenseFilename = "write.lic";

        /// <summary>
        /// The long literal is only passed on and is read by the base class; WRITE0 is padded to
        /// six characters, as BRAIN0 is.
        /// </summary>
        public WriteLicense(GalroTixConfig config) :
            base(
                @"XDfTo7Orj7ojbm3jnCGj7NtyyzXbGWDoh1XWmJgFAJm1Hn/ad11iwNKPhQB1SA5uN9xLbmeSwNisH4Zz0tL+BVzihIm8K9qHgx2r4IKVfx2VCgMGqNu1aCRZ6e7STbngxrBJC0UvugiPzuclvNIWbLyaA/ZT8h8DE5sSSe212YJ5726gpc+uhMOZp1KukxjM/LEJo2Go/chLUpiV1980C5nRINiow9Cakk2df34TbJQoQljxRMxNE4f6uCAQTDHaoiTojsVZEF4k1cU8/r/LipJ8GQhXhDL83otrcQMjT8GD7zs/A1VaAl2U6/10EDcPIDhJHzDqbdE6PVWHbbWDsi1dnucOacuZvHwvDMaAwiSUWLmzeCo4EKPlwtwm/n+asygy9TfVSR2TGGr7LnidAJf3QXXuGsUf83s4026bsZdP/uDMjdARD5QuvTc6f5gJxD7Bd7OO7aPLZuS4Mj/e3RVA6xe43nBUoF5X1iY91IRlSXSJupgyR5UwsscNkv3iXJcaH4zOnnhNGL3tgGX2Rv5BkqTP7JfC5Jldj51KnopRmqIr+so+LXMT+ZwS9VDAJ3tdjz/8YQtG1NB7G5p+K9eSG++YB4vjU/qz2rmRUk7nU65uOK3MsWv/fJ/iwR45aTik2lyxeiAabm9wgDwKm2PYgrOOxS19FaMwV0sMjhi9M9/+hqGgm5JzqizKmA7KmHuNbzYt5Rdzpgt7H208L9aRy0NrEtBhKS3IDNeAEHm/GMjxdBE3M5EzMCprtu8OP/gkYmTg5xP8c6ctTEhAhMXM80cYIZUCc2Njso+lGjD4WWLFvphTUT71zHGydzviJvOoIiq5d9ROhDBw3PzZT3uHeqDg7319D4dZdJsX4Sfm19i6/Yv0N0/beoNAOGEmWN+12FnPyy+mzKTXjQ0knAefeXWYV4TzvtUNnw9tlN7CoK1lXzi2M3FHC2Dikuttmz0ks7PhROtohoAAJFLrV88l0sFLxXtCarAiKYt2eY41UuwH+jKyTgPa2GkZmrNsTUZO1T8d0AOIdjoJ/vC+Mh33s/CRduWoXMafgAh6wYSgjWUBhf0jQghym4gp8KXRIoiWfukId5HhtEd4DErE768ziE8vB59AnAm3Gj8R2R4g4TBFWzhbgWV/1tM13bxA9OHRuSW89/Lo4lKuVy3fGCejjbclB01/K61lP1/MXfzUn3xbIoEVj2OxxV4H6FR+OiI3LhZzYSSeCNzJQwqMqnexs4c6Yv45t0rR43WwKgf128k4zzCxUIj4oaWku2AmQ34Ch+Iv0zgrkvFnXlphLFc/mua0V9tdQd0PeEUC7uoFYELXF5cBFvprD6qUaMUPG9dCOfLUoJfeF62SaRb11ME7dyLZ5dIusmUxUggJyRm8+w9xNj9THJN/4YfltgY0pV7KBwhp9gPpYx3ijE0NzgVDWbwAPp7HBMk7rLXXMHiLPjdyBekj63g8ER4L073gp156cKc9kHHeUsuyvrQoJiT1i/NBZCb1SxDlpQ53lwZamuBxioP4Uyn6mEj7KjWVA0+DOJZiVQYiAg/zRSKpBpNZuPae3QojDvY+Z7uV1k/wjWhgNqkxQb3czyiD2pciNxOaMsaDJIcQVor9d4Pe2slf3Adaf5Gk1S4vGL8xFxqFOZN7ERIPv57aTMuoQRI2XMBC+jhABcmvEv1HuSfVLoqc/uJD//bHkxAMFBnIQ5Pa+PI3JE6esiwXl4F8mKvGfhXiYZXaopKEI66pSmFJdrGF449rHSufbDATYXfijumNttCjjh5egdgX1VKLpO7ACmjFRDXsGDMZ4VzkctQxrtcFIekwFUc7nSK/Ya8MQEf7qxD5GgzcjoO9/or0DZKeUan2JhC8T8RQY1XS14X0YPkf2UpFBEZBZkSbn4w5VF5mg6ZsiwGRMnFc9uI5mJDIQSb3uIeyw+oFDDAbZAgp+XINnHtpdR/aHjJ9jMiHXvE37sbL/M6sNtPJacMhznd/RNF2KinHfaXdHeCXOs5Sf54tQE0pk0+uC/uiHJzVfsHGNTTf63btuXVZx5c71YrqpulMXQXsMTAoxcJLH4A73decP7sCdWykaE1g3actGc74OijvRoRHBUwjWS+r7IspUmxEvLBtXbQI7pArYvK9o1si7wFL5ddPLXZJEOJgtg5L+/E14fUWRz/Cvt51meRyqga+TQsHNhnL50ZiS7URV767zfjVEAXn1csAPYAHTzfaWi1AZcHM7esVexN/DACuqTTdJ4E+i99AujHA39G5fkJpae1YKoLn0hbJth+ErRKf7zAeghQG6Lwa098tLIJuMUwexL06Zaej7Ker5+SCRML9a+ZpJlCSq/8JU/sraa5ocgQeIQSAwy4hrofXsgNR++N8I11H+kA=",
                GalroTixApplications.Write, @"galrotix paper",  "WRITE0", _licenseFilename, config )
        {
        }
    }
}
