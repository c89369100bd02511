/*
 * Stores two unsigned identifiers as uppercase hexadecimal strings, padded to four digits.
 */
using System.Diagnostics.Contracts;

namespace ingIOLib
{
    public class ChassisIdentification
    {
        public string VID;
        public string PID;

        public ChassisIdentification(uint vid, uint pid)
        {
            Contract.Requires(vid != null);
            Contract.Requires(pid != null);
            Contract.Ensures(VID != null);
            Contract.Ensures(PID != null);

            // Example: 26 becomes "001A"; values above 0xFFFF give longer strings.
            VID = vid.ToString("X4");
            PID = pid.ToString("X4");
        }
    }

}
