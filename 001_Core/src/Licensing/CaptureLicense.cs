/*
 * Configures the capture product's licence through SimpleAppLicense by passing it a fixed
 * verification literal, the Capture application value, a display name, a product code, the licence
 * file name and the given configuration. A static property gives the file's full path from the
 * shared licence folder and the same name, so other code can check for or place the file without
 * constructing this class.
 */
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Licensing
{
    /// <summary>
    /// Internal because no access modifier is given; every behaviour comes from the base class, and
    /// this class only fixes the constructor arguments.
    /// </summary>
    [Obfuscation(Exclude = false, Feature = "preset(normal)")]
    class CaptureLicense : SimpleAppLicense
    {
        /// <summary>
        /// Evaluated on each read, so the result follows any change to
        /// GalroTixLicense.LicenseFolder; with C:\Licences it gives C:\Licences\capture.lic.
        /// </summary>
        internal static string LicenseFilePath => Path.Combine(GalroTixLicense.LicenseFolder, _licenseFilename);
        /// <summary>
        /// One source for the file name, used both by LicenseFilePath and by the base constructor
        /// call below.
        /// </summary>
        private static readonly string _licenseFilename = "capture.lic";

        /// <summary>
        /// The config argument is forwarded untouched; the code CAPTUR is cut to six characters,
        /// matching the length of SKETCH, BRAIN0 and WRITE0.
        /// </summary>
        public CaptureLicense(GalroTixConfig config) :
            base(
                @"P8rSYyKjnSPrKMX45uAoKXP1BNIpbN/FitEVMDv6ddr3lvRJotvS5nMvHYwLy5IlY3/RVtMdOGvSZq21F5GbwPTmzvdom8JgxfJbKzIkCNyB7kBZQe5evBkd4Vi1x+OsrYwIgnd/dmBjWyAtb7IvIZ+yRo0LG0+mLmNINi3eoTpMMQfZ5F3FgpTCmqrIVxHswdiwQJM+he5Jeaafyo8al5XquhY3N+oIWuQW/aO19CKqCD/FkZbAwY5S440gZLndZFJ+YePUEjS05nmwc9GG0fqwtSWJQVnCjdtbL9+v0gDeiWc+iFo83THtK/HrWsbQX2DRtn2UhxqFcrjOtFVJd7Vv6PKSocGEoRFb++V0gvc4+2DyRNxdzjJIRFQBmfmGxtKlYDv08hxyxOwbcrgOZTWL3y8GzyU3FlNhq/7h0KZGMry60Z+p8d+/GoXppn5nlEVOn9dIuPxS2llu5AzFDtHj0ZAnc0IMw6GkjmbT44FxKVKVpUiZthkHYO3U6Cd9xMBq598reOTmqOcv7Opm92v946lNcCjAQVY0XCTIT+JLdI0mbAPka4lCvDK+M9Avq6SbGp/ZOw/EXGvw8rLBLvxVSZCxHbEyaWLWBDXfARN9iStAY99mOFWoLWGRj3t5a/DAMgH6iPkw4jz7C/C2aXZ43QzAhXBaMEoR2syz1ZiF8hUWBamwXwiZgzFRQ3GP8h9ohxeatws5IfDrfG6sNsDrkyqoKniuy63nHS2BqR5HuOm0AyTedQ7NUjBWANvHF89CMMwilcTE4RWSzN1Zm/TcSbZRU3PrKCnuimwNqInFxmnPs/bVDBf6ze0yWJ2Jj3WqG3ykMuDMPus9/pFMoGVM+OUuA5oVarnRn0kAJYho0ahnWRyMoWWmp0vc/Cc4kMyT+pGBBvfHq5ives43f33Vh3H7ZYi37KzPPm6kVIIhXiUtDmTjQGdSc0naJzhEArxubuw/85yg8eSEhE/wFOJUocON/bm3BvWpWfkNvp7xNSLyV9XHNORvg9r25WFwk0H1BGDri4NMkrJJhXSCWtbYbjH6RyO/oA8pToJP3+zSpSksmQirN+KE3YJvIq/cPiCP//F7TWuyHbHQteKC77zv6Kz0s26a3iyDGtq6Tn2OA6IaPfcschWr8+zvDM/uQ9kqI3je8ZcZoPA1cgQgdMGpV8uGXXZENvrNdpz1juM+WRcIKCDQu3Wsc2bnK9wIA+mceZAU+ME6/of6w5lDAEkpnoSW/OPmvcs50yamk0ojlvLYcnqYXbxZkAzPLvD9rILyCUrd+UBG+uCffwsJwQW0jkR/BIBb//1ewWT6nkQwFnCwsXg+FwyA+96j0EbbE65JBVU0npaff+rpHh6mLJR978KXcRFMYNHZKIsoaIWbv+HhNXFaXkE3+yFhDLyPzxOddryDI4s7YL45lSxE5VTXJwpl0o9SEgXvNDcSLutYu9AJNxSeNrfGMFca/qwqPZYzsuGBGYfr0fkTp+4h8PiOtGRDFKJXQjbyykz2hos0CBPuBW2INE3HWuNtWifEplCFPU9d5zgUoH/jEWXtr73ryzHLfCqdu+3PovjccAAy89ggjw4V9UfzPBAwR0+UDn0YXM4ve04CEmTz9NX8KpWoPFtuTm1bXqfXpwu/bjH0kSwtyJ5/6OywGjWO62lQMM+7L017w9hrdvEi0ouS8m5Q4tBbP3ropjE4Pjvwqe72n8Rq9zEaRWVPRmddifLj3dTAveuagww/bthKrRR81Gr8r3KZHeTwkdIg05YOVuy47zjEZj2ZLg9BTvjfdIiRK4UZaSmuhD6+TpfWjT9bJsjUVDR95OnbZ/2b1kOF3h5zuS2/G8zmFngx5jWxsCeG0hW9Huq36nrh+E0fPqz9pLde4tsNyLzgRj4w0yGBdb8vMef98t/XwadcShHPpg9aOaossNL+fhlCPQ8Qd3vjyHDchJmfA87/ULn1bDRMBbnQ83IM8azWywTPJnWtQTRC+OdYCj+ZpyPwL6TcmQT+FDlNm4xA+eG2qelWwzLjBWW6GvOnBy0YV0cvW0tQ63eigRKLlWZITFh/Te2BNAb6nIVn271J/oac39nX/l4TQm0ADRikXXtwX6uRsFiXfI9dLzJ1kL76J+F9eKCRTjo4l3TCxkgkLDwlkSMzUljT5LxpeqegCItQTc+xMSG4HzwKaiWWwZSXiYBKMVK0GTOk5kO2WilY9lNKy23hEu0nf9Fnzmke+48mHywsB6opz7OTuuP0cfkcEjkx9rXWNzakVwKOWLcUwUZP5VTjmoiq5/mkaKSQTtIGedWrnc7Gp5dmW+RWsIHZiKV1ArfAFSahnjSLQpfc99+XT0CLPBuEzCpoTvAgBxsFNGCRUuhLXX2EVJoodNsiYzvsFyWLedWo2A==",
                GalroTixApplications.Capture, @"galrotix capture",  "CAPTUR", _licenseFilename, config )
        {
        }
    }
}
