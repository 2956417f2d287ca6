/*
 * Models both CONNECTION_CLOSE forms, told apart only by frameType. Type 28 is the transport
 * (QUIC) form, which also carries the offending frame type; any other type is treated as the
 * application form and written as 29. Read and Write keep the field order error code, optional
 * frame type, length-prefixed reason. GetErrorDescription and ToString turn the code into text for
 * logging.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the connection_close frame.
    /// </summary>
    internal sealed class ConnectionCloseFrame : Frame
    {
        /// <summary>
        /// The application protocol error code.
        /// </summary>
        public long ErrorCode;
        /// <summary>
        /// The wrong frame type if it's a quick error.
        /// </summary>
        public int FrameType;
        /// <summary>
        /// The description of the error.
        /// </summary>
        public byte[] ReasonPhrase;

        /// <summary>
        /// Initializes the connection_close frame.
        /// </summary>
        /// <param name="type">The frame type of frame.</param>
        public ConnectionCloseFrame(int type)
        {
            // Only the type is set; Read fills the remaining fields and needs frameType set first
            // to know whether a frame-type field follows.
            this.frameType = type;
        }

        /// <summary>
        /// Initializes the connection_close frame.
        /// </summary>
        /// <param name="type">The frame type of frame.</param>
        /// <param name="errCode">The error code.</param>
        /// <param name="reason">The error reason.</param>
        /// <param name="frameType">The type of the frame that caused the error.</param>
        public ConnectionCloseFrame(int type, long errCode, string reason, int frameType)
        {
            this.frameType = type;
            this.ErrorCode = errCode;
            this.FrameType = frameType;
            // The reason string is stored as the result of ByteStringHelper.AU, because Write and
            // GetErrorDescription work on the byte array.
            this.ReasonPhrase = ByteStringHelper.AU(reason);
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            this.ErrorCode = buffer.ReadVarInt();
            // Only the transport form (28) has a frame-type field; for other types FrameType keeps
            // its previous value, which is 0 on a new instance.
            if (this.frameType == 28)
            {
                this.FrameType = (int)buffer.ReadVarInt();
            }
            // The reason length comes first, matching what WriteLengthPrefixedBytes emits in
            // Write.
            long length = buffer.ReadVarInt();
            this.ReasonPhrase = buffer.Wv((int)length);
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // Any type other than 28 is written as 29, so a frame created with some other type
            // value goes out as the application form and its FrameType is not sent.
            if (this.frameType != 28) //Application
            {
                buffer.k(29);
                buffer.WriteVarInt(this.ErrorCode);
                buffer.WriteLengthPrefixedBytes(this.ReasonPhrase);
            }
            else
            {
                buffer.k(28);
                buffer.WriteVarInt(this.ErrorCode);
                buffer.WriteVarInt(this.FrameType);
                buffer.WriteLengthPrefixedBytes(this.ReasonPhrase);
            }
        }

        /// <summary>
        /// Determines whether this frame is ack-eliciting.
        /// </summary>
        public override bool IsAckEliciting()
        {
            // Always false, so a packet holding only this frame is not counted as ack-eliciting by
            // HasAckElicitingFrame.
            bool b = false;
            return b;
        }

        /// <summary>
        /// Explains the error by its error value.
        /// </summary>
        public string GetErrorDescription()
        {
            string str;
            // A non-empty reason phrase wins over every code-based text; the checks below run only
            // when it is null or empty.
            if (ReasonPhrase != null && ReasonPhrase.Length > 0)
            {
                str = ByteStringHelper.Ak(ReasonPhrase);
            }
            else if (frameType != 28)
            {
                // Codes of the application form get no fixed meaning in this method.
                str = "No error description";
            }
            else if (this.ErrorCode >= 256 && this.ErrorCode <= 511)
            {
                // Codes 256 to 511 are reduced by 256 before being passed to HashKinds.e, e.g. 266
                // becomes 10; this range is checked before the single-value codes below.
                str = HashKinds.e((int)(this.ErrorCode - 256), true);
            }
            else if (this.ErrorCode == 0)
            {
                // Codes 0 to 16 map to fixed texts; any other transport code falls through to the
                // generic text at the end.
                str = "No error";
            }
            else if (this.ErrorCode == 1)
            {
                str = "Implementation error";
            }
            else if (this.ErrorCode == 2)
            {
                str = "Server refuses a connection";
            }
            else if (this.ErrorCode == 3)
            {
                str = "Flow control error";
            }
            else if (this.ErrorCode == 4)
            {
                str = "Too many streams opened";
            }
            else if (this.ErrorCode == 5)
            {
                str = "Frame received in invalid stream state";
            }
            else if (this.ErrorCode == 6)
            {
                str = "Change to final size";
            }
            else if (this.ErrorCode == 7)
            {
                str = "Frame encoding error";
            }
            else if (this.ErrorCode == 8)
            {
                str = "Error in transport parameters";
            }
            else if (this.ErrorCode == 9)
            {
                str = "Too many connection IDs received";
            }
            else if (this.ErrorCode == 10)
            {
                str = "Generic protocol violation";
            }
            else if (this.ErrorCode == 11)
            {
                str = "Invalid Token received";
            }
            else if (this.ErrorCode == 12)
            {
                str = "Application error";
            }
            else if (this.ErrorCode == 13)
            {
                str = "CRYPTO data buffer overflowed";
            }
            else if (this.ErrorCode == 14)
            {
                str = "Invalid packet protection update";
            }
            else if (this.ErrorCode == 15)
            {
                str = "Excessive use of packet protection keys";
            }
            else if (this.ErrorCode == 16)
            {
                str = "No viable network path exists";
            }
            else
            {
                // Reached for transport codes above 16 that are outside 256 to 511, such as 17 or
                // 600.
                str = "Unknown QUIC error";
            }
            return str;
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            string str, str1;
            // Example: transport code 3 with frame type 6 and no reason gives "CONN_CLOSE(QUIC):
            // (ErrCode: 3, FrameType: 6 Description: Flow control error)".
            str = "CONN_CLOSE(" + ((frameType == 28) ? "QUIC" : "Application") + "): (ErrCode: " + this.ErrorCode;
            // A frame type of 0 is not shown, so in the output it looks the same as an absent one.
            if (FrameType > 0)
            {
                str = str + ", FrameType: " + this.FrameType;
            }
            if (ReasonPhrase != null && ReasonPhrase.Length > 0)
            {
                str = str + ", Reason: " + ByteStringHelper.Ak(ReasonPhrase);
            }
            else
            {
                str = str + " Description: " + GetErrorDescription();
            }
            str += ")";
            str1 = str;
            return str1;
        }
    }
}
