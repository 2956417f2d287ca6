/*
 * Extracts the upper 16 bits of an integer code as a non-negative value.
 */
namespace QueryRewriting
{
    internal class ErrorCodeMapper
    {
        public static int GetHighWord (int code)
        {
            // Shift binds tighter than &, so 0x00050003 gives 5, and the mask turns -1 into 65535.
            int result = code >> 16 & 65535;
            return (result);
        }

        public ErrorCodeMapper()
        {
        }
    }
}
