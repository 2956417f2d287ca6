namespace rcp240Y {
    /// <summary>
    /// Holds three parts that are encoded and decoded in the same order: F, f, then E.
    /// </summary>
    internal sealed class Val : Fmb {
        internal VaK F = new VaK();
        internal VFd f = new VFd();
        internal FmX E = new FmX();

        public Val() {
            exs = 48;
        }

        /// <summary>
        /// The parts write into a fresh Fmq rather than into output, so the finished sequence, with
        /// exs applied, reaches output in one G call.
        /// </summary>
        public override void sy(Fmq output) {
            Fmq sequence = new Fmq();
            F.sy(sequence);
            f.sy(sequence);
            E.sy(sequence);

            sequence.a(exs);

            output.G(sequence.FV());
        }


        /// <summary>
        /// Each part reads from where the previous one stopped. The first part whose exu is false
        /// ends decoding and its offset is returned, so O runs only when all three parts succeed.
        /// </summary>
        protected internal override int KH(byte[] data, int offset) {
            offset = F.KQ(data, offset);
            if (!F.exu)
                return offset;

            offset = f.KQ(data, offset);
            if (!f.exu)
                return offset;

            offset = E.KQ(data, offset);
            if (!E.exu)
                return offset;


            offset = O(data, offset);
            return offset;
        }

    }


    /// <summary>
    /// Follows the same pattern as Val, with four parts in the order i, Q, P, M.
    /// </summary>
    internal sealed class VaK : Fmb {
        internal static byte[] r;
        internal VFt i = new VFt();
        internal VFa Q = new VFa();
        internal VVb P = new VVb();
        internal VFC M = new VFC();

        public VaK() {
            exs = 48;
            // This runs after M's own constructor, so the value replaces any exs that VFC set for
            // itself.
            M.exs = 160;
        }

        public override void sy(Fmq output) {
            Fmq sequence = new Fmq();
            i.sy(sequence);
            Q.sy(sequence);
            P.sy(sequence);
            M.sy(sequence);

            sequence.a(exs);

            output.G(sequence.FV());
        }


        /// <summary>
        /// This uses the same early-exit chain as Val.KH. On failure, the caller gets the offset
        /// where the failing part stopped.
        /// </summary>
        protected internal override int KH(byte[] data, int offset) {
            offset = i.KQ(data, offset);
            if (!i.exu)
                return offset;

            offset = Q.KQ(data, offset);
            if (!Q.exu)
                return offset;

            offset = P.KQ(data, offset);
            if (!P.exu)
                return offset;

            offset = M.KQ(data, offset);
            if (!M.exu)
                return offset;


            offset = O(data, offset);
            return offset;
        }

    }

}
