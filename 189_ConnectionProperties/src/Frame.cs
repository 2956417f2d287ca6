/*
 * Base class for all frames, and the entry point that splits a byte array into frame objects.
 * ParseFrames reads a type value and CreateFrame picks the matching subclass and stamps the
 * received type on it. That subclass's ReadFrom then consumes its fields from the same FrameBuffer
 * before the loop reads the next type. Subclasses override ReadFrom, WriteTo and IsAckEliciting,
 * and GetEncodedLength sizes any frame by encoding it.
 */
using System;
using System.Linq;

namespace ConnectionProperties
{
    // Frame Format
    internal class Frame
    {
        /// <summary>
        /// Stays -1 until a subclass constructor or CreateFrame sets it.
        /// </summary>
        protected internal int FrameType = -1;

        public Frame()
        {
        }

        public int GetFrameType()
        {
            int type = this.FrameType;

            return type;
        }

        /// <summary>
        /// Default of true; ACK, PADDING and CONNECTION_CLOSE frames override it to false.
        /// </summary>
        public virtual bool IsAckEliciting()
        {
            bool rv = true;

            return rv;
        }

        // Fill by object with fields which are parsed from the byte array through the decoder
        public virtual void ReadFrom(FrameBuffer buffer)
        {

        }

        // Convert to a byte array which is stored fields of object through the encoder
        public virtual void WriteTo(FrameBuffer buffer)
        {

        }

        // Calculate value length
        public virtual int GetEncodedLength()
        {
            // Encodes into a throwaway buffer, so every call costs a full WriteTo. The result is
            // whatever N reports for that buffer.
            FrameBuffer encoder = new FrameBuffer();

            this.WriteTo(encoder);

            int rv = encoder.N();

            return rv;
        }

        // Get object by Encoded Type
        public static Frame CreateFrame(int type)
        {
            Frame frame = null;

            switch (type)
            {
                case 0x00: frame = new PaddingFrame(); break;
                case 0x01: frame = new PingFrame(); break;
                case 0x02:
                case 0x03: frame = new AckFrame(); break;
                case 0x04: frame = new ResetStreamFrame(); break;
                case 0x05: frame = new StopSendingFrame(); break;
                case 0x06: frame = new CryptoFrame(); break;
                case 0x07: frame = new NewTokenFrame(); break;
                case 0x08:
                case 0x09:
                case 0x0a:
                case 0x0b:
                case 0x0c:
                case 0x0d:
                case 0x0e:
                case 0x0f: frame = new StreamFrame(); break;
                case 0x10: frame = new MaxDataFrame(); break;
                case 0x11: frame = new MaxStreamDataFrame(); break;
                case 0x12:
                case 0x13: frame = new MaxStreamsFrame(); break;
                case 0x14: frame = new DataBlockedFrame(); break;
                case 0x15: frame = new StreamDataBlockedFrame(); break;
                case 0x16:
                case 0x17: frame = new StreamsBlockedFrame(); break;
                case 0x18: frame = new NewConnectionIdFrame(); break;
                case 0x19: frame = new RetireConnectionIdFrame(); break;
                case 0x1a: frame = new PathChallengeFrame(); break;
                case 0x1b: frame = new PathResponseFrame(); break;
                case 0x1d: frame = new ConnectionCloseFrame(0x1d); break;
                case 0x1c: frame = new ConnectionCloseFrame(0x1c); break;
                case 0x1e: frame = new HandshakeDoneFrame(); break;
                default: frame = new Frame(); break;
            }

            // Overwrites the constructor's type so that variants keep their received value.
            // Examples are 0x03 for ACK with ECN counts, 0x0b for a STREAM frame with length and
            // fin bits, or 0x13 for MAX_STREAMS. Unknown types yield a plain Frame, whose ReadFrom
            // reads nothing.
            frame.FrameType = type;

            return frame;
        }

        // Convert a byte array to Frames
        public static NodeList ParseFrames(byte[] b)
        {
            NodeList list = new NodeList();

            FrameBuffer coder = new FrameBuffer(b);

            while (coder.D() > 0)
            {
                // The type is taken with t and cast to int before dispatch.
                int type = (int)coder.t();

                Frame frame = Frame.CreateFrame(type);

                // The loop and ReadFrom share the same coder. Each subclass must therefore consume
                // exactly its own fields so the next iteration starts at a type.
                frame.ReadFrom(coder);

                list.Add(frame);
            }

            return list;
        }
    }
}
