// Stand-in for the pen device service's event pipeline: keeps the options the GUI sets, passes the
// point events of its providers (only those of AllowedDevices when the number of devices is restricted)
// to its EventRecorder, its MouseEmulator and EventProcessed. It injects no input into the OS and its
// servers forward nothing to other programs.
using System;
using System.Collections.Generic;
using mil.PointDeviceServiceLib.Interface;

namespace mil.PointDeviceServiceLib
{
    /// <summary>A source of point events; started and stopped with its manager.</summary>
    public abstract class PointDeviceProvider
    {
        internal virtual void Start()
        {
        }

        internal virtual void Stop()
        {
        }
    }

    /// <summary>A receiver of processed events for other programs.</summary>
    public abstract class PointDeviceServer
    {
    }

    public class PointDeviceManager : IDisposable
    {
        private readonly List<PointDeviceProvider> mProviders = new List<PointDeviceProvider>();
        private readonly List<PointDeviceServer> mServers = new List<PointDeviceServer>();

        public PointDeviceManager(string licenseKey)
        {
            Recorder = new EventRecorder(this);
        }

        public event EventHandler<ProcessedEventArgs> EventProcessed;

        // Starting values: mouse emulation and right click on, 2 px tolerance, 1000 ms hold time.
        public bool IsMouseEmulationEnabled { get; set; } = true;
        public bool EmulateRightMouseButton { get; set; } = true;
        public bool UseTouchEmulation { get; set; }
        public bool AllowMultiDeviceMouseEmulation { get; set; }
        public double RightMouseTolerance { get; set; } = 2;
        public TimeSpan RightMouseButtonEmulationTimeout { get; set; } = TimeSpan.FromMilliseconds(1000);
        public bool HasRestrictedNumberOfDevices { get; set; }
        public bool SupportOffscreenEvents { get; set; }
        public bool IsStarted { get; private set; }
        public ICollection<long> AllowedDevices { get; } = new HashSet<long>();
        public EventRecorder Recorder { get; }
        public MouseEmulator MouseEmulator { get; } = new MouseEmulator();

        public void AddProvider(PointDeviceProvider provider)
        {
            mProviders.Add(provider);
        }

        public void AddServer(PointDeviceServer server)
        {
            mServers.Add(server);
        }

        public void Start()
        {
            IsStarted = true;
            mProviders.ForEach(p => p.Start());
        }

        public void Stop()
        {
            mProviders.ForEach(p => p.Stop());
            Recorder.Stop();
            IsStarted = false;
        }

        public void Dispose()
        {
            Stop();
        }

        internal void Process(PointEventArgs e)
        {
            if (HasRestrictedNumberOfDevices && !AllowedDevices.Contains(e.DeviceID))
            {
                return;
            }
            Recorder.Record(e);
            bool hasEmulatedMouse = IsMouseEmulationEnabled && MouseEmulator.Emulate(this, e);
            EventProcessed?.Invoke(this, new ProcessedEventArgs(e, hasEmulatedMouse));
        }
    }

    /// <summary>
    /// Mouse emulation without injection: one device at a time holds the mouse unless
    /// AllowMultiDeviceMouseEmulation; holding still for RightMouseButtonEmulationTimeout
    /// (within RightMouseTolerance) emits a right click.
    /// </summary>
    public class MouseEmulator
    {
        private readonly Dictionary<long, (PointEventArgs Down, DateTime At)> mRightPending = new Dictionary<long, (PointEventArgs, DateTime)>();
        private long? mOwner;

        public event EventHandler<MouseEmulationEventArgs> RightMouseEmulationStarted;
        public event EventHandler<MouseEmulationEventArgs> RightMouseEmulationEmitted;
        public event EventHandler<MouseEmulationEventArgs> RightMouseEmulationCanceled;
        public event EventHandler<MouseEmulationEventArgs> MouseMove;

        /// <summary>Returns whether the event's device drives the mouse.</summary>
        internal bool Emulate(PointDeviceManager manager, PointEventArgs e)
        {
            long id = e.DeviceID;
            if (mOwner == null && e.EventType == PointEventType.Down)
            {
                mOwner = id;
            }
            if (mOwner != id && !manager.AllowMultiDeviceMouseEmulation)
            {
                return false;
            }
            if (e.EventType == PointEventType.Up && mOwner == id)
            {
                mOwner = null;
            }
            var args = new MouseEmulationEventArgs(id, e.X, e.Y);
            if (e.EventType == PointEventType.Down && manager.EmulateRightMouseButton)
            {
                mRightPending[id] = (e, DateTime.Now);
                RightMouseEmulationStarted?.Invoke(this, args);
            }
            else if (e.EventType == PointEventType.Drag)
            {
                MouseMove?.Invoke(this, args);
            }
            if (e.EventType != PointEventType.Down && mRightPending.TryGetValue(id, out var pending))
            {
                bool moved = Math.Abs(e.X - pending.Down.X) > manager.RightMouseTolerance || Math.Abs(e.Y - pending.Down.Y) > manager.RightMouseTolerance;
                bool held = DateTime.Now - pending.At >= manager.RightMouseButtonEmulationTimeout;
                if (moved || held || e.EventType == PointEventType.Up)
                {
                    mRightPending.Remove(id);
                    (!moved && held ? RightMouseEmulationEmitted : RightMouseEmulationCanceled)?.Invoke(this, args);
                }
            }
            return true;
        }
    }

    public class MouseEmulationEventArgs : EventArgs
    {
        public MouseEmulationEventArgs(long deviceId, double x, double y)
        {
            DeviceId = deviceId;
            X = x;
            Y = y;
        }

        public long DeviceId { get; }
        public double X { get; }
        public double Y { get; }
    }

    public class ProcessedEventArgs : EventArgs
    {
        public ProcessedEventArgs(PointEventArgs pointEvent, bool hasEmulatedMouse)
        {
            PointEvent = pointEvent;
            HasEmulatedMouse = hasEmulatedMouse;
        }

        public PointEventArgs PointEvent { get; }
        public bool HasEmulatedMouse { get; }

        /// <summary>The window an event was routed to; this stand-in routes to none.</summary>
        public IntPtr RegisteredWindowUsed => IntPtr.Zero;
    }
}
