/*
 * Checks OziController.ImportTracks and GpxLoader against small files written to the temp
 * directory: a track file and a waypoint file in the text formats whose headers appear below, a
 * GPX file, an NMEA log and an unknown extension. Each file type is checked for its parsed points,
 * the unit conversions made on import (feet to metres, knots to km/h, degree-minutes to degrees),
 * derived speed and direction, and the bounding box. A file whose header is not recognised still
 * comes back, with a message in Description and no points.
 */
using System;
using System.IO;
using System.Linq;
using BrareVo.Utils;
using Xunit;

namespace BrareVo.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// The file name is a GUID in "N" form (32 hex digits, no hyphens), so repeated runs do not
        /// collide. The extension decides how ImportTracks reads the file.
        /// </summary>
        static string WriteTemp(string extension, string text)
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllText(fileName, text);
            return fileName;
        }

        /// <summary>
        /// Shared by the import test and the waypoint test: two waypoints, the second without
        /// elevation or comment, and one track of three points, the last without elevation or time.
        /// </summary>
        const string Gpx =
            "<?xml version=\"1.0\"?>\n<gpx version=\"1.1\" creator=\"test\" xmlns=\"http://www.topografix.com/GPX/1/1\">\n" +
            "<wpt lat=\"55.75\" lon=\"37.6\"><ele>150.5</ele><name>Home</name><cmt>Start here</cmt></wpt>\n" +
            "<wpt lat=\"-33.5\" lon=\"-70.25\"><name>Away</name></wpt>\n" +
            "<trk><name>Drive</name><trkseg>\n" +
            "<trkpt lat=\"55.75\" lon=\"37.6\"><ele>150</ele><time>2025-12-14T10:00:00Z</time></trkpt>\n" +
            "<trkpt lat=\"55.75\" lon=\"37.601\"><ele>151</ele><time>2025-12-14T10:00:10Z</time></trkpt>\n" +
            "<trkpt lat=\"55.76\" lon=\"37.601\"></trkpt>\n" +
            "</trkseg></trk>\n</gpx>\n";

        [Fact]
        public void ImportTracks_ReadsPltWptGpxAndNmea()
        {
            // In the third point, the "1" in the third field starts a new section, and its
            // altitude field holds -777.
            string plt = WriteTemp(".plt",
                "OziExplorer Track Point File Version 2.1\r\nWGS 84\r\nAltitude is in Feet\r\nReserved 3\r\n" +
                "0,2,255,My track,0,0,2,8421376\r\n3\r\n" +
                " 55.750000, 37.600000,1, 1000.0, 45000.0000000000, 15-Mar-23, 00:00:00\r\n" +
                " 55.750000, 37.601000,0, 1000.0, 45000.0001157407, 15-Mar-23, 00:00:10\r\n" +
                " 55.760000, 37.601000,1, -777, 45000.0002314815, 15-Mar-23, 00:00:20\r\n");
            // The upper-case .WPT extension is still recognised, as the FileType assertion shows.
            string wpt = WriteTemp(".WPT",
                "OziExplorer Waypoint File Version 1.1\r\nWGS 84\r\nReserved 2\r\ngarmin\r\n" +
                "1,Home, 55.750000, 37.600000,45000.5,0,1,3,0,65535,Home desc,0,0,0,1000,6,0,17\r\n");
            string gpx = WriteTemp(".gpx", Gpx);
            // Two $AXT accelerometer lines sit between the first fix and the second. The line
            // prefixed with "> " is still read, and the checksums of 00 do not keep any line out
            // of the result.
            string nmea = WriteTemp(".nmea",
                "$GPRMC,100000.000,A,5545.0000,N,03736.0000,E,10.0,90.0,141225,,*0B\n" +
                "$GPGGA,100000.000,5545.0000,N,03736.0000,E,1,07,1.2,150.0,M,16.6,M,,0000*5C\n" +
                "$AXT 1 2 3\n$AXT 3 4 6\n" +
                "$GPRMC,100010.000,A,5545.0000,N,03736.1000,E,10.0,90.0,141225,,*00\n" +
                "> $GPRMC,100020.000,A,5545.1000,N,03736.1000,E,20.0,0.0,141225,,*00\n" +
                "$GPGGA,100020.000,5545.1000,N,03736.1000,E,1,09,1.0,160.0,M,16.6,M,,0000*00\n");

            // The .doc name is neither written nor recognised and gives no entry, so four files
            // come back in argument order.
            var files = OziController.ImportTracks(new[] { plt, wpt, gpx, nmea, "notes.doc" });
            Assert.Equal(new[] { FileType.Plt, FileType.Wpt, FileType.Gpx, FileType.Nmea }, files.Select(f => f.FileType).ToArray());

            GpsFile track = files[0];
            Assert.Equal("My track", track.Description);
            Assert.Equal(3, track.PointList.Count);
            // 1000 feet in the track file becomes 1000 × 0.3048 = 304.8 m.
            Assert.Equal(304.8, track.PointList[0].Alt, 6);
            // Speed is derived from neighbouring points. 0.001° of longitude at 55.75° N is about
            // 62.7 m; the day fractions differ by 10 s, so the speed is about 6.27 m/s, or 22.6
            // km/h, due east (90°).
            Assert.InRange(track.PointList[1].Speed, 22, 23.5);
            Assert.Equal(90, track.PointList[1].Direction, 6);
            // The section flag on the first point does not open a new section; only the third
            // point moves the counter to 1.
            Assert.Equal(new[] { 0, 0, 1 }, track.PointList.Select(p => p.Section).ToArray());
            Assert.True(track.PointList[2].TrackBegin);
            // The point that begins a new section gets speed 0 instead of a speed measured across
            // the break.
            Assert.Equal(0, track.PointList[2].Speed);
            // The north edge of the bounding box comes from the third point's 55.76.
            Assert.Equal(55.76, track.Bound.North);

            GeoPoint waypoint = Assert.Single(files[1].PointList);
            Assert.Equal(DeviceType.Garmin, files[1].DeviceType);
            Assert.Equal("Home", waypoint.Name);
            Assert.Equal("Home desc", waypoint.Desc);
            Assert.Equal(304.8, waypoint.Alt, 6);
            // The day number 45000.5 carries half a day, which gives 12:00.
            Assert.Equal(new DateTime(2023, 3, 15, 12, 0, 0), waypoint.Time);

            GeoTrack drive = Assert.Single(files[2].Tracks);
            Assert.Equal("Drive", drive.Name);
            Assert.Equal(3, drive.Points.Count);
            // A track point without <ele> gets altitude 0.
            Assert.Equal(0, drive.Points[2].Alt);
            Assert.Equal(55.76, files[2].Bound.North);
            // The GPX time is UTC ("Z"), so it is compared after ToUniversalTime.
            Assert.Equal(new DateTime(2025, 12, 14, 10, 0, 10), drive.Points[1].Time.ToUniversalTime());
            Assert.InRange(drive.Points[1].Speed, 22, 23.5);
            Assert.Equal(90, drive.Points[1].Direction, 6);
            // Through this import path, the GPX waypoints do not land in PointList;
            // LoadGpxWaypoints reads them separately.
            Assert.Empty(files[2].PointList);

            var points = files[3].PointList;
            Assert.Equal(3, points.Count);
            // The axis values are averages of the two $AXT lines, attached to the first fix:
            // (1+3)/2 = 2, (2+4)/2 = 3 and (3+6)/2 = 4.5.
            Assert.Equal(2, points[0].AxisX);
            Assert.Equal(3, points[0].AxisY);
            Assert.Equal(4.5, points[0].AxisZ);
            GeoPoint last = points[2];
            // The last point takes its time, position and altitude from the RMC and GGA pair at
            // 10:00:20. Latitude 5545.1000 is 55 + 45.1/60 degrees.
            Assert.Equal(new DateTime(2025, 12, 14, 10, 0, 20), last.Time);
            Assert.Equal(55 + 45.1 / 60, last.Lat, 6);
            Assert.Equal(37 + 36.1 / 60, last.Lon, 6);
            Assert.Equal(160, last.Alt);
            // The sentence's 20 knots × 1.852 gives 37.04 km/h. A speed derived from the 0.1′ step
            // in latitude over 10 s would be far higher.
            Assert.Equal(37.04, last.Speed, 6);
            // The middle fix has no GGA sentence, so its altitude stays 0.
            Assert.Equal(0, points[1].Alt);
        }

        [Fact]
        public void ImportTracks_UnknownHeader_LeavesNoPoints()
        {
            // The first line is not a recognised header, so the coordinate line after it is not
            // read either.
            string plt = WriteTemp(".plt", "Some other file\r\n 55.75, 37.6,0, 0, 45000\r\n");
            // An empty file is treated the same as an unknown header.
            string wpt = WriteTemp(".wpt", "");
            var files = OziController.ImportTracks(new[] { plt, wpt });
            // The Russian message reads "file format not recognised".
            Assert.All(files, f => Assert.Equal("Формат файла не опознан.", f.Description));
            Assert.All(files, f => Assert.Empty(f.PointList));
        }

        [Fact]
        public void LoadGpxWaypoints_FillsWaypoints()
        {
            // The GpsFile starts empty; the loader sets FileType itself.
            var target = new GpsFile();
            GpxLoader.LoadGpxWaypoints(WriteTemp(".gpx", Gpx), target);
            Assert.Equal(FileType.Gpx, target.FileType);
            Assert.Equal(2, target.Waypoints.Count);
            GeoPoint home = target.Waypoints[0];
            Assert.Equal(55.75, home.Lat);
            Assert.Equal(37.6, home.Lon);
            // A waypoint's <ele> and <cmt> map to Alt and Desc. Missing ones leave 0 and null, as
            // the second waypoint shows.
            Assert.Equal(150.5, home.Alt);
            Assert.Equal("Home", home.Name);
            Assert.Equal("Start here", home.Desc);
            GeoPoint away = target.Waypoints[1];
            Assert.Equal(-33.5, away.Lat);
            Assert.Equal(-70.25, away.Lon);
            Assert.Equal(0, away.Alt);
            Assert.Equal("Away", away.Name);
            Assert.Null(away.Desc);
            // This method does not read the track points in the same document.
            Assert.Empty(target.Tracks);
        }
    }
}
