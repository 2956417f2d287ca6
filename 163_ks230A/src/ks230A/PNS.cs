/*
 * PoS statement that records two names from its Pdo: byp and byq from the token q.s() returns, and
 * targetName from the next q.n() token; PtX.l then gets the rest of the input.
 */
namespace ks230A {
using System.Data.Common;
    public class PNS : PoS
    {
        public PNS(Pdo q, oF command) : base(command)
        {
            // The first q.n() result is not used; the names start after it.
            q.n();
            this.byp = q.s().T;
            this.byq = new PdM(this.byp);
            this.targetName = q.n().T;
            PtX.l(this, q);
        }

        private PNS(oF b) : base(b)
        {
        }

        public string W()
        {
          string b = this.targetName;
          return b;
        }

        public override object AD()
        {
            PNS b = new PNS(null);

            b.Ir(this);
            object a = b;

            return a;
        }

        protected override void Ir(PoS orig)
        {
            base.Ir(orig);
            PNS a = (PNS) orig;
            // Only targetName is copied here; everything else depends on base.Ir.
            this.targetName = a.targetName;
        }

        public override void JB(Pbd executer)
        {
        }

        private string targetName;
    }

}
