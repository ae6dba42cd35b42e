/*
 * Holds how one binary field is read: its length, a multiplier, and flags for plain
 * multiplication, OBD data and unsigned values, all stored exactly as passed in.
 */
namespace VELLATIA.BL.Classes
{
    public class SABinaryInfo
    {
        public SABinaryInfo(int length, double multipler, bool simple, bool isObd, bool isUnsigned)
        {
            this.Length = length;
            this.Multipler = multipler;
            this.SimpleMultiplication = simple;
            this.IsOBDData = isObd;
            this.IsUnsigned = isUnsigned;
        }

        public int Length { get; set; }

        public double Multipler { get; set; }

        public bool SimpleMultiplication { get; set; }

        public bool IsOBDData { get; set; }

        public bool IsUnsigned { get; set; }
    }
}
