/*
 * The GUI's access to the Anoto pens: creates the Anoto pen provider on the manager with the
 * screen calibration, passes its events and members on, and measures each pen's data rate from
 * its raw down, drag and up events in Statistics.
 */
using System.Diagnostics;
using mil.PointDeviceServiceLib;
using mil.PointDeviceServiceLib.Anoto;
using mil.PointDeviceServiceLib.Server.Anoto;

namespace Core.GUI
{
    public class AnotoPointDeviceProviderProxy : IAnotoPointDeviceProvider
    {
        private readonly AnotoPenProvider mProvider;

        /// <param name="calibrationFile">The screen calibration, or null when the screen is not calibrated.</param>
        public AnotoPointDeviceProviderProxy(PointDeviceManager manager, string calibrationFile)
        {
            mProvider = new AnotoPenProvider(manager, calibrationFile);
            mProvider.PenRawDown += (source, args) =>
            {
                Statistics.Add(args.PenId, args.Type);
                PenRawDown?.Invoke(this, args);
            };
            mProvider.PenRawDrag += (source, args) =>
            {
                Statistics.Add(args.PenId, args.Type);
                PenRawDrag?.Invoke(this, args);
            };
            mProvider.PenRawUp += (source, args) =>
            {
                Statistics.Add(args.PenId, args.Type);
                PenRawUp?.Invoke(this, args);
            };
            Statistics.LowDataRate += (sender, args) =>
                Trace.TraceWarning($"Low data rate of pen {args.PenId}: {args.EventsPerSecond:F1} events per second.");
        }

        public PenStatistics Statistics { get; } = new PenStatistics();

        public event PenRawEventDown PenRawDown;
        public event PenRawEventUp PenRawUp;
        public event PenRawEventDrag PenRawDrag;

        public event ConnectEvent PenConnect
        {
            add { mProvider.PenConnect += value; }
            remove { mProvider.PenConnect -= value; }
        }

        public event DisconnectEvent PenDisconnect
        {
            add { mProvider.PenDisconnect += value; }
            remove { mProvider.PenDisconnect -= value; }
        }

        public event PenActionAreaEvent PenActionArea
        {
            add { mProvider.PenActionArea += value; }
            remove { mProvider.PenActionArea -= value; }
        }

        public event LowBatteryEvent PenBatteryWarning
        {
            add { mProvider.PenBatteryWarning += value; }
            remove { mProvider.PenBatteryWarning -= value; }
        }

        public event PenDecodingFailedEvent PenDecodingFailed
        {
            add { mProvider.PenDecodingFailed += value; }
            remove { mProvider.PenDecodingFailed -= value; }
        }

        public bool UseExtendedPatterns
        {
            set { mProvider.UseExtendedPatterns = value; }
        }

        public string ProviderShortName => mProvider.ProviderShortName;

        public string GetPenSerialFromPenId(long penId)
        {
            return mProvider.GetPenSerialFromPenId(penId);
        }

        public void ReloadConfiguration(string calibrationFile)
        {
            mProvider.ReloadConfiguration(calibrationFile);
        }
    }
}
