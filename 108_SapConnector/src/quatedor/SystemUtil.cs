/*
 * Gives the current UTC time as milliseconds past a fixed tick offset, and wraps Array.Copy.
 */
namespace quatedor {
    using System;
    internal sealed class SystemUtil {
        internal static long M() {
            return (System.DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L;
        }
        internal static void p(System.Array source, int sourceIndex, System.Array destination, int destinationIndex, int length) {
            System.Array.Copy(source, sourceIndex, destination, destinationIndex, length);
        }
    }
}
