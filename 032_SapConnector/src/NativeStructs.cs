/*
 * Plain structs shaped for native interop. Structs without a StructLayout attribute default to
 * sequential layout in C#, so field order here is the order the native side sees.
 */
using System;
using System.Runtime.InteropServices;

namespace SapConnector
{
    internal struct NativeHandle
    {
        public IntPtr Handle;
    }

    internal struct NativeFieldDescriptor
    {
        /// <summary>
        /// LPWStr marshals each string as a pointer to a null-terminated UTF-16 string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Name;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Caption;
        public uint Size;
        public Guid Identifier;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Format;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Category;
        public uint Flags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Description;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Comment;
    }

    internal struct NativeRange
    {
        public IntPtr Start;
        public IntPtr End;
    }

    /// <summary>
    /// The char pointer fields are not tracked by the garbage collector, so their memory must stay
    /// pinned or unmanaged while the struct is in use.
    /// </summary>
    internal unsafe struct NativeBufferPointers
    {
        public char* FirstPointer;
        public int FirstLength;
        public char* SecondPointer;
        public int SecondLength;
        public char* ThirdPointer;
        public int ThirdLength;
        public int Capacity;
    }
}
