// Working replacement for the calibration reader: reads the page areas of a calibration file.
// Format (XML), one Area per printed page area; X/Y/Width/Height are its bounds in pen (page)
// coordinates, Screen* the rectangle it maps to (screen pixels, or a tangible's design units):
// <Calibration>
//   <Area PageAddress="1582.22.0.100" X="0" Y="0" Width="8000" Height="4500"
//         ScreenX="0" ScreenY="0" ScreenWidth="1920" ScreenHeight="1080" />
// </Calibration>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace mil.conoto
{
    public class ConotoElementManager
    {
        public List<ConotoElement> Areas { get; private set; } = new List<ConotoElement>();

        /// <summary>An unreadable file is reported as a COMException, as the pen device service reports its failures.</summary>
        public void LoadConfigFile(string path)
        {
            try
            {
                Areas = XDocument.Load(path).Root.Elements("Area").Select(a => new ConotoElement(a)).ToList();
            }
            catch (Exception e) when (e is XmlException || e is ArgumentNullException || e is FormatException)
            {
                throw new COMException("Cannot read the calibration file '" + path + "': " + e.Message, e);
            }
        }
    }

    public class ConotoElement
    {
        private readonly Rect mPage;
        private readonly Rect mScreen;

        internal ConotoElement(XElement area)
        {
            PageAddress = (string)area.Attribute("PageAddress");
            mPage = new Rect((double)area.Attribute("X"), (double)area.Attribute("Y"), (double)area.Attribute("Width"), (double)area.Attribute("Height"));
            mScreen = new Rect((double)area.Attribute("ScreenX"), (double)area.Attribute("ScreenY"), (double)area.Attribute("ScreenWidth"), (double)area.Attribute("ScreenHeight"));
        }

        public string PageAddress { get; }

        public bool Contains(string page, double x, double y)
        {
            return page == PageAddress && mPage.Contains(x, y);
        }

        /// <summary>Maps a point on the page linearly into the area's screen rectangle.</summary>
        public Point ToScreen(double x, double y)
        {
            return new Point(mScreen.X + (x - mPage.X) * mScreen.Width / mPage.Width, mScreen.Y + (y - mPage.Y) * mScreen.Height / mPage.Height);
        }
    }
}
