/*
 * Parses hex colour text into WPF colours and swaps a colour's alpha. Both parsers read RRGGBB or
 * AARRGGBB after any leading '#', and any failure gives opaque red instead of an exception.
 */
using System;

namespace BrareVo.WpfUtils
{
    public static class Extensions
    {
        public static System.Windows.Media.Color FromString(this String argbColor, double opacity)
        {
            System.Windows.Media.Color color = new System.Windows.Media.Color();

            // Opacity is clamped to 0..1 and scaled to a byte with rounding, so 0.5 gives 127.5,
            // which Convert.ToInt32 rounds to 128.
            if (opacity > 1)
            {
                opacity = 1;
            }
            if (opacity < 0)
            {
                opacity = 0;
            }
            byte alpha = (byte)Convert.ToInt32(255 * opacity);
            try
            {
                byte cstart = 0;
                argbColor = argbColor.TrimStart(new char[] { '#' });
                // Exactly eight digits mean the first two are alpha and override the opacity, so
                // "#80FF0000" gives alpha 0x80. Any other length reads its first six digits as
                // RGB.
                if (argbColor.Length == 8)
                {
                    alpha = Convert.ToByte(argbColor.Substring(cstart, 2), 16);
                    cstart = 2;
                }
                byte r = Convert.ToByte(argbColor.Substring(cstart + 0, 2), 16);
                byte g = Convert.ToByte(argbColor.Substring(cstart + 2, 2), 16);
                byte b = Convert.ToByte(argbColor.Substring(cstart + 4, 2), 16);
                color = System.Windows.Media.Color.FromArgb(alpha, r, g, b);
            }
            catch
            {
                // Null, too short or non-hex input lands here and yields opaque red.
                color = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);
            }
            return color;
        }

        public static System.Windows.Media.Color FromString(this String argbColor)
        {
            System.Windows.Media.Color color = new System.Windows.Media.Color();
            try
            {
                byte cstart = 0;
                // Without an opacity argument, six-digit input is fully opaque.
                byte alpha = Convert.ToByte("ff", 16);
                argbColor = argbColor.TrimStart(new[] { '#' });
                if (argbColor.Length == 8)
                {
                    alpha = Convert.ToByte(argbColor.Substring(cstart, 2), 16);
                    cstart = 2;
                }
                byte r = Convert.ToByte(argbColor.Substring(cstart + 0, 2), 16);
                byte g = Convert.ToByte(argbColor.Substring(cstart + 2, 2), 16);
                byte b = Convert.ToByte(argbColor.Substring(cstart + 4, 2), 16);
                color = System.Windows.Media.Color.FromArgb(alpha, r, g, b);
            }
            catch
            {
                color = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);
            }
            return color;
        }

        public static System.Windows.Media.Color SetAlpha(this System.Windows.Media.Color color, byte alpha)
        {
            // R, G and B are kept, so only the transparency changes.
            return System.Windows.Media.Color.FromArgb(alpha, color.R, color.G, color.B);
        }
    }
}
