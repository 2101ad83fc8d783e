/*
 * Keeps a latitude/longitude bounding box in degrees that grows as regions, points or coordinate
 * pairs are merged into it. A new box starts inverted (North -90, South 90, East -180, West 180),
 * so the first merged value sets both opposite edges. Merging an untouched box therefore changes
 * nothing. GetBound folds the Bound of each file into one box.
 */
using System.Collections.Generic;
using System.Windows;

namespace BrareVo.Utils
{
    public class GeoRegion
    {
        public double North { get; set; }
        public double South { get; set; }
        public double East { get; set; }
        public double West { get; set; }
        /// <summary>
        /// Rect x runs along longitude and y along latitude. WPF's two-point Rect takes the smaller
        /// coordinates as its origin, so an untouched box becomes the rectangle from (-180, -90) to
        /// (180, 90).
        /// </summary>
        public Rect Bound
        {
            get
            {
                return new Rect(new Point(West, South), new Point(East, North));
            }
        }

        public GeoRegion()
        {
            North = -90.0;
            South = 90.0;
            East = -180.0;
            West = 180.0;
        }

        public void Merge(GeoRegion region)
        {
            if (region.North > North) North = region.North;
            if (region.South < South) South = region.South;
            if (region.East > East) East = region.East;
            if (region.West < West) West = region.West;
        }

        public void Merge(GeoPoint point)
        {
            if (point.Lat > North) North = point.Lat;
            if (point.Lat < South) South = point.Lat;
            if (point.Lon > East) East = point.Lon;
            if (point.Lon < West) West = point.Lon;
        }

        public void Merge(double lat, double lon)
        {
            if (lat > North) North = lat;
            if (lat < South) South = lat;
            if (lon > East) East = lon;
            if (lon < West) West = lon;
        }

        /// <summary>
        /// Covers both points; for example, lat1 10 and lat2 -5 push North to at least 10 and South
        /// to at most -5.
        /// </summary>
        public void Merge(double lat1, double lon1, double lat2, double lon2)
        {
            if (lat1 > North) North = lat1;
            if (lat2 > North) North = lat2;
            if (lat1 < South) South = lat1;
            if (lat2 < South) South = lat2;
            if (lon1 > East) East = lon1;
            if (lon2 > East) East = lon2;
            if (lon1 < West) West = lon1;
            if (lon2 < West) West = lon2;
        }

        /// <summary>
        /// An empty list returns the inverted starting box.
        /// </summary>
        public static GeoRegion GetBound(List<GpsFile> targetList)
        {
            GeoRegion bound = new GeoRegion();
            foreach (GpsFile target in targetList) {
                bound.Merge(target.Bound);
            }
            return bound;
        }
    } 
}
