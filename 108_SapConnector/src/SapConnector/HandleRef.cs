/*
 * Declares plain value types: one holding a native handle, one holding three character pointers
 * with integer counts, one holding a pair of pointer-sized values, and a record of string, flag,
 * size and Guid fields.
 */
using nsoftware.Sys.Internal.Public;
using System;

namespace SapConnector
{
    struct HandleRef
    {
        public IntPtr Handle;
    }
    struct TextBuffer2
    {
        /// <summary>
        /// These char pointers can only be read or written in an unsafe context.
        /// </summary>
        unsafe public char* Start;
        public Int32 Length;
        unsafe public char* Cursor;
        public Int32 Capacity;
        unsafe public char* Limit;
        public Int32 Used;
        public Int32 Flags;
    }
    struct DimensionPair
    {
        public IntPtr Width;
        public IntPtr Height;
    }
    struct FileEntry
    {
        /// <summary>
        /// LPWStr makes interop marshal this string as a pointer to null-terminated UTF-16 text,
        /// and the same applies to each string field marked this way below.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public String Name;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public String Title;
        public UInt32 Attributes;
        public Guid Identifier;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public String Description;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public String Comment;
        public UInt32 Size;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public String Owner;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public String Source;
    }
}
