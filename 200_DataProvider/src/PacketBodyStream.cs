/*
 * Collects written entry data into a TextBuilder. SetOutput attaches the target and marks the
 * component active only while one is set, and WriteEntryData appends each byte array it receives,
 * ignoring its other arguments.
 */
using System;

namespace DataProvider
{
    internal sealed class PacketBodyStream : TarComponent
    {
        internal TextBuilder Output;

        public PacketBodyStream(System.Object aa, System.Object ab)
            : base(aa, ab)
        {
            Output = null;
        }

        public void SetOutput(TextBuilder aa)
        {
            Output = aa;

            ((ArchiveComponentCore)this).SetActive(!(Output == null));
        }

        // Close the current stream
        public void Finish()
        {
            ResetState();
            SetOutput(null);
        }

        protected internal override void WriteEntryData(byte[] aa, string ab, long ac, int ae)
        {
            bool af = Output == null;

            if (!af)
            {
                Output.Append(aa);
            }
        }
    }
}
