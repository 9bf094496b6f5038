namespace YokozunaProbe
{
    /// <summary>
    /// Result codes as plain ints, not an enum, so callers compare them against these constants.
    /// </summary>
    public class ProbeStatus
    {
        /// <summary>
        /// The ok
        /// </summary>
        public const int OK = 0;

        /// <summary>
        /// No probe
        /// </summary>
        public const int NO_PROBE = 1;

        /// <summary>
        /// Illegal data
        /// </summary>
        public const int ILLEGAL_DATA = 2;
    }
}
