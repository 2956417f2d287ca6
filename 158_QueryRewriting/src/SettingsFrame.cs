/*
 * Builds and parses HTTP/2 SETTINGS frames (type 4). Each setting is held as an int, where -1
 * means absent. Serialize writes only the present settings, each as a 16-bit id and a 32-bit
 * value. Parse fills the fields from a received payload and skips unknown ids. Http2Connection
 * sends one of these frames, with max concurrent streams and initial window size, in its preface.
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal sealed class SettingsFrame : Http2Frame
    {
        public int HeaderTableSize()
        {
            int result = this.headerTableSize;
            return result;
        }

        /// <summary>
        /// Hides the base FrameType and returns the enable-push value, or -1 when absent; cast to
        /// Http2Frame to get the frame type.
        /// </summary>
        public new int FrameType()
        {
            int result = this.enablePush;
            return result;
        }

        public int MaxConcurrentStreams()
        {
            int result = this.maxConcurrentStreams;
            return result;
        }

        public int InitialWindowSize()
        {
            int result = this.initialWindowSize;
            return result;
        }

        public int MaxFrameSize()
        {
            int result = this.maxFrameSize;
            return result;
        }

        public int MaxHeaderListSize()
        {
            int result = this.maxHeaderListSize;
            return result;
        }

        public void SetMaxConcurrentStreams(int value)
        {
            this.maxConcurrentStreams = value;
        }

        public void SetInitialWindowSize(int value)
        {
            this.initialWindowSize = value;
        }

        /// <summary>
        /// The ACK flag is 1; with every field at -1, Serialize produces the empty payload that an
        /// acknowledgement needs.
        /// </summary>
        public bool IsAck()
        {
            bool result = (this.Flags() & 1) == 1;
            return result;
        }

        public void MarkAck()
        {
            SetFlags(this.Flags() | 1);
        }

        public override byte[] Serialize()
        {
            FrameBuffer buffer = new FrameBuffer();
            // Each present setting adds 6 bytes. Max concurrent streams 100 and initial window
            // 2097152 give 00 03 00 00 00 64 00 04 00 20 00 00, which is 12 bytes.
            if (this.headerTableSize != -1)
            {
                buffer.PutInt16(1);
                buffer.PutInt32(this.headerTableSize);
            }
            if (this.enablePush != -1)
            {
                buffer.PutInt16(2);
                buffer.PutInt32(this.enablePush);
            }
            if (this.maxConcurrentStreams != -1)
            {
                buffer.PutInt16(3);
                buffer.PutInt32(this.maxConcurrentStreams);
            }
            if (this.initialWindowSize != -1)
            {
                buffer.PutInt16(4);
                buffer.PutInt32(this.initialWindowSize);
            }
            if (this.maxFrameSize != -1)
            {
                buffer.PutInt16(5);
                buffer.PutInt32(this.maxFrameSize);
            }
            if (this.maxHeaderListSize != -1)
            {
                buffer.PutInt16(6);
                buffer.PutInt32(this.maxHeaderListSize);
            }
            SetFrameType(4);
            SetPayload(buffer.ToArray());
            byte[] result = base.Serialize();
            return result;
        }

        public override void Parse(byte[] frame)
        {
            base.Parse(frame);
            FrameBuffer buffer = new FrameBuffer(Payload());
            // Reads 6-byte entries until the payload is used up. A later entry for the same id
            // overwrites an earlier one, and an unknown id is skipped by reading its value.
            while (buffer.Remaining() > 0)
            {
                int id = buffer.GetInt16();
                switch (id)
                {
                case 1:
                    this.headerTableSize = buffer.GetInt32();
                    break;
                case 2:
                    this.enablePush = buffer.GetInt32();
                    break;
                case 3:
                    this.maxConcurrentStreams = buffer.GetInt32();
                    break;
                case 4:
                    this.initialWindowSize = buffer.GetInt32();
                    break;
                case 5:
                    this.maxFrameSize = buffer.GetInt32();
                    break;
                case 6:
                    this.maxHeaderListSize = buffer.GetInt32();
                    break;
                default:
                    buffer.GetInt32();
                    break;
                }
            }
        }
        /// <summary>
        /// -1 means not present, both when serializing and after Parse.
        /// </summary>
        private int headerTableSize = -1;
        private int enablePush = -1;
        private int maxConcurrentStreams = -1;
        private int initialWindowSize = -1;
        private int maxFrameSize = -1;
        private int maxHeaderListSize = -1;
    }
}
