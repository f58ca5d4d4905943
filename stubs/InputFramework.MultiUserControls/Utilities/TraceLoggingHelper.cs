// Working replacement for the input framework's trace logging: each program writes its trace to a
// log file in its own folder under a common log folder in the local application data.
using System;
using System.Diagnostics;
using System.IO;

namespace InputFramework.MultiUserControls.Utilities
{
    public class TraceLoggingHelper
    {
        public static TraceLoggingHelper Instance { get; } = new TraceLoggingHelper();

        private static TraceSource[] WpfSources => new[]
        {
            PresentationTraceSources.AnimationSource, PresentationTraceSources.DataBindingSource,
            PresentationTraceSources.DependencyPropertySource, PresentationTraceSources.DocumentsSource,
            PresentationTraceSources.FreezableSource, PresentationTraceSources.HwndHostSource,
            PresentationTraceSources.MarkupSource, PresentationTraceSources.NameScopeSource,
            PresentationTraceSources.ResourceDictionarySource, PresentationTraceSources.RoutedEventSource,
            PresentationTraceSources.ShellSource
        };

        /// <summary>
        /// Sets the level of the WPF trace sources (data binding, markup, ...).
        /// </summary>
        public SourceLevels WPFTraceLevel
        {
            set
            {
                PresentationTraceSources.Refresh();
                foreach (var source in WpfSources)
                {
                    source.Switch.Level = value;
                }
            }
        }

        /// <summary>
        /// Sets whether the default trace listener (debugger output) stays registered.
        /// </summary>
        public bool DefaultTracingEnabled { private get; set; } = true;

        /// <summary>
        /// Gets the log folder of a program: LocalApplicationData\galrotix\Logs\appName.
        /// </summary>
        public static string GetLogDir(string appName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "galrotix", "Logs", appName);
        }

        /// <summary>
        /// Writes the trace (including the WPF trace sources) to the file "folder name.log" in the log folder.
        /// </summary>
        public static void Start(string logDir)
        {
            Directory.CreateDirectory(logDir);
            var listener = new TextWriterTraceListener(Path.Combine(logDir, Path.GetFileName(logDir) + ".log"))
            {
                TraceOutputOptions = TraceOptions.DateTime | TraceOptions.ThreadId
            };
            if (!Instance.DefaultTracingEnabled)
            {
                Trace.Listeners.Remove("Default");
            }
            Trace.Listeners.Add(listener);
            Trace.AutoFlush = true;
            foreach (var source in WpfSources)
            {
                source.Listeners.Add(listener);
            }
            Trace.TraceInformation("Trace logging started: {0}", Environment.CommandLine);
        }
    }
}
