/*
 * Collects and rewrites the tables referenced by query trees. Epo is a visitor that adds
 * resolver-approved table entries to a list it shares with its creator, descending into nested row
 * sets, join chains and subquery expressions, and rebuilding entries that an alias node names. Epm
 * links rewrite stages: m runs a stage's wy, records any failure in a shared error list, then
 * passes the same node and context to the next stage. Eps, EpK and EpZ each process both sides of
 * compound queries, visit the select with EmT, then rewrite its from chain or select list. Epg
 * pairs an EpR with an EvT.
 */
namespace sx230X
{
    /// <summary>
    /// Visitor that appends to the list passed to its constructor every table the resolver accepts,
    /// so results are read from that list after a BZ walk.
    /// </summary>
    internal sealed class Epo : EIx
    {
        private readonly EIZ<ERR> tables;
        private readonly pZ resolver;

        public Epo(EIZ<ERR> tables, pZ resolver)
        {
            this.tables = tables;
            this.resolver = resolver;
        }

        /// <summary>
        /// Sorts the table into one of three kinds, records the resolver's entry for it when eD
        /// approves, and looks inside when eJ approves; chained and source tables are then handled
        /// for every kind.
        /// </summary>
        public void SA(ERR table)
        {
            if(table.Am())
            {
                // eD decides whether the table is recorded; eI yields the entry actually stored,
                // which need not be the input table.
                if(this.resolver.eD(table, EpF.CachedRowSet))
                {
                    this.tables.Add(this.resolver.eI(table, EpF.CachedRowSet));
                }

                // The inner query is walked by a fresh collector with its own list, and that list
                // is merged only after BZ returns, so a failing walk adds no partial results.
                if(this.resolver.eJ(table, EpF.CachedRowSet))
                {
                    ERh query = table.Q();
                    EIZ<ERR> nested = new EIZ<ERR>();
                    Epo collector = new Epo(nested, this.resolver);
                    try
                    {
                        query.BZ(collector);
                    }
                    catch(System.Exception caught)
                    {
                        System.Exception ex = caught;
                        // Any exception from the inner walk is rethrown as lU tagged
                        // TableCollector, carrying Ba.ji's form of the cause.
                        throw new lU("TableCollector", Ba.ji(ex));
                    }

                    this.tables.E(nested);
                }
            }
            else if(table.Ar())
            {
                // Same steps as the branch above, for the row set form: tested with EpF.RowSet and
                // walking table.o() instead of table.Q().
                if(this.resolver.eD(table, EpF.RowSet))
                {
                    this.tables.Add(this.resolver.eI(table, EpF.RowSet));
                }

                if(this.resolver.eJ(table, EpF.RowSet))
                {
                    ERh query = table.o();
                    EIZ<ERR> nested = new EIZ<ERR>();
                    Epo collector = new Epo(nested, this.resolver);
                    try
                    {
                        query.BZ(collector);
                    }
                    catch(System.Exception caught)
                    {
                        System.Exception ex = caught;
                        throw new lU("TableCollector", Ba.ji(ex));
                    }

                    this.tables.E(nested);
                }
            }
            else
            {
                // A plain table is asked about under exactly one of Join or CrossJoin, chosen by
                // AH().
                if(!table.AH() && this.resolver.eD(table, EpF.Join))
                {
                    this.tables.Add(this.resolver.eI(table, EpF.Join));
                }

                if(table.AH() && this.resolver.eD(table, EpF.CrossJoin))
                {
                    this.tables.Add(this.resolver.eI(table, EpF.CrossJoin));
                }

                // Ax() starts a linked chain followed through h() until null; every linked table
                // is checked as a Join whatever AH() says.
                EvQ join = table.Ax();
                while(!(join == null))
                {
                    ERR joined = join.E();
                    if(this.resolver.eD(joined, EpF.Join))
                    {
                        this.tables.Add(this.resolver.eI(joined, EpF.Join));
                    }

                    join = join.h();
                }
            }

            // When AE() holds, the table reached through L().a() is processed by a recursive call,
            // so chained tables land in the list before this table's source table.
            if(table.AE())
            {
                ERR next = table.L().a();
                this.SA(next);
            }

            // A null source, or a name that Ba.ik rejects, adds nothing; otherwise the name
            // becomes a table through ERR.h and is checked as EpF.Table.
            ERU source = table.AA();
            if(!(source == null) && !Ba.ik(source.n()))
            {
                ERR sourceTable = ERR.h(source.n());
                if(this.resolver.eD(sourceTable, EpF.Table))
                {
                    this.tables.Add(this.resolver.eI(sourceTable, EpF.Table));
                }
            }
        }

        /// <summary>
        /// Nodes and columns contribute no tables.
        /// </summary>
        public void SA(EII node) { }

        public void SA(EvW column) { }

        /// <summary>
        /// EvN and EvF subqueries are walked by this collector itself, so their tables go straight
        /// into the same list; eJ is asked with a temporary ERR wrapping the query and a null
        /// alias, and other expression types are ignored.
        /// </summary>
        public void SA(Eva expression)
        {
            if(expression is EvN)
            {
                ERh query = ((EvN)expression).v();
                if(!this.resolver.eJ(new ERR(query, (string)null), EpF.CachedRowSet))
                {
                    return;
                }

                try
                {
                    query.BZ(this);
                }
                catch(System.Exception caught)
                {
                    System.Exception ex = caught;
                    throw new lU("TableCollector", Ba.ji(ex));
                }
            }
            else if(expression is EvF)
            {
                ERh query = ((EvF)expression).o();
                if(!this.resolver.eJ(new ERR(query, (string)null), EpF.CachedRowSet))
                {
                    return;
                }

                try
                {
                    query.BZ(this);
                }
                catch(System.Exception caught)
                {
                    System.Exception ex = caught;
                    throw new lU("TableCollector", Ba.ji(ex));
                }
            }
        }

        /// <summary>
        /// Every recorded entry whose s() matches alias.o() under Ba.nB is removed and replaced, at
        /// the end of the list, by a new entry built from alias.E(), the old s() and the old E().
        /// </summary>
        public void SA(EvB alias)
        {
            string name = alias.o();
            // Walking downward means re-added entries, placed at the end, sit above the current
            // index and are never revisited. Example: [A, B] with A matching at index 0 becomes
            // [B, A'] and the loop stops.
            int index = this.tables.a() - 1;
            while(index >= 0)
            {
                ERR current = this.tables.o(index);
                if(Ba.nB(current.s(), name))
                {
                    this.tables.RemoveAt(index);
                    this.tables.Add(new ERR(alias.E(), current.s(), current.E()));
                }

                index--;
            }
        }
    }

    /// <summary>
    /// Adds nothing to EJJ; it only forwards owner and columns.
    /// </summary>
    internal class Epv : EJJ
    {
        public Epv(EpN owner, EIZ<EvW> columns) : base(owner, columns) { }
    }

    /// <summary>
    /// Immutable pair: s() returns the EpR and j() the EvT given to the constructor.
    /// </summary>
    public sealed class Epg
    {
        private readonly EpR first;
        private readonly EvT second;
        public Epg(EpR first, EvT second)
        {
            this.first = first;
            this.second = second;
        }
        public EpR s()
        {
            EpR result = first;
            return result;
        }
        public EvT j()
        {
            EvT result = this.second;
            return result;
        }
    }

    /// <summary>
    /// Base of a chain of stages; n is the next stage, null ending the chain, and N is an optional
    /// list shared by the stages to collect failures.
    /// </summary>
    internal abstract class Epm : EpQ
    {
        protected internal readonly Epm n;
        protected internal readonly System.Collections.Generic.IList<System.Exception> N;
        public abstract void wy(EII node, KJ context);
        protected internal Epm(Epm next, System.Collections.Generic.IList<System.Exception> errors)
        {
            this.n = next;
            this.N = errors;
        }
        /// <summary>
        /// Catches any exception from wy instead of rethrowing it, adds it to N when N exists, then
        /// runs the next stage unless EKh.Q says otherwise; when nothing was thrown, EKh.Q receives
        /// null.
        /// </summary>
        public void m(EII node, KJ context)
        {
            System.Exception ex = null;
            try
            {
                this.wy(node, context);
            }
            catch(System.Exception caught)
            {
                ex = caught;
                if(!(N == null))
                {
                    N.Add(caught);
                }
            }
            finally
            {
                if(!(n == null) && !EKh.Q(ex))
                {
                    n.m(node, context);
                }
            }
        }
    }

    /// <summary>
    /// Stage that fills missing catalog and schema of tables from the context and qualifies nested
    /// row set queries the same way.
    /// </summary>
    internal sealed class Eps : Epm
    {
        public Eps(Epm next, System.Collections.Generic.IList<System.Exception> errors) : base(next, errors) { }

        public override void wy(EII node, KJ context)
        {
            if(node is ERh)
            {
                // ERI nodes are handled by processing t() and a() separately; any other ERh is
                // cast to ERF here, so it must be one.
                if(node is ERI)
                {
                    this.wy(((ERI)node).t(), context);
                    this.wy(((ERI)node).a(), context);
                }
                else
                {
                    ERF select = (ERF)node;
                    EmT visitor = new EmT(this, N, context);
                    node.BZ(visitor);
                    // Without a context nothing is qualified; a from table marked by AH() is also
                    // left as it is.
                    if(!(context == null))
                    {
                        ERR from = select.lF();
                        if(!(from == null) && !from.AH())
                        {
                            from = this.QualifyTable(from, context);
                            Ega joinItem = from.L();
                            // A join item is replaced only when QualifyTable returned a new
                            // instance; EQs.o rebuilds the chain around the replacement, and the
                            // walk continues from the qualified table's L(), so the next item
                            // comes from the rebuilt chain.
                            while(!(joinItem == null))
                            {
                                ERR qualified = this.QualifyTable(joinItem.a(), context);
                                if(!ReferenceEquals(qualified, joinItem.a()))
                                {
                                    from = EQs.o(from, joinItem, new Ega(joinItem.P(), qualified, joinItem.Y(), joinItem.W(), joinItem.h()));
                                }

                                joinItem = qualified.L();
                            }

                            // The chain is written back even when no item changed.
                            select.Sw(from);
                        }
                    }
                }
            }
            else if(node is Egc || node is ERZ || node is Evm)
            {
                // Egc, ERZ and Evm nodes get their own lF() table qualified when a context exists;
                // their subquery, if any, is then processed with the same context.
                if(!(context == null))
                {
                    node.Sw(this.QualifyTable(node.lF(), context));
                }
                ERh subquery;
                if(node is Egc)
                {
                    subquery = ((Egc)node).i();
                }
                else if(node is ERZ)
                {
                    subquery = ((ERZ)node).i();
                }
                else
                {
                    subquery = ((Evm)node).k();
                }

                if(!(subquery == null))
                {
                    this.wy(subquery, context);
                }
            }
        }

        /// <summary>
        /// Returns the same instance when nothing changes, which callers test with ReferenceEquals.
        /// A row set table has its inner query qualified by running wy over a temporary ERF whose
        /// from is that query and whose column list is empty; a new table is built only if that
        /// from was replaced.
        /// </summary>
        private ERR QualifyTable(ERR table, KJ context)
        {
            if(table.Ar())
            {
                ERF wrapper = new ERF(null);
                wrapper.Sw(table.o());
                wrapper.SR(new EIZ<EvW>());
                this.wy(wrapper, context);
                if(!ReferenceEquals(table.o(), wrapper.lF()))
                {
                    table = new ERR(null, null, null, table.E(), table.L(), wrapper.lF(), null, null);
                }

                return table;
            }

            // For tables of neither nested kind, a missing catalog m() and schema r() are each
            // filled on their own. Example: catalog null and schema "main" gives catalog xG() and
            // schema "main", keeping s(), E() and L().
            if(!table.Am())
            {
                if(table.m() == null || table.r() == null)
                {
                    string catalog = table.m();
                    string schema = table.r();
                    if(catalog == null)
                    {
                        catalog = context.xG();
                    }

                    if(schema == null)
                    {
                        schema = context.xF();
                    }

                    table = new ERR(catalog, schema, table.s(), table.E(), table.L());
                    return table;
                }
            }

            return table;
        }
    }

    /// <summary>
    /// Stage that gives nested tables in a select's from chain a prefixed alias after the EmT
    /// visit.
    /// </summary>
    internal sealed class EpK : Epm
    {
        public EpK(Epm next, System.Collections.Generic.IList<System.Exception> errors) : base(next, errors) { }

        public override void wy(EII node, KJ context)
        {
            if(!(node is ERh))
            {
                return;
            }

            if(node is ERI)
            {
                this.wy(((ERI)node).t(), context);
                this.wy(((ERI)node).a(), context);
            }
            else
            {
                EmT visitor = new EmT(this, N, context);
                node.BZ(visitor);
                ERF select = (ERF)node;
                // A select without a from is left unchanged.
                if(select.lF() == null)
                {
                    return;
                }

                ERR from = this.ApplyAnonymousAlias(select.lF());
                Ega joinItem = from.L();
                // Items are replaced through EQs.o only when the alias changed, and the walk
                // continues from the aliased table's L().
                while(!(joinItem == null))
                {
                    ERR original = joinItem.a();
                    ERR aliased = this.ApplyAnonymousAlias(original);
                    if(!ReferenceEquals(original, aliased))
                    {
                        Ega replacement = new Ega(joinItem.P(), aliased, joinItem.Y(), joinItem.W(), joinItem.h());
                        from = EQs.o(from, joinItem, replacement);
                    }

                    joinItem = aliased.L();
                }

                select.Sw(from);
            }
        }

        /// <summary>
        /// Prefixes the alias E() of either nested kind with ANONYMOUSALIAS__ unless EmB.m accepts
        /// it; example: alias t becomes ANONYMOUSALIAS__t. A new instance results only then,
        /// keeping s(), L() and the nested query.
        /// </summary>
        private ERR ApplyAnonymousAlias(ERR table)
        {
            ERR result;
            if(table.Am() && !EmB.m(table.E()))
            {
                table = new ERR(null, null, table.s(), AnonymousAliasPrefix + table.E(), table.L(), null, table.Q(), null, null, null);
            }

            if(table.Ar() && !EmB.m(table.E()))
            {
                table = new ERR(null, null, table.s(), AnonymousAliasPrefix + table.E(), table.L(), table.o(), null, null, null, null);
            }

            result = table;
            return result;
        }

        private static readonly string AnonymousAliasPrefix = "ANONYMOUSALIAS__";
    }

    /// <summary>
    /// Stage that renames EgE entries of the select list to c1, c2 and so on.
    /// </summary>
    internal sealed class EpZ : Epm
    {
        public EpZ(Epm next, System.Collections.Generic.IList<System.Exception> errors) : base(next, errors) { }

        public override void wy(EII node, KJ context)
        {
            if(!(node is ERh))
            {
                return;
            }

            if(node is ERI)
            {
                this.wy(((ERI)node).t(), context);
                this.wy(((ERI)node).a(), context);
            }
            else
            {
                EmT visitor = new EmT(this, N, context);
                node.BZ(visitor);
                ERF select = (ERF)node;
                if(select.lK() == null)
                {
                    return;
                }

                EIZ<EvW> columns = new EIZ<EvW>();
                // The counter grows before use, so the first renamed column is c1. Example: [x
                // where Tx() holds, EgE e, EgE f] becomes [x, c1, c2].
                int renamed = 0;
                EvE<EvW> items = select.lK().t();
                try
                {
                    while(items.MoveNext())
                    {
                        EvW current = items.Current;
                        // Columns for which Tx() holds, and columns that are not EgE, keep their
                        // place unchanged.
                        if(current.Tx())
                        {
                            columns.Add(current);
                        }
                        else if(current is EgE)
                        {
                            renamed++;
                            columns.Add(new EgE(current.r(), "c" + renamed, ((EgE)current).Y(), ((EgE)current).o()));
                        }
                        else
                        {
                            columns.Add(current);
                        }
                    }
                }
                finally
                {
                    // The enumerator is released through IDisposable whether or not the loop
                    // throws.
                    if(!(items == null))
                    {
                        ((System.IDisposable)items).Dispose();
                    }
                }

                // The select list is replaced only when at least one column was renamed; otherwise
                // the original list stays.
                if(renamed > 0)
                {
                    select.SR(columns);
                }
            }
        }
    }
}
