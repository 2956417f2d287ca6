/*
 * Extends the source-query build with a cached-table step and source re-resolution. Bind runs the
 * base binding, then runs KGF over k, gathers column metadata for every table the query names
 * through the first FiS plan in the ww() chain, and passes that map to KGE. NeedsRebuild
 * re-resolves the source and reports whether it changed. BuildPlan reuses the stored e while its
 * source text still matches k. AfterBuild hands each finished statement to the object from
 * egj.Ie().
 */
using System;

namespace QuickBooksAdapter
{
    internal class CachedQueryBuilder : SourceQueryBuilder
    {
        public CachedQueryBuilder()
        {
        }

        protected internal override void Bind()
        {
            base.Bind();
            if (egs.n())
            {
                return;
            }
            // When all six of these accessors return null, neither KGF nor KGE runs.
            if (k.i() == null && k.z() == null && k.ss() == null && k.u() == null && k.sQ() == null && k.sj() == null)
            {
                return;
            }
            new KGF(egj).s(k);
            KeyValueMap<string, ResultColumns> knownColumns = new KeyValueMap<string, ResultColumns>();
            // Follows the chain through QM() until null, but only the first FiS plan is used; the
            // loop breaks after it whether or not metadata was read.
            for (QueryPlan plan = this.ww(); plan != null; plan = plan.QM())
            {
                if (plan is FiS)
                {
                    // An exception here ends collection, and KGE still runs with the entries
                    // already added.
                    try
                    {
                        FiS metadata = new FiS(egj, null);
                        ColumnList<TableMeta> tables = FMi.CX(k.K());
                        if (tables != null)
                        {
                            using (ColumnEnumerator<TableMeta> enumerator = tables.W())
                            {
                                while (enumerator.MoveNext())
                                {
                                    TableMeta table = enumerator.Current;
                                    ColumnInfo[] columns = metadata.kb(table.eL(), table.ee(), table.eT());
                                    if (columns != null)
                                    {
                                        // Entries are keyed by the table's eT(); a table whose
                                        // kb() returns null gets no entry.
                                        knownColumns.x(table.eT(), new ResultColumns(columns));
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    break;
                }
            }
            new KGE(egj, knownColumns).s(k);
        }

        protected internal override Statement AfterBuild(Statement statement)
        {
            statement = base.AfterBuild(statement);
            FRl tracker = egj.Ie();
            tracker.d(egp, k, statement);
            return statement;
        }

        protected internal override Statement BuildPlan()
        {
            int limit = f();
            QueryPlan plan = this.ww();
            // Reuse needs both e and egk to be set and the source text in e to equal k.l() under
            // ordinal comparison; any other case builds a new EUn request and stores the result in
            // e for the next call.
            if (e != null && egk != null && String.Equals(e.NZ().l().l(), k.l(), StringComparison.Ordinal))
            {
                return plan.kZ(e, S, limit);
            }
            EUn request = new EUn(k, this.O(), (string)null, (string)null);
            e = J(plan, request);
            return plan.kZ(e, S, limit);
        }

        public override bool NeedsRebuild()
        {
            bool changed = false;
            if (k.i() != null)
            {
                FMi.Cj(k.i());
            }
            // Captured before SetSource so that the reference check below can tell whether k.K()
            // was replaced.
            QueryNode previous = k.K();
            SetSource(k);
            if (!egs.n() && egj.Xa((Fzj)46, false) && egp != null && !StringHelper2.No(egp.eT()))
            {
                QuerySource resolved = KGH.c(k, (BuilderBase)this);
                if (!resolved.Equals((object)k))
                {
                    changed = true;
                    u(resolved);
                }
            }
            if (egj.Xa((Fzj)9, true) && k.i() != null && k.i().LF() != null && k.i().LF().eM())
            {
                FieldValue value = k.i().LF().eG();
                // A flag-3 value that fails x(true) only sets egm to 2, while a value equal to
                // true swaps in a new source wrapping k.i() and counts as a change.
                if (value.n() == (ValueFlag)3 && !value.x(true))
                {
                    egm = 2;
                }
                else if (value.Equals((object)true))
                {
                    QueryDefinition definition = QueryDefinition.l();
                    definition.O((QueryNode)k.i());
                    definition.d(null);
                    u(QuerySource.l(definition.g()));
                    changed = true;
                }
            }
            // Compared by reference, so an equal but new node still counts as changed and triggers
            // wQ().
            if ((object)previous != (object)k.K())
            {
                changed = true;
                wQ();
            }
            // base.NeedsRebuild() always runs, because |= evaluates its right side even when
            // changed is already true.
            changed |= base.NeedsRebuild();
            return changed;
        }

        public override bool RequiresRuntimeSource()
        {
            bool forced = egj.Xa((Fzj)125, false);
            // Any one of the four conditions is enough; a null k.i() short-circuits before n() is
            // read.
            return egs.n() || forced || k.i() == null || !k.i().n().Equals("");
        }
    }
}
