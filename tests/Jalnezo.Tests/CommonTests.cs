/*
 * Tests ErrorFeedbackAndRecovery's crash logging and crash recovery, each test instance working in
 * its own temp folder that Dispose removes. Crash builds event args from an exception that was
 * really thrown, so the report can name where it came from. ReportPath formats the template with
 * the current time to find the report written. The recovery test rewrites the process command line
 * through Mono's runtime and restores it in finally.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Common.ErrorFeedback;
using Xunit;

namespace Jalnezo.Tests
{
    /// <summary>
    /// Needs Common.dll.config beside Common.dll (maps kernel32 SetErrorMode under Mono). No test
    /// passes storeLogOnly false: that path shows a dialog or exits the process.
    /// </summary>
    public class CommonTests : IDisposable
    {
        /// <summary>
        /// Only the year fills the name. The path computed here therefore matches the report
        /// written, unless the year turns over in between.
        /// </summary>
        const string Template = "crash-{0:yyyy}.txt";

        /// <summary>
        /// The GUID in "N" form (32 hex digits, no dashes) gives each test instance a folder of its
        /// own; xUnit builds one instance per test.
        /// </summary>
        readonly string _logDir = Path.Combine(Path.GetTempPath(), "jalnezo-crash-" + Guid.NewGuid().ToString("N"));

        string ReportPath => Path.Combine(_logDir, string.Format(Template, DateTime.Now));

        public void Dispose()
        {
            // Some tests never create the folder, so its absence is normal here.
            if (Directory.Exists(_logDir))
            {
                Directory.Delete(_logDir, true);
            }
        }

        static UnhandledExceptionEventArgs Crash(string message)
        {
            try
            {
                // Throwing and catching gives the exception a stack trace, which an exception that
                // was only constructed would lack.
                throw new InvalidOperationException(message);
            }
            catch (Exception ex)
            {
                // true is the IsTerminating flag of the event args.
                return new UnhandledExceptionEventArgs(ex, true);
            }
        }

        /// <summary>Mono's own call: sets the process command line that Environment.GetCommandLineArgs returns.</summary>
        [DllImport("__Internal")]
        static extern int mono_runtime_set_main_args(int argc, string[] argv);

        [Fact]
        public void CrashIsLoggedOnceToReportNamedFromTemplate()
        {
            var recovery = new ErrorFeedbackAndRecovery(_logDir, Template);
            recovery.HandleCrash(Crash("first crash"));
            // A second crash on the same object must add nothing: the report is expected to hold
            // the first crash only.
            recovery.HandleCrash(Crash("second crash"));

            string report = File.ReadAllText(ReportPath);
            Assert.Contains("System.InvalidOperationException", report);
            Assert.Contains("first crash", report);
            Assert.Contains("CommonTests.Crash", report);
            // The report must have been built in full, with no fallback text in place of the
            // details.
            Assert.DoesNotContain("Failed to generate", report);
            Assert.DoesNotContain("second crash", report);
        }

        [Fact]
        public void ReportIsAppendedToFileOfSameName()
        {
            Directory.CreateDirectory(_logDir);
            // A report already present under the same name must survive; the new report is
            // expected after its text.
            File.WriteAllText(ReportPath, "earlier report");
            new ErrorFeedbackAndRecovery(_logDir, Template).HandleCrash(Crash("later crash"));

            string report = File.ReadAllText(ReportPath);
            Assert.StartsWith("earlier report", report);
            Assert.Contains("later crash", report);
        }

        [Fact]
        public void RecoveryNeedsFileOnCommandLineAndRethrowsWhenAsked()
        {
            var recovery = new ErrorFeedbackAndRecovery(_logDir);
            Directory.CreateDirectory(_logDir);
            string recoveryFile = Path.Combine(_logDir, "recovery");
            File.WriteAllText(recoveryFile, "state");
            bool called = false;

            // The callback throws, so a wrongly found file (the test host itself) is never deleted.
            Assert.False(recovery.CheckAndRecoverFromCrash(s => { called = true; throw new InvalidDataException(); }));
            // With the test host's own command line no recovery file is named, so the callback is
            // never called and the result is false.
            Assert.False(called);

            string[] args = Environment.GetCommandLineArgs();
            // The command line becomes the program path followed by the recovery file, which is
            // where CheckAndRecoverFromCrash looks for it.
            mono_runtime_set_main_args(2, new[] { args[0], recoveryFile });
            try
            {
                // With false passed, the callback's exception is expected to leave
                // CheckAndRecoverFromCrash instead of being swallowed.
                Assert.Throws<InvalidDataException>(() => recovery.CheckAndRecoverFromCrash(s => throw new InvalidDataException(), false));
            }
            finally
            {
                // The command line is process-wide, so it is restored even when the assertion
                // fails.
                mono_runtime_set_main_args(args.Length, args);
            }
        }
    }
}
