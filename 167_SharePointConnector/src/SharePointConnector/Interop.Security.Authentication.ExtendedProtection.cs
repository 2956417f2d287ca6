/*
 * Declares delegate signatures and small value-type records inside ChannelCallbacks. Nothing here
 * holds state or runs logic, so behaviour depends on the methods bound to these delegates and on
 * the code that fills the structs. The delegates mix loosely typed object parameters with typed
 * Channel, Frame, Node and Context ones. The structs have public mutable fields and no
 * constructors, so a default instance starts every field at its type's default.
 */
namespace SharePointConnector {
    internal partial class ChannelCallbacks {

        public delegate int ReadCallback(object p0, long p1, object p2, object p3);
        /// <summary>
        /// Assigning a struct copies its fields, but Payload is an array reference, so the copies
        /// share the same bytes. In a default instance Payload is null.
        /// </summary>
        public struct PacketHeader {
            public int Flags;
            public byte[] Payload;
            public long Offset;
            public uint Checksum;
            public uint Sequence;
            public ushort PortNumber, Version, Mode, Group;
        }
        public delegate int SizeCallback(object p0);
        public delegate int NameLookupCallback(object p0, int p1, string p2, int p3, string p4);
        public delegate int IndexedCallback(object p0, int p1);
        /// <summary>
        /// The ref parameter lets the callee overwrite or clear the caller's own variable, not just
        /// the object it points to.
        /// </summary>
        public delegate void ReleaseCallback(ref object p0);
        public delegate void ReportCallback(object p0, int p1, string p2, string p3, string p4, string p5);
        public delegate void SeekCallback(object p0, long p1, int p2);
        public delegate void CompleteCallback(Channel p0);
        public delegate void LogCallback(object p0, int p1, string p2);
        public delegate void MessageCallback(object p0, string p1);
        /// <summary>
        /// Strings are immutable, so passing by ref is how the callee can hand the caller a
        /// different string.
        /// </summary>
        public delegate void RenameCallback(ref string p0);
        public delegate void ChangeCallback(object p0, Route p1, int p2, string p3);
        public delegate void BatchCallback(Channel p0, int p1, Segment[] p2);
        public delegate void ProgressCallback(object p0, int p1, string p2, string p3, long p4);
        public delegate void TimeoutCallback(object p0, string p1, long p2);
        public delegate void CloseCallback(object p0);
        public delegate string FormatCallback(Segment p0);
        public delegate int PollCallback();
        public delegate int StatusCallback(object p0);
        public struct SlotEntry {
            public int Index;
            public Peer Owner;
        }
        public delegate bool FilterCallback(Node p0);
        public delegate int GetCountCallback();
        public delegate void ApplyCallback(Frame p0, FrameResult p1, bool p2);
        public delegate void DisposeCallback(object p0);
        public delegate bool MatchCallback(Node p0);
        public delegate void SetIndexCallback(Frame p0, int p1);
        public delegate void RemoveCallback(Node p0);
        public struct RangePair {
            public Cursor Start;
            public Cursor End;
        }
        /// <summary>
        /// Cursor is passed by ref, so the callee can change the caller's cursor.
        /// </summary>
        public delegate int ComparerCallback(Context p0, ref Cursor p1);
        public delegate int ValidateCallback(Frame p0);
        public delegate int CodeCallback(int p0);
        public delegate Node FactoryCallback(int p0);
        public delegate void WriteCallback(Frame p0, uint p1);
        public delegate Frame CreateCallback(int p0, bool p1);
        public delegate int MeasureCallback(Node p0);
        public delegate int ResolveCallback(Context p0, ResolveOptions p1);
        /// <summary>
        /// Passed by ref, so the callee can replace the caller's Frame variable.
        /// </summary>
        public delegate void UpdateCallback(ref Frame p0);
        /// <summary>
        /// A default HandleState has IsOpen set to false, so zero-initialised entries read as
        /// closed.
        /// </summary>
        public struct HandleState {
            public Handle Handle;
            public bool IsOpen;
        }
        public delegate FrameResult ConvertCallback(Frame p0, uint p1, int p2);
        public delegate void StartCallback(Node p0);
        public delegate void StopCallback(Node p0);
        public delegate void CopyCallback(Frame p0, FrameResult p1, uint p2, uint p3);
        public struct ItemRecord {
            public Metadata Info;
            public int Rank;
            public string Label;
        }
        public struct NamedValue {
            public Route Kind;
            public string Value;
        }
    }
}
