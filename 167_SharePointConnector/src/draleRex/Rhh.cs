/*
 * Base for operators with exactly one input: OE stores the input and drops the cached input list,
 * which sT rebuilds lazily as a one-element list. sv, nO and IG forward to the input, while IZ and
 * Ix pull from it and pass the result through the subclass hooks sE and sa.
 */
namespace draleRex
{
    internal abstract class Rhh : RQJ
    {
        private RQP input;
        private RQE<RQP> inputs;

        protected Rhh(string n, RQU qp)
            : base(n, qp)
        {
        }

        protected RQU i()
        {
            RQU qp = input;
            return qp;
        }

        protected abstract RQi sE(RQi prev);

        protected abstract RQi sa(RQi output);

        public override void OE(RQP qs, RQP qp)
        {
            this.input = qp;
            // Dropped so the next sT call wraps the new input instead of returning the old list.
            inputs = null;
        }

        public override RQE<RQP> sT()
        {
            RQE<RQP> qq;
            bool tt0 = inputs != null;
            if (tt0)
            {
                qq = inputs;
            }
            else
            {
                tt0 = input != null;
                if (tt0)
                {
                    inputs = new RQE<RQP>();
                    inputs.Add(input);
                }
                qq = inputs;
            }
            return qq;
        }

        /// <summary>
        /// These forwards need an input already stored through OE.
        /// </summary>
        public override bool sv()
        {
            bool qs = input.sv();
            return qs;
        }

        public override string nO()
        {
            string qs = input.nO();
            return qs;
        }

        public override void IG(RQx qp)
        {
            input.IG(qp);
        }

        protected override RQi IZ(RQD qx)
        {
            RQi qq = sE(input.ID(qx));
            return qq;
        }

        public override RQi Ix(RQD qx)
        {
            RQi qs = sa(input.Ix(qx));
            return qs;
        }
    }
}
