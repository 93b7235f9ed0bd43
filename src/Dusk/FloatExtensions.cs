namespace Dusk
{
    /// <summary>
    /// Helpers on floats.
    /// </summary>
    public static class FloatExtensions
    {
        /// <summary>
        /// Maps value from one range onto another without clamping, e.g. 0 from -1..1 to 0..1
        /// gives 0.5.
        /// </summary>
        public static float LinearRemap(this float value, float fromMin, float fromMax, float toMin, float toMax)
        {
            return toMin + (value - fromMin) / (fromMax - fromMin) * (toMax - toMin);
        }
    }
}
