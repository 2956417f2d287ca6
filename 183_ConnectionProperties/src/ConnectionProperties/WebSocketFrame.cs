/*
 * Builds, encodes and incrementally parses WebSocket frames; version 0 selects the older framing,
 * where text sits between a 0 byte and a 255 byte. The sending constructor splits a payload into a
 * first frame plus a list of continuation frames, and Encode serializes one frame's header,
 * optional mask key and payload. ReadBytes is a resumable state machine: it consumes what it can
 * from a buffer, records its progress in fState and returns the offset to resume from, so callers
 * keep passing data to the same frame until IsPayloadReady. Incoming fragmented messages are
 * stored as child frames, and CollectPayload joins them.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class WebSocketFrame : AuthenticationBase2
    {
        /// <summary>
        /// Parse progress: 0 first header byte, 1 second header byte, 2 extended length, 3 mask
        /// key, 4 payload, 5 collecting continuation frames, 6 finished. The legacy reader uses
        /// only 0, 2, 4 and 6.
        /// </summary>
        private int fState = 0;
        private bool fFin = false;
        private bool fRsv1 = false;
        private bool fRsv2 = false;
        private bool fRsv3 = false;
        private int fOpcode = 0;
        private bool fMasked = false;
        private long fPayloadLength = 0L;
        private byte[] fMaskKey = ArrayDefaults.EmptyBytes;
        private byte[] fPayload = ArrayDefaults.EmptyBytes;
        /// <summary>
        /// Continuation frames, filled either by the sending constructor or by state 5 of
        /// ReadBytes; each is a full WebSocketFrame.
        /// </summary>
        private ObjectList fFragments = new ObjectList();
        /// <summary>
        /// Any value other than 0 selects the standard framing; Reset leaves the version unchanged.
        /// </summary>
        private int fVersion = 13;

        public WebSocketFrame()
        {
        }

        public WebSocketFrame(int version, int opcode, bool masked, byte[] data, int offset, int length, int maxFragmentSize)
        {
            fVersion = version;
            fOpcode = opcode;
            if (fVersion == 0)
            {
                // A legacy frame carries the whole payload, with no length field, mask or
                // fragmentation.
                fPayload = StringUtil.SubArray(data, offset, length);
            }
            else
            {
                // A maxFragmentSize of zero or less disables splitting.
                int size = maxFragmentSize > 0 ? Math.Min(length, maxFragmentSize) : length;
                fPayload = StringUtil.SubArray(data, offset, size);
                fPayloadLength = size;
                offset += size;
                length -= size;
                fMasked = masked;
                if (fMasked)
                {
                    // Each masked frame, every fragment included, gets its own four random key
                    // bytes.
                    fMaskKey = BlobHelper.RandomBytes(4);
                }
                // Only a non-continuation frame splits off the remainder; a frame built with
                // opcode 0 keeps its first size bytes and leaves fFin for its parent to set.
                // Example: 10 bytes, opcode 1 and a limit of 4 give a first frame of 4 bytes with
                // fFin false, then fragments of 4 and 2 bytes, the last one with fFin true.
                if (fOpcode != 0)
                {
                    fFin = length <= 0;
                    WebSocketFrame fragment = null;
                    while (length > 0)
                    {
                        size = maxFragmentSize > 0 ? Math.Min(length, maxFragmentSize) : length;
                        fragment = new WebSocketFrame(fVersion, 0, fMasked, data, offset, size, maxFragmentSize);
                        fFragments.Add(fragment);
                        offset += size;
                        length -= size;
                    }
                    if (fragment != null)
                    {
                        fragment.fFin = true;
                    }
                }
            }
        }

        /// <summary>
        /// fVersion is kept, so a reset frame parses with the same framing.
        /// </summary>
        public void Reset()
        {
            fState = 0;
            fFin = false;
            fRsv1 = false;
            fRsv2 = false;
            fRsv3 = false;
            fOpcode = 0;
            fMasked = false;
            fPayloadLength = 0L;
            fMaskKey = ArrayDefaults.EmptyBytes;
            fPayload = ArrayDefaults.EmptyBytes;
            fFragments.Clear();
        }

        /// <summary>
        /// Clears this frame's payload and, recursively, that of the last fragment only.
        /// </summary>
        public void ClearPayload()
        {
            fPayload = ArrayDefaults.EmptyBytes;
            if (GetChildCount() > 0)
            {
                GetChild(GetChildCount() - 1).ClearPayload();
            }
        }

        /// <summary>
        /// Marks the last fragment as final when fragments exist, otherwise this frame itself.
        /// </summary>
        public void SetLastFlag(bool value)
        {
            if (fFragments.Count > 0)
            {
                ((WebSocketFrame)fFragments[fFragments.Count - 1]).fFin = value;
            }
            else
            {
                fFin = value;
            }
        }

        /// <summary>
        /// True when parsing has finished, or, while fragments are still being collected, when this
        /// frame already holds payload bytes or its last fragment reports complete.
        /// </summary>
        public bool IsComplete()
        {
            bool retval = false;
            if (IsPayloadReady())
            {
                retval = true;
            }
            else if (fState == 5)
            {
                if (fPayload != null && fPayload.Length > 0)
                {
                    retval = true;
                }
                else if (GetChildCount() > 0)
                {
                    retval = GetChild(GetChildCount() - 1).IsComplete();
                }
            }
            return retval;
        }

        public bool IsPayloadReady()
        {
            bool retval = fState == 6;
            return retval;
        }

        public bool GetRsv1()
        {
            bool retval = fRsv1;
            return retval;
        }

        public void SetRsv1(bool value)
        {
            fRsv1 = value;
        }

        public int GetOpcode()
        {
            int retval = fOpcode;
            return retval;
        }

        public int GetChildCount()
        {
            int retval = fFragments.Count;
            return retval;
        }

        public WebSocketFrame GetChild(int index)
        {
            WebSocketFrame retval = (WebSocketFrame)fFragments[index];
            return retval;
        }

        /// <summary>
        /// Appends this payload and then each fragment's collected payload, depth-first in list
        /// order, reassembling the message as it was split.
        /// </summary>
        public byte[] CollectPayload()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.Append(fPayload);
            for (int i = 0; i < fFragments.Count; i++)
            {
                buffer.Append(((WebSocketFrame)fFragments[i]).CollectPayload());
            }
            byte[] retval = buffer.ToArray();
            return retval;
        }

        /// <summary>
        /// After this frame's own payload, only the last fragment's chain is appended; earlier
        /// fragments are not included.
        /// </summary>
        public byte[] CollectLastPayloadChain()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.Append(fPayload);
            if (GetChildCount() > 0)
            {
                buffer.Append(GetChild(GetChildCount() - 1).CollectPayload());
            }
            byte[] retval = buffer.ToArray();
            return retval;
        }

        private byte[] EncodeLegacy()
        {
            byte[] retval;
            // Opcode 8 becomes the two bytes 255 and 0, which ReadLegacyBytes reads back as a
            // zero-length frame and therefore as a close.
            if (fOpcode == 8)
            {
                byte[] closing = new byte[2];
                closing[0] = 255;
                retval = closing;
            }
            else
            {
                // Other frames are 0, the payload, then 255; the reader ends the frame at the
                // first 255 byte, so the payload must not contain that value.
                ByteBuffer buffer = new ByteBuffer();
                buffer.AppendByte((byte)0);
                buffer.Append(fPayload);
                buffer.AppendByte((byte)255);
                retval = buffer.ToArray();
            }
            return retval;
        }

        /// <summary>
        /// Only this frame is written; frames in the fragment list need their own Encode calls.
        /// </summary>
        public byte[] Encode()
        {
            byte[] retval;
            if (fVersion == 0)
            {
                retval = EncodeLegacy();
            }
            else
            {
                ByteBuffer buffer = new ByteBuffer();
                // First header byte: FIN 128, RSV1 64, RSV2 32, RSV3 16, plus the low four opcode
                // bits.
                byte header = 0;
                if (fFin)
                {
                    header |= 128;
                }
                if (fRsv1)
                {
                    header |= 64;
                }
                if (fRsv2)
                {
                    header |= 32;
                }
                if (fRsv3)
                {
                    header |= 16;
                }
                header |= (byte)(fOpcode & 15);
                buffer.AppendByte(header);
                header = 0;
                byte[] extendedLength = null;
                if (fMasked)
                {
                    header |= 128;
                }
                // Length encoding, example: 100 fits in the second byte itself; 300 puts 126 there
                // and appends two length bytes; 70000 puts 127 there and appends eight. The mask
                // bit 128 shares that byte.
                if (fPayloadLength > 65535L)
                {
                    header |= 127;
                    extendedLength = new byte[8];
                    WriteBigEndianLong(fPayloadLength, extendedLength, 0, 8);
                }
                else if (fPayloadLength >= 126L)
                {
                    header |= 126;
                    extendedLength = new byte[2];
                    WriteBigEndianLong(fPayloadLength, extendedLength, 0, 2);
                }
                else
                {
                    header |= (byte)(fPayloadLength & 127L);
                }
                buffer.AppendByte(header);
                if (extendedLength != null)
                {
                    buffer.Append(extendedLength);
                }
                // Masking XORs fPayload in place, so after Encode the stored payload holds the
                // masked bytes, and CollectPayload returns them too.
                if (fMasked)
                {
                    buffer.Append(fMaskKey);
                    for (int i = 0; i < fPayload.Length; i++)
                    {
                        fPayload[i] ^= fMaskKey[i % 4];
                    }
                }
                buffer.Append(fPayload);
                retval = buffer.ToArray();
            }
            return retval;
        }

        /// <summary>
        /// Returns the offset reached; returning the input offset unchanged means more bytes are
        /// needed.
        /// </summary>
        private int ReadLegacyBytes(byte[] data, int offset)
        {
            byte value;
            if (fState == 0)
            {
                if (data.Length - offset < 1)
                {
                    return offset;
                }
                value = data[offset++];
                // A first byte of 0 starts a text frame ended by 255, and a first byte of 255
                // starts a length-prefixed frame; any other value is rejected.
                fFin = !IsBitSet(value, 7);
                if ((fFin && value != 0) || (!fFin && value != 255))
                {
                    throw new PgpException(4003, "Invalid data packet.");
                }
                fOpcode = 1;
                fMasked = false;
                fState = fFin ? 4 : 2;
            }
            if (fState == 2)
            {
                if (data.Length - offset < 1)
                {
                    return offset;
                }
                fPayloadLength = 0L;
                {
                    int position = offset;
                    // Each length byte carries seven bits, most significant group first, and bit
                    // 128 means another byte follows; example: 129 then 0 gives 1 * 128 + 0 = 128.
                    // If the buffer ends partway through the length, offset is not advanced, so
                    // the length bytes are read again on the next call.
                    do
                    {
                        if (position >= data.Length)
                        {
                            return offset;
                        }
                        value = data[position++];
                        fPayloadLength = fPayloadLength * 128L + (value & 127);
                    } while (IsBitSet(value, 7));
                    // The cap at int.MaxValue keeps the later int casts of the length valid.
                    if (fPayloadLength < 0L || fPayloadLength > int.MaxValue)
                    {
                        throw new PgpException(4003, "Invalid data packet.");
                    }
                    offset = position;
                }
                // A zero length marks a close frame, which finishes at once with no payload.
                fOpcode = fPayloadLength == 0L ? 8 : fOpcode;
                fState = fOpcode == 8 ? 6 : 4;
            }
            if (fState == 4)
            {
                if (!fFin)
                {
                    if (data.Length - offset < fPayloadLength)
                    {
                        return offset;
                    }
                    fPayload = StringUtil.SubArray(data, offset, (int)fPayloadLength);
                    offset += (int)fPayloadLength;
                    fState = 6;
                }
                else
                {
                    ByteBuffer buffer = new ByteBuffer();
                    buffer.Append(fPayload);
                    // Bytes are appended to whatever earlier calls collected, so a text frame
                    // split across buffers is rebuilt; the 255 terminator is consumed but not
                    // stored.
                    while (offset < data.Length && fState == 4)
                    {
                        if ((data[offset] & 255) == 255)
                        {
                            fState = 6;
                        }
                        else
                        {
                            buffer.AppendByte(data[offset]);
                        }
                        offset++;
                    }
                    fPayload = buffer.ToArray();
                    fPayloadLength = buffer.GetLength();
                }
            }
            return offset;
        }

        public int ReadBytes(byte[] data, int offset)
        {
            // Null or empty input returns 0 rather than the offset passed in.
            if (data == null || data.Length <= 0)
            {
                return 0;
            }
            if (fVersion == 0)
            {
                return ReadLegacyBytes(data, offset);
            }
            byte value;
            if (fState == 0)
            {
                if (data.Length - offset < 1)
                {
                    return offset;
                }
                value = data[offset++];
                fFin = IsBitSet(value, 7);
                fRsv1 = IsBitSet(value, 6);
                fRsv2 = IsBitSet(value, 5);
                fRsv3 = IsBitSet(value, 4);
                fOpcode = value & 15;
                fState = 1;
            }
            if (fState == 1)
            {
                if (data.Length - offset < 1)
                {
                    return offset;
                }
                value = data[offset++];
                fMasked = IsBitSet(value, 7);
                fPayloadLength = value & 127;
                fState = 2;
            }
            if (fState == 2)
            {
                // 126 means two extended length bytes follow and 127 means eight; nothing is
                // consumed until all of them are present.
                if (fPayloadLength >= 126L)
                {
                    int size = fPayloadLength >= 127L ? 8 : 2;
                    if (data.Length - offset < size)
                    {
                        return offset;
                    }
                    fPayloadLength = ReadBigEndianLong(data, offset, size);
                    if (fPayloadLength < 0L || fPayloadLength > int.MaxValue)
                    {
                        throw new PgpException(4003, "Invalid data packet.");
                    }
                    offset += size;
                }
                fState = fMasked ? 3 : 4;
            }
            if (fState == 3)
            {
                if (data.Length - offset < 4)
                {
                    return offset;
                }
                fMaskKey = StringUtil.SubArray(data, offset, 4);
                offset += 4;
                fState = 4;
            }
            if (fState == 4)
            {
                // The whole payload must be in the buffer at once; otherwise the offset stays put,
                // and the caller resends from the returned offset with more data appended.
                if (data.Length - offset < fPayloadLength)
                {
                    return offset;
                }
                fPayload = StringUtil.SubArray(data, offset, (int)fPayloadLength);
                offset += (int)fPayloadLength;
                if (fMasked)
                {
                    for (int i = 0; i < fPayload.Length; i++)
                    {
                        // Unmasking XORs each byte with the key byte at position i mod 4, the same
                        // operation Encode applies.
                        fPayload[i] ^= fMaskKey[i % 4];
                    }
                }
                // A non-final frame with a nonzero opcode starts fragment collection; a final
                // frame or a continuation frame finishes here.
                fState = (!fFin && fOpcode != 0) ? 5 : 6;
            }
            if (fState == 5)
            {
                WebSocketFrame fragment;
                // Continuation frames are parsed by child frames created with the default
                // constructor, so they always use the standard framing.
                if (fFragments.Count <= 0)
                {
                    fragment = new WebSocketFrame();
                    fFragments.Add(fragment);
                }
                else
                {
                    fragment = (WebSocketFrame)fFragments[fFragments.Count - 1];
                    // A new child starts only once the previous child has its payload.
                    if (fragment.IsPayloadReady())
                    {
                        fragment = new WebSocketFrame();
                        fFragments.Add(fragment);
                    }
                }
                offset = fragment.ReadBytes(data, offset);
                // The message ends when a child is complete and final; otherwise the method
                // returns, so the caller can supply more data or call again for the next fragment.
                if (fragment.IsPayloadReady() && fragment.fFin)
                {
                    fState = 6;
                }
                else
                {
                    return offset;
                }
            }
            return offset;
        }

        /// <summary>
        /// Maps the standard close status codes to their names; unknown codes, 1004 included, give
        /// an empty string.
        /// </summary>
        public static String GetCloseDescription(int code)
        {
            String retval;
            switch (code)
            {
                case 1000:
                    retval = "Normal Closure";
                    break;
                case 1001:
                    retval = "Going Away";
                    break;
                case 1002:
                    retval = "Protocol Error";
                    break;
                case 1003:
                    retval = "Unsupported Data";
                    break;
                case 1005:
                    retval = "No Status Received";
                    break;
                case 1006:
                    retval = "Abnormal Closure";
                    break;
                case 1007:
                    retval = "Invalid Frame Payload Data";
                    break;
                case 1008:
                    retval = "Policy Violation";
                    break;
                case 1009:
                    retval = "Message Too Big";
                    break;
                case 1010:
                    retval = "Mandatory Extension Missing";
                    break;
                case 1011:
                    retval = "Internal Server Error";
                    break;
                case 1015:
                    retval = "TLS Handshake Error";
                    break;
                default:
                    retval = "";
                    break;
            }
            return retval;
        }

        /// <summary>
        /// The close payload is the two-byte status code followed by the UTF-8 reason; example:
        /// 1000 and "bye" give a five-byte payload. A limit of -1 keeps it in one final frame.
        /// </summary>
        public static WebSocketFrame CreateCloseFrame(int version, int code, String reason, bool masked)
        {
            ByteBuffer buffer = new ByteBuffer();
            byte[] codeBytes = new byte[2];
            WriteBigEndianLong(code, codeBytes, 0, codeBytes.Length);
            buffer.Append(codeBytes);
            buffer.Append(StringUtil.GetUtf8Bytes(reason));
            WebSocketFrame retval = new WebSocketFrame(version, 8, masked, buffer.ToArray(), 0, buffer.GetLength(), -1);
            return retval;
        }

        public static void WriteBigEndianLong(long value, byte[] target, int offset, int length)
        {
            StringUtil.WriteLong(value, target, offset, length);
        }

        public static long ReadBigEndianLong(byte[] data, int offset, int length)
        {
            long retval = StringUtil.ReadLong(data, offset, length);
            return retval;
        }

        private static bool IsBitSet(byte value, int bit)
        {
            // Shift binds tighter than &, so bit 7 tests against 128.
            bool retval = (value & 1 << bit) != 0;
            return retval;
        }

        /// <summary>
        /// True only when decoding the range as UTF-8 and encoding it again reproduces the same
        /// bytes, a round-trip check on the data.
        /// </summary>
        public static bool VerifyDigest(byte[] data, int offset, int length)
        {
            byte[] encoded = StringUtil.GetUtf8Bytes(StringUtil.DecodeUtf8(data, offset, length));
            bool retval = ByteBuffer.RangeEquals(data, offset, encoded, 0, length);
            return retval;
        }
    }
}
