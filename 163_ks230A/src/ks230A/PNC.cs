/*
 * Holds one query text string on a PoS statement: the Pdo constructor picks it from the token
 * stream, C returns it, and AD copies it into a new instance through Ir.
 */
namespace ks230A {
using System.Data.Common;

    public class PNC : PoS
    {
        private string queryText;

        public PNC(oF q) : base(q)
        {
        }

        public string C()
        {
            string a = this.queryText;

            return a;
        }

        public override void JB(Pbd executer)
        {
        }

        public PNC(Pdo q, oF dbCommand) : base(dbCommand)
        {
            q.n();
            Pdb token = q.n();
            // Two token forms are accepted here: the text follows a token that passes the QUERY
            // check, or the second token from q.n() is the text itself.
            if (token.H("QUERY"))
            {
                this.queryText = q.n().T;
            }
            else
            {
                this.queryText = token.T;
            }
        }

        public override object AD()
        {
            PNC pq = new PNC(null);
            pq.Ir(this);
            object a = pq;

            return a;
        }

        protected override void Ir(PoS orig)
        {
            base.Ir(orig);
            PNC explainqueryplanstatement = (PNC) orig;
            this.queryText = explainqueryplanstatement.queryText;
        }
    }


}
