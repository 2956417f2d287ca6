/*
 * Puts stream data that arrives at any offset back in order. Bytes that continue at readOffset are
 * delivered at once, merged with any buffered fragments they reach. Data that arrives early waits
 * in a list sorted by offset, and GetAssembledData exposes what the last call delivered.
 */
using System.Net.Security;
using System.Security.Authentication;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Net.Sockets;

namespace QueryEngine
{
    // Reassembles out-of-order stream data
    internal sealed class CryptoStreamReassembler
    {
        public   long GetReadOffset()           { long offset = readOffset;          return offset; }
        public   byte[] GetAssembledData()           { byte[] data = assembled;              return data;}

        /// <summary>
        /// Returns -1 for data wholly before readOffset, 1 when the data is buffered for later and
        /// 0 when bytes were delivered; assembled is non-null only on 0. Overlap with already
        /// delivered bytes is trimmed first. While merging, each pending fragment that reaches past
        /// the current end adds its unseen tail. For example, with readOffset 0 and a 5-byte
        /// fragment at 10, 12 bytes at 0 pick up the fragment's last 3 bytes and readOffset becomes
        /// 15. Fully covered fragments are dropped along with everything before the first fragment
        /// still out of reach.
        /// </summary>
        public   int ReceiveData(long offset, byte[] data) { assembled = null; long start = offset, length = data.Length; if (start + length <= readOffset) return -1; if (start < readOffset) { int skip = (int)(readOffset - start); length -= skip; data = ByteStringHelper.SubArray(data, (int)(skip), (int)length); start = readOffset; } if (start == readOffset) { if (pending.IsEmpty() || ((Fragment)pending.GetHeadNode().Value).Offset > start + length) { readOffset += length; assembled = data; return 0; }else{ ByteBuffer merged = new ByteBuffer(); merged.AppendBytes(data); long end = start + length; LinkedNodeList.ListNode node; for (node = pending.GetHeadNode(); node != null; node = node.Next) { Fragment fragment = (Fragment)node.Value; if (end < fragment.Offset) break; if (end >= fragment.Offset && end < fragment.GetEndOffset()) { int skip = (int)(end - fragment.Offset); merged.AppendRange(fragment.Payload, skip, fragment.Payload.Length); end = fragment.GetEndOffset(); }
            } if (node != null) { pending.DiscardNode(node); } else { pending.Clear(); } readOffset = end;   assembled = merged.ToArray(); return 0; }
        }else{ Fragment fragment = new Fragment(start, data);
                pending.InsertSorted(start, (object)fragment);
            }
            return 1;
        }

        public void Reset()          {                         readOffset = 0;   pending.Clear();   assembled = null; }
        private   long      readOffset           = 0;
        private   SortedNodeList pending         = new SortedNodeList();
        private   byte[]    assembled            = null;

            private sealed class Fragment
            {
                public long Offset = 0;
                public   byte[]    Payload        = null;
                public Fragment(long offset, byte[] payload) { Offset = offset;       Payload = payload; }
                /// <summary>
                /// A null payload counts as zero bytes, so such a fragment ends where it starts.
                /// </summary>
                public long GetEndOffset()             { long end = Offset + (Payload == null ? 0 : Payload.Length);     return end; }
            }
    }
}
