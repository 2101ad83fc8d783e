/*
 * Computes the surface distance in metres between two latitude/longitude points given in degrees.
 * It scales a spherical central angle by an ellipsoidal radius of curvature along the path's
 * direction.
 */
using System;

namespace BrareVo.Utils
{
    public class NavUtils
    {
        public static double CalcDistance(double StartLat, double StartLong, double startAlt, double EndLat, double EndLong, double endAlt)
        {
            double DegToRad = 0.017453;
            double a = 6378137;// экваториальный радиус
            double e2 = 0.006739496742337;//эксцентриситет эллипсоида
            double resultMeter;

            // Identical points return 0 at once, which also keeps the later division by sin(d)
            // from dividing by zero.
            if (StartLong != EndLong || StartLat != EndLat)
            {
                // coords to radians
                double deltaLon = (StartLong - EndLong) * DegToRad;
                double deltaLat = (StartLat - EndLat) * DegToRad;

                // Distance calc
                double medLat = (StartLat + EndLat) / 2 * DegToRad;
                double Re = 1 - e2 * Math.Pow(Math.Sin(medLat), 2);
                double Rm = a * (1 - e2) / Math.Pow(Re, 3.0 / 2);
                double Rn = a / Math.Sqrt(1 - e2 * Math.Sin(medLat) * Math.Sin(medLat));

                double d = Math.Sqrt(Math.Pow(Math.Sin(deltaLat / 2), 2) + Math.Cos(EndLat * DegToRad) * Math.Cos(
                    StartLat * DegToRad) * Math.Pow(Math.Sin(deltaLon / 2), 2));
                d = 2 * Math.Asin(d);

                double fi = Math.Cos(EndLat * DegToRad) * Math.Sin(deltaLon) * 1 / Math.Sin(d);
                fi = Math.Asin(fi);

                // Euler's formula blends the meridian radius Rm and the prime-vertical radius Rn
                // by the direction angle fi. Along the equator fi is ±90° and R equals Rn = a, so
                // one degree of longitude gives about 111.3 km.
                double R = (Rm * Rn) / (Rm * Math.Pow(Math.Sin(fi), 2) + Rn * Math.Pow(Math.Cos(fi), 2));

                resultMeter = d * R;
            }
            else
            {
                resultMeter = 0;
            }
            return resultMeter;
        }

    }
}
