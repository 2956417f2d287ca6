/*
 * Represents both close frame types: 0x1c, which also carries the type of the frame that caused
 * the error, and 0x1d, which does not. ReadFrom and WriteTo branch on FrameType to decide whether
 * the FrameType2 field is present. The type must therefore be fixed at construction, before
 * ReadFrom runs. When no reason bytes were sent, GetErrorDescription and ToString turn the numeric
 * code into text.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class ConnectionCloseFrame : Frame
    {
        // indicates the reason for closing the connection, encoded as an integer.
        public long ErrorCode = 0;

        // contains the type of the frame that triggered the error
        public int FrameType2 = 0;

        // include a human-readable explanation of the problem.
        public byte[] ReasonPhrase = null;

        /// <summary>
        /// Frame.CreateFrame uses this overload with 0x1c or 0x1d before calling ReadFrom.
        /// </summary>
        public ConnectionCloseFrame(int type) : base()
        {
            this.FrameType = type;
        }

        /// <summary>
        /// The reason text is turned into bytes by StringUtil.kR. frameType is only put on the wire
        /// when type is 0x1c.
        /// </summary>
        public ConnectionCloseFrame(int type, long code, string reason, int frameType) : base()
        {
            this.FrameType = type;
            this.ErrorCode = code;
            this.FrameType2 = frameType;

            this.ReasonPhrase = StringUtil.kR(reason);
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.ErrorCode = buffer.ReadVarInt();

            // Only 0x1c has the triggering-frame-type field; for 0x1d, FrameType2 keeps its
            // default of 0.
            if (this.FrameType == 0x1c)
            {
                this.FrameType2 = (int)buffer.ReadVarInt();
            }

            // The varint reason length is narrowed to int before it is passed to TC.
            long length = buffer.ReadVarInt();

            this.ReasonPhrase = buffer.TC((int)length);
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Any type other than 0x1c goes out as 0x1d, in the form without FrameType2.
            if (this.FrameType != 0x1c)
            {
                // Type
                buffer.j(0x1d);

                buffer.WriteVarInt(this.ErrorCode);
                buffer.WriteLengthPrefixed(this.ReasonPhrase);
            }
            else
            {
                // Type
                buffer.j(0x1c);

                buffer.WriteVarInt(this.ErrorCode);
                buffer.WriteVarInt(this.FrameType2);
                buffer.WriteLengthPrefixed(this.ReasonPhrase);
            }
        }

        public override bool IsAckEliciting()
        {
            bool rv = false;

            return rv;
        }

        public string GetErrorDescription()
        {
            string reasonPhrase;

            // Received reason bytes take precedence; the numeric code is interpreted only when
            // ReasonPhrase is null or empty.
            if (this.ReasonPhrase != null && this.ReasonPhrase.Length > 0)
            {
                reasonPhrase = StringUtil.kX(this.ReasonPhrase);
            }
            else
            {
                // Codes in frames other than 0x1c, which ToString labels Application, are not
                // looked up.
                if (this.FrameType != 0x1c)
                {
                    reasonPhrase = "No error description";
                }
                else if (this.ErrorCode >= 0x100 && this.ErrorCode <= 0x1FF)
                {
                    // For example, code 0x12A passes 0x2A and true to TransportErrorNames.V.
                    reasonPhrase = TransportErrorNames.V((int)(this.ErrorCode - 0x100), true);
                }
                else
                {
                    // Fixed names cover codes 0x0 through 0x10. Any other code outside 0x100-0x1FF
                    // falls through to "Unknown QUIC error".
                    if (this.ErrorCode == 0)
                    {
                        reasonPhrase = "No error";
                    }
                    else if (this.ErrorCode == 0x1)
                    {
                        reasonPhrase = "Implementation error";
                    }
                    else if (this.ErrorCode == 0x2)
                    {
                        reasonPhrase = "Server refuses a connection";
                    }
                    else if (this.ErrorCode == 0x3)
                    {
                        reasonPhrase = "Flow control error";
                    }
                    else if (this.ErrorCode == 0x4)
                    {
                        reasonPhrase = "Too many streams opened";
                    }
                    else if (this.ErrorCode == 0x5)
                    {
                        reasonPhrase = "Frame received in invalid stream state";
                    }
                    else if (this.ErrorCode == 0x6)
                    {
                        reasonPhrase = "Change to final size";
                    }
                    else if (this.ErrorCode == 0x7)
                    {
                        reasonPhrase = "Frame encoding error";
                    }
                    else if (this.ErrorCode == 0x8)
                    {
                        reasonPhrase = "Error in transport parameters";
                    }
                    else if (this.ErrorCode == 0x9)
                    {
                        reasonPhrase = "Too many connection IDs received";
                    }
                    else if (this.ErrorCode == 0xa)
                    {
                        reasonPhrase = "Generic protocol violation";
                    }
                    else if (this.ErrorCode == 0xb)
                    {
                        reasonPhrase = "Invalid Token received";
                    }
                    else if (this.ErrorCode == 0xc)
                    {
                        reasonPhrase = "Application error";
                    }
                    else if (this.ErrorCode == 0xd)
                    {
                        reasonPhrase = "CRYPTO data buffer overflowed";
                    }
                    else if (this.ErrorCode == 0xe)
                    {
                        reasonPhrase = "Invalid packet protection update";
                    }
                    else if (this.ErrorCode == 0xf)
                    {
                        reasonPhrase = "Excessive use of packet protection keys";
                    }
                    else if (this.ErrorCode == 0x10)
                    {
                        reasonPhrase = "No viable network path exists";
                    }
                    else
                    {
                        reasonPhrase = "Unknown QUIC error";
                    }
                }
            }

            return reasonPhrase;
        }

        public override string ToString()
        {
            string result = "CONN_CLOSE(" + (this.FrameType == 0x1c ? "QUIC" : "Application") + "): (ErrCode: " + this.ErrorCode;

            // A FrameType2 of zero, which is also the value for 0x1d frames, is left out.
            if (this.FrameType2 > 0)
            {
                result = result + ", FrameType: " + this.FrameType2;
            }

            // Only one of reason or description appears; without reason bytes, GetErrorDescription
            // supplies the text.
            if (this.ReasonPhrase != null && this.ReasonPhrase.Length > 0)
            {
                result = result + ", Reason: " + StringUtil.kX(this.ReasonPhrase);
            }
            else
            {
                result = result + " Description: " + this.GetErrorDescription();
            }

            result = result + ")";

            return result;
        }
    }
}
