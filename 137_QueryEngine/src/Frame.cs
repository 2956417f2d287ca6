/*
 * Frames are created from type numbers and parsed from bytes here: CreateFrame maps a number to
 * the matching subclass, and ParseFrames turns a byte array into an ExtensionList. ParseFrames
 * repeatedly takes a type with buf.B(), creates the frame and lets it Read its own fields from the
 * same buffer. Subclasses override Read, Write and IsAckEliciting; the base versions read and
 * write nothing and report ack-eliciting.
 */
namespace QueryEngine
{
    class Frame
    {
        protected internal int frameType = -1;
        public int GetFrameType()
        {
            var ret = frameType;
            return ret;
        }

        public virtual bool IsAckEliciting()
        {
            var ret = true;
            return ret;
        }

        public virtual void Read(QuicBuffer buf)
        {
        }

        public virtual void Write(QuicBuffer buf)
        {
        }

        // Do actual encoding and calculate the length
        public virtual int GetEncodedLength()
        {
            // The length is found by a full Write into a scratch buffer and returning its C(), so
            // each call costs one complete encoding.
            var buf = new QuicBuffer();
            Write(buf);
            var ret = buf.C();
            return ret;
        }

        // To create an actual frame from its associated ID
        public static Frame CreateFrame(int type)
        {
            Frame tmp = null;
            // Pairs of numbers such as 2 and 3, 18 and 19, or 22 and 23 share one class; the exact
            // number survives in frameType.
            switch (type)
            {
               case 0: tmp = new PaddingFrame(); break; //0x00
               case 1: tmp = new PingFrame(); break; //0x01
               case 2: tmp = new AckFrame(); break; //0x02-0x03
               case 3: tmp = new AckFrame(); break;
               case 4: tmp = new ResetStreamFrame(); break; //0x04
               case 5: tmp = new StopSendingFrame(); break; //0x05
               case 6: tmp = new CryptoFrame(); break; //0x06
               case 7: tmp = new NewTokenFrame(); break; //0x07
               case 8:
               case 9:
               case 10:
               case 11:
               case 12:
               case 13:
               case 14:
               case 15: tmp = new StreamFrame(); break; //0x08-0x0f
               case 16: tmp = new MaxDataFrame(); break; //0x10
               case 17: tmp = new MaxStreamDataFrame(); break; //0x11 
               case 18: tmp = new MaxStreamsFrame(); break; //0x12-0x13
               case 19: tmp = new MaxStreamsFrame(); break; //0x12-0x13
               case 20: tmp = new DataBlockedFrame(); break; //0x14
               case 21: tmp = new StreamDataBlockedFrame(); break; //0x15
               case 22: tmp = new StreamsBlockedFrame(); break; //0x16-0x17
               case 23: tmp = new StreamsBlockedFrame(); break; //0x16-0x17
               case 24: tmp = new NewConnectionIdFrame(); break; //0x18
               case 25: tmp = new RetireConnectionIdFrame(); break; //0x19
               case 26: tmp = new PathChallengeFrame(); break; //0x1a
               case 27: tmp = new PathResponseFrame(); break; //0x1b
               case 28: tmp = new ConnectionCloseFrame(28); break;    //0x1c
               case 29: tmp = new ConnectionCloseFrame(29); break;    //0x1d
               case 30: tmp = new HandshakeDoneFrame(); break; //0x1e
               // Any other number yields a plain Frame whose Read consumes nothing from the
               // buffer.
               default: tmp = new Frame(); break;
            }

            // Set after construction, so every created frame reports the number it was made from,
            // including the shared-class pairs.
            tmp.frameType = type;
            return tmp;
        }

        public static ExtensionList ParseFrames(byte[] data)
        {
            var frames = new ExtensionList();
            var buf = new QuicBuffer(data);
            // Each pass relies on the frame's Read to advance the buffer past its own fields
            // before the next type is taken.
            while (buf.M() > 0)
            {
                var type = buf.B();
                var curFrame = Frame.CreateFrame(type);
                curFrame.Read(buf);
                frames.Add(curFrame);
            }
            return frames;
        }
    }
}
