/*
 * A mutable record for one waypoint or track point as the GPX and OziExplorer loaders fill it,
 * holding derived speed and heading alongside the raw position and time.
 */
using System;
namespace BrareVo.Utils
{
    public class GeoPoint
    {
        public double Lat
        {
            get;
            set;
        }

        public double Lon
        {
            get;
            set;
        }

        public double Alt
        {
            get;
            set;
        }

        public DateTime Time
        {
            get;
            set;
        }

        public bool TrackBegin
        {
            get;
            set;
        }

		/// <summary>
		/// A zero-based segment index set by the loaders; it rises at each segment start after a
		/// track's first point.
		/// </summary>
		public int Section
		{
			get;
            set;
		}

        public string Name
        {
            get;
            set;
        }

        public string Desc
        {
            get;
            set;
        }

        /// <summary>
        /// Kilometres per hour, as the loaders compute it from the previous point.
        /// </summary>
        public double Speed
        {
            get;
            set;
        }

        /// <summary>
        /// КК°
        /// </summary>
        public double Direction
        {
            get;
            set;
        }

        public double AxisX;
        public double AxisY;
        public double AxisZ;

        public GeoPoint()
        {
        }
    }
}
