/*
 * Holds one accelerometer sample as X, Y, Z plus a separately set Length; the text form leaves
 * Length out.
 */
namespace VELLATIA.Models
{
    public class AccelerometerData
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public double Length { get; set; }

        public override string ToString()
        {
            return "X:" + X + " Y:" + Y + " Z:" + Z;
        }
    }
}
