namespace BrareVo.Utils
{
    /// <summary>
    /// Possible output values when parsing a GGA msg.
    /// </summary>
    public enum NavQuality : int
    {
        /// <summary>
        /// Numeric values follow declaration order, so inserting or reordering members shifts every
        /// later value.
        /// </summary>
        Invalid = 0,
        GPS,
        DGPS,
        PPS,
        RealTimeKinematic,
        FloatRTK,
        Estimated,
        ManualInput,
        Simulation,
        Unknown
    }



}
