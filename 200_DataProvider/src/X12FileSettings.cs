/*
 * Passes an empty string, "X12" and "edi.dat" to the EdiMimePart constructor and adds nothing
 * else.
 */
namespace DataProvider
{
    internal sealed class X12FileSettings : EdiMimePart
    {
        public X12FileSettings() : base("", "X12", "edi.dat")
        {
        }
    }
}
