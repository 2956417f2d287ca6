/*
 * Statement node read as one leading token, the FROM keyword, a table name and an optional WHERE
 * condition. The constructor runs these steps in order: ParseTable stores the name in blz and a
 * matching SQG in h, and ParseWhere builds the condition through SQl.u. yv returns the condition,
 * and yE deep-copies it when yU clones the node.
 */
using System;
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal class SwQ : SOS
    {
        private SOX whereClause;

        public override void yN(eO visitor)
        {
        }

        public override SOX yv()
        {
            SOX result = whereClause;
            return result;
        }

        public SwQ(Scp tokenizer, SSw statements) : base(statements)
        {
            tokenizer.l();
            tokenizer.b("FROM");
            ParseTable(tokenizer);
            ParseWhere(tokenizer);
        }

        private SwQ(SSw statements) : base(statements)
        {
        }

        public override object yU()
        {
            SwQ swQ = new SwQ((SSw)null);
            swQ.yE(this);
            return swQ;
        }

        protected override void yE(SOS source)
        {
            base.yE(source);
            SwQ swQ = (SwQ)(object)source;
            whereClause = ((swQ.whereClause == null) ? null : ((SOX)swQ.whereClause.yU()));
        }

        private void ParseWhere(Scp tokenizer)
        {
            ScS token = tokenizer.i();
            // Without WHERE the condition stays null and the token is left unconsumed for whoever
            // reads next.
            if (token.Equals("WHERE"))
            {
                whereClause = SQl.u(tokenizer, this);
            }
        }

        private void ParseTable(Scp tokenizer)
        {
            ScS token = tokenizer.i();
            // End of input and a bare WHERE are both rejected before any name is taken, each with
            // its own message.
            if (token.t())
            {
                throw tokenizer.Q(SQD.A("Expected table name but statement ended prematurely."));
            }
            if (token.Equals("WHERE"))
            {
                throw tokenizer.Q(SQD.A("Expected table name before WHERE keyword."));
            }
            blz = token.k;
            h = new SQG(blz);
            // The name token is consumed only after the checks, so ParseWhere sees the token that
            // follows it.
            tokenizer.l();
        }
    }
}
