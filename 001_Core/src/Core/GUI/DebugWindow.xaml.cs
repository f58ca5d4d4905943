/*
 * Shows a live, capped list of pen events from one point-device provider and can export that list
 * to a text file in the user's Documents folder. The constructor subscribes handlers to the
 * provider's events, and the Closing handler removes them again. Each handler packs its event into
 * an AnotoPenData record. It then queues AddToCollectedEvents on the window's dispatcher, which
 * inserts the newest record at the front of CollectedEvents. The window is its own DataContext, so
 * its markup binds to CollectedEvents and the other public properties. AnotoPenData holds each
 * event's fields as display strings plus a PenDataType tag.
 */
using mil.PointDeviceServiceLib.Anoto;
using mil.PointDeviceServiceLib.Server.Anoto;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;

namespace Core.GUI
{
    /// <summary>
    /// Interaction logic for DebugWindow.xaml
    /// </summary>
    public partial class DebugWindow : Window
    {
        /// <summary>
        /// Cap on how many records CollectedEvents keeps; AddToCollectedEvents drops the oldest
        /// record once the count reaches this value.
        /// </summary>
        int mMaxNumberOfCollectedEvents = 100;
        /// <summary>
        /// Newest-first list of records; it is changed only inside AddToCollectedEvents, which runs
        /// on the dispatcher thread.
        /// </summary>
        ObservableCollection<AnotoPenData> mCollectedEvents;
        /// <summary>
        /// Kept so the Closing handler can unsubscribe from the same provider the constructor
        /// subscribed to.
        /// </summary>
        private IAnotoPointDeviceProvider mProvider;

        public DebugWindow(IAnotoPointDeviceProvider dataProvider)
        {
            InitializeComponent();

            mCollectedEvents = new ObservableCollection<AnotoPenData>();
            mProvider = dataProvider;

            AddProviderEvents(mProvider);
            this.Closing += new System.ComponentModel.CancelEventHandler(DebugWindow_Closing);
            // Bindings in the window's markup resolve against this instance's public properties,
            // such as CollectedEvents and SystemInformation.
            this.DataContext = this;
        }


        private void DebugWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Detaching here drops the provider's references to this window's handlers, so a
            // closed window no longer receives or queues events.
            RemoveProviderEvents(mProvider);
        }

        public bool Is32BitSystem
        {
            get
            {
                return true;
            }
        }

        public string SystemInformation
        {
            get
            {
                // Is32BitSystem returns true, so this yields "32bit".
                if (Is32BitSystem)
                    return "32bit";
                else
                    return "64bit";
            }
        }

        public int MaxNumberOfCollectedEvents
        {
            get { return mMaxNumberOfCollectedEvents; }
            // Changing the cap doesn't trim the list at once; AddToCollectedEvents checks it only
            // on the next add.
            set { mMaxNumberOfCollectedEvents = value; }
        }

        public ObservableCollection<AnotoPenData> CollectedEvents
        {
            get { return mCollectedEvents; }
        }

        #region provider events

        /// <summary>
        /// Subscribes one handler per provider event; RemoveProviderEvents must later be called
        /// with the same provider to undo it.
        /// </summary>
        private void AddProviderEvents(IAnotoPointDeviceProvider provider)
        {
            provider.PenConnect += new ConnectEvent(AnotoPenManager_PenConnected);
            provider.PenDisconnect += new DisconnectEvent(AnotoPenManager_PenDisconnected);
            provider.PenRawDown += new PenRawEventDown(AnotoPenManager_PenDown);
            provider.PenRawUp += new PenRawEventUp(AnotoPenManager_PenUp);
            provider.PenRawDrag += new PenRawEventDrag(AnotoPenManager_NewCoordinate);
            provider.PenActionArea += new PenActionAreaEvent(AnotoPenManager_PenActionArea);
            provider.PenBatteryWarning += new LowBatteryEvent(AnotoPenManager_PenBatteryWarning);
            provider.PenDecodingFailed += new PenDecodingFailedEvent(AnotoPenManager_PenDecodingStatus);
        }

        private void RemoveProviderEvents(IAnotoPointDeviceProvider provider)
        {
            // A new delegate for the same instance method compares equal to the one added earlier,
            // so -= removes that subscription.
            provider.PenConnect -= new ConnectEvent(AnotoPenManager_PenConnected);
            provider.PenDisconnect -= new DisconnectEvent(AnotoPenManager_PenDisconnected);
            provider.PenRawDown -= new PenRawEventDown(AnotoPenManager_PenDown);
            provider.PenRawUp -= new PenRawEventUp(AnotoPenManager_PenUp);
            provider.PenRawDrag -= new PenRawEventDrag(AnotoPenManager_NewCoordinate);
            provider.PenActionArea -= new PenActionAreaEvent(AnotoPenManager_PenActionArea);
            provider.PenBatteryWarning -= new LowBatteryEvent(AnotoPenManager_PenBatteryWarning);
            provider.PenDecodingFailed -= new PenDecodingFailedEvent(AnotoPenManager_PenDecodingStatus);
        }

        void AnotoPenManager_PenConnected(IAnotoPointDeviceProvider source, long penId, string penSerial, string penType, ulong time, string productName, ushort pid)
        {
            AnotoPenData newdata = new AnotoPenData(time, penSerial, AnotoPenData.PenDataType.Connect, penType, source.ProviderShortName);
            // Event handlers run on whatever thread raises the event, so BeginInvoke queues the
            // add onto the window's UI thread without waiting, and the bound collection is only
            // touched there.
            this.Dispatcher.BeginInvoke(new Action<AnotoPenData>(this.AddToCollectedEvents), newdata);
        }

        void AnotoPenManager_PenDisconnected(IAnotoPointDeviceProvider source, long penId, string penSerial, string penType, ulong time)
        {
            AnotoPenData newdata = new AnotoPenData(time, penSerial, AnotoPenData.PenDataType.Disconnect, penType, source.ProviderShortName);
            this.Dispatcher.BeginInvoke(new Action<AnotoPenData>(this.AddToCollectedEvents), newdata);
        }

        void AnotoPenManager_PenDown(IAnotoPointDeviceProvider source, TrackingEventArgs args)
        {
            // The pen serial is looked up from the numeric pen id, and the pen type is left empty
            // for raw tracking events.
            AnotoPenData newdata = new AnotoPenData(args.Time, source.GetPenSerialFromPenId(args.PenId), AnotoPenData.PenDataType.PenDown, "", source.ProviderShortName);
            this.Dispatcher.BeginInvoke(new Action<AnotoPenData>(this.AddToCollectedEvents), newdata);
        }

        void AnotoPenManager_NewCoordinate(IAnotoPointDeviceProvider source, TrackingEventArgs args)
        {
            // -1 marks a missing calibrated point. Otherwise the coordinates are truncated toward
            // zero, so (12.7, 3.9) becomes (12, 3).
            int cx = -1;
            int cy = -1;
            if (args.CalibratedPoint != null)
            {
                cx = (int)args.CalibratedPoint.X;
                cy = (int)args.CalibratedPoint.Y;
            }
            // The eleven-argument overload chains through the coordinate overload to the base one,
            // so it sets page, both coordinate pairs and Intensity.
            AnotoPenData newdata = new AnotoPenData(args.Time, source.GetPenSerialFromPenId(args.PenId), AnotoPenData.PenDataType.NewCoordinate, "", args.Page, cx, cy, (long)args.X, (long)args.Y, (int)args.Force, source.ProviderShortName);
            this.Dispatcher.BeginInvoke(new Action<AnotoPenData>(this.AddToCollectedEvents), newdata);
        }

        void AnotoPenManager_PenUp(IAnotoPointDeviceProvider source, TrackingEventArgs args)
        {
            AnotoPenData newdata = new AnotoPenData(args.Time, source.GetPenSerialFromPenId(args.PenId), AnotoPenData.PenDataType.PenUp, "", source.ProviderShortName);
            this.Dispatcher.BeginInvoke(new Action<AnotoPenData>(this.AddToCollectedEvents), newdata);
        }

        void AnotoPenManager_PenDecodingStatus(IAnotoPointDeviceProvider source, long penId, string penSerial, string penType, ulong time, string decodingStatusType)
        {
            AnotoPenData newdata = new AnotoPenData(time, penSerial, AnotoPenData.PenDataType.DecodingStatus, penType, decodingStatusType, source.ProviderShortName);
            this.Dispatcher.BeginInvoke(new Action<AnotoPenData>(this.AddToCollectedEvents), newdata);
        }

        void AnotoPenManager_PenBatteryWarning(IAnotoPointDeviceProvider source, long penId, string penSerial, string penType, ulong time, bool critical)
        {
            // The critical flag chooses between the BatteryCritical and BatteryWarning tags; the
            // rest of the record is the same.
            if (critical)
            {
                AnotoPenData newdata = new AnotoPenData(time, penSerial, AnotoPenData.PenDataType.BatteryCritical, penType, source.ProviderShortName);
                this.Dispatcher.BeginInvoke(new Action<AnotoPenData>(this.AddToCollectedEvents), newdata);
            }
            else
            {
                AnotoPenData newdata = new AnotoPenData(time, penSerial, AnotoPenData.PenDataType.BatteryWarning, penType, source.ProviderShortName);
                this.Dispatcher.BeginInvoke(new Action<AnotoPenData>(this.AddToCollectedEvents), newdata);
            }
        }

        void AnotoPenManager_PenActionArea(IAnotoPointDeviceProvider source, long penId, string penSerial, string penType, ulong time, byte penDownSeqNbr, byte areaType, ushort areaValue)
        {
            // The byte area type and ushort area value widen to int, which selects the area
            // overload; that overload also writes them into Info.
            AnotoPenData newdata = new AnotoPenData(time, penSerial, AnotoPenData.PenDataType.PenActionArea, penType, areaType, areaValue, source.ProviderShortName);
            this.Dispatcher.BeginInvoke(new Action<AnotoPenData>(this.AddToCollectedEvents), newdata);
        }

        #endregion

        /// <summary>
        /// Keeps the list newest first: when the list is full, the last (oldest) item is removed
        /// before the new one goes in at index 0. With a cap of 100 and 100 items, item 99 goes and
        /// the count stays 100. Only one item is removed per call, so a lowered cap doesn't shrink
        /// a longer list.
        /// </summary>
        private void AddToCollectedEvents(AnotoPenData penData)
        {
            if (mCollectedEvents.Count >= mMaxNumberOfCollectedEvents)
                mCollectedEvents.RemoveAt(mCollectedEvents.Count - 1);
            mCollectedEvents.Insert(0, penData);
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnExportClick(object sender, RoutedEventArgs e)
        {
            // The Documents folder is looked up while impersonating the current user's token. The
            // previous identity is restored before the file is written.
            System.Security.Principal.WindowsImpersonationContext impersonationContext;
            impersonationContext = new WindowsIdentity(ProcessAsUser.GetCurrentUserToken()).Impersonate();
            //underneath code is under current user rights.

            string path = Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            impersonationContext.Undo(); //restore previous rights
            try
            {
                // A fixed file name in that folder; StreamWriter overwrites any earlier export.
                path += @"\core-debug-output.xml";
                //open file to write
                using (System.IO.StreamWriter outputFile = new System.IO.StreamWriter(path))
                {
                    // Writes semicolon-separated text: a header, then one line per record in list
                    // order, newest first.
                    outputFile.WriteLine("Timestamp; PenId; Type; PageAddress; X; Y; Intensity;");
                    foreach (AnotoPenData apd in CollectedEvents)
                    {
                        // Fields not set for a record's type, such as X and Y on a Connect event,
                        // are null and come out empty.
                        outputFile.WriteLine("{0};{1};{2};{3};{4};{5};{6};", apd.Timestamp, apd.PenId, apd.Type, apd.PageAddress, apd.X, apd.Y, apd.Intensity);
                    }
                }
                MessageBox.Show("Debug output was saved to: " + path,
                    "Saved");
            }
            catch (Exception)
            {
                // Any exception while opening or writing the file ends here with an error box;
                // nothing is rethrown.
                MessageBox.Show("Cannot export data. Maybe the file is write-protected or the this program is not allowed to write to choosen file.",
                        "Cannot export data",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
            }
        }
    }

    /// <summary>
    /// One displayed pen event. All fields are strings for display except Type, AreaType and
    /// AreaValue. The other overloads chain to the five-argument constructor, which sets the fields
    /// every record has.
    /// </summary>
    public class AnotoPenData
    {
        public AnotoPenData(ulong time, string penSerial, PenDataType type, string penType, string providerType)
        {
            // Stamped with the local clock when the record is built, on the thread that raised the
            // event. The format is hours:minutes:seconds plus four fractional digits, e.g.
            // 14:05:09.1234.
            Timestamp = (DateTime.Now).ToString("HH:mm:ss.ffff");
            PenId = penSerial;
            Type = type;
            PenType = penType;
            ProviderType = providerType;
        }

        public AnotoPenData(ulong time, string penSerial, PenDataType type, string penType, string page, int x, int y, long rawX, long rawY, string providerType)
            : this(time, penSerial, type, penType, providerType)
        {
            // Coordinates are stored as text, so a missing calibrated point shows as "-1".
            PageAddress = page;
            X = x.ToString();
            Y = y.ToString();
            RawX = rawX.ToString();
            RawY = rawY.ToString();
        }

        public AnotoPenData(ulong time, string penSerial, PenDataType type, string penType, string page, int x, int y, long rawX, long rawY, int force, string providerType)
            : this(time, penSerial, type, penType, page, x, y, rawX, rawY, providerType)
        {
            Intensity = force.ToString();
        }

        public AnotoPenData(ulong time, string penSerial, PenDataType type, string penType, string decodingStatusType, string providerType)
            : this(time, penSerial, type, penType, providerType)
        {
            // The decoding status text is kept in Info.
            Info = decodingStatusType;
        }

        public AnotoPenData(ulong time, string penSerial, PenDataType type, string penType, int areaType, int areaValue, string providerType)
            : this(time, penSerial, type, penType, providerType)
        {
            AreaType = areaType;
            AreaValue = areaValue;
            // Example: area type 3 and value 17 give "AreaType: 3 AreaValue: 17".
            Info = string.Format("AreaType: {0} AreaValue: {1}", areaType.ToString(), areaValue.ToString());
        }

        
        public string Timestamp { get; set; }
        public string PenId { get; set; }
        public PenDataType Type { get; set; }
        public string PenType { get; set; }
        public string ProviderType { get; set; }
        

        public string PageAddress { get; set; }
        public string X { get; set; }
        public string Y { get; set; }
        public string Intensity { get; set; }

        public string DecodingStatusType { get; set; }

        public int AreaType { get; set; }
        public int AreaValue { get; set; }

        public string Info { get; set; }

        public string RawX { get; set; }
        public string RawY { get; set; }

        /// <summary>
        /// Tags which provider event produced a record; BatteryWarning and BatteryCritical come
        /// from one event, split by its critical flag.
        /// </summary>
        public enum PenDataType
        {
            Connect,
            Disconnect,
            PenDown,
            NewCoordinate,
            PenUp,
            DecodingStatus,
            BatteryWarning,
            BatteryCritical,
            PenActionArea
        }
    }
}
