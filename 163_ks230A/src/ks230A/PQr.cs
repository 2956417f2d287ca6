/*
 * Parses a statement of the form keyword FROM table with optional criteria and trailing clauses:
 * ParseTableName sets byp and byq, PtX.y supplies the criteria, and a Pdu built from i() collects
 * what PtX.z and PtX.KW read, from which b, R and u are taken. JB visits byq and then the
 * criteria, skipping whichever is null; Ic replaces and Iu chains criteria; AD copies through the
 * oF-only constructor and Ir.
 */
namespace ks230A {
using System.Data.Common;

    public class PQr : PoS
    {
        private PQl criteria;
        protected Pot R;
        protected Pot u;
        protected PoN<PNt> b = new PoN<PNt>();

        public PQr(Pdo q, oF dbCommand) : base(dbCommand)
        {
            // The first q.n() result is not used, and FROM must follow it.
            q.n();
            q.m("FROM");
            ParseTableName(q);
            criteria = PtX.y(q, this);
            Pdu pdu = new Pdu(this.i());
            PtX.z(pdu, q);
            PtX.KW(pdu, q);
            // b, R and u are read from the Pdu only after both PtX calls have filled it.
            b = pdu.TV();
            R = pdu.g();
            u = pdu.l();
        }

        public PQr(oF dbCommand) : base(dbCommand)
        {
        }

        public override object AD()
        {
            PQr pq = new PQr(null);
            pq.Ir(this);
            object a = pq;

            return a;
        }

        protected override void Ir(PoS orig)
        {
            base.Ir(orig);
            PQr a = (PQr) orig;
            criteria = a.criteria == null ? null : (PQl) a.criteria.AD();
            // Each reference field is duplicated through its AD, with null kept null.
            b = a.b == null ? null : (PoN<PNt>) a.b.AD();
            R = a.R == null ? null : (Pot) a.R.AD();
            u = a.u == null ? null : (Pot) a.u.AD();
        }

        public override void JB(Pbd executer)
        {
            if (byq != null)
            {
                byq.JB(executer);
            }

            if (criteria != null)
            {
                criteria.JB(executer);
            }
        }

        public override PQl AY()
        {
          PQl result = this.criteria;
          return result;
        }

        public override void Ic(PQl specification)
        {
            this.criteria = specification;
        }

        /// <summary>
        /// Later criteria are joined to the existing one through PQC with PNy.I.
        /// </summary>
        public override void Iu(PQl hierarchicalExpression)
        {
            if (this.criteria == null)
            {
                this.criteria = hierarchicalExpression;
            }
            else
            {
                this.criteria = new PQC(this.criteria, PNy.I, hierarchicalExpression);
            }
        }

        public PoN<PNt> m()
        {
          var result = b;
          return result;
        }

        public Pot E()
        {
          Pot result = this.R;
          return result;
        }

        public Pot P()
        {
          Pot result = this.u;
          return result;
        }

        /// <summary>
        /// Fails early, with separate messages, when the next token passes U() or is WHERE, before
        /// PtX.F is tried; the name is read with i() where PQg and PQN pass byn.
        /// </summary>
        private void ParseTableName(Pdo q)
        {
            Pdb pdb = q.X();
            if (pdb.U())
            {
              throw q.E(PgP.P("Expected table name but statement ended prematurely.", new object[0]));
            }
            if (pdb.H("WHERE"))
            {
                throw q.E(PgP.P("Expected table name before WHERE keyword.", new object[0]));
            }

            PdM pdm = PtX.F(q, i());
            byp = pdm.y();
            byq = new PdM(pdm.X(), pdm.k(), byp, byp);
        }
    }

}
