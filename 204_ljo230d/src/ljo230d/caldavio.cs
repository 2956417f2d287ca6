/*
 * Forwards quality-of-service updates for a socket pair and closes the handle those updates use;
 * an update is skipped when type and flags are both zero.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;
using System.Security.Cryptography;

namespace ljo230d
{
    internal sealed class CaldaVio
    {
        public static void P(Socket sockA, Socket sockB, ref IntPtr hQOS, short qosType, ref int flowId, int qosFlags)
        {
            bool badArg = (qosType == 0 && qosFlags == 0);
            if (!badArg)
            {
                NSSystem.UpdateQOS(sockA, sockB, null, ref hQOS, qosType, ref flowId, qosFlags);
            }
        }
        public static void P(ref IntPtr ptr)
        {
            bool bad = (ptr == IntPtr.Zero);
            if (!bad)
            {
                NSSystem.QOSCloseHandle(ptr);
                // Clearing the caller's handle makes a repeat call a no-op instead of a second
                // close.
                ptr = IntPtr.Zero;
            }
        }
    }
}
