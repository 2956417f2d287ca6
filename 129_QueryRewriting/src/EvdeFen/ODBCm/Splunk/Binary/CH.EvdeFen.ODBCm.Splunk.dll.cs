/*
 * Defines an abstract codec that writes a long into a byte range and reads one back from it. Each
 * of the two sealed implementations forwards its calls, with the arguments unchanged, to its own
 * pair of static Egh methods.
 */
using fu220A;

namespace EvdeFen.ODBCm.Splunk.Binary {
    /// <summary>
    /// Code holding this base type can switch between the two implementations below without other
    /// changes.
    /// </summary>
    internal abstract class Int64Codec {
        public abstract void WriteInt64(long value, byte[] buffer, int offset, int length);
        public abstract long ReadInt64(byte[] buffer, int offset, int length);
        protected Int64Codec() { }
    }
}

namespace EvdeFen.ODBCm.Splunk.Binary {
    internal sealed class DefaultInt64Codec : Int64Codec {
        public override void WriteInt64(long value, byte[] buffer, int offset, int length) {
            // No check of offset or length happens here.
            Egh.h(value, buffer, offset, length);
        }

        public override long ReadInt64(byte[] buffer, int offset, int length) {
            long value = Egh.R(buffer, offset, length);
            return value;
        }

        public DefaultInt64Codec() { }
    }
}

namespace EvdeFen.ODBCm.Splunk.Binary {
    internal sealed class AlternateInt64Codec : Int64Codec {
        public override void WriteInt64(long value, byte[] buffer, int offset, int length) {
            // This class differs from DefaultInt64Codec only in which Egh pair it calls.
            Egh.T(value, buffer, offset, length);
        }

        public override long ReadInt64(byte[] buffer, int offset, int length) {
            long value = Egh.Z(buffer, offset, length);
            return value;
        }

        public AlternateInt64Codec() { }
    }
}
