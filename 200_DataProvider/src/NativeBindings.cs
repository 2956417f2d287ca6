/*
 * Declares the signatures and data layouts used to exchange calls and records with native code,
 * plus a helper that returns a fixed flag. Every delegate here uses the Cdecl convention, so the
 * caller removes the arguments from the stack. Each delegate's CharSet decides whether string
 * parameters without their own MarshalAs cross as ANSI or as UTF-16. The structs hold no logic:
 * their field order and marshaling attributes alone fix the byte layout, so any change to them
 * must be matched on the native side.
 */
using System;
using System.Runtime.InteropServices;
namespace DataProvider {
internal partial class NativeBindings {
    /// <summary>
    /// A delegate instance handed to native code as a function pointer must stay referenced from
    /// managed code for as long as native code may call it, otherwise the garbage collector can
    /// reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void FreeCallback(NativeBindings.ResultHandle result);

    /// <summary>
    /// SizeParamIndex = 1 points at the zero-based second parameter, so the marshaler takes the
    /// array length from count: with count 3, exactly three ColumnInfo elements are marshaled from
    /// the native array.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate void BatchCallback(NativeBindings.ResultHandle result, Int32 count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 1)] NativeBindings.ColumnInfo[] columns);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int ApplyIntCallback(NativeBindings.ContextHandle context, int value);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int QueryStateCallback(NativeBindings.ContextHandle context);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int QueryCountCallback(NativeBindings.ContextHandle context);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int SetSizeCallback(NativeBindings.ContextHandle context, long size);

    /// <summary>
    /// The return attribute sends the result across as a pointer to a UTF-16 string, matching the
    /// delegate's Unicode CharSet.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.LPWStr)]
    public delegate string NameProviderCallback(NativeBindings.ColumnInfo column);

    /// <summary>
    /// With CharSet.Unicode, funcTitle and msgText cross as UTF-16 strings, while value is a 64-bit
    /// integer whatever the platform.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate void LogMessageCallback(Object userData, Int32 type, string funcTitle, string msgText, Int64 value);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void DisposeCallback(Object pointer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int ConfigureCallback(NativeBindings.ContextHandle context, int first, int second, int third);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int SetOptionCallback(NativeBindings.ContextHandle context, int value);

    /// <summary>
    /// The explicit LPWStr makes sql a UTF-16 pointer regardless of CharSet; len travels as a
    /// separate 32-bit integer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate int ExecuteStatementCallback(NativeBindings.ConnectionHandle connection, [MarshalAs(UnmanagedType.LPWStr)] string sql, int len);

    /// <summary>
    /// Sequential layout puts Offset first as a 4-byte integer and Owner directly after it, so
    /// reordering these fields changes the offsets native code reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct PageLocation {
        [MarshalAs(UnmanagedType.I4, SizeConst=4)]
        public int Offset;
        [MarshalAs(UnmanagedType.Struct, SizeConst=1)]
        public NativeBindings.ItemRef Owner;
    }

    /// <summary>
    /// A bool parameter with no MarshalAs is marshaled as a 4-byte Win32 BOOL, where any nonzero
    /// value reads as true.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void NodeChangeCallback(NativeBindings.NodeRef site, NativeBindings.NodeKey key, bool intersect);

    /// <summary>
    /// Lower is laid out before Upper, so native code sees the range bounds in that order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct KeyRange {
        public NativeBindings.KeyPart Lower;
        public NativeBindings.KeyPart Upper;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void SizeChangedCallback(NativeBindings.NodeRef site, uint size);

    /// <summary>
    /// Passing the NodeRef by ref sends its address, so a change made by the callee is seen by the
    /// caller's copy.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void RefreshCallback(ref NativeBindings.NodeRef site);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void MoveCallback(NativeBindings.NodeRef site, NativeBindings.NodeKey child, uint begin_x, uint begin_y);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct CacheSlot {
        [MarshalAs(UnmanagedType.Struct, SizeConst=1)]
        public NativeBindings.ValueRef Value;
        /// <summary>
        /// UnmanagedType.Bool makes IsDirty a 4-byte field after Value rather than a single byte.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool, SizeConst=1)]
        public bool IsDirty;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct RecordInfo {
        public NativeBindings.RecordRef Record;
        public Int32 Length;
        /// <summary>
        /// The explicit LPWStr overrides the struct's ANSI CharSet, so Label is stored as a pointer
        /// to a UTF-16 string, not as inline characters.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr, SizeConst=255)]
        public string Label;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void StreamWriteCallback(NativeBindings.StreamHandle stream, int flags, short repeat);

    /// <summary>
    /// IntPtr arguments and results pass through as raw pointer-sized values with no conversion,
    /// while text crosses as ANSI.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate IntPtr PointerArgCallback(NativeBindings.ConnectionHandle connection, IntPtr pointer, string text);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void TransactionEndCallback(NativeBindings.TransactionHandle transaction);

    /// <summary>
    /// A ref string is passed as a pointer to a string pointer, so the callee can hand back a
    /// different string through value.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int StringOutCallback(NativeBindings.ConnectionHandle connection, int len, ref string value);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate Int32 BindTextCallback(NativeBindings.ConnectionHandle connection, [MarshalAs(UnmanagedType.LPWStr)] string name, Int64 len);

    /// <summary>
    /// The ref Int64 travels as an address, so a 64-bit result written through it reaches the
    /// caller.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int LongOutCallback(NativeBindings.ConnectionHandle connection, ref Int64 value);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int ColumnLookupCallback(NativeBindings.ColumnRef column, ref string name, NativeBindings.ArgumentBinding binding);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int ObjectNodeCallback(Object pointer, NativeBindings.NodeKey key);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int BindIntOutCallback(NativeBindings.ConnectionHandle connection, string name, int len, ref int value);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int ObjectQueryCallback(Object pointer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int ObjectStateCallback(Object pointer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate IntPtr PointerLookupCallback(NativeBindings.ConnectionHandle connection, string name);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void StreamResetCallback(ref NativeBindings.StreamHandle stream);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int BindLongCallback(NativeBindings.ConnectionHandle connection, string name, long value);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int ReadBytesCallback(NativeBindings.ConnectionHandle connection, int len, ref byte[] buffer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int PointerCountCallback(NativeBindings.ConnectionHandle connection, IntPtr pointer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int BindInt64Callback(NativeBindings.ConnectionHandle connection, string name, long value);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int DoubleOutCallback(NativeBindings.ConnectionHandle connection, ref double value);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void NodeCloseCallback(NativeBindings.NodeKey handle);

    /// <summary>
    /// data and size are separate arguments; size is an unsigned 32-bit count.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate byte[] StreamTransformCallback(NativeBindings.StreamHandle stream, byte[] data, uint size, int flags);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int IntQueryCallback(NativeBindings.ConnectionHandle connection, int value);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int TextArgCallback(NativeBindings.ConnectionHandle connection, int value, string text);

    /// <summary>
    /// The StringBuilder is marshaled as a writable ANSI character buffer whose size comes from the
    /// builder's capacity, so the builder must be given enough capacity before the call for the
    /// text the callee writes.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int TextBufferCallback(NativeBindings.ConnectionHandle connection, string ftitle, int len, System.Text.StringBuilder buf);

    /// <summary>
    /// Here the ColumnInfo array has no SizeParamIndex, so the count parameter does not by itself
    /// set how many elements are marshaled.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int BatchRecordCallback(NativeBindings.RecordInfo record, int count, NativeBindings.ColumnInfo[] columns, long value);

    /// <summary>
    /// Takes no arguments and returns nothing, so only the call itself carries meaning.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void TerminateCallback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void ObjectActionCallback(Object pointer);

    /// <summary>
    /// currentPage is 64-bit and total is 32-bit, so the two widths must match the native
    /// declaration exactly.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate void ObjectSizeCallback(Object user_data, Int64 currentPage, Int32 total);

    /// <summary>
    /// Fields are laid out in declaration order, ending with four consecutive 16-bit parts, Major,
    /// Minor, Revision and Build, so inserting or reordering a field shifts every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct BufferHeader {
        public int Size;
        public byte[] Data;
        public Int64 StreamOffset;
        public uint Flags;
        public uint Capacity;
        public ushort Major;
        public ushort Minor;
        public ushort Revision;
        public ushort Build;
    }

    /// <summary>
    /// With CharSet.Unicode there are no string parameters to affect here; message is a 32-bit
    /// integer and the result is Int32.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate Int32 ObjectIntCallback(Object userData, Int32 message);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void StringRefCallback(ref string value);

    /// <summary>
    /// Info precedes Text, and the explicit LPWStr stores Text as a pointer to a UTF-16 string
    /// rather than inline ANSI characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct TaggedValue {
        public NativeBindings.ColumnRef Info;
        [MarshalAs(UnmanagedType.LPWStr, SizeConst=260)]
        public string Text;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public
    delegate void ColumnMessageCallback(Object pointer, NativeBindings.ColumnRef column, Int32 type, string url);

    /// <summary>
    /// Under CharSet.Ansi, each of the four string parameters, func, msg, description and val,
    /// crosses as an ANSI string.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void FullMessageCallback(Object pointer, Int32 docid, string func, string msg, string description,
      string val);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate Int32 ObjectLongCallback(Object user_data, Int64 value, Object first, Object second);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int ObjectFlagCallback(object p);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate void ObjectMessageCallback(Object pointer, int type, string text);

    /// <summary>
    /// Numeric and text arguments alternate, an int then an ANSI string twice, and native code must
    /// declare them in the same order.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate int ObjectConfigCallback(Object pointer, int first, string firstText, int second, string secondText);

    /// <summary>
    /// Passing by ref lets the callee replace the reference held by the caller.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void ObjectRefCallback(ref Object pointer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void ObjectNamedLongCallback(Object pointer, string name, long value);
}

/// <summary>
/// Supplies a constant default flag with no inputs or state.
/// </summary>
internal static class DefaultFlags {
    /// <summary>
    /// Always returns false, because nothing changes ret between its assignment and the return.
    /// </summary>
    public static bool GetDefaultFlag() {
        bool ret = false;
        return ret;
    }
}
}
