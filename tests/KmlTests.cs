/*
 * Builds KML with the static Kml writers into an in-memory XmlTextWriter, then parses the text
 * back with LINQ to XML to check element order, ids and values. The Good helper makes a PointData
 * that passes IsGood. The KmlEvent test checks how a coordinate string and a duration build up
 * between Start and Stop. The PointData test checks how a bad fix borrows from the last good one
 * and how door and engine states are rendered as HTML text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using BrareVo.Utils;
using Xunit;

namespace BrareVo.Tests
{
    public class KmlTests
    {
        /// <summary>
        /// GPS quality, 7 satellites and HDOP 1.2 make IsGood true. Direction 90 feeds the heading
        /// assertions.
        /// </summary>
        static PointData Good(double lat, double lon, double alt, DateTime time)
        {
            var pd = new PointData(new GeoPoint { Lat = lat, Lon = lon, Alt = alt, Time = time, Direction = 90 }, null);
            pd.NavQuality = NavQuality.GPS;
            pd.SatellitesInUse = 7;
            pd.HDOP = 1.2;
            return pd;
        }

        [Fact]
        public void Kml_WritesStylesRegionPlacemarkCameraAndModel()
        {
            // CurrentCulture is per thread, so each test sets it before writing to make KML
            // numbers use a dot.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var region = new GeoRegion();
            region.Merge(55.75, 37.6, 55.5, 37.25);
            PointData pd = Good(55.75, 37.6, 150, new DateTime(2025, 12, 14, 10, 0, 0));

            var text = new StringWriter();
            var writer = new XmlTextWriter(text);
            writer.WriteStartElement("kml");
            // Declares the gx prefix, so FlyTo is written in that namespace and can be found by
            // the assertions.
            writer.WriteAttributeString("xmlns", "gx", null, "http://www.google.com/kml/ext/2.2");
            writer.WriteStartElement("Document");
            Kml.WriteTrackStyle(writer, Kml.TrackStyleName, "ff0000ff", 3, true, true);
            // A point style map writes two Style elements, suffixed _n and _h, followed by its
            // StyleMap. The y value of 32 for the Icon is checked below.
            Kml.WritePointStyleMap(writer, "pal", null, true, 1, 1.2, "palette.png", 0, 32, 32, 32, 16, 0);
            // The fractional 0.5 hot spot here is written with fraction units, which the last
            // hotSpot assertion reads.
            Kml.WritePointStyleMap(writer, "icon", "ff00ff00", false, -1, 1.2, "icon.png", 0.5, 0.0);
            Kml.WriteHideStyle(writer, Kml.HideStyleName);
            Kml.WriteBalloonStyle(writer, Kml.BallonStyleName);
            // WriteStyleMap writes only a StyleMap named wpt, whose last pair points at #wpt_h. So
            // no wpt Style appears in the id list.
            Kml.WriteStyleMap(writer, Kml.WaypointStyleName);
            Kml.WriteGXTrackStyle(writer, Kml.GXTrackStyleName, "ff0000ff", 2, 1.5, "car.png");
            Kml.WriteAccelerometerSchema(writer, Kml.AccelerometerSchemaName);
            // The region comes from the merged box, whose south edge is the smaller latitude,
            // 55.5.
            Kml.WriteRegion(writer, region, 0, 100, 128, -1, 0, 0);
            // The description holds markup, and it must come back as the same literal text.
            Kml.WritePointPlacemark(writer, pd, true, "P1", "<b>here</b>", 0, "snip", Kml.PointStyleName, true, null,
                true, TimeSpan.Zero, AltitudeMode.absolute);
            Kml.WriteFlyToCamera(writer, pd, 100, AltitudeMode.relativeToGround);
            Kml.WriteModelGeometry(writer, pd, true, AltitudeMode.clampToGround);
            writer.WriteEndElement();
            writer.WriteEndElement();

            XElement doc = XDocument.Parse(text.ToString()).Root.Element("Document");
            // The expected order follows the calls: one Style each from WriteTrackStyle,
            // WriteHideStyle, WriteBalloonStyle and WriteGXTrackStyle, and two from each
            // WritePointStyleMap.
            Assert.Equal(new[] { "track", "pal_n", "pal_h", "icon_n", "icon_h", "hide", "b", "multiTrack" },
                doc.Elements("Style").Select(s => (string)s.Attribute("id")).ToArray());
            Assert.Equal(new[] { "pal", "icon", "wpt" }, doc.Elements("StyleMap").Select(s => (string)s.Attribute("id")).ToArray());
            Assert.Equal("#wpt_h", doc.Elements("StyleMap").Last().Elements("Pair").Last().Element("styleUrl").Value);
            Assert.Equal("32", doc.Descendants("Icon").First().Element("y").Value);
            Assert.Equal("fraction", (string)doc.Descendants("hotSpot").Last().Attribute("xunits"));
            Assert.Equal("checkHideChildren", doc.Descendants("listItemType").Single().Value);
            // The accelerometer schema has three child fields.
            Assert.Equal(3, doc.Element("Schema").Elements().Count());
            Assert.Equal("55.5", doc.Element("Region").Element("LatLonAltBox").Element("south").Value);

            XElement placemark = doc.Element("Placemark");
            Assert.Equal("P1", placemark.Element("name").Value);
            Assert.Equal("0", (string)placemark.Element("Snippet").Attribute("maxLines"));
            Assert.Equal("<b>here</b>", placemark.Element("description").Value);
            Assert.Equal("#p", placemark.Element("styleUrl").Value);
            Assert.Equal("270", placemark.Descendants("heading").Single().Value);
            // The when value is the point's time in UTC "Z" form.
            Assert.Equal("2025-12-14T10:00:00Z", placemark.Descendants("when").Single().Value);
            Assert.Equal("absolute", placemark.Element("Point").Element("altitudeMode").Value);
            // KML coordinates run longitude, latitude, altitude.
            Assert.Equal("37.6,55.75,150", placemark.Element("Point").Element("coordinates").Value);

            XNamespace gx = "http://www.google.com/kml/ext/2.2";
            XElement camera = doc.Element(gx + "FlyTo").Element("Camera");
            Assert.Equal("100", camera.Element("altitude").Value);
            Assert.Equal("relativeToGround", camera.Element("altitudeMode").Value);
            XElement model = doc.Element("Model");
            // With clampToGround, the model omits altitudeMode, which is the KML default.
            Assert.Null(model.Element("altitudeMode"));
            Assert.Equal("121", model.Element("Orientation").Element("heading").Value);
        }

        [Fact]
        public void Kml_StringForms_WriteRegionPointAndTracks()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var region = new GeoRegion();
            // A single merged point gives a zero-size box: north equals south, and east equals
            // west.
            region.Merge(10, 20);
            Assert.Equal("<Region><LatLonAltBox><north>10</north><south>10</south><east>20</east><west>20</west>" +
                "<minAltitude>0</minAltitude><maxAltitude>0</maxAltitude></LatLonAltBox><Lod><minLodPixels>128</minLodPixels>" +
                "<maxLodPixels>-1</maxLodPixels><minFadeExtent>0</minFadeExtent><maxFadeExtent>0</maxFadeExtent></Lod></Region>",
                Kml.GetRegionAsString(region, 0, 0, 128, -1, 0, 0));

            PointData lastGood = Good(55.75, 37.6, 150, DateTime.MinValue);
            // This bad fix borrows the last good fix's position, so the placemark shows
            // 37.6,55.75,150 rather than 0,0. With no name, description or style given, only Point
            // is written.
            PointData bad = new PointData(new GeoPoint { Lat = 0, Lon = 0 }, lastGood);
            Assert.Equal("<Placemark><Point><coordinates>37.6,55.75,150</coordinates></Point></Placemark>",
                Kml.GetPointPlacemarkAsString(bad, false, null, null, 2, null, null, false, null, false,
                    TimeSpan.Zero, AltitudeMode.clampToGround));

            var begin = new DateTime(2025, 12, 14, 10, 0, 0);
            // The flags give visibility 0 and tessellate 1, begin becomes a TimeStamp, and "track"
            // becomes the style url.
            XElement named = XElement.Parse(Kml.GetTrackPlacemarkAsString("T", null, 2, false, true, begin,
                "37.6,55.75,0 ", "track", TimeSpan.Zero, AltitudeMode.clampToGround, true));
            Assert.Equal("#track", named.Element("styleUrl").Value);
            Assert.Equal("0", named.Element("visibility").Value);
            Assert.Equal("2025-12-14T10:00:00Z", named.Element("TimeStamp").Element("when").Value);
            Assert.Equal("1", named.Element("LineString").Element("tessellate").Value);

            // When a colour is passed, the placemark carries an inline Style with width 7 and no
            // styleUrl, and begin and end become a TimeSpan.
            XElement coloured = XElement.Parse(Kml.GetTrackPlacemarkAsString(true, begin, begin.AddHours(1),
                "37.6,55.75,0 ", "track", "ff0000ff", TimeSpan.Zero, AltitudeMode.absolute));
            Assert.Null(coloured.Element("styleUrl"));
            Assert.Equal("7", coloured.Element("Style").Element("LineStyle").Element("width").Value);
            Assert.Equal("2025-12-14T11:00:00Z", coloured.Element("TimeSpan").Element("end").Value);
            Assert.Equal("absolute", coloured.Element("LineString").Element("altitudeMode").Value);
        }

        [Fact]
        public void KmlEvent_CollectsOneSegment()
        {
            // The second point is 90 s later, with altitude -777.
            var start = new DateTime(2025, 12, 14, 10, 0, 0);
            PointData a = Good(55.75, 37.6, 150, start);
            PointData b = Good(55.76, 37.61, -777, start.AddSeconds(90));
            var kmlEvent = new KmlEvent();
            kmlEvent.Start(a);
            // Altitude is multiplied by the factor, so 150 × 2 = 300. For b, -777 is written as 0.
            kmlEvent.AppendToTrack(a, 2);
            kmlEvent.AppendToTrack(b, 1);
            kmlEvent.Stop(b);
            Assert.False(kmlEvent.Flag);
            // Each coordinate is lon,lat,alt followed by a space, so the string ends in a space.
            Assert.Equal("37.6,55.75,300 37.61,55.76,0 ", kmlEvent.TrackCoordinates);
            // The duration runs from the Start point's time to the Stop point's, 90 s, and is
            // shown in Russian as 1 minute 30 seconds.
            Assert.Equal(TimeSpan.FromSeconds(90), kmlEvent.Duration);
            Assert.Equal("1 минуту 30 секунд", kmlEvent.DurationString);

            // After Clear, a point appended before Start does not survive: after Start the
            // coordinates are empty and Flag is set.
            kmlEvent.Clear();
            kmlEvent.AppendToTrack(a, 1);
            kmlEvent.Start(b);
            Assert.True(kmlEvent.Flag);
            Assert.Equal("", kmlEvent.TrackCoordinates);
        }

        [Fact]
        public void PointData_TakesLastGoodFixForBadOne()
        {
            PointData lastGood = Good(55.75, 37.6, 150, DateTime.MinValue);
            Assert.True(lastGood.IsGood());
            Assert.True(lastGood.IsFiltered(0));
            Assert.False(lastGood.IsFiltered(5));

            // This point has latitude 0 and a last good fix to fall back on.
            var bad = new PointData(new GeoPoint { Name = "n", Lat = 0, Lon = 37.7, Speed = 10, TrackBegin = true }, lastGood);
            Assert.False(bad.IsGood());
            // IsGood is false for the point itself, but IsGood2 is true once values are borrowed.
            // Without a last good fix (noFix below), both are false.
            Assert.True(bad.IsGood2());
            Assert.False(bad.IsFiltered(0));
            Assert.Equal(NavQuality.GPS, bad.NavQuality);
            Assert.Equal(7, bad.SatellitesInUse);
            // Quality, satellites, Lat2 and Alt2 come from lastGood, while Lng keeps the point's
            // own 37.7 and TrackBegin is kept too.
            Assert.Equal(55.75, bad.Lat2);
            Assert.Equal(150, bad.Alt2);
            Assert.Equal(37.7, bad.Lng);
            Assert.True(bad.TrackBegin);

            var noFix = new PointData(new GeoPoint { Lat = 55.75, Lon = 37.6 }, null);
            Assert.False(noFix.IsGood());
            Assert.False(noFix.IsGood2());
            // The door and engine texts are Russian. A closed door is plain text, engine off is
            // grey, an open door is red and engine on is plain.
            Assert.Equal("закрыта", noFix.DoorString);
            Assert.Equal("<font color=\"#666666\">выключено</font>", noFix.EngineString);
            noFix.Door = true;
            noFix.Engine = true;
            Assert.Equal("<font color=\"red\">открыта</font>", noFix.DoorString);
            Assert.Equal("включено", noFix.EngineString);
        }
    }
}
