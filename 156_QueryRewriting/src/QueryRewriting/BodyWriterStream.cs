#region Using


#endregion

namespace QueryRewriting
{
    /// <summary>
    /// A stream that passes encapsulated data of an OpenPGP message on to a buffer.
    /// </summary>
    internal sealed class BodyWriterStream : PacketOutputStream
    {
        /// <summary>
        /// Receives each chunk in OnDataChunk; while null, chunks are dropped.
        /// </summary>
        internal TextBuilder2 Target;

        public BodyWriterStream(object owner, object options) : base(owner, options)
        {
            this.Target = null;
        }

        /// <summary>
        /// Set the buffer to receive encapsulated data.
        /// </summary>
        public void SetTarget(TextBuilder2 target)
        {
            this.Target = target;
            // The base stream is active only while a buffer is attached.
            base.SetActive(this.Target != null);
        }

        /// <summary>
        /// Clear the destination buffer.
        /// </summary>
        public void ClearTarget()
        {
            // Pending data is flushed before the target is detached, so it still reaches the old
            // buffer.
            Flush();
            this.SetTarget((TextBuilder2) null);
        }

        /// <summary>
        /// Appends the whole array; the name, position and length are not used.
        /// </summary>
        protected internal override void OnDataChunk(byte[] data, string name, long position, int length)
        {
            bool noTarget = (this.Target == null);
            if (noTarget == false)
            {
                this.Target.Append((byte[]) data);
            }
        }
    }
}
