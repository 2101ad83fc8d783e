/*
 * Tracks one event interval along a stream of points. Start records the first point and resets the
 * coordinate buffer. AppendToTrack adds each point as a KML coordinate tuple. Stop computes the
 * elapsed time from the start point.
 */
using System;
using System.Linq;
using System.Text;

namespace BrareVo.Utils
{
    public class KmlEvent
    {
        public bool Flag;
        public PointData StartPoint;
        public TimeSpan Duration;
        public string DurationString;
        public double Trip;
        public PointData LastPoint;

        StringBuilder _trackCoordinates = new StringBuilder();

        public string TrackCoordinates
        {
            get
            {
                return _trackCoordinates != null ? _trackCoordinates.ToString() : "";
            }
        }

        public void Start(PointData pd)
        {
            Flag = true;
            StartPoint = pd;
            _trackCoordinates = new StringBuilder();
            Trip = 0.0;
        }
        
        public void Stop(PointData pd)
        {
            Flag = false;
            // Stop needs a prior Start, since it reads StartPoint.Time. For example, a start at
            // 10:00:00 and a stop at 10:12:30 give a Duration of 00:12:30.
            Duration = pd.Time.Subtract(StartPoint.Time);
            DurationString = Tools.GetDuration(Duration);
        }
        /// <summary>
        /// After Clear the builder is null, so AppendToTrack does nothing and TrackCoordinates is
        /// empty until Start creates a new builder.
        /// </summary>
        public void Clear()
        {
            _trackCoordinates = null;
        }

        public void AppendToTrack(PointData pd, double altScale)
        {
            if (_trackCoordinates != null)
            {
                // The altitude is scaled before formatting; for example, Alt 120 with altScale 2
                // gives 240. Each tuple ends with a space, the separator KML coordinates expect.
                double altitude = pd.Alt * altScale;
                _trackCoordinates.Append(pd.Lng.ToEnString() + "," + pd.Lat.ToEnString()
                    + "," + altitude.FromOziAltToString("0.#") + " ");
            }
        }
    }
}
