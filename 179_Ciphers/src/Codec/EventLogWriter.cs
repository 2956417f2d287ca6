/*
 * Small helpers: a millisecond Unix-time clock, an Array.Copy pass-through, a trace-listener
 * enumerator, and an exception whose message is a decoded fixed string, paired with a query for
 * the config's run-as-service setting. Both classes call PacketCodec.RegisterResourceResolver in
 * their static constructors, so it runs before either type is first used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Codec
{
    internal sealed class SystemUtils
    {
        public SystemUtils()
        {
        }

        static SystemUtils()
        {
            PacketCodec.RegisterResourceResolver();
        }

        internal static Int64 GetUnixTimeMilliseconds()
        {
            DateTime now = Clock.GetNow(174, 242);
            // Subtracts the tick count of the Unix epoch, then divides by 10,000 ticks per
            // millisecond. For example, a tick count 25,000 above the epoch gives 2, because the
            // integer division truncates.
            return ((long)LayoutHelper.GetTicksOrZero(ref now, 'ħ', 'ŧ') - 621355968000000000L) / 10000;
        }

        internal static void CopyArray(Array source, int sourceIndex, Array destination, int destinationIndex, int length)
        {
            Array.Copy(source, sourceIndex, destination, destinationIndex, length);
        }

        internal static IEnumerator GetListenerEnumerator<T>(T listeners, short check, int seed) where T : TraceListenerCollection
        {
            return listeners.GetEnumerator();
        }

    }


    internal sealed class ServiceConfigException : Exception
    {
        internal ServiceConfigException() : base(NumberHelper.DecodeString(6, 4, 1108397872)) { }

        static ServiceConfigException()
        {
            PacketCodec.RegisterResourceResolver();
        }

        /// <summary>
        /// Returns whatever config.GetRunAsService reports; the two extra parameters take no part
        /// in the result.
        /// </summary>
        internal static bool IsRunAsService<T>(T config, short check, int seed) where T : ZalroRex.XmlConfig
        {
            bool retVal = config.GetRunAsService();
            return retVal;
        }
    }


}
