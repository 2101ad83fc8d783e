/*
 * Exercises Nav.Parse, which turns one text line into a list of NavData records. It covers NMEA
 * sentences, the hex and $PG* record formats, accelerometer lines, tracker formats, SMS text and
 * hex-encoded photos. Most lines give one record; a $PGRC line gives one per unit block, and a
 * line with too few fields gives a single record whose error starts "Error parse: ". Further tests
 * cover ParseBinary's tag walk, NMEA checksums, temperature decoding, NavData.Merge and GetId, and
 * coordinate strings. One test switches to a comma-decimal culture to show a field is still read.
 */
using System;
using System.Globalization;
using BrareVo.NavEl;
using Xunit;

namespace BrareVo.Tests
{
    public class NavElTests
    {
        /// <summary>
        /// The checksum 0B is correct for this sentence, as the checksum test confirms. 5545.0000 N
        /// is 55°45′, which is 55.75°.
        /// </summary>
        const string Rmc = "$GPRMC,100000.000,A,5545.0000,N,03736.0000,E,10.0,90.0,141225,,*0B";
        const string Gga = "$GPGGA,100000.000,5545.0000,N,03736.0000,E,1,07,1.2,150.0,M,16.6,M,,0000*5C";
        // Record 1, 12:34:56 on 15.12.2022, 5542.6893 N 3741.5531 E, 7 satellites, alarm 2,
        // 10 knots, 90 degrees, HDOP 12, 150 m, IO0 on, temperatures "0032".
        const string GelixHex = "00000001B0F02D8FA34DBF4DA23AEA6B0027004064005A0C009600000100000000000032";
        // The same record behind unit ID 12345, with a level field and two spare characters.
        const string GelixUnit = "00003039" + GelixHex + "000A00";

        /// <summary>
        /// IsValid is true for every one of these formats, even those that carry no position and
        /// report latitude 0.
        /// </summary>
        [Theory]
        [InlineData(Rmc, NavType.nmeaGPRMC, 55.75)]
        [InlineData(Gga, NavType.nmeaGPGGA, 55.75)]
        [InlineData("$x" + GelixHex + "*00", NavType.GelixHEX, 55.71)]
        [InlineData("$x$x" + GelixHex + ";", NavType.GelixHEX, 55.71)]
        [InlineData("$PGIO,C,12,141225,100000,0101,00,1.0,2.0,3.0,4.0,TS,0*00", NavType.GelixPGIO, 0.0)]
        [InlineData("$PGID,12345*00", NavType.GelixPGID, 0.0)]
        [InlineData("$AXT 1 2 3", NavType.Accelerometer, 0.0)]
        [InlineData("$123456789012345,1,3,141225,100000,E03736.0000,N5545.0000,150,10,90,7*00", NavType.GlobalSatTR, 55.75)]
        [InlineData("FFD8FFE000114A464946FFD9$", NavType.Photo, 0.0)]
        [InlineData("Valid=Y 14122025 100000 Lon=37.6 Lat=55.75 Speed=10", NavType.AstraServisGPSbySMS, 55.75)]
        [InlineData("$MT1,123456789012345,55.75,37.6,150,90,10,141225,100000,1,1.2,0,0,7,0", NavType.MobileTracker1, 55.75)]
        public void Parse_ReadsEveryLineFormat(string line, NavType expected, double lat)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Each listed format gives exactly one record with no error.
            NavData nd = Assert.Single(Nav.Parse(line));
            Assert.Equal(expected, nd.navType);
            Assert.True(nd.IsValid);
            Assert.Null(nd.error);
            Assert.Equal(lat, Math.Round(nd.Lat, 2));
        }

        [Fact]
        public void Parse_NmeaSentences_ConvertUnits()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            NavData rmc = Nav.Parse(Rmc)[0];
            Assert.Equal(55.75, rmc.Lat, 6);
            Assert.Equal(37.6, rmc.Lng, 6);
            // Speed over ground is in knots: 10 × 1.852 = 18.52 km/h.
            Assert.Equal(18.52, rmc.Speed, 6);
            Assert.Equal(90, rmc.Direction);
            Assert.Equal(new DateTime(2025, 12, 14, 10, 0, 0), rmc.Time);
            Assert.Equal(NavQuality.GPS, rmc.Quality);
            // Status V instead of A makes the quality Invalid, while the record still parses.
            Assert.Equal(NavQuality.Invalid, Nav.Parse(Rmc.Replace(",A,", ",V,"))[0].Quality);

            NavData gga = Nav.Parse(Gga)[0];
            Assert.Equal(150, gga.Alt);
            Assert.Equal(7, gga.SatellitesInUse);
            Assert.Equal(1.2, gga.HDOP);
            Assert.Equal(NavQuality.GPS, gga.Quality);
            // Hemisphere S negates the latitude.
            Assert.Equal(-55.75, Nav.Parse(Gga.Replace(",N,", ",S,"))[0].Lat, 6);

            // Empty position fields still parse: the record is valid, direction stays 0, and 11.5
            // W becomes a declination of -11.5.
            NavData noFix = Assert.Single(Nav.Parse("$GPRMC,100000.000,V,,,,,,,141225,11.5,W*00"));
            Assert.True(noFix.IsValid);
            Assert.Equal(0, noFix.Direction);
            Assert.Equal(-11.5, noFix.MagneticDeclination, 6);
        }

        [Fact]
        public void Parse_GelixHex_DecodesPackedFields()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            NavData nd = Nav.Parse("$x" + GelixHex + "*00")[0];
            Assert.Equal(1, nd.GelixRecordID);
            Assert.Equal(new DateTime(2022, 12, 15, 12, 34, 56), nd.Time);
            Assert.Equal(55 + 42.6893 / 60, nd.Lat, 6);
            Assert.Equal(37 + 41.5531 / 60, nd.Lng, 6);
            Assert.Equal(7, nd.SatellitesInUse);
            Assert.Equal(2, nd.GelixAlarm);
            Assert.Equal(18.52, nd.Speed, 6);
            Assert.Equal(90, nd.Direction);
            Assert.Equal(12, nd.HDOP);
            Assert.Equal(150, nd.Alt);
            Assert.True(nd.GelixIO0);
            Assert.False(nd.GelixIO1);
            Assert.Equal("0032", nd.GelixTS);
            // GelixID stays empty for a bare record with no $PGRC header.
            Assert.Equal("", nd.GelixID);
            Assert.Equal(NavQuality.GPS, nd.Quality);

            // Zero latitude with precision bits set, and IO bits 1 and 3 as hex "0A".
            nd = Nav.Parse("$x" + GelixHex.Substring(0, 16) + "A0000000" + GelixHex.Substring(24, 32) + "0A" + GelixHex.Substring(58) + "*00")[0];
            // A zero latitude gives quality Invalid, even though the other fields are unchanged.
            Assert.Equal(NavQuality.Invalid, nd.Quality);
            // 0x0A is binary 1010, so bits 1 and 3 are set.
            Assert.Equal(new[] { false, true, false, true }, new[] { nd.GelixIO0, nd.GelixIO1, nd.GelixIO2, nd.GelixIO3 });
        }

        [Fact]
        public void Parse_Pgrc_SplitsUnitsUnderHeaderId()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The header fields 777 and 42 come before two unit blocks joined with no separator.
            // Each block becomes one record.
            var list = Nav.Parse("$PGRC,777,42," + GelixUnit + GelixUnit + "*00");
            Assert.Equal(2, list.Count);
            // Each record takes the header's 777, not the block's own unit ID.
            Assert.All(list, nd => Assert.Equal("777", nd.GelixID));
            // The block's level field 000A is read as hex, giving 10.
            Assert.All(list, nd => Assert.Equal(10, nd.GelixLLS));
            // One extra character after the blocks makes the line fail with an error.
            Assert.NotNull(Nav.Parse("$PGRC,777,42," + GelixUnit + "0*00")[0].error);
        }

        [Fact]
        public void Parse_PgioWithUnitId_ShiftsFields()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // A unit ID after $PGIO shifts the other fields one place right. W maps to Watchdog.
            NavData nd = Nav.Parse("$PGIO,4242,W,12,141225,100000,0110,0A,1.0,2.0,3.0,4.0,TS,7.5*00")[0];
            Assert.Equal("4242", nd.GelixID);
            Assert.Equal(GelixStartFlag.Watchdog, nd.GelixFlag);
            Assert.Equal(12, nd.GelixRecordID);
            // The alarm field 0A is read as hex, giving 10.
            Assert.Equal(10, nd.GelixAlarm);
            // The IO bits come from the digits 0110, with the first digit as IO0.
            Assert.Equal(new[] { false, true, true, false }, new[] { nd.GelixIO0, nd.GelixIO1, nd.GelixIO2, nd.GelixIO3 });
            Assert.Equal(4.0, nd.GelixA4);
            Assert.Equal(7.5, nd.GelixLLS);

            // ru-RU uses a comma as the decimal separator, yet 12.5 still parses. The culture is
            // restored before the assertion.
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            nd = Nav.Parse("$PGIO,1234,W,124,141225,100000,3,1F,1.5,2.5,3.5,4.5,0102,12.5,9*36")[0];
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal(12.5, nd.GelixLLS);
        }

        [Fact]
        public void Parse_AlertAndPhoto()
        {
            // An !EMG alert line gives one record that is neither valid nor an error.
            NavData alert = Assert.Single(Nav.Parse("!EMG,123"));
            Assert.False(alert.IsValid);
            Assert.Null(alert.error);

            NavData photo = Nav.Parse("FFD8FFE000114A464946FFD9$NOCAM")[0];
            // The 24 hex digits before the $ decode to 12 bytes; the NOCAM text after it is not
            // part of the image.
            Assert.Equal(12, photo.Photo.Length);
            Assert.Equal(0xD9, photo.Photo[11]);
        }

        /// <summary>
        /// Each recognised prefix with too few fields gives a single error record.
        /// </summary>
        [Theory]
        [InlineData("$GPRMC,1,2*00")]
        [InlineData("$GPGGA,1,2*00")]
        [InlineData("$x12*00;a;b")]
        [InlineData("$PGRC,1,42*00")]
        [InlineData("$PGIO,1,2*00")]
        [InlineData("$PGID,1,2*00")]
        [InlineData("$AXT 1 2")]
        [InlineData("$123456789012345,1,3*00")]
        [InlineData("Valid=Y 14122025")]
        [InlineData("$MT1,1,2")]
        public void Parse_BadFieldCount_GivesOneErrorRecord(string line)
        {
            NavData nd = Assert.Single(Nav.Parse(line));
            Assert.False(nd.IsValid);
            Assert.StartsWith("Error parse: ", nd.error);
        }

        [Fact]
        public void ParseBinary_WalksTagsAndReadsReversedChecksum()
        {
            // A first byte of 1 is accepted. The last two bytes are the checksum, returned in
            // reverse order.
            byte[] data = { 1, 3, 0, 1, 5, 17, 0xAA, 0xBB };
            Assert.True(Nav.IsParseBinary(data));
            NavData nd = Assert.Single(Nav.ParseBinary(data));
            Assert.Equal(NavType.Autoscan, nd.navType);
            Assert.True(nd.IsValid);
            Assert.Equal(new byte[] { 0xBB, 0xAA }, nd.CheckSum);

            // A first byte of 2 is rejected by IsParseBinary, and ParseBinary returns no records
            // for it.
            Assert.False(Nav.IsParseBinary(new byte[] { 2, 3, 0, 1, 5 }));
            Assert.Empty(Nav.ParseBinary(new byte[] { 2, 3, 0, 1, 5 }));
        }

        /// <summary>
        /// Each malformed buffer gives one invalid record whose error names the bad tag or length
        /// value.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 1, 2, 0, 99, 0, 0, 0 }, "Bad tag: 99")]
        [InlineData(new byte[] { 1, 16, 0, 1, 5 }, "Bad length: 16")]
        [InlineData(new byte[] { 1, 2, 0, 1, 5 }, "Bad length: 2")]
        public void ParseBinary_BadTagOrLength_GivesError(byte[] data, string error)
        {
            NavData nd = Assert.Single(Nav.ParseBinary(data));
            Assert.False(nd.IsValid);
            Assert.Equal(error, nd.error);
        }

        [Fact]
        public void NmeaCheckSum_IsXorBetweenDollarAndStar()
        {
            // The checksum XORs every character after $ and before *.
            Assert.Equal(0x0B, Nav.GetNMEACheckSum(Rmc));
            Assert.Equal(0x5C, Nav.GetNMEACheckSum(Gga));
            Assert.True(Nav.CheckNMEACheckSum(Rmc));
            Assert.True(Nav.CheckNMEACheckSum(Gga));
            // A wrong stated checksum fails the check.
            Assert.False(Nav.CheckNMEACheckSum(Rmc.Replace("*0B", "*0C")));
        }

        /// <summary>
        /// Without both $ and *, there is no span to XOR, so the sum is 0 and the check fails.
        /// </summary>
        [Theory]
        [InlineData("GPRMC,100000.000,A,5545.0000,N,03736.0000,E,10.0,90.0,141225,,*0B")]
        [InlineData("$GPRMC,100000.000,A,5545.0000,N,03736.0000,E,10.0,90.0,141225,,")]
        public void NmeaCheckSum_WithoutDollarOrStar_IsZeroAndFails(string line)
        {
            Assert.Equal(0, Nav.GetNMEACheckSum(line));
            Assert.False(Nav.CheckNMEACheckSum(line));
        }

        /// <summary>
        /// Values count half degrees: 0x32 = 50 gives +25.0, and 0x01FF gives -0.5. Zero prints "0"
        /// without a sign. 0x0200 prints n/a, and unparsable text is echoed back; both return 512.
        /// </summary>
        [Theory]
        [InlineData("0032", 25.0, "+25.0")]
        [InlineData("01FF", -0.5, "-0.5")]
        [InlineData("0000", 0.0, "0")]
        [InlineData("0200", 512.0, "n/a")]
        [InlineData("zz", 512.0, "zz")]
        public void GelixTemperature_DecodesSignedHalfDegrees(string hex, double value, string text)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal(value, Nav.GetGelixTemperature(hex, Nav.GELIX_TS1_TS2_SIGN_BIT_POSITION));
            Assert.Equal(text, Nav.GetGelixTemperatureString(hex, Nav.GELIX_TS1_TS2_SIGN_BIT_POSITION));
        }

        [Fact]
        public void Merge_FillsUnsetFields_AndGetIdPrefersGelixId()
        {
            // rmc already has Lat and AxisX set; pgio supplies the rest.
            var rmc = new NavData { navType = NavType.nmeaGPRMC, Lat = 55.75, AxisX = 2, IsValid = true, IsCheckSum = true };
            var pgio = new NavData { navType = NavType.GelixPGIO, Lat = 1, Lng = 37.6, Alt = 150, GelixID = "42",
                GelixIO1 = true, GelixAlarm = 2, AxisX = 4, IsValid = true };
            // Unset fields take pgio's values, while set ones stay. AxisX is averaged, (2 + 4)/2 =
            // 3, and IsCheckSum ends false, as pgio's is.
            rmc.Merge(pgio);
            Assert.Equal(55.75, rmc.Lat);
            Assert.Equal(37.6, rmc.Lng);
            Assert.Equal(150, rmc.Alt);
            Assert.Equal("42", rmc.GelixID);
            Assert.True(rmc.GelixIO1);
            Assert.Equal(2, rmc.GelixAlarm);
            Assert.Equal(3, rmc.AxisX);
            Assert.True(rmc.IsValid);
            Assert.False(rmc.IsCheckSum);
            // GetId returns GelixID when it is present.
            Assert.Equal("42", rmc.GetId());

            var gga = new NavData();
            // GelixID is not copied from a GGA record, and the target's IsValid stays false
            // although the source's is true.
            gga.Merge(new NavData { navType = NavType.nmeaGPGGA, GelixID = "99", IMEI = "123456789012345", IsValid = true });
            Assert.Equal("", gga.GelixID);
            Assert.False(gga.IsValid);
            // Without GelixID, GetId falls back to IMEI, and returns null when neither is set.
            Assert.Equal("123456789012345", gga.GetId());
            Assert.Null(new NavData().GetId());
        }

        [Fact]
        public void CoordinateString_IsDegreesAndMinutesWithHemisphere()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // A negative longitude gives W, and 0.5° = 30.000′. For latitude, -10.1 gives S, with
            // 0.1 × 60 = 6.000′.
            Assert.Equal("37° 30.000' W", Nav.GetCoordinateStringDEPRECATED("-37.5", true));
            Assert.Equal("55° 45.000' N", Nav.GetCoordinateStringDEPRECATED("55.75", false));
            Assert.Equal("10° 6.000' S", Nav.GetCoordinateStringDEPRECATED("-10.1", false));
        }
    }
}
