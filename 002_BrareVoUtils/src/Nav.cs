/*
 * Holds the metres-per-foot factor shared by unit conversions and OziExplorer altitude parsing.
 */
namespace BrareVo.Utils
{
    public class Nav
    {
        public static double CONST_METRE_IN_FOOT = 0.3048;
    }
}
