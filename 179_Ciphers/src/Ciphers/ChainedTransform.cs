using System;

namespace Ciphers
{
    /// <summary>
    /// A frame that wraps a single inner frame.
    /// </summary>
    internal sealed class ChainedTransform : FrameReader
    {
        internal FrameReader Inner = null;

        /// <summary>
        /// Creates a new instance of the ChainedTransform class on the default channel.
        /// </summary>
        public ChainedTransform()
        {
            Channel = 160;
        }

        /// <summary>
        /// Creates a new instance of the ChainedTransform class on the specified channel.
        /// </summary>
        public ChainedTransform(int channel)
        {
            Channel = channel;
        }

        [System.Security.SecuritySafeCritical]
        static ChainedTransform()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        /// <summary>
        /// Writes the inner frame wrapped in this frame's channel.
        /// </summary>
        public override void Serialize(BerStream stream)
        {
            BerStream content = new BerStream();

            // The inner frame is encoded into its own stream first, so its length is known before
            // this frame's channel wraps it. Inner must already be set.
            Inner.Serialize(content);

            content.SetStateLength(Channel);
            stream.WriteSegment(content.EncodeToSegment());
        }

        /// <summary>
        /// Reads this frame and its inner frame from the buffer.
        /// </summary>
        public override int ReadFrame(byte[] buffer, int offset)
        {
            // A completed frame consumes nothing, so extra calls return the offset unchanged
            // instead of reading again.
            if (Completed) {
                return offset;
            }
            offset = base.ReadFrame(buffer, offset);
            if (Inner == null) {
                Inner = new FrameReader();
            }
            offset = Inner.ReadFrame(buffer, offset);
            // Trailing bytes are skipped only once the inner frame is complete; a partial inner
            // frame leaves them for a later call.
            if (Inner.Completed) {
                offset = SkipBytes(buffer, offset);
            }
            return offset;
        }

        /// <summary>
        /// Reads this frame from the buffer, using the given frame as inner frame if none is set.
        /// </summary>
        public int TransformChained(byte[] buffer, int offset, FrameReader inner)
        {
            offset = base.ReadFrame(buffer, offset);
            if (Inner == null) {
                // The supplied frame is used only when no inner frame is set yet; otherwise it is
                // ignored.
                Inner = inner;
            }
            offset = Inner.ReadFrame(buffer, offset);
            if (Inner.Completed) {
                offset = SkipBytes(buffer, offset);
            }
            return offset;
        }

        /// <summary>
        /// This frame has no content of its own, so no bytes are consumed here.
        /// </summary>
        protected internal override int ReadChunk(byte[] buffer, int offset)
        {
            return offset;
        }

        [System.Security.SecuritySafeCritical]
        internal static object CreateInstanceOf<TType>(TType type, short key, char check) where TType : Type
        {
            // Returns null unless check XOR key equals 77; only then is an instance created.
            if ((check ^ key) - 77 != 0) {
                return null;
            }
            return Activator.CreateInstance(type);
        }
    }
}
