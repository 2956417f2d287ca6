/*
 * Builds a byte array for an aggregate command on the table from G. The pipeline is assembled from
 * the query's parts: criteria m, the bpf flag and group list E, criteria g, order list V, selected
 * columns a, skip e and limit W. Selected columns travel through the pipeline under generated
 * names "g0", "g1" and so on, by their index in a. AppendGroup computes them, AppendProject maps
 * them back to output names, and the fK and fg overrides rewrite filter and sort references to
 * them. filterStage is set before each match stage so that fK knows whether to keep stored field
 * names or switch to the generated ones.
 */
namespace mivavik170B {
    using EvdeFen.Sql;
    using System;
    using System.Runtime.CompilerServices;

    internal sealed class ggw : gwA {
        private int filterStage;

        protected internal ggw(EvdeFen.Sql.IDataConnection conn, gHI props) : base(conn, props) {
        }

        protected internal override byte[] oN() {
            gwu writer = new gwu(null);
            writer.n();
            // When VD.vQ reports bph.F, the aggregate is written at the top level; otherwise it is
            // placed under "$query" and bph.F is appended after it through gwI.q.
            if (VD.vQ(this.bph.F))
            {
                this.AppendAggregate(writer);
            }
            else
            {
                writer.n("$query", 3);
                this.AppendAggregate(writer);
                writer.T();
                gwI.q(writer, this.bph.F);
            }
            writer.C();
            byte[] num = writer.D();
            return num;
        }

        protected internal override void fK(gwu writer, SqlCriteria criteria) {
            SqlColumnMeta dataType;
            SqlExpression left = criteria.GetLeft();
            if (!(left is SqlColumn)) {
                base.fK(writer, criteria);
                return;
            }
            // During the first match stage (filterStage 2), fields still hold their stored names,
            // so the criterion is passed through unchanged.
            if (2 == this.filterStage) {
                base.fK(writer, criteria);
                return;
            }
            // Otherwise, a criterion on a selected column is redirected to that column's generated
            // name. For example, a condition on the third selected column becomes a filter on
            // "g2".
            SqlColumn sqlColumn = gwI.Ru.X(base.a, (SqlColumn)left);
            if (sqlColumn != null) {
                int num = base.a.IndexOf(sqlColumn);
                // The index comes from a.IndexOf on the matched column, so it lines up with the
                // "gN" names AppendGroup writes.
                SqlGeneralColumn sqlGeneralColumn = new SqlGeneralColumn(string.Concat("g", num));
                if (sqlColumn.GetMetadata() != null) {
                    dataType = sqlColumn.GetMetadata();
                }
                else {
                    // Without metadata, a column type is built from the right operand's evaluated
                    // data type with size 2000, so the rewritten column always carries metadata.
                    ColumnInfo columnInfo = new ColumnInfo(sqlColumn.GetColumnName(), criteria.GetRight().Evaluate().GetDataType(), 2000);
                    SqlColumnMeta columnMetum = new SqlColumnMeta(columnInfo);
                    dataType = columnMetum;
                }
                sqlGeneralColumn.SetMetadata(dataType);
                base.fK(writer, new SqlCriteria(sqlGeneralColumn, criteria.GetOperator(), criteria.GetRight()));
                return;
            }
            // Columns not found among the selected ones are written under their own names.
            base.fK(writer, criteria);
        }

        protected internal override void fg(gwu writer, SqlCollection<SqlOrderSpec> orders) {
            SqlCollectionEnum<SqlOrderSpec> enumerator = orders.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    SqlOrderSpec current = enumerator.Current;
                    // Every order expression must be a SqlColumn for this cast to succeed.
                    SqlColumn sqlColumn = gwI.Ru.X(base.a, (SqlColumn)current.GetExpr());
                    string resolvedColumnName = current.GetResolvedColumnName();
                    if (sqlColumn != null) {
                        int num = base.a.IndexOf(sqlColumn);
                        // A sort key that matches a selected column uses its generated name, such
                        // as "g0"; other keys keep their resolved name.
                        resolvedColumnName = string.Concat("g", num);
                    }
                    writer.n(resolvedColumnName, 16);
                    // Ascending writes "1", and any other order writes "-1".
                    if (current.GetOrder() != SortOrder.Asc) {
                        writer.h("-1");
                    }
                    else {
                        writer.h("1");
                    }
                    writer.T();
                }
            }
            finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
        }

        private void AppendAggregate(gwu writer) {
            writer.n("aggregate", 2);
            writer.h(base.G.GetName());
            writer.T();
            writer.n("pipeline", 4);
            this.AppendPipeline(writer);
            writer.T();
            // The "cursor" entry is added only when bpz.L and bpz.U reach at least 3 and 5
            // together. For example, L=3 with U=4 gets none, while L=3 with U=5, or L=4 with U=0,
            // gets one.
            if (base.bph.bpz.L > 3 || (base.bph.bpz.L == 3 && base.bph.bpz.U >= 5)) {
                writer.n("cursor", 3);
                writer.T();
            }
        }

        /// <summary>
        /// Stage order matters: WHERE match, group, HAVING match, sort, project, then skip and
        /// limit. Stages are keyed 0, 1, 2... in the order written, so an absent stage leaves no
        /// gap.
        /// </summary>
        private void AppendPipeline(gwu writer) {
            // Starts at -1 so the first stage written gets key "0".
            int num = -1;
            if (base.m != null) {
                // Set before writing so that fK leaves field names in this stage unchanged.
                this.filterStage = 2;
                num++;
                writer.n(num.ToString(), 3);
                this.AppendMatch(writer, base.m);
                writer.T();
            }
            // With bpf set, the group keys are all selected columns followed by every expression
            // in E. Without bpf, E alone is used if present. If neither applies, no group stage is
            // written.
            if (base.bpf) {
                num++;
                SqlCollection<SqlExpression> sqlCollections = new SqlCollection<SqlExpression>();
                SqlCollectionEnum<SqlColumn> enumerator = base.a.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        SqlColumn current = enumerator.Current;
                        sqlCollections.Add(current);
                    }
                }
                finally {
                    if (enumerator != null) {
                        enumerator.Dispose();
                    }
                }
                if (base.E != null) {
                    SqlCollectionEnum<SqlExpression> sqlCollectionEnum = base.E.GetEnumerator();
                    try {
                        while (sqlCollectionEnum.MoveNext()) {
                            SqlExpression sqlExpression = sqlCollectionEnum.Current;
                            sqlCollections.Add(sqlExpression);
                        }
                    }
                    finally {
                        if (sqlCollectionEnum != null) {
                            sqlCollectionEnum.Dispose();
                        }
                    }
                }
                writer.n(num.ToString(), 3);
                this.AppendGroup(writer, sqlCollections);
                writer.T();
            }
            else if (base.E != null) {
                num++;
                writer.n(num.ToString(), 3);
                this.AppendGroup(writer, base.E);
                writer.T();
            }
            if (this.g != null) {
                // Switches fK to mapping selected columns onto the "gN" names that AppendGroup
                // gives them.
                this.filterStage = 1;
                num++;
                writer.n(num.ToString(), 3);
                this.AppendMatch(writer, this.g);
                writer.T();
            }
            if (this.V != null && this.V.Size() > 0) {
                num++;
                writer.n(num.ToString(), 3);
                this.AppendSort(writer, this.V);
                writer.T();
            }
            // The project stage maps the "$gN" fields back to output names.
            if (base.a != null && base.a.Size() > 0) {
                num++;
                writer.n(num.ToString(), 3);
                this.AppendProject(writer, base.a);
                writer.T();
            }
            // -1 means no skip; likewise -1 means no limit below.
            if (base.e != -1) {
                num++;
                writer.n(num.ToString(), 3);
                // Skip comes before limit, so the limit applies only to rows left after the
                // skip.
                this.AppendSkip(writer, base.e);
                writer.T();
            }
            if (base.W != -1) {
                num++;
                writer.n(num.ToString(), 3);
                this.AppendLimit(writer, base.W);
                writer.T();
            }
        }

        /// <summary>
        /// Used for both match stages; which field names fK writes depends on the filterStage value
        /// set just before the call.
        /// </summary>
        private void AppendMatch(gwu writer, SqlExpression condition) {
            writer.n("$match", 3);
            this.s(writer, condition);
            writer.T();
        }

        private void AppendProject(gwu writer, SqlCollection<SqlColumn> columns) {
            writer.n("$project", 3);
            gwI.Ru.R(writer, "_id", null);
            for (int i = 0; i < columns.Size(); i++) {
                SqlColumn sqlColumn = columns.Get(i);
                if (sqlColumn is SqlFormulaColumn) {
                    SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)sqlColumn;
                    SqlExpression sqlExpression = sqlFormulaColumn.GetParameters().Get(0);
                    // count_distinct takes its "$gN" field through gwI.Ru.G and skips the alias
                    // handling below.
                    if (VD.Z("count_distinct", sqlFormulaColumn.GetColumnName())) {
                        gwI.Ru.G(writer, sqlColumn.GetAlias(), string.Concat("$g", i.ToString()));
                        continue;
                    }
                    else if (VD.Z("count", sqlFormulaColumn.GetColumnName()) && !(sqlExpression is SqlWildcardColumn)) {
                        bool flag = false;
                        string columnName = ((SqlColumn)sqlExpression).GetColumnName();
                        SqlCollectionEnum<SqlExpression>
                            enumerator = base.E != null ? base.E.GetEnumerator() : null;
                        try {
                            while (enumerator != null && enumerator.MoveNext()) {
                                SqlExpression current = enumerator.Current;
                                if (!(current is SqlGeneralColumn)) {
                                    continue;
                                }
                                SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)current;
                                if (!VD.Z(sqlGeneralColumn.GetColumnName(), columnName)) {
                                    continue;
                                }
                                flag = true;
                                break;
                            }
                        }
                        finally {
                            if (enumerator != null) {
                                enumerator.Dispose();
                            }
                        }

                        if (!flag) {
                            gwI.Ru.k(writer, false, sqlColumn.GetAlias(), string.Concat("$g", i.ToString()));
                            continue;
                        }
                    }
                }
                // Aliased columns keep their alias. Others get a name built by gDw from alias and
                // column name and joined with "_" by gDw.n. Either way the name points at "$gN"
                // for index N.
                if (sqlColumn.HasAlias()) {
                    gwI.Ru.R(writer, sqlColumn.GetAlias(), string.Concat("$g", i.ToString()));
                }
                else {
                    gDw gw = gDw.T(sqlColumn.GetAlias(), sqlColumn.GetColumnName(), ",", base.bph.bpw[0]);
                    gwI.Ru.R(writer, gDw.n(gw, "_"), string.Concat("$g", i.ToString()));
                }
            }
            writer.T();
        }

        private void AppendGroup(gwu writer, SqlCollection<SqlExpression> groupBy) {
            gDw gw;
            writer.n("$group", 3);
            // Group keys go under "_id". With an empty list, "_id" is written with code 10 and no
            // keys.
            if (groupBy.Size() != 0) {
                writer.n("_id", 3);
                wgM<string, gDw> names = new wgM<string, gDw>();
                for (int i = 0; i < groupBy.Size(); i++) {
                    SqlExpression sqlExpression = groupBy.Get(i);
                    // Only plain general columns become keys; any other expression in the list is
                    // skipped.
                    if (!(sqlExpression is SqlGeneralColumn)) {
                        continue;
                    }
                    SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)sqlExpression;
                    // If a group column matches a selected one, the selected column is used, so
                    // its alias (if any) names the key.
                    SqlColumn sqlColumn = gwI.Ru.X(base.a, sqlGeneralColumn);
                    if (null == sqlColumn) {
                        sqlColumn = sqlGeneralColumn;
                    }
                    gDw gw1 = gDw.T(sqlColumn.GetColumnName(), sqlColumn.GetColumnName(), ",", base.bph.bpw[0]);
                    string str = (!sqlColumn.HasAlias() ? gDw.n(gw1, "_") : sqlColumn.GetAlias());
                    // Keys that produce the same name are written once, and the first one wins.
                    if (names.ContainsKey(str)) {
                        continue;
                    }
                    names.R(str, gw1);
                    writer.n(str, 2);
                    // The key's value is "$" followed by the column name as joined with "." by
                    // gDw.n.
                    writer.h(string.Concat("$", gDw.n(gw1, ".")));
                    writer.T();
                }
                writer.T();
            }
            else {
                writer.n("_id", 10);
                writer.T();
            }
            // Every selected column gets a "gN" accumulator at its index in a, so the names match
            // those used by fK, fg and AppendProject.
            for (int j = 0; j < base.a.Size(); j++) {
                SqlColumn item = base.a.Get(j);
                string str1 = string.Concat("g", j);
                if (!(item is SqlFormulaColumn)) {
                    // Non-formula columns take "$first" of their field.
                    gw = gDw.T(item.GetColumnName(), item.GetColumnName(), ",", base.bph.bpw[0]);
                    gwI.Ru.D(writer, str1, "$first", string.Concat("$", gDw.n(gw, ".")));
                }
                else {
                    SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)item;
                    // gwI.Ru.i supplies the operator for the formula's name. Only formulas whose
                    // first parameter is a column get an accumulator.
                    string str2 = gwI.Ru.i(sqlFormulaColumn.GetColumnName());
                    SqlExpression sqlExpression1 = sqlFormulaColumn.GetParameters().Get(0);
                    if (sqlExpression1 is SqlColumn) {
                        string columnName = string.Concat("$", ((SqlColumn)sqlExpression1).GetColumnName());
                        // Formulas other than count apply that operator to "$" plus the
                        // parameter's column name.
                        if (!VD.Z("count", sqlFormulaColumn.GetColumnName())) {
                            gwI.Ru.D(writer, str1, str2, columnName);
                        }
                        else if (!(sqlExpression1 is SqlWildcardColumn)) {
                            bool flag = false;
                            string str3 = ((SqlColumn)sqlExpression1).GetColumnName();
                            SqlCollectionEnum<SqlExpression>
                                enumerator = base.E != null ? base.E.GetEnumerator() : null;
                            try {
                                while (enumerator != null && enumerator.MoveNext()) {
                                    SqlExpression current = enumerator.Current;
                                    if (!(current is SqlGeneralColumn)) {
                                        continue;
                                    }
                                    SqlGeneralColumn sqlGeneralColumn1 = (SqlGeneralColumn)current;
                                    if (!VD.Z(sqlGeneralColumn1.GetColumnName(), str3)) {
                                        continue;
                                    }
                                    flag = true;
                                    break;
                                }
                            }
                            finally {
                                if (enumerator != null) {
                                    enumerator.Dispose();
                                }
                            }

                            // A count on a column that is not a group key uses the operator on the
                            // field. If the column is a group key, and likewise for count(*), the
                            // accumulator is "$sum" of 1.
                            if (!flag) {
                                gwI.Ru.D(writer, str1, str2, columnName);
                            }
                            else {
                                gwI.Ru.L(writer, str1, "$sum", 16, "1");
                            }
                        }
                        else {
                            gwI.Ru.L(writer, str1, "$sum", 16, "1");
                        }
                    }
                }
            }
            writer.T();
        }

        private void AppendSort(gwu writer, SqlCollection<SqlOrderSpec> orders) {
            writer.n("$sort", 3);
            this.fg(writer, orders);
            writer.T();
        }

        /// <summary>
        /// The count is written as its decimal text.
        /// </summary>
        private void AppendSkip(gwu writer, int count) {
            writer.n("$skip", 16);
            writer.h(count.ToString());
            writer.T();
        }

        private void AppendLimit(gwu writer, int count) {
            writer.n("$limit", 16);
            writer.h(count.ToString());
            writer.T();
        }

        protected internal override byte[] od() {
            // Always returns the shared gwI.bpg value.
            byte[] numArray = gwI.bpg;
            return numArray;
        }
    }
}
