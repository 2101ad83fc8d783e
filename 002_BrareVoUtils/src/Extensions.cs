/*
 * Helpers for display text: formatting that depends on whether a value is present,
 * invariant-culture numbers, altitude text with sentinel values, Russian relative dates, shortened
 * time spans, and metre/foot conversion through Nav's shared factor.
 */
using System;
using System.Globalization;

namespace BrareVo.Utils
{
    public static class Extensions
    {
        public static string NotEmptyFormat (this String arg0, string format)
        {
            // Null or empty input yields an empty string, so a label such as "Name: {0}" vanishes
            // entirely instead of showing with no value.
            if ( arg0==null || arg0.Length==0)
            {
                return "";
            }
            return String.Format(format, arg0);
        }

        public static string NotEmptyFormat(this String arg0, string format,string arg1)
        {
            if (arg0 == null || arg0.Length == 0)
            {
                return "";
            }

            // Only arg0 decides whether anything is printed; an empty arg1 just fills its slot
            // with nothing.
            string arg = (arg1 == null || arg1.Length == 0) ? "" : arg1;
            return String.Format(format, arg0, arg);
        }

        /// <summary>
        /// Doubles backslashes and turns newlines, bell and quotes into spaces so the text can sit
        /// inside a quoted script string.
        /// </summary>
        public static string ToJScriptSafe(this String unsafeString)
        {
            if (unsafeString == null)
            {
                return "";
            }

            String safeString = unsafeString;
            safeString = safeString.Replace("\\", "\\\\");
            safeString = safeString.Replace("\n", " ");
            safeString = safeString.Replace("\a", " ");
            safeString = safeString.Replace("\r", " ");
            safeString = safeString.Replace("'", " ");
            safeString = safeString.Replace("\"", " ");
            return safeString;
        }

        public static String ToRusString(this DateTime dateTime)
        {
            DateTime now = DateTime.UtcNow;
            string dtString = "";
            // The branches compare the Year and DayOfYear of the value as given against UTC now,
            // then format the local time. An earlier year shows day, full month name and year. Two
            // or more days earlier in the same year shows day and month. The previous day gets
            // "Вчера" (yesterday), and anything else gets "Сегодня" (today).
            if (dateTime.Year < now.Year)
            {
                DateTime localTime = dateTime.ToLocalTime();
                dtString = localTime.ToString("dd MMMMM yyyy hh:mm");
            }
            else if (dateTime.DayOfYear < now.DayOfYear - 1)
            {
                DateTime localTime = dateTime.ToLocalTime();
                dtString = localTime.ToString("dd MMMMM hh:mm");
            }
            else if (dateTime.DayOfYear < now.DayOfYear)
            {
                DateTime localTime = dateTime.ToLocalTime();
                dtString = localTime.ToString("Вчера, hh:mm");
            }
            else
            {
                dtString = dateTime.ToLocalTime().ToString("Сегодня, hh:mm");
            }
            return dtString;
        }

        public static string ToEnString(this Double number)
        {
            // Invariant culture keeps a dot separator, so 1.5 prints "1.5" even where the current
            // culture would print "1,5".
            return number.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToEnString(this Double number, string format)
        {
            return number.ToString(format, CultureInfo.InvariantCulture);
        }

        public static string FromOziAltToString(this Double number, string format, string suffix)
        {
            string result = "n/a";
            // Exactly -777, or any value whose integer truncation is -236 (such as -236.7), prints
            // "n/a". Anything else is formatted invariantly and gets the suffix.
            if (number != -777 && (int) number != -236)
            {
                result = number.ToString(format, CultureInfo.InvariantCulture) +  suffix;
            }
            return result;
        }

        public static string FromOziAltToString(this Double number, string format)
        {
            if (number != -777 && (int) number != -236)
            {
                return number.ToString(format, CultureInfo.InvariantCulture);
            }
            // Here the same values print as zero in the requested format instead of "n/a".
            return ((double)0).ToString(format, CultureInfo.InvariantCulture);
        }

        public static string ToEnString(this int number)
        {
            return number.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToShortString(this TimeSpan timeSpan)
        {
            string result = timeSpan.ToString();
            int char1 = result.LastIndexOf(':');
            if (char1 > 0)
            {
                int char2 = result.LastIndexOf('.');
                // The fraction is cut only when the last '.' follows the last ':', so
                // "00:01:05.2500000" becomes "00:01:05". The day separator in "1.02:03:04" comes
                // before the colons and is left alone.
                if (char2 > 0 && char1 < char2)
                {
                    result = result.Substring(0, char2);
                }
            }
            return result;
        }

        public static string AddressTrim(this string address)
        {
            if (address != null)
            {
                // Strips spaces and commas from both ends, so ", Main St ," becomes "Main St";
                // null passes through.
                return address.Trim(new char[]{' ',','});
            }
            return address;
        }

        public static double ToFeet(this Double number)
        {
            // Divides metres by 0.3048, so 100 gives about 328.08 feet; ToMeter multiplies, so 100
            // feet gives 30.48 metres.
            return number / Nav.CONST_METRE_IN_FOOT;
        }

        public static double ToMeter(this Double number)
        {
            return number * Nav.CONST_METRE_IN_FOOT;
        }
        
    }
}
