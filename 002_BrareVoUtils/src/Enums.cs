/*
 * Lists GPS file formats, device kinds and KML altitude modes. Kml writes AltitudeMode names into
 * its output with ToString, so their spelling matters.
 */
namespace BrareVo.Utils
{
    public enum FileType
    {
        Unknown, Plt, Wpt, Gpx, Nmea
    }
    public enum DeviceType
    {
        Unknown, Garmin, Magellan
    }

    public enum AltitudeMode
    {
        clampToGround,
        relativeToGround,
        absolute
    }

    public enum GxAltitudeMode
    {
        relativeToSeaFloor,
        clampToSeaFloor,
        relativeToGround,
        clampToGround,
        absolute
    }
}
