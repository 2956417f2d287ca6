/*
 * Collects small internal helpers. RequestState and Marker are plain field holders with no
 * behaviour. InsertItem forwards to ArrayList.Insert and GetExtension forwards to
 * CertLib.GetExtensionValue, and each makes its call only when its two key arguments pass an XOR
 * check. The static constructor calls PacketCodec.RegisterResourceResolver before the type is
 * first used.
 */
using System.Collections;
using nsoftware.Sys.Internal.Public;

namespace Codec
{
    internal sealed class ListInserter : FlagParser
    {
        public ListInserter()
        {
        }

        static ListInserter()
        {
            PacketCodec.RegisterResourceResolver();
        }

        internal sealed class RequestState
        {
            internal BitReader First;
            internal BitReader Second;
            internal BitReader Third;
            internal BitReader Fourth;
            internal bool IsReady;
            internal RequestState()
            {
            }
        }

        internal sealed class Marker
        {
            internal int Position;
            internal bool IsDone;
            internal Marker()
            {
            }
        }

        /// <summary>
        /// If the key check fails, the list is left unchanged and no error is raised. If it passes,
        /// the usual ArrayList.Insert rules apply, so an index below zero or above Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static void InsertItem<T0, T1>(T1 list, int index, T0 item, char key1, int key2) where T1 : ArrayList
        {
            if ((key1 ^ key2) == 42)
            {
                list.Insert(index, item);
            }
        }

        /// <summary>
        /// A failed key check returns null and never reaches CertLib.
        /// </summary>
        internal static byte[] GetExtension(nint handle, short key1, char key2)
        {
            if ((key2 ^ key1) == 112)
            {
                return CertLib.GetExtensionValue(handle);
            }

            return null;
        }
    }
}
