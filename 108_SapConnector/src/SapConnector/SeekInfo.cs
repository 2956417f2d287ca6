/*
 * Declares sequential-layout value types shaped like native memory: certificate chain nodes, links
 * and trust entries built on certificate context and trust status types, along with blob and error
 * records, buffer and array descriptors, and small size and range pairs. Many fields are raw
 * pointers, so reading them needs an unsafe context. Field order sets the memory shape, so
 * reordering or inserting fields changes every offset after that point.
 */
using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace SapConnector
{
    [StructLayout(LayoutKind.Sequential)]
    struct SeekInfo
    {
        public uint Offset;
        /// <summary>
        /// Embedded by value, so this struct holds ChainBlob's length and pointer inline instead of
        /// a reference.
        /// </summary>
        public ChainBlob Header;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct ContextNode
    {
        public Int32 Flags;
        unsafe public CERT_CONTEXT* CertContext;
        public CERT_TRUST_STATUS TrustStatus;
        public IntPtr Handle;
        unsafe public ChainBlob* Parent;
        unsafe public ChainBlob* Next;
        unsafe public char* Name;

    }

    [StructLayout(LayoutKind.Sequential)]
    struct CertStoreBuffer
    {
        public uint Capacity;
        public uint Used;
        unsafe public CERT_CONTEXT** Entries;
        unsafe public void* Reserved;
        public uint Count;
        unsafe public void** Slots;
        public uint Stride;
        unsafe public uint* Indices;
        public Int32 Mode;
        public Int32 Length;
        public Int32 Attributes;
        public uint Cursor;
        public uint Limit;
        public uint Version;
    }

    [StructLayout(LayoutKind.Sequential)]
    struct ChainLink
    {
        public Int32 Index;
        public CERT_TRUST_STATUS Status;
        public Int32 Depth;
        /// <summary>
        /// A double pointer, so it points to an array of pointers to ContextNode values, not to a
        /// single node.
        /// </summary>
        unsafe public ContextNode** Children;
        unsafe public void* Tag;
    }

    /// <summary>
    /// Size = 512 makes the struct occupy 512 bytes even though its fields need less, so copies and
    /// allocations must allow for the full size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 512)]
    struct ProcessBuffer
    {
        unsafe public char* Start;
        unsafe public char* End;
        public uint Size;
        public uint Bound;
        public uint Offset;
        unsafe public void* Data;
        public uint Reserved;
    }
    struct ArrayHeader
    {
        internal Int32 RowCount;
        internal Int32 ColumnCount;
        internal Int32 Stride;

        unsafe internal void** Items;
    }

    struct TrustEntry
    {
        public Int32 Id;
        public CERT_TRUST_STATUS Status;
        public Int32 Level;
        unsafe public ChainLink** Links;
    }
    struct BlobRecord
    {
        public Int32 Kind;
        unsafe public sbyte* Bytes;

        unsafe public char* Text;

        public Int32 Position;

        public Int32 Length;

        public CRYPT_BLOB Blob;
    }
    struct PagedRecord
    {
        public Int32 Page;
        public SeekInfo Info;

    }
    struct MemoryBlock
    {
        public Int32 Size;
        public Int32 Count;

        unsafe public void* Pointer;
    }
    struct RangeBounds
    {
        internal Int32 Minimum;
        internal Int32 Maximum;

    }
    struct CryptoContext
    {
        internal Int32 Mode;

        internal Int32 Extent;

        internal IntPtr Provider;
        internal CRYPT_ALGORITHM_IDENTIFIER Algorithm;

        unsafe internal void* Key;
        internal Int32 Revision;
        internal Int32 Attributes;

    }

    struct ChainBlob
    {
        public uint Length;
        /// <summary>
        /// Points to an array of pointers to signed bytes, beside a uint length.
        /// </summary>
        unsafe public sbyte** Entries;
    }

    struct ErrorRecord
    {
        public Int32 Code;
        public uint Severity;
        public uint Line;
        unsafe public Char* Message;
    }
}
