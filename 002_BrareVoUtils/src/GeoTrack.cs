/*
 * A named list of track points plus the region they cover. The constructor creates both, so Points
 * and Bound are never null on a new track.
 */
using System.Collections.Generic;

namespace BrareVo.Utils
{
    public class GeoTrack
    {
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

        public List<GeoPoint> Points
        {
            get;
            set;
        }

        public GeoRegion Bound
        {
            get;
            set;
        }

        public GeoTrack()
        {
            Points = new List<GeoPoint>();
            Bound = new GeoRegion();
        }
    }
}
