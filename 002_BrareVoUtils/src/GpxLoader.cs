/*
 * Reads GPX XML into a GpsFile through LINQ to XML. LoadGpxWaypoints collects wpt elements under
 * the fixed GPX 1.1 namespace into Waypoints. LoadGpx takes the namespace from the root's xmlns
 * attribute and builds one GeoTrack per trk, deriving section, speed and heading from the previous
 * parsed point. Each point is merged into its track's Bound and each track's Bound into the
 * file's. Numbers and times parse with the en-US culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace BrareVo.Utils
{
    public class GpxLoader
    {
        /// <summary>
        /// Shared by every parse, so coordinates such as "50.45" are read with a dot separator
        /// whatever the machine's culture.
        /// </summary>
        private static CultureInfo _enUS = new CultureInfo("en-US");

        private static XDocument GetGpxDoc(string sFile)
        {
            return XDocument.Load(sFile);
        }

        /// <summary>
        /// Adds each wpt of a GPX 1.1 file to target.Waypoints: lat, lon, ele where present, name,
        /// and cmt as Desc.
        /// </summary>
        public static void LoadGpxWaypoints(string sFile, GpsFile target)
        {
            target.FileType = FileType.Gpx;

            XDocument xDocGpx = GetGpxDoc(sFile);
            var gpx = GetGpxNameSpace();

            // A wpt missing its lat or lon attribute throws a NullReferenceException while the
            // query is enumerated; a missing ele, name or cmt just gives null.
            var query = from waypoint in xDocGpx.Descendants(gpx + "wpt")
                        select new
                        {
                            Latitude = waypoint.Attribute("lat").Value,
                            Longitude = waypoint.Attribute("lon").Value,
                            Elevation = waypoint.Element(gpx + "ele") != null ? waypoint.Element(gpx + "ele").Value : null,
                            Name = waypoint.Element(gpx + "name") != null ? waypoint.Element(gpx + "name").Value : null,
                            Comment = waypoint.Element(gpx + "cmt") != null ? waypoint.Element(gpx + "cmt").Value : null,
                        };

            foreach (var wptEle in query)
            {
                GeoPoint p = new GeoPoint();
                // There is no try here, so one malformed coordinate ends the load with an
                // exception after the earlier waypoints were already added.
                p.Lat = double.Parse(wptEle.Latitude, _enUS);
                p.Lon = double.Parse(wptEle.Longitude, _enUS);
                if (wptEle.Elevation != null)
                {
                    p.Alt = double.Parse(wptEle.Elevation, _enUS);
                }
                p.Name = wptEle.Name;
                p.Desc = wptEle.Comment;
                target.Waypoints.Add(p);
            }
        }

        private static XNamespace GetGpxNameSpace()
        {
            return XNamespace.Get("http://www.topografix.com/GPX/1/1");
        }

        public static void LoadGpx(string sFile, GpsFile target)
        {
            target.FileType = FileType.Gpx;

            // A root without an xmlns attribute keeps the empty namespace, so element names are
            // then matched with no namespace.
            XNamespace gpx = XNamespace.None;
            XDocument xDocGpx = GetGpxDoc(sFile);
            XElement root = xDocGpx.Root;
            XAttribute xmlns = root.Attribute("xmlns");
            if (xmlns != null)
            {
                gpx = xmlns.Value;
            }

            var query = from metadata in xDocGpx.Descendants(gpx + "metadata")
                        select new
                        {
                            MaxLat = metadata.Element(gpx + "bounds") != null ? metadata.Element(gpx + "bounds").Attribute("maxlat").Value : null,
                            MaxLon = metadata.Element(gpx + "bounds") != null ? metadata.Element(gpx + "bounds").Attribute("maxlon").Value : null,
                            MinLat = metadata.Element(gpx + "bounds") != null ? metadata.Element(gpx + "bounds").Attribute("minlat").Value : null,
                            MinLon = metadata.Element(gpx + "bounds") != null ? metadata.Element(gpx + "bounds").Attribute("minlon").Value : null,
                        };

            // Each trk becomes one entry whose Segs flattens all its trkpt descendants in document
            // order across every trkseg. The query is lazy and runs in the foreach below.
            var tracks = from track in xDocGpx.Descendants(gpx + "trk")
                         select new
                             {
                                 Name = track.Element(gpx + "name") != null ? track.Element(gpx + "name").Value : null,
                                 Segs = from trackpoint in track.Descendants(gpx + "trkpt")
                                        select new
                                            {
                                                Latitude = trackpoint.Attribute("lat").Value,
                                                Longitude = trackpoint.Attribute("lon").Value,
                                                Elevation = trackpoint.Element(gpx + "ele") != null ? trackpoint.Element(gpx + "ele").Value : null,
                                                Time = trackpoint.Element(gpx + "time") != null ? trackpoint.Element(gpx + "time").Value : null,
                                                TrackBegin = trackpoint == trackpoint.Parent.Element(gpx + "trkpt"),
                                            }
                             };

            foreach (var trk in tracks)
            {
                GeoTrack track = new GeoTrack();
                track.Name = trk.Name;
                GeoPoint pLast = null;
                // counter counts every trkpt, parsed or not, so only a segment start after the
                // first point raises the section; counterSection numbers sections from 0.
                int counter = 0;
                int counterSection = 0;
                foreach (var trkpt in trk.Segs)
                {
                    // A point missing ele or time keeps 0 or its default time; a point that fails to
                    // parse is dropped silently and the loop goes on.
                    try
                    {
                        GeoPoint p = new GeoPoint();
                        p.Lon = double.Parse(trkpt.Longitude, _enUS);
                        p.Lat = double.Parse(trkpt.Latitude, _enUS);
                        if (trkpt.Elevation != null)
                        {
                            p.Alt = double.Parse(trkpt.Elevation, _enUS);
                        }
                        if (trkpt.Time != null)
                        {
                            p.Time = DateTime.Parse(trkpt.Time, _enUS);
                        }

                        track.Bound.Merge(p);

                        // The first point of each trkseg begins a segment; a later one opens a new
                        // section, as in PLT files.
                        p.TrackBegin = trkpt.TrackBegin;
                        if (p.TrackBegin && counter > 0)
                        {
                            counterSection++;
                        }
                        p.Section = counterSection;

                        if (p.TrackBegin)
                        {
                            // Clearing pLast at a segment start keeps speed and heading from
                            // spanning the gap between segments.
                            pLast = null;
                        }

                        if (counter > 0 && !p.TrackBegin && pLast != null)
                        {
                            double distanceEx = NavUtils.CalcDistance(pLast.Lat, pLast.Lon, pLast.Alt, p.Lat, p.Lon, p.Alt);

                            // Speed is metres over seconds times 3.6, so 100 m in 20 s gives 18
                            // km/h. Equal timestamps, including two points with no time, leave
                            // Speed at 0.
                            double deltaT = p.Time.Subtract(pLast.Time).TotalSeconds;
                            if (deltaT != 0)
                            {
                                p.Speed = (3.6 * distanceEx) / deltaT; // km/h
                            }

                            // Heading is the atan2 of the raw degree differences, longitude first,
                            // in degrees from -180 to 180: due north is 0 and due east is 90.
                            double headingE = Math.Atan2(p.Lon - pLast.Lon, p.Lat - pLast.Lat);
                            headingE = (headingE * 180.0) / Math.PI;
                            p.Direction = headingE;
                        }

                        track.Points.Add(p);
                        // pLast only moves on success, so after a dropped point the next one
                        // measures from the last good point.
                        pLast = p;
                    }
                    catch (Exception)
                    {
                    }

                    counter++;
                }
                // The file's Bound takes in the track's after all of the track's points are
                // merged.
                target.Bound.Merge(track.Bound);
                target.Tracks.Add(track);
            }

        }
    }
}
