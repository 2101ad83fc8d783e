/*
 * The result of importing one GPS file: its format and device, a name and description, and the
 * points it yielded. All collections and the bound are created up front so loaders can add to them
 * at once.
 */
using System.Collections.Generic;

namespace BrareVo.Utils
{
    public class GpsFile
    {
        public FileType FileType
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public DeviceType DeviceType
        {
            get;
            set;
        }

        /// <summary>
        /// PLT track points and WPT waypoints land here, while GPX tracks go to Tracks.
        /// </summary>
        public List<GeoPoint> PointList
        {
            get;
            set;
        }

        public GeoRegion Bound
        {
            get;
            set;
        }

        public List<GeoPoint> Waypoints
        {
            get;
            set;
        }

        public List<GeoTrack> Tracks
        {
            get;
            set;
        }
        
        public GpsFile()
        {
            PointList = new List<GeoPoint>();
            Bound = new GeoRegion();
            Waypoints = new List<GeoPoint>();
            Tracks = new List<GeoTrack>();
        }
    }
}
