/*
 * Holds one gyroscope sample as yaw, pitch and roll, plus cumulative values per axis, all set from
 * outside.
 */
namespace VELLATIA.Models
{
    public class GyroscopeData
    {
        public double Yaw { get; set; }
        public double Pitch { get; set; }
        public double Roll { get; set; }

        public double CumulativeX { get; set; }
        public double CumulativeY { get; set; }
        public double CumulativeZ { get; set; }

        public override string ToString()
        {
            // Angles come first, then cumulative values, with a lowercase y label used for both
            // Yaw and CumulativeY.
            return "y:" + Yaw + " p:" + Pitch + " r:" + Roll + "    x:" + CumulativeX + " y:" + CumulativeY + " z:" + CumulativeZ;
        }
    }
}
