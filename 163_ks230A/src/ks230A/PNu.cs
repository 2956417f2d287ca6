/*
 * PoS statement that reads one object name from its Pdo after an unused first q.n() result, leaves
 * the rest to PtX.l, and returns the name from a().
 */
namespace ks230A {
using System.Data.Common;

    public class PNu : PoS
    {
	    public PNu(Pdo q, oF command) : base(command)
        {
            q.n();
            this.objectName = q.n().T;
            PtX.l(this, q);
        }

        private PNu(oF b) : base(b)
        {
        }

        public override void JB(Pbd executer)
        {
        }

        public string a()
        {
          string b = this.objectName;
          return b;
        }

        public override object AD()
        {
            // The private oF-only constructor with null parses nothing; Ir then copies objectName
            // after base.Ir.
            PNu b = new PNu(null);

            b.Ir(this);
            object a = b;

            return a;
        }

        protected override void Ir(PoS orig)
        {
            base.Ir(orig);
            PNu describeStatement = (PNu) orig;
            this.objectName = describeStatement.objectName;
        }

        private string objectName;
    }

}
