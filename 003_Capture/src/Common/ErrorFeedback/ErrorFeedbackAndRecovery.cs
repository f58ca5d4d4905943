/*
 * Handles an unhandled exception in stages. It always appends a generated report to a timestamped
 * file in the log folder. Unless only logging is requested, it then gathers same-extension files
 * from that folder as attachments and either shows a crash dialog or restarts automatically.
 * Sending mails the report with those files and deletes them only after a successful send.
 * Restarting has the host write its state through SaveRecoveryFile, relaunches the entry
 * executable with that file's quoted path and exits. On the next start, CheckAndRecoverFromCrash
 * finds that argument through GetRecoveryFile, hands the stream to the host and deletes the file.
 */
using System;
using System.Diagnostics;
using ExceptionReporting.Core;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Runtime.CompilerServices;

namespace Common.ErrorFeedback
{
    /// <summary>
    /// The constructor changes the process error mode, and the uptime that blocks restart loops is
    /// measured from construction, so an instance is best created early.
    /// </summary>
    public class ErrorFeedbackAndRecovery
    {
        // 10 MB
        const long MaxiumBytesToSendAsAttachment = 10000000;

        // 5 MB
        const long MaxiumSingleFileSize = 5000000;

        const string ReportEmailDestination = "bugreport@galrotix.example";
        
        /// <summary>
        /// Static, so every instance in the process serializes its crash handling on this one lock.
        /// </summary>
        static object _singletonLock = new object();

        // After auto-restarting, the new instance of the application is not allowed to exit within this period.
        // This is to prevent processing itself to exit on startup and run a restart-loop, when the recovery file
        // causes a crash on startup.
        static TimeSpan _autoRestartUptime = TimeSpan.FromSeconds(30);
        
        /// <summary>
        /// Formatted with the crash time to name each report; its extension also decides which
        /// files in the log folder are attached.
        /// </summary>
        string _logFilenameTemplate;
        string _logDir;
        /// <summary>
        /// Set when the instance is constructed, not when the process started, so uptime checks
        /// count from construction.
        /// </summary>
        DateTime _startupTime = DateTime.Now;

        string ErrorReportExtension
        {
            get
            {
                // Path.GetExtension keeps the dot, so the default template yields ".txt" and the
                // attachment search pattern becomes "*.txt".
                return Path.GetExtension(_logFilenameTemplate);
            }
        }

        /// <summary>
        /// Invoked during a restart with a freshly created file stream; when null, the new instance
        /// is started with no recovery argument.
        /// </summary>
        public Action<Stream> SaveRecoveryFile { get; set; }

        /// <summary>
        /// When true, no dialog is shown and whether the application relaunches depends only on
        /// uptime.
        /// </summary>
        public bool AutoRestartWithoutDialog { get; set; }

        /// <summary>
        /// Read only on the automatic path; with the dialog, mail goes out only when the dialog
        /// raises SendReport.
        /// </summary>
        public bool SendErrorReportWithoutUserConfirmation { get; set; }

        /// <summary>
        /// Becomes true just before the handler restarts or exits the process and is never reset;
        /// the log-only and early-crash automatic paths leave it false.
        /// </summary>
        public bool IsExiting
        {
            get { return _isExiting; }
        }

        /// <param name="logDir">The directory where the crash reporter can store error messages and recovery information</param>
        /// <param name="logFilenameTemplate">Template for the crash file name. Must contain '{0}' string (like "crash-{0:yyyy-MM-dd_hh-mm-ss}.txt")</param>
        /// <param name="autoRestartWithoutDialog">If set to true, the application will restart under the same conditions as when "Restart" is pressed on the user feedback dialog</param>
        /// <param name="sendErrorReportWithoutUserConfirmation">If set to true, the application will automatically send a crash report to however gets your crash file. You must store privacy sensitive information in different diagnostics files and explicitely attach them to the crash report, as the crash report does not contain any sensitive information by default. </param>
        public ErrorFeedbackAndRecovery(string logDir, string logFilenameTemplate = "crash-{0:yyyy-MM-dd_hh-mm-ss}.txt", bool autoRestartWithoutDialog = false, bool sendErrorReportWithoutUserConfirmation = false)
        {
            this._logDir = logDir;
            this._logFilenameTemplate = logFilenameTemplate;
            this.AutoRestartWithoutDialog = autoRestartWithoutDialog;
            this.SendErrorReportWithoutUserConfirmation = sendErrorReportWithoutUserConfirmation;

            // Runs per instance and adjusts the process-wide error mode before any crash reaches
            // HandleCrash.
            DisableWindowsErrorDialogs();
        }

        bool _isExiting;
        /// <summary>
        /// Never reset, so after the first HandleCrash call, even one that only stored the log,
        /// every later call just traces and returns.
        /// </summary>
        bool _isCrashing;

        public void HandleCrash(UnhandledExceptionEventArgs e, bool storeLogOnly = true)
        {
            Exception unhandledException = e.ExceptionObject as Exception;

            Trace.TraceError("ErrorFeedback: Received unhandled exception: " + unhandledException);

            // Monitor locks are reentrant, so an exception raised on the same thread while the
            // handler runs, such as from the dialog's message loop, passes the lock and is stopped
            // by the flag; a crash on another thread waits here until the first handler is done.
            lock (_singletonLock)
            {
                if (_isCrashing)
                {
                    Trace.TraceError("ErrorFeedback: Unhandled exception while crashing. Cannot handle this one correctly. ");
                    return;
                }


                _isCrashing = true;
                // With the default template the name holds the time to the second in 12-hour form,
                // so two crashes in the same second, or at the same clock time in the morning and
                // afternoon of one day, get the same name and share one file through the appending
                // writer.
                string filename = string.Format(_logFilenameTemplate, DateTime.Now);
                string logFilePath = _logDir + Path.DirectorySeparatorChar + filename;

                // Example: a crash 20 seconds after construction gives 20 s, which is not greater
                // than the 30 s limit, so neither path relaunches the application.
                TimeSpan uptime = DateTime.Now - _startupTime;

                try
                {
                    ExceptionReportInfo info = new ExceptionReportInfo();
                    // The cast throws when the exception object is not an Exception; that lands in
                    // the outer catch and ends the process through FailFast.
                    info.MainException = (Exception)e.ExceptionObject;
                    info.ApplicationUptime = uptime;


                    ExceptionReportGenerator generator = new ExceptionReportGenerator(info);
                    string exceptionReport;
                    try
                    {
                        exceptionReport = generator.CreateExceptionReport().ToString();
                    }
                    catch (Exception reportGenerationException)
                    {
                        Trace.TraceError($"ErrorFeedback: could not generate exception report because of new exception when calling CreateExceptionReport(): {reportGenerationException}");

                        // Create an exception report, that at least contains the exceptions
                        exceptionReport = $"Failed to generate exception report from unhandled exception because of other exception: {reportGenerationException}";
                        exceptionReport += Environment.NewLine + Environment.NewLine;

                        // Can not completely rule out that {info.MainException} causes an exception as well, since it is also used in the above code and it got farther. Should it throw, the outer catch ends the process through FailFast.
                        exceptionReport += $"Original unhandled exception: {info.MainException}";
                    }

                    // Save error report
                    try
                    {
                        // Any failure creating the folder or writing is traced and swallowed, so
                        // the dialog or restart still follows without a report on disk.
                        if (!Directory.Exists(_logDir))
                        {
                            Directory.CreateDirectory(_logDir);
                        }

                        // Opened in append mode, so a report with a name already used is added to
                        // the end of that file.
                        using (StreamWriter sw = new StreamWriter(logFilePath, true))
                        {
                            sw.Write(exceptionReport);
                        }
                    }
                    catch (Exception logStoreException)
                    {
                        Trace.TraceError("ErrorFeedback: Could not store exception to disk because of following new exception: " + logStoreException);
                    }

                    // We have stored the entire crash report on disk here.

                    // If we should only log the report, we are done here
                    if (storeLogOnly)
                        return;

                    // Include diagnostic files written by other parts of the same process into the crash report
                    List<string> diagnosticsFiles = GetDiagnosticFilesToSend();

                    // The file list gathered just above also holds the report written a moment
                    // ago, because it carries the template's extension; this preamble names every
                    // attached path so the user sees them before anything is sent.
                    string report = "Following report will be sent to bugreport@galrotix.example using an encrypted connection (SMTP SSL):" + Environment.NewLine;
                    report += Environment.NewLine + Environment.NewLine;
                    report += "Diagnostics files that will be attached to this report: " + Environment.NewLine;
                    
                    foreach (string diagnosticFile in diagnosticsFiles)
                    {
                        report += diagnosticFile + Environment.NewLine;
                    }

                    report += "The files will be deleted from this computer after they have been sent." + Environment.NewLine;
                    report += Environment.NewLine + Environment.NewLine;

                    // Add privacy warning to crash report
                    exceptionReport = report + exceptionReport;

                    // The subject takes the application name and version from the report info
                    // object.
                    string subject = "Crash - " + info.AppName + " v" + info.AppVersion;

                    // Show crash dialog and wait for response
                    if (!AutoRestartWithoutDialog)
                    {
                        var showDialog = CreateCrashDialog(exceptionReport, subject, info.AppName, diagnosticsFiles);

                        // There could be another OutOfMemoryException thrown, when there is not sufficient memory to restart the application or even show the dialog.
                        try
                        {
                            // A true result restarts with recovery; false exits with code 1.
                            bool? restart = showDialog();
                            if (restart.Value)
                            {
                                _isExiting = true;
                                RestartAndRecover();
                            }
                            else
                            {
                                _isExiting = true;
                                Environment.Exit(1);
                            }
                        }
                        catch (OutOfMemoryException)
                        {
                            // Only OutOfMemoryException is handled here; any other exception from
                            // the dialog reaches the outer catch and fails fast.
                            _isExiting = true;
                            if (uptime > _autoRestartUptime)
                                RestartAndRecover();
                            else
                                Trace.TraceError("ErrorFeedback: The application is not restarted, because it was not running longer than " + _autoRestartUptime.TotalSeconds + " seconds in order to prevent restart loops");
                        }
                    }
                    else
                    {
                        try
                        {
                            // Sending is synchronous and comes before the restart, so the relaunch
                            // waits until the mail attempt finishes or fails.
                            if (SendErrorReportWithoutUserConfirmation)
                            {
                                SendAndClearAllDiagnosticsData(exceptionReport, subject, "autorestart", diagnosticsFiles);
                            }
                        }
                        catch (Exception sendErrorReportException)
                        {
                            Trace.TraceWarning("ErrorFeedback: Could not automatically send error report because of: " + sendErrorReportException);
                        }

                        if (uptime > _autoRestartUptime)
                            RestartAndRecover();
                        else
                        {
                            // Unlike the dialog's out-of-memory branch, this short-uptime case
                            // ends the process, so it never keeps running after the crash.
                            Trace.TraceError("ErrorFeedback: The application is not restarted, because it was not running longer than " + _autoRestartUptime.TotalSeconds + " seconds in order to prevent restart loops");
                            // Exit the process to prevent the program from running in a broken state
                            // No need to set _isExiting = true;
                            Environment.Exit(1);
                        }
                    }
                }
                catch (Exception newException)
                {
                    Trace.TraceError("ErrorFeedback: Could not store exception because of following new exception: " + newException);
                    // FailFast ends the process at once, without running finally blocks or further
                    // handlers.
                    Environment.FailFast("Application crash: " + newException);
                }
            }
        }

        /// <summary>
        /// Kept out of HandleCrash, so that logging a crash loads no WPF type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Func<bool?> CreateCrashDialog(string exceptionReport, string subject, string appName, List<string> diagnosticsFiles)
        {
            var dialog = new ErrorReporting.CrashDialog();
            dialog.ReportText = exceptionReport;
            dialog.ApplicationName = appName;
            dialog.ReceiverName = "galrotix";
            // The handler reads UserComments when the event fires and sends while the
            // dialog is still open; sending does not affect the restart choice.
            dialog.SendReport += delegate { SendAndClearAllDiagnosticsData(exceptionReport, subject, dialog.UserComments, diagnosticsFiles); };
            return dialog.ShowDialog;
        }

        /// <summary>
        /// Determines if the application was restarted as result of a crash
        /// </summary>
        public bool CheckAndRecoverFromCrash(Action<Stream> loadRecoveryFileCallback, bool handleExceptions = true)
        {
            try
            {
                // Returns true only when a recovery argument was found and the callback finished
                // reading it; the file is deleted only after that.
                string recoveryFile = GetRecoveryFile();
                if (recoveryFile != null)
                {
                    using (FileStream fs = new FileStream(recoveryFile, FileMode.Open))
                    {
                        loadRecoveryFileCallback(fs);
                    }

                    // Deleting after loading means a later launch with the same argument finds no
                    // file and starts empty.
                    File.Delete(recoveryFile);
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (handleExceptions)
                {
                    Trace.WriteLine("Failed to check for recovery file or load recovery file: " + ex);
                    return false;
                }
                else
                {
                    // With handleExceptions false, a failing callback propagates and the recovery
                    // file stays on disk.
                    throw;
                }
            }

            return false;
        }

        public string GetRecoveryFile()
        {
            // The first argument is the executable path, which is rooted and exists but is skipped
            // unless it sits directly in the log folder.
            string[] cmdArgs = Environment.GetCommandLineArgs();

            foreach (string arg in cmdArgs)
            {
                try
                {
                    // file argument must refer to an existing file
                    if (Path.IsPathRooted(arg) && File.Exists(arg))
                    {
                        // the file needs to be in the client/recovery 
                        // directory. Otherwise the handler would break when
                        // the executable is simply clicked from somewhere else.
                        string fullCrashFileDir = Path.GetFullPath(Path.GetDirectoryName(arg));
                        // Comparison is exact and case-sensitive after normalisation, so the file
                        // must lie directly in the log folder, not a subfolder, and a log folder
                        // given with a trailing separator never matches the directory name.
                        string fullCrashLogDir = Path.GetFullPath(_logDir);
                        if (Object.Equals(fullCrashFileDir, fullCrashLogDir))
                        {
                            return arg;
                        }
                    }
                }
                catch
                {
                    // just skip the argument
                }
            }

            // None of our command arguments are a recoveryfile
            return null;
        }
        private void RestartAndRecover()
        {
            string recoveryFilename = "";

            // Must we save a recovery file?
            if (SaveRecoveryFile != null)
            {
                try
                {
                    if (!Directory.Exists(_logDir))
                    {
                        Directory.CreateDirectory(_logDir);
                    }

                    // The name has no extension, so the report-extension search does not pick it
                    // up for crash mails; the millisecond part keeps two restarts from sharing a
                    // name.
                    string timestampFilename = DateTime.Now.ToString("recovery-yyyy-MMM-dd-HH-mm-ss-fff");
                    recoveryFilename = Path.Combine(_logDir, timestampFilename);

                    // FileMode.Create truncates any existing file; an exception from the host
                    // callback drops the recovery argument, but the relaunch still happens.
                    using (FileStream fs = new FileStream(recoveryFilename, FileMode.Create))
                    {
                        SaveRecoveryFile(fs);
                    }
                }
                catch
                {
                    // Failed to save recovery file, start up empty
                    recoveryFilename = "";
                }
            }

            try
            {
                string recoveryArg = "";
                if (recoveryFilename != "")
                {
                    // Quoted so a path containing spaces arrives as one argument, which
                    // GetRecoveryFile then matches against the log folder.
                    recoveryArg = "\"" + recoveryFilename + "\"";
                }

                // Relaunches the entry assembly's file; a failure to start is swallowed and the
                // process still exits below.
                Process.Start(Assembly.GetEntryAssembly().Location, recoveryArg);
            }
            catch
            {
            }
            try
            {
                Environment.Exit(1);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Tries to send the files and deletes the files afterwards
        /// </summary>
        private void SendAndClearAllDiagnosticsData(string exceptionReport, string subject, string userComments, IList<string> filesToSend)
        {
            try
            {
                // SendErrorReport traces and returns false on any failure, so unsent files stay on
                // disk and can be attached to a later report.
                bool reportSent = SendErrorReport(exceptionReport, subject, userComments, filesToSend);

                if (reportSent)
                {
                    // Delete the files after the error report was sent.
                    foreach (string fileToSend in filesToSend)
                    {
                        try
                        {
                            // A failed deletion is traced per file and does not stop the loop; the
                            // new crash report is deleted too whenever it was attached.
                            File.Delete(fileToSend);
                        }
                        catch(Exception ex)
                        {
                            Trace.TraceInformation($"Could not delete diagnostics file {fileToSend}: {ex}"); 
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Could not send diagnostics information because of: " + ex);
            }
        }


        /// <summary>
        /// Retrieves a list of files stored in the log directory and checks the file size
        /// </summary>
        /// <returns></returns>
        private List<string> GetDiagnosticFilesToSend()
        {
            // We should not attach more than 10 MB in one email nor attach one file that is larger than 5 MB.
            long bytesToSend = 0;
            List<string> filesToSend = new List<string>();

            // Directory.GetFiles runs outside the per-file try, so a missing or unreadable log
            // folder throws out of this method into HandleCrash's outer catch.
            foreach (string filename in Directory.GetFiles(_logDir, "*" + ErrorReportExtension))
            {
                try
                {
                    FileInfo fi = new FileInfo(filename);
                    // Example with files of 4, 6, 3 and 4 MB in the order GetFiles returns: 4 is
                    // added (total 4), 6 is skipped, 3 is added (total 7), the last brings the
                    // total to 11, over the limit, so the loop stops and later files are never
                    // looked at.
                    if (fi.Length < MaxiumSingleFileSize)
                    {
                        bytesToSend += fi.Length;

                        if (bytesToSend > MaxiumBytesToSendAsAttachment)
                            break;

                        filesToSend.Add(filename);
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation($"Could not access file {filename} sending in crash report: {ex}"); 
                }
            }

            return filesToSend;
        }

        /// <summary>
        /// Sends an error report with the given parameters. If files are provided, they are sent as additional attachments.
        /// </summary>
        private bool SendErrorReport(string exceptionReport, string subject, string userComments, IList<string> storedDiagnosticFiles = null)
        {
            try
            {
                string hostAddress = "mail.reportrelay.example";
                int port = 587;

                string from = "bugreport-sender@galrotix.example";
                string password = "<SMTP_PASSWORD>";

                System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient();

                smtp.Host = hostAddress;
                smtp.Port = port;

                // Secure connections will send rubbish by default. This is wrong.
                // We need to configure explicitely to use SMTP over SSL
                smtp.EnableSsl = true;
                smtp.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
                smtp.UseDefaultCredentials = false;
                smtp.Credentials = new System.Net.NetworkCredential(from, password);

                System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage(from, ReportEmailDestination)
                {
                    Subject = subject,
                    Body = "User Comments: \r\n" + userComments + "\r\n\r\n" + exceptionReport 
                };
                
                // Disposing the message also disposes its attachments, releasing the file handles
                // before the caller deletes the files; disposing the client closes its connection.
                using (smtp)
                using (message)
                {
                    if (storedDiagnosticFiles != null)
                    {
                        foreach(var filename in storedDiagnosticFiles)
                        {
                            // A file that has vanished or cannot be read throws here; the whole
                            // send then returns false and nothing is deleted.
                            message.Attachments.Add(new System.Net.Mail.Attachment(filename));
                        }
                    }

                    // Synchronous
                    smtp.Send(message);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Could not send exception because of following new exception: " + ex);
                return false;
            }

            return true;
        }

        private void DisableWindowsErrorDialogs()
        {
            // http://blogs.technet.com/b/askperf/archive/2008/09/24/faq-automatically-close-your-hung-apps-or-disable-pop-up-errors.aspx
            // Disable popup dialogs.
            NativeMethods.SetErrorMode(NativeMethods.SetErrorMode(NativeMethods.ErrorModes.SYSTEM_DEFAULT) | NativeMethods.ErrorModes.SEM_NOGPFAULTERRORBOX | NativeMethods.ErrorModes.SEM_FAILCRITICALERRORS | NativeMethods.ErrorModes.SEM_NOOPENFILEERRORBOX);
        }

        internal static class NativeMethods
        {

            [System.Runtime.InteropServices.DllImport("kernel32.dll")]
            internal static extern ErrorModes SetErrorMode(ErrorModes mode);

            [FlagsAttribute]
            internal enum ErrorModes : uint
            {
                SYSTEM_DEFAULT = 0x0,
                SEM_FAILCRITICALERRORS = 0x0001,
                SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
                SEM_NOGPFAULTERRORBOX = 0x0002,
                SEM_NOOPENFILEERRORBOX = 0x8000
            }
        }
    }
}
