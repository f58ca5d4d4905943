// Working replacement for the ExceptionReporter library's report generator: builds a plain-text
// report from the ExceptionReportInfo it is given.
using System;
using System.Text;

namespace ExceptionReporting.Core
{
    public class ExceptionReportGenerator
    {
        readonly ExceptionReportInfo _info;

        public ExceptionReportGenerator(ExceptionReportInfo info)
        {
            _info = info;
        }

        /// <summary>
        /// Application, version, uptime and operating system, then the exception and each inner
        /// exception with its type, message and stack trace.
        /// </summary>
        public string CreateExceptionReport()
        {
            var report = new StringBuilder();
            report.AppendLine("Application: " + _info.AppName);
            report.AppendLine("Version: " + _info.AppVersion);
            report.AppendLine("Uptime: " + _info.ApplicationUptime);
            report.AppendLine("Operating system: " + Environment.OSVersion);
            for (Exception ex = _info.MainException; ex != null; ex = ex.InnerException)
            {
                report.AppendLine();
                report.AppendLine((ex == _info.MainException ? "Exception: " : "Inner exception: ") + ex.GetType().FullName);
                report.AppendLine("Message: " + ex.Message);
                report.AppendLine(ex.StackTrace);
            }
            return report.ToString();
        }
    }
}
