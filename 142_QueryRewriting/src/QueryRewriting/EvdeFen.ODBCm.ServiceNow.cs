/*
 * Rewrites query trees. Five IRewriteRule classes each pair a Matches test with a Rewrite that
 * builds a replacement FunctionCall named CASE, SYSTEM_VARIABLE or STDEV. ExpressionRebuilder
 * rebuilds a single node with a new alias or table source, and ColumnQualifier and
 * SubqueryLifter.LiftState use it when they replace ColumnRef nodes. CachedSchemaProvider
 * implements IContext over one ProviderConnection and keeps lookup results per key. The three
 * BaseVisitor subclasses act only on LiveTableTarget nodes: they recurse into both halves of hbJ
 * nodes, and otherwise first visit children through an AVN visitor and then change this level.
 * SelectNormalizer turns subquery conditions into joins, SubqueryLifter rebinds column references
 * to the query's full table specs, and DuplicateAliasRenamer adds counts to repeated select-list
 * aliases.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// Matches accepts a FunctionCall whose S() passes ImportHelpers.Cr against "IIF" and whose
    /// y().U() is exactly 3; Rewrite turns it into a CASE call.
    /// </summary>
    internal sealed class IifToCaseRule : IRewriteRule
    {
        /// <summary>
        /// Rewrite checks only the name; the count of three is enforced by Matches, so Rewrite
        /// reads m(0) to m(2) without checking. A non-FunctionCall item whose S() matches reaches
        /// the cast and throws InvalidCastException. IIF(c, a, b) becomes CASE(null, c, a, b).
        /// </summary>
        public Condition Rewrite(IItem item)
        {
            if (!ImportHelpers.Cr("IIF", item.S()))
            {
                return item;
            }

            FunctionCall call = (FunctionCall)item;
            global::ItemList<Condition> args = new global::ItemList<Condition>();
            // The leading null slot starts the argument layout shared with CoalesceToCaseRule and
            // IfToCaseRule: null, then alternating test and value entries, then one final entry.
            args.Add(null);
            args.Add(call.y().m(0));
            args.Add(call.y().m(1));
            args.Add(call.y().m(2));
            // P() is the value that ColumnQualifier and LiftState pass to WithAlias, so this T()
            // test decides whether the new CASE call carries it; otherwise the constructor without
            // it is used.
            if (item.T())
            {
                return new FunctionCall("CASE", call.P(), args);
            }

            return new FunctionCall("CASE", args);
        }


        public bool Matches(IItem item)
        {
            FunctionCall call = item as FunctionCall;
            if (call == null)
            {
                return false;
            }

            return ImportHelpers.Cr("IIF", call.S()) && 3 == call.y().U();
        }
    }

    /// <summary>
    /// Matches needs more than one entry in y(), so the loop in Rewrite always adds at least one
    /// test/value pair.
    /// </summary>
    internal sealed class CoalesceToCaseRule : IRewriteRule
    {
        public Condition Rewrite(IItem item)
        {
            if (!ImportHelpers.Cr("COALESCE", item.S()))
            {
                return item;
            }

            global::ItemList<Condition> args = new global::ItemList<Condition>();
            args.Add(null);
            FunctionCall call = (FunctionCall)item;
            // Each entry except the last becomes a test (the value IsNot a Literal from hAb.aN())
            // followed by the value itself. The last entry is added alone after the loop.
            // COALESCE(a, b, c) becomes CASE(null, a IsNot L, a, b IsNot L, b, c), where L is that
            // literal.
            for (int i = 0; i < call.y().U() - 1; i++)
            {
                Condition value = call.y().m(i);
                ComparisonCondition notNull = new ComparisonCondition(value, ExecutionMode.IsNot, (Condition)new Literal(hAb.aN()));
                args.Add(notNull);
                args.Add(value);
            }

            args.Add(call.y().m(call.y().U() - 1));
            if (call.T())
            {
                return new FunctionCall("CASE", call.P(), args);
            }

            return new FunctionCall("CASE", args);
        }


        public bool Matches(IItem item)
        {
            FunctionCall call = item as FunctionCall;
            if (call == null)
            {
                return false;
            }

            return ImportHelpers.Cr("COALESCE", call.S()) && call.y().U() > 1;
        }
    }

    internal sealed class SystemVariableRule : IRewriteRule
    {
        public Condition Rewrite(IItem item)
        {
            // The cast to Literal is not guarded by hhh.T here, so Rewrite relies on the item
            // having passed Matches.
            Literal name = (Literal)item.Vl();
            global::ItemList<Condition> args = new global::ItemList<Condition>();
            args.Add(new Literal(ParameterKind.String, name.A()));
            if (item.T())
            {
                return new FunctionCall("SYSTEM_VARIABLE", item.P(), args);
            }

            return new FunctionCall("SYSTEM_VARIABLE", args);
        }


        public bool Matches(IItem item)
        {
            SystemVariableRef variable = item as SystemVariableRef;
            if (variable == null)
            {
                return false;
            }

            if (!hhh.T(variable.Vl()))
            {
                return false;
            }

            string name = ((Literal)variable.Vl()).A();
            return name != null && name.StartsWith("@@");
        }
    }

    /// <summary>
    /// Every entry of call.y() is copied after the leading null, with no count check. The
    /// three-argument constructor is always used with call.P(), whatever T() returns. IF(c, a, b)
    /// becomes CASE(null, c, a, b).
    /// </summary>
    internal sealed class IfToCaseRule : IRewriteRule
    {
        public Condition Rewrite(IItem item)
        {
            FunctionCall call = (FunctionCall)item;
            global::ItemList<Condition> args = new global::ItemList<Condition>();
            args.Add(null);
            using (ItemEnumerator<Condition> arguments = call.y().n())
            {
                while (arguments.MoveNext())
                {
                    args.Add(arguments.Current);
                }
            }

            return new FunctionCall("CASE", call.P(), args);
        }


        public bool Matches(IItem item)
        {
            return item is FunctionCall && ImportHelpers.Cr("IF", item.S());
        }
    }

    /// <summary>
    /// Uses the same argument copy as IfToCaseRule, with null first and then every entry of
    /// call.y() in order, but the name changes from STDDEV to STDEV. STDDEV(x) becomes STDEV(null,
    /// x).
    /// </summary>
    internal sealed class StdDevRule : IRewriteRule
    {
        public Condition Rewrite(IItem item)
        {
            FunctionCall call = (FunctionCall)item;
            global::ItemList<Condition> args = new global::ItemList<Condition>();
            args.Add(null);
            using (ItemEnumerator<Condition> arguments = call.y().n())
            {
                while (arguments.MoveNext())
                {
                    args.Add(arguments.Current);
                }
            }

            return new FunctionCall("STDEV", call.P(), args);
        }


        public bool Matches(IItem item)
        {
            return item is FunctionCall && ImportHelpers.Cr("STDDEV", item.S());
        }
    }

    /// <summary>
    /// A mutable builder. Each With method sets one field and returns this so calls can chain, and
    /// Build reads whatever was set. The callers in this file create a new instance for each node,
    /// so settings from one Build never reach another.
    /// </summary>
    internal sealed class ExpressionRebuilder
    {
        /// <summary>
        /// This overload always marks the alias as explicit; the two-argument overload lets the
        /// caller pass false.
        /// </summary>
        public ExpressionRebuilder WithAlias(string alias)
        {
            this.alias = alias;
            explicitAlias = true;
            return this;
        }


        public ExpressionRebuilder WithAlias(string alias, bool explicitAlias)
        {
            this.alias = alias;
            this.explicitAlias = explicitAlias;
            return this;
        }


        public ExpressionRebuilder WithNode(Condition node)
        {
            this.node = node;
            return this;
        }


        public ExpressionRebuilder WithTarget(ColumnSpec2 target)
        {
            this.target = target;
            return this;
        }


        /// <summary>
        /// Build dispatches on the runtime type of node. NamedFunctionCall is tested first, so such
        /// a node keeps named.m() in the rebuilt call. For the call and AZy kinds, a set alias
        /// gives a new node with alias and explicitAlias. With no alias, a node whose T() is false
        /// comes back as the same instance, and one whose T() is true is rebuilt without an alias
        /// argument. Types not listed come back unchanged.
        /// </summary>
        public Condition Build()
        {
            if (node is NamedFunctionCall)
            {
                NamedFunctionCall named = (NamedFunctionCall)node;
                if (alias != null)
                {
                    return new NamedFunctionCall(named.S(), alias, named.y(), explicitAlias, named.D(), named.m());
                }

                FunctionCall call = (FunctionCall)node;
                if (!call.T())
                {
                    return node;
                }

                return new NamedFunctionCall(call.S(), call.y(), call.D(), named.m());
            }

            if (node is FunctionCall)
            {
                FunctionCall call = (FunctionCall)node;
                if (alias != null)
                {
                    return new FunctionCall(call.S(), alias, call.y(), explicitAlias, call.D());
                }

                if (!call.T())
                {
                    return node;
                }

                return new FunctionCall(call.S(), call.y(), call.D());
            }

            if (node is AZy)
            {
                AZy aliased = (AZy)node;
                if (alias != null)
                {
                    return new AZy(alias, (AZc)aliased.Vl(), explicitAlias);
                }

                if (!aliased.T())
                {
                    return node;
                }

                return new AZy(aliased.S(), (AZc)aliased.Vl(), false);
            }

            // A set target wins over the node's own VW(); with no target the node is rebuilt
            // around its existing VW().
            if (node is DataSourceOptions)
            {
                return new DataSourceOptions(target != null ? target : ((DataSourceOptions)node).VW());
            }

            // Uses the same target-or-VW() choice. Without an alias only the source and S() carry
            // over through the two-argument constructor. ColumnQualifier and LiftState call
            // WithAlias(column.P()) whenever T() is true, which sends those refs to the first
            // branch.
            if (node is ColumnRef)
            {
                ColumnRef column = (ColumnRef)node;
                ColumnSpec2 source = target != null ? target : column.VW();
                if (alias != null)
                {
                    return new ColumnRef(source, column.S(), alias, (Condition)null, explicitAlias);
                }

                return new ColumnRef(source, column.S());
            }

            // The alias field is passed as it stands, so without a WithAlias call the rebuilt
            // SystemVariableRef gets null.
            if (node is SystemVariableRef)
            {
                return new SystemVariableRef(alias, (Literal)((SystemVariableRef)node).Vl());
            }

            return node;
        }


        private string alias = null;

        private bool explicitAlias = false;

        private Condition node = null;

        private ColumnSpec2 target = null;
    }

    /// <summary>
    /// Wraps one ProviderConnection and stores lookups in three tables keyed by AmZ.c(catalog,
    /// schema, name). CatalogName and SchemaName are fetched lazily, and ClearCache drops all of
    /// it.
    /// </summary>
    internal sealed class CachedSchemaProvider : IContext
    {
        public CachedSchemaProvider(ProviderConnection connection)
        {
            this.connection = connection;
        }


        public ColumnDescriptor[] GetColumns(string catalog, string schema, string table)
        {
            string key = AmZ.c(catalog, schema, table);
            // Column results are stored whatever the connection returns, so a table with no
            // columns is cached too. The connection is asked once per key until ClearCache.
            if (!columnCache.ContainsKey(key))
            {
                columnCache.D(key, new SettingValue(connection.qV(catalog, schema, table)));
            }

            return columnCache.m(key).K();
        }


        public SchemaDefinition[] GetProcedures(string catalog, string schema, string name)
        {
            string key = AmZ.c(catalog, schema, name);
            if (!procedureCache.ContainsKey(key))
            {
                SchemaDefinition[] procedures;
                if (connection is ConnectionCore)
                {
                    procedures = ((ConnectionCore)connection).O(catalog, schema, name).j();
                }
                else
                {
                    procedures = connection.qs(catalog, schema, name);
                }

                // A null or empty result is returned without being stored, so names with no
                // procedures reach the connection on every call. A null result is turned into a
                // new empty array, so this branch never returns null.
                if (procedures == null)
                {
                    return new SchemaDefinition[0];
                }

                if (procedures.Length == 0)
                {
                    return procedures;
                }

                procedureCache.D(key, new AgR(procedures));
            }

            return procedureCache.m(key).j();
        }


        /// <summary>
        /// Follows the same caching rules as GetProcedures. ConnectionCore connections go through
        /// U(...).j(), other connections through qN, and null or empty results are not stored.
        /// </summary>
        public SchemaDefinition[] GetFunctions(string catalog, string schema, string name)
        {
            string key = AmZ.c(catalog, schema, name);
            if (!functionCache.ContainsKey(key))
            {
                SchemaDefinition[] functions;
                if (connection is ConnectionCore)
                {
                    functions = ((ConnectionCore)connection).U(catalog, schema, name).j();
                }
                else
                {
                    functions = connection.qN(catalog, schema, name);
                }

                if (functions == null)
                {
                    return new SchemaDefinition[0];
                }

                if (functions.Length == 0)
                {
                    return functions;
                }

                functionCache.D(key, new AgR(functions));
            }

            return functionCache.m(key).j();
        }


        /// <summary>
        /// Always returns an empty array; nothing is looked up or cached.
        /// </summary>
        public ParameterMetadata[] GetUnsupportedItems(string catalog, string schema, string name)
        {
            return new ParameterMetadata[0];
        }


        public string CatalogName()
        {
            // A null result from dz() is not remembered, so the connection is asked again on the
            // next call; SchemaName works the same way with Mu().
            if (catalogName == null)
            {
                catalogName = connection.dz();
            }

            return catalogName;
        }


        public string SchemaName()
        {
            if (schemaName == null)
            {
                schemaName = connection.Mu();
            }

            return schemaName;
        }


        /// <summary>
        /// Resets all three tables and both names, so the next call to each lookup goes back to the
        /// connection.
        /// </summary>
        public void ClearCache()
        {
            procedureCache.Clear();
            functionCache.Clear();
            columnCache.Clear();
            catalogName = null;
            schemaName = null;
        }


        private readonly ProviderConnection connection;

        private string catalogName;

        private string schemaName;

        private LookupTable<string, SettingValue> columnCache = new LookupTable<string, SettingValue>();

        private LookupTable<string, AgR> procedureCache = new LookupTable<string, AgR>();

        private LookupTable<string, AgR> functionCache = new LookupTable<string, AgR>();
    }

    /// <summary>
    /// Rewrites the condition from VV() so that subqueries become joins on the query's first table.
    /// mode chooses the kinds handled: InSubquery handles hbS comparisons, ExistsSubquery handles
    /// ARX nodes, and AllSubqueries handles both.
    /// </summary>
    internal sealed class SelectNormalizer : BaseVisitor
    {
        private readonly ATO joinType;

        private readonly ATe mode;

        /// <summary>
        /// One qualifier instance is reused. Every use calls WithSource first, which overwrites its
        /// source, so it holds only the most recent table spec.
        /// </summary>
        private readonly ColumnQualifier qualifier = new ColumnQualifier();

        /// <summary>
        /// The starting join type is LeftSemi for InSubquery and ExistsSubquery, and Inner for any
        /// other mode, including AllSubqueries. NormalizeCondition handles NegatedCondition only
        /// under LeftSemi, and ResolveKeyJoin changes only LeftSemi, so neither step has any effect
        /// in AllSubqueries mode.
        /// </summary>
        public SelectNormalizer(ATe mode, BaseVisitor parent, ItemList2<Exception> errors) : base(parent, errors)
        {
            if (mode == ATe.InSubquery || mode == ATe.ExistsSubquery)
            {
                joinType = ATO.LeftSemi;
            }
            else
            {
                joinType = ATO.Inner;
            }

            this.mode = mode;
        }


        /// <summary>
        /// Children are normalized first through an AVN visitor that shares cgc and context, so
        /// nested subqueries are rewritten before this level. A query with no Vs() stops after that
        /// step.
        /// </summary>
        public override void Visit(INode node, IContext context)
        {
            if (!(node is LiveTableTarget))
            {
                return;
            }

            if (node is hbJ)
            {
                Visit(((hbJ)node).h(), context);
                Visit(((hbJ)node).g(), context);
                return;
            }

            AVN childVisitor = new AVN(this, cgc, context);
            node.Nu(childVisitor);
            QueryRequest3 query = (QueryRequest3)node;
            global::ItemList<IItem> columns = query.VN();
            ARD where = query.VV();
            ColumnSpec2 table = query.Vs();
            if (table == null)
            {
                return;
            }

            // The one-element arrays act as out parameters, so the recursive NormalizeCondition
            // can hand back a rebuilt table, condition and limits.
            global::ItemList<ColumnSpec2> tables = query.L();
            ColumnSpec2[] tableRef = new ColumnSpec2[] { table };
            ARD[] whereRef = new ARD[] { where };
            Condition[] limits = new Condition[2];
            NormalizeCondition(columns, tableRef, whereRef, joinType, limits, context);
            table = tableRef[0];
            where = whereRef[0];
            // Only a changed condition is re-qualified. Its ColumnRefs with no VW() get a source
            // built from the table's alias y() alone, so they bind to the rebuilt outer table.
            if (!ReferenceEquals(where, query.VV()))
            {
                string alias = table.y();
                where = (ARD)AWe.i(where, null, qualifier.WithSource(ColumnSpec2.w(alias).L()));
            }

            // The rebuilt table replaces the first entry of query.L() before the list is written
            // back.
            tables.m(0, table);
            query.h(tables);
            query.Nq(where);
            // Limits from a subquery are applied only where the outer query's own w() and e() are
            // null, so outer values win. Both limits stay null unless the hbS branch ran.
            if (null == query.w())
            {
                query.b(limits[0]);
            }

            if (null == query.e())
            {
                query.m(limits[1]);
            }
        }


        /// <summary>
        /// Turns LeftSemi into Inner when each table has exactly one column whose CL() is true and
        /// both joined columns match those columns through ImportHelpers.Cr. For example, if outer
        /// and inner each have a single CL() column id, joined as outer.id = inner.id, the result
        /// is Inner; if inner had two CL() columns, LeftSemi stays. Lookups pass a null catalog and
        /// each spec's Q() and e().
        /// </summary>
        private ATO ResolveKeyJoin(ColumnSpec2 outer, ColumnRef outerColumn, ColumnSpec2 inner, ColumnRef innerColumn, IContext context, ATO current)
        {
            if (context == null || current != ATO.LeftSemi)
            {
                return current;
            }

            ItemList2<ColumnDescriptor> outerKeys = GetKeyColumns(context, (string)null, outer.Q(), outer.e());
            if (outerKeys == null || outerKeys.sC() != 1)
            {
                return current;
            }

            ItemList2<ColumnDescriptor> innerKeys = GetKeyColumns(context, (string)null, inner.Q(), inner.e());
            if (innerKeys == null || innerKeys.sC() != 1)
            {
                return current;
            }

            if (ImportHelpers.Cr(outerColumn.S(), outerKeys.tk(0).K()) && ImportHelpers.Cr(innerColumn.S(), innerKeys.tk(0).K()))
            {
                return ATO.Inner;
            }

            return current;
        }


        /// <summary>
        /// Only a ComparisonCondition with a ColumnRef on both sides can change the type. The side
        /// whose VW().y() matches inner.y() is taken as the inner column; otherwise S() is. For a
        /// CompoundCondition, either operand reaching Inner is enough, and its connective is not
        /// consulted.
        /// </summary>
        private ATO ResolveJoinType(Condition condition, IContext context, ColumnSpec2 outer, ColumnSpec2 inner, ATO current)
        {
            if (condition is ComparisonCondition)
            {
                ComparisonCondition comparison = (ComparisonCondition)condition;
                if (!(comparison.S() is ColumnRef) || !(comparison.P() is ColumnRef))
                {
                    return current;
                }

                ColumnRef left = (ColumnRef)comparison.S();
                ColumnRef right = (ColumnRef)comparison.P();
                if (left.VW() != null && ImportHelpers.Cr(left.VW().y(), inner.y()))
                {
                    return ResolveKeyJoin(outer, right, inner, left, context, current);
                }

                return ResolveKeyJoin(outer, left, inner, right, context, current);
            }

            if (condition is CompoundCondition)
            {
                Condition left = ((CompoundCondition)condition).m();
                Condition right = ((CompoundCondition)condition).j();
                if (ResolveJoinType(left, context, outer, inner, current) == ATO.Inner)
                {
                    return ATO.Inner;
                }

                if (ResolveJoinType(right, context, outer, inner, current) == ATO.Inner)
                {
                    return ATO.Inner;
                }

                return current;
            }

            return current;
        }


        /// <summary>
        /// Exceptions are swallowed. The method returns null when GetColumns throws, and the
        /// columns collected so far when the loop throws. Both callers treat null, or any count
        /// other than one, as no change.
        /// </summary>
        private ItemList2<ColumnDescriptor> GetKeyColumns(IContext context, string catalog, string schema, string table)
        {
            ItemList2<ColumnDescriptor> keys = null;
            try
            {
                ColumnDescriptor[] columns = context.GetColumns(catalog, schema, table);
                keys = new ItemList2<ColumnDescriptor>();
                foreach (ColumnDescriptor column in columns)
                {
                    if (column.CL())
                    {
                        keys.Add(column);
                    }
                }
            }
            catch (Exception)
            {
            }

            return keys;
        }


        private void NormalizeCondition(global::ItemList<IItem> columns, ColumnSpec2[] tableRef, ARD[] conditionRef, ATO joinType, Condition[] limits, IContext context)
        {
            ARD condition = conditionRef[0];
            if (condition is ARI || condition is ComparisonCondition)
            {
                ColumnSpec2 table = tableRef[0];
                ComparisonCondition comparison = (ComparisonCondition)condition;
                if (comparison.P() is hbS && (mode == ATe.InSubquery || mode == ATe.AllSubqueries))
                {
                    hbS subquery = (hbS)comparison.P();
                    LiveTableTarget inner = subquery.L();
                    // The rewrite goes ahead only when AKS.D(inner.VN()) is false, inner.ad() is
                    // empty, both tables pass rS(), the outer side is a ColumnRef and the inner
                    // first select item is a ColumnRef. Any other shape throws out of Visit rather
                    // than leaving the subquery in place.
                    bool supported = !AKS.D(inner.VN()) && inner.ad().U() == 0 && inner.Vs().rS() && table.rS() && comparison.S() is ColumnRef && inner.VN().m(0) is ColumnRef;
                    if (!supported)
                    {
                        throw hhX.b("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { inner.ToString() });
                    }

                    string outerAlias = table.y();
                    string innerAlias = inner.Vs().y();
                    // Equal aliases are split by suffix: if both are t, outer becomes t1 and inner
                    // t2, so the two sides of the join condition refer to different aliases.
                    if (outerAlias.Equals(innerAlias))
                    {
                        outerAlias += "1";
                        innerAlias += "2";
                    }

                    ColumnSpec2 innerTable = ColumnSpec2.n(inner.Vs().D(), inner.Vs().Q(), inner.Vs().e()).L(innerAlias).L();
                    ColumnSpec2 outerSource = ColumnSpec2.n(table.D(), table.Q(), outerAlias).L();
                    ColumnSpec2 innerSource = ColumnSpec2.n(innerTable.D(), table.Q(), innerAlias).L();
                    // The join condition equates the outer column, qualified to outerSource, with
                    // the inner first select item, qualified to innerSource, and keeps
                    // comparison.w() from the original comparison.
                    ComparisonCondition joinCondition = new ComparisonCondition(AWe.i(comparison.S(), comparison, qualifier.WithSource(outerSource)), ExecutionMode.Equal, comparison.w(), AWe.i(inner.VN().m(0), null, qualifier.WithSource(innerSource)));
                    joinType = ResolveKeyJoin(table, (ColumnRef)comparison.S(), inner.Vs(), (ColumnRef)inner.VN().m(0), context, joinType);
                    AZN join = new AZN(joinType, innerTable, (ARD)joinCondition);
                    // The outer table is rebuilt under outerAlias with the join attached, and its
                    // other properties are copied through the chain. Storing it in tableRef[0]
                    // means a later subquery in the same condition tree joins onto this rebuilt
                    // table.
                    table = ColumnSpec2.n(table.D(), table.Q(), table.e()).L(outerAlias).e(join).w(table.S()).O(table.P()).m(table.O()).U(table.rD()).A(table.rQ()).L();
                    tableRef[0] = table;
                    // The subquery's own VV() condition, qualified to the inner alias, takes the
                    // place of the comparison. Its limits are recorded, and a later hbS subquery
                    // in the same tree overwrites them.
                    conditionRef[0] = (ARD)AWe.i(inner.VV(), null, qualifier.WithSource(innerSource));
                    limits[0] = inner.w();
                    limits[1] = inner.e();
                    // Select items are re-qualified to the outer alias; a list slot is written
                    // only when AWe.i returned a different object.
                    for (int i = 0; i < columns.U(); i++)
                    {
                        IItem column = columns.m(i);
                        IItem qualified = (IItem)AWe.i(column, null, qualifier.WithSource(outerSource));
                        if (!ReferenceEquals(qualified, column))
                        {
                            columns.m(i, qualified);
                        }
                    }
                }
            }
            else if (condition is ARX && (mode == ATe.ExistsSubquery || mode == ATe.AllSubqueries))
            {
                ARX exists = (ARX)condition;
                LiveTableTarget inner = exists.A();
                global::ItemList<ColumnSpec2> aliases = new global::ItemList<ColumnSpec2>();
                ColumnSpec2 table = tableRef[0];
                aliases.Add(ColumnSpec2.w(table.e()).L(table.y()).L());
                aliases.Add(ColumnSpec2.w(inner.Vs().e()).L(inner.Vs().y()).L());
                // AWe.Q must accept inner.VV() against alias-only specs of the outer and inner
                // tables. The select, ad() and inner rS() checks also apply, but unlike the hbS
                // branch there is no outer rS() check.
                bool correlated = AWe.Q(inner.VV(), aliases);
                bool supported = !AKS.D(inner.VN()) && inner.ad().U() == 0 && inner.Vs().rS() && correlated;
                if (!supported)
                {
                    throw hhX.b("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { inner.ToString() });
                }

                joinType = ResolveJoinType((Condition)inner.VV(), context, table, inner.Vs(), joinType);
                // AWe.y builds the new outer table from both specs, the resolved join type and
                // inner.VV(). The condition slot then becomes null, so an enclosing compound keeps
                // only its other side.
                table = AWe.y(table, inner.Vs(), joinType, false, false, inner.VV());
                tableRef[0] = table;
                conditionRef[0] = null;
            }
            else if (condition is CompoundCondition)
            {
                CompoundCondition compound = (CompoundCondition)condition;
                Condition left = compound.m();
                ARD[] leftRef = new ARD[] { (ARD)left };
                Condition right = compound.j();
                ARD[] rightRef = new ARD[] { (ARD)right };
                // Both sides share tableRef and limits and run in order, so joins from the left
                // side are already in place when the right side is processed.
                NormalizeCondition(columns, tableRef, leftRef, joinType, limits, context);
                NormalizeCondition(columns, tableRef, rightRef, joinType, limits, context);
                // A new compound is built when either side changed and both survive. If one side
                // became null, the other takes the whole slot; if both did, the slot is null.
                if ((!ReferenceEquals(leftRef[0], left) || !ReferenceEquals(rightRef[0], right)) && leftRef[0] != null && rightRef[0] != null)
                {
                    conditionRef[0] = new CompoundCondition(leftRef[0], compound.i(), rightRef[0]);
                }
                else if (leftRef[0] != null && rightRef[0] == null)
                {
                    conditionRef[0] = leftRef[0];
                }
                else if (rightRef[0] != null && leftRef[0] == null)
                {
                    conditionRef[0] = rightRef[0];
                }
                else if (leftRef[0] == null)
                {
                    conditionRef[0] = null;
                }
            }
            else if (condition is NegatedCondition && joinType == ATO.LeftSemi)
            {
                // Only under LeftSemi is the negated operand normalized with LeftAnti. If it
                // changes, its result replaces the whole NegatedCondition. A negated ARX, for
                // instance, becomes a LeftAnti join and the slot becomes null. An unchanged
                // operand leaves the negation as it was.
                Condition negated = ((NegatedCondition)condition).O();
                if (negated is ARD)
                {
                    ARD[] negatedRef = new ARD[] { (ARD)negated };
                    NormalizeCondition(columns, tableRef, negatedRef, ATO.LeftAnti, limits, context);
                    if (!ReferenceEquals(negatedRef[0], negated))
                    {
                        conditionRef[0] = negatedRef[0];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Points every ColumnRef with no VW() at the spec last given to WithSource, keeping its alias
    /// when T() is true. Qualified refs and other nodes are not touched. Because WithSource changes
    /// the instance and returns it, the instance carries one source at a time.
    /// </summary>
    internal sealed class ColumnQualifier : ExpressionReplacer
    {
        public ExpressionReplacer WithSource(ColumnSpec2 source)
        {
            this.source = source;
            return this;
        }


        public bool CanReplace(Condition node, Condition parent)
        {
            return node is ColumnRef && ((ColumnRef)node).VW() == null;
        }


        public Condition Replace(Condition node, Condition parent)
        {
            ColumnRef column = (ColumnRef)node;
            if (column.T())
            {
                return new ExpressionRebuilder().WithNode(column).WithTarget(source).WithAlias(column.P()).Build();
            }

            return new ExpressionRebuilder().WithNode(column).WithTarget(source).Build();
        }


        private ColumnSpec2 source = null;
    }

    /// <summary>
    /// After children are visited, table specs are collected through ParameterListBuilder.U with
    /// tableFilter. ColumnRefs whose VW() has null Q() and D() are then rebound to the matching
    /// full spec across the select list, joins, VV(), m(), ad() and aE().
    /// </summary>
    internal sealed class SubqueryLifter : BaseVisitor
    {
        public SubqueryLifter(BaseVisitor parent, ItemList2<Exception> errors) : base(parent, errors)
        {
        }

        public override void Visit(INode node, IContext context)
        {
            if (!(node is LiveTableTarget))
            {
                return;
            }

            if (node is hbJ)
            {
                Visit(((hbJ)node).h(), context);
                Visit(((hbJ)node).g(), context);
                return;
            }

            QueryRequest3 query = (QueryRequest3)node;
            AVN childVisitor = new AVN(this, cgc, context);
            query.Nu(childVisitor);
            if (query.Vs() == null)
            {
                return;
            }

            // One LiftState is built for each visited query and shared by every nested LiftQuery
            // call, so subqueries in the select list and ARX nodes resolve against this query's
            // table list.
            global::ItemList<ColumnSpec2> tables = ParameterListBuilder.U(query, tableFilter);
            LiftState state = new LiftState(tables, query.VN(), this, context);
            LiftQuery(query, state, context);
        }


        private void LiftQuery(QueryRequest3 query, LiftState state, IContext context)
        {
            global::ItemList<IItem> columns = query.VN();
            global::ItemList<IItem> lifted = new global::ItemList<IItem>();
            for (int i = 0; i < columns.U(); i++)
            {
                IItem column = columns.m(i);
                // hbm items are kept as they are. The query inside their hbS is lifted in place
                // with the shared state when it has a Vs().
                if (column is hbm)
                {
                    hbS subquery = (hbS)column.Vl();
                    LiveTableTarget inner = subquery.L();
                    if (inner.Vs() != null)
                    {
                        LiftQuery((QueryRequest3)inner, state, context);
                    }

                    lifted.Add(column);
                }
                else
                {
                    lifted.Add((IItem)AWe.i(column, null, state));
                }
            }

            query.NE(lifted);
            ColumnSpec2 table = query.Vs();
            AZN join = table.v();
            while (join != null)
            {
                ARD joinCondition = join.K();
                ColumnSpec2 joined = join.i();
                // A joined spec that passes ry() has its S() wrapped in a fresh QueryRequest3 with
                // an empty select list and run through Visit, so it is lifted against its own
                // table list. Exceptions there are added to cgc instead of propagating, and the
                // rest of the join chain still runs.
                if (joined.ry())
                {
                    QueryRequest3 nested = new QueryRequest3((DriverHandle)null);
                    nested.NE(new global::ItemList<IItem>());
                    nested.NM(joined.S());
                    try
                    {
                        Visit(nested, context);
                    }
                    catch (Exception e)
                    {
                        cgc.Add(e);
                    }

                    // Only a changed Vs() triggers a rebuild. The new spec keeps e(), y() and the
                    // following join v(), sets w() to the nested table, and sets D(), Q() and the
                    // other copied values to null.
                    if (!ReferenceEquals(joined.S(), nested.Vs()))
                    {
                        joined = ColumnSpec2.n((string)null, (string)null, joined.e()).L(joined.y()).e(joined.v()).w(nested.Vs()).O(null).m(null).U(null).A(null).L();
                    }
                }

                // AWe.O swaps the old join for the replacement in table, and join moves to the
                // replacement so the condition step below works on it.
                if (!ReferenceEquals(joined, join.i()))
                {
                    AZN replaced = new AZN(join.L(), joined, join.K(), join.e(), join.w());
                    table = AWe.O(table, join, replaced);
                    join = replaced;
                }

                // joinCondition was read from the original join; its qualified form is attached to
                // join.i(), which is now joined.
                ARD qualifiedCondition = (ARD)AWe.i(joinCondition, null, state);
                if (!ReferenceEquals(joinCondition, qualifiedCondition))
                {
                    table = AWe.O(table, join, new AZN(join.L(), join.i(), qualifiedCondition, join.e(), join.w()));
                }

                // The walk continues from joined.v(), which a rebuilt spec copied from the
                // original, so the chain is not cut.
                join = joined.v();
            }

            query.NM(table);
            if (query.VV() != null)
            {
                query.Nq((ARD)AWe.i(query.VV(), null, state));
            }

            // WithClause changes the shared state, and the clause stays set for later replacements
            // until the next WithClause call, including inside nested LiftQuery calls.
            if (query.m() != null)
            {
                query.Q((ARD)AWe.i(query.m(), null, state.WithClause(ATq.Having)));
            }

            global::ItemList<Condition> groupBy = query.ad();
            for (int i = 0; i < groupBy.U(); i++)
            {
                Condition item = groupBy.m(i);
                Condition qualified = AWe.i(item, null, state.WithClause(ATq.GroupBy));
                if (!ReferenceEquals(qualified, item))
                {
                    groupBy.m(i, qualified);
                }
            }

            // groupBy was edited in place and is written back with aM(). orderBy entries are
            // rebuilt with the new expression, copying their other three values.
            query.O(groupBy, query.aM());
            global::ItemList<AZe> orderBy = query.aE();
            for (int i = 0; i < orderBy.U(); i++)
            {
                AZe entry = orderBy.m(i);
                Condition qualified = AWe.i(entry.g(), null, state.WithClause(ATq.OrderBy));
                if (!ReferenceEquals(qualified, entry.g()))
                {
                    orderBy.m(i, new AZe(qualified, entry.h(), entry.U(), entry.O()));
                }
            }

            query.Nr(orderBy);
        }


        /// <summary>
        /// Holds the table list, the select list, the owning lifter, the context and the clause
        /// currently being rewritten, which starts at None.
        /// </summary>
        internal sealed class LiftState : ExpressionReplacer
        {
            public LiftState(global::ItemList<ColumnSpec2> tables, global::ItemList<IItem> selectItems, SubqueryLifter owner, IContext context)
            {
                this.tables = tables;
                this.selectItems = selectItems;
                this.owner = owner;
                this.context = context;
            }


            public LiftState WithClause(ATq clause)
            {
                this.clause = clause;
                return this;
            }


            /// <summary>
            /// Every ARX node is accepted so that its subquery can be lifted. A ColumnRef is
            /// accepted only when its VW() is present with null Q() and D(); any other node is
            /// rejected.
            /// </summary>
            public bool CanReplace(Condition node, Condition parent)
            {
                if (node is ARX)
                {
                    return true;
                }

                if (!(node is ColumnRef) || ((ColumnRef)node).VW() == null)
                {
                    return false;
                }

                ColumnSpec2 source = ((ColumnRef)node).VW();
                if (source.Q() != null || source.D() != null)
                {
                    return false;
                }

                if (clause == ATq.OrderBy || clause == ATq.GroupBy || clause == ATq.Having)
                {
                    bool aliased = false;
                    ColumnRef column = (ColumnRef)node;
                    using (ItemEnumerator<IItem> items = selectItems.n())
                    {
                        while (items.MoveNext())
                        {
                            IItem item = items.Current;
                            if (item.T() && ImportHelpers.Cr(item.P(), column.S()) && column.VW() == null)
                            {
                                aliased = true;
                                break;
                            }
                        }
                    }

                    if (aliased)
                    {
                        return false;
                    }
                }

                return true;
            }


            /// <summary>
            /// For ARX, the inner query is lifted in place with this same state and the node is
            /// returned unchanged. For a ColumnRef, the first entry of tables whose y() matches
            /// VW().y() through Cr becomes the new target, and the alias is kept when T() is true.
            /// For example, t.a whose VW() holds only alias t is rebuilt against the full spec
            /// aliased t. With no match the ref comes back unchanged.
            /// </summary>
            public Condition Replace(Condition node, Condition parent)
            {
                if (node is ARX)
                {
                    owner.LiftQuery((QueryRequest3)((ARX)node).A(), this, context);
                    return node;
                }

                ColumnRef column = (ColumnRef)node;
                ColumnSpec2 match = null;
                using (ItemEnumerator<ColumnSpec2> candidates = tables.n())
                {
                    while (candidates.MoveNext())
                    {
                        ColumnSpec2 candidate = candidates.Current;
                        if (ImportHelpers.Cr(column.VW().y(), candidate.y()))
                        {
                            match = candidate;
                            break;
                        }
                    }
                }

                if (match == null)
                {
                    return column;
                }

                if (column.T())
                {
                    return new ExpressionRebuilder().WithNode(column).WithTarget(match).WithAlias(column.P()).Build();
                }

                return new ExpressionRebuilder().WithNode(column).WithTarget(match).Build();
            }


            private readonly global::ItemList<ColumnSpec2> tables;

            private readonly global::ItemList<IItem> selectItems;

            private SubqueryLifter owner;

            private IContext context;

            private ATq clause = ATq.None;
        }


        private static cy tableFilter = new AVX(true);
    }

    /// <summary>
    /// After children are visited, the select list is walked from last to first. Each ColumnRef or
    /// FunctionCall item gets a count of the other items whose P() equals its own under ordinal
    /// String.Equals, and that count is appended to its alias. Earlier renames change later counts:
    /// x, x, x becomes x, x1, x2, because index 2 sees two others, index 1 then sees x and x2, and
    /// index 0 sees none.
    /// </summary>
    internal sealed class DuplicateAliasRenamer : BaseVisitor
    {
        public DuplicateAliasRenamer(BaseVisitor parent, ItemList2<Exception> errors) : base(parent, errors)
        {
        }

        public override void Visit(INode node, IContext context)
        {
            if (!(node is LiveTableTarget))
            {
                return;
            }

            if (node is hbJ)
            {
                Visit(((hbJ)node).h(), context);
                Visit(((hbJ)node).g(), context);
                return;
            }

            AVN childVisitor = new AVN(this, cgc, context);
            node.Nu(childVisitor);
            QueryRequest3 query = (QueryRequest3)node;
            global::ItemList<IItem> columns = query.VN();
            for (int index = columns.U() - 1; index >= 0; index--)
            {
                IItem column = columns.m(index);
                if (column is DataSourceOptions)
                {
                    continue;
                }

                if (!(column is ColumnRef) && !(column is FunctionCall))
                {
                    continue;
                }

                string alias = column.P();
                int duplicates = 0;
                if (alias != null)
                {
                    for (int other = 0; other < columns.U(); other++)
                    {
                        IItem otherColumn = columns.m(other);
                        // The other item can be of any kind, so an alias on an item that is itself
                        // never renamed still counts as a duplicate.
                        if (other != index && otherColumn.P() != null && alias.Equals(otherColumn.P()))
                        {
                            duplicates++;
                        }
                    }
                }

                if (duplicates > 0)
                {
                    string newAlias = alias + duplicates.ToString();
                    if (column is ColumnRef)
                    {
                        // ColumnRef keeps VW(), S() and Vp(). NamedFunctionCall is tested before
                        // FunctionCall and always marked explicit with true, and other
                        // FunctionCalls use the four-argument constructor.
                        column = new ColumnRef(column.VW(), column.S(), newAlias, column.Vp());
                    }
                    else if (column is NamedFunctionCall)
                    {
                        column = new NamedFunctionCall(column.S(), newAlias, ((NamedFunctionCall)column).y(), true, ((NamedFunctionCall)column).D(), ((NamedFunctionCall)column).m());
                    }
                    else if (column is FunctionCall)
                    {
                        column = new FunctionCall(column.S(), newAlias, ((FunctionCall)column).y(), ((FunctionCall)column).D());
                    }

                    columns.m(index, column);
                }
            }

            // columns was edited in place through m(index, column), and NE writes the same list
            // back.
            query.NE(columns);
        }
    }
}
