/*
 * The event recorder's commands over the pen device manager's EventRecorder: Rec, with the toggle's
 * state as parameter, starts a new recording when pressed (true) and ends the running one when
 * released, Play replays the recording, Stop ends recording and replay,
 * Clear empties the recording. Save writes it to core-event-recording.txt in the user's documents
 * and tells the path; Load reads the file whose path the user pastes into SimpleFileLoadDialog.
 * Save and Load use a path given as command parameter instead. File errors are shown, not thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using mil.PointDeviceServiceLib;

namespace Core.GUI
{
    public class EventRecorderViewModel
    {
        private readonly EventRecorder mRecorder;

        public EventRecorderViewModel(EventRecorder recorder)
        {
            mRecorder = recorder;
            Rec = new RelayCommand(p =>
            {
                if (p is true)
                {
                    mRecorder.StartRecording();
                }
                else if (mRecorder.IsRecording)
                {
                    mRecorder.Stop();
                }
            });
            Play = new RelayCommand(p => mRecorder.Play());
            Stop = new RelayCommand(p => mRecorder.Stop());
            Clear = new RelayCommand(p => mRecorder.Clear());
            Save = new RelayCommand(p =>
            {
                if (p is string path)
                {
                    mRecorder.Save(path);
                }
                else
                {
                    SaveToDocuments();
                }
            }, true);
            Load = new RelayCommand(p =>
            {
                string path = p as string ?? AskForPath();
                if (path != null)
                {
                    mRecorder.Load(path);
                }
            }, true);
        }

        public ICommand Rec { get; }

        public ICommand Play { get; }

        public ICommand Stop { get; }

        public ICommand Clear { get; }

        public ICommand Save { get; }

        public ICommand Load { get; }

        private void SaveToDocuments()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "core-event-recording.txt");
            mRecorder.Save(path);
            MessageBox.Show("The recorded events were saved to: " + path, "Saved");
        }

        /// <returns>The path typed into the dialog, or null when it was closed without Load.</returns>
        private static string AskForPath()
        {
            var dialog = new SimpleFileLoadDialog { Title = "Load recorded events", Owner = Application.Current.Windows.OfType<RecorderWindow>().FirstOrDefault() };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
