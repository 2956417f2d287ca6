/*
 * Parses and holds an INSERT-style statement: the target table, an optional column list, and then
 * DEFAULT VALUES, a VALUES row or a nested SELECT. The tokenizer constructor runs ParseInto, then
 * ParseDefaultValues, then ParseColumns only when DEFAULT was absent. It then branches on whether
 * the next token is SELECT. With VALUES, each parsed value replaces the column entry at the same
 * position with a new Sww holding that value, so the column list ends up as name-value pairs. With
 * SELECT, both lists must have the same length and contain no '*'.
 */
using System;
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal class Swc : SOS
    {
        private Swe selectStatement;

        /// <summary>
        /// Null until ParseColumns runs; while null, yI falls back to the base column list.
        /// </summary>
        private SOR<SOY> columns;

        /// <summary>
        /// The verb text returned by m; protected so that Swm can set it, and copied by yE.
        /// </summary>
        protected string C = "INSERT";

        private bool defaultValues = false;

        private SOX whereClause;

        public Swc(SSw statements) : base(statements)
        {
        }

        public override void yN(eO visitor)
        {
        }

        public override SOR<SOY> yI()
        {
            SOR<SOY> result;
            if (columns != null)
            {
                result = columns;
            }
            else
            {
                result = base.yI();
            }

            return result;
        }

        public override void yU(SOR<SOY> value)
        {
            columns = value;
        }

        public string m()
        {
            string result = C;
            return result;
        }

        public Swc(Scp tokenizer, SSw statements) : base(statements)
        {
            tokenizer.l();
            ParseInto(tokenizer);
            bool flag = ParseDefaultValues(tokenizer);
            if (!flag)
            {
                ParseColumns(tokenizer);
            }
            ScS scS = tokenizer.i();
            // SELECT here selects INSERT ... SELECT. Otherwise DEFAULT VALUES ends parsing, and
            // anything else must be a VALUES row followed by SQl.V.
            flag = scS.Equals("SELECT");
            if (!flag)
            {
                flag = n();
                if (!flag)
                {
                    ParseValues(tokenizer);
                    SQl.V(this, tokenizer);
                }
            }
            else
            {
                selectStatement = SQl.X(tokenizer, statements);
                // Lengths are compared first: three target columns against two selected ones throw
                // the count mismatch error before any name is looked at.
                flag = (selectStatement.yI().l() != columns.l());
                if (!flag)
                {
                    for (int i = 0; i < columns.l(); i++)
                    {
                        // Both sides are checked at each position, so a '*' in either list throws
                        // the QueryException.
                        flag = ((!columns.k(i).H().Equals("*") && !selectStatement.yI().k(i).H().Equals("*")));
                        if (!flag)
                        {
                            throw SQD.i("QueryException", "Column name '*' cannot be used for INSERT-SELECT query.");
                        }
                    }

                    // Returning here skips the count mismatch throw that follows the branch.
                    return;
                }

                throw tokenizer.Q(SQD.A("SQL column count does not match."));
            }
        }

        public override SOX yv()
        {
            SOX result = whereClause;
            return result;
        }

        public override void yp(SOX value)
        {
            whereClause = value;
        }

        public override void yI(SOX condition)
        {
            // Conditions accumulate rather than replace: adding b when a is already present gives
            // an SOF of a, Swn.AND and b.
            bool flag = whereClause == null;
            if (flag)
            {
                whereClause = condition;
            }
            else
            {
                whereClause = new SOF(whereClause, Swn.AND, condition);
            }
        }

        public override object yU()
        {
            Swc swc = new Swc((SSw)null);
            swc.yE(this);
            return swc;
        }

        protected override void yE(SOS source)
        {
            base.yE(source);
            Swc swc = (Swc)(object)source;
            C = swc.C;
            // The nested select, the columns and the condition are copied through their own yU; C
            // and the flag are plain values.
            selectStatement = ((swc.selectStatement == null) ? null : ((Swe)swc.selectStatement.yU()));
            columns = ((swc.columns == null) ? null : ((SOR<SOY>)swc.columns.yU()));
            defaultValues = swc.defaultValues;
            whereClause = ((swc.whereClause == null) ? null : ((SOX)swc.whereClause.yU()));
        }

        private void ParseInto(Scp tokenizer)
        {
            tokenizer.b("INTO");
            string[] array = SQl.w(tokenizer);
            // The third element of SQl.w's array is the table name; when aT.qE is true for it,
            // parsing stops with the premature-end error.
            bool flag = aT.qE(array[2]);
            if (flag)
            {
                throw tokenizer.Q(SQD.A("Expected table name but statement ended prematurely."));
            }
            blz = array[2];
            // The first two array elements go to SQG ahead of the name, which is passed in both of
            // the last two positions.
            h = new SQG(array[0], array[1], blz, blz);
        }

        private bool ParseDefaultValues(Scp tokenizer)
        {
            ScS scS = tokenizer.i();
            if (scS.Equals("DEFAULT"))
            {
                tokenizer.l();
                // DEFAULT must be followed by VALUES, checked through the tokenizer's C, and the
                // flag is set only after that check.
                tokenizer.C("VALUES");
                defaultValues = true;
                return true;
            }
            return false;
        }

        private void ParseColumns(Scp tokenizer)
        {
            // The result of l() is compared with "("; on a mismatch, w() fills the {0} placeholder
            // of the message.
            bool flag = tokenizer.l().Equals("(");
            if (!flag)
            {
                throw tokenizer.Q(SQD.A("Expected '('. Found: {0}", tokenizer.w()));
            }
            columns = SQl.w(tokenizer, this);
            tokenizer.b(")");
        }

        private void ParseValues(Scp tokenizer)
        {
            bool flag = tokenizer.l().Equals("VALUES");
            if (!flag)
            {
                throw tokenizer.Q(SQD.A("Expected 'VALUES'. Found: {0}", tokenizer.w()));
            }
            flag = tokenizer.l().Equals("(");
            if (!flag)
            {
                throw tokenizer.Q(SQD.A("Expected '('. Found: {0}", tokenizer.w()));
            }
            // index walks the column list in step with the values, so the row is positional: value
            // 0 goes to column 0, value 1 to column 1, and so on.
            int index = 0;
            while (true)
            {
                SOV sOV = SQl.k(tokenizer, this);
                flag = (sOV == null);
                if (flag)
                {
                    throw tokenizer.Q(SQD.A("Expected value but statement ended prematurely."));
                }
                // A value beyond the last column throws before anything is written; four values
                // for three columns fail on the fourth.
                flag = (index >= columns.l());
                if (flag)
                {
                    throw tokenizer.Q(SQD.A("VALUE clause has more values than the column list."));
                }
                // Each column entry is cast to Sww and replaced by Sww(name, value), which keeps
                // only H() from the old entry; table and alias data are not carried over.
                Sww sww = (Sww)(object)columns.k(index);
                sww = new Sww(sww.H(), sOV);
                columns.C(index, sww);
                index++;
                // A comma continues the loop and is consumed; any other token ends the list and is
                // left for the b check below.
                flag = !tokenizer.i().Equals(",");
                if (flag)
                {
                    break;
                }
                tokenizer.l();
            }

            tokenizer.b(ScS.R.k);
            // Ending with fewer values than columns also throws, for example two values for three
            // columns.
            flag = index < columns.l();
            if (flag)
            {
                throw tokenizer.Q(SQD.A("VALUE clause has more values than the column list."));
            }
        }

        public Swe e()
        {
            Swe result = selectStatement;
            return result;
        }

        public bool n()
        {
            bool result = defaultValues;
            return result;
        }
    }
}
