// Stand-in for the Anoto digital pens (a device): reports the pens and samples named in its input,
// the text file whose path is in the environment variable JALNEZO_PEN_INPUT (none set or the file
// missing: it reports nothing). Each time its manager starts, it replays the file on a background
// thread, one entry a line (blank lines and lines starting with # are skipped):
//   connect <penId> <serial> <penType>
//   down|drag|up <penId> <x> <y> <force> <page> <timeMs>
//   battery <penId> <critical: true|false>
//   disconnect <penId>
// x, y, force are pen (page) coordinates, invariant culture. down/drag/up lines are paced by timeMs,
// milliseconds since the start of the replay; the other lines follow the line before at once and
// carry its time. Each sample raises its raw event and goes to the manager as a point event, at the
// screen point of the calibration area holding it (see mil.conoto.ConotoElementManager), or at its
// raw coordinates when no area holds it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using mil.conoto;
using mil.PointDeviceServiceLib.Anoto;
using mil.PointDeviceServiceLib.Interface;

namespace mil.PointDeviceServiceLib.Server.Anoto
{
    public interface IAnotoPointDeviceProvider
    {
        event ConnectEvent PenConnect;
        event DisconnectEvent PenDisconnect;
        event PenRawEventDown PenRawDown;
        event PenRawEventUp PenRawUp;
        event PenRawEventDrag PenRawDrag;
        event PenActionAreaEvent PenActionArea;
        event LowBatteryEvent PenBatteryWarning;
        event PenDecodingFailedEvent PenDecodingFailed;

        string ProviderShortName { get; }

        string GetPenSerialFromPenId(long penId);
    }

    public class AnotoPenProvider : PointDeviceProvider, IAnotoPointDeviceProvider
    {
        private readonly PointDeviceManager mManager;
        private readonly ConotoElementManager mCalibration = new ConotoElementManager();
        private readonly ConcurrentDictionary<long, (string Serial, string Type)> mPens = new ConcurrentDictionary<long, (string, string)>();
        private CancellationTokenSource mReplay = new CancellationTokenSource();

        public AnotoPenProvider(PointDeviceManager manager, string calibrationFile)
        {
            mManager = manager;
            ReloadConfiguration(calibrationFile);
            manager.AddProvider(this);
        }

        public event ConnectEvent PenConnect;
        public event DisconnectEvent PenDisconnect;
        public event PenRawEventDown PenRawDown;
        public event PenRawEventUp PenRawUp;
        public event PenRawEventDrag PenRawDrag;
#pragma warning disable CS0067 // the input format has no action areas or decoding failures
        public event PenActionAreaEvent PenActionArea;
        public event PenDecodingFailedEvent PenDecodingFailed;
#pragma warning restore CS0067
        public event LowBatteryEvent PenBatteryWarning;

        public string ProviderShortName => "Anoto";

        public bool UseExtendedPatterns { get; set; }

        public void ReloadConfiguration(string calibrationFile)
        {
            if (calibrationFile != null)
            {
                mCalibration.LoadConfigFile(calibrationFile);
            }
        }

        public string GetPenSerialFromPenId(long penId)
        {
            return mPens.TryGetValue(penId, out var pen) ? pen.Serial : null;
        }

        internal override void Start()
        {
            string input = Environment.GetEnvironmentVariable("JALNEZO_PEN_INPUT");
            if (!File.Exists(input))
            {
                return;
            }
            mReplay = new CancellationTokenSource();
            CancellationToken token = mReplay.Token;
            Task.Run(() => Replay(File.ReadAllLines(input), token));
        }

        internal override void Stop()
        {
            mReplay.Cancel();
        }

        private void Replay(string[] lines, CancellationToken token)
        {
            var clock = Stopwatch.StartNew();
            ulong time = 0;
            foreach (string[] f in lines.Select(l => l.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }
                if (f.Length == 0 || f[0].StartsWith("#"))
                {
                    continue;
                }
                long penId = long.Parse(f[1], CultureInfo.InvariantCulture);
                mPens.TryGetValue(penId, out var pen);
                switch (f[0])
                {
                    case "connect":
                        mPens[penId] = (f[2], f[3]);
                        PenConnect?.Invoke(this, penId, f[2], f[3], time, "", 0);
                        break;
                    case "disconnect":
                        PenDisconnect?.Invoke(this, penId, pen.Serial, pen.Type, time);
                        break;
                    case "battery":
                        PenBatteryWarning?.Invoke(this, penId, pen.Serial, pen.Type, time, bool.Parse(f[2]));
                        break;
                    default:
                        time = ulong.Parse(f[6], CultureInfo.InvariantCulture);
                        if (token.WaitHandle.WaitOne((int)Math.Max(0, (long)time - clock.ElapsedMilliseconds)))
                        {
                            return;
                        }
                        Sample(f[0], penId, Parse(f[2]), Parse(f[3]), Parse(f[4]), f[5], time);
                        break;
                }
            }
        }

        private void Sample(string kind, long penId, double x, double y, double force, string page, ulong time)
        {
            ConotoElement area = mCalibration.Areas.FirstOrDefault(a => a.Contains(page, x, y));
            CalibratedPoint calibrated = area == null ? null : new CalibratedPoint(area.ToScreen(x, y));
            var type = (TrackingEventArgs.EventTypes)Enum.Parse(typeof(TrackingEventArgs.EventTypes), kind, true);
            var args = new TrackingEventArgs(penId, type, x, y, force, page, time, calibrated);
            switch (type)
            {
                case TrackingEventArgs.EventTypes.Down:
                    PenRawDown?.Invoke(this, args);
                    break;
                case TrackingEventArgs.EventTypes.Up:
                    PenRawUp?.Invoke(this, args);
                    break;
                default:
                    PenRawDrag?.Invoke(this, args);
                    break;
            }
            mManager.Process(new PointEventArgs(penId, (PointEventType)Enum.Parse(typeof(PointEventType), kind, true),
                calibrated?.X ?? x, calibrated?.Y ?? y));
        }

        private static double Parse(string value)
        {
            return double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
