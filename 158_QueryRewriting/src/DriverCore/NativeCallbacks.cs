/*
 * Declares callback delegate signatures that each take a NativeHandle first; three return Int32,
 * and the lookup one returns an IntPtr.
 */
using System;

namespace DriverCore
{
    internal partial class NativeCallbacks
    {
        /// <summary>
        /// The callee writes the Int64 result into the caller's variable through the ref parameter.
        /// </summary>
        public delegate global::System.Int32 GetInt64Callback(global::DriverCore.NativeCallbacks.NativeHandle p0, ref global::System.Int64 p1);
        public delegate global::System.Int32 SetStringCallback(global::DriverCore.NativeCallbacks.NativeHandle p0, global::System.Int32 p1, global::System.String p2);
        public delegate global::System.IntPtr LookupCallback(global::DriverCore.NativeCallbacks.NativeHandle p0, global::System.String p1);
        /// <summary>
        /// p4 is passed by ref, so the callee can write back to it.
        /// </summary>
        public delegate global::System.Int32 ReadValueCallback(global::DriverCore.NativeCallbacks.NativeHandle p0, global::System.String p1, global::DriverCore.NativeCallbacks.ValueBuffer p2, global::System.Int32 p3, ref global::System.Int32 p4);
    }
}
