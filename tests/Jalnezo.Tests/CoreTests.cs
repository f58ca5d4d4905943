using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Input;
using Core.GUI;
using mil.PointDeviceServiceLib;
using Xunit;

namespace Jalnezo.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Replays the given pen input through the Anoto pen stand-in into a started manager, behind
        /// Core's provider proxy, until the manager has processed the given number of pen ups.
        /// </summary>
        private static AnotoPointDeviceProviderProxy Replay(PointDeviceManager manager, IEnumerable<string> input, int penUps, Action<AnotoPointDeviceProviderProxy> prepare = null)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, input);
            // Set before the proxy is built and the manager started, then cleared in finally so
            // later managers get no replay input.
            Environment.SetEnvironmentVariable("JALNEZO_PEN_INPUT", path);
            try
            {
                var proxy = new AnotoPointDeviceProviderProxy(manager, null);
                // One signal per pen up; Wait succeeds only once all penUps have arrived, and the
                // count must match the strokes or the wait times out.
                var done = new CountdownEvent(penUps);
                manager.EventProcessed += (sender, e) =>
                {
                    // Only Up events count, so each stroke signals once.
                    if (e.PointEvent.EventType == mil.PointDeviceServiceLib.Interface.PointEventType.Up)
                    {
                        done.Signal();
                    }
                };
                // prepare runs before Start, so handlers it attaches to the proxy see events from
                // the very first line.
                prepare?.Invoke(proxy);
                manager.Start();
                // The 20-second limit turns a missing pen up into a failed test instead of a hung
                // run.
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                return proxy;
            }
            finally
            {
                Environment.SetEnvironmentVariable("JALNEZO_PEN_INPUT", null);
                // The file is deleted only after the pen-up wait, so the input up to the last up
                // has already been read.
                File.Delete(path);
            }
        }

        /// <summary>A stroke of the pen: down at start, drags every intervalMs, up.</summary>
        private static IEnumerable<string> Stroke(long penId, int start, int drags, int intervalMs)
        {
            // Each stroke first connects its pen, using a serial built from the id.
            yield return $"connect {penId} SN{penId} ADP-611";
            // The loop runs drags + 2 times. With drags = 2, i = 0 is down, i = 1 and 2 are drags
            // and i = 3 is up.
            for (int i = 0; i <= drags + 1; i++)
            {
                string kind = i == 0 ? "down" : i <= drags ? "drag" : "up";
                // X moves one step per sample from 10 and Y stays 20. The last field is the time,
                // start + i * intervalMs; the other fields are the same on every line.
                yield return $"{kind} {penId} {10 + i} 20 128 1.2.3.4 {start + i * intervalMs}";
            }
        }

        [Fact]
        public void PenStatistics_FromThePenStream_WarnsOfASlowFullStrokeOnly()
        {
            var lowRatePens = new List<long>();
            // Pen 1 writes a short stroke, pen 2 a full one at 30 ms per sample (33 per second).
            var proxy = Replay(new PointDeviceManager(null), Stroke(1, 0, 5, 20).Concat(Stroke(2, 200, 40, 30)), 2,
                p => p.Statistics.LowDataRate += (s, e) => lowRatePens.Add(e.PenId));

            // Only pen 2 raises LowDataRate. Pen 1 gives 7 samples, 20 ms apart, over 120 ms; pen
            // 2 gives 42 samples at 30 ms each, about 33 per second.
            Assert.Equal(new long[] { 2 }, lowRatePens);
            Assert.True(proxy.Statistics.TryGetEventsPerSecond(2, out double rate, out bool ready));
            Assert.True(ready);
            // The measured rate must lie between 15 and the threshold.
            Assert.InRange(rate, 15, PenStatistics.LowDataRateThreshold);
            // Pen 1 is known to the statistics, but its rate is not ready yet.
            Assert.True(proxy.Statistics.TryGetEventsPerSecond(1, out _, out ready));
            Assert.False(ready);
        }

        [Fact]
        public void ProviderProxy_WithAnUnreadableCalibrationFile_ReportsACOMException()
        {
            string path = Path.GetTempFileName();
            try
            {
                // Two unreadable calibrations: XML cut off mid-element, and a complete document
                // the proxy still refuses.
                foreach (string calibration in new[] { "<Calibration><Area", "<Calibration><Area PageAddress=\"1.2.3.4\" X=\"0\"/></Calibration>" })
                {
                    File.WriteAllText(path, calibration);
                    // The COMException must name the file path.
                    Assert.Contains(path, Assert.Throws<COMException>(() => new AnotoPointDeviceProviderProxy(new PointDeviceManager(null), path)).Message);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void PenViewModel_AsksForFeedback_WhileActiveWithLowBatteryOrWaitingForRightClick_AndWhileDisconnected()
        {
            var pen = new PenViewModel { PenSerial = "AJX-123-456", IsConnected = true };
            var feedback = new List<string>();
            pen.ShowFeedback += (s, e) => feedback.Add("show");
            pen.HideFeedback += (s, e) => feedback.Add("hide");

            // Traced: low battery while turning active shows feedback, turning inactive hides it,
            // turning active without low battery does nothing, waiting for a right click shows it,
            // ending the wait hides it, and disconnecting shows it.
            pen.LowBattery = true;
            pen.IsActive = true;
            pen.IsActive = false;
            pen.LowBattery = false;
            pen.IsActive = true;
            pen.WaitForRightMouse = true;
            pen.WaitForRightMouse = false;
            pen.IsConnected = false;

            Assert.Equal(new[] { "show", "hide", "show", "hide", "show" }, feedback);
            // Feedback remains enabled after all of these changes.
            Assert.True(pen.IsFeedbackEnabled);
        }

        /// <summary>
        /// Runs a command's action. RelayCommand.Execute itself cannot run under Mono: its body names
        /// MessageBox (for catchExceptions), and Mono has no PresentationFramework.
        /// </summary>
        internal static void Run(ICommand command, object parameter = null)
        {
            ((Action<object>)command.GetType().GetField("_execute", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(command))(parameter);
        }

        [Fact]
        public void EventRecorderViewModel_RecordSaveClearLoadRelease_GivesBackTheRecordedEvents()
        {
            var manager = new PointDeviceManager(null);
            var recorder = new EventRecorderViewModel(manager.Recorder);
            // Rec with true starts recording; the later Rec with false releases it.
            Run(recorder.Rec, true);
            // One stroke of pen 7 with 2 drags gives four events: down, two drags and up.
            Replay(manager, Stroke(7, 0, 2, 10), 1);
            Run(recorder.Rec, false);
            // The fields compared are captured before Save, Clear and Load touch the recorder.
            var recorded = manager.Recorder.Events.Select(e => (e.DeviceID, e.EventType, e.X, e.Y)).ToList();
            string path = Path.GetTempFileName();
            try
            {
                Run(recorder.Save, path);
                Run(recorder.Clear);
                Assert.Empty(manager.Recorder.Events);
                Run(recorder.Load, path);
                // Rec stayed pressed through Save and Load: releasing it keeps the recording.
                Run(recorder.Rec, false);
            }
            finally
            {
                File.Delete(path);
            }

            Assert.Equal(4, recorded.Count);
            // The loaded events must equal the recorded ones, in the same order and with the same
            // values.
            Assert.Equal(recorded, manager.Recorder.Events.Select(e => (e.DeviceID, e.EventType, e.X, e.Y)));
        }
    }
}
