/*
 * The event recorder's window: the recorder buttons of EventRecorderView over the pen device
 * manager's EventRecorder.
 */
using System.Windows;
using mil.PointDeviceServiceLib;

namespace Core.GUI
{
    internal class RecorderWindow : Window
    {
        public RecorderWindow(EventRecorder recorder)
        {
            Title = "Event Recorder";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.CanMinimize;
            Content = new EventRecorderView { DataContext = new EventRecorderViewModel(recorder) };
        }
    }
}
