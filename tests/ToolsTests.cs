/*
 * Checks the geometry and formatting helpers. These are GeoRegion bounding boxes,
 * NavUtils.CalcDistance in metres, ABGR colour strings and hue fading in Tools, Russian plural
 * forms for durations, FillLine's inner points, and string, number and date extension methods.
 * Each test builds its inputs inline and compares them with fixed expected values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using BrareVo.Utils;
using Xunit;

namespace BrareVo.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void GeoRegion_MergesAllFormsIntoOneBox()
        {
            // Merges a point, a lat/lon pair, a two-corner box and another region. The result is
            // the smallest box that holds them all.
            var region = new GeoRegion();
            region.Merge(new GeoPoint { Lat = 55, Lon = 37 });
            region.Merge(56, 38);
            region.Merge(54, 36.5, 54.5, 39);
            var other = new GeoRegion();
            other.Merge(60, 30);
            region.Merge(other);
            Assert.Equal(new[] { 60.0, 54, 39, 30 }, new[] { region.North, region.South, region.East, region.West });
            // Bound is a Rect with x = west and y = south, width 39 − 30 = 9 and height 60 − 54 =
            // 6.
            Assert.Equal(new System.Windows.Rect(30, 54, 9, 6), region.Bound);

            var file = new GpsFile();
            file.Bound.Merge(-10, -20);
            // The empty GpsFile adds nothing, so the bound equals the single point (-10, -20).
            GeoRegion bound = GeoRegion.GetBound(new List<GpsFile> { file, new GpsFile() });
            Assert.Equal(new[] { -10.0, -10, -20, -20 }, new[] { bound.North, bound.South, bound.East, bound.West });
            GeoRegion empty = GeoRegion.GetBound(new List<GpsFile>());
            // With no files, the box stays inverted, so the first real merge replaces every edge.
            Assert.Equal(new[] { -90.0, 90, -180, 180 }, new[] { empty.North, empty.South, empty.East, empty.West });
        }

        [Fact]
        public void CalcDistance_GivesMetres()
        {
            // One degree of latitude at the equator is about 111 km.
            Assert.InRange(NavUtils.CalcDistance(0, 0, 0, 1, 0, 0), 110000, 111500);
            // 0.001° of longitude at 55.75° N is about 62.7 m. With altitudes 0 and 1000 passed,
            // the result still falls within 62–64.
            Assert.InRange(NavUtils.CalcDistance(55.75, 37.6, 0, 55.75, 37.601, 1000), 62, 64);
            Assert.Equal(0, NavUtils.CalcDistance(55.75, 37.6, 0, 55.75, 37.6, 100));
        }

        [Fact]
        public void Colours_FadeAndWriteAbgr()
        {
            // The colour is written as alpha, blue, green, red, so opaque red becomes ff0000ff.
            Assert.Equal("#ff0000ff", Tools.GetABGRString(Color.FromArgb(255, 255, 0, 0)));
            Assert.Equal("#0022dd22", Tools.GetABGRString(Kml.GreenBaseColor));
            // The second argument replaces the alpha: 0x0A with opaque blue gives 0aff0000.
            Assert.Equal("#0aff0000", Tools.GetABGRString(Color.FromArgb(255, 0, 0, 255), 0x0A));

            Color red = Color.FromArgb(255, 0, 0);
            // The value 15 lies halfway between 10 and 20, so the hue is halfway from 0 to 120:
            // 60, which is yellow.
            Assert.Equal(Color.FromArgb(255, 255, 0), Tools.GetFadingColor(0, 120, false, red, 15, 10, 20));
            // Values below the minimum clamp to the start hue, and values above the maximum to the
            // end hue.
            Assert.Equal(Color.FromArgb(255, 0, 0), Tools.GetFadingColor(0, 120, false, red, 5, 10, 20));
            Assert.Equal(Color.FromArgb(0, 255, 0), Tools.GetFadingColor(0, 120, false, red, 25, 10, 20));
            // Hues 240, 300 and 270 give blue, magenta and 127,0,255.
            Assert.Equal(Color.FromArgb(0, 0, 255), Tools.GetFadingColor(240, 240, false, red, 0, 0, 1));
            Assert.Equal(Color.FromArgb(255, 0, 255), Tools.GetFadingColor(300, 300, false, red, 0, 0, 1));
            Assert.Equal(Color.FromArgb(127, 0, 255), Tools.GetFadingColor(270, 270, false, red, 0, 0, 1));
            // When the minimum equals the maximum, the start hue is used.
            Assert.Equal(Color.FromArgb(255, 0, 0), Tools.GetFadingColor(0, 120, false, red, 10, 10, 10));
            // With the flag set, the result is grey 127,127,127.
            Assert.Equal(Color.FromArgb(127, 127, 127), Tools.GetFadingColor(1, 0, true, red, 10, 0, 10));
        }

        [Fact]
        public void RussianDuration_PicksPluralForms()
        {
            // The form depends on the last digit, except for 11–14. 1 and 21 share one form, 3
            // takes another, and 5, 11, 12 and 100 take a third.
            Assert.Equal(new[] { "1 секунду", "3 секунды", "5 секунд", "11 секунд", "12 секунд", "21 секунду", "100 секунд" },
                new[] { 1, 3, 5, 11, 12, 21, 100 }.Select(Tools.GetSecondsString).ToArray());
            Assert.Equal(new[] { "1 минуту", "22 минуты", "13 минут" },
                new[] { 1, 22, 13 }.Select(Tools.GetMinutesString).ToArray());
            Assert.Equal(new[] { "1 час", "4 часа", "14 часов" }, new[] { 1, 4, 14 }.Select(Tools.GetHoursString).ToArray());
            // 1 takes its own form, while 2 and 11 share the other.
            Assert.Equal(new[] { "1 сутки", "2 суток", "11 суток" }, new[] { 1, 2, 11 }.Select(Tools.GetSutkiString).ToArray());

            // GetDuration shows the two largest units: 1 h 5 min 30 s drops the seconds, and 2
            // days 3 h shows days and hours.
            Assert.Equal("45 секунд", Tools.GetDuration(TimeSpan.FromSeconds(45)));
            Assert.Equal("1 минуту 30 секунд", Tools.GetDuration(TimeSpan.FromSeconds(90)));
            Assert.Equal("1 час 5 минут", Tools.GetDuration(new TimeSpan(1, 5, 30)));
            Assert.Equal("2 суток 3 часа", Tools.GetDuration(new TimeSpan(2, 3, 0, 0)));
        }

        [Fact]
        public void FillLine_SpacesInnerPoints()
        {
            var p0 = new System.Windows.Point(0, 0);
            // The line from (0,0) to (8,6) is 10 long. Three inner points split it into four steps
            // of 2.5, with the endpoints excluded.
            Assert.Equal(new[] { new System.Windows.Point(2, 1.5), new System.Windows.Point(4, 3), new System.Windows.Point(6, 4.5) },
                Tools.FillLine(p0, new System.Windows.Point(8, 6), 2).ToArray());
            Assert.Equal(new[] { new System.Windows.Point(0, 2.5), new System.Windows.Point(0, 5), new System.Windows.Point(0, 7.5) },
                Tools.FillLine(p0, new System.Windows.Point(0, 10), 2).ToArray());
            // A segment of length 1 with spacing 2 has no inner points.
            Assert.Empty(Tools.FillLine(p0, new System.Windows.Point(1, 0), 2));
        }

        [Fact]
        public void Extensions_FormatTextAndNumbers()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Null or empty input gives an empty string. Otherwise the value fills {0}, and a null
            // extra argument prints as nothing.
            Assert.Equal("", ((string)null).NotEmptyFormat("[{0}]"));
            Assert.Equal("[a]", "a".NotEmptyFormat("[{0}]"));
            Assert.Equal("a-", "a".NotEmptyFormat("{0}-{1}", null));
            Assert.Equal("", "".NotEmptyFormat("{0}-{1}", "b"));
            // Quotes and line breaks become spaces, and backslashes are doubled.
            Assert.Equal("a b c d e", "a'b\"c\nd\re".ToJScriptSafe());
            Assert.Equal("", ((string)null).ToJScriptSafe());
            Assert.Equal(@"C:\\dir\\", @"C:\dir\".ToJScriptSafe());
            // The hour is in 12-hour form, so 15:30 prints as 03:30. A time on the current day
            // gets a Russian "Today, " prefix.
            Assert.Equal("05 January 2000 03:30", new DateTime(2000, 1, 5, 15, 30, 0, DateTimeKind.Local).ToRusString());
            Assert.StartsWith("Сегодня, ", DateTime.UtcNow.ToRusString());
            Assert.Equal("1.5", 1.5.ToEnString());
            Assert.Equal("1.50", 1.5.ToEnString("0.00"));
            Assert.Equal("1000", 1000.ToEnString());
            // Altitude -777 prints n/a, and a negative such as -236.5 prints as 0.
            Assert.Equal("150.2 m", 150.2.FromOziAltToString("0.#", " m"));
            Assert.Equal("n/a", (-777.0).FromOziAltToString("0.#", " m"));
            Assert.Equal("0", (-236.5).FromOziAltToString("0.#"));
            // Milliseconds are dropped, and a day count appears as a "1." prefix.
            Assert.Equal("01:02:03", new TimeSpan(0, 1, 2, 3, 456).ToShortString());
            Assert.Equal("1.02:03:04", new TimeSpan(1, 2, 3, 4).ToShortString());
            // Leading and trailing commas and spaces are removed; null stays null.
            Assert.Equal("Moscow, Tverskaya", ", Moscow, Tverskaya, ".AddressTrim());
            Assert.Null(((string)null).AddressTrim());
            // One foot is 0.3048 m, in both directions.
            Assert.Equal(1, 0.3048.ToFeet(), 9);
            Assert.Equal(3.048, 10.0.ToMeter(), 9);
        }
    }
}
