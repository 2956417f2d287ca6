/*
 * Holds a text label, a byte array and a flag, all fixed at construction, and lets callers read
 * all three and replace the bytes.
 */
namespace Codec {
    using MelmeTro.core.j2cs;

    internal sealed class BinaryText : AbstractRecord {
        private StateBuffer.ByteChunk chunk;

        /// <summary>
        /// Once the constructor finishes, Label is b, the chunk's data is c and IsDirty is e,
        /// because each argument overwrites the earlier assignment to the same member.
        /// </summary>
        public BinaryText(string b, byte[] c, bool e) {
            Label = StringResolver.Decode(5, typeof(StateBuffer), 2007796685, null);
            byte[] buffer = new byte[0];
            this.chunk.Data = buffer;
            IsDirty = false;
            Label = b;
            this.chunk.Data = c;
            IsDirty = e;
        }

        public string GetText() => 
            Label;

        public byte[] GetBytes() => 
            this.chunk.Data;

        public bool GetFlag() => 
            IsDirty;

        public void SetBytes(byte[] b) {
            this.chunk.Data = DataConverter.CopyBytes(b);
        }

        /// <summary>
        /// This is a shallow copy, so the clone starts out pointing at the same byte array as the
        /// source.
        /// </summary>
        public override object Clone() => 
            MemberwiseClone();

        /// <summary>
        /// Runs once, before the first use of the class, so the resolver is registered before any
        /// member runs.
        /// </summary>
        static BinaryText() {
            PacketCodec.RegisterResourceResolver();
        }

        internal sealed class State {
            internal byte[] Bytes;
        }
    }
}
