/*
 * Immutable session state for a storage read. It holds the stream name D, the mappings I, three
 * per-column arrays taken from a THx, an index array N and a format. The two constructors differ
 * only in the format type: one sets ehu and nulls ehv, the other does the reverse. TcN picks its
 * handler by testing ehv for null.
 */
namespace dbo200c
{
    using evdefen.ds2.core;

    sealed class Tcf : Lc {
        public readonly string D;
        public readonly fwY I;
        public readonly int[] C;
        public readonly int[] p;
        public readonly bool[] r;
        public readonly int[] N;
        public readonly ToB ehu;
        public readonly TJZ ehv;

        internal Tcf(string streamName, fwY mappings, THx columns, int[] indexes, ToB format)	{
            this.D = streamName;
            this.I = mappings;
            this.C = columns.d();
            this.p = columns.H();
            this.r = columns.n();
            this.N = indexes;
            this.ehu = format;
            this.ehv = null;
        }

        internal Tcf(string streamName, fwY mappings, THx columns, int[] indexes, TJZ format) {
            this.D = streamName;
            this.I = mappings;
            this.C = columns.d();
            this.p = columns.H();
            this.r = columns.n();
            this.N = indexes;
            this.ehu = null;
            this.ehv = format;
        }

        public void OG() {
        }
    }
}
