/*
 * Two boolean read flags: UseDefaults starts true and Strict starts false.
 */
namespace rxo200P
{
    internal sealed class XlsxReadFlags
    {
        public bool UseDefaults = true;

        public bool Strict = false;
    }
}
