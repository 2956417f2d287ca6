/*
 * Parses and holds an INSERT-style statement: X reads INTO and the table into byp and byq, then
 * the rest is DEFAULT VALUES, or an optional column list followed by a SELECT query, an EXEC call
 * (PQN) or one or more VALUES rows. ParseValues checks each row against the column list and writes
 * the row's values into the matching PQt columns, and X() can build a row from those columns when
 * none was stored. Ic and Iu set criteria, JB visits the statement, its columns and byq, and AD
 * copies through Ir; PQz derives from it.
 */
namespace ks230A {
using System;
using System.Data.Common;

    public class PQg : PoS
    {
        /// <summary>
        /// Source of the rows: a PdC from PtX.H for SELECT or a PQN for EXEC; null for VALUES and
        /// DEFAULT VALUES.
        /// </summary>
        protected PoS V;
        /// <summary>
        /// Null after DEFAULT VALUES, empty when no list was given, and rewritten by ParseValues so
        /// each listed PQt carries the last row's value.
        /// </summary>
        private PoN<Por> columns;
        private PQl criteria;
        /// <summary>
        /// Set only on the VALUES path, from PtX.R.
        /// </summary>
        private PNr target;
        /// <summary>
        /// Statement name returned by k(); PQz sets it in its constructors.
        /// </summary>
        protected string I = "INSERT";
        private bool defaultValues = false;
        /// <summary>
        /// One Pot[] per row, in the order the rows were read.
        /// </summary>
        private PoN<Pot[]> values = new PoN<Pot[]>();

        public PQg(oF command) : base(command)
        {
        }

        /// <summary>
        /// Visits in a fixed order: this to executer.JZ, then each column's JB, then byq to JZ; the
        /// enumerator is disposed even when a column throws.
        /// </summary>
        public override void JB(Pbd executer)
        {
            executer.JZ(this);
            if (columns != null)
            {
                Pow<Por> enumerator = columns.F();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Por column = enumerator.Current;
                        column.JB(executer);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable) enumerator).Dispose();
                    }
                }
            }
            executer.JZ(byq);
        }

        /// <summary>
        /// A non-null columns list, even an empty one, takes precedence over base.AN.
        /// </summary>
        public override PoN<Por> AN()
        {
            PoN<Por> result;

            if (columns != null)
            {
                result = columns;
            }
            else
            {
                result = base.AN();
            }
            return result;
        }

        /// <summary>
        /// Replaces the column list outright; stored rows are not adjusted to match it.
        /// </summary>
        public override void IL(PoN<Por> list)
        {
            columns = list;
        }

        public void k(PoN<Pot[]> rows)
        {
            values = rows;
        }

        /// <summary>
        /// When no row is stored but columns exist, one row is built from each column's Tc() and
        /// added to values, so later calls return that same stored row instead of building a new
        /// one.
        /// </summary>
        public PoN<Pot[]> X()
        {
            if (values.y() == 0 && columns != null)
            {
                Pot[] row = new Pot[columns.y()];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = columns.v(i).Tc();
                }
                values.Add(row);
            }
            PoN<Pot[]> result = values;
            return result;
        }

        public string k()
        {
            string result = I;
            return result;
        }

        public PNr y()
        {
            PNr result = this.target;
            return result;
        }

        public PQg(Pdo q, oF c) : base(c)
        {
            // The first q.n() result is not used, X then reads INTO and the table, and the next
            // token chooses among DEFAULT VALUES, a column list, SELECT, EXEC or VALUES.
            q.n();
            X(q);
            Pdb token = q.X();

            if (token.H("DEFAULT"))
            {
                q.n();
                q.k("VALUES");
                defaultValues = true;
            }
            else
            {
                // Without a column list, columns becomes empty rather than null, because the
                // SELECT check and ParseValues call y() on it.
                if (token.Equals(Pdb.V))
                {
                    q.m(Pdb.V.T);
                    columns = PtX.g(q, this);
                    q.m(Pdb.O.T);
                }
                else
                {
                    columns = new PoN<Por>();
                }
                Pdb res = q.X();
                if (res.H("SELECT"))
                {
                    this.V = PtX.H(q, c);
                    // Counts must agree only when columns were listed and the query fails its F()
                    // check; for example, a list (a, b) with a query whose AN has three entries
                    // throws.
                    if (columns.y() > 0 && V.AN().y() != columns.y() && !((PdC) V).F())
                    {
                        throw q.E(PgP.P("SQL column count does not match.", new object[0]));
                    }
                }
                else if (res.H("EXEC"))
                {
                    this.V = new PQN(q, c);
                }
                else
                {
                    // target is read before VALUES; the token after it must pass the VALUES check,
                    // or parsing fails with the token q.U() returns in the message.
                    this.target = PtX.R(q, this);

                    if (!q.n().H("VALUES"))
                    {
                        throw q.E(PgP.P("Expected 'VALUES'. Found: {0}"
                            , new object[1]
                            {
                                q.U()
                            }));
                    }
                    // Each row is read by ParseValues into its own Pot[]; rows continue while a
                    // comma follows, then PtX.l gets the remainder.
                    while (true)
                    {
                        PjN<Pot> semicolonSeparatedList = new PjN<Pot>();
                        ParseValues(q, semicolonSeparatedList);
                        values.Add(semicolonSeparatedList.C(typeof (Pot)));
                        if (q.X().H(","))
                        {
                            q.n();
                            continue;
                        }
                        break;
                    }
                    PtX.l(this, q);
                }
            }
        }

        public override PQl AY()
        {
            PQl specification = this.criteria;
            return specification;
        }

        public override void Ic(PQl btSpecification)
        {
            this.criteria = btSpecification;
        }

        /// <summary>
        /// The first criterion is stored as is; each later one is chained with PQC and PNy.I, with
        /// the existing criterion on the left.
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

        public override object AD()
        {
            PQg pq = new PQg(null);
            pq.Ir(this);
            object a = pq;

            return a;
        }

        protected override void Ir(PoS orig)
        {
            base.Ir(orig);
            PQg b = (PQg) orig;
            I = b.I;
            V = b.V == null ? null : (PdC) b.V.AD();
            columns = b.columns == null ? null : (PoN<Por>) b.columns.AD();
            values = b.values == null ? null : (PoN<Pot[]>) b.values.AD();
            defaultValues = b.defaultValues;
            criteria = b.criteria == null ? null : (PQl) b.criteria.AD();
            target = b.target == null ? null : (PNr) b.target.AD();
        }

        /// <summary>
        /// Requires INTO, then reads the table with PtX.F and byn; a name flagged by SH.PP fails,
        /// otherwise byp takes the name and byq is rebuilt with byp in both name slots.
        /// </summary>
        public virtual void X(Pdo q)
        {
            q.m("INTO");
            PdM pdm = PtX.F(q, byn);

            if (SH.PP(pdm.y()))
                throw q.E(PgP.P("Expected table name but statement ended prematurely.", new object[0]));

            byp = pdm.y();
            byq = new PdM(pdm.X(), pdm.k(), byp,
                byp);
        }

        /// <summary>
        /// Reads one row: the first q.n() token must pass the ( check, then comma-separated
        /// expressions follow until the closing Pdb.O token. With a non-empty column list the row
        /// must have exactly that many values: with columns (a, b), VALUES (1, 2, 3) fails when the
        /// third value is reached, and VALUES (1) fails after the close. With no column list any
        /// count is accepted.
        /// </summary>
        private void ParseValues(Pdo q, PjN<Pot> row)
        {
            if (!q.n().H("("))
            {
                throw q.E(PgP.P("Expected '('. Found: {0}"
            , new object[1]
                {
                    q.U()
                }));
            }
            int num = 0;
            while (true)
            {
                int columnCount = columns.y();
                if (columnCount > 0 && num >= columnCount)
                {
                    throw q.E(PgP.P("VALUES clause does not match with columns list.", new object[0]));
                }
                Pot specification = PtX.E(q, this);

                if (specification == null)
                {
                    throw q.E(PgP.P("Expected value but statement ended prematurely.", new object[0]));
                }

                // A PQt value is turned into a PwF of kind PwP.OB holding its X() name.
                if (specification is PQt)
                {
                    specification = new PwF(PwP.OB, ((PQt) specification).X());
                }
                row.Add(specification);
                int count = columns.y();
                if (count > 0)
                {
                    // The column at the same position is replaced by a PQt with the same X() alias
                    // and this value; every listed column must be a PQt or this cast throws.
                    PQt specification2 = (PQt) columns.v(num);
                    specification2 = new PQt(specification2.X(), specification);
                    columns.H(num, specification2);
                }
                num++;
                if (q.X().H(","))
                {
                    q.n();
                    continue;
                }
                break;
            }
            q.m(Pdb.O.T);
            int expected = columns.y();
            if (expected > 0 && num < expected)
            {
                throw q.E(PgP.P("VALUES clause does not match with columns list.", new object[0]));
            }
        }

        public PdC g()
        {
            PdC specification = (PdC) this.V;
            return specification;
        }

        public void q(PdC specification)
        {
            this.V = specification;
        }

        /// <summary>
        /// True only after DEFAULT VALUES was parsed or copied.
        /// </summary>
        public bool U()
        {
            bool a = defaultValues;

            return a;
        }
    }

}
