// Working replacement for the ExceptionReporter library's report info: holds the exception and
// uptime the crash handler sets, and names the running program from the entry assembly.
using System;
using System.Reflection;

namespace ExceptionReporting.Core
{
    public class ExceptionReportInfo
    {
        public Exception MainException { get; set; }

        public TimeSpan ApplicationUptime { get; set; }

        public string AppName => Assembly.GetEntryAssembly().GetName().Name;

        public string AppVersion => Assembly.GetEntryAssembly().GetName().Version.ToString();
    }
}
