/*
 * Holds an X/Y/Z crash reading and compares two readings axis by axis.
 */
using System;

namespace QuareNex.Generic.Data
{
     public class TiltSensorCrash
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

		/// <summary>
		/// Each axis must differ by less than float.Epsilon, so in practice the values must be
		/// equal; a null argument throws.
		/// </summary>
		public bool Equals(TiltSensorCrash other)
		{
			return (Math.Abs(X - other.X) < float.Epsilon && Math.Abs(Y - other.Y) < float.Epsilon
					&& Math.Abs(Z - other.Z) < float.Epsilon);
		}
	}
}
