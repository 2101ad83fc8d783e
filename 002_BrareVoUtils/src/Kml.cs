/*
 * Writes KML fragments with an XmlTextWriter: shared styles and style maps, regions, point and
 * track placemarks, camera fly-to steps, an accelerometer schema and a 3D model. Each Write method
 * emits one complete element, so callers can place them inside their own Document or Folder. The
 * gx-prefixed elements need the gx namespace declared on an enclosing element. GetRegionAsString,
 * GetPointPlacemarkAsString and GetTrackPlacemarkAsString run the matching writer against a
 * MemoryStream and return the text, a fragment with no XML declaration. Optional parts are
 * suppressed by sentinel arguments such as null strings, -1 widths and scales, zero hotspots,
 * maxLines 2 and the clampToGround mode.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Drawing;

namespace BrareVo.Utils
{
    public class Kml
    {
        /// <summary>
        /// Style ids passed to the style writers and then referenced from placemarks.
        /// WritePointPlacemark and WriteTrackPlacemark prepend '#' themselves, so these ids are
        /// passed without it.
        /// </summary>
        public const string PointStyleName = "p";
        public const string TrackStyleName = "track";
        public const string Stop1StyleName = "stop1";
        public const string Stop2StyleName = "stop2";
        public const string OverSpeedTrackStyleName = "sp_over_t";
        public const string OverSpeedPointStyleName = "sp_over";
        public const string SpeedOkStyleName = "sp_ok";
        public const string HideStyleName = "hide";
        public const string OfflineStyleName = "offline";
        public const string TrackBeginStyleName = "tr_b";
        public const string TrackEndStyleName = "tr_e";
        public const string BallonStyleName = "b";
        public const string WaypointStyleName = "wpt";
        public const string GXTrackStyleName = "multiTrack";
        /// <summary>
        /// Schema id that can be given to WriteAccelerometerSchema, whose schema declares the
        /// AxisX, AxisY and AxisZ float arrays.
        /// </summary>
        public const string AccelerometerSchemaName = "accelerometer";

        /// <summary>
        /// Encoding of the in-memory streams that the string-returning helpers write into and read
        /// back.
        /// </summary>
        static Encoding _utf8 = Encoding.UTF8;

        public static Color GreenBaseColor = Color.FromArgb(2284834);

        #region Styles

        /// <summary>
        /// Writes one Style element for lines. A null styleName gives an anonymous Style, which
        /// WriteTrackPlacemark uses to inline a colored line inside a Placemark. width -1 and color
        /// null are the "not set" values.
        /// </summary>
        public static void WriteTrackStyle(XmlTextWriter writer, string styleName, string color, double width,
            bool isPolyStyle, bool fixBalloonStyle)
        {
            writer.WriteStartElement("Style");
            if (styleName != null) writer.WriteAttributeString("id", styleName);
            // LineStyle appears when either part is set, and each child only for its own value.
            // For example, color null and width 3 gives a LineStyle holding only width.
            if (color != null || width != -1) {
                writer.WriteStartElement("LineStyle");
                if (color != null) writer.WriteElementString("color", color);
                if (width != -1) writer.WriteElementString("width", width.ToEnString());
                writer.WriteEndElement();
            }
            // The PolyStyle color is fixed, and fill 0 leaves areas unfilled.
            if (isPolyStyle) {
                writer.WriteStartElement("PolyStyle");
                writer.WriteElementString("color", "99269dff");
                writer.WriteElementString("fill", "0");
                writer.WriteEndElement();
            }
            // $[description] makes the balloon show only the feature's description instead of the
            // default balloon layout.
            if (fixBalloonStyle) {
                writer.WriteStartElement("BalloonStyle");
                writer.WriteElementString("text", "$[description]");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a point Style whose icon is cut from a palette image. x, y, w and h select the
        /// sub-image in pixels, and the hotspot is given in pixels. The BalloonStyle is always
        /// written, whatever the other arguments.
        /// </summary>
        public static void WritePointStyle(XmlTextWriter writer, string styleName, bool hideName, string color,
            double scale, string iconPaletteURL, int x, int y, int w, int h, int hotSpotX, int hotSpotY)
        {
            writer.WriteStartElement("Style");
            writer.WriteAttributeString("id", styleName);
            // LabelStyle scale 0 hides the placemark name on the map while the feature keeps its
            // name.
            if (hideName) {
                writer.WriteStartElement("LabelStyle");
                writer.WriteElementString("scale", "0");
                writer.WriteEndElement(); // LabelStyle
            }
            writer.WriteStartElement("IconStyle");
            if (color != null) writer.WriteElementString("color", color);
            // -1 means no scale element, so the icon keeps its default size.
            if (scale != -1.0) writer.WriteElementString("scale", scale.ToEnString());
            writer.WriteStartElement("Icon");
            writer.WriteElementString("href", iconPaletteURL);
            // All four values must be set; if any is -1, no sub-image is selected and the whole
            // image at href is used.
            if (x != -1 && y != -1 && w != -1 && h != -1) {
                writer.WriteElementString("x", x.ToString());
                writer.WriteElementString("y", y.ToString());
                writer.WriteElementString("w", w.ToString());
                writer.WriteElementString("h", h.ToString());
            }
            writer.WriteEndElement(); // Icon
            // (0, 0) is the "not set" value, so no hotSpot element is written for it.
            if (hotSpotX != 0 || hotSpotY != 0) {
                writer.WriteStartElement("hotSpot");
                writer.WriteAttributeString("x", hotSpotX.ToString());
                writer.WriteAttributeString("y", hotSpotY.ToString());
                writer.WriteAttributeString("xunits", "pixels");
                writer.WriteAttributeString("yunits", "pixels");
                writer.WriteEndElement();
            }
            writer.WriteEndElement(); // IconStyle
            writer.WriteStartElement("BalloonStyle");
            writer.WriteElementString("text", "$[description]");
            writer.WriteEndElement(); // BalloonStyle
            writer.WriteEndElement(); // Style
        }

        /// <summary>
        /// Has the same layout as the palette overload, but uses a standalone icon href and a
        /// hotspot given as fractions of the icon size. For example, (0.5, 0) is the middle of the
        /// bottom edge.
        /// </summary>
        public static void WritePointStyle(XmlTextWriter writer, string styleName, bool hideName, string color,
            double scale, string iconHref, double hotSpotX, double hotSpotY)
        {
            writer.WriteStartElement("Style");
            writer.WriteAttributeString("id", styleName);
            if (hideName) {
                writer.WriteStartElement("LabelStyle");
                writer.WriteElementString("scale", "0");
                writer.WriteEndElement(); // LabelStyle
            }
            writer.WriteStartElement("IconStyle");
            if (color != null) writer.WriteElementString("color", color);
            if (scale != -1.0) writer.WriteElementString("scale", scale.ToEnString());
            writer.WriteStartElement("Icon");
            writer.WriteElementString("href", iconHref);
            writer.WriteEndElement(); // Icon
            // Both values zero means no hotSpot element, so an anchor exactly at the lower-left
            // corner cannot be expressed.
            if (hotSpotX != 0.0 || hotSpotY != 0.0) {
                writer.WriteStartElement("hotSpot");
                writer.WriteAttributeString("x", hotSpotX.ToEnString());
                writer.WriteAttributeString("y", hotSpotY.ToEnString());
                writer.WriteAttributeString("xunits", "fraction");
                writer.WriteAttributeString("yunits", "fraction");
                writer.WriteEndElement();
            }
            writer.WriteEndElement(); // IconStyle
            writer.WriteStartElement("BalloonStyle");
            writer.WriteElementString("text", "$[description]");
            writer.WriteEndElement(); // BalloonStyle
            writer.WriteEndElement(); // Style
        }

        /// <summary>
        /// Writes two styles plus a StyleMap that switches between them. For example, styleMapName
        /// "wpt" gives styles "wpt_n" and "wpt_h" and a map "wpt" pairing normal with highlight.
        /// Only the normal style may hide the name; the highlight style always shows it, so a
        /// hidden label appears when the placemark is highlighted. Placemarks should reference the
        /// map id, not the _n or _h styles.
        /// </summary>
        public static void WritePointStyleMap(XmlTextWriter writer, string styleMapName, string color,
            bool hideNameNormal, double scaleNormal, double scaleHighlight,
            string iconPaletteURL, int x, int y, int w, int h, int hotSpotX, int hotSpotY)
        {
            string styleNameNormal = styleMapName + "_n";
            string styleNameHighlight = styleMapName + "_h";
            WritePointStyle(writer, styleNameNormal, hideNameNormal, color, scaleNormal, iconPaletteURL, x, y, w, h, hotSpotX, hotSpotY);
            WritePointStyle(writer, styleNameHighlight, false, color, scaleHighlight, iconPaletteURL, x, y, w, h, hotSpotX, hotSpotY);
            writer.WriteStartElement("StyleMap");
            writer.WriteAttributeString("id", styleMapName);
            writer.WriteStartElement("Pair");
            writer.WriteElementString("key", "normal");
            writer.WriteElementString("styleUrl", "#" + styleNameNormal);
            writer.WriteEndElement(); // Pair
            writer.WriteStartElement("Pair");
            writer.WriteElementString("key", "highlight");
            writer.WriteElementString("styleUrl", "#" + styleNameHighlight);
            writer.WriteEndElement(); // Pair
            writer.WriteEndElement(); // StyleMap
        }

        /// <summary>
        /// Same as the palette overload, but both styles use a standalone icon href and a
        /// fractional hotspot.
        /// </summary>
        public static void WritePointStyleMap(XmlTextWriter writer, string styleMapName, string color,
            bool hideNameNormal, double scaleNormal, double scaleHighlight,
            string iconHref, double hotSpotX, double hotSpotY)
        {
            string styleNameNormal = styleMapName + "_n";
            string styleNameHighlight = styleMapName + "_h";
            WritePointStyle(writer, styleNameNormal, hideNameNormal, color, scaleNormal, iconHref, hotSpotX, hotSpotY);
            WritePointStyle(writer, styleNameHighlight, false, color, scaleHighlight, iconHref, hotSpotX, hotSpotY);
            writer.WriteStartElement("StyleMap");
            writer.WriteAttributeString("id", styleMapName);
            writer.WriteStartElement("Pair");
            writer.WriteElementString("key", "normal");
            writer.WriteElementString("styleUrl", "#" + styleNameNormal);
            writer.WriteEndElement(); // Pair
            writer.WriteStartElement("Pair");
            writer.WriteElementString("key", "highlight");
            writer.WriteElementString("styleUrl", "#" + styleNameHighlight);
            writer.WriteEndElement(); // Pair
            writer.WriteEndElement(); // StyleMap
        }

        /// <summary>
        /// checkHideChildren keeps the feature's children out of the list view as separate entries;
        /// the parent's checkbox toggles them all together.
        /// </summary>
        public static void WriteHideStyle(XmlTextWriter writer, string styleId)
        {
            writer.WriteStartElement("Style");
            writer.WriteAttributeString("id", styleId);
            writer.WriteStartElement("ListStyle");
            writer.WriteElementString("listItemType", "checkHideChildren");
            writer.WriteEndElement(); // ListStyle
            writer.WriteEndElement(); // Style
        }

        /// <summary>
        /// Writes a style holding only the $[description] balloon, for features that need no icon
        /// or line settings.
        /// </summary>
        public static void WriteBalloonStyle(XmlTextWriter writer, string styleId)
        {
            writer.WriteStartElement("Style");
            writer.WriteAttributeString("id", styleId);
            writer.WriteStartElement("BalloonStyle");
            writer.WriteElementString("text", "$[description]");
            writer.WriteEndElement(); // BalloonStyle
            writer.WriteEndElement(); // Style
        }

        #endregion // Styles

        #region Region

        /// <summary>
        /// Runs WriteRegion into memory and returns the text as a bare Region element.
        /// </summary>
        public static string GetRegionAsString(GeoRegion region, double minAltitude, double maxAltitude,
            double minLodPixels, double maxLodPixels, double minFadeExtent, double maxFadeExtent)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlTextWriter writer = new XmlTextWriter(memoryStream, _utf8);
                WriteRegion(writer, region, minAltitude, maxAltitude, minLodPixels, maxLodPixels, minFadeExtent, maxFadeExtent);
                // Without Flush, the writer's buffer may still hold output and the reader would
                // see a truncated string.
                writer.Flush();
                // After writing, the stream sits at its end; rewinding lets ReadToEnd return
                // everything from the first byte.
                memoryStream.Position = 0;
                StreamReader memoryReader = new StreamReader(memoryStream);
                return memoryReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Writes a Region: a LatLonAltBox from the GeoRegion's four edges plus altitude limits,
        /// and a Lod with pixel thresholds and fade extents. Values are written exactly as given,
        /// so an unmerged GeoRegion produces North -90, South 90, East -180 and West 180.
        /// </summary>
        public static void WriteRegion(XmlTextWriter writer, GeoRegion region, double minAltitude,
            double maxAltitude, double minLodPixels, double maxLodPixels,
            double minFadeExtent, double maxFadeExtent)
        {
            writer.WriteStartElement("Region");
            writer.WriteStartElement("LatLonAltBox");
            // Note! https://developers.google.com/kml/documentation/kmlreference#latlonalt
            // The latitude must be between -90 and +90.
            // The longitude must be between -180 and +180.
            writer.WriteElementString("north", region.North.ToEnString());
            writer.WriteElementString("south", region.South.ToEnString());
            writer.WriteElementString("east", region.East.ToEnString());
            writer.WriteElementString("west", region.West.ToEnString());
            writer.WriteElementString("minAltitude", minAltitude.ToEnString());
            writer.WriteElementString("maxAltitude", maxAltitude.ToEnString());
            writer.WriteEndElement(); // LatLonAltBox
            // In KML, a maxLodPixels of -1 means no upper limit; the value passes through
            // unchanged.
            writer.WriteStartElement("Lod");
            writer.WriteElementString("minLodPixels", minLodPixels.ToEnString());
            writer.WriteElementString("maxLodPixels", maxLodPixels.ToEnString());
            writer.WriteElementString("minFadeExtent", minFadeExtent.ToEnString());
            writer.WriteElementString("maxFadeExtent", maxFadeExtent.ToEnString());
            writer.WriteEndElement(); // Lod
            writer.WriteEndElement(); // Region
        }

        #endregion // Region

        #region Point

        /// <summary>
        /// String form of WritePointPlacemark, built the same way as GetRegionAsString.
        /// </summary>
        public static string GetPointPlacemarkAsString(PointData pd, bool tagName, string name, string description,
            int maxLines, string snippet, string styleUrl, bool heading, string color, bool timeStamp,
            TimeSpan utcOffset, AltitudeMode altitudeMode)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, _utf8);
                WritePointPlacemark(xmlWriter, pd, tagName, name, description, maxLines, snippet, styleUrl, heading, color,
                    timeStamp, utcOffset, altitudeMode);
                xmlWriter.Flush();
                memoryStream.Position = 0;
                StreamReader memoryReader = new StreamReader(memoryStream);
                return memoryReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Writes a Placemark for one PointData. The name is written only when tagName is true.
        /// styleUrl gets '#' prepended. An inline IconStyle is added when heading or color is set.
        /// Coordinates use lon,lat,alt order, as KML requires.
        /// </summary>
        public static void WritePointPlacemark(XmlTextWriter writer, PointData pd, bool tagName, string name, 
            string description, int maxLines, string snippet, string styleUrl,
            bool heading, string color, bool timeStamp, TimeSpan utcOffset, AltitudeMode altitudeMode)
        {
            writer.WriteStartElement("Placemark");
            if (tagName) writer.WriteElementString("name", name);
            // maxLines 2 is the KML default, so it is written only when different. For example,
            // maxLines 0 with no snippet writes an empty Snippet with maxLines 0, which hides the
            // list-view summary.
            if (snippet != null || maxLines != 2) {
                writer.WriteStartElement("Snippet");
                if (maxLines != 2) writer.WriteAttributeString("maxLines", maxLines.ToEnString());
                if (snippet != null) writer.WriteString(snippet);
                writer.WriteEndElement(); // Snippet
            }
            if (description != null) {
                writer.WriteStartElement("description");
                // CDATA keeps HTML in the description unescaped. XmlTextWriter rejects text
                // containing the "]]>" sequence here.
                writer.WriteCData(description);
                writer.WriteEndElement(); // description
            }
            if (styleUrl != null) {
                // styleUrl arrives as a bare id; the '#' makes it a reference to a style in the
                // same document.
                writer.WriteElementString("styleUrl", "#" + styleUrl);
            }
            if (heading || color != null) {
                writer.WriteStartElement("Style");
                writer.WriteStartElement("IconStyle");
                if (heading) {
                    // Rotates the icon by Direction plus 180 degrees, formatted with "0.#". For
                    // example, Direction 90 writes 270.
                    writer.WriteElementString("heading", (pd.Direction + 180.0).ToEnString("0.#"));
                }
                if (color != null) writer.WriteElementString("color", color);
                writer.WriteEndElement(); // IconStyle
                writer.WriteEndElement(); // Style
            }
            if (timeStamp) {
                writer.WriteStartElement("TimeStamp");
                // The time is formatted as is, with a literal Z appended; no conversion happens
                // here, so pd.Time must already be UTC for the Z to be accurate.
                writer.WriteElementString("when", pd.Time.ToString("yyyy-MM-ddTHH:mm:ssZ"));
                writer.WriteEndElement(); // TimeStamp
            }
            writer.WriteStartElement("Point");
            // clampToGround is the KML default, so altitudeMode is omitted for it. Other modes are
            // written by enum ToString, so the member names must match the KML spelling.
            if (altitudeMode != AltitudeMode.clampToGround)
                writer.WriteElementString("altitudeMode", altitudeMode.ToString());
            writer.WriteStartElement("coordinates");
            // The primary position is used when it is good, or when neither position is good. The
            // secondary Lng2/Lat2/Alt2 is used only when the primary fails IsGood and the
            // secondary passes IsGood2. IsGood2 is not called when the primary is good.
            bool good1 = pd.IsGood();
            if (good1 || !good1 && !pd.IsGood2()) {
                writer.WriteString(pd.Lng.ToEnString() + "," + pd.Lat.ToEnString()
                    + "," + pd.Alt.FromOziAltToString("0.#")
                    );
            } else {
                writer.WriteString(pd.Lng2.ToEnString() + "," + pd.Lat2.ToEnString()
                    + "," + pd.Alt2.FromOziAltToString("0.#")
                    );
            }
            writer.WriteEndElement(); // coordinates
            writer.WriteEndElement(); // Point
            writer.WriteEndElement(); // Placemark
        }

        #endregion // Point

        #region Track

        /// <summary>
        /// String form for a track at one instant: timeEnd is passed as null, so a TimeStamp is
        /// written when withTimeStamp is set. No inline color is given, so styleUrl applies.
        /// </summary>
        public static string GetTrackPlacemarkAsString(string name, string description, int maxLines,
            bool visibility, bool withTimeStamp, DateTime timeStamp, string coordinates, string styleUrl,
            TimeSpan utcOffset, AltitudeMode altitudeMode, bool isTessellate)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, _utf8);
                WriteTrackPlacemark(xmlWriter, name, description, maxLines, visibility,
                    withTimeStamp, timeStamp, null, coordinates, styleUrl, null, utcOffset, altitudeMode, isTessellate);
                xmlWriter.Flush();
                memoryStream.Position = 0;
                StreamReader memoryReader = new StreamReader(memoryStream);
                return memoryReader.ReadToEnd();
            }
        }

        /// <summary>
        /// String form for a timed track segment. It has no name, description or Snippet (maxLines
        /// -1), is always visible and is not tessellated. timeEnd is given, so a TimeSpan with
        /// begin and end is written when withTimeStamp is set. A non-null color overrides styleUrl.
        /// </summary>
        public static string GetTrackPlacemarkAsString(bool withTimeStamp, DateTime timeBegin, DateTime timeEnd,
            string coordinates, string styleUrl, string color, TimeSpan utcOffset, AltitudeMode altitudeMode)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, _utf8);
                WriteTrackPlacemark(xmlWriter, null, null, -1, true,
                    withTimeStamp, timeBegin, timeEnd, coordinates, styleUrl, color, utcOffset, altitudeMode, false);
                xmlWriter.Flush();
                memoryStream.Position = 0;
                StreamReader memoryReader = new StreamReader(memoryStream);
                return memoryReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Writes a Placemark with a LineString. coordinates must already be a KML coordinate
        /// string of space-separated lon,lat,alt tuples, as KmlEvent.TrackCoordinates builds it. A
        /// color takes precedence over styleUrl and is written as an anonymous inline style of
        /// width 7; styleUrl is then ignored.
        /// </summary>
        private static void WriteTrackPlacemark(XmlTextWriter writer, string name, string description,
            int maxLines, bool visibility, bool withTimeStamp, DateTime timeBegin, DateTime? timeEnd,
            string coordinates, string styleUrl, string color, TimeSpan utcOffset,
            AltitudeMode altitudeMode, bool isTessellate)
        {
            writer.WriteStartElement("Placemark");
            if (name != null) writer.WriteElementString("name", name);
            if (color != null) {
                WriteTrackStyle(writer, null, color, 7.0, false, false);
            } else if (styleUrl != null) {
                writer.WriteElementString("styleUrl", "#" + styleUrl);
            }
            // No Snippet is written for the KML default of 2 or for the -1 "omit" value. Any other
            // value writes an empty Snippet carrying only maxLines; for example, 0 hides the
            // list-view summary.
            if (maxLines != 2 && maxLines != -1) {
                writer.WriteStartElement("Snippet");
                if (maxLines != 2) writer.WriteAttributeString("maxLines", maxLines.ToEnString());
                writer.WriteEndElement(); // Snippet
            }
            if (description != null) {
                writer.WriteStartElement("description");
                writer.WriteCData(description);
                writer.WriteEndElement(); // description
            }
            // Hidden tracks get visibility 0; visible ones rely on the KML default of 1.
            if (!visibility) {
                writer.WriteElementString("visibility", "0");
            }
            if (withTimeStamp) {
                // With no end time, a single-instant TimeStamp is written; with an end time, a
                // TimeSpan is written. Both use a literal Z without conversion.
                if (timeEnd == null) {
                    writer.WriteStartElement("TimeStamp");
                    writer.WriteElementString("when", timeBegin.ToString("yyyy-MM-ddTHH:mm:ssZ"));
                } else {
                    writer.WriteStartElement("TimeSpan");
                    writer.WriteElementString("begin", timeBegin.ToString("yyyy-MM-ddTHH:mm:ssZ"));
                    writer.WriteElementString("end", timeEnd.Value.ToString("yyyy-MM-ddTHH:mm:ssZ"));
                }
                writer.WriteEndElement(); // TimeStamp | TimeSpan
            }
            writer.WriteStartElement("LineString");
            // tessellate only affects lines draped on the ground, so it is written only in
            // clampToGround mode. Any other mode writes altitudeMode instead, and isTessellate is
            // ignored.
            if (altitudeMode != AltitudeMode.clampToGround) {
                writer.WriteElementString("altitudeMode", altitudeMode.ToString());
            } else if (isTessellate) {
                writer.WriteElementString("tessellate", "1");
            }
            writer.WriteElementString("coordinates", coordinates);
            writer.WriteEndElement(); // LineString
            writer.WriteEndElement(); // Placemark
        }

        #endregion // Track

        #region Camera

        /// <summary>
        /// Writes one gx:FlyTo step that moves the Camera to the point with smooth interpolation.
        /// The step belongs inside a gx:Playlist. The camera altitude is flyAltitude, plus the
        /// point's FlyAlt in any mode except clampToGround. For example, flyAltitude 100 and FlyAlt
        /// 250 give 350 in relativeToGround but 100 in clampToGround.
        /// </summary>
        public static void WriteFlyToCamera(XmlTextWriter writer, PointData pd, double flyAltitude, AltitudeMode flyAltitudeMode)
        {
            writer.WriteStartElement("gx:FlyTo");
            // FlyDuration is the number of seconds this step takes, formatted with "0.##".
            writer.WriteElementString("gx:duration", pd.FlyDuration.ToEnString("0.##"));
            writer.WriteElementString("gx:flyToMode", "smooth");
            writer.WriteStartElement("Camera");
            double altitude = flyAltitude;
            if (!AltitudeMode.clampToGround.Equals(flyAltitudeMode)) {
                altitude += pd.FlyAlt;
            }
            writer.WriteElementString("longitude", pd.Lng.ToEnString());
            writer.WriteElementString("latitude", pd.Lat.ToEnString());
            writer.WriteElementString("altitude", altitude.ToEnString());
            writer.WriteElementString("heading", pd.FlyHeading.ToEnString("0.###"));
            writer.WriteElementString("tilt", pd.Tilt.ToEnString("0.###"));
            writer.WriteElementString("roll", pd.Roll.ToEnString("0.###"));
            // Unlike the placemark writers, this writes altitudeMode always, even for
            // clampToGround.
            writer.WriteElementString("altitudeMode", flyAltitudeMode.ToString());
            writer.WriteEndElement(); // Camera
            writer.WriteEndElement(); // FlyTo
        }

        #endregion // Camera

        #region GX Tracks

        /// <summary>
        /// Writes only the StyleMap. The styles styleMapName_n and styleMapName_h that it points to
        /// must be written separately, for example by WriteGXTrackStyle; "multiTrack" expects
        /// "multiTrack_n" and "multiTrack_h".
        /// </summary>
        public static void WriteStyleMap(XmlTextWriter writer, string styleMapName)
        {
            string styleMapNormal = styleMapName + "_n";
            string styleMapHighlight = styleMapName + "_h";
            writer.WriteStartElement("StyleMap");
            writer.WriteAttributeString("id", styleMapName);
            writer.WriteStartElement("Pair");
            writer.WriteElementString("key", "normal");
            writer.WriteElementString("styleUrl", "#" + styleMapNormal);
            writer.WriteEndElement(); // Pair
            writer.WriteStartElement("Pair");
            writer.WriteElementString("key", "highlight");
            writer.WriteElementString("styleUrl", "#" + styleMapHighlight);
            writer.WriteEndElement(); // Pair
            writer.WriteEndElement(); // StyleMap
        }

        /// <summary>
        /// Writes a Style for a gx:Track. An IconStyle is added when iconHref is set, with scale
        /// omitted at 1.0, the KML default. A LineStyle is added when a color is given or width is
        /// not -1. A null styleName gives an anonymous Style.
        /// </summary>
        public static void WriteGXTrackStyle(XmlTextWriter writer, string styleName,
            string trackColor, double trackWidth,
            double iconScale, string iconHref)
        {
            writer.WriteStartElement("Style");
            if (styleName != null) writer.WriteAttributeString("id", styleName);
            if (iconHref != null) {
                writer.WriteStartElement("IconStyle");
                if (iconScale != 1.0) writer.WriteElementString("scale", iconScale.ToEnString());
                writer.WriteStartElement("Icon");
                writer.WriteElementString("href", iconHref);
                writer.WriteEndElement(); // Icon
                writer.WriteEndElement(); // IconStyle
            }
            if (trackColor != null || trackWidth != -1) {
                writer.WriteStartElement("LineStyle");
                if (trackColor != null) writer.WriteElementString("color", trackColor);
                if (trackWidth != -1) writer.WriteElementString("width", trackWidth.ToEnString());
                writer.WriteEndElement();  // LineStyle
            }
            writer.WriteEndElement(); // Style
        }

        /// <summary>
        /// Declares a Schema with three float array fields named AxisX, AxisY and AxisZ. Track
        /// ExtendedData can then carry one value per coordinate for each axis, referring to these
        /// names and the schema id.
        /// </summary>
        public static void WriteAccelerometerSchema(XmlTextWriter writer, string schemaName)
        {
            writer.WriteStartElement("Schema");
            writer.WriteAttributeString("id", schemaName);
            writer.WriteStartElement("gx:SimpleArrayField");
            writer.WriteAttributeString("name", "AxisX");
            writer.WriteAttributeString("type", "float");
            writer.WriteElementString("displayName", "AxisX");
            writer.WriteEndElement();
            writer.WriteStartElement("gx:SimpleArrayField");
            writer.WriteAttributeString("name", "AxisY");
            writer.WriteAttributeString("type", "float");
            writer.WriteElementString("displayName", "AxisY");
            writer.WriteEndElement();
            writer.WriteStartElement("gx:SimpleArrayField");
            writer.WriteAttributeString("name", "AxisZ");
            writer.WriteAttributeString("type", "float");
            writer.WriteElementString("displayName", "AxisZ");
            writer.WriteEndElement();
            writer.WriteEndElement(); // Schema
        }

        #endregion // GX Tracks

        #region Model

        /// <summary>
        /// Writes a Model geometry linked to a fixed model file and scaled 2x on each axis. When pd
        /// is given, its position becomes the Location; with pd null, the Location is omitted. The
        /// model heading is Direction plus 31 degrees when heading is true (Direction 90 writes
        /// 121), otherwise 0. pd may be null only when heading is false, since that branch reads
        /// pd.Direction.
        /// </summary>
        public static void WriteModelGeometry(XmlTextWriter writer, PointData pd, bool heading, AltitudeMode altitudeMode)
        {
            writer.WriteStartElement("Model");

            if (altitudeMode != AltitudeMode.clampToGround)
                writer.WriteElementString("altitudeMode", altitudeMode.ToString());

            if (pd != null) {
                writer.WriteStartElement("Location");
                writer.WriteElementString("longitude", pd.Lng.ToEnString());
                writer.WriteElementString("latitude", pd.Lat.ToEnString());
                // The altitude is formatted straight from Alt, whereas the placemark writers pass
                // Alt through FromOziAltToString.
                writer.WriteElementString("altitude", pd.Alt.ToEnString("0.#"));
                writer.WriteEndElement();
            }
            
            writer.WriteStartElement("Orientation");
            if (heading) {
                writer.WriteElementString("heading", (pd.Direction + 31.0).ToEnString());
            } else {
                writer.WriteElementString("heading", "0");
            }
            writer.WriteElementString("tilt", "0");
            writer.WriteElementString("roll", "0");
            writer.WriteEndElement();

            // A second Orientation with a fixed heading of 31 always follows the first one.
            writer.WriteStartElement("Orientation");
            writer.WriteElementString("heading", 31.0.ToEnString());
            writer.WriteElementString("tilt", "0");
            writer.WriteElementString("roll", "0");
            writer.WriteEndElement();

            writer.WriteStartElement("Scale");
            writer.WriteElementString("x", "2");
            writer.WriteElementString("y", "2");
            writer.WriteElementString("z", "2");
            writer.WriteEndElement();

            writer.WriteStartElement("Link");
            writer.WriteElementString("href", "http://models.example/content/kmler/bus.kmz/models/model.dae");
            writer.WriteEndElement();

            writer.WriteEndElement(); // Model
        }

        #endregion // Model
    }
}
