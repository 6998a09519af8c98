/*
 * Holds an X/Y tilt angle and compares two angles axis by axis.
 */
using System;

namespace QuareNex.Generic.Data
{
     public class TiltSensorAngle
    {

        public float X { get; set; }
        public float Y { get; set; }

		/// <summary>
		/// float.Epsilon is the smallest positive float, so this is a near-exact match; a null
		/// argument throws.
		/// </summary>
		public bool Equals(TiltSensorAngle other)
		{
			return (Math.Abs(X - other.X) < float.Epsilon && Math.Abs(Y - other.Y) < float.Epsilon);
		}
	}
}
