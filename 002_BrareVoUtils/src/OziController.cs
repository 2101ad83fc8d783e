/*
 * Imports GPS files into GpsFile objects, choosing a loader by file extension. OziExplorer .plt
 * tracks and .wpt waypoints are parsed here as Windows-1251 comma-separated text, .gpx files go to
 * GpxLoader, and .txt or .nmea files go to NmeaLoader. ImportTracks() gets file names from a
 * multi-select dialog and passes them to ImportTracks(string[]). The PLT and WPT readers skip
 * fixed header lines, parse data with the en-US culture, and log and skip lines that fail.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;

namespace BrareVo.Utils
{
    public class OziController
    {
        public static Encoding OziEncodingDefault = Encoding.GetEncoding(1251);

        private static CultureInfo _enUS = new CultureInfo("en-US");
        private static StringComparison invariantCultureIgnoreCase = StringComparison.InvariantCultureIgnoreCase;

        public static List<GpsFile> ImportTracks()
        {
            var trackList = new List<GpsFile>();

            string Extentions = "All Support Format (*.plt, *.wpt, *.gpx, *.txt, *.nmea)|*.plt;*.wpt;*.gpx;*.txt;*.nmea" + "|OziExplorer PLT, WPT (*.plt, *.wpt)|*.plt;*.wpt" + "|GPS Exchange Format GPX (*.gpx)|*.gpx" + "|NMEA Format (*.txt, *.nmea)|*.txt;*.nmea";

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = Extentions;
            dialog.Multiselect = true;
            // Cancelling the dialog returns an empty list, not null.
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return trackList;
            }
 
            string[] fileNames = dialog.FileNames;
            return ImportTracks(fileNames);
        }
 
        public static List<GpsFile> ImportTracks(string[] fileNames)
        {
            var trackList = new List<GpsFile>();
            foreach (string fileName in fileNames)
            {
                GpsFile file = new GpsFile();
                file.Name = Path.GetFileName(fileName);
                // Extensions are matched case-insensitively. A name with any other extension adds
                // nothing to the list but still reaches the log line below.
                if (fileName.EndsWith(".plt", invariantCultureIgnoreCase) || fileName.EndsWith(".wpt", invariantCultureIgnoreCase))
                {
                    ImportFromOzi(fileName, file);
                    trackList.Add(file);
                }else if (fileName.EndsWith(".gpx", invariantCultureIgnoreCase))
                {
                    GpxLoader.LoadGpx(fileName, file);
                    trackList.Add(file);
                }
                else if (fileName.EndsWith(".txt", invariantCultureIgnoreCase) || fileName.EndsWith(".nmea", invariantCultureIgnoreCase))
                {
                    NmeaLoader.LoadNmea(fileName, file);
                    trackList.Add(file);
                }

                string s = file.Name + ": reads " + file.PointList.Count + " points";
                Log(s);
            }
            return trackList;
        }
 
        private static void ImportFromOzi(string fileName, GpsFile target)
        {
            StreamReader reader = null;
            try
            {
                // Any exception while opening or reading, such as one from a file shorter than its
                // header, is logged under the file's name, and the finally block closes the reader
                // either way.
                reader = new StreamReader(fileName, OziEncodingDefault);
                if (fileName.EndsWith(".plt", invariantCultureIgnoreCase))
                {
                    ImportFromPLT(reader, target);
                }
                else if (fileName.EndsWith(".wpt", invariantCultureIgnoreCase))
                {
                    ImportFromWPT(reader, target);
                }
            }
            catch (Exception ex)
            {
                string s = target.Name + ": " + ex.Message;
                Log(s);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        private static void ImportFromPLT(TextReader reader, GpsFile target)
        {
            target.FileType = FileType.Plt;

            string line = null;

            line = reader.ReadLine();
            // Without the expected first line, the file keeps no points and gets a "format not
            // recognised" description.
            if (line == null || !line.StartsWith("OziExplorer Track Point File Version"))
            {
                string s = "Формат файла не опознан.";
                target.Description = s; 
                return;
            }

            line = reader.ReadLine();
            line = reader.ReadLine();

            double factor = 1;
            if (line != null && line.Contains("Feet"))
            {
                factor = Nav.CONST_METRE_IN_FOOT;
            }

            line = reader.ReadLine();
            line = reader.ReadLine();

            string[] rgsTemp = line.Split(new []{ ',' });
            if (rgsTemp.Length >= 4)
            {
                target.Description = rgsTemp[3].Trim(new []{ ' '});
            }

            line = reader.ReadLine();
            
            int counter = 0;
            int counterSections = 0;

            GeoPoint pLast = null;
            while ((line = reader.ReadLine()) != null)
            {
                string[] rgsOziTemp = line.Split(new[] { ',' });
                var pNew = new GeoPoint();
  
                try
                {
                    // The fields are latitude, longitude, segment flag, altitude, and an OLE
                    // Automation day count read by DateTime.FromOADate.
                    pNew.Lon = double.Parse(rgsOziTemp[1], _enUS);
                    pNew.Lat = double.Parse(rgsOziTemp[0], _enUS);

                    pNew.Alt = double.Parse(rgsOziTemp[3], _enUS) * factor;
                    pNew.Time = DateTime.FromOADate(double.Parse(rgsOziTemp[4], _enUS));
                    // Only a flag of exactly "1" starts a segment, and such a flag after the first
                    // data line opens the next section.
                    bool bTrackBegin = "1".Equals(rgsOziTemp[2]);
                    pNew.TrackBegin = bTrackBegin;
                    if (bTrackBegin && counter > 0)
                    {
                        counterSections++;
                    }
                    pNew.Section = counterSections;

                    target.Bound.Merge(pNew);

                    if (pNew.TrackBegin)
                    {
                        pLast = null;
                    }

                    // As in GpxLoader, speed and heading come from the previous good point in the
                    // same segment.
                    if (counter > 0 && !pNew.TrackBegin && pLast != null)
                    {
                        double distanceFull = NavUtils.CalcDistance(pLast.Lat, pLast.Lon,pLast.Alt, pNew.Lat, pNew.Lon,pNew.Alt);

                        double deltaT = pNew.Time.Subtract(pLast.Time).TotalSeconds;
                        if (deltaT != 0)
                        {
                            pNew.Speed = (3.6 * distanceFull) / deltaT; // km/h
                        }

                        double headingE = Math.Atan2(pNew.Lon - pLast.Lon,pNew.Lat - pLast.Lat);
                        headingE = (headingE * 180.0) / Math.PI;
                        pNew.Direction = headingE;
                    }

                    target.PointList.Add(pNew);
                    pLast = pNew;
                }
                catch (Exception ex)
                {
                    // counter still advances for failed lines, so counter + 7 is the file line
                    // number of the bad line.
                    string s = target.Name + ": line " + (counter + 7) + ": " + ex.Message;
                    Log(s);
                }

                counter++;
            }
        }

        private static void ImportFromWPT(TextReader reader, GpsFile target)
        {
            target.FileType = FileType.Wpt;
            string line = null;

            line = reader.ReadLine();
            // Either the desktop or the CE header is accepted; anything else leaves the file empty
            // with the same description.
            if (line == null || !line.StartsWith("OziExplorer Waypoint File Version") && !line.StartsWith("OziExplorer CE Waypoint File Version"))
            {
                string s = "Формат файла не опознан.";
                target.Description = s;
                return;
            }

            line = reader.ReadLine();
            line = reader.ReadLine();
            line = reader.ReadLine();

            if (line.StartsWith("garmin"))
            {
                target.DeviceType = DeviceType.Garmin;
            }
            else if (line.StartsWith("magellan"))
            {
                target.DeviceType = DeviceType.Magellan;
            }

            int counter = 0;
            while ((line = reader.ReadLine()) != null)
            {
                string[] rgsOziTemp = line.Split(new[] { ',' });
                var pNew = new GeoPoint();

                try
                {
                    // A line needs at least 15 fields: name, latitude, longitude, date,
                    // description at index 10 and altitude at index 14. A shorter line throws and
                    // is skipped.
                    pNew.Name = rgsOziTemp[1].Trim();
                    pNew.Lon = double.Parse(rgsOziTemp[3], _enUS);
                    pNew.Lat = double.Parse(rgsOziTemp[2], _enUS);
                    // Altitude is read as feet and converted to metres, so 1000 becomes 304.8.
                    pNew.Alt = double.Parse(rgsOziTemp[14], _enUS) * Nav.CONST_METRE_IN_FOOT;
                    try
                    {
                        // A bad date on its own is ignored: Time keeps its default and the point
                        // is still kept.
                        pNew.Time = DateTime.FromOADate(double.Parse(rgsOziTemp[4], _enUS));
                    }
                    catch (Exception)
                    {
                        
                    }

                    pNew.Desc = rgsOziTemp[10].Trim();
                    
                    // Waypoints go to PointList, not to Waypoints.
                    target.PointList.Add(pNew);
                }
                catch (Exception ex)
                {
                    string s = target.Name + ": line " + (counter + 5) + ": " + ex.Message;
                    Log(s);
                }

                counter++;
            }
        }

        private static void Log(String message)
        {
        }
    }
}
