/*
 * Passes every write and flush setting to an inner target writer. SwitchTarget first pushes out
 * any pending length: it records the length in the byte counter and the position tracker, writes
 * it to the current target as a long, flushes, and clears it. Only then does it change the
 * target's destination.
 */
namespace DataProviderSettings
{
    internal sealed class ForwardingWriter : WriterBase, IDataWriter
    {
        public void SetFlushOnWrite(bool flag)
        {
            this.target.SetFlushOnWrite(flag);
        }

        public void SetAutoFlush(bool flag)
        {
            this.target.SetAutoFlush(flag);
        }

        /// <summary>
        /// The base class finishes first and the target after it, so any output the base still
        /// holds reaches the target before the target closes.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            this.target.Finish();
        }

        public void SwitchTarget(TargetDescriptor descriptor)
        {
            // A pending length of 0 writes nothing. Otherwise, for example with 512, the counter
            // and tracker both advance by 512, and 512 is written to the old destination before
            // the switch.
            if (this.pendingLength != 0L)
            {
                this.byteCounter.Add(this.pendingLength);
                this.positionTracker.Advance(this.pendingLength);
                this.target.WriteLong(this.pendingLength);
                this.target.Flush();
                this.pendingLength = 0L;
            }
            this.target.SwitchTarget(descriptor);
        }

        public void WriteBytes(byte[] array, int n, int n2)
        {
            this.target.WriteBytes(array, n, n2);
        }

        public void WriteInt(int n)
        {
            this.target.WriteInt(n);
        }

        public void WriteIntValue(int n)
        {
            this.target.WriteIntValue(n);
        }

        public void WriteStart()
        {
            this.target.WriteStart();
        }

        public void WriteEnd()
        {
            this.target.WriteEnd();
        }

        public void WriteString(string s)
        {
            this.target.WriteString(s);
        }

        public void WriteLong(long n)
        {
            this.target.WriteLong(n);
        }
    }
}
