/*
 * Represents a connection-close frame in two variants chosen by the hmx value. The 28 variant,
 * labelled "QUIC", carries an error code, the type of the triggering frame and a reason phrase.
 * The other variant, labelled "Application", omits the frame type. Parse and Write use the same
 * field order, so a written frame parses back with the same fields. GetErrorDescription and
 * ToString turn the fields into readable text, and both prefer the reason phrase when one is
 * present.
 */
namespace QueryRewriting {
    internal sealed class ConnectionCloseFrame : Frame {
        public long ErrorCode;
        public int FrameType;
        public byte[] ReasonPhrase;
        /// <summary>
        /// Leaves the fields unset for Parse to fill. Any type other than 28 is treated as the
        /// application variant and is written as 29.
        /// </summary>
        public ConnectionCloseFrame(int type) {
            hmx = type;
        }
        public ConnectionCloseFrame(int type, long errorCode, string reason, int frameType) {
            hmx = type;
            ErrorCode = errorCode;
            FrameType = frameType;
            ReasonPhrase = StringHelper2.aY(reason);
        }
        /// <summary>
        /// The frame type is present only for 28. A reason length that is negative or above
        /// ((BitBuffer)reader).F() throws PgpException before the cast to int.
        /// </summary>
        public override void Parse(PacketWriter reader) {
            ErrorCode = reader.F();
            if (hmx == 28) {
                FrameType = (int)reader.F();
            }
            long length = reader.F();
            if (length < 0L || length > ((BitBuffer)reader).F()) {
                throw new PgpException("Invalid reason phrase length: " + length);
            }
            ReasonPhrase = reader.CO((int)length);
        }
        public override void Write(PacketWriter writer) {
            // The field order must match Parse: error code, then the frame type only in the 28
            // variant, then the reason phrase.
            if (hmx != 28) {
                writer.CX(29);
                writer.c(ErrorCode);
                writer.J(ReasonPhrase);
            } else {
                writer.CX(28);
                writer.c(ErrorCode);
                writer.c(FrameType);
                writer.J(ReasonPhrase);
            }
        }
        /// <summary>
        /// Returns false, so a packet holding only close frames does not count as ack-eliciting in
        /// HasAckElicitingFrame.
        /// </summary>
        public override bool IsAckEliciting() {
            return false;
        }
        public string GetErrorDescription() {
            // A non-empty reason phrase is returned ahead of any code table.
            if (ReasonPhrase != null && ReasonPhrase.Length > 0) {
                return StringHelper2.aH(ReasonPhrase);
            }
            // The application variant has no code table, so only its reason phrase can describe
            // it.
            if (hmx != 28) {
                return "No error description";
            }
            // Codes 256 to 511 map to TLS alert names after subtracting 256; for example, 296
            // looks up alert 40.
            if (ErrorCode >= 256L && ErrorCode <= 511L) {
                return TlsUtilities.GetAlertName((int)(ErrorCode - 256L));
            }
            switch (ErrorCode) {
                case 0L:
                    return "No error";
                case 1L:
                    return "Implementation error";
                case 2L:
                    return "Server refuses a connection";
                case 3L:
                    return "Flow control error";
                case 4L:
                    return "Too many streams opened";
                case 5L:
                    return "Frame received in invalid stream state";
                case 6L:
                    return "Change to final size";
                case 7L:
                    return "Frame encoding error";
                case 8L:
                    return "Error in transport parameters";
                case 9L:
                    return "Too many connection IDs received";
                case 10L:
                    return "Generic protocol violation";
                case 11L:
                    return "Invalid Token received";
                case 12L:
                    return "Application error";
                case 13L:
                    return "CRYPTO data buffer overflowed";
                case 14L:
                    return "Invalid packet protection update";
                case 15L:
                    return "Excessive use of packet protection keys";
                case 16L:
                    return "No viable network path exists";
                default:
                    return "Unknown QUIC error";
            }
        }
        public override string ToString() {
            object[] parts = new object[4];
            parts[0] = "CONN_CLOSE(";
            parts[1] = hmx == 28 ? "QUIC" : "Application";
            parts[2] = "): (ErrCode: ";
            parts[3] = ErrorCode;
            string text = string.Concat(parts);
            // A FrameType of 0 is left out of the text, so zero reads the same as no frame type.
            if (FrameType > 0) {
                text = text + ", FrameType: " + FrameType;
            }
            if (ReasonPhrase != null && ReasonPhrase.Length > 0) {
                text = text + ", Reason: " + StringHelper2.aH(ReasonPhrase);
            } else {
                text = text + " Description: " + GetErrorDescription();
            }
            text += ")";
            return text;
        }
    }
}
