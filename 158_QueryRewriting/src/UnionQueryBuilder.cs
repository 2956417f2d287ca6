/*
 * Translates a UNION node for the query translator. It first checks that both branches declare the
 * same number of columns. It then projects a single computed column over the first source and
 * binds every row that column expands to. Most of the base steps are overridden: no row source, no
 * explicit target columns, an unchanged binding and no chain expansion, so the union's output
 * shape is decided here. projectionColumn is shared between TranslateProjection and
 * GetColumnOrder, which lets the column order report the same column that was bound. The union's
 * P() and i() values, which the executor reads as limit and offset, are copied into the query
 * plan.
 */
using System;

namespace QueryRewriting {
    internal class UnionQueryBuilder : QueryTranslator2 {
        private NamedReference projectionColumn = null;

        internal UnionQueryBuilder(IExecutionContext context, IConnectionFactory factory, DbObject query, snn<IExecutionContext> parent) : base(context, factory, query, parent) {
        }

        /// <summary>
        /// The count check is skipped when either side's definition columns are unknown (null).
        /// </summary>
        protected override void TranslateProjection(ColumnCollection<NamedReference> columns, ValueList<MappingSpec> sources) {
            BinaryOperatorNode union = (BinaryOperatorNode)(object)this.r();
            ColumnCollection<NamedReference> topColumns = union.A().GetDefinitionColumns();
            ColumnCollection<NamedReference> bottomColumns = union.G().GetDefinitionColumns();
            bool matching = topColumns == null || bottomColumns == null || topColumns.j() == bottomColumns.j();
            if (!matching) {
                throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393217, "Queries combined using a UNION operator must have an equal number of expressions in their target lists"));
            }
            // Only the first source is projected. The computed column is remembered so that
            // GetColumnOrder returns the same object.
            MappingSpec source = sources.RX(0);
            NamedReference column = new ComputedColumn(source);
            projectionColumn = column;
            IFieldValue nested = new QueryTranslator2.NestedQueryColumn(0, column.GetName(), source);
            ValueList<ITableRow> rows = this.ExpandNodeColumns((IFieldSet)nested, (ColumnCollection<NamedReference>)null, (Binding)null, false, sources);
            Enumerator2<ITableRow> enumerator = rows.M();
            try {
                while (enumerator.MoveNext()) {
                    ITableRow tableRow = enumerator.Current;
                    this.BindColumn(tableRow, sources);
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// When the base finds no target, the bottom query's identifier is used.
        /// </summary>
        protected override MappingSpec ResolveTarget(DbObject query) {
            MappingSpec target = base.ResolveTarget(query);
            if (target == null) {
                target = ((BinaryOperatorNode)(object)query).G().GetIdentifier();
            }
            MappingSpec result = target;
            return result;
        }

        protected override ColumnCollection<SchemaNode> GetRowSource(DbObject query) {
            ColumnCollection<SchemaNode> result = null;
            return result;
        }

        protected override ColumnCollection<OrderItem> GetJoinBindings(DbObject query) {
            ColumnCollection<OrderItem> result = ((BinaryOperatorNode)(object)query).RH();
            return result;
        }

        // We cannot allow the columns to be passed-in, otherwise this entire thing explodes.
        protected override void ApplyTarget(DbObject query, ValueList<MappingSpec> sources) {
        }

        /// <summary>
        /// Creates an empty computed column if TranslateProjection has not run yet. Later calls
        /// then keep returning that one.
        /// </summary>
        protected override ColumnCollection<NamedReference> GetColumnOrder(DbObject query) {
            ColumnCollection<NamedReference> columns = new ColumnCollection<NamedReference>();
            if (projectionColumn == null) {
                projectionColumn = new ComputedColumn();
            }
            columns.Add(projectionColumn);
            ColumnCollection<NamedReference> result = columns;
            return result;
        }

        protected override MappingSpec ResolveBinding(DbObject query, MappingSpec target) {
            MappingSpec result = target;
            return result;
        }

        protected override void ExpandChain(ValueList<MappingSpec> sources) {
        }

        /// <summary>
        /// The same two values are read by UnionQueryExecutor.ComputeRowLimit as limit and offset.
        /// </summary>
        protected override void ApplyOutputSettings(DbObject query, IQueryPlan queryPlan) {
            BinaryOperatorNode union = (BinaryOperatorNode)(object)query;
            queryPlan.Ja(union.P());
            queryPlan.Jc(union.i());
        }
    }
}
