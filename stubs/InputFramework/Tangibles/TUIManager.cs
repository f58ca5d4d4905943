// Working replacement for the tangible user interface router: pen events on the pages of a
// registered tangible's calibration file (format: see mil.conoto.ConotoElementManager; the Screen*
// rectangle is in the tangible's design units) go to its handler manager as TUIEventArgs, naming the
// canvases (children of the design root) under the pen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using InputFramework.DeviceDriver;
using mil.conoto;

namespace InputFramework.Tangibles
{
    public class TUIManager
    {
        private static readonly TUIManager sInstance = new TUIManager();
        private readonly Dictionary<string, (ConotoElement Area, TangibleHandlerManagerBase Handler)> mPages = new Dictionary<string, (ConotoElement, TangibleHandlerManagerBase)>();

        public static TUIManager GetInstance()
        {
            return sInstance;
        }

        public void AddTangible(string patternId, string calibFile, TangibleHandlerManagerBase handlerManager)
        {
            if (!File.Exists(calibFile))
            {
                throw new FileNotFoundException("Calibration of tangible " + patternId + " not found.", calibFile);
            }
            var calibration = new ConotoElementManager();
            calibration.LoadConfigFile(calibFile);
            calibration.Areas.ForEach(area => mPages[area.PageAddress] = (area, handlerManager));
        }

        public void Handle(PointEventType type, double x, double y, string page, double force, DeviceUID device)
        {
            if (page != null && mPages.TryGetValue(page, out var tangible))
            {
                tangible.Handler.Handle(type, tangible.Area.ToScreen(x, y), device);
            }
        }
    }

    public enum TUIPointEventType
    {
        Up,
        Down,
        Drag,
        Repeat,
        UpOut
    }

    /// <summary>A pen on a tangible: where it is and the canvas it went down on.</summary>
    public class TUIPointDevice
    {
        public Point Position { get; internal set; }
        public Canvas DownElement { get; internal set; }
    }

    public class TUIEventArgs : EventArgs
    {
        internal TUIEventArgs(TUIPointEventType type, TUIPointDevice device, string downIdentifier, string upIdentifier)
        {
            CurrentEventType = type;
            PointDevice = device;
            DownIdentifier = downIdentifier;
            UpIdentifier = upIdentifier;
        }

        public TUIPointEventType CurrentEventType { get; }
        public TUIPointDevice PointDevice { get; }
        public string DownIdentifier { get; }
        public string UpIdentifier { get; }
        public Point LastPosition => PointDevice.Position;
    }

    public abstract class TangibleHandlerManagerBase
    {
        private readonly Dictionary<DeviceUID, TUIPointDevice> mDevices = new Dictionary<DeviceUID, TUIPointDevice>();

        /// <summary>Handlers by identifier: the first '_'-separated part of a canvas name, lower case.</summary>
        protected Dictionary<string, IdentifierDelegateHandler> mIdentfierList;

        protected TangibleHandlerManagerBase(string func)
        {
        }

        protected FrameworkElement TUIDesignRoot { get; set; }

        protected abstract void HandleTUIEvent(TUIEventArgs e);

        protected abstract void InitIdentifier();

        /// <summary>Down and drag go to the canvas the pen went down on; up is Up on that canvas, else UpOut.</summary>
        internal void Handle(PointEventType type, Point position, DeviceUID device)
        {
            if (!mDevices.TryGetValue(device, out TUIPointDevice pen))
            {
                mDevices[device] = pen = new TUIPointDevice();
            }
            pen.Position = position;
            Canvas element = ElementAt(position);
            switch (type)
            {
                case PointEventType.LeftDown:
                    pen.DownElement = element;
                    HandleTUIEvent(new TUIEventArgs(TUIPointEventType.Down, pen, Identifier(element), null));
                    break;
                case PointEventType.Drag:
                    HandleTUIEvent(new TUIEventArgs(TUIPointEventType.Drag, pen, Identifier(pen.DownElement), null));
                    break;
                case PointEventType.LeftUp:
                    var upType = element == pen.DownElement ? TUIPointEventType.Up : TUIPointEventType.UpOut;
                    HandleTUIEvent(new TUIEventArgs(upType, pen, Identifier(pen.DownElement), Identifier(element)));
                    break;
            }
        }

        internal static string Identifier(Canvas element)
        {
            return string.IsNullOrEmpty(element?.Name) ? null : element.Name.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries)[0].ToLower();
        }

        /// <summary>The named child canvas of the design root under the position, if any.</summary>
        private Canvas ElementAt(Point position)
        {
            DependencyObject hit = VisualTreeHelper.HitTest(TUIDesignRoot, position)?.VisualHit;
            while (hit != null && VisualTreeHelper.GetParent(hit) != TUIDesignRoot)
            {
                hit = VisualTreeHelper.GetParent(hit);
            }
            return hit as Canvas;
        }
    }
}
