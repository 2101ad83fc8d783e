/*
 * A display record for one point. It copies a GeoPoint's position, time, motion and axes, carries
 * navigation-quality, sensor and flight fields, and offers HTML status strings and quality checks
 * for filtering.
 */
using System;


namespace BrareVo.Utils
{
    public class PointData
    {
        public string Name;

        public string Desc;

        public double Lat;
        public double Lng;

        public DateTime Time;
        public double Direction;
        public double Speed;

        public Boolean Engine;
        public Boolean Door;
        public Boolean Door2;
        public Boolean SOS;
        public string Temperature;

        //Навигация
        public NavQuality NavQuality;
        public Double HDOP;
        public int SatellitesInUse;
        public double Alt;

        public double A1;
        public double A2;
        public double A3;
        public double A4;

        public double AxisX;
        public double AxisY;
        public double AxisZ;

        public double Distance;
        public bool TrackBegin;

        public double Lat2;
        public double Lng2;
        public double Alt2;

        public double Tilt; //наклон
        public double Roll; //крен

        public double FlyDuration;
        public double FlyAlt;
        public double FlyHeading;

        public string DoorString
        {
            get
            {
                // Returns HTML: an open door ("открыта") appears in red, and a closed one
                // ("закрыта") as plain text.
                return Door ? "<font color=\"red\">открыта</font>" : "закрыта";
            }
        }

        public string EngineString
        {
            get
            {
                // Engine on ("включено") appears as plain text, and engine off ("выключено") in
                // grey HTML.
                return Engine ? "включено" : "<font color=\"#666666\">выключено</font>";
            }
        }

        public PointData(GeoPoint p, PointData lastGoodPointData)
        {
            Name = p.Name;
            Desc = p.Desc;
            Lat = p.Lat;
            Lng = p.Lon;
            Time = p.Time;
            Speed = p.Speed;
            Direction = p.Direction;
            Alt = p.Alt;
            AxisX = p.AxisX;
            AxisY = p.AxisY;
            AxisZ = p.AxisZ;
            TrackBegin = p.TrackBegin;

            // GeoPoint carries no satellite count, so SatellitesInUse is still 0 and IsGood() is
            // false here. The branch therefore depends only on lastGoodPointData being good; when
            // it is, that point's quality values are copied, and its position goes into Lat2, Lng2
            // and Alt2.
            if (!IsGood() && lastGoodPointData != null && lastGoodPointData.IsGood())
            {
                NavQuality = lastGoodPointData.NavQuality;
                HDOP = lastGoodPointData.HDOP;
                SatellitesInUse = lastGoodPointData.SatellitesInUse;

                Lat2 = lastGoodPointData.Lat;
                Lng2 = lastGoodPointData.Lng;
                Alt2 = lastGoodPointData.Alt;
            }
        }

        public bool IsFiltered(double minSpeed)
        {
            // A point passes when it is good and moving at least minSpeed, measured in the same
            // units as Speed.
            return IsGood() && Speed >= minSpeed;
        }

        public bool IsGood()
        {
            // A point is good when the fix is not Invalid, HDOP is below 48, at least 3 satellites
            // are in use, and latitude and longitude are non-zero. IsGood2 makes the same check
            // with Lat2 and Lng2.
            return NavQuality != NavQuality.Invalid & HDOP < 48 & SatellitesInUse > 2 & Lat != 0 & Lng != 0;
        }

        public bool IsGood2()
        {
            return NavQuality != NavQuality.Invalid & HDOP < 48 & SatellitesInUse > 2 & Lat2 != 0 & Lng2 != 0;
        }
    }
}
