/*
 * Reads the GPS files through OziController and streams one KML document to the console. Each
 * file's own point list and its track points become point placemarks, and the same points, in the
 * same order, are joined into one track line per file.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BrareVo.Utils;

namespace BrareVo.Example
{
    /// <summary>
    /// Imports the track files named on the command line, or picked in the file dialog when none
    /// is named, and writes them to standard output as one KML document.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// The file dialog used when no arguments are given needs a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            List<GpsFile> files = args.Length > 0 ? OziController.ImportTracks(args) : OziController.ImportTracks();

            XmlTextWriter writer = new XmlTextWriter(Console.Out);
            writer.WriteStartDocument();
            writer.WriteStartElement("kml", "http://www.opengis.net/kml/2.2");
            writer.WriteStartElement("Document");
            foreach (GpsFile file in files)
            {
                // Starts from a copy, so appending the track points leaves the file's own
                // PointList unchanged.
                List<GeoPoint> points = new List<GeoPoint>(file.PointList);
                foreach (GeoTrack track in file.Tracks)
                {
                    points.AddRange(track.Points);
                }

                KmlEvent trackEvent = new KmlEvent();
                foreach (GeoPoint p in points)
                {
                    PointData pd = new PointData(p, null);
                    // A name label is shown only for points that carry a name.
                    Kml.WritePointPlacemark(writer, pd, p.Name != null, p.Name, p.Desc, 2, null, null,
                        false, null, false, TimeSpan.Zero, AltitudeMode.clampToGround);
                    // A factor of 1.0 keeps altitudes as they are; in KmlTests a factor of 2
                    // doubles them.
                    trackEvent.AppendToTrack(pd, 1.0);
                }
                // The track placemark comes back as finished markup, so it is written raw.
                writer.WriteRaw(Kml.GetTrackPlacemarkAsString(file.Name, file.Description, 2, true, false,
                    DateTime.MinValue, trackEvent.TrackCoordinates, null, TimeSpan.Zero, AltitudeMode.clampToGround, true));
            }
            writer.WriteEndElement(); // Document
            writer.WriteEndElement(); // kml
            writer.WriteEndDocument();
            writer.Flush();
            // Ends the output with a newline after the last closing tag.
            Console.WriteLine();
        }
    }
}
