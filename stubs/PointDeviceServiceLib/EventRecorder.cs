// Working replacement for the pen device service's event recorder: records the point events passing
// through its manager with their time, replays them into the manager's pipeline at the recorded pace,
// and saves/loads them as a text file, one event a line: <timeMs> <deviceId> <Down|Drag|Up> <x> <y>.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using mil.PointDeviceServiceLib.Interface;

namespace mil.PointDeviceServiceLib
{
    public class EventRecorder
    {
        private readonly PointDeviceManager mManager;
        private readonly List<PointEventArgs> mEvents = new List<PointEventArgs>();
        private readonly List<long> mTimes = new List<long>();
        private readonly Stopwatch mClock = new Stopwatch();
        private CancellationTokenSource mPlayback = new CancellationTokenSource();

        internal EventRecorder(PointDeviceManager manager)
        {
            mManager = manager;
        }

        public bool IsRecording { get; private set; }

        public IList<PointEventArgs> Events => mEvents;

        /// <summary>Starts a new recording.</summary>
        public void StartRecording()
        {
            Stop();
            Clear();
            mClock.Restart();
            IsRecording = true;
        }

        public void Stop()
        {
            IsRecording = false;
            mPlayback.Cancel();
        }

        public void Play()
        {
            Stop();
            mPlayback = new CancellationTokenSource();
            CancellationToken token = mPlayback.Token;
            List<PointEventArgs> events;
            List<long> times;
            lock (mEvents)
            {
                events = mEvents.ToList();
                times = mTimes.ToList();
            }
            Task.Run(() =>
            {
                var clock = Stopwatch.StartNew();
                for (int i = 0; i < events.Count && !token.WaitHandle.WaitOne((int)Math.Max(0, times[i] - clock.ElapsedMilliseconds)); i++)
                {
                    mManager.Process(events[i]);
                }
            });
        }

        public void Clear()
        {
            lock (mEvents)
            {
                mEvents.Clear();
                mTimes.Clear();
            }
        }

        public void Save(string path)
        {
            lock (mEvents)
            {
                File.WriteAllLines(path, mEvents.Select((e, i) => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4}", mTimes[i], e.DeviceID, e.EventType, e.X, e.Y)));
            }
        }

        public void Load(string path)
        {
            Stop();
            Clear();
            foreach (string[] f in File.ReadAllLines(path).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Where(f => f.Length > 0))
            {
                mTimes.Add(long.Parse(f[0], CultureInfo.InvariantCulture));
                mEvents.Add(new PointEventArgs(long.Parse(f[1], CultureInfo.InvariantCulture), (PointEventType)Enum.Parse(typeof(PointEventType), f[2]),
                    double.Parse(f[3], CultureInfo.InvariantCulture), double.Parse(f[4], CultureInfo.InvariantCulture)));
            }
        }

        internal void Record(PointEventArgs e)
        {
            lock (mEvents)
            {
                if (IsRecording)
                {
                    mEvents.Add(e);
                    mTimes.Add(mClock.ElapsedMilliseconds);
                }
            }
        }
    }
}
