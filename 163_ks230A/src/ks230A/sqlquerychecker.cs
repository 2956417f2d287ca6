/*
 * Validates the qualifiers in a query against the tables it can reach, raising the alias errors
 * below. PdX is handed to JB as a visitor. For a table, it walks the join chain, collecting table
 * lists with Pwi and checking each join condition through a Pdl. It resolves other qualified items
 * with W against its own list and checks each subquery with a new PdX. Pdl.v checks the query
 * behind a table with a collector pass followed by a PdX pass. PdC holds the state and defaults
 * shared by Pdu and PdS.
 */
using System;
namespace ks230A {
    internal sealed class PdX : Pbd
    {
        private readonly PoN<PdM> tables;
        public PdX(PoN<PdM> knownTables) {
            tables = knownTables;
        }

        /// <summary>
        /// Before the loop, outerTables holds what the Pdr collector gathered from the first table,
        /// and Pdl.v has checked that table's own query. Each step gathers the joined side into
        /// innerTables with a Pdg collector and checks the join condition against both lists. It
        /// then checks the joined table's query and passes innerTables to outerTables.i, so the
        /// next condition is resolved with the updated list. The loop stops when Ab() is false.
        /// </summary>
        public void JZ(PdM table)
        {
            var outerTables = new PoN<PdM>();
            var outerCollector = new Pwi(outerTables, new Pdr());
            Pdl.v(table);
            // Failures from collection and from each join's checks are rethrown as a uu tagged
            // SqlQueryChecker with SH.Un(ex); Pdl.v wraps its own failures.
            try
            {
                table.JB(outerCollector);
            }
            catch (Exception ex)
            {
                throw new uu("SqlQueryChecker", SH.Un(ex));
            }
            while (table.Ab())
            {
                PNl join = table.U();
                var innerTables = new PoN<PdM>();
                var innerCollector = new Pwi(innerTables, new Pdg());
                try
                {
                    join.a().JB(innerCollector);
                }
                catch (Exception ex)
                {
                    throw new uu("SqlQueryChecker", SH.Un(ex));
                }
                // A join without a condition is still advanced past and merged.
                if (join.i() != null)
                {
                    var relationChecker = new Pdl(outerTables, innerTables);
                    try
                    {
                        join.i().JB(relationChecker);
                    }
                    catch (Exception ex)
                    {
                        throw new uu("SqlQueryChecker", SH.Un(ex));
                    }
                }
                table = join.a();
                Pdl.v(table);
                outerTables.i(innerTables);
            }
        }

        /// <summary>
        /// Ignored; Pdu.JB still passes this visitor on to the query's clauses.
        /// </summary>
        public void JZ(PoS query)
        {
        }

        public void JZ(Por item)
        {
            // Both passes share one list, the AD() result of tables. A Pwi collector runs over the
            // subquery first, then a new PdX checks the subquery against that list, so the check
            // sees whatever the collector put there.
            if (item is PdH)
            {
                var subqueryTables = (PoN<PdM>)tables.AD();
                var collector = new Pwi(subqueryTables, new Pdr());
                var subquery = ((Pdk)item.Tx()).Tw();

                try
                {
                    subquery.JB(collector);
                    subquery.JB(new PdX(subqueryTables));
                }
                catch (Exception ex)
                {
                    throw new uu("SqlQueryChecker", SH.Un(ex));
                }
            }
            else if (item is PQw)
            {
                var operands = ((PQw)item).X();
                using (var iterator = operands.F())
                {
                    while (iterator.MoveNext())
                    {
                        var operand = iterator.Current;
                        CheckOperand(operand);
                    }
                }
            }
            else if (item is PNd)
            {
                var expression = (PNw)item.Tx();
                if (expression.y() != null)
                {
                    CheckOperand(expression.y());
                }
                if (expression.g() != null)
                {
                    CheckOperand(expression.g());
                }
            }
            else
            {
                // Items of other kinds are resolved against tables only; the null inner list means
                // a single FindTable call.
                W(item, tables, null);
            }
        }

        /// <summary>
        /// Only PQi comparisons are inspected, and each side that is a Por goes through JZ(Por);
        /// other conditions pass unchecked.
        /// </summary>
        public void JZ(PQl condition)
        {
            if (condition is PQi)
            {
                var comparison = (PQi)condition;
                if (comparison.X() is Por)
                {
                    JZ((Por)comparison.X());
                }
                if (comparison.k() is Por)
                {
                    JZ((Por)comparison.k());
                }
            }
        }

        public void JZ(PQX item)
        {

        }

        /// <summary>
        /// Items without TL() are not checked. outerTables is searched before innerTables, so a
        /// table found in both resolves to the outer one; no match throws. A found table with AW()
        /// true must pass SH.EH against the qualifier's alias, else the alias-specified error is
        /// thrown. Then qualifier.X() and qualifier.k() must both pass SH.PP, else the
        /// extra-identifiers error is thrown. Tables with AW() false are accepted once found.
        /// </summary>
        public static void W(Por item, PoN<PdM> outerTables, PoN<PdM> innerTables)
        {
            if (item.TL() == null)
            {
                return;
            }
            var alias = item.TL().g();
            PdM table = null;
            if (outerTables != null)
            {
                table = FindTable(alias, outerTables);
            }
            if (table == null && innerTables != null)
            {
                table = FindTable(alias, innerTables);
            }
            
            var qualifier = item.TL();
            var qualifierAlias = qualifier.g();
            if (table == null)
            {
                throw PgP.b("SqlQueryChecker", "No table found with the alias '{0}'.", qualifierAlias);
            }
            if (table.AW())
            {
                if (SH.EH(table.g(), qualifierAlias))
                {
                    if (!(SH.PP(qualifier.X()) && SH.PP(qualifier.k())))
                    {
                        throw PgP.b("SqlQueryChecker", "The {0} qualifier is invalid because it has extra identifiers before the table alias identifier.", item.g());
                    }
                }
                else
                {
                    throw PgP.b("SqlQueryChecker", "The {0} qualifier is invalid because an alias is specified for the {1} table.", item.g(), table.W());
                }
            }

        }

        /// <summary>
        /// First choice is the last candidate with AW() false whose y() passes SH.EQ with alias.
        /// Next is the last candidate with AW() true whose g() passes. Only then comes the first
        /// candidate in list order whose y() or g() passes. So a candidate with AW() true that
        /// passes on y() alone is found only by the third pass. Returns null when nothing passes.
        /// </summary>
        private static PdM FindTable(string alias, PoN<PdM> candidates)
        {
            PdM nameMatch = null;
            using (var iterator = candidates.F())
            {
                while (iterator.MoveNext())
                {
                    var candidate = iterator.Current;
                    // There is no break, so of two qualifying candidates the later one is kept;
                    // this holds in both of the first two loops.
                    if (!candidate.AW() && SH.EQ(alias, candidate.y()))
                    {
                        nameMatch = candidate;
                    }
                }
            }
            PdM aliasMatch = null;
            using (var iterator = candidates.F())
            {
                while (iterator.MoveNext())
                {
                    var candidate = iterator.Current;
                    if (candidate.AW() && SH.EQ(alias, candidate.g()))
                    {
                        aliasMatch = candidate;
                    }
                }
            }
            PdM result;
            if (nameMatch != null)
            {
                result = nameMatch;
                return result;
            }
            if (aliasMatch != null)
            {
                result = aliasMatch;
                return result;
            }
            using (var iterator = candidates.F())
            {
                while (iterator.MoveNext())
                {
                    var candidate = iterator.Current;
                    if (SH.EQ(alias, candidate.y()))
                    {
                        result = candidate;
                        return result;
                    }
                    if (SH.EQ(alias, candidate.g()))
                    {
                        result = candidate;
                        return result;
                    }
                }
            }
            result = null;
            return result;
        }
        /// <summary>
        /// Operands that are neither Por nor PQi are not checked.
        /// </summary>
        private void CheckOperand(Pot operand)
        {
            if(operand is Por)
            {
                JZ((Por)operand);
            }
            else if (operand is PQi)
            {
                JZ((PQl)operand);
            }
        }
    }
    
    /// <summary>
    /// Checks one join condition: only the PQl callback acts, resolving both sides of a comparison
    /// with W, outer tables before inner.
    /// </summary>
    internal sealed class Pdl : Pbd 
    {
        private readonly PoN<PdM> outerTables;
        private readonly PoN<PdM> innerTables;
        public Pdl(PoN<PdM> outer, PoN<PdM> inner)
        {
            outerTables = outer;
            innerTables = inner;
        }

        public void JZ(PdM table)
        {
        }

        public void JZ(PoS query)
        {

        }

        public void JZ(Por item)
        {

        }

        public void JZ(PQl condition)
        {
            if (condition is PQi) {
                var comparison = (PQi)condition;
                // A comparison with any non-Por side is skipped whole, including a side that is a
                // Por.
                if (!(comparison.X() is Por))
                {
                    return;
                }
                if (!(comparison.k() is Por))
                {
                    return;
                }
                var left = (Por)comparison.X();
                var right = (Por)comparison.k();
                PdX.W(left, outerTables, innerTables);
                PdX.W(right, outerTables, innerTables);
            }
        }

        public void JZ(PQX item)
        {
        }
        /// <summary>
        /// For tables with Ak(), table.b() is checked. For tables with Ay(), E() is wrapped in a
        /// Pdu whose only select item is a PwX, with empty lists, no condition or union and a null
        /// context, so the same check applies. Failures are rethrown as uu tagged
        /// SqlTableRelationChecker, wrapping any SqlQueryChecker error from within.
        /// </summary>
        public static void v(PdM table)
        {
            if (table.Ak())
            {
                var query = table.b();
                try
                {
                    CheckQuery(query);
                }
                catch (Exception ex)
                {
                    throw new uu("SqlTableRelationChecker", SH.Un(ex));
                }
            }
            else if (table.Ay())
            {
                var innerTable = table.E();
                try
                { 
                    var selectItems = new PoN<Por>();
                    selectItems.Add(new PwX());
                    var query = new Pdu(selectItems, null, null, new PoN<PNt>(), new PoN<Pot>(), false, innerTable, new PoN<PwF>(), false, null, null, false, null);
                    CheckQuery(query);
                }
                catch (Exception ex)
                {
                    throw new uu("SqlTableRelationChecker", SH.Un(ex));
                }
            }
        }

        /// <summary>
        /// The collector pass must come first, since the PdX checks against whatever that pass left
        /// in queryTables.
        /// </summary>
        private static void CheckQuery(PdC query)
        {
            var queryTables = new PoN<PdM>();
            var collector = new Pwi(queryTables, new Pdr());
            query.JB(collector);
            query.JB(new PdX(queryTables));
        }

    }
    /// <summary>
    /// Subclass defaults: TJ and TT return false and IV does nothing. TI and TA return a new empty
    /// list on each call, so anything added to those results is lost.
    /// </summary>
    public abstract class PdC : PoS
    {
        protected Pot K;
        protected Pot c;
        protected Pot h;
        protected bool caj = false;
        protected PdQ cak;
        protected Pot L;
        protected PNN cal;
        protected PdC(oF context) : base(context) { }
        public virtual bool TJ() {
            bool result;
            result = false;
            return result;
        }

        public virtual void IV(bool value) { }

        public virtual PoN<PNl> TI()
        {
            PoN<PNl> result;
            result = new PoN<PNl>();
            return result;
        }
        public virtual PoN<Pot> TA()
        {
            PoN<Pot> result;
            result = new PoN<Pot>();
            return result;
        }
        public virtual bool TT()
        {
            bool result;
            result = false;
            return result;
        }
        public abstract void IG(PoN<PNt> items);
        public abstract PoN<PNt> TV();
        public void t(bool value) => caj = value;
        public bool b() => caj;
        public void F(Pot value) => c = value;
        public Pot l() => c;
        public void y(Pot value) => K = value;
        public Pot g() => K;
        public void g(Pot value) => L = value;
        public Pot R() => L;
        /// <summary>
        /// Returns -1 when c is null or when c.AZ().y(-1) throws, else that call's result. d does
        /// the same with K; Pdu constructors fill K from their first argument and c from their
        /// second.
        /// </summary>
        public int P()
        {
            int defaultValue = -1;
            int result;
            try
            {
                if (c != null)
                {
                    result = c.AZ().y(defaultValue);
                }
                else
                {
                    result = defaultValue;
                }
            }
            catch (Exception)
            {
                result = defaultValue;
            }
            return result;
        }
        public int d()
        {
            int defaultValue = -1;
            int result;
            try
            {
                if (K != null)
                {
                    result = K.AZ().y(defaultValue);
                }
                else
                {
                    result = defaultValue;
                }
            }
            catch (Exception)
            {
                result = defaultValue;
            }
            return result;
        }

        public PdQ X() => cak;        

        public void l(PdQ value) => cak = value;

        public bool F() => PtX.n(AN());

        public void s(PNN value) => cal = value;

        public PNN t() => cal;

        /// <summary>
        /// K, c, caj, cak, L and cal are shared by reference; only h is deep-copied.
        /// </summary>
        protected override void Ir(PoS source)
        {
            base.Ir(source);
            var other = (PdC)source;
            K = other.K;
            c = other.c;
            h = other.h == null ? null : (Pot)other.h.AD();
            caj = other.caj;
            cak = other.cak;
            L = other.L;
            cal = other.cal;
        }
    }
}
