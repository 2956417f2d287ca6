/*
 * Models one WebSocket frame plus the continuation frames that follow it, both for building
 * outgoing messages and for decoding incoming bytes. Version 0 selects the older delimiter-based
 * framing (ToLegacyBytes, ParseLegacy). Any other version uses the header with FIN, RSV and opcode
 * bits, a 7-bit, 16-bit or 64-bit length and an optional four-byte mask. The sending constructor
 * splits data into this frame and continuation frames held in fragments, and ToWireBytes emits one
 * frame. ParseBytes is a resumable state machine fed repeatedly until IsParsed is true, after
 * which GetAllPayload joins the pieces; Reset returns an instance to its initial state for reuse.
 */
using System;

namespace DataProvider {
    internal sealed class WebSocketFrame : BaseComponent {
        /// <summary>
        /// Parse progress: 0 first header byte, 1 second byte, 2 extended length, 3 mask key, 4
        /// payload, 5 waiting for continuation frames, 6 complete.
        /// </summary>
        private int state = 0;

        private bool final = false;

        private bool rsv1 = false;

        private bool rsv2 = false;

        private bool rsv3 = false;

        private int opcode = 0;

        private bool masked = false;

        private long payloadLength = 0L;

        private byte[] maskKey = EnvironmentInfo.v;

        private byte[] payload = EnvironmentInfo.v;

        /// <summary>
        /// Continuation frames belonging to this message, in arrival or creation order; each is
        /// itself a WebSocketFrame.
        /// </summary>
        private ItemList fragments = new ItemList();

        private int version = 13;

        public WebSocketFrame() {
        }

        public WebSocketFrame(int version, int opcode, bool mask, byte[] data, int offset, int length, int maxFragment) {
            this.version = version;
            this.opcode = opcode;
            if (this.version == 0) {
                payload = StringHelper.yV(data, offset, length);
            } else {
                // A non-positive maxFragment means no splitting. With length 10 and maxFragment 4,
                // this frame carries 4 bytes, the loop below adds continuation frames of 4 and 2
                // bytes, the last one is marked final, and this frame's final stays false.
                int size = maxFragment > 0 ? Math.Min(length, maxFragment) : length;
                payload = StringHelper.yV(data, offset, size);
                payloadLength = size;
                offset += size;
                length -= size;
                masked = mask;
                if (masked) {
                    maskKey = ArrayUtil.bp(4);
                }

                // Continuation frames built by the loop have opcode 0, so they skip this block and
                // add no fragments of their own; each already receives a size no larger than
                // maxFragment.
                if (this.opcode != 0) {
                    this.final = length <= 0;
                    WebSocketFrame last = null;
                    while (length > 0) {
                        size = maxFragment > 0 ? Math.Min(length, maxFragment) : length;
                        last = new WebSocketFrame(this.version, 0, masked, data, offset, size, maxFragment);
                        fragments.Add(last);
                        offset += size;
                        length -= size;
                    }

                    if (last != null) {
                        last.final = true;
                    }
                }
            }
        }

        public void Reset() {
            state = 0;
            final = false;
            rsv1 = false;
            rsv2 = false;
            rsv3 = false;
            opcode = 0;
            masked = false;
            payloadLength = 0L;
            maskKey = EnvironmentInfo.v;
            payload = EnvironmentInfo.v;
            fragments.Clear();
        }

        public void ClearLastPayload() {
            payload = EnvironmentInfo.v;
            // Only the newest fragment is cleared, recursing down through its own newest fragment.
            if (GetFragmentCount() > 0) {
                GetFragment(GetFragmentCount() - 1).ClearLastPayload();
            }
        }

        public void SetFinalFlag(bool value) {
            // When fragments exist, the flag goes on the last continuation frame, since that frame
            // ends the message.
            if (fragments.Count > 0) {
                ((WebSocketFrame)fragments[fragments.Count - 1]).final = value;
            } else {
                final = value;
            }
        }

        public bool HasFullPayload() {
            if (IsParsed()) {
                return true;
            }

            // In state 5 the leading frame itself is done, so data counts as available if this
            // frame carried bytes or the newest fragment has its payload.
            if (state == 5) {
                if (payload != null && payload.Length > 0) {
                    return true;
                }

                if (GetFragmentCount() > 0) {
                    return GetFragment(GetFragmentCount() - 1).HasFullPayload();
                }
            }

            return false;
        }

        public bool IsParsed() {
            return state == 6;
        }

        public bool GetRsv1() {
            return rsv1;
        }

        public void SetRsv1(bool value) {
            rsv1 = value;
        }

        public int GetOpcode() {
            return opcode;
        }

        public int GetFragmentCount() {
            return fragments.Count;
        }

        public WebSocketFrame GetFragment(int index) {
            return (WebSocketFrame)fragments[index];
        }

        /// <summary>
        /// Joins this payload with every fragment's full payload, depth-first, giving the message
        /// body in order.
        /// </summary>
        public byte[] GetAllPayload() {
            ByteBuffer buffer = new ByteBuffer();
            buffer.Append(payload);
            for (int i = 0; i < fragments.Count; i++) {
                buffer.Append(((WebSocketFrame)fragments[i]).GetAllPayload());
            }

            return buffer.ToArray();
        }

        /// <summary>
        /// Unlike GetAllPayload, this adds only the newest fragment, so payloads of earlier
        /// fragments are left out.
        /// </summary>
        public byte[] GetPayloadChain() {
            ByteBuffer buffer = new ByteBuffer();
            buffer.Append(payload);
            if (GetFragmentCount() > 0) {
                buffer.Append(GetFragment(GetFragmentCount() - 1).GetAllPayload());
            }

            return buffer.ToArray();
        }

        private byte[] ToLegacyBytes() {
            // In the old framing a close frame is the two bytes 255 and 0; any other frame is byte
            // 0, the payload, then byte 255.
            if (opcode == 8) {
                byte[] closing = new byte[2];
                closing[0] = 255;
                return closing;
            }

            ByteBuffer buffer = new ByteBuffer();
            buffer.AppendByte(0);
            buffer.Append(payload);
            buffer.AppendByte(255);
            return buffer.ToArray();
        }

        public byte[] ToWireBytes() {
            if (version == 0) {
                return ToLegacyBytes();
            }

            ByteBuffer buffer = new ByteBuffer();
            byte header = 0;
            if (final) {
                header |= 128;
            }

            if (rsv1) {
                header |= 64;
            }

            if (rsv2) {
                header |= 32;
            }

            if (rsv3) {
                header |= 16;
            }

            header |= (byte)(opcode & 15);
            buffer.AppendByte(header);
            header = 0;
            byte[] extendedLength = null;
            if (masked) {
                header |= 128;
            }

            // Length encoding: 100 fits in the second byte; 200 writes 126 plus a 2-byte extended
            // length; 70000 writes 127 plus an 8-byte extended length.
            if (payloadLength > 65535L) {
                header |= 127;
                extendedLength = new byte[8];
                WriteBigEndian(payloadLength, extendedLength, 0, 8);
            } else if (payloadLength >= 126L) {
                header |= 126;
                extendedLength = new byte[2];
                WriteBigEndian(payloadLength, extendedLength, 0, 2);
            } else {
                header |= (byte)(payloadLength & 127L);
            }

            buffer.AppendByte(header);
            if (extendedLength != null) {
                buffer.Append(extendedLength);
            }

            // The mask is XORed into the payload array in place, so after this call the field
            // holds the masked bytes.
            if (masked) {
                buffer.Append(maskKey);
                for (int i = 0; i < payload.Length; i++) {
                    payload[i] ^= maskKey[i % 4];
                }
            }

            buffer.Append(payload);
            return buffer.ToArray();
        }

        private int ParseLegacy(byte[] data, int offset) {
            if (state == 0) {
                // Whenever a step lacks bytes it returns the offset reached and keeps its state,
                // so the next call resumes at the same step.
                if (data.Length - offset < 1) {
                    return offset;
                }

                byte first = data[offset++];
                // Only two lead bytes are accepted: 0 opens a text frame ended by 255 (final), and
                // 255 opens a length-prefixed frame.
                final = !IsBitSet(first, 7);
                if ((final && first != 0) || (!final && first != 255)) {
                    throw new ArchiveException(4003, "Invalid data packet.");
                }

                opcode = 1;
                masked = false;
                state = final ? 4 : 2;
            }

            if (state == 2) {
                if (data.Length - offset < 1) {
                    return offset;
                }

                byte current;
                payloadLength = 0L;
                {
                    int position = offset;
                    do {
                        if (position >= data.Length) {
                            return offset;
                        }

                        current = data[position++];
                        // The length is base-128, with the high bit marking that another byte
                        // follows: bytes 129 then 5 give 1*128+5 = 133. If the data ends
                        // mid-length, the original offset is returned and the whole length is
                        // reread on the next call.
                        payloadLength = payloadLength * 128L + (current & 127);
                        if (payloadLength > int.MaxValue) {
                            throw new ArchiveException(4003, "Invalid data packet.");
                        }
                    } while (IsBitSet(current, 7));
                    offset = position;
                }

                // A zero length marks a closing frame, which has no payload and completes at once.
                opcode = payloadLength == 0L ? 8 : opcode;
                state = opcode == 8 ? 6 : 4;
            }

            if (state == 4) {
                if (!final) {
                    if (data.Length - offset < payloadLength) {
                        return offset;
                    }

                    payload = StringHelper.yV(data, offset, (int)payloadLength);
                    offset += (int)payloadLength;
                    state = 6;
                } else {
                    // Delimited text may span calls. Bytes are appended to the payload gathered so
                    // far until a 255 byte, which is consumed but not kept.
                    ByteBuffer buffer = new ByteBuffer();
                    buffer.Append(payload);
                    while (offset < data.Length && state == 4) {
                        if ((data[offset] & 255) == 255) {
                            state = 6;
                        } else {
                            buffer.AppendByte(data[offset]);
                        }

                        offset++;
                    }

                    payload = buffer.ToArray();
                    payloadLength = buffer.Length();
                }
            }

            return offset;
        }

        public int ParseBytes(byte[] data, int offset) {
            // Null or empty data returns 0 rather than the given offset.
            if (data == null || data.Length <= 0) {
                return 0;
            }

            if (version == 0) {
                return ParseLegacy(data, offset);
            }

            if (state == 0) {
                if (data.Length - offset < 1) {
                    return offset;
                }

                byte first = data[offset++];
                final = IsBitSet(first, 7);
                rsv1 = IsBitSet(first, 6);
                rsv2 = IsBitSet(first, 5);
                rsv3 = IsBitSet(first, 4);
                opcode = first & 15;
                state = 1;
            }

            if (state == 1) {
                if (data.Length - offset < 1) {
                    return offset;
                }

                byte second = data[offset++];
                masked = IsBitSet(second, 7);
                payloadLength = second & 127;
                state = 2;
            }

            if (state == 2) {
                if (payloadLength >= 126L) {
                    // A second-byte length of 126 means a 2-byte extended length and 127 an 8-byte
                    // one. Values outside 0 to int.MaxValue are rejected.
                    int size = payloadLength >= 127L ? 8 : 2;
                    if (data.Length - offset < size) {
                        return offset;
                    }

                    payloadLength = ReadBigEndian(data, offset, size);
                    if (payloadLength < 0L || payloadLength > int.MaxValue) {
                        throw new ArchiveException(4003, "Invalid data packet.");
                    }

                    offset += size;
                }

                state = masked ? 3 : 4;
            }

            if (state == 3) {
                if (data.Length - offset < 4) {
                    return offset;
                }

                maskKey = StringHelper.yV(data, offset, 4);
                offset += 4;
                state = 4;
            }

            if (state == 4) {
                // The whole payload must be present before any of it is taken; a partial payload
                // leaves the offset at its start.
                if (data.Length - offset < payloadLength) {
                    return offset;
                }

                payload = StringHelper.yV(data, offset, (int)payloadLength);
                offset += (int)payloadLength;
                if (masked) {
                    for (int i = 0; i < payload.Length; i++) {
                        payload[i] ^= maskKey[i % 4];
                    }
                }

                // A non-final frame with a nonzero opcode opens a fragmented message, so parsing
                // continues into continuation frames. A final frame, or a continuation frame
                // itself, completes here.
                state = !final && opcode != 0 ? 5 : 6;
            }

            if (state == 5) {
                WebSocketFrame fragment;
                // A new fragment is started when none exists or the newest one is complete;
                // otherwise the partly parsed one is resumed.
                if (fragments.Count <= 0) {
                    fragment = new WebSocketFrame();
                    fragments.Add(fragment);
                } else {
                    fragment = (WebSocketFrame)fragments[fragments.Count - 1];
                    if (fragment.IsParsed()) {
                        fragment = new WebSocketFrame();
                        fragments.Add(fragment);
                    }
                }

                offset = fragment.ParseBytes(data, offset);
                // The message completes only with a final fragment. A finished non-final fragment
                // keeps state 5, so the next call starts another fragment.
                if (fragment.IsParsed() && fragment.final) {
                    state = 6;
                } else {
                    return offset;
                }
            }

            return offset;
        }

        public static string CloseStatusText(int code) {
            switch (code) {
            case 1000:
                return "Normal Closure";
            case 1001:
                return "Going Away";
            case 1002:
                return "Protocol Error";
            case 1003:
                return "Unsupported Data";
            case 1005:
                return "No Status Received";
            case 1006:
                return "Abnormal Closure";
            case 1007:
                return "Invalid Frame Payload Data";
            case 1008:
                return "Policy Violation";
            case 1009:
                return "Message Too Big";
            case 1010:
                return "Mandatory Extension Missing";
            case 1011:
                return "Internal Server Error";
            case 1015:
                return "TLS Handshake Error";
            default:
                return "";
            }
        }

        /// <summary>
        /// The payload is the 2-byte status code followed by the reason bytes; maxFragment -1 keeps
        /// it in a single frame.
        /// </summary>
        public static WebSocketFrame CreateCloseFrame(int version, int code, string reason, bool mask) {
            ByteBuffer buffer = new ByteBuffer();
            byte[] codeBytes = new byte[2];
            WriteBigEndian(code, codeBytes, 0, codeBytes.Length);
            buffer.Append(codeBytes);
            buffer.Append(StringHelper.wC(reason));
            return new WebSocketFrame(version, 8, mask, buffer.ToArray(), 0, buffer.Length(), -1);
        }

        public static void WriteBigEndian(long value, byte[] buffer, int offset, int count) {
            StringHelper.d(value, buffer, offset, count);
        }

        public static long ReadBigEndian(byte[] buffer, int offset, int count) {
            return StringHelper.yc(buffer, offset, count);
        }

        private static bool IsBitSet(byte value, int bit) {
            // Bits count from 0 at the least significant end, so bit 7 tests the value 128.
            return (value & 1 << bit) != 0;
        }

        /// <summary>
        /// Reports whether count bytes at offset come back unchanged after passing through
        /// StringHelper.yP and then wC.
        /// </summary>
        public static bool IsMaskValid(byte[] data, int offset, int count) {
            byte[] roundTrip = StringHelper.wC(StringHelper.yP(data, offset, count));
            return ByteBuffer.RangeEquals(data, offset, roundTrip, 0, count);
        }
	}
}
