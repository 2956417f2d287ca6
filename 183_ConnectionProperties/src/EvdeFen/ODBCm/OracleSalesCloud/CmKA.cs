/*
 * Defines an abstract statement base, two query classes built on it, and a configuration
 * statement. CJS holds expressions bkm, s and bkn plus flag A, and turns bkm and s into ints with
 * -1 as the fallback. CJZ adds columns, two criteria, grouping, ordering, tables and joins, and
 * Cmy adds a target table and a name expression on top of CJZ. CJF parses either a SCHEMA CACHE or
 * a MAX CONNECTIONS clause into its two settings. CJF, CJZ and Cmy copy through pG, which builds
 * an empty instance with a null context and lets the chain of pV overrides copy each level's
 * fields, base first.
 */
using System;

namespace EvdeFen.ODBCm.OracleSalesCloud
{
    /// <summary>
    /// Abstract base holding expressions bkm, s and bkn and flag A. The virtual members give
    /// defaults for subclasses that keep no such state; CJZ overrides them with its distinct,
    /// joins, groupBy and group-flag fields.
    /// </summary>
    internal abstract class CJS : CoC
    {
        protected Cov bkm;
        protected Cov s;
        protected Cov bkn;

        public abstract void En(Cod<CJr> orderBy);

        public abstract Cod<CJr> Ek();

        protected bool A = false;

        protected CJS(CCJ context) : base(context)
        {
        }

        public virtual bool Ei()
        {
            return false;
        }

        public virtual void EL(bool value)
        {
        }

        public virtual Cod<CJd> Eo()
        {
            // A fresh empty list is returned on each call, so anything added to it is not kept.
            return new Cod<CJd>();
        }

        public virtual Cod<Cov> Ep()
        {
            return new Cod<Cov>();
        }

        public virtual bool EE()
        {
            return false;
        }

        public void q(bool value)
        {
            A = value;
        }

        public bool x()
        {
            return A;
        }

        public void x(Cov value)
        {
            s = value;
        }

        public Cov Y()
        {
            return s;
        }

        public void l(Cov value)
        {
            bkm = value;
        }

        public Cov R()
        {
            return bkm;
        }

        /// <summary>
        /// Evaluates s through pB().D(-1). A null s or any exception during evaluation gives -1, so
        /// -1 stands for both a missing and a failed value.
        /// </summary>
        public int g()
        {
            try
            {
                if (s != null)
                {
                    return s.pB().D(-1);
                }
            }
            catch (Exception) { }
            return -1;
        }

        /// <summary>
        /// Same pattern as g(), applied to bkm.
        /// </summary>
        public int O()
        {
            try
            {
                if (bkm != null)
                {
                    return bkm.pB().D(-1);
                }
            }
            catch (Exception) { }
            return -1;
        }

        public bool e()
        {
            // Hands the column list from pf() to CmG.N.
            return CmG.N(pf());
        }

        protected override void pV(CoC source)
        {
            base.pV(source);
            CJS other = (CJS)source;
            // Each expression is cloned through its own pG, so the copy shares no expression
            // objects with source; A is copied by value.
            bkm = other.bkm == null ? null : (Cov)other.bkm.pG();
            s = other.s == null ? null : (Cov)other.s.pG();
            bkn = other.bkn == null ? null : (Cov)other.bkn.pG();
            A = other.A;
        }
    }
    /// <summary>
    /// Statement holding two settings read by l: whether SCHEMA CACHE was given, and the MAX
    /// CONNECTIONS count, which stays -1 when not set.
    /// </summary>
    internal class CJF : CoC
    {
        private bool cacheSchema = false;
        private int maxConnections = -1;

        public CJF(CAE tokenizer, CCJ context) : base(context)
        {
            l(tokenizer);
        }

        private CJF(CCJ context) : base(context)
        {
        }

        /// <summary>
        /// After the first tokenizer.g(), the peeked token decides the branch. SCHEMA must be
        /// followed by CACHE, MAX by CONNECTIONS and an integer, and any other token throws a
        /// syntax error naming it. A single call sets only one of the two settings.
        /// </summary>
        public void l(CAE tokenizer)
        {
            tokenizer.g();
            CAC token = tokenizer.S();
            if (token.Equals((object)"SCHEMA"))
            {
                tokenizer.g();
                tokenizer.g("CACHE");
                cacheSchema = true;
            }
            else if (token.Equals((object)"MAX"))
            {
                tokenizer.g();
                tokenizer.g("CONNECTIONS");
                // Any exception in this block, whether from tokenizer.g() or from int.Parse on
                // text like "ten" or a number beyond int range, becomes the integer-expected
                // error. If tokenizer.g() itself throws, token is not reassigned, so the message
                // names the token peeked earlier. With "12", maxConnections becomes 12.
                try
                {
                    token = tokenizer.g();
                    maxConnections = int.Parse(token.K);
                }
                catch (Exception)
                {
                    throw tokenizer.v(CmT.l("Syntax error near [{0}]. Expected an integer value.", new object[] { token.K }));
                }
            }
            else
            {
                throw tokenizer.v(CmT.l("Syntax error near [{0}]", new object[] { token.K }));
            }
        }

        public bool g()
        {
            return cacheSchema;
        }

        public int c()
        {
            return maxConnections;
        }

        public override object pG()
        {
            CJF copy = new CJF(null);
            copy.pV(this);
            return copy;
        }

        protected override void pV(CoC source)
        {
            base.pV(source);
            CJF other = (CJF)source;
            cacheSchema = other.cacheSchema;
            maxConnections = other.maxConnections;
        }

        public override void pX(WZ visitor)
        {
        }
    }
    /// <summary>
    /// Query statement with columns, criteria and secondaryCriteria, ordering, grouping, a table
    /// list whose first entry is mirrored in the inherited h, and a joins list that is passed with
    /// h to CmG.S at construction.
    /// </summary>
    internal class CJZ : CJS
    {
        private Cod<Con> columns;
        private Cor secondaryCriteria;
        private Cor criteria;
        private Cod<CJr> orderBy = new Cod<CJr>();
        private Cod<Cov> groupBy = new Cod<Cov>();
        private Cod<CmI> tables = new Cod<CmI>();
        private Cod<CJd> joins = new Cod<CJd>();
        private bool distinct = false;
        private bool groupFlag = false;

        public CJZ(CCJ context) : base(context)
        {
        }

        public CJZ(CCJ context, int value) : base(context)
        {
            // Stores value in the inherited bjq and leaves columns and both criteria null.
            bjq = value;
        }

        public CJZ(Cod<Con> columns, Cor secondaryCriteria, Cor criteria, Cod<CJr> orderBy, Cod<Cov> groupBy, bool groupFlag, Cod<CmI> tables, Cod<Cmp> parameters, bool distinct, Cov firstLimit, Cov secondLimit, bool flag, CCJ context) : base(context)
        {
            this.columns = columns;
            this.secondaryCriteria = secondaryCriteria;
            this.criteria = criteria;
            this.orderBy = orderBy;
            this.groupBy = groupBy;
            this.groupFlag = groupFlag;
            this.tables = tables;
            bjp = parameters;
            // h is set from the first table before CmG.S(joins, h) runs below, so these steps must
            // stay in this order.
            h = tables.j(0);
            this.distinct = distinct;
            bkm = firstLimit;
            s = secondLimit;
            A = flag;
            CmG.S(joins, h);
        }

        public CJZ(Cod<Con> columns, Cor secondaryCriteria, Cor criteria, Cod<CJr> orderBy, Cod<Cov> groupBy, bool groupFlag, CmI table, Cod<Cmp> parameters, bool distinct, Cov firstLimit, Cov secondLimit, bool flag, CCJ context) : base(context)
        {
            this.columns = columns;
            this.secondaryCriteria = secondaryCriteria;
            this.criteria = criteria;
            this.orderBy = orderBy;
            this.groupBy = groupBy;
            this.groupFlag = groupFlag;
            h = table;
            // Unlike the list-taking constructor, this one keeps the default tables list and adds
            // the single table to it.
            tables.Add(table);
            bjp = parameters;
            this.distinct = distinct;
            bkm = firstLimit;
            s = secondLimit;
            A = flag;
            CmG.S(joins, h);
        }

        public override void pX(WZ visitor)
        {
            // The node itself is visited first, then every column, then every table, then
            // secondaryCriteria and criteria when present; orderBy, groupBy and joins are not
            // walked. columns must be non-null here, unlike in pf(), which substitutes an empty
            // list.
            visitor.@is(this);

            CoQ<Con> columnEnumerator = columns.b();
            try
            {
                while (columnEnumerator.MoveNext())
                {
                    columnEnumerator.Current.pX(visitor);
                }
            }
            finally
            {
                if (columnEnumerator != null)
                {
                    ((IDisposable)columnEnumerator).Dispose();
                }
            }

            CoQ<CmI> tableEnumerator = tables.b();
            try
            {
                while (tableEnumerator.MoveNext())
                {
                    tableEnumerator.Current.pX(visitor);
                }
            }
            finally
            {
                if (tableEnumerator != null)
                {
                    ((IDisposable)tableEnumerator).Dispose();
                }
            }

            if (secondaryCriteria != null)
            {
                secondaryCriteria.pX(visitor);
            }
            if (criteria != null)
            {
                criteria.pX(visitor);
            }
        }

        public override Cod<Con> pf()
        {
            // A null columns gives a new empty list on each call, so adding to the result does not
            // set columns; pw does that.
            if (columns == null)
            {
                return new Cod<Con>();
            }
            else
            {
                return columns;
            }
        }

        public override Cor pX()
        {
            return criteria;
        }

        public override void py(Cor value)
        {
            criteria = value;
        }

        public override bool Ei()
        {
            return distinct;
        }

        public override void EL(bool value)
        {
            distinct = value;
        }

        public override CmI ps()
        {
            // Prefers the first table in the list and falls back to h only when the list is null
            // or empty.
            if (tables != null && tables.e() > 0)
            {
                return tables.j(0);
            }
            else
            {
                return h;
            }
        }

        public override Cod<Cov> Ep()
        {
            return groupBy;
        }

        public override bool EE()
        {
            return groupFlag;
        }

        public override void En(Cod<CJr> value)
        {
            orderBy = value;
        }

        public override Cod<CJr> Ek()
        {
            return orderBy;
        }

        /// <summary>
        /// Looks the name up in three stages, each run only if nothing was found before: the base
        /// lookup, then each table matched by WI.FF against x() and Y() (and against its g() table
        /// when set), then the R() table of each join. The table loop stops at the first match, but
        /// the join loop has no break, so when several joins match the last one wins.
        /// </summary>
        public override CmI pr(string name)
        {
            CmI result = base.pr(name);
            if (result == null && b() != null)
            {
                CoQ<CmI> tableEnumerator = b().b();
                try
                {
                    while (tableEnumerator.MoveNext())
                    {
                        CmI table = tableEnumerator.Current;
                        if (WI.FF(name, table.x()) || WI.FF(name, table.Y()))
                        {
                            result = table;
                            break;
                        }
                        if (table.g() != null)
                        {
                            if (WI.FF(name, table.g().x()) || WI.FF(name, table.g().Y()))
                            {
                                result = table.g();
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    if (tableEnumerator != null)
                    {
                        ((IDisposable)tableEnumerator).Dispose();
                    }
                }
            }
            if (result == null && Eo() != null)
            {
                CoQ<CJd> joinEnumerator = Eo().b();
                try
                {
                    while (joinEnumerator.MoveNext())
                    {
                        CJd join = joinEnumerator.Current;
                        if (join.R() != null)
                        {
                            if (WI.FF(name, join.R().x()) || WI.FF(name, join.R().Y()))
                            {
                                result = join.R();
                            }
                        }
                    }
                }
                finally
                {
                    if (joinEnumerator != null)
                    {
                        ((IDisposable)joinEnumerator).Dispose();
                    }
                }
            }
            return result;
        }

        public override Cod<CJd> Eo()
        {
            return joins;
        }

        public void b(CmI table)
        {
            tables.Add(table);
        }

        /// <summary>
        /// AND-s a condition onto any existing criteria. With criteria A, calling pu(B) and then
        /// pu(C) gives CoH(CoH(A, And, B), And, C); with no criteria, B becomes the criteria
        /// itself.
        /// </summary>
        public override void pu(Cor value)
        {
            if (criteria == null)
            {
                criteria = value;
                return;
            }
            criteria = new CoH(criteria, CJK.And, value);
        }

        public Cod<CmI> b()
        {
            return tables;
        }

        /// <summary>
        /// Replaces the table list and keeps h in step with its first entry, or null for an empty
        /// list; a null value throws NullReferenceException at tables.e().
        /// </summary>
        public void D(Cod<CmI> value)
        {
            tables = value;
            if (tables.e() > 0)
            {
                h = tables.j(0);
                return;
            }
            h = null;
        }

        /// <summary>
        /// Makes table the first table. An empty list gets it added, otherwise tables.O(0, table)
        /// is used, and in both cases h is set to match.
        /// </summary>
        public override void pB(CmI table)
        {
            if (tables.e() == 0)
            {
                tables.Add(table);
            }
            else
            {
                tables.O(0, table);
            }
            h = table;
        }

        public Cor F()
        {
            return secondaryCriteria;
        }

        public override void pw(Cod<Con> value)
        {
            columns = value;
        }

        public void U(Cor value)
        {
            secondaryCriteria = value;
        }

        public void K(Cod<Cov> value, bool flag)
        {
            // groupBy and groupFlag are set together; EE() reads the flag back.
            groupFlag = flag;
            groupBy = value;
        }

        public override object pG()
        {
            CJZ copy = new CJZ(null);
            copy.pV(this);
            return copy;
        }

        protected override void pV(CoC source)
        {
            // The base copies the inherited expressions and A first. Then every list and both
            // criteria are cloned through pG, with null staying null, and distinct and groupFlag
            // are copied by value.
            base.pV(source);
            CJZ other = (CJZ)source;
            columns = other.columns == null ? null : (Cod<Con>)other.columns.pG();
            secondaryCriteria = other.secondaryCriteria == null ? null : (Cor)other.secondaryCriteria.pG();
            criteria = other.criteria == null ? null : (Cor)other.criteria.pG();
            orderBy = other.orderBy == null ? null : (Cod<CJr>)other.orderBy.pG();
            groupBy = other.groupBy == null ? null : (Cod<Cov>)other.groupBy.pG();
            tables = other.tables == null ? null : (Cod<CmI>)other.tables.pG();
            joins = other.joins == null ? null : (Cod<CJd>)other.joins.pG();
            distinct = other.distinct;
            groupFlag = other.groupFlag;
        }
    }
    /// <summary>
    /// CJZ variant with a target table and a Cmp name expression. Its e, O and F hide the inherited
    /// members with new, so calls through a CJZ or CJS reference reach the base versions instead.
    /// </summary>
    internal class Cmy : CJZ
    {
        private CmI target;
        private Cmp nameExpression;

        public Cmy(CCJ context) : base(context)
        {
        }

        public Cmy(CmI target, Cmp nameExpression, Cod<Con> columns, Cor secondaryCriteria, Cor criteria, Cod<CJr> orderBy, Cod<Cov> groupBy, bool groupFlag, Cod<CmI> tables, Cod<Cmp> parameters, bool distinct, Cov firstLimit, Cov secondLimit, bool flag, CCJ context) : base(columns, secondaryCriteria, criteria, orderBy, groupBy, groupFlag, tables, parameters, distinct, firstLimit, secondLimit, flag, context)
        {
            this.target = target;
            this.nameExpression = nameExpression;
        }

        /// <summary>
        /// Returns the name expression's value through m(null), or null when no name expression was
        /// given.
        /// </summary>
        public new string e()
        {
            if (nameExpression == null)
            {
                return null;
            }
            return nameExpression.pB().m(null);
        }

        public Cmp l()
        {
            return nameExpression;
        }

        public new CmI O()
        {
            return target;
        }

        /// <summary>
        /// Builds a plain CJZ from this object's current state without cloning, so column,
        /// criteria, ordering, grouping and table objects are shared and changes to them show in
        /// both. Because it uses the list-taking constructor, h is recomputed from the first table
        /// and CmG.S runs on a fresh joins list.
        /// </summary>
        public new CJZ F()
        {
            return new CJZ(pf(), base.F(), pX(), Ek(), Ep(), EE(), b(), N(), Ei(), R(), Y(), x(), ((CoC)this).R());
        }

        public override object pG()
        {
            Cmy copy = new Cmy(null);
            copy.pV(this);
            return copy;
        }

        protected override void pV(CoC source)
        {
            base.pV(source);
            Cmy other = (Cmy)source;
            // After the CJZ fields, target and nameExpression are deep-copied through their own
            // pG.
            target = other.target == null ? null : (CmI)other.target.pG();
            nameExpression = other.nameExpression == null ? null : (Cmp)other.nameExpression.pG();
        }
    }
}
