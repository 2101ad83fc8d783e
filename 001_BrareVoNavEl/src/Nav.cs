/*
 * Turns tracker and GPS messages into NavData records. Text lines enter through Parse, which picks
 * a branch by the line's prefix: Gelix hex and PGRC batches, NMEA GPRMC and GPGGA, PGIO and PGID,
 * accelerometer, GlobalSat, hex photo, Astra Servis, or MT1. Binary frames go through
 * IsParseBinary and ParseBinary to ParseAutoscan. The branches share private converters for NMEA
 * coordinates, altitude, speed and date/time, and all of them parse with the en-US culture in the
 * static field. A failed sanity check returns one NavData with error text and without IsValid set.
 * A malformed number inside a branch throws out of Parse instead.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

namespace BrareVo.NavEl
{
    public class Nav
    {
        #region Constants

        /// <summary>
        /// Metres per foot. ParseNMEAAltToMetric multiplies a feet altitude by it, so 100 ft gives
        /// 30.48 m.
        /// </summary>
        public static double CONST_METRE_IN_FOOT = 0.3048;
        /// <summary>
        /// Kilometres per nautical mile, so a knots value times this is km/h: 10 knots gives 18.52
        /// km/h. Used by ParseNMEASpeedToMetric and by the Gelix hex speed decoding.
        /// </summary>
        public const double CONST_KMETRE_IN_KNOT = 1.852;
        /// <summary>
        /// Full-scale value for the Gelix 10-bit analog channels: raw 0x3FF (1023) maps to 50 and
        /// raw 512 maps to about 25.02.
        /// </summary>
        public const double GELIX_ANALOG_V_MAX = 50d;
        public const int GELIX_TS1_TS2_SIGN_BIT_POSITION = 8;
        /// <summary>
        /// Marker byte for an Autoscan binary frame. IsParseBinary, ParseBinary and ParseAutoscan
        /// all compare data[0] with it.
        /// </summary>
        public const int _autoscanSign = 1;
        /// <summary>
        /// Header size: the marker byte plus a two-byte length. The tag walk starts at this offset,
        /// and the length field counts the bytes that follow it.
        /// </summary>
        public const int _autoscanHeadLenght = 3;
        public const double HDOP_BAD = 29d;
        /// <summary>
        /// Fixes '.' as the decimal separator whatever the machine culture is. Every double.Parse
        /// in the NMEA, PGIO, accelerometer and tracker branches passes it.
        /// </summary>
        private static CultureInfo EnUsCi = new CultureInfo("en-US");
        #endregion

        #region Freestyle parse methods
        /// <summary>
        /// Checks the length before reading data[0], so an empty array gives false; null throws
        /// NullReferenceException.
        /// </summary>
        public static bool IsParseBinary(byte[] data)
        {
            bool res = false;
            // Uses the same five-byte minimum and marker as ParseBinary, so true here means
            // ParseBinary will return exactly one record.
            if (data.Length >= 5 && data[0] == _autoscanSign)
            {
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Returns an empty list for data that is not an Autoscan frame. Otherwise it returns a
        /// list with one record, which may still carry an error instead of IsValid.
        /// </summary>
        public static List<NavData> ParseBinary(byte[] data)
        {
            List<NavData> res = new List<NavData>();

            NavData nd;

            if (data.Length >= 5 && data[0] == _autoscanSign)
            {
                // The record is added even when ParseAutoscan put an error in it, so callers must
                // check IsValid or error.
                nd = ParseAutoscan(data);
                res.Add(nd);
            }


            return res;
        }

        /// <summary>
        /// Checks the structure of an Autoscan frame by stepping over each tag by a fixed size. The
        /// tag values are not read. If the walk ends cleanly, it stores the two bytes after the
        /// payload as the checksum and marks the record valid. It returns early with an empty
        /// record for null, short or unmarked data.
        /// </summary>
        private static NavData ParseAutoscan(byte[] data)
        {
            NavData nd = new NavData();
            // 3 bytes head (0x01 + 16 bit length) = 5

            int iLen = 0;
            int iDataLen = 0;

            #region Basic checks
            // Doesen't exist
            if (data == null || data.Length < 5 || data[0] != _autoscanSign)
            {
                return nd;
            }
            #endregion


            // head - 3 bytes
            string iHexVal = data[2].ToString("X2") + data[1].ToString("X2");
            // The string is built from data[2] and then data[1], so the length is little-endian:
            // data[1]=0x10 and data[2]=0x00 give "0010", which is 16. A hex value above 7FFF
            // parses as a negative Int16. The mask below still keeps the low 14 bits.
            var value = Int16.Parse(iHexVal, System.Globalization.NumberStyles.HexNumber);
            // Drops the top two bits of the length word: 0xC010 and 0x0010 both give 16.
            iDataLen = value & 0x3fff;

            // now delete 3 bytes of head
            iLen = _autoscanHeadLenght;

            bool badTag = false;
            // Runs until the cursor reaches the end of the declared payload (3 + iDataLen). If the
            // last step overshoots that end, the loop still stops, because the test is a strict
            // less-than.
            while (iLen < (_autoscanHeadLenght + iDataLen))
            {
                // If the declared length is longer than the array, the walk stops with "Bad
                // length" instead of reading past the end.
                if (iLen >= data.Length)
                {
                    badTag = true;
                    nd.error = "Bad length: " + iDataLen;
                    break;
                }
                // Each case below moves the cursor by a fixed step for its tag. A tag's value
                // bytes are never decoded, only skipped.
                byte tag = data[iLen];
				switch (tag)
                {
                    case 1:			/* 1 INT8 */
                        iLen += 2;
                        break;
                    
                    case 2:			/* 2 INT16 - i2B */
                        iLen += 2;
                        break;
				    
                    case 3:				/* 3 position 12 bytes + chk 4 bytes - f12B */
                        iLen += 16;
                        break;
 				    
                    case 4:		/* 4 position 2 bytes - x1B */
                        iLen += 3;
                        break;

                    case 16:  /* 16 - cRV */
                        iLen += 3;
                        break;

                    case 17:		/* 17 - sIF */
                        iLen += 1;
                        break;

                    case 32:
                        iLen += 5;
                        break;

                    case 33:
                        iLen += 2;
                        break;

                    case 48:
                        iLen += 10;
                        break;

                    case 51:
                        iLen += 5;
                        break;

                    case 52:
                        iLen += 3;
                        break;

                    case 53:
                        iLen += 2;
                        break;

                    case 64:
                    case 65:
                    case 66:
                        iLen += 3;
                        break;

                    case 67:
                        iLen += 2;
                        break;

                    case 68:
                        iLen += 7;
                        break;

                    case 69:
                    case 70:
                    case 80:
                    case 81:
                    case 82:
                    case 83:
                    case 84:
                    case 85:
                    case 86:
                    case 87:
                    case 88:
                        iLen += 3;
                        break;

				    // Not supported in this implementation
                    case 49:	/* 49 - mc2B  */
                    case 50:	/* 50 - a2B */
                    case 71:	/* 71 - BV */
                    case 72:			/* 72 - rQA */
                    case 73:		/* 73 - rLR */
                    case 74:		/* 74 - rCR */
                    case 75:		/* 75 - rST */
                    case 76:		/* 76 - rMB */
                    case 77:		/* 77 - cCR */
                    case 78:		/* 78 - cST */
                    case 79:		/* 79 - cCU */
                    // The listed tags and any tag not named above stop the walk with "Bad tag",
                    // because the cursor has no step size for them and cannot find the next tag.
                    default:
                        badTag = true;
                        nd.error = "Bad tag: " + data[iLen];
                        break;
                }

                // The break inside the switch only leaves the switch, so this second break is what
                // ends the while loop.
                if (badTag) break;
            }

            // The checksum needs bytes at iLen and iLen+1. Example: a 3-byte header and one tag-1
            // entry (iDataLen 2) leave the cursor at 5, so data needs at least 7 bytes.
            if (!badTag && iLen + 1 >= data.Length)
            {
                badTag = true;
                nd.error = "Bad length: " + iDataLen;
            }



            // A record is marked valid only when every tag was known and both checksum bytes are
            // present.
            if (!badTag)
            {
                // This is a "checksum", reverced as in docs
                nd.CheckSum[0] = data[iLen + 1];
                nd.CheckSum[1] = data[iLen + 0];
                nd.navType = NavType.Autoscan;
                nd.IsValid = true;
            }
            return nd;
        }
        #endregion


        #region Freestyle line parse methods
        /// <summary>
        /// Branches are tested in order, and the order matters: "$PGRC" is caught before the
        /// general "$PG" branch, and the specific "$" prefixes come before the GlobalSat "$" test.
        /// A "$GP" or "$PG" line with another sentence name, and a line with no known prefix, give
        /// an empty list. A null line throws at Replace.
        /// </summary>
        public static List<NavData> Parse(string line)
        {
            // "NOCAM" is removed wherever it appears, before any prefix test, so a marked line is
            // parsed like an unmarked one.
            line = line.Replace("NOCAM", "");

            List<NavData> lRes = new List<NavData>();
            // One NavData is shared by all branches. Error paths put their text in it and return
            // it as the only element.
            NavData nav = new NavData();
            #region Gelix GPS HEX strings
            // Gelix GPS - HEX strings - here be dragons
            if (line.StartsWith("$x"))
            {
                if (line.StartsWith("$x$x")) // WTF bug on mobile cm fw
                {
                    // Drops the first two characters, so "$x$xABC*CS" becomes "$xABC*CS" and
                    // passes the checks below.
                    line = line.Remove(0, 2);
                }

                // Straighten up string 
                char[] words = { '$', '*', ';' };
                // "$xHEX*CS" splits into "", "xHEX" and "CS", which is 3 parts. A trailing ';'
                // adds an empty fourth part.
                string[] wordsParts = line.Split(words);

                // Sanity checks
                int arrLen = wordsParts.Length;
                // The line must begin with '$' (empty first part) and the body must begin with
                // 'x'. A second '$' or '*' inside the line gives too many parts and is rejected.
                if (arrLen < 3 || arrLen > 4 || !String.Empty.Equals(wordsParts[0]) || !wordsParts[1].StartsWith("x"))
                {
                    nav.error = "Error parse: " + line;
                    lRes.Add(nav);
                    return lRes;
                }

                // Remove "x" at the begining
                string hexToParse = wordsParts[1].Substring(1);
                // The checksum part is not compared here. Only the hex body goes to ParseGelixHEX.
                nav = ParseGelixHEX(hexToParse);
                lRes.Add(nav);
            }
                #endregion
            #region Gelix 3.2 multiple PGRC records in one string
            // Gelix 3.2 multiple PGRC records in one string
            else if (line.StartsWith("$PGRC"))
            {
                #region Extract "units" from body
                // Straighten up string 
                char[] words = { ',', '*', ';' };
                // "$PGRC,ID,LEN,BODY*CS" splits into 5 parts: the name, the unit ID, the unit
                // length, the hex body and the checksum.
                string[] wordsParts = line.Split(words);

                // Sanity checks
                int arrLen = wordsParts.Length;
                if (arrLen != 5 || String.Empty.Equals(wordsParts[3]))
                {
                    nav.error = "Error parse: " + line;
                    lRes.Add(nav);
                    return lRes;
                }
                #endregion

                // Calculate size of one subunit
                int gelixUnitLen = int.Parse(wordsParts[2]);
                // A declared unit length of 38 is treated as 42 before the slice size is computed.
                if (gelixUnitLen == 38)
                {
                    gelixUnitLen = 42;
                }
                // Two hex characters per byte, plus two more. For 42 this gives 86 characters, one
                // of the lengths ParseGelixHEX reads as carrying an 8-character unit ID.
                int gelixSubunitLen = gelixUnitLen * 2 + 2;

                #region Split body into the array of appropriate size
                // The body must split exactly into slices: 172 characters with 86-character slices
                // gives 2 units, while 170 is rejected as a whole.
                int bodyLen = wordsParts[3].Length;
                // Body must devide fitly
                if (bodyLen % (gelixSubunitLen) != 0)
                {
                    nav.error = "Error parse: " + line;
                    lRes.Add(nav);
                    return lRes;
                }
                // Ammount of units in body
                int ammUnits = bodyLen / gelixSubunitLen;

                // UnitsID - many units may have same - takeq first
                string gelixUnitsID = wordsParts[1];

                for (int gelixNRi = 0; gelixNRi < ammUnits; gelixNRi++)
                {
                    // Each slice is decoded on its own. A malformed slice throws out of Parse, and
                    // none of the line's records are returned.
                    string currMsg = wordsParts[3].Substring(gelixNRi * gelixSubunitLen, gelixSubunitLen);
                    NavData currNav = ParseGelixHEX(currMsg);
                    currNav.GelixID = gelixUnitsID;
                    lRes.Add(currNav);
                }
                #endregion
            }
            #endregion
            #region Gelix - text strings
            // Gelix - text strings
            else if (line.StartsWith("$GP"))
            {
                // Straighten up string 
                char[] words = { ',', '*' };
                // '*' is a separator too, so the checksum becomes the last part.
                string[] wordsParts = line.Split(words);
                #region GPRMC
                if ("$GPRMC".Equals(wordsParts[0]))
                {
                    // Twelve fields plus the checksum give 13 parts. One more optional field
                    // before the checksum is also accepted.
                    if (wordsParts.Length < 13 || wordsParts.Length > 14)
                    {
                        nav.error = "Error parse: " + line;
                        lRes.Add(nav);
                        return lRes;
                    }
                    nav.navType = NavType.nmeaGPRMC;
                    // The status letter is compared case-insensitively. "A" means a GPS fix, and
                    // any other value, such as "V", means Invalid.
                    if ("A".ToLower().Equals(wordsParts[2].ToLower()))
                    {
                        nav.Quality = NavQuality.GPS;
                    }
                    else
                    {
                        nav.Quality = NavQuality.Invalid;
                    }
                    //
                    nav.Lat = ConvertNMEALatLonToDouble(wordsParts[3], wordsParts[4]);
                    // Fields 3–6 are ddmm.mmmm latitude and dddmm.mmmm longitude, each followed by
                    // its hemisphere letter. S and W make the value negative.
                    nav.Lng = ConvertNMEALatLonToDouble(wordsParts[5], wordsParts[6]);

                    // RMC carries both a date (field 9, ddmmyy) and a time (field 1, hhmmss.sss).
                    nav.Time = ParseNMEADateTime(wordsParts[9], wordsParts[1]);
                    // 7 - Speed over the ground in knots
                    // 8 - Track angle in degrees True
                    nav.Speed = ParseNMEASpeedToMetric(wordsParts[7], "K");
                    // A stationary or no-fix receiver leaves the track angle empty; it then stays 0.
                    nav.Direction = "".Equals(wordsParts[8]) ? 0 : double.Parse(wordsParts[8], EnUsCi);


                    // Fields 10 and 11 are magnetic variation in degrees and its E/W letter. An
                    // empty value gives 0, and "W" makes it negative.
                    double.TryParse(wordsParts[10], NumberStyles.Float, EnUsCi, out double magneticVariation);
                    nav.MagneticDeclination = wordsParts[11].StartsWith("W") ? -magneticVariation : magneticVariation;

                    // IsValid means the line was parsed, not that there is a fix. A "V" status
                    // still gives IsValid true with Quality Invalid.
                    nav.IsValid = true;
                    lRes.Add(nav);
                }
                #endregion

                #region GPGGA
                else if ("$GPGGA".Equals(wordsParts[0]))
                {
                    // The sample line below splits into exactly 16 parts: 15 comma fields, the
                    // empty one included, plus "57" after '*'.
                    if (wordsParts.Length != 16)
                    {
                        nav.error = "Error parse: " + line;
                        lRes.Add(nav);
                        return lRes;
                    }
                    nav.navType = NavType.nmeaGPGGA;
                    nav.Lat = ConvertNMEALatLonToDouble(wordsParts[2], wordsParts[3]);
                    nav.Lng = ConvertNMEALatLonToDouble(wordsParts[4], wordsParts[5]);

                    // Field 9 is the altitude and field 10 its unit letter. "M" keeps the value
                    // and "F" converts feet to metres.
                    nav.Alt = ParseNMEAAltToMetric(wordsParts[9], wordsParts[10]);
                    // GGA has no date field, so null makes ParseNMEADateTime use today's UTC date
                    // together with the sentence's time.
                    nav.Time = ParseNMEADateTime(null, wordsParts[1]);

                    // An empty HDOP field throws FormatException out of Parse.
                    nav.HDOP = double.Parse(wordsParts[8], EnUsCi);

                    NavQuality quality = NavQuality.Unknown;
                    //$GPGGA,045858.000,5542.6893,N,03741.5531,E,2,03,10.4,151.2,M,16.6,M,,0000*57
                    int iqua = int.Parse(wordsParts[6]);

                    // Maps the 0–8 fix-quality codes. The sample's 2 gives DGPS, and any other
                    // number gives Unknown.
                    switch (iqua)
                    {
                        case 0:
                            quality = NavQuality.Invalid;
                            break;
                        case 1:
                            quality = NavQuality.GPS;
                            break;
                        case 2:
                            quality = NavQuality.DGPS;
                            break;
                        case 3:
                            quality = NavQuality.PPS;
                            break;
                        case 4:
                            quality = NavQuality.RealTimeKinematic;
                            break;
                        case 5:
                            quality = NavQuality.FloatRTK;
                            break;
                        case 6:
                            quality = NavQuality.Estimated;
                            break;
                        case 7:
                            quality = NavQuality.ManualInput;
                            break;
                        case 8:
                            quality = NavQuality.Simulation;
                            break;
                        default:
                            quality = NavQuality.Unknown;
                            break;
                    }

                    nav.Quality = quality;
                    // Field 7 is the satellite count: "03" gives 3.
                    nav.SatellitesInUse = int.Parse(wordsParts[7]);

                    nav.IsValid = true;
                    lRes.Add(nav);
                }
                #endregion
            }
            #endregion
            else if (line.StartsWith("$PG"))
            {
                #region PGIO and PGID
                // Straighten up string 
                char[] words = { ',', '*' };
                string[] wordsParts = line.Split(words);
                #region PGIO
                // 
                if ("$PGIO".Equals(wordsParts[0]))
                {
                    // The base fields plus an optional unit ID and an optional level field give 14
                    // to 16 parts.
                    if (wordsParts.Length < 14 || wordsParts.Length > 16)
                    {
                        nav.error = "Error parse: " + line;
                        lRes.Add(nav);
                        return lRes;
                    }
                    nav.navType = NavType.GelixPGIO;
                    // We don't know unit ID here. Add empty
                    int offset = 0;
                    // If field 1 parses as an int, it is the unit ID and every later index moves
                    // up by one: "$PGIO,123,C,..." gives offset 1, and "$PGIO,C,..." gives offset
                    // 0.
                    try
                    {
                        int.Parse(wordsParts[1]);
                        nav.GelixID = wordsParts[1];
                        offset = 1;
                    }
                    catch
                    {
                    }
                    // Start reason
                    if ("C".ToLower().Equals(wordsParts[1 + offset].ToLower()))
                    {
                        // Start reason: "c"/"C" is power, "w"/"W" is watchdog, "_" or a space is
                        // reset. Any other value leaves GelixFlag as it was.
                        nav.GelixFlag = GelixStartFlag.Power;
                    }
                    else if ("W".ToLower().Equals(wordsParts[1 + offset].ToLower()))
                    {
                        nav.GelixFlag = GelixStartFlag.Watchdog;
                    }
                    else if ("_".Equals(wordsParts[1 + offset]) || " ".Equals(wordsParts[1 + offset]))
                    {
                        nav.GelixFlag = GelixStartFlag.Reset;
                    }


                    // The record ID has no guard, so a non-numeric value throws out of Parse.
                    nav.GelixRecordID = long.Parse(wordsParts[2 + offset]);
                    // Date/time errors are swallowed, and the record keeps whatever Time NavData
                    // starts with.
                    try
                    {
                        nav.Time = ParseNMEADateTime(wordsParts[3 + offset], wordsParts[4 + offset]);
                    }
                    catch
                    {
                    }

                    // A binary-digit string. Bit n counts from the right: "0101" gives IO0 true,
                    // IO1 false, IO2 true, IO3 false.
                    string binStr = wordsParts[5 + offset];
                    // Decode binstring
                    nav.GelixIO0 = GetGelixIOState(binStr, 0, 2);
                    nav.GelixIO1 = GetGelixIOState(binStr, 1, 2);
                    nav.GelixIO2 = GetGelixIOState(binStr, 2, 2);
                    nav.GelixIO3 = GetGelixIOState(binStr, 3, 2);

                    // The alarm field is hex: "1A" gives 26.
                    nav.GelixAlarm = int.Parse(wordsParts[6 + offset], System.Globalization.NumberStyles.HexNumber);

                    nav.GelixA1 = double.Parse(wordsParts[7 + offset], EnUsCi);
                    nav.GelixA2 = double.Parse(wordsParts[8 + offset], EnUsCi);
                    nav.GelixA3 = double.Parse(wordsParts[9 + offset], EnUsCi);
                    nav.GelixA4 = double.Parse(wordsParts[10 + offset], EnUsCi);

                    // The temperature text is stored raw. GetGelixTemperature or
                    // GetGelixTemperatureString can decode it.
                    nav.GelixTS = wordsParts[11 + offset];

                    // The level field follows TS. The part count also includes the optional ID and
                    // the checksum, so the level is there when the count passes 13 + offset.
                    if (wordsParts.Length > 13 + offset)
                    {
                        nav.GelixLLS = double.Parse(wordsParts[12 + offset], EnUsCi);
                    }

                    nav.IsValid = true;
                    lRes.Add(nav);
                }
                #endregion
                #region PGID
                // 
                if ("$PGID".Equals(wordsParts[0]))
                {
                    // "$PGID,ID*CS" splits into exactly 3 parts.
                    if (wordsParts.Length != 3)
                    {
                        nav.error = "Error parse: " + line;
                        lRes.Add(nav);
                        return lRes;
                    }
                    nav.navType = NavType.GelixPGID;
                    nav.GelixID = wordsParts[1];

                    nav.IsValid = true;
                    lRes.Add(nav);
                }

                #endregion
                #endregion
            }
            else if (line.StartsWith("$A"))
            {
                // Straighten up string 
                char[] words = { ' ' };
                // "$A x y z" must split into exactly 4 parts. Doubled spaces make empty parts and
                // fail the check.
                string[] wordsParts = line.Split(words);

                // Sanity checks
                if (wordsParts.Length != 4)
                {
                    nav.error = "Error parse: " + line;
                    lRes.Add(nav);
                    return lRes;
                }

                // Convert
                nav.navType = NavType.Accelerometer;
                nav.AxisX = double.Parse(wordsParts[1], EnUsCi);
                nav.AxisY = double.Parse(wordsParts[2], EnUsCi);
                nav.AxisZ = double.Parse(wordsParts[3], EnUsCi);

                nav.IsValid = true;
                lRes.Add(nav);
            }
            else if (line.StartsWith("$") && line.IndexOf(",") == (5 + 11))
            {
                // Straighten up string 
                char[] words = { ',', '*', '!' };
                // Reached when the first comma is at index 16, so '$' plus 15 characters come
                // before it and become IMEI. The line must split into exactly 12 parts. Longitude
                // comes before latitude here, and each carries its hemisphere letter as the first
                // character, which is split off before conversion.
                string[] wordsParts = line.Split(words);

                // Sanity checks
                if (wordsParts.Length != 12)
                {
                    nav.error = "Error parse: " + line;
                    lRes.Add(nav);
                    return lRes;
                }

                nav.navType = NavType.GlobalSatTR;
                // 0
                nav.IMEI = wordsParts[0].Substring(1);

                // 1 - Supporting data mode
                // 0专一组装一次性定位功能的返回的数据格式， 一次性定位命令串由服务器发送，当定位成功时返回当前GPS参数和经纬度时。
                // 1专一组装周期性定位功能的返回的数据格式，作用是按照服务器端设定的时间周期性地返回GPS参数和经纬度。
                // 2 专一组装停止定位连接功能的返回的命令格式。收到服务器端发送过来的停止定位命令串来执行，作用是控制终端模块在后台停止所有模式工作以降低众端功耗。
                // 3 专一组装开启周期定位功能的返回的命令格式。收到服务器端发送过来的周期定位命令串来执行，作用是控制终端模块在后台开始按时间周期定位工作。
                if ("0".Equals(wordsParts[1]))
                {
                    nav.GlobalSatStatus = GlobalSatStatus.ImmediateReport;
                }
                else if ("1".Equals(wordsParts[1]))
                {
                    nav.GlobalSatStatus = GlobalSatStatus.PeriodReport;
                }
                else if ("2".Equals(wordsParts[1]))
                {
                    nav.GlobalSatStatus = GlobalSatStatus.StopConnect;
                }
                else if ("3".Equals(wordsParts[1]))
                {
                    nav.GlobalSatStatus = GlobalSatStatus.StopConnectAndSetPeriodReport;
                }
                // 2 - GPGGA indicator
                if ("1".Equals(wordsParts[2]))
                {
                    // Values other than 1–3 leave GlobalSatGPSFix unset, and the same holds for
                    // GlobalSatStatus above.
                    nav.GlobalSatGPSFix = GlobalSatGPSFix.FixNotAvailable;
                }
                else if ("2".Equals(wordsParts[2]))
                {
                    nav.GlobalSatGPSFix = GlobalSatGPSFix.GPS_2D_Fix;
                }
                else if ("3".Equals(wordsParts[2]))
                {
                    nav.GlobalSatGPSFix = GlobalSatGPSFix.GPS_3D_Fix;
                }
                // 3 - Date
                // 4 - Time
                nav.Time = ParseNMEADateTime(wordsParts[3], wordsParts[4]);
                // 5 - Longitude
                nav.Lng = ConvertNMEALatLonToDouble(wordsParts[5].Substring(1), wordsParts[5].Substring(0, 1));
                // 6 - Latitude
                nav.Lat = ConvertNMEALatLonToDouble(wordsParts[6].Substring(1), wordsParts[6].Substring(0, 1));
                // 7 - Altitude above mean sea level
                nav.Alt = ParseNMEAAltToMetric(wordsParts[7], "M");
                // 8 - Speed over the ground
                nav.Speed = ParseNMEASpeedToMetric(wordsParts[8], "K");
                // 9 - True heading in degree
                nav.Direction = double.Parse(wordsParts[9], EnUsCi);

                // 10 - Amount of Satellite use in location
                nav.SatellitesInUse = int.Parse(wordsParts[10]);

                nav.IsValid = true;
                lRes.Add(nav);
            }
            else if (line.StartsWith("!LOC") || line.StartsWith("!EMG") ||
                     line.StartsWith("!TRC") || line.StartsWith("!TRS"))
            {
                // These lines give one NavData with no fields set, no error and no IsValid.
                lRes.Add(nav);
            }
                #region Alligator photo
                // Alligator photo
            else if (line.StartsWith("FFD8FFE000114A464946"))
            {
                // It must be ffd9 at the end - SLF3x edd data format - look for "$" - synk sign
                int dollarIndex = line.IndexOf('$');
                // The hex data ends at the first '$' if there is one, otherwise at the end of the
                // line.
                int hexLen = 0;
                if (dollarIndex != -1)
                {
                    hexLen = dollarIndex;
                }
                else
                {
                    hexLen = line.Length;
                }
                // Make length even
                int byteLen = hexLen / 2;
                // Prepare storage
                nav.Photo = new byte[byteLen];

                // Each pair of hex characters becomes one byte. An odd trailing character is
                // dropped by the halving above: 41 characters give 20 bytes.
                for (int i = 0; i < byteLen; i++)
                {
                    string subByteHex = line.Substring(i * 2, 2);
                    int subByteInt = Int32.Parse(subByteHex, System.Globalization.NumberStyles.HexNumber);
                    nav.Photo[i] = (byte)subByteInt;
                }

                // Everything else cut off
                line = line.Substring(hexLen);
                nav.navType = NavType.Photo;
                nav.IsValid = true;
                lRes.Add(nav);
            }
            #endregion
                #region Astra Servis
            else if (line.StartsWith("Valid="))
            {
                // Expects "Valid=Y|N", a date (ddMMyyyy), a time (HHmmss), "Lon=", "Lat=" and
                // "Speed=", separated by single spaces.
                nav.navType = NavType.AstraServisGPSbySMS;
                char[] words = { ' ' };
                string[] wordsParts = line.Split(words);
                if (wordsParts.Length != 6)
                {
                    nav.error = "Error parse: " + line;
                    lRes.Add(nav);
                    return lRes;
                }
                // Both tests ignore case. Any other value leaves Quality unset.
                if ("Valid=Y".Equals(wordsParts[0], StringComparison.InvariantCultureIgnoreCase))
                {
                    nav.Quality = NavQuality.GPS;
                }
                if ("Valid=N".Equals(wordsParts[0], StringComparison.InvariantCultureIgnoreCase))
                {
                    nav.Quality = NavQuality.Invalid;
                }
                // Coordinates are already decimal degrees here, so there is no NMEA conversion. A
                // field with a wrong prefix or no value is skipped.
                if (wordsParts[3].Length > 4 && wordsParts[3].StartsWith("Lon=", StringComparison.InvariantCultureIgnoreCase))
                {
                    string lonStr = wordsParts[3].Substring(4);
                    nav.Lng = double.Parse(lonStr, EnUsCi);
                }
                if (wordsParts[4].Length > 4 && wordsParts[4].StartsWith("Lat=", StringComparison.InvariantCultureIgnoreCase))
                {
                    string latStr = wordsParts[4].Substring(4);
                    nav.Lat = double.Parse(latStr, EnUsCi);
                }
                if (wordsParts[5].Length > 6 && wordsParts[5].StartsWith("Speed=", StringComparison.InvariantCultureIgnoreCase))
                {
                    string speedStr = wordsParts[5].Substring(6);
                    // The speed is stored as sent, with no unit conversion.
                    nav.Speed = double.Parse(speedStr, EnUsCi);
                }
                // Date and time are joined into one string, for example "ddMMyyyy" followed by
                // "HHmmss". A bad value throws out of Parse.
                nav.Time = DateTime.ParseExact(wordsParts[1] + wordsParts[2], "ddMMyyyyHHmmss", null);
                nav.IsValid = true;
                lRes.Add(nav);
            }
            #endregion
                #region Mobile tracker
            else if (line.StartsWith("$MT1"))
            {
                nav.navType = NavType.MobileTracker1;
                char[] words = { ',' };
                string[] wordsParts = line.Split(words);
                // Exactly 15 comma-separated parts are required.
                if (wordsParts.Length != 15)
                {
                    nav.error = "Error parse: " + line;
                    lRes.Add(nav);
                    return lRes;
                }
                // The same field is stored both as IMEI and as GelixID.
                nav.IMEI = wordsParts[1];
                nav.GelixID = wordsParts[1];

                nav.Lat = double.Parse(wordsParts[2], EnUsCi);
                nav.Lng = double.Parse(wordsParts[3], EnUsCi);
                nav.Alt = double.Parse(wordsParts[4], EnUsCi);
                nav.Direction = double.Parse(wordsParts[5], EnUsCi);
                nav.Speed = double.Parse(wordsParts[6], EnUsCi);

                // Fields 7 and 8 are read as NMEA ddmmyy and hhmmss.
                nav.Time = ParseNMEADateTime(wordsParts[7], wordsParts[8]);
                nav.HMET = double.Parse(wordsParts[9], EnUsCi);
                nav.HDOP = double.Parse(wordsParts[10], EnUsCi);
                nav.SatellitesInUse = int.Parse(wordsParts[13]);

                nav.IsValid = true;
                lRes.Add(nav);
            }
            #endregion
            // An empty list here means the line matched no known prefix or sentence name.
            return lRes;
        }
        #endregion

        /// <summary>
        /// Decodes one fixed-layout Gelix hex record. The string length decides whether an
        /// 8-character unit ID comes first (80, 84 or 86 characters) and whether a level field
        /// follows the temperatures (78, 84 or 86). All other fields sit at fixed offsets after the
        /// optional ID.
        /// </summary>
        private static NavData ParseGelixHEX(string data)
        {
            NavData nav = new NavData();
            int offset = 0;
            // Set ID of unit
            if (data.Length == 80 || data.Length == 84 || data.Length == 86)
            {
                offset = 8;
                string idHex = data.Substring(0, 8);
                // The hex ID becomes a decimal string: "0000007B" gives "123".
                long id = Int64.Parse(idHex, System.Globalization.NumberStyles.HexNumber);
                nav.GelixID = id.ToString(EnUsCi);
            }
            // Record ID
            string recordID = data.Substring(offset, 8);
            // The record ID is 8 hex characters, read as a 32-bit unsigned value into a long.
            nav.GelixRecordID = Int64.Parse(recordID, System.Globalization.NumberStyles.HexNumber);

            string timeSpan = data.Substring(offset + 8, 4);
            string dateHex = data.Substring(offset + 12, 4);
            int time1, date1;
            // time1 is seconds of the day, decoded below with /3600 and /60. A day has up to 86399
            // seconds, which does not fit in 16 bits, so the date word supplies a 17th bit.
            time1 = int.Parse(timeSpan, System.Globalization.NumberStyles.HexNumber);
            date1 = int.Parse(dateHex, System.Globalization.NumberStyles.HexNumber);
            // Building date and time
            int NRdate = date1 & 0x1F;
            // Date word layout: bits 0–4 day, bits 5–8 month, bits 9–13 years after 2000, bit 14
            // new-record flag, bit 15 the time overflow bit. For example, 0x8000 has every date
            // field zero and adds 65536 to the time.
            int NRmonth = (date1 >> 5) & 0x0F;
            int NRyear = 2000 + ((date1 >> 9) & 0x1F);
            // Check record buffering
            if ((date1 & 0x4000) > 0)
            {
                // The flag is only ever set to true here, never cleared.
                nav.GelixNewRecord = true;
            }
            // Overtick
            if ((date1 & 0x8000) > 0)
            {
                time1 += 65536;
            }

            // If any date part is missing, today's UTC date is used. Year offset 0 (2000) counts
            // as missing.
            DateTime timestamp1 = DateTime.Now.ToUniversalTime();
            string dateStr = timestamp1.ToString("ddMMyyyy");
            if (NRyear != 2000 && NRmonth != 0 && NRdate != 0)
            {
                dateStr = NRdate.ToString("00") + NRmonth.ToString("00") + NRyear.ToString("0000");
            }
            // else - take now
            string timeStr = timestamp1.ToString("HHmmss");
            int h, m, s;
            // A time of 0 or 65536 means no fix, and the current UTC time is kept. Otherwise 45296
            // gives "123456", and a raw 4464 with the overflow bit gives 70000, which is "192640".
            switch (time1)
            {
                case 0: // NoFix
                case 65536: // NoFix + Overtic
                    break;
                default:
                    h = (int)((time1) / 3600.0);
                    m = (int)((time1 - (3600 * h)) / 60.0);
                    s = time1 - 3600 * h - 60 * m;
                    timeStr = h.ToString("00") + m.ToString("00") + s.ToString("00");
                    break;
            }
            // Throws when the decoded date does not exist, for example month 13 (the month field
            // can hold up to 15) or day 31 of a 30-day month.
            nav.Time = DateTime.ParseExact(dateStr + timeStr, "ddMMyyyyHHmmss", null);
            #region Format original coords
            string latStr = data.Substring(offset + 16, 8);
            string lngStr = data.Substring(offset + 24, 8);
            // The low 29 bits hold the coordinate digits. The top 3 bits hold a precision code
            // from 0 to 7 that places the decimal point.
            int lat29 = int.Parse(latStr, System.Globalization.NumberStyles.HexNumber) & 0x1FFFFFFF;
            int lng29 = int.Parse(lngStr, System.Globalization.NumberStyles.HexNumber) & 0x1FFFFFFF;
            int precLatW = (int)((int.Parse(latStr, System.Globalization.NumberStyles.HexNumber) & 0xE0000000) >> 29);
            int precLngW = (int)((int.Parse(lngStr, System.Globalization.NumberStyles.HexNumber) & 0xE0000000) >> 29);

            // Precision 0 in either coordinate marks the fix invalid, and Lat and Lng are left
            // unset.
            if (precLatW == 0 || precLngW == 0)
            {
                nav.Quality = NavQuality.Invalid;
            }
            else
            {
                // Set before the zero-coordinate checks below, so the Invalid quality they set
                // stands.
                nav.Quality = NavQuality.GPS;
                string sLat = lat29.ToString();
                string sLng = lng29.ToString();
                if (lat29 > 0)
                {
                    // The point is inserted so that precW−1 digits follow it. With 55426893 and
                    // precW 5 the string becomes "5542.6893", which converts to 55 + 42.6893/60 ≈
                    // 55.7115.
                    sLat = sLat.Insert(sLat.Length - precLatW + 1, ".");
                }
                else
                {
                    sLat = "0.0";
                    nav.Quality = NavQuality.Invalid;
                }
                if (lng29 > 0)
                {
                    sLng = sLng.Insert(sLng.Length - precLngW + 1, ".");
                }
                else
                {
                    sLng = "0.0";
                    nav.Quality = NavQuality.Invalid;
                }
                // The hemisphere is always N and E here, so decoded coordinates are never
                // negative.
                nav.Lat = ConvertNMEALatLonToDouble(sLat, "N");
                nav.Lng = ConvertNMEALatLonToDouble(sLng, "E");

            }


            // One byte: the low nibble is the satellite count and the high nibble is the alarm.
            // 0x37 gives 7 satellites and alarm 3.
            string satsAlarmStr = data.Substring(offset + 34, 2);
            int satsAlarmInt = int.Parse(satsAlarmStr, System.Globalization.NumberStyles.HexNumber);
            nav.SatellitesInUse = satsAlarmInt & 0x0F;
            nav.GelixAlarm = (satsAlarmInt >> 4) & 0x0F;

            string speedStr = data.Substring(offset + 38, 4);
            int speedInt = int.Parse(speedStr, System.Globalization.NumberStyles.HexNumber);
            // Word layout shared with direction, altitude and HMET below: bit 15 is the sign, bit
            // 14 means tenths, and the low 14 bits are the magnitude. Speed is in knots: 0x4064
            // gives 100 × 0.1 = 10 knots, which is 18.52 km/h.
            double speedMultiplier = 1;
            if ((speedInt & 0x8000) > 0)
            {
                speedMultiplier *= -1;
            }
            if ((speedInt & 0x4000) > 0)
            {
                speedMultiplier *= 0.1;
            }
            speedMultiplier *= CONST_KMETRE_IN_KNOT;

            nav.Speed = (speedInt & 0x3FFF) * speedMultiplier;


            string dirStr = data.Substring(offset + 42, 4);
            int dirInt = int.Parse(dirStr, System.Globalization.NumberStyles.HexNumber);
            // Same layout with no unit conversion: 0x8005 gives −5.
            double dirMultiplier = 1;
            if ((dirInt & 0x8000) > 0)
            {
                dirMultiplier *= -1;
            }
            if ((dirInt & 0x4000) > 0)
            {
                dirMultiplier *= 0.1;
            }
            nav.Direction = (dirInt & 0x3FFF) * dirMultiplier;


            string hdopStr = data.Substring(offset + 46, 2);
            int hdopInt = int.Parse(hdopStr, System.Globalization.NumberStyles.HexNumber);
            // HDOP is the low 7 bits as a whole number, so 0x9E gives 30.
            nav.HDOP = hdopInt & 0x7F;


            string altiStr = data.Substring(offset + 48, 4);
            int altiInt = int.Parse(altiStr, System.Globalization.NumberStyles.HexNumber);
            // Same layout: 0xC00A gives −1.0.
            double altMultiplier = 1;
            if ((altiInt & 0x8000) > 0)
            {
                altMultiplier *= -1;
            }
            if ((altiInt & 0x4000) > 0)
            {
                altMultiplier *= 0.1;
            }

            nav.Alt = (altiInt & 0x3FFF) * altMultiplier;


            string hmetStr = data.Substring(offset + 52, 4);
            int hmetInt = int.Parse(hmetStr, System.Globalization.NumberStyles.HexNumber);
            double hmetMultiplier = 1;
            if ((hmetInt & 0x8000) > 0)
            {
                hmetMultiplier *= -1;
            }
            if ((hmetInt & 0x4000) > 0)
            {
                hmetMultiplier *= 0.1;
            }
            nav.HMET = (hmetInt & 0x3FFF) * hmetMultiplier;


            string ioStr = data.Substring(offset + 56, 2);
            // The two characters are read as hex. Invalid input makes every IO flag false.
            nav.GelixIO0 = GetGelixIOState(ioStr, 0, 16);
            nav.GelixIO1 = GetGelixIOState(ioStr, 1, 16);
            nav.GelixIO2 = GetGelixIOState(ioStr, 2, 16);
            nav.GelixIO3 = GetGelixIOState(ioStr, 3, 16);
#endregion

            // Ten hex characters are 40 bits, holding four 10-bit channels. The highest channel,
            // first in the string, goes to GelixA1. Each channel is scaled so that 0x3FF gives 50.
            string analogStr = data.Substring(offset + 58, 10);
            Int64 analogInt = Int64.Parse(analogStr, System.Globalization.NumberStyles.HexNumber);
            double analog1 = analogInt & 0x3FF;
            double analog2 = (analogInt >> 10) & 0x3FF;
            double analog3 = (analogInt >> 20) & 0x3FF;
            double analog4 = (analogInt >> 30) & 0x3FF;

            nav.GelixA1 = analog4 * GELIX_ANALOG_V_MAX / 0x3FF;
            nav.GelixA2 = analog3 * GELIX_ANALOG_V_MAX / 0x3FF;
            nav.GelixA3 = analog2 * GELIX_ANALOG_V_MAX / 0x3FF;
            nav.GelixA4 = analog1 * GELIX_ANALOG_V_MAX / 0x3FF;

            // Four hex characters of raw temperature text, kept undecoded.
            string temperatures = data.Substring(offset + 68, 4);
            nav.GelixTS = temperatures;
            if (data.Length == 78 || data.Length == 84 || data.Length == 86)
            {
                // With the ID offset this reads characters 80–83 for lengths 84 and 86. For length
                // 78 it reads characters 72–75.
                string lls = data.Substring(offset + 72, 4);
                int llsValue = int.Parse(lls, System.Globalization.NumberStyles.HexNumber);
                nav.GelixLLS = llsValue;
            }

            nav.navType = NavType.GelixHEX;
            nav.IsValid = true;



            return nav;
        }

        #region Convertors
        /// <summary>
        /// Converts ddmm.mmmm into decimal degrees. The two digits before the '.' begin the
        /// minutes: "03741.5531" gives 37 + 41.5531/60 ≈ 37.6926. "S" or "W" negates the result. An
        /// empty or dot-less value gives 0. "41.5" gives minutes only, about 0.6917.
        /// </summary>
        private static double ConvertNMEALatLonToDouble(string coord, string wordsPart)
        {
            double res = 0;
            int multiplayer = 1;
            if (wordsPart.StartsWith("S") || wordsPart.StartsWith("W"))
            {
                multiplayer = -1;
            }

            int index = coord.IndexOf(".") - 2;
            string grads = "0";
            string minutes = "0";
            if (index > 0)
            {
                grads = coord.Remove(index, coord.Length - index);
                minutes = coord.Substring(index);
            }
            else if (index == 0)
            {
                minutes = coord.Substring(index);
            }

            // Leading zeros are stripped, and an empty remainder becomes "0", so "00" or "000"
            // parse as zero.
            grads = grads.TrimStart('0');
            if ("".Equals(grads))
            {
                grads = "0";
            }
            minutes = minutes.TrimStart('0');
            if ("".Equals(minutes))
            {
                minutes = "0";
            }


            double sum1 = double.Parse(grads, EnUsCi);
            double sum2 = double.Parse(minutes, EnUsCi);
            res = sum1 + sum2 / 60;
            return (res * multiplayer);
        }

        /// <summary>
        /// "F" converts feet to metres. "M" and any other letter leave the value as it is. An empty
        /// altitude throws.
        /// </summary>
        private static double ParseNMEAAltToMetric(string alt, string wordsPart)
        {
            double multiplayer = 1;
            if (wordsPart.StartsWith("F"))
            {
                multiplayer = CONST_METRE_IN_FOOT;
            }
            else if (wordsPart.StartsWith("M"))
            {
                multiplayer = 1;
            }


            double res = double.Parse(alt, EnUsCi);
            return res * multiplayer;
        }

        /// <summary>
        /// "K" marks a knots value and multiplies it by 1.852. Both callers pass "K".
        /// </summary>
        private static double ParseNMEASpeedToMetric(string speed, string wordsPart)
        {
            double multiplayer = 1;
            if (wordsPart.StartsWith("K"))
            {
                multiplayer = CONST_KMETRE_IN_KNOT;
            }
            else if (wordsPart.StartsWith("M"))
            {
                multiplayer = 1;
            }


            // An empty speed field, as a no-fix receiver sends it, gives 0.
            double res = "".Equals(speed) ? 0 : double.Parse(speed, EnUsCi);
            return res * multiplayer;
        }

        /// <summary>
        /// Builds a DateTime from ddmmyy and hhmmss[.fff]. A null or "000000" date is replaced by
        /// today's UTC date, and a null or "000000" time by the current UTC time with milliseconds.
        /// The year is always put in the 2000s.
        /// </summary>
        private static DateTime ParseNMEADateTime(string dateStr, string timeStr)
        {

            if (dateStr == null || "000000".Equals(dateStr))
            {
                DateTime timestamp1 = DateTime.Now;
                timestamp1 = timestamp1.ToUniversalTime();
                dateStr = timestamp1.ToString("ddMMyy");
            }


            if (timeStr == null || "000000".Equals(timeStr))
            {
                DateTime timestamp2 = DateTime.Now.ToUniversalTime();
                timeStr = timestamp2.ToString("HHmmss.fff");
            }

            string formatMask = "";
            if (timeStr.Length > 7)
            {
                // Adds one 'f' per fraction digit: "045858.000" (length 10) gives ".fff", and
                // "045858.0" gives ".f".
                formatMask = ".".PadRight(timeStr.Length - 6);
                formatMask = formatMask.Replace(' ', 'f');
            }

            // Add "pseudo" century
            dateStr = dateStr.Insert(4, ".20");
            dateStr = dateStr.Insert(2, ".");
            timeStr = timeStr.Insert(4, ":");
            timeStr = timeStr.Insert(2, ":");

            DateTime time = DateTime.ParseExact(dateStr + " " + timeStr, "dd.MM.yyyy HH:mm:ss" + formatMask, null);
            return time;
        }


        /// <summary>
        /// Reads a letter-prefixed degree.minute.second value: "N60.10.30" gives 60 + 10/60 +
        /// 30/3600 = 60.175. A leading "S" or "W" negates the result.
        /// </summary>
        private static double ConvertBenefonLatLonToDouble(string coord)
        {
            double res = 0;
            int multiplayer = 1;
            if (coord.StartsWith("S") || coord.StartsWith("W"))
            {
                multiplayer = -1;
            }

            // To trim trailing letter
            coord = coord.Substring(1);

            string[] parts = coord.Split('.');
            res = double.Parse(parts[0]) + double.Parse(parts[1]) / 60 + double.Parse(parts[2]) / 3600;

            return (res * multiplayer);
        }

        #endregion

        /// <summary>
        /// XORs every character between the leading '$' and the last '*'. "$A*" gives 0x41. Returns
        /// 0 when the line does not start with '$' or has no '*'.
        /// </summary>
        public static byte GetNMEACheckSum(string line)
        {
            byte res = 0x00;
            int indexAfter = line.LastIndexOf("*");
            if (!line.StartsWith("$") || indexAfter < 0)
            {
                // Something wrong
                return res;
            }

            for (int i = 1; i < indexAfter; i++)
            {
                res ^= (byte)line[i];
            }
            return res;
        }

        public static bool CheckNMEACheckSum(string line)
        {
            bool res = false;
            if (line.StartsWith("$"))
            {
                // Compares the uppercase two-digit hex sum with everything after the last '*',
                // ignoring case. Anything after the two digits, such as a line ending, makes the
                // check false, and so does a line with no '*'.
                res = GetNMEACheckSum(line).ToString("X2").Equals(line.Substring(line.LastIndexOf("*") + 1), StringComparison.OrdinalIgnoreCase);
            }
            return res;
        }

        private static bool GetGelixIOState(string gelixIO, int bitPosition, int fromBase)
        {
            try
            {
                // Parses the text as a number in fromBase (2 or 16) and tests the given bit of it.
                // Any parse failure gives false.
                int res = Convert.ToInt16(gelixIO, fromBase);
                res = (res >> bitPosition);
                return ((res & 0x01) == 0) ? false : true;
            }
            catch
            {
                return false;
            }
        }

        #region Temperatures
        // 512 default value if something wrong
        public static double GetGelixTemperature(string hexValue, int signBitPosition)
        {
            double defaultValue = 512;
            double res = defaultValue;
            int mask1 = (1 << (signBitPosition + 1));
            int mask2 = 0xFFFF >> (16 - (signBitPosition));
            int mask3 = ((0xFFFF) >> (16 - (signBitPosition + 1)));
            try
            {
                int tmp = Int32.Parse(hexValue, System.Globalization.NumberStyles.HexNumber);
                // check valid
                if ((tmp & mask1) == mask1)
                {
                    return res;
                }
                // check magnitude
                tmp = tmp & mask3;
                if (tmp > mask2)
                {
                    // Reads the value as two's complement within signBitPosition+1 bits. For
                    // 0x1FE: 0xFF − 0xFE + 1 = 2, and 2 halved gives −1.0.
                    res = -((mask2 - (tmp & mask2) + 1) / 2.0);
                }
                else
                {
                    res = (tmp) / 2.0;
                }
            }
            catch
            {
                res = defaultValue;
            }

            return res;
        }


        // Return n/a if something wrong
        public static string GetGelixTemperatureString(string hexValue, int signBitPosition)
        {
            string res;
            int mask1 = (1 << (signBitPosition + 1));
            int mask2 = 0xFFFF >> (16 - (signBitPosition));
            int mask3 = ((0xFFFF) >> (16 - (signBitPosition + 1)));
            try
            {
                int tmp = Int32.Parse(hexValue, System.Globalization.NumberStyles.HexNumber);
                // check valid
                if ((tmp & mask1) == mask1)
                {
                    return "n/a";
                }
                // check magnitude
                tmp = tmp & mask3;

                double value = 0;
                if (tmp > mask2)
                {
                    value = -((mask2 - (tmp & mask2) + 1) / 2.0);
                }
                else
                {
                    value = (tmp) / 2.0;
                }
                // The sign is always shown: 25 gives "+25.0", −1 gives "-1.0", and zero gives "0".
                res = value.ToString("+0.0;-0.0;0");
            }
            catch
            {
                res = hexValue;
            }

            return res;
        }

        #endregion

        #region Formatting data
        /// <summary>
        /// Formats decimal degrees as degrees, minutes and hemisphere: "-37.5" with lng true gives
        /// "37° 30.000' W". Parsing uses the current culture's decimal separator.
        /// </summary>
        public static string GetCoordinateStringDEPRECATED(string coordinateStr, bool lng)
        {
            double val = double.Parse(coordinateStr);

            string sign = "";
            if (lng)
            {
                if (val >= 0)
                {
                    sign = "E";
                }
                else
                {
                    sign = "W";
                }
            }
            else
            {
                if (val >= 0)
                {
                    sign = "N";
                }
                else
                {
                    sign = "S";
                }
            }

            val = Math.Abs(val);
            int grad = (int)val;
            double min = (val - grad) * 60;

            return (grad + "° " + min.ToString("0.000") + "' " + sign);
        }
        #endregion

        #region NotImplementedMethods

        /// <summary>
        /// Adds the character codes of every character except '$' and 'x' and returns the sum in
        /// decimal: "$xAB" gives 65 + 66 = "131".
        /// </summary>
        private string GetCRC_NOT_TESTED(string src)
        {
            int sum = 0;

            foreach (var chr in src)
            {
                if (chr.Equals('$') || chr.Equals('x'))
                {
                    continue;
                }
                sum += chr;
            }

            return sum.ToString();
        }

        #endregion
    }
}
