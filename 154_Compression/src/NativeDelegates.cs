/*
 * Declares delegate signatures nested in NativeDelegates, three two-field structs, and a helper
 * that returns false. The delegates only fix parameter and return shapes, and none is invoked
 * here. Most take a Context or Connection first and return Int32, and ref parameters let the
 * target write values back into the caller's variables. Nothing here holds shared state or needs
 * calls in any order.
 */
using System;
using System.Text;

#nullable enable
namespace Compression {
    internal partial class NativeDelegates {
        public delegate System.Int32 ContextIntCallback(Compression.NativeDelegates.Context p0, System.Int32 p1);

        /// <summary>
        /// The ref on o lets the target assign a different object, and the caller's variable holds
        /// that new reference once the call returns.
        /// </summary>
        public delegate System.Int32 ContextMultiArgCallback(Compression.NativeDelegates.Context h, System.Int32 g, System.Int32 j, System.Int32 a, ref System.Object o);

        public delegate System.Int32 HandleStringIntCallback(Compression.NativeDelegates.Connection h, System.String s, System.Int32 n);

        public delegate System.Int32 ContextRefLongCallback(Compression.NativeDelegates.Context h, ref System.Int64 v);

        public delegate System.Int32 ContextQueryCallback(Compression.NativeDelegates.Context g);

        public delegate void ContextActionCallback(Compression.NativeDelegates.Context h);

        public delegate System.Int32 ContextThreeIntCallback(Compression.NativeDelegates.Context h, System.Int32 a, System.Int32 i, System.Int32 l);

        public delegate System.Int32 ContextIntPairCallback(Compression.NativeDelegates.Context h, System.Int32 s);

        public delegate System.Int32 HandleStringIntRefCallback(Compression.NativeDelegates.Connection p0, System.String p1, System.Int32 p2, ref System.Int32 p3);

        public delegate System.Int32 ContextStatusCallback(Compression.NativeDelegates.Context i);

        public delegate System.Int32 ContextBufferLongCallback(Compression.NativeDelegates.Context p0, System.Byte[] p1, System.Int32 p2, System.Int64 p3);

        /// <summary>
        /// With ref on the array, the target may assign a new array, for example one of a different
        /// length, and the caller's variable points to it after the call.
        /// </summary>
        public delegate System.Int32 HandleBufferRefCallback(Compression.NativeDelegates.Connection s, System.Int32 c, ref System.Byte[] d);

public delegate System.IntPtr HandlePointerStringCallback(Compression.NativeDelegates.Connection h, System.IntPtr i, System.String f);

/// <summary>
/// The StringBuilder is passed without ref, so the target cannot replace the caller's builder. Any
/// text it appends or removes is still visible to the caller.
/// </summary>
public delegate System.Int32 HandleStringIntBuilderCallback(Compression.NativeDelegates.Connection h, System.String s, System.Int32 n, System.Text.StringBuilder t);

public delegate System.Int32 ContextCountCallback(Compression.NativeDelegates.Context j);

public delegate System.Int32 HandlePointerCallback(Compression.NativeDelegates.Connection p0, System.IntPtr p1);

public delegate System.Int32 HandleStringContextIntRefCallback(Compression.NativeDelegates.Connection u, System.String q, Compression.NativeDelegates.Context d, System.Int32 i, ref System.Int32 h);

public delegate System.Int32 ContextRefIntCallback(Compression.NativeDelegates.Context p0, ref System.Int32 p1);

public delegate System.Int32 ContextLongCallback(Compression.NativeDelegates.Context p0, System.Int64 p1);

public delegate System.Int32 ContextIntQueryCallback(Compression.NativeDelegates.Context p0, System.Int32 p1);

public delegate System.Int32 ContextBufferOffsetCallback(Compression.NativeDelegates.Context m, System.Byte[] j, System.Int32 g, System.Int64 n);

public delegate System.Int32 ContextIntRefLongCallback(Compression.NativeDelegates.Context m, System.Int32 p, ref System.Int64 d);

public delegate System.Int32 ContextIntStatusCallback(Compression.NativeDelegates.Context t, System.Int32 j);

public delegate System.Int32 HandleIntStringCallback(Compression.NativeDelegates.Connection o, System.Int32 d, System.String i);

public delegate System.IntPtr HandleStringPointerCallback(Compression.NativeDelegates.Connection n, System.String o);

public delegate System.Int32 HandleIntStatusCallback(Compression.NativeDelegates.Connection a, System.Int32 e);

public delegate System.Int32 HandleStringLongCallback(Compression.NativeDelegates.Connection m, System.String i, System.Int64 j);

public delegate System.Int32 ObjectCursorCallback(System.Object o, Compression.NativeDelegates.Cursor p);

public delegate void ObjectActionCallback(System.Object n);

public delegate System.Int32 HandleStringLongQueryCallback(Compression.NativeDelegates.Connection u, System.String o, System.Int64 n);

public delegate void CursorActionCallback(Compression.NativeDelegates.Cursor c);

public delegate System.Int32 StatementRefStringOptionsCallback(Compression.NativeDelegates.Statement l, ref System.String p, Compression.NativeDelegates.Options f);

/// <summary>
/// The target receives the caller's array instance, so it can change elements in place but cannot
/// replace the array itself.
/// </summary>
public delegate System.Int32 TransactionRecordsCallback(Compression.NativeDelegates.Transaction y, System.Int32 e, Compression.NativeDelegates.Record[] o, System.Int64 w);

public delegate void ListenerActionCallback(Compression.NativeDelegates.Listener l);

public delegate System.Byte[] IntToBufferCallback(System.Int32 d);

public delegate System.Int32 HandleRefLongCallback(Compression.NativeDelegates.Connection o, ref System.Int64 m);

public delegate System.Int32 ObjectStatusCallback(System.Object m);

public delegate System.Byte[] BufferIntToBufferCallback(System.Byte[] p0, System.Int32 p1);

/// <summary>
/// Unlike an array passed by value, ref lets the target swap in a whole new array.
/// </summary>
public delegate void RefIntArrayActionCallback(ref System.Int32[] p0);

public delegate System.Int32[] IntToIntArrayCallback(System.Int32 p0);

public delegate System.Int32 HandleRefDoubleCallback(Compression.NativeDelegates.Connection p0, ref System.Double p1);

public delegate void RefRecordActionCallback(ref Compression.NativeDelegates.Record p0);

public delegate System.Int32 ObjectQueryCallback(System.Object p0);

public delegate System.Int32 HandleIntRefStringCallback(Compression.NativeDelegates.Connection m, System.Int32 v, ref System.String p);

/// <summary>
/// w is unsigned, so it cannot carry a negative value, unlike the Int32 n beside it.
/// </summary>
public delegate System.Byte[] StreamBufferUintCallback(Compression.NativeDelegates.Stream2 h, System.Byte[] i, System.UInt32 w, System.Int32 n);

/// <summary>
/// Takes nothing and returns nothing, so a target can act only through state it captures or can
/// reach.
/// </summary>
public delegate void VoidActionCallback();

public delegate void RefStreamActionCallback(ref Compression.NativeDelegates.Stream2 p0);

public delegate System.Int32 HandleStringLongStatusCallback(Compression.NativeDelegates.Connection p0, System.String p1, System.Int64 p2);

public delegate void StreamIntShortActionCallback(Compression.NativeDelegates.Stream2 w, System.Int32 b, System.Int16 e);

public delegate void RefBufferActionCallback(ref System.Byte[] p0);

public delegate Compression.NativeDelegates.Record RecordTransformCallback(Compression.NativeDelegates.Record p0);

        /// <summary>
        /// Being a struct, each assignment copies both fields. A default instance has IsLocked set
        /// to false and Key set to its default.
        /// </summary>
        public struct KeyLockState {
            public Compression.NativeDelegates.Key Key;
            public System.Boolean IsLocked;
        }

        /// <summary>
        /// A default instance has Index 0, which is indistinguishable from a real index of 0.
        /// </summary>
        public struct IndexedPayload {
            public System.Int32 Index;
            public Compression.NativeDelegates.Value2 Payload;
        }

        /// <summary>
        /// The struct does not relate Start to End. Nothing here checks that Start comes before
        /// End.
        /// </summary>
        public struct StartEndRange {
            public Compression.NativeDelegates.Span Start;
            public Compression.NativeDelegates.Span End;
        }
}

    /// <summary>
    /// A static class cannot be instantiated, so CheckFlag is called through the type name.
    /// </summary>
    internal static class NativeHelpers {
        /// <summary>
        /// Reads no input or state and returns false on every call, so any branch that depends on a
        /// true result never runs.
        /// </summary>
        public static System.Boolean CheckFlag() {
            bool a = false; return a;
        }
    }
}
