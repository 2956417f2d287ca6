/*
 * Maps a bool to a fixed byte pair: true gives 0 or 127, false gives 255 or 128.
 */
namespace AccessDataProvider
{
    internal class BoolByteHelpers
    {
        internal static byte ToZeroOrMax(bool a)
        {
            return a ? (byte)0 : (byte)255;
        }

        internal static byte ToSignedBoundary(bool a)
        {
            return a ? (byte)127 : (byte)128;
        }
    }
}
