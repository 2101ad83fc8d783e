/*
 * Colour helpers, Russian duration text, and point spacing along a line. GetFadingColor
 * interpolates a value over a range of x and feeds it as hue or saturation into FromHSB, an
 * HSL-to-RGB conversion. GetABGRString writes colours as alpha-blue-green-red hex. The Get*String
 * methods pick the Russian noun form for a count, and GetDuration joins the two largest units of a
 * TimeSpan. FillLine spaces points evenly between two points.
 */
using System;
using System.Windows;
using System.Collections.Generic;

namespace BrareVo.Utils
{
    public class Tools
    {
        public static System.Drawing.Color GetFadingColor(float beginValue, float endValue, bool saturation, System.Drawing.Color baseColor, double x, double x1, double x2)
        {
            // Division by zero when x1 equals x2; x at or below x1 then takes beginValue, so the
            // infinity or NaN is never used.
            float k_max = (endValue - beginValue) / (float)(x2 - x1);
            float b_max = beginValue;
            // The value runs linearly from beginValue at x1 to endValue at x2 and is clamped
            // outside that range: begin 0, end 1, x1 0, x2 10 and x 5 give 0.5.
            float value = k_max * (float)(x - x1) + b_max;
            if (x <= x1)
            {
                value = beginValue;
            }

            if (x > x2)
            {
                value = endValue;
            }

            System.Drawing.Color newColor = baseColor;
            // The value replaces either saturation (0 to 1) or hue (degrees, 0 to 360) while
            // brightness is kept. The base alpha is not carried over, so the result is always
            // opaque.
            if (saturation)
            {
                newColor = FromHSB(baseColor.GetHue(), value, baseColor.GetBrightness());
            }
            else
            {
                newColor = FromHSB(value, baseColor.GetSaturation(), baseColor.GetBrightness());
            }
            return newColor;
        }

        /// <summary>
        /// Alpha, blue, green, red order, each channel as two lower-case hex digits, so a 0x0A
        /// channel yields "0a".
        /// </summary>
        public static string GetABGRString(System.Drawing.Color color)
        {
            string alpha = color.A.ToString("x2");
            string blue = color.B.ToString("x2");
            string green = color.G.ToString("x2");
            string red = color.R.ToString("x2");
            return "#" + alpha + blue + green + red;
        }

        public static string GetABGRString(System.Drawing.Color color, byte newAlpha)
        {
            // Same layout, with newAlpha in place of the colour's alpha: red with newAlpha 0x80
            // gives "#800000ff".
            string alpha = newAlpha.ToString("x2");
            string blue = color.B.ToString("x2");
            string green = color.G.ToString("x2");
            string red = color.R.ToString("x2");
            return "#" + alpha + blue + green + red;
        }

        private static System.Drawing.Color FromHSB(float hue, float saturation, float brightness)
        {
            float r = 0f;
            float g = 0f;
            float b = 0f;
            // Zero brightness yields black, and zero saturation yields a grey of that brightness.
            // Otherwise tmp1 and tmp2 are the upper and lower channel levels of the HSL model.
            if (brightness != 0f)
            {
                if (saturation == 0f)
                {
                    r = g = b = brightness;
                }
                else
                {
                    float tmp1;
                    if (brightness <= 0.5)
                    {
                        tmp1 = brightness * (1f + saturation);
                    }
                    else
                    {
                        tmp1 = brightness + saturation - brightness * saturation;
                    }
                    float tmp2 = 2f * brightness - tmp1;
                    // Red, green and blue read the hue shifted by +120, 0 and -120 degrees,
                    // wrapped into 0..360. For hue 0, saturation 1 and brightness 0.5, tmp1 is 1
                    // and tmp2 is 0: red sits at 120 and takes tmp1, green at 0 gets 0, and blue
                    // wraps to 240 and keeps tmp2, giving pure red.
                    float tmpr = hue + 120f;
                    float tmpg = hue;
                    float tmpb = hue - 120f;
                    if (tmpr > 360f)
                    {
                        tmpr -= 360f;
                    }
                    if (tmpb < 0f)
                    {
                        tmpb += 360f;
                    }
                    // Each channel starts at tmp2, ramps up below 60, holds tmp1 up to 180, ramps
                    // down to 240, and stays at tmp2 beyond that.
                    r = g = b = tmp2;
                    if (tmpr < 60f)
                    {
                        r += (tmp1 - tmp2) * tmpr / 60f;
                    }
                    else if (tmpr < 180f)
                    {
                        r = tmp1;
                    }
                    else if (tmpr < 240f)
                    {
                        r += (tmp1 - tmp2) * (240f - tmpr) / 60f;
                    }
                    if (tmpg < 60f)
                    {
                        g += (tmp1 - tmp2) * tmpg / 60f;
                    }
                    else if (tmpg < 180f)
                    {
                        g = tmp1;
                    }
                    else if (tmpg < 240f)
                    {
                        g = tmp2 + (tmp1 - tmp2) * (240f - tmpg) / 60f;
                    }
                    if (tmpb < 60f)
                    {
                        b += (tmp1 - tmp2) * tmpb / 60f;
                    }
                    else if (tmpb < 180f)
                    {
                        b = tmp1;
                    }
                    else if (tmpb < 240f)
                    {
                        b += (tmp1 - tmp2) * (240f - tmpb) / 60f;
                    }
                }
            }
            // Channels are scaled to 0..255 and truncated, and alpha is 255.
            return System.Drawing.Color.FromArgb((int)(255f * r), (int)(255f * g), (int)(255f * b));
        }

        public static string GetSecondsString(int s)
        {
            string result = "";
            // seconds1 is the last digit and seconds2 the last two digits. A last digit of 1 takes
            // "секунду" and 2 to 4 take "секунды", unless the last two digits are 11 to 19;
            // everything else takes "секунд". So 21 gives "21 секунду", 22 gives "22 секунды" and
            // 12 gives "12 секунд".
            int seconds1 = s % 10;
            int seconds2 = s % 100;
            if (seconds2 == 0)
            {
                seconds2 = s;
            }
            if (seconds1 == 1)
            {
                if (seconds2 < 11 || seconds2 > 19)
                {
                    result = "секунду";
                    return s + " " + result;
                }
            }
            if (seconds1 >= 2 && seconds1 <= 4)
            {
                if (seconds2 < 11 || seconds2 > 19)
                {
                    result = "секунды";
                    return s + " " + result;
                }
            }
            result = "секунд";
            return s + " " + result;
        }

        public static string GetMinutesString(int m)
        {
            string result = "";
            // Same rule as GetSecondsString: 1 gives "1 минуту", 3 gives "3 минуты" and 14 gives
            // "14 минут".
            int minutes1 = m % 10;
            int minutes2 = m % 100;
            if (minutes2 == 0)
            {
                minutes2 = m;
            }
            if (minutes1 == 1)
            {
                if (minutes2 < 11 || minutes2 > 19)
                {
                    result = "минуту";
                    return m + " " + result;
                }
            }
            if (minutes1 >= 2 && minutes1 <= 4)
            {
                if (minutes2 < 11 || minutes2 > 19)
                {
                    result = "минуты";
                    return m + " " + result;
                }
            }
            result = "минут";
            return m + " " + result;
        }

        public static string GetHoursString(int h)
        {
            string result = "";
            // Same rule: 1 gives "1 час", 23 gives "23 часа" and 11 gives "11 часов".
            int hours1 = h % 10;
            int hours2 = h % 100;
            if (hours2 == 0)
            {
                hours2 = h;
            }
            if (hours1 == 1)
            {
                if (hours2 < 11 || hours2 > 19)
                {
                    result = "час";
                    return h + " " + result;
                }
            }
            if (hours1 >= 2 && hours1 <= 4)
            {
                if (hours2 < 11 || hours2 > 19)
                {
                    result = "часа";
                    return h + " " + result;
                }
            }
            result = "часов";
            return h + " " + result;
        }

        public static string GetSutkiString(int d)
        {
            string result = "";
            int days1 = d % 10;
            int days2 = d % 100;
            if (days2 == 0)
            {
                days2 = d;
            }
            // This noun has only two forms. A last digit of 1 outside 11 to 19 gives "сутки", so
            // 21 gives "21 сутки"; every other count, including 2 to 4, gives "суток".
            if (days1 == 1)
            {
                if (days2 < 11 || days2 > 19)
                {
                    result = "сутки";
                    return d + " " + result;
                }
            }
            result = "суток";
            return d + " " + result;
        }

        public static string GetDuration(TimeSpan time)
        {
            string result = time.ToString();
            // Shows the two largest units by total length. Under a minute it shows seconds only,
            // under an hour minutes and seconds, under a day hours and minutes, and otherwise days
            // and hours; 90 seconds gives "1 минуту 30 секунд".
            if (time.TotalMinutes < 1)
            {
                result = GetSecondsString(time.Seconds);
            }
            else if (time.TotalHours < 1)
            {
                result = GetMinutesString(time.Minutes) + " " + GetSecondsString(time.Seconds);
            }
            else if (time.TotalDays < 1)
            {
                result = GetHoursString(time.Hours) + " " + GetMinutesString(time.Minutes);
            }
            else
            {
                result = GetSutkiString(time.Days) + " " + GetHoursString(time.Hours);
            }
            return result;
        }

        public static List<Point> FillLine(Point p1, Point p2, double r)
        {
            var result = new List<Point>();
            double dX = p2.X - p1.X;
            double dY = p2.Y - p1.Y;
            double length = Math.Sqrt(dY * dY + dX * dX);
            // count is how many intermediate points fit. For p1 (0,0), p2 (10,0) and r 2, it is
            // (10 - 2) / 2 - 1 = 3, with points spaced length / 4 apart at x 2.5, 5 and 7.5. The
            // endpoints are never included, and a segment shorter than 3r gives none.
            int count = (int)((length - r) / r) - 1;
            if (count > 0)
            {
                double x1 = p1.X;
                double y1 = p1.Y;
                // A non-vertical line steps in x and takes y from the line equation; a vertical
                // line steps in y instead.
                if (dX != 0)
                {
                    double k1 = dY / dX;
                    double b1 = y1 - x1 * k1;
                    double newDx = dX / (count + 1);

                    for (var i = 1; i <= count; i++)
                    {
                        double newX = x1 + newDx * i;
                        double newY = k1 * newX + b1;

                        result.Add(new Point(newX, newY));
                    }
                }
                else if (dY != 0)
                {
                    double newDy = dY / (count + 1);
                    for (var i = 1; i <= count; i++)
                    {
                        double newX = x1;
                        double newY = y1 + newDy * i;

                        result.Add(new Point(newX, newY));
                    }
                }
            }
            return result;
        }
    }
}
