using System;
using System.IO;
using System.Reflection;

namespace Jalnezo.Tests
{
    /// <summary>
    /// Runs a static method of this assembly in a new AppDomain, entered through Main so that the
    /// domain has an entry assembly: Licensing and the updater read it and their static state.
    /// </summary>
    public static class TestDomain
    {
        public static void Main(string[] args)
        {
            typeof(TestDomain).Assembly.GetType(args[0]).GetMethod(args[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
        }

        /// <summary>Runs type.method in a domain of the given name and returns what it stored under "result".</summary>
        public static object Run(string friendlyName, Type type, string method)
        {
            var location = typeof(TestDomain).Assembly.Location;
            var domain = AppDomain.CreateDomain(friendlyName, null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(location) });
            try
            {
                domain.ExecuteAssembly(location, new[] { type.FullName, method });
                return domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
