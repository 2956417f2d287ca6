using System.Diagnostics.CodeAnalysis;

namespace dds240O
{
    // -------------------------------------------------------------------------
    internal sealed class dCs 
    {
        /// <summary>
        /// B must hold at least 1024 + (streams-1)*16 bytes; each stream reads its key 16 bytes
        /// further on.
        /// </summary>
        public byte[] B;        // The NH key
        public byte[] q;        // A buffer used for partial blocks
        public int T;           // The number of bytes in "buffer"
        /// <summary>
        /// This is also the key offset passed to the Nh routines, so it must only grow in steps
        /// they have hashed.
        /// </summary>
        public int H;           // The number of bytes hashed in the current 1024-byte block
        public dCn[] x;         // NH accumulators, one per stream
    

        public dCs(int capacity)
        {
            B = null;
            // Holds at most 64 bytes; NhFinal pads it with zeros up to a multiple of 32.
            q = new byte[64];
            T = 0;
            H = 0;
            x = new dCn[capacity];
            for (int i = 0; i < capacity; i++)
            {
                x[i] = new dCn();
            }
        }

    } //class
} // namespace
