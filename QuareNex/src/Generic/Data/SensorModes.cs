namespace QuareNex.Generic.Data
{
    public enum TiltSensorDirection
    {
        Neutral,
        Backward,
        Right,
        Left,
        Forward,
        Unknown
    }

    /// <summary>
    /// Angle reports X and Y, Tilt one direction, Crash three counts.
    /// </summary>
    public enum TiltSensorMode
    {
        Angle,
        Tilt,
        Crash,
        Unknown
    }

    /// <summary>
    /// Detect reports a distance, Count a count.
    /// </summary>
    public enum MotionSensorMode
    {
        Detect,
        Count,
        Unknown
    }
}
