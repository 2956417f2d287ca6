/*
 * Moves values between managed code and raw unmanaged buffers, using ODBC-style error objects:
 * null means the operation went through, and an OdbcError such as 01004 (truncation), HY009 or one
 * of the HY000 variants reports a problem. The writers put scalars, date and time structs,
 * pointers, handles, byte arrays and encoded strings into caller memory, and often also write a
 * length indicator that is 16-bit, 32-bit or pointer-width. The readers do the reverse, driven by
 * an indicator that is either a length or one of the sentinels -1, -3 and -1003. Strings pass
 * through GetEncoding, where CP_UNICODE and CP_ASCII pick UTF-16 and ASCII and other numbers are
 * code pages. The generic struct reader and writer route through the byte reader with codepage -2,
 * so its indicator is a plain byte count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.VisualBasic;

namespace TorreDex
{
    internal static partial class OdbcMarshal
    {
        /// <summary>
        /// Code-page sentinel: GetEncoding turns it into UTF-16, and several readers and writers
        /// branch on it to handle data as two-byte code units.
        /// </summary>
        public const int CP_UNICODE = -1;
        /// <summary>
        /// Sentinel for ASCII in GetEncoding; passing -2 to ReadMemory also keeps its indicator as
        /// a raw byte count, which the struct helpers rely on.
        /// </summary>
        public const int CP_ASCII = -2;
        #region CopyMemory
        /// <summary>
        /// Copies forward, eight bytes at a time while a whole word remains, then one byte at a
        /// time for the tail. A null source returns without writing. The caller must supply a
        /// destination with room for bytes bytes.
        /// </summary>
        public static unsafe void CopyMemory(byte* destination, byte* source, int bytes)
        {
            if (source == null)
            {
                return;
            }
            // For bytes = 13: remain = 5 and pRemainEnd = source + 8, so one long is copied and
            // then 5 single bytes.
            int remain = bytes % sizeof(long);

            byte* endPoint = source + bytes;

            byte* pRemainEnd = endPoint - remain;

            long* psource = (long*)source, pdest = (long*)destination;

            while (psource < pRemainEnd)
            {
                *pdest++ = *psource++;
            }

            // The word loop advanced both pointers in step, so the byte loop resumes at the same
            // position in source and destination.
            byte* rsource = (byte*)psource, rdest = (byte*)pdest;

            while (rsource < endPoint)
            {
                *rdest++ = *rsource++;
            }
        }
        #endregion
        /// <summary>
        /// Pins the array so the garbage collector cannot move it during the copy, then copies
        /// every element to targetPtr + offset. The target needs binary.Length free bytes from
        /// offset.
        /// </summary>
        public static unsafe void WriteBinary(byte[] binary, IntPtr targetPtr, int offset)
        {
            fixed (byte* valPtr = binary)
            {
                byte* targetPtr_ = (byte*)targetPtr.ToPointer();
                targetPtr_ += offset;
                CopyMemory(targetPtr_, valPtr, binary.Length);
            }
        }
        /// <summary>
        /// Encodes str into at most maximumBytes bytes at targetPtr and keeps the last byte for a
        /// NUL. It returns the byte count of the whole encoded string, not the count written, so a
        /// result of maximumBytes or more means the text was cut. Bytes that did not fit come back
        /// in remained, which stays null when everything fit. A null str returns -1 and writes
        /// nothing.
        /// </summary>
        public static unsafe int WriteAnsiString(string str, IntPtr targetPtr, int maximumBytes, int codepage, out byte[] remained)
        {
            remained = null;
            if (str == null)
            {
                return -1;
            }
            // Negative code pages, CP_ASCII included, are clamped to 0 here, so they go to
            // Encoding.GetEncoding(0) rather than to the sentinel branches of GetEncoding.
            Encoding encoding = GetEncoding(Math.Max(0, codepage));
            int chars = str.Length;
            // One byte is held back for the terminator. With maximumBytes of 0 or 1, nothing is
            // encoded into the target by Convert.
            int maximumBytes_with_leading_nul = maximumBytes - 1;
            int usedBytes;
            int charsUsed, byteUsed;
            bool completed;
            fixed (char* pchars = str)
            {
                char* pchars_ = pchars;
                byte* targetPtr_ = (byte*)targetPtr.ToPointer();
                Encoder enc = encoding.GetEncoder();
                if (maximumBytes_with_leading_nul > 0)
                {
                    // flush is false, so the encoder keeps any pending state for the GetBytes call
                    // below. Convert writes only whole characters that fit, and it reports
                    // completed = false when characters remain.
                    enc.Convert(pchars_, chars, targetPtr_, maximumBytes_with_leading_nul, false, out charsUsed, out byteUsed, out completed);
                }
                else
                {
                    charsUsed = 0;
                    byteUsed = 0;
                    completed = false;
                }

                usedBytes = byteUsed;
                // Example with a single-byte encoding, maximumBytes = 6 and an 8-character string:
                // Convert writes 5 bytes and 3 characters remain. Then byteCnt2 = 3 and
                // canStoreBytes = 0, so remained holds 3 bytes. The NUL goes at index 5 and the
                // method returns 8.
                if (!completed)
                {
                    pchars_ += charsUsed;
                    int remainChars = chars - charsUsed;
                    // The remaining characters are encoded in full, so their byte count can be
                    // added to the return value and the overflow handed back to the caller.
                    int byteCnt2 = encoding.GetByteCount(pchars_, remainChars);
                    byte[] remained2 = new byte[byteCnt2];
                    fixed (byte* prt2 = remained2)
                    {
                        if (byteCnt2 > 0)
                        {
                            enc.GetBytes(pchars_, remainChars, prt2, byteCnt2, true);
                        }
                        // Space is left over when the next character needed more bytes than were
                        // free. The gap is then filled with the leading bytes of that character,
                        // which splits it, and its other bytes go into remained.
                        int canStoreBytes = maximumBytes_with_leading_nul - byteUsed;
                        if (canStoreBytes > 0)
                        {
                            CopyMemory(targetPtr_ + byteUsed, prt2, canStoreBytes);
                            remained = new byte[byteCnt2 - canStoreBytes];
                            fixed (byte* pbbuf = remained)
                                CopyMemory(pbbuf, prt2 + canStoreBytes, byteCnt2 - canStoreBytes);
                        }
                        else
                        {
                            canStoreBytes = 0;
                            remained = remained2;
                        }
                        // byteUsed now marks the end of what sits in the target, and that is where
                        // the terminator goes. usedBytes keeps counting the full encoded length.
                        byteUsed += canStoreBytes;
                    }
                    usedBytes += byteCnt2;
                }
                // Skipped only when maximumBytes is 0 or negative. Otherwise byteUsed is at most
                // maximumBytes - 1 at this point.
                if (byteUsed < maximumBytes)
                {
                    targetPtr_[byteUsed] = 0;
                }
            }
            return usedBytes;
        }
        #region WriteMemory
        /// <summary>
        /// Each WriteMemory_* pair stores one value at mem, or at mem + memOffset, through a typed
        /// pointer in native byte order. The two-argument form uses offset 0. It returns null when
        /// the store went through, and any exception raised by it becomes
        /// OdbcErrors.HY000MemoryWrite.
        /// </summary>
        public static OdbcError WriteMemory_int(int val, IntPtr mem)
        {
            return WriteMemory_int(val, mem, 0);
        }
        /// <summary>
        /// memOffset counts bytes, not ints.
        /// </summary>
        public static unsafe OdbcError WriteMemory_int(int val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *((int*)lp) = val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        public static OdbcError WriteMemory_uint(uint val, IntPtr mem)
        {
            return WriteMemory_uint(val, mem, 0);
        }
        /// <summary>
        /// Stored through an int pointer. The cast keeps all 32 bits, so values above int.MaxValue
        /// read back unchanged as uint.
        /// </summary>
        public static unsafe OdbcError WriteMemory_uint(uint val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *((int*)lp) = (int)val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        public static OdbcError WriteMemory_float(float val, IntPtr mem)
        {
            return WriteMemory_float(val, mem, 0);
        }
        public static unsafe OdbcError WriteMemory_float(float val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *((float*)lp) = val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        public static OdbcError WriteMemory_double(double val, IntPtr mem)
        {
            return WriteMemory_double(val, mem, 0);
        }
        public static unsafe OdbcError WriteMemory_double(double val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *((double*)lp) = val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        public static OdbcError WriteMemory_short(short val, IntPtr mem)
        {
            return WriteMemory_short(val, mem, 0);
        }
        public static unsafe OdbcError WriteMemory_short(short val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *((short*)lp) = val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        public static OdbcError WriteMemory_ushort(ushort val, IntPtr mem)
        {
            return WriteMemory_ushort(val, mem, 0);
        }
        public static unsafe OdbcError WriteMemory_ushort(ushort val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *((ushort*)lp) = val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        public static OdbcError WriteMemory_byte(byte val, IntPtr mem)
        {
            return WriteMemory_byte(val, mem, 0);
        }
        public static unsafe OdbcError WriteMemory_byte(byte val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *lp = val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        public static OdbcError WriteMemory_sbyte(sbyte val, IntPtr mem)
        {
            return WriteMemory_sbyte(val, mem, 0);
        }
        public static unsafe OdbcError WriteMemory_sbyte(sbyte val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *((sbyte*)lp) = val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        public static OdbcError WriteMemory_Int64(long val, IntPtr mem)
        {
            return WriteMemory_Int64(val, mem, 0);
        }
        public static unsafe OdbcError WriteMemory_Int64(long val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *((long*)lp) = val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        public static OdbcError WriteMemory_UInt64(ulong val, IntPtr mem)
        {
            return WriteMemory_UInt64(val, mem, 0);
        }
        /// <summary>
        /// The cast to long keeps all 64 bits, so the stored pattern is the same as the ulong
        /// value's.
        /// </summary>
        public static unsafe OdbcError WriteMemory_UInt64(ulong val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *((long*)lp) = (long)val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        public static OdbcError WriteMemory_DATE_STRUCT(DATE_STRUCT val, IntPtr mem)
        {
            return WriteMemory_DATE_STRUCT(val, mem, 0);
        }
        /// <summary>
        /// Copied byte for byte through a DATE_STRUCT pointer, so the caller's buffer must have the
        /// same size and layout.
        /// </summary>
        public static unsafe OdbcError WriteMemory_DATE_STRUCT(DATE_STRUCT val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *((DATE_STRUCT*)lp) = val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        public static OdbcError WriteMemory_TIME_STRUCT(TIME_STRUCT val, IntPtr mem)
        {
            return WriteMemory_TIME_STRUCT(val, mem, 0);
        }
        /// <summary>
        /// Same byte-for-byte copy as the date writer, using the TIME_STRUCT layout.
        /// </summary>
        public static unsafe OdbcError WriteMemory_TIME_STRUCT(TIME_STRUCT val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *((TIME_STRUCT*)lp) = val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        public static OdbcError WriteMemory_TIMESTAMP_STRUCT(TIMESTAMP_STRUCT val, IntPtr mem)
        {
            return WriteMemory_TIMESTAMP_STRUCT(val, mem, 0);
        }
        /// <summary>
        /// Same byte-for-byte copy as the date writer, using the TIMESTAMP_STRUCT layout.
        /// </summary>
        public static unsafe OdbcError WriteMemory_TIMESTAMP_STRUCT(TIMESTAMP_STRUCT val, IntPtr mem, int memOffset)
        {
            try
            {
                byte* lp = (byte*)mem.ToPointer();
                lp += memOffset;
                *((TIMESTAMP_STRUCT*)lp) = val;
                return null;
            }
            catch
            {
                return OdbcErrors.HY000MemoryWrite;
            }
        }
        /// <summary>
        /// Turns a pointer made from a GCHandle back into the object it refers to. IntPtr.Zero, and
        /// pointers that FromIntPtr rejects with InvalidOperationException, give null. The handle
        /// is only read here, never freed.
        /// </summary>
        public static object PtrToObject(IntPtr ptr)
        {
            GCHandle gCHandle;
            if (ptr == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                gCHandle = GCHandle.FromIntPtr(ptr);
                return gCHandle.Target;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
        /// <summary>
        /// IntPtr.Zero gives 0. In a 64-bit process, ToInt32 throws OverflowException for values
        /// outside the int range.
        /// </summary>
        public static int PtrToInt32(IntPtr ptr)
        {
            return ptr == IntPtr.Zero ? 0 : ptr.ToInt32();
        }
        /// <summary>
        /// Converts through the pointer's decimal text. A value outside the short range, such as
        /// 40000, makes Convert.ToInt16 throw, and the method then returns 0, as it does for
        /// IntPtr.Zero.
        /// </summary>
        public static short PtrToInt16(IntPtr ptr)
        {
            string str;
            if (ptr != IntPtr.Zero)
            {
                str = ptr.ToString();
                try
                {
                    return Convert.ToInt16(str);
                }
                catch
                {
                }
            }
            return 0;
        }
        /// <summary>
        /// Maps the two sentinels to UTF-16 and ASCII. Any other value goes straight to
        /// Encoding.GetEncoding, which throws for numbers it does not recognize.
        /// </summary>
        public static Encoding GetEncoding(int codepage)
        {
            Encoding encoding;
            if (codepage == CP_UNICODE)
            {
                encoding = Encoding.Unicode;
            }
            else if (codepage == CP_ASCII)
            {
                encoding = Encoding.ASCII;
            }
            else
            {
                encoding = Encoding.GetEncoding(codepage);
            }
            return encoding;
        }

        /// <summary>
        /// Dispatches on the attribute type. Short and Long write a 2- or 4-byte integer, String
        /// and Char go through the string writer with byte counts, and Pointer stores the pointer
        /// value itself. A null attribute gives HY000MemoryWrite and an unlisted type gives
        /// HY000UnknownType. A String with no target buffer returns success-with-info wrapping
        /// HY000MemoryNull and writes nothing.
        /// </summary>
        public static OdbcError WriteMemory(OdbcAttribute val, IntPtr mem, int memLenMax, IntPtr valLen, Type valLenType, int codepage)
        {
            OdbcError odbcError;
            string str;
            OdbcError odbcError1;
            int byteCount;
            if (val != null)
            {
                if (val.Type != AttrValType.String || mem != (IntPtr)0)
                {
                    // Conversion failures land in the catch below, for example Convert.ToInt16 on
                    // an out-of-range value or a Pointer value that is not an IntPtr. They come
                    // back as HY000 carrying the exception message.
                    try
                    {
                        if (val.Type == AttrValType.Short)
                        {
                            if (valLen != (IntPtr)0)
                            {
                                // For Short and Long the length indicator is always written as a
                                // 16-bit value, whatever valLenType says.
                                WriteMemory_short(2, valLen, 0);
                            }
                            odbcError = WriteMemory_short(Convert.ToInt16(val.Value), mem);
                        }
                        else if (val.Type != AttrValType.Long)
                        {
                            if (val.Type == AttrValType.String)
                            {
                                // valLenIsBytesCnt is true, so valLen receives the encoded byte
                                // count rather than the character count.
                                odbcError = WriteMemory(val.Value as string, mem, memLenMax, valLen, valLenType, true, codepage);
                            }
                            else if (val.Type != AttrValType.Char)
                            {
                                odbcError = val.Type != AttrValType.Pointer ? OdbcErrors.HY000UnknownType : WriteMemory((IntPtr)val.Value, mem);
                            }
                            else
                            {
                                str = val.Value as string;
                                // A Char attribute must hold a string of exactly one character.
                                // Null, empty or longer strings are rejected with
                                // HY000MemoryWrite.
                                if (string.IsNullOrEmpty(str) || str.Length != 1)
                                {
                                    odbcError = OdbcErrors.HY000MemoryWrite;
                                }
                                else
                                {
                                    // No length pointer is passed here, so the byte count can be
                                    // written below at the width chosen by valLenType. For UTF-16
                                    // a single character counts 2 bytes.
                                    odbcError1 = WriteMemory(str, mem, memLenMax, IntPtr.Zero, null, true, codepage);
                                    byteCount = GetEncoding(codepage).GetByteCount(str);
                                    if (valLen != (IntPtr)0)
                                    {
                                        if (valLenType != typeof(short))
                                        {
                                            WriteMemory_int(byteCount, valLen, 0);
                                        }
                                        else
                                        {
                                            WriteMemory_short((short)byteCount, valLen, 0);
                                        }
                                    }
                                    odbcError = odbcError1;
                                }
                            }
                        }
                        else
                        {
                            if (valLen != (IntPtr)0)
                            {
                                WriteMemory_short(4, valLen, 0);
                            }
                            odbcError = WriteMemory_int(Convert.ToInt32(val.Value), mem);
                        }
                        return odbcError;
                    }
                    catch (Exception exception)
                    {
                        odbcError = OdbcErrors.HY000.Create(exception.Message);
                    }
                    return odbcError;
                }
                else
                {
                    return OdbcErrors.SuccessWithInfo(OdbcErrors.HY000MemoryNull);
                }
            }
            else
            {
                odbcError = OdbcErrors.HY000MemoryWrite;
            }
            return odbcError;
        }

        /// <summary>
        /// Writes val, encoded with codepage and followed by a terminator, into mem without
        /// exceeding memLenMax bytes. It writes the full encoded length to valLen, or the character
        /// count when valLenIsBytesCnt is false, as int or short. It returns 01004 when the text
        /// was cut and HY000MemoryNull when both pointers are zero. If the final copy throws,
        /// HY000MemoryWrite replaces any 01004.
        /// </summary>
        public static OdbcError WriteMemory(string val, IntPtr mem, int memLenMax, IntPtr valLen, Type valLenType, bool valLenIsBytesCnt, int codepage)
        {
            OdbcError odbcError = null;
            if (mem == (IntPtr)0 && valLen == (IntPtr)0)
            {
                return OdbcErrors.HY000MemoryNull;
            }
            // The whole target buffer is zeroed first, so every byte past the written text reads
            // as NUL.
            if (mem != (IntPtr)0 && memLenMax > 0)
            {
                Marshal.Copy(new byte[memLenMax], 0, mem, memLenMax);
            }
            byte[] array = null;
            Encoding encoding = GetEncoding(codepage);
            // The terminator is one zero byte for real code pages. For the sentinels it is the
            // encoded NUL: two bytes in UTF-16, one in ASCII.
            array = (codepage >= 0 ? new byte[1] : encoding.GetBytes("\0"));
            byte[] bytes = (val == null ? new byte[0] : encoding.GetBytes(val));
            // The length is taken before any truncation, so the caller learns the size of the
            // whole value. The unchecked short cast wraps for encodings longer than 32767 bytes.
            short length = (short)bytes.Length;
            if (mem != (IntPtr)0)
            {
                int length2 = bytes.Length;
                // An exact fit also counts as truncation, because the terminator would not fit.
                if (length2 >= memLenMax)
                {
                    odbcError = OdbcErrors._01004;
                    if (memLenMax > array.Length)
                    {
                        int memLenMax_withLeadingNUL = memLenMax;
                        // For UTF-16 an odd limit is rounded down, so the cut falls on a whole
                        // code unit.
                        if (codepage == CP_UNICODE && (memLenMax_withLeadingNUL % 2 != 0))
                        {
                            memLenMax_withLeadingNUL--;
                        }
                        if (memLenMax_withLeadingNUL > array.Length)
                        {
                            // Example, UTF-16 with memLenMax = 7 and val = "abcd" (8 bytes): the
                            // limit drops to 6 and the first 6 bytes are copied. The last 2 are
                            // then overwritten by the terminator, which leaves "ab" followed by
                            // NUL.
                            byte[] truncated = new byte[memLenMax_withLeadingNUL];
                            Buffer.BlockCopy(bytes, 0, truncated, 0, memLenMax_withLeadingNUL);
                            // Places the terminator in the final array.Length bytes, keeping its
                            // byte order.
                            for (int k = array.Length - 1; k >= 0; k--)
                            {
                                truncated[truncated.Length - 1 - k] = array[k];
                            }
                            bytes = truncated;
                        }
                        else if (memLenMax_withLeadingNUL == array.Length)
                        {
                            // Room only for the terminator, so the buffer receives an empty
                            // string.
                            bytes = array;
                        }
                        else
                        {
                            bytes = new byte[0];
                        }
                    }
                    else
                    {
                        // memLenMax is no larger than the terminator, so nothing is copied and the
                        // zeroed buffer stays as it is.
                        bytes = new byte[0];
                    }
                }
                else
                {
                    // The text fits with room to spare, and the terminator is appended after it.
                    int num2 = bytes.Length;
                    Array.Resize(ref bytes, bytes.Length + array.Length);
                    Buffer.BlockCopy(array, 0, bytes, num2, array.Length);
                }
            }
            if (!valLenIsBytesCnt)
            {
                // Reports the character count of the original string instead of its byte count.
                length = (short)val.Length;
            }
            if (odbcError == null || odbcError == OdbcErrors._01004)
            {
                try
                {
                    if (mem != (IntPtr)0)
                    {
                        Marshal.Copy(bytes, 0, mem, bytes.Length);
                    }
                    if (valLen != (IntPtr)0)
                    {
                        if (valLenType != typeof(short))
                        {
                            // Written at full width for int, or at 16 bits when the caller asks
                            // for short.
                            Marshal.WriteInt32(valLen, length);
                        }
                        else
                        {
                            Marshal.WriteInt16(valLen, length);
                        }
                    }
                }
                catch
                {
                    odbcError = OdbcErrors.HY000MemoryWrite;
                }
            }
            return odbcError;
        }
        /// <summary>
        /// Writes value at targetPtr + offset at the process pointer width: 4 bytes in a 32-bit
        /// process, or 8 bytes sign-extended in a 64-bit one. A zero targetPtr is skipped and still
        /// returns null. A failing write gives plain HY000.
        /// </summary>
        public static unsafe OdbcError WriteSQLLen(int value, IntPtr targetPtr, int offset)
        {
            OdbcError odbcError;
            try
            {
                if (targetPtr != (IntPtr)0)
                {
                    byte* _target_ = (byte*)targetPtr.ToPointer();
                    _target_ += offset;
                    if (IntPtr.Size != 8)
                    {
                        *(int*)_target_ = value;
                    }
                    else
                    {
                        *(long*)_target_ = value;
                    }
                }
                return null;
            }
            catch
            {
                odbcError = OdbcErrors.HY000;
            }
            return odbcError;
        }
        /// <summary>
        /// Copies a struct's marshaled form to mem + memOffset. StructureToPtr first lays the
        /// struct out in a temporary HGlobal block. ReadMemory then pulls exactly num bytes back
        /// out, and each byte is written with Marshal.WriteByte. The block is freed in finally on
        /// every path, and any exception becomes HY000MemoryWrite.
        /// </summary>
        public static OdbcError WriteMemory<T>(T val, IntPtr mem, int memOffset) where T : struct
        {
            OdbcError odbcError = null;
            // This is the size of the marshaled layout, which can differ from the managed size.
            int num = Marshal.SizeOf((object)val);
            IntPtr zero = (num > 0 ? Marshal.AllocHGlobal(num) : IntPtr.Zero);
            OdbcError odbcError1;
            try
            {
                Marshal.StructureToPtr((object)val, zero, false);
                byte[] numArray = null;
                // -2 is not CP_UNICODE, so ReadMemory takes num as a byte count and copies it
                // unchanged.
                if ((odbcError = ReadMemory(zero, num, out numArray, -2)) != null)
                {
                    odbcError1 = odbcError;
                }
                else if (numArray != null)
                {
                    for (int i = 0; i < numArray.Length; i++)
                    {
                        Marshal.WriteByte(mem, (int)(memOffset + i), numArray[i]);
                    }
                    odbcError1 = null;
                }
                else
                {
                    odbcError1 = OdbcErrors.HY000MemoryWrite;
                }
            }
            catch
            {
                odbcError1 = OdbcErrors.HY000MemoryWrite;
            }
            finally
            {
                if (zero != (IntPtr)0)
                {
                    Marshal.FreeHGlobal(zero);
                }
            }
            return odbcError1;
        }
        /// <summary>
        /// Copies the whole array to valPtr + valPtrOffset, then writes its length as a 32-bit
        /// value at lenPtr + lenPtrOffset. The data is written before lenPtr is checked. A zero
        /// lenPtr therefore returns HY000NullLengthIndicatorPtr with the bytes already in place.
        /// </summary>
        public static OdbcError WriteMemory(byte[] val, IntPtr valPtr, int valPtrOffset, int memLenMax, IntPtr lenPtr, int lenPtrOffset)
        {
            OdbcError odbcError;
            try
            {
                WriteBinary(val, valPtr, valPtrOffset);
                if (lenPtr == (IntPtr)0)
                {
                    odbcError = OdbcErrors.HY000NullLengthIndicatorPtr;
                    return odbcError;
                }
                Marshal.WriteInt32(lenPtr, lenPtrOffset, val.Length);
            }
            catch
            {
                odbcError = OdbcErrors.HY000MemoryWrite;
                return odbcError;
            }
            return null;
        }
        /// <summary>
        /// Uses the UTF-16 writer for CP_UNICODE and WriteAnsiString for everything else. It then
        /// writes the returned count to lenPtr as int or short. On the ANSI path that count is the
        /// full encoded length, or -1 for a null string. A non-empty remained gives 01004. An
        /// exception while encoding returns an HY000 error built from its message and leaves lenPtr
        /// untouched.
        /// </summary>
        public static OdbcError WriteMemory(string val, IntPtr valPtr, int memLenMax, IntPtr lenPtr, Type lenPtrType, int codepage)
        {
            byte[] remained;
            int num;
            OdbcError odbcError;
            try
            {
                if (codepage != CP_UNICODE)
                {
                    num = WriteAnsiString(val, valPtr, memLenMax, codepage, out remained);
                }
                else
                {
                    num = WriteUniString(val, valPtr, memLenMax, out remained);
                }
            }
            catch (Exception exception)
            {
                num = 0;
                odbcError = new OdbcError(-1, "HY000", exception.Message);
                return odbcError;
            }
            // The result of the length write is not checked. Only leftover bytes decide what is
            // returned.
            if (lenPtr != (IntPtr)0)
            {
                if (lenPtrType != typeof(short))
                {
                    WriteMemory_int(num, lenPtr);
                }
                else
                {
                    WriteMemory_short((short)num, lenPtr);
                }
            }
            if (remained != null && remained.Length > 0)
            {
                odbcError = OdbcErrors._01004;
            }
            else
            {
                odbcError = null;
            }
            return odbcError;
        }
        /// <summary>
        /// Stores a pointer-sized value, 4 or 8 bytes depending on the process, at mem + offset.
        /// </summary>
        public static OdbcError WriteMemory(IntPtr val, IntPtr mem, int offset)
        {
            OdbcError Err;
            try
            {
                Marshal.WriteIntPtr(mem, offset, val);
                return null;
            }
            catch
            {
                Err = OdbcErrors.HY000MemoryWrite;
            }
            return Err;
        }
        public static OdbcError WriteMemory(IntPtr val, IntPtr mem)
        {
            OdbcError Err = WriteMemory(val, mem, 0);
            return Err;
        }
        /// <summary>
        /// Stores the handle value of val. A null val also ends up in the catch and gives
        /// HY000MemoryWrite.
        /// </summary>
        public static OdbcError WriteMemory(OdbcHandle val, IntPtr mem)
        {
            OdbcError Err;
            try
            {
                Marshal.WriteIntPtr(mem, val.Handle);
                return null;
            }
            catch
            {
                Err = OdbcErrors.HY000MemoryWrite;
                return Err;
            }
        }
        #endregion WriteMemory
        #region ReadMemory
        /// <summary>
        /// The shorter string readers use offset 0 and isIndicatorBytesCnt = false, so under UTF-16
        /// the indicator counts characters.
        /// </summary>
        public static OdbcError ReadMemory(IntPtr ptr, int indicator, out string value, int codepage)
        {
            OdbcError odbcError = ReadMemory(ptr, 0, indicator, out value, codepage);
            return odbcError;
        }
        public static OdbcError ReadMemory(IntPtr ptr, int offset, int indicator, out string value, int codepage)
        {
            OdbcError odbcError = ReadMemory(ptr, offset, indicator, false, out value, codepage);
            return odbcError;
        }
        /// <summary>
        /// Reads raw bytes with the byte reader below and decodes them with GetEncoding(codepage).
        /// An error from the byte read is returned unchanged, and a decoding failure gives
        /// HY000Encode. Indicator -1 yields a null string with no error.
        /// </summary>
        public static OdbcError ReadMemory(IntPtr ptr, int offset, int indicator, bool isIndicatorBytesCnt, out string value, int codepage)
        {
            value = null;
            OdbcError odbcError = null;
            byte[] numArray;
            OdbcError odbcError1;
            if ((odbcError = ReadMemory(ptr, offset, indicator, isIndicatorBytesCnt, out numArray, codepage)) == null)
            {
                try
                {
                    // A lone zero byte under UTF-16 is taken as the empty string rather than
                    // decoded.
                    if (codepage == CP_UNICODE && numArray != null && numArray.Length == 1 && numArray[0] == 0)
                    {
                        numArray = new byte[0];
                    }
                    Encoding encoding = GetEncoding(codepage);
                    value = numArray == null ? null : encoding.GetString(numArray);
                }
                catch
                {
                    odbcError = OdbcErrors.HY000Encode;
                }
                odbcError1 = odbcError;
            }
            else
            {
                odbcError1 = odbcError;
            }
            return odbcError1;
        }
        public static OdbcError ReadMemory(IntPtr ptr, int indicator, out byte[] value, int codepage)
        {
            OdbcError odbcError = ReadMemory(ptr, 0, indicator, out value, codepage);
            return odbcError;
        }
        public static OdbcError ReadMemory(IntPtr ptr, int offset, int indicator, out byte[] value, int codepage)
        {
            OdbcError odbcError = ReadMemory(ptr, offset, indicator, false, out value, codepage);
            return odbcError;
        }
        /// <summary>
        /// Returns the bytes at ptr + offset as a new array. Indicators -3 and -1003 scan for a
        /// terminator, and -1 gives a null array. Any other value is a length: in bytes, or in
        /// UTF-16 characters when codepage is CP_UNICODE and isIndicatorBytesCnt is false. A zero
        /// ptr gives HY009.
        /// </summary>
        public static OdbcError ReadMemory(IntPtr ptr, int offset, int indicator, bool isIndicatorBytesCnt, out byte[] value, int codepage)
        {
            value = null;
            OdbcError odbcError;
            if (ptr == IntPtr.Zero)
            {
                odbcError = OdbcErrors.HY009;
                return odbcError;
            }
            else
            {
                odbcError = null;
                // -3 stops at a one-byte NUL, except that UTF-16 reads stop only at a whole zero
                // code unit (two zero bytes from an even offset). A narrow -1003 read waits for a
                // zero pair. An odd count is trimmed so whole code units remain.
                if (indicator == -3 || indicator == -1003)
                {
                    // Trace for UTF-16 "A" (bytes 41 00 00 00): 41 and the first 00 are kept, and
                    // the next 00 arrives at an even count and is kept. The last 00 arrives at an
                    // odd count after a zero, so that kept zero is dropped and the result is 41
                    // 00. A narrow -1003 read of 41 42 00 00 likewise gives 41 42.
                    List<byte> sBuf = new List<byte>();
                    // The scan has no length limit, so the memory from offset onward must contain
                    // a terminator.
                    int _i = offset;
                    while (true)
                    {
                        try
                        {
                            byte by = Marshal.ReadByte(ptr, _i++);
                            if (by == 0)
                            {
                                if (codepage == CP_UNICODE || indicator == -1003)
                                {
                                    if ((codepage != CP_UNICODE || sBuf.Count % 2 != 0) && sBuf.Count > 0
                                        && sBuf[sBuf.Count - 1] == 0)
                                    {
                                        if (sBuf.Count % 2 != 0)
                                        {
                                            sBuf.RemoveAt(sBuf.Count - 1);
                                        }
                                        break;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            sBuf.Add(by);
                        }
                        catch (AccessViolationException ex)
                        {
                            odbcError = OdbcErrors.HY000.Create(ex.Message);
                        }
                    }
                    value = sBuf.ToArray();
                    return null;
                }
                // -1 means no data. The array stays null and no error is returned.
                if (indicator == -1)
                {
                    value = null;
                }
                else
                {
                    // The offset is folded into the pointer here because Marshal.Copy below reads
                    // from the start of ptr.
                    if (offset != 0)
                    {
                        try
                        {
                            if (IntPtr.Size != 4)
                            {
                                ptr = new IntPtr(ptr.ToInt64() + offset);
                            }
                            else
                            {
                                ptr = new IntPtr(ptr.ToInt32() + offset);
                            }
                        }
                        catch
                        {
                        }
                    }
                    // codepage1 holds the number of bytes to copy. It starts as the indicator
                    // itself.
                    int codepage1 = indicator;
                    if (codepage == CP_UNICODE && !isIndicatorBytesCnt)
                    {
                        // The indicator counts characters. On Windows, PtrToStringAuto reads that
                        // many UTF-16 characters, and their UTF-16 byte count is taken, so 5
                        // characters give 10 bytes.
                        string str = Marshal.PtrToStringAuto(ptr, indicator);
                        Encoding encoding = GetEncoding(codepage);
                        codepage1 = encoding.GetByteCount(str);
                    }
                    value = new byte[codepage1];
                    try
                    {
                        // When this copy throws, value is still the allocated array, not null, and
                        // HY000MemoryRead is returned.
                        Marshal.Copy(ptr, value, 0, codepage1);
                    }
                    catch
                    {
                        odbcError = OdbcErrors.HY000MemoryRead;
                    }
                }
                return odbcError;
            }
        }
        /// <summary>
        /// Reads the marshaled form of T from ptr + offset. It copies SizeOf(T) bytes through the
        /// byte reader with codepage -2, puts them in a temporary HGlobal block and rebuilds the
        /// struct with PtrToStructure. val starts as defVal and keeps it if any step throws;
        /// HY000MemoryRead is then returned. A zero ptr ends this way too, because the null array
        /// makes Marshal.Copy throw.
        /// </summary>
        public static OdbcError ReadMemory<T>(IntPtr ptr, int offset, out T val, T defVal) where T : struct
        {
            val = defVal;
            OdbcError odbcError = null;
            IntPtr intPtr = IntPtr.Zero;
            try
            {
                int num = Marshal.SizeOf((object)val);
                intPtr = Marshal.AllocHGlobal(num);
                byte[] numArray = null;
                odbcError = ReadMemory(ptr, offset, num, out numArray, -2);
                Marshal.Copy(numArray, 0, intPtr, num);
                val = (T)Marshal.PtrToStructure(intPtr, val.GetType());
            }
            catch
            {
                odbcError = OdbcErrors.HY000MemoryRead;
            }
            finally
            {
                if (intPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(intPtr);
                }
            }
            return odbcError;
        }
        /// <summary>
        /// Reads an unsigned pointer-width length: 8 bytes in a 64-bit process, otherwise 4 bytes
        /// zero-extended, so 0xFFFFFFFF reads as 4294967295. A zero mem leaves value at 0 and
        /// returns no error.
        /// </summary>
        public static OdbcError ReadSQLULen(IntPtr mem, out ulong value)
        {
            OdbcError odbcError = null;
            value = 0;
            if (mem != (IntPtr)0)
            {
                try
                {
                    if (IntPtr.Size == 8)
                    {
                        value = (ulong)Marshal.ReadInt64(mem);
                    }
                    else
                    {
                        value = (uint)Marshal.ReadInt32(mem);
                    }
                }
                catch
                {
                    odbcError = OdbcErrors.HY000MemoryRead;
                }
            }
            return odbcError;
        }
        #endregion ReadMemory
    }
}
