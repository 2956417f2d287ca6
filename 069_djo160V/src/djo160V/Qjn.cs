using djo160V;
using System;
using System.Linq;

namespace djo160V
{
    /// <summary> Stream handler that secures session traffic with the Unified Security Protocol Provider.
    /// </summary>
    internal sealed class Qjn : QjO, jUB
    {
        private QjP session = null;			// Object containing connection/session information.
        private QdM secureStream = null;		// Instance of the underlying secure stream.
        private byte[] readBuffer;		// Buffer for data read from the underlying secure stream.

        /// <summary> Simple constructor.
        /// </summary>
        /// <param name="session">The session that owns the stream handler.</param>
        public Qjn(QjP session)
            : base()
        {
            this.session = session;
            // The stream is created once per handler; y() rebinds it to each new underlying
            // stream.
            this.secureStream = new QdM(false, false, 40, "Microsoft Unified Security Protocol Provider", 0, false, 0);
        }

        /// <summary> Binds the secure stream to the provided stream and registers this handler on it.</summary>
        /// <param name="stream">The stream to which this stream handler will be bound.</param>
        public void y(QiV stream)
        {
            this.secureStream.LS(stream);
            this.secureStream.LD(192);
            this.secureStream.Lf("*");
            this.secureStream.LL(false);
            // The handler registers itself as the callback target twice, so that read completions
            // arrive in gL and outgoing data arrives in S.
            this.secureStream.Lr(this);
            this.secureStream.LT(this);
            // Clears the plaintext of any earlier binding, so nothing stale is handed back after
            // the stream is rebound.
            readBuffer = null;
        }

        /// <summary> Returns the input buffer which contains data from the remote peer. </summary>
        /// <remarks>The buffer contains the plaintext of the last completed read from the underlying stream.
        /// </remarks>
        public byte[] d()
        {
            byte[] buffer = readBuffer;
            return buffer;
        }

        public void F()
        {
        }

        /// <summary> Writes a buffer to the secure stream.</summary>
        /// <param name="buffer">The buffer to write</param>
        public void s(byte[] buffer)
        {
            // Null or empty buffers are skipped, so nothing is written to the secure stream for
            // them.
            if (buffer != null && buffer.Length > 0)
            {
                this.secureStream.gv(buffer, 0, buffer.Length);
            }
        }

        /// <summary> Handles completion of a read operation.</summary>
        /// <param name="buffer">The buffer containing the plaintext of the read.</param>
        /// <param name="offset">The index in the buffer where the plaintext was stored.</param>
        /// <param name="length">The length of the plaintext read from the underlying stream.</param>
        public int gL(byte[] buffer, int offset, int length)
        {
            // A null buffer or a zero length clears the previous plaintext, so d() never returns
            // data from an earlier read.
            if (buffer != null && length > 0)
            {
                // The plaintext is copied out because the caller keeps the buffer it passes in.
                readBuffer = new byte[length];
                jXj.x(buffer, offset, readBuffer, 0, length);
            }
            else
            {
                readBuffer = null;
            }
            return 0;
        }

        public void S(byte[] data, int offset, int length, int extra1, int extra2)
        {
            // Outgoing data from the secure stream goes to the session as a packet of type 18 with
            // status 0. Only the range from offset for length bytes is passed on.
            this.session.s((short)0, (short)18, jOT.q(data, offset, length));
        }
        public void Xk(byte[] data)
        {
        }
        public void XD(jOQ error)
        {
        }
        public void XL()
        {
        }
        public void XM(bool value)
        {
        }
        public void XS()
        {
        }
        public void XQ(string message)
        {
        }
        public void L(byte[] subject, string userName, string domain, string authority, bool[] flags)
        {
        }
    }
}
