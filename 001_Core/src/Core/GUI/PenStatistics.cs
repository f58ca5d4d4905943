/*
 * Measures each pen's input rate from the time between its tracking events. Every call to Add
 * feeds the pen's own queue of recent intervals, which is kept in a concurrent dictionary keyed by
 * pen id. A down event only starts the timing; each later event adds the milliseconds since the
 * event before it. The rate is 1000 divided by the average interval. An up event with a full,
 * recent queue below LowDataRateThreshold raises LowDataRate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using mil.PointDeviceServiceLib.Anoto;

namespace Core.GUI
{
    public class PenStatistics
    {
        public event EventHandler<DataRateEventArgs> LowDataRate;

        /// <summary>
        /// Returns false with zeros for a pen never passed to Add; otherwise reports the queue's
        /// current rate and whether its data is full and fresh.
        /// </summary>
        public bool TryGetEventsPerSecond(long penId, out double eventsPerSecond, out bool areEnoughSamples)
        {
            eventsPerSecond = 0;
            areEnoughSamples = false;
            if (_eventsPerSeconds.TryGetValue(penId, out var queue))
            {
                eventsPerSecond = queue.EventsPerSecond;
                areEnoughSamples = queue.GoodData;
                return true;
            }
            return false;
        }

        public void Add(long penId, TrackingEventArgs.EventTypes eventType)
        {
            _eventsPerSeconds.TryAdd(penId, new UpdateDurationsQueue());
            _eventsPerSeconds[penId].Add(eventType == TrackingEventArgs.EventTypes.Down);

            double eventsPerSecond;
            bool areEnoughSamples;
            // Only an up event can raise the warning, and only after its own interval was recorded
            // above. For example, a full queue averaging 30 ms gives 1000 / 30 ≈ 33.3, below 40,
            // so the event fires; 25 ms gives exactly 40, which does not.
            if (eventType == TrackingEventArgs.EventTypes.Up && TryGetEventsPerSecond(penId, out eventsPerSecond, out areEnoughSamples) &&
                areEnoughSamples && eventsPerSecond < LowDataRateThreshold)
            {
                //raise event
                LowDataRate?.Invoke(this, new DataRateEventArgs(penId, eventsPerSecond));
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var pair in _eventsPerSeconds)
            {
                sb.Append(string.Format("PenId: {0} Events/Second: {1} GoodData: {2}",
                       pair.Key, pair.Value.EventsPerSecond, pair.Value.GoodData));
            }

            return sb.ToString();
        }

        public class DataRateEventArgs : EventArgs
        {
            public long PenId { get; set; }
            public double EventsPerSecond { get; set; }
            public DataRateEventArgs(long penId, double eventsPerSecond)
            {
                PenId = penId;
                EventsPerSecond = eventsPerSecond;
            }
        }

        private class UpdateDurationsQueue
        {
            public int Size { get; private set; } = 30;
            private const double MinEventDurationThreshold = 2;

            private readonly ConcurrentQueue<double> _queue = new ConcurrentQueue<double>();

            private DateTime _lastEventTime = DateTime.MinValue;

            public double AverageEventDurationMs
            {
                get
                {
                    if (_queue.IsEmpty)
                    {
                        return 0;
                    }
                    return _queue.Average();
                }
            }

            public double EventsPerSecond
            {
                get
                {
                    if (Math.Abs(AverageEventDurationMs) < 1e-6)
                    {
                        return 0;
                    }
                    return 1000.0 / AverageEventDurationMs;
                }
            }

            /// <summary>
            /// True only when the queue holds exactly Size intervals and the last event came under
            /// two seconds ago, so a short or stale history never triggers the warning.
            /// </summary>
            public bool GoodData
            {
                get
                {
                    return _queue.Count == Size && DateTime.UtcNow - _lastEventTime <
                        TimeSpan.FromSeconds(MinEventDurationThreshold);
                }
            }

            internal void Add(bool isDownEvent)
            {
                // A down event, or the first event seen for this pen, only stores its timestamp,
                // so no interval spans the gap between strokes.
                var eventTime = DateTime.UtcNow;

                // there is a chance that up event precedes down event and we indicated it with default be datetime
                if (isDownEvent || _lastEventTime == DateTime.MinValue)
                {
                    _lastEventTime = eventTime;
                    return;
                }

                var ts = eventTime - _lastEventTime;

                // Intervals of 2 ms or less are not queued, but the timestamp still advances.
                if (ts.TotalMilliseconds > MinEventDurationThreshold)
                {
                    Enqueue(ts.TotalMilliseconds);
                }

                _lastEventTime = eventTime;
            }

            private void Enqueue(double durationMs)
            {
                _queue.Enqueue(durationMs);
                // Drops the oldest entries until at most Size remain, keeping the newest
                // intervals.
                while (_queue.Count > Size)
                {
                    _queue.TryDequeue(out _);
                }
            }
        }

        /// <summary>
        /// Static, so one threshold in events per second applies to every instance.
        /// </summary>
        public static double LowDataRateThreshold = 40;

        private readonly ConcurrentDictionary<long, PenStatistics.UpdateDurationsQueue> _eventsPerSeconds = new ConcurrentDictionary<long, PenStatistics.UpdateDurationsQueue>();
    }
}
