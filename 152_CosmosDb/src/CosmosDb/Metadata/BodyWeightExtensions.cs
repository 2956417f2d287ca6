/*
 * Declares delegate types nested in FileCallbacks, so operations on file handles, filesystem
 * contexts, value nodes and byte buffers can be passed around as callbacks. Most of them return an
 * int and take a FileHandle or FileSystemContext first. Several use ref parameters, so the
 * callback can write a new array, string, number or object back into the caller's variable.
 * Nothing here holds state or needs a call order. ConstantFlags adds a helper that yields false.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Data.SqlTypes;

namespace CosmosDb.Metadata {
    internal partial class FileCallbacks {

        /// <summary>
        /// Because the array is passed by ref, the callback can replace the caller's array
        /// outright, not just change its elements.
        /// </summary>
        public delegate void BufferAction(ref byte[] p0);

        public delegate void StateAction(FileCallbacks.StateBlock p0);

        public delegate void ObjectAction(object p0);

        /// <summary>
        /// The string is passed by ref, so the callback may hand a different string back to the
        /// caller along with its int result.
        /// </summary>
        public delegate int OpenCallback(FileCallbacks.OpenContext p0, ref string p1, FileCallbacks.OpenFlags p2);

        public delegate int ObjectQuery(object p0);

        public delegate FileCallbacks.ValueNode ValueTransform(FileCallbacks.ValueNode p0);

        public delegate int BatchCallback(FileCallbacks.ConnectionContext p0, int p1, FileCallbacks.ValueNode[] p2, long p3);

        public delegate int NamedSizeCallback(FileCallbacks.FileSystemContext p0, string p1, long p2);

        public delegate int[] IntArrayFactory(int p0);

        public delegate void ChunkCallback(FileCallbacks.ChunkInfo p0, int p1, short p2);

        public delegate int ObjectCodeQuery(object p0);

        public delegate byte[] ByteArrayFactory(int p0);

        public delegate void VoidCallback();

        /// <summary>
        /// The ref long lets the callback store a value in the caller's variable beside the int it
        /// returns.
        /// </summary>
        public delegate int HandleLongOut(FileCallbacks.FileHandle p0, int p1, ref long p2);

        public delegate int HandleIntCall(FileCallbacks.FileHandle p0, int p1);

        /// <summary>
        /// nint is native-sized, so it is 32 bits in a 32-bit process and 64 bits in a 64-bit one.
        /// </summary>
        public delegate int NativeHandleGet(FileCallbacks.FileSystemContext p0, nint p1);

        public delegate int HandleTripleCall(FileCallbacks.FileHandle p0, int p1, int p2, int p3);

        public delegate int HandleQuery(FileCallbacks.FileHandle p0);

        /// <summary>
        /// The ref object lets the callback return a value of any type through its last argument.
        /// </summary>
        public delegate int HandleObjectOut(FileCallbacks.FileHandle p0, int p1, int p2, int p3, ref object p4);

        public delegate int HandleLongRef(FileCallbacks.FileHandle p0, ref long p1);

        public delegate int HandleIntRef(FileCallbacks.FileHandle p0, ref int p1);

        public delegate int HandleIntArg(FileCallbacks.FileHandle p0, int p1);

        /// <summary>
        /// With the buffer passed by ref, the callback can allocate or resize the array it fills.
        /// </summary>
        public delegate int ByteBufferFill(FileCallbacks.FileSystemContext p0, int p1, ref byte[] p2);

        public delegate int HandleIntSet(FileCallbacks.FileHandle p0, int p1);

        public delegate string ValueToString(FileCallbacks.ValueNode p0);

        public delegate nint NativeStringLookup(FileCallbacks.FileSystemContext p0, nint p1, string p2);

        public delegate int HandleLongSet(FileCallbacks.FileHandle p0, long p1);

        public delegate int NamedIntOut(FileCallbacks.FileSystemContext p0, string p1, int p2, ref int p3);

        public delegate int HandleIntOp(FileCallbacks.FileHandle p0, int p1);

        public delegate int HandleStatus(FileCallbacks.FileHandle p0);

        public delegate int NamedIntCall(FileCallbacks.FileSystemContext p0, string p1, int p2);

        public delegate int IntNameCall(FileCallbacks.FileSystemContext p0, int p1, string p2);

        public delegate void HandleClose(FileCallbacks.FileHandle p0);

        public delegate int HandleWrite(FileCallbacks.FileHandle p0, byte[] p1, int p2, long p3);

        public delegate nint NamedNativeGet(FileCallbacks.FileSystemContext p0, string p1);

        /// <summary>
        /// Has the same parameter list as HandleWrite: a handle, a byte array, an int and a long.
        /// </summary>
        public delegate int HandleRead(FileCallbacks.FileHandle p0, byte[] p1, int p2, long p3);

        public delegate int HandleDispose(FileCallbacks.FileHandle p0);

        /// <summary>
        /// The StringBuilder is mutable, so text the callback appends is visible to the caller
        /// after the call.
        /// </summary>
        public delegate int NamedStringFill(FileCallbacks.FileSystemContext p0, string p1, int p2, System.Text.StringBuilder p3);

        public delegate int NamedHandleOut(FileCallbacks.FileSystemContext p0, string p1, FileCallbacks.FileHandle p2, int p3, ref int p4);
    }

    internal static class ConstantFlags {
        /// <summary>
        /// Returns false on every call, so any branch guarded by it alone is never entered.
        /// </summary>
        public static bool AlwaysFalse() {
            //1.栈局部变量，用于此方法内部临时存储result
            bool result = false;
            //2.返回变量result
            return result;
        }
    }
}
