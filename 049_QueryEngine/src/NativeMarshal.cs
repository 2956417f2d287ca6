/*
 * Moves values between managed objects and raw unmanaged buffers. Writers take a destination
 * IntPtr and usually an offset, and store integers, floats, pointers, structures or encoded
 * strings there. Most writers report the outcome as a DiagnosticRecord: null means success, and a
 * record from ErrorCatalog describes a failure or truncation. Readers mirror this: ReadBytesCore
 * works out a byte count from a length and an encoding code and copies that many bytes, and
 * ReadStringWithLength decodes them. One integer code, resolved by GetEncodingByCode, picks the
 * text encoding throughout, with negative values reserved for fixed encodings. Many
 * record-returning methods catch exceptions and return records, while the raw pointer helpers do
 * no checking at all.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Security;
using System.Linq;
using ZenraRa;

namespace QueryEngine
{
    internal static partial class NativeMarshal
    {
        // Methods
        public unsafe static void CopyMemory(byte* destination, byte* source, int count)
        {
            // Copies count bytes forward, eight at a time through long pointers and then the rest
            // one byte at a time: for count 19 the first loop moves 16 bytes and the second moves
            // 3. A null source copies nothing, and destination is used unchecked.
            if (source != null)
            {
                int remainder = count % 8;
                byte* end = source + count;
                // wordEnd marks where whole 8-byte words stop, so the long loop never reads past
                // source + count.
                byte* wordEnd = end - remainder;
                long* sourceWords = (long*)source;
                long* destinationWords = (long*)destination;
                while (sourceWords < wordEnd)
                {
                    destinationWords[0] = sourceWords[0];
                    sourceWords += 1;
                    destinationWords += 1;
                }
                byte* sourceBytes = (byte*)sourceWords;
                byte* destinationBytes = (byte*)destinationWords;
                while (sourceBytes < end)
                {
                    destinationBytes[0] = sourceBytes[0];
                    sourceBytes += 1;
                    destinationBytes += 1;
                }
            }
        }

        /// <summary>
        /// Pins data and copies all of its bytes to destination + offset, so data.Length bytes must
        /// be writable from that point.
        /// </summary>
        public unsafe static void CopyToNative(byte[] data, IntPtr destination, int offset)
        {
            fixed (byte* source = data)
            {
                byte* target = (byte*)destination.ToPointer();
                target += offset;
                CopyMemory(target, source, data.Length);
            }
        }

        /// <summary>
        /// Encodes text into buffer, keeping one byte of bufferLength for a NUL terminator. It
        /// returns the full encoded length even when only part fits, and hands back the bytes that
        /// did not fit through overflow. A null text returns -1 and leaves overflow null.
        /// </summary>
        public unsafe static int EncodeStringToNative(string text, IntPtr buffer, int bufferLength, int codePage, out byte[] overflow)
        {
            overflow = null;
            if (text != null)
            {
                // Negative codes are clamped to 0, so the sentinel encodings in GetEncodingByCode
                // are never chosen through this path.
                Encoding encoding = GetEncodingByCode(Math.Max(0, codePage));
                int length = text.Length;
                int available = bufferLength - 1;
                fixed (char* str = text)
                {
                    char* chPtr = str;
                    byte* chars = (byte*)buffer.ToPointer();
                    Encoder encoder = encoding.GetEncoder();

                    int charsUsed;
                    int bytesUsed;
                    bool completed;

                    // With bufferLength 1 or less there is no room for encoded bytes, so the
                    // conversion is skipped and the whole string becomes pending.
                    if (available > 0)
                    {
                        encoder.Convert(chPtr, length, chars, available, false, out charsUsed, out bytesUsed, out completed);
                    }
                    else
                    {
                        charsUsed = 0;
                        bytesUsed = 0;
                        completed = false;
                    }

                    int total = bytesUsed;
                    // Trace with a single-byte encoding, bufferLength 10 and 12 characters:
                    // Convert fills 9 bytes and stops, and the last 3 characters encode to 3
                    // pending bytes. fill is 0, so all 3 become overflow, a NUL lands at byte 9,
                    // and the method returns 12.
                    if (!completed)
                    {
                        chPtr += charsUsed;
                        int remaining = length - charsUsed;
                        int byteCount = encoding.GetByteCount(chPtr, remaining);
                        byte[] pending = new byte[byteCount];
                        fixed (byte* pendingPtr = pending)
                        {
                            if (byteCount > 0)
                            {
                                encoder.GetBytes(chPtr, remaining, pendingPtr, byteCount, true);
                            }
                            // fill is the room Convert left unused when the next character's bytes
                            // did not all fit. That many pending bytes are copied in, so a
                            // multi-byte character can be split between buffer and overflow: a
                            // 3-byte character with 1 byte of room puts 1 byte in the buffer and 2
                            // in overflow.
                            int fill = available - bytesUsed;
                            if (fill > 0)
                            {
                                CopyMemory(chars + bytesUsed, pendingPtr, fill);
                                overflow = new byte[byteCount - fill];
                                fixed (byte* overflowPtr = overflow)
                                {
                                    CopyMemory(overflowPtr, pendingPtr + fill, byteCount - fill);
                                }
                            }
                            else
                            {
                                fill = 0;
                                overflow = pending;
                            }
                            bytesUsed += fill;
                        }
                        // total counts every pending byte whether or not it fit, so the result can
                        // exceed bufferLength.
                        total += byteCount;
                    }
                    // The terminator goes right after the bytes placed in the buffer. With
                    // bufferLength 0, nothing at all is written.
                    if (bytesUsed < bufferLength)
                    {
                        chars[bytesUsed] = 0;
                    }
                    return total;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns -1 for null text; otherwise the count and any overflow come from
        /// OdbcEncoding.WriteUCS4.
        /// </summary>
        public static int WriteUcs4String(string text, IntPtr buffer, int bufferLength, out byte[] overflow)
        {
            overflow = null;
            if (text != null)
            {
                return OdbcEncoding.WriteUCS4(text, buffer, bufferLength, out overflow);
            }
            return -1;
        }

        /// <summary>
        /// Returns -1 for null text; otherwise the count and any overflow come from
        /// OdbcEncoding.WriteUTF8.
        /// </summary>
        public static int WriteUtf8String(string text, IntPtr buffer, int bufferLength, out byte[] overflow)
        {
            overflow = null;
            if (text != null)
            {
                return OdbcEncoding.WriteUTF8(text, buffer, bufferLength, out overflow);
            }
            return -1;
        }

        public static DiagnosticRecord WriteInt32(int value, IntPtr buffer)
        {
            return TryWriteInt32(value, buffer, 0);
        }

        /// <summary>
        /// Stores value as four little-endian bytes written one at a time, so the layout does not
        /// depend on host byte order and the address need not be aligned: 0x11223344 becomes 44 33
        /// 22 11. Returns null on success and MemoryWriteError if the write throws.
        /// </summary>
        public unsafe static DiagnosticRecord TryWriteInt32(int value, IntPtr buffer, int offset)
        {
            try
            {
                byte* numPtr = (byte*)buffer.ToPointer();
                numPtr += offset;
                numPtr[0] = (byte)value;
                numPtr++;
                numPtr[0] = (byte)(value >> 8);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x10);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x18);
                return null;
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
        }

        /// <summary>
        /// Same four-byte little-endian layout as TryWriteInt32, for an unsigned value.
        /// </summary>
        public unsafe static DiagnosticRecord TryWriteUInt32(uint value, IntPtr buffer, int offset)
        {
            try
            {
                byte* numPtr = (byte*)buffer.ToPointer();
                numPtr += offset;
                numPtr[0] = (byte)value;
                numPtr++;
                numPtr[0] = (byte)(value >> 8);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x10);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x18);
                return null;
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
        }

        /// <summary>
        /// Stores the float through a typed pointer, so unlike the byte-by-byte integer writers it
        /// uses the host's byte order.
        /// </summary>
        public unsafe static DiagnosticRecord TryWriteSingle(float value, IntPtr buffer, int offset)
        {
            try
            {
                byte* numPtr = (byte*)buffer.ToPointer();
                numPtr += offset;
                *((float*)numPtr) = value;
                return null;
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
        }

        /// <summary>
        /// Stores the double through a typed pointer, in host byte order.
        /// </summary>
        public unsafe static DiagnosticRecord TryWriteDouble(double value, IntPtr buffer, int offset)
        {
            try
            {
                byte* numPtr = (byte*)buffer.ToPointer();
                numPtr += offset;
                *((double*)numPtr) = value;
                return null;
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
        }

        public static DiagnosticRecord WriteInt16(short value, IntPtr buffer)
        {
            return TryWriteInt16(value, buffer, 0);
        }

        /// <summary>
        /// Writes through a ushort pointer in host byte order. The cast keeps the bit pattern, so
        /// -1 is stored as FF FF.
        /// </summary>
        public unsafe static DiagnosticRecord TryWriteInt16(short value, IntPtr buffer, int offset)
        {
            try
            {
                byte* numPtr = (byte*)buffer.ToPointer();
                numPtr += offset;
                ((ushort*)numPtr)[0] = (ushort)value;
                return null;
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
        }

        /// <summary>
        /// Has no try block, so nothing turns a failing write into a DiagnosticRecord; offset is
        /// applied to the raw pointer.
        /// </summary>
        public unsafe static void WriteInt16Unchecked(short value, byte* buffer, int offset)
        {
            buffer += offset;
            ((ushort*)buffer)[0] = (ushort)value;
        }

        public unsafe static DiagnosticRecord TryWriteUInt16(ushort value, IntPtr buffer, int offset)
        {
            try
            {
                byte* numPtr = (byte*)buffer.ToPointer();
                numPtr += offset;
                ((ushort*)numPtr)[0] = value;
                return null;
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
        }

        public unsafe static DiagnosticRecord TryWriteByte(byte value, IntPtr buffer, int offset)
        {
            try
            {
                byte* numPtr = (byte*)buffer.ToPointer();
                numPtr += offset;
                numPtr[0] = value;
                return null;
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
        }

        /// <summary>
        /// Eight-byte little-endian counterpart of TryWriteInt32: 0x0102030405060708 is written as
        /// 08 07 06 05 04 03 02 01.
        /// </summary>
        public unsafe static DiagnosticRecord TryWriteInt64(long value, IntPtr buffer, int offset)
        {
            try
            {
                byte* numPtr = (byte*)buffer.ToPointer();
                numPtr += offset;
                numPtr[0] = (byte)value;
                numPtr++;
                numPtr[0] = (byte)(value >> 8);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x10);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x18);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x20);
                numPtr++;
                numPtr[0] = (byte)(value >> 40);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x30);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x38);
                return null;
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
        }

        /// <summary>
        /// Unsigned counterpart using the same eight-byte little-endian layout.
        /// </summary>
        public unsafe static DiagnosticRecord TryWriteUInt64(ulong value, IntPtr buffer, int offset)
        {
            try
            {
                byte* numPtr = (byte*)buffer.ToPointer();
                numPtr += offset;
                numPtr[0] = (byte)value;
                numPtr++;
                numPtr[0] = (byte)(value >> 8);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x10);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x18);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x20);
                numPtr++;
                numPtr[0] = (byte)(value >> 40);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x30);
                numPtr++;
                numPtr[0] = (byte)(value >> 0x38);
                return null;
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
        }

        /// <summary>
        /// Treats handlePtr as a GCHandle converted to IntPtr and returns the object it refers to.
        /// A zero pointer returns null before FromIntPtr runs. An InvalidOperationException from
        /// the conversion or from reading Target also gives null, and other exceptions propagate.
        /// </summary>
        public static object ResolveHandle(IntPtr handlePtr)
        {
            if (handlePtr == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                GCHandle handle = GCHandle.FromIntPtr(handlePtr);
                return handle.Target;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public static long PointerToInt64(IntPtr ptr)
        {
            return ((ptr == IntPtr.Zero) ? 0L : ptr.ToInt64());
        }

        /// <summary>
        /// In a 64-bit process, ToInt32 throws OverflowException for values outside the Int32
        /// range, and that exception is not caught here.
        /// </summary>
        public static int PointerToInt32(IntPtr ptr)
        {
            return ((ptr == IntPtr.Zero) ? 0 : ptr.ToInt32());
        }

        /// <summary>
        /// Formats the pointer as a decimal string and parses it back as Int16. Values outside
        /// -32768 to 32767, such as 40000, fail to parse and give 0, the same as a zero pointer.
        /// </summary>
        public static short PointerToInt16(IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                string s = ptr.ToString();
                try
                {
                    short retVal = Convert.ToInt16(s);

                    return retVal;
                }
                catch
                {
                }
            }
            return 0;
        }

        /// <summary>
        /// Maps an encoding code to an Encoding: -1 is UTF-16 little-endian, -2 UTF-32, -3 ASCII
        /// and -4 UTF-8. Any other value is treated as a code page and passed to
        /// Encoding.GetEncoding, which throws for one it does not know.
        /// </summary>
        public static Encoding GetEncodingByCode(int code)
        {
            if (code == -1)
            {
                return Encoding.Unicode;
            }
            if (code == -2)
            {
                return Encoding.UTF32;
            }
            if (code == -4)
            {
                return Encoding.UTF8;
            }
            if (code == -3)
            {
                return Encoding.ASCII;
            }
            return Encoding.GetEncoding(code);
        }

        /// <summary>
        /// Writes a BindingEntry's payload into buffer according to its ValueKind, recording the
        /// size through lengthPtr for the integer kinds. A null entry gives MemoryWriteError and an
        /// unknown kind gives UnknownType. Any exception, such as a payload Convert cannot turn
        /// into the integer type, gives GeneralError carrying the exception message.
        /// </summary>
        public static DiagnosticRecord WriteValue(BindingEntry entry, IntPtr buffer, int bufferLength, IntPtr lengthPtr, System.Type targetType, int code)
        {
            if (entry != null)
            {
                // Only String and Char may go on with a zero buffer; every other kind returns
                // NullMemoryError converted to a warning.
                if ((entry.Owner() != ValueKind.String) && (entry.Owner() != ValueKind.Char))
                {
                    if (buffer == IntPtr.Zero)
                    {
                        return ErrorCatalog.ToWarning(ErrorCatalog.NullMemoryError);
                    }
                }
                try
                {
                    switch (entry.Owner())
                    {
                        case ValueKind.Int16:
                            {
                                // The size is written as a 16-bit value, 2 here and 4 for Int32,
                                // and it is skipped when lengthPtr is zero.
                                if (lengthPtr != IntPtr.Zero)
                                {
                                    TryWriteInt16(2, lengthPtr, 0);
                                }
                                DiagnosticRecord retVal = WriteInt16(System.Convert.ToInt16(entry.Payload()), buffer);

                                return retVal;
                            }
                        case ValueKind.Int32:
                            {
                                if (lengthPtr != IntPtr.Zero)
                                {
                                    TryWriteInt16(4, lengthPtr, 0);
                                }
                                DiagnosticRecord retVal = WriteInt32(System.Convert.ToInt32(entry.Payload()), buffer);

                                return retVal;
                            }
                        case ValueKind.String:
                            {
                                DiagnosticRecord retVal = WriteStringValue(entry.Payload() as string, buffer, bufferLength, lengthPtr, targetType, true, code);

                                return retVal;
                            }
                        case ValueKind.Char:
                            {
                                string text = entry.Payload() as string;
                                // A Char payload must be a string of at most one character. A null
                                // value, a non-string payload or a longer string returns
                                // MemoryWriteError before anything is written.
                                if ((text == null) || (text.Length > 1))
                                {
                                    return ErrorCatalog.MemoryWriteError;
                                }
                                DiagnosticRecord retVal = WriteStringValue(text, buffer, bufferLength, lengthPtr, targetType, true, code);

                                return retVal;
                            }
                        case ValueKind.Pointer:
                            {
                                DiagnosticRecord retVal = WritePointer((IntPtr)entry.Payload(), buffer);

                                return retVal;
                            }
                        default:
                            {
                                return ErrorCatalog.UnknownType;
                            }
                    }
                }
                catch (Exception exception)
                {
                    return ErrorCatalog.GeneralError.WithMessage(exception.Message);
                }
            }
            return ErrorCatalog.MemoryWriteError;
        }

        /// <summary>
        /// Writes value as a pointer-sized integer, sign-extended in a 64-bit process, so -1
        /// becomes eight FF bytes there and four in a 32-bit process. There is no check or
        /// exception handling.
        /// </summary>
        public unsafe static void WriteIntNative(int value, byte* buffer, int offset)
        {
            if (sizeof(IntPtr) == 8)
            {
                *(((long*)(buffer + offset))) = value;
            }
            else
            {
                *(((int*)(buffer + offset))) = value;
            }
        }

        /// <summary>
        /// A zero buffer returns null without writing, the same result as success. In a 32-bit
        /// process only the low 32 bits are kept, so 0x100000005 is stored as 5. A throwing write
        /// returns GeneralError rather than MemoryWriteError.
        /// </summary>
        public unsafe static DiagnosticRecord WriteNativeLong(long value, IntPtr buffer, int offset)
        {
            if (buffer != IntPtr.Zero)
            {
                try
                {
                    byte* numPtr = (byte*)buffer;
                    numPtr += offset;
                    if (sizeof(IntPtr) == 8)
                    {
                        *(((long*)numPtr)) = value;
                    }
                    else
                    {
                        *(((int*)numPtr)) = (int)value;
                    }
                    return null;
                }
                catch
                {
                    return ErrorCatalog.GeneralError;
                }
            }
            return null;
        }

        /// <summary>
        /// Marshals value into a temporary unmanaged block, reads that block back as bytes, then
        /// copies them one by one to buffer + offset. The temporary block is freed in finally on
        /// every path, and any exception becomes MemoryWriteError.
        /// </summary>
        public static DiagnosticRecord WriteStructure<T>(T value, IntPtr buffer, int offset) where T : struct
        {
            DiagnosticRecord retVal = null;
            int cb = Marshal.SizeOf(value);
            IntPtr ptr = (cb <= 0) ? IntPtr.Zero : Marshal.AllocHGlobal(cb);
            try
            {
                Marshal.StructureToPtr(value, ptr, false);
                byte[] rgb = null;
                // Code -3 sends ReadBytesCore down its default branch, where cb is used directly
                // as the byte count.
                if ((retVal = ReadBytes(ptr, cb, out rgb, -3)) != null)
                {
                    return retVal;
                }
                if (rgb == null)
                {
                    return ErrorCatalog.MemoryWriteError;
                }
                for (int i = 0; i < rgb.Length; i++)
                {
                    Marshal.WriteByte(buffer, offset + i, rgb[i]);
                }
                return null;
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }
        }

        /// <summary>
        /// Copies all of data to buffer + offset, then stores data.Length as an Int32 at lengthPtr
        /// + lengthOffset. The copy happens before lengthPtr is checked, so a zero lengthPtr still
        /// leaves the data written but returns NullLengthIndicator. An exception in either step
        /// returns MemoryWriteError.
        /// </summary>
        public static DiagnosticRecord WriteBytesAndLength(byte[] data, IntPtr buffer, int offset, int bufferLength, IntPtr lengthPtr, int lengthOffset)
        {
            try
            {
                CopyToNative(data, buffer, offset);
                if (lengthPtr == IntPtr.Zero)
                {
                    return ErrorCatalog.NullLengthIndicator;
                }
                Marshal.WriteInt32(lengthPtr, lengthOffset, data.Length);
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
            return null;
        }

        /// <summary>
        /// Picks the writer for the encoding code and keeps its count and overflow: -1, -2 and -4
        /// use the fixed Unicode writers, and any other code goes through EncodeStringToNative.
        /// </summary>
        public static DiagnosticRecord WriteStringByCode(string text, IntPtr buffer, int bufferLength, IntPtr lengthPtr, int code)
        {
            byte[] overflow = null;
            int written;
            try
            {
                if (code == -1)
                {
                    written = WriteUcs2String(text, buffer, bufferLength, out overflow);
                }
                else if (code == -2)
                {
                    written = WriteUcs4String(text, buffer, bufferLength, out overflow);
                }
                else if (code == -4)
                {
                    written = WriteUtf8String(text, buffer, bufferLength, out overflow);
                }
                else
                {
                    written = EncodeStringToNative(text, buffer, bufferLength, code, out overflow);
                }
            }
            catch (Exception exception)
            {
                // An exception from any writer becomes a record with SQLSTATE HY000 and native
                // code -1, and lengthPtr is left untouched.
                return new DiagnosticRecord(-1, "HY000", exception.Message);
            }
            // The count is stored even when the text was cut, so on the code-page path the caller
            // gets the full encoded size, not the bytes that fit. On the code-page, UCS-4 and
            // UTF-8 paths a null text stores -1.
            if (lengthPtr != IntPtr.Zero)
            {
                WriteInt32(written, lengthPtr);
            }
            // A non-empty overflow returns StringTruncated, after the buffer and the length have
            // already been written.
            if ((overflow != null) && (overflow.Length > 0))
            {
                return ErrorCatalog.StringTruncated;
            }
            return null;
        }

        public static DiagnosticRecord TryWritePointer(IntPtr value, IntPtr buffer, int offset)
        {
            try
            {
                Marshal.WriteIntPtr(buffer, offset, value);
                return null;
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
        }

        public static DiagnosticRecord WritePointer(IntPtr value, IntPtr buffer)
        {
            return TryWritePointer(value, buffer, 0);
        }

        /// <summary>
        /// Writes owner.SelfHandle() into buffer as a pointer; a null owner or a failing write
        /// returns MemoryWriteError.
        /// </summary>
        public static DiagnosticRecord WriteNativeValue(DiagnosticsBase owner, IntPtr buffer)
        {
            try
            {
                Marshal.WriteIntPtr(buffer, owner.SelfHandle());
                return null;
            }
            catch
            {
                return ErrorCatalog.MemoryWriteError;
            }
        }

        public static DiagnosticRecord ReadString(IntPtr source, int length, out string value, int code)
        {
            return ReadStringAt(source, 0, length, out value, code);
        }

        /// <summary>
        /// Passing false for lengthInBytes means length counts characters for the UTF-16 and UTF-32
        /// codes, not bytes.
        /// </summary>
        public static DiagnosticRecord ReadStringAt(IntPtr source, int offset, int length, out string value, int code)
        {
            return ReadStringWithLength(source, offset, length, false, out value, code);
        }

        /// <summary>
        /// Reads the raw bytes through ReadBytesCore and decodes them with the encoding for code. A
        /// read error is returned as is with value null, and a decoding exception returns
        /// EncodingError.
        /// </summary>
        public static DiagnosticRecord ReadStringWithLength(IntPtr source, int offset, int length, bool lengthInBytes, out string value, int code)
        {
            value = null;

            byte[] bytes;
            DiagnosticRecord rval = ReadBytesCore(source, offset, length, lengthInBytes, out bytes, code);
            if (rval != null)
            {
                return rval;
            }

            try
            {
                // For UTF-16, a lone zero byte is treated as an empty string instead of being
                // decoded.
                if ((code == -1) && ((bytes.Length == 1) && (bytes[0] == 0)))
                {
                    bytes = new byte[0];
                }
                Encoding encoding = GetEncodingByCode(code);
                value = encoding.GetString(bytes);
            }
            catch
            {
                rval = ErrorCatalog.EncodingError;
            }
            return rval;
        }

        public static DiagnosticRecord ReadBytes(IntPtr source, int length, out byte[] data, int code)
        {
            return ReadBytesAt(source, 0, length, out data, code);
        }

        public static DiagnosticRecord ReadBytesAt(IntPtr source, int offset, int length, out byte[] data, int code)
        {
            return ReadBytesCore(source, offset, length, false, out data, code);
        }

        /// <summary>
        /// Turns length into a byte count for code, then copies that many bytes from source +
        /// offset into a new array. A length of -3 means the size is measured from the data in
        /// memory through OdbcEncoding instead of being supplied.
        /// </summary>
        public static DiagnosticRecord ReadBytesCore(IntPtr source, int offset, int length, bool lengthInBytes, out byte[] data, int code)
        {

            data = null;

            if (source == IntPtr.Zero)
            {
                return ErrorCatalog.NullPointerUse;
            }

            DiagnosticRecord rval = null;
            int num;
            // The offset is added as a 32- or 64-bit integer to match the process. If that
            // arithmetic throws, the exception is swallowed and the read starts at the original
            // source.
            if (offset != 0)
            {
                try
                {
                    if (IntPtr.Size == 4)
                    {
                        source = new IntPtr(source.ToInt32() + offset);
                    }
                    else
                    {
                        source = new IntPtr(source.ToInt64() + offset);
                    }
                }
                catch
                {
                }
            }

            switch (code)
            {
                case -2:
                    {
                        if (length == -3)
                        {
                            num = OdbcEncoding.GetCharCountUCS4(source) * 4;
                        }
                        else
                        {
                            // UTF-32 units are four bytes, so length 5 reads 20 bytes, or 5 bytes
                            // when lengthInBytes is true.
                            num = lengthInBytes ? length : (length * 4);
                        }
                        break;
                    }
                case -1:
                    {
                        if (length == -3)
                        {
                            num = OdbcEncoding.GetCharCountUCS2(source) * 2;
                        }
                        else
                        {
                            // UTF-16 units are two bytes, so length 5 reads 10 bytes, or 5 bytes
                            // when lengthInBytes is true.
                            num = lengthInBytes ? length : (length * 2);
                        }
                        break;
                    }
                case -4:
                    {
                        if (length == -3)
                        {
                            num = OdbcEncoding.GetCharCountUTF8(source, length);
                        }
                        else
                        {
                            // A UTF-8 length not given in bytes is passed with source to
                            // OdbcEncoding.GetCharCountUTF8, and its result becomes the byte
                            // count; the -3 case makes the same call.
                            num = lengthInBytes ? length : OdbcEncoding.GetCharCountUTF8(source, length);
                        }
                        break;
                    }
                default:
                    {
                        if (length == -3)
                        {
                            num = OdbcEncoding.GetCharCountA(source);
                        }
                        else
                        {
                            // For ASCII and code-page data the length is already a byte count;
                            // zero and negative lengths other than -3 read nothing.
                            num = (length > 0) ? length : 0;
                        }
                        break;
                    }
            }
            // If the copy fails, data keeps this zeroed array of num bytes and MemoryReadError is
            // returned.
            data = new byte[num];
            try
            {
                Marshal.Copy(source, data, 0, num);
            }
            catch
            {
                rval = ErrorCatalog.MemoryReadError;
                return rval;
            }

            return rval;
        }

        /// <summary>
        /// Copies count bytes one at a time from source + offset to destination, without checks;
        /// ReadStructure uses it to fill its temporary block.
        /// </summary>
        private unsafe static void CopyFromNative(IntPtr source, int offset, int count, IntPtr destination)
        {
            byte* current = (byte*)((void*)source) + offset;
            byte* end = current + count;
            byte* target = (byte*)((void*)destination);
            while (current < end)
            {
                target[0] = current[0];
                current += 1;
                target += 1;
            }
        }

        /// <summary>
        /// value starts as defaultValue and is replaced only after PtrToStructure succeeds, so any
        /// failure returns MemoryReadError with value still equal to defaultValue. The bytes are
        /// copied into a fresh block of Marshal.SizeOf bytes, which is freed in finally.
        /// </summary>
        public static DiagnosticRecord ReadStructure<T>(IntPtr source, int offset, out T value, T defaultValue) where T : struct
        {
            value = defaultValue;
            DiagnosticRecord retVal = null;
            IntPtr zero = IntPtr.Zero;
            try
            {
                int cb = Marshal.SizeOf(value);
                zero = Marshal.AllocHGlobal(cb);
                CopyFromNative(source, offset, cb, zero);
                value = (T)Marshal.PtrToStructure(zero, value.GetType());
            }
            catch
            {
                return ErrorCatalog.MemoryReadError;
            }
            finally
            {
                if (zero != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(zero);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Reads a pointer-sized unsigned value from source. A zero source gives 0 with a null
        /// record, and a failed read gives 0 with MemoryReadError.
        /// </summary>
        public static DiagnosticRecord ReadNativeSize(IntPtr source, out ulong value)
        {

            DiagnosticRecord retVal = null;

            value = 0;
            if (source != IntPtr.Zero)
            {
                try
                {
                    if (IntPtr.Size == 8)
                    {
                        value = (ulong)Marshal.ReadInt64(source);
                    }
                    else
                    {
                        // In a 32-bit process the Int32 is taken as unsigned before widening, so
                        // -1 reads as 4294967295, not as a sign-extended value.
                        value = (uint)Marshal.ReadInt32(source);
                    }
                }
                catch
                {
                    retVal = ErrorCatalog.MemoryReadError;
                    return retVal;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same pointer-sized read on a raw pointer, with no null check or exception handling; the
        /// 8-byte value keeps its bit pattern when cast to ulong.
        /// </summary>
        public unsafe static ulong ReadPointerSized(byte* source)
        {
            if (sizeof(IntPtr) == 8)
            {
                return (ulong)(((long)(*(((long*)source)))));
            }
            return ((ulong)(*(((uint*)source))));
        }

        /// <summary>
        /// Returns the text up to its first NUL, so "ab\0cd" becomes "ab"; null, empty and NUL-free
        /// strings come back unchanged.
        /// </summary>
        public static string TrimAtNull(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                int index = text.IndexOf('\0');
                if (index > -1)
                {
                    return text.Substring(0, index);
                }
            }
            return text;
        }
    }
}
