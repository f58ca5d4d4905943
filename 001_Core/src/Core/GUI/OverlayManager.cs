/*
 * Shows each pen's feedback on screen: every pen of the collection, also those added later, gets
 * a NotificationWindow that opens at the pen's screen position when the pen asks for feedback
 * (ShowFeedback), follows the pen's state and position while open, and closes on HideFeedback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Core.GUI
{
    internal class OverlayManager
    {
        private readonly Dictionary<PenViewModel, NotificationWindow> mWindows = new Dictionary<PenViewModel, NotificationWindow>();

        public OverlayManager(ObservableCollection<PenViewModel> pens)
        {
            foreach (var pen in pens)
            {
                Attach(pen);
            }
            pens.CollectionChanged += OnPensChanged;
        }

        private void OnPensChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (PenViewModel pen in e.NewItems)
                {
                    Attach(pen);
                }
            }
        }

        private void Attach(PenViewModel pen)
        {
            pen.ShowFeedback += OnShowFeedback;
            pen.HideFeedback += OnHideFeedback;
            pen.PropertyChanged += (s, e) =>
            {
                if (pen.IsFeedbackEnabled && mWindows.TryGetValue(pen, out var window))
                {
                    window.ShowState(pen);
                }
            };
        }

        private void OnShowFeedback(object sender, EventArgs e)
        {
            var pen = (PenViewModel)sender;
            if (!mWindows.TryGetValue(pen, out var window))
            {
                mWindows[pen] = window = new NotificationWindow();
            }
            window.ShowState(pen);
        }

        private void OnHideFeedback(object sender, EventArgs e)
        {
            if (mWindows.TryGetValue((PenViewModel)sender, out var window))
            {
                window.Hide();
            }
        }
    }
}
