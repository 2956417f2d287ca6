/*
 * Produces a byte stream from a secret and a seed, where the seed is the label followed by the
 * nonce. Each new block is made by chaining a keyed hash: the previous chain value is hashed, and
 * then that value joined to the seed is hashed. NextByte refills a block only when the current one
 * is used up. Position counts every byte handed out, so P can skip forward to an offset before it
 * collects bytes.
 */
using System;
using System.Windows.Forms;
namespace calneRen
{
    using System;
    using System.Security.Cryptography;

    sealed class TBU
    {
        private byte[] chain;
        private byte[] buffer;
        private byte[] block;
        private int blockIndex;
        private int position;
        private byte[] secret;
        private byte[] seed;

        public TBU(byte[] key, byte[] label, byte[] nonce)
        {
            this.secret = key;
            this.seed = new byte[label.Length + nonce.Length];
            TcN.X(label, 0, this.seed, 0, label.Length);
            TcN.X(nonce, 0, this.seed, label.Length, nonce.Length);
            // The first chain value is the seed itself; every later one is the keyed hash of the
            // one before.
            this.chain = this.seed;
            this.block = new byte[0];
            this.blockIndex = this.position = 0;
            // Sized for a 20-byte chain value plus the seed, so UA.U must return 20 bytes for the
            // copies in NextByte to fit.
            this.buffer = new byte[20 + this.seed.Length];
        }

        private byte NextByte()
        {
            // The empty starting block makes the first call compute a block. For example, a
            // 24-byte request reads all 20 bytes of one block and 4 bytes of the next.
            if (this.blockIndex >= this.block.Length)
            {
                try
                {
                    this.chain = UA.U(this.chain, this.secret);
                    TcN.X(this.chain, 0, this.buffer, 0, this.chain.Length);
                    TcN.X(seed, 0, this.buffer, this.chain.Length, this.seed.Length);
                    this.block = UA.U(this.buffer, this.secret);
                    this.blockIndex = 0;
                }
                catch(Exception)
                {
                    throw new TSG("Compute keyed hash failed");
                }
            }
            this.position ++;
            return this.block[this.blockIndex ++];
        }

        public byte[] P(int bits, int offset)
        {
            // Position only grows, so an offset already passed is not rewound; bytes continue from
            // the current point in the stream.
            while (this.position < offset)
            {
                NextByte();
            }
            // Only whole bytes are returned: 192 bits gives 24 bytes, and a remainder under 8 bits
            // is dropped.
            int num = bits / 8;
            byte[] bytes = new byte[num];
            for (int i = 0; i < num; i++)
            {
                bytes[i] = NextByte();
            }
            return bytes;
        }
    }
}
