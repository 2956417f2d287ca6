/*
 * Supplies a static flag that the shown code always reports as false.
 */
#pragma warning disable 659, 661

namespace rxo200P
{
    internal static class FlagProvider
    {
        public static bool GetFlag()
        {
            return false;
        }
    }
}
