/*
 * Builds and reads key sets, which are IValueTree objects holding parallel "ColumnName" and
 * "ColumnValue" entries that share an index. Keys can come from parsed statement parts, from
 * cached metadata rows, or from the rows of a generated select, and a key can be turned back into
 * parameters or a query. Every append first takes key.tr("ColumnName") as the index and writes
 * both entries at it, so a name and its value stay paired by position. When the
 * InternalColumnNames feature check passes, a column's "internalcolumnname" attribute can replace
 * the stored name. BuildParameterQuery feeds ExecuteSelectColumns: a key becomes a select with
 * numbered "@n" parameters, and each result row becomes a new key.
 */
namespace DataProviderSettings {
    using System.Collections.Generic;

    /// <summary>
    /// Holds only static methods and no fields, so calls share nothing except the keys, lists and
    /// binders that callers pass in.
    /// </summary>
    internal sealed class ColumnMapper {
        /// <summary>
        /// Appends one pair for each accepted column that has a value: a literal value when R() is
        /// true, otherwise the value of the matching parameter in dataParams. Any null among
        /// columns, key and entity skips the loop. The result is true whenever key ends with a
        /// non-empty Pl(), so pairs already in key before the call also count.
        /// </summary>
        public static bool FillColumnsFromRows(ColumnList<CommandNode> columns, ColumnBinder dataParams, MessageFormat format, ColumnSet entity, bool isMerge, IValueTree key) {
            Dictionary<string, ColumnValue> dictionary = null;
            if (columns != null && key != null && entity != null) {
                foreach (CommandNode column in columns) {
                    // The isMerge test reduces to this: outside a merge only the J check applies,
                    // and during a merge the column must also pass dg.
                    if (((ColumnCollection<ColumnInfo>)entity).J(column.L()) && (!isMerge || (isMerge && entity.dg(column.L())))) {
                        string columnName = column.L();
                        string columnValue = null;
                        // Other CommandNode kinds leave columnValue null, and the check below then
                        // skips them.
                        if (column is ColumnNode) {
                            ValueExpression valueExpression = (ValueExpression)column.HI();
                            if (valueExpression.R()) {
                                columnValue = valueExpression.HV().T();
                            } else {
                                // The lookup table is built at most once per call, and only when a
                                // column first needs a parameter. Names are lowercased here and at
                                // the lookup, so matching ignores case. Two parameters whose names
                                // differ only by case make Dictionary.Add throw.
                                if ((dictionary == null) && (dataParams != null)) {
                                    dictionary = new Dictionary<string, ColumnValue>();
                                    foreach (ColumnValue parameter in dataParams) {
                                        dictionary.Add(parameter.T().ToLowerInvariant(), parameter);
                                    }
                                }
                                string parameterName = valueExpression.i(format).ToLowerInvariant();
                                // A null dataParams leaves the dictionary null, so parameter-bound
                                // columns get no value and add no pair.
                                if ((dictionary != null) && dictionary.ContainsKey(parameterName)) {
                                    columnValue = dictionary[parameterName].A();
                                }
                            }
                        }
                        if ((columnName != null) && (columnValue != null)) {
                            if (ProviderSetup.LicenseCatalog.E(CacheFeature.InternalColumnNames)) {
                                string internalName = entity.W(columnName).sg("internalcolumnname");
                                if (!string.IsNullOrEmpty(internalName)) {
                                    columnName = internalName;
                                }
                            }
                            // The index is read before the two writes so that both entries land at
                            // the same position.
                            int index = key.tr("ColumnName");
                            key.Ia("ColumnName", columnName, index);
                            key.Ia("ColumnValue", columnValue, index);
                        }
                    }
                }
            }
            return (key != null) && (key.Pl().Length > 0);
        }

        /// <summary>
        /// For each row in the connection's metadata cache, builds one key from the table's schema
        /// columns that pass QM() and have a value in that row. keySets is never null: it is empty
        /// when there is no cache or no row yields a pair, and the return is then false.
        /// </summary>
        public static bool TryBuildColumnSet(ClientInfo table, SageConnection connection, out List<IValueTree> keySets) {
            keySets = new List<IValueTree>();
            // A null metadata cache gives null rows, which skips the whole loop.
            RowList<IValueTree> rows = (connection.GetMetadataCache() == null) ? null : connection.GetMetadataCache().R();
            if (rows != null) {
                SchemaInfo schema = connection.GetColumnReferences(table.f(), table.R(), table.v());
                foreach (IValueTree row in rows) {
                    IValueTree newKey = RowFactory.L();
                    foreach (ColumnInfo column in schema.W()) {
                        if (column.QM()) {
                            string name = column.X();
                            // The row is looked up by the lowercased name, while the key stores
                            // the name in its original case, or the internal name.
                            string value = row.tH(name.ToLowerInvariant());
                            if (value != null) {
                                string columnName = name;
                                if (ProviderSetup.LicenseCatalog.E(CacheFeature.InternalColumnNames)) {
                                    string internalName = column.sg("internalcolumnname");
                                    if (!KeywordHelper.Qk(internalName)) {
                                        columnName = internalName;
                                    }
                                }
                                int index = newKey.tr("ColumnName");
                                newKey.Ia("ColumnName", columnName, index);
                                newKey.Ia("ColumnValue", value, index);
                            }
                        }
                    }
                    // Rows that produced no pair are dropped, so every key in keySets holds at
                    // least one pair.
                    if (newKey.Pl().Length > 0) {
                        keySets.Add(newKey);
                    }
                }
            }
            return (keySets.Count > 0);
        }

        /// <summary>
        /// Matches a WHERE-style expression against table and appends at most one pair per equality
        /// to key. An Eq comparison on a ColumnNode (when binary.J() holds) takes its value from
        /// the first parameter in datas whose name KeywordHelper.ne matches. A BooleanAnd of shapes
        /// (logical, binary) or (binary, binary) recurses into both sides. Any other shape returns
        /// false.
        /// </summary>
        public static bool MatchColumnPair(ColumnSet table, Expression lhsExpression, ColumnBinder datas, MessageFormat format, IValueTree key) {
            if (lhsExpression is BinaryExpression) {
                BinaryExpression binary = lhsExpression as BinaryExpression;
                ComparisonOperator operator1 = binary.i();
                EntityLink left = binary.L();
                EntityLink right = binary.y();
                if (operator1 == ComparisonOperator.Eq) {
                    if (((left is ColumnNode) && binary.J())) {
                        string columnValue = null;
                        string columnName = ((ColumnNode)left).L();
                        string parameterName = ((ValueExpression)right).i(format);

                        // The column must pass both table's J and dg checks. A null table rejects
                        // the comparison without touching datas.
                        if ((table != null) && ((ColumnCollection<ColumnInfo>)table).J(columnName) && table.dg(columnName)) {
                            // The loop stops at the first match, so if several parameters match,
                            // the earliest one supplies the value.
                            foreach (ColumnValue parameter in datas) {
                                if (KeywordHelper.ne(parameterName, parameter.T())) {
                                    columnValue = parameter.A();
                                    break;
                                }
                            }
                            if ((columnName != null) && (columnValue != null)) {
                                if (ProviderSetup.LicenseCatalog.E(CacheFeature.InternalColumnNames)) {
                                    string internalName = table.W(columnName).sg("internalcolumnname");
                                    if (!string.IsNullOrEmpty(internalName)) {
                                        columnName = internalName;
                                    }
                                }
                                int index = key.tr("ColumnName");
                                key.Ia("ColumnName", columnName, index);
                                key.Ia("ColumnValue", columnValue, index);
                                // True is returned only after a pair has been appended. A
                                // comparison whose parameter has no match returns false and leaves
                                // key unchanged.
                                return true;
                            }
                        }
                    }
                } else if ((operator1 == ComparisonOperator.And) && ((left is ColumnNode) && (right is ValueExpression))) {
                    string columnName = ((ColumnNode)left).L();
                    if ((table != null) && ((ColumnCollection<ColumnInfo>)table).J(columnName) && table.dg(columnName)) {
                        return true;
                    }
                }
            } else if (lhsExpression is LogicalExpression) {
                LogicalExpression logical = lhsExpression as LogicalExpression;
                LogicalOperator logicalOperator = logical.i();
                EntityLink left = logical.T();
                EntityLink right = logical.y();
                if (logicalOperator == LogicalOperator.BooleanAnd) {
                    if ((left is LogicalExpression && right is BinaryExpression) || (left is BinaryExpression && right is BinaryExpression)) {
                        // Both calls run before the OR, so neither side is skipped. The right side
                        // runs first, so for "a = @1 AND b = @2" the pair for b is appended before
                        // the pair for a.
                        bool flag2 = MatchColumnPair(table, (Expression)right, datas, format, key);
                        bool flag = MatchColumnPair(table, (Expression)left, datas, format, key);
                        return flag || flag2;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fills a list of keys instead of a single key. Equalities write into keys[0], an AND
        /// requires both sides to match, and an OR gives each side its own keys, which are then
        /// appended to the list.
        /// </summary>
        public static bool CollectMatchingColumns(ColumnSet table, Expression lhsExpression, ColumnBinder datas, MessageFormat format, List<IValueTree> keys) {
            if (lhsExpression is BinaryExpression) {
                BinaryExpression binary = lhsExpression as BinaryExpression;
                ComparisonOperator operator1 = binary.i();
                EntityLink left = binary.L();
                EntityLink right = binary.y();
                if (operator1 == ComparisonOperator.Eq) {
                    if (((left is ColumnNode) && binary.J())) {
                        string columnName = ((ColumnNode)left).L();
                        string columnValue = ((ValueExpression)right).i(format);

                        if ((table != null) && ((ColumnCollection<ColumnInfo>)table).J(columnName) && table.dg(columnName)) {
                            string value = null;
                            foreach (ColumnValue parameter in datas) {
                                if (KeywordHelper.ne(columnValue, parameter.T())) {
                                    value = parameter.A();
                                    break;
                                }
                            }
                            if ((columnName != null) && (value != null)) {
                                // The first key is created on demand, so callers may pass an empty
                                // list.
                                if (keys.Count == 0) {
                                    keys.Add(RowFactory.L());
                                }
                                if (ProviderSetup.LicenseCatalog.E(CacheFeature.InternalColumnNames)) {
                                    string internalName = table.W(columnName).sg("internalcolumnname");
                                    if (!string.IsNullOrEmpty(internalName)) {
                                        columnName = internalName;
                                    }
                                }
                                int index = keys[0].tr("ColumnName");
                                keys[0].Ia("ColumnName", columnName, index);
                                keys[0].Ia("ColumnValue", value, index);
                                return true;
                            }
                        }
                    }
                }
            } else if (lhsExpression is LogicalExpression) {
                LogicalExpression logical = lhsExpression as LogicalExpression;
                LogicalOperator logicalOperator = logical.i();
                EntityLink left = logical.T();
                EntityLink right = logical.y();
                if (logicalOperator == LogicalOperator.BooleanAnd) {
                    if ((left is BinaryExpression) && (right is BinaryExpression)) {
                        // The right side must match before the left side is tried, and the result
                        // is then the left side's. A pair from the right side stays in keys[0]
                        // even when the left side fails.
                        if (CollectMatchingColumns(table, (Expression)right, datas, format, keys)) {
                            return CollectMatchingColumns(table, (Expression)left, datas, format, keys);
                        }
                    }
                } else if (logicalOperator == LogicalOperator.BooleanOr && (left is LogicalExpression || right is BinaryExpression) && (left is BinaryExpression || right is BinaryExpression) && (left is BinaryExpression || (left is LogicalExpression && (left as LogicalExpression).i() == LogicalOperator.BooleanAnd))) {
                    List<IValueTree> list1 = new List<IValueTree>();
                    List<IValueTree> list2 = new List<IValueTree>();
                    // Each side fills its own fresh list, so its pairs start a separate key rather
                    // than merging into keys[0]. Because of the short-circuit, the left side is
                    // not examined when the right side fails.
                    if (CollectMatchingColumns(table, (Expression)right, datas, format, list1) && CollectMatchingColumns(table, (Expression)left, datas, format, list2)) {
                        for (int i = 0; i < list1.Count; i++) {
                            // Keys with no "ColumnName" entries are not passed on to the caller.
                            if (list1[i] != null && (list1[i].tr("ColumnName") > 0)) {
                                keys.Add(list1[i]);
                            }
                        }
                        for (int i = 0; i < list2.Count; i++) {
                            if (list2[i] != null && (list2[i].tr("ColumnName") > 0)) {
                                keys.Add(list2[i]);
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the select that BuildParameterQuery builds from key and converts each result row
        /// into a key of non-null column values. The columns out value is set from the result set
        /// and stays null when connection or table is null or execution fails. The result is an
        /// empty list when no rows or values come back.
        /// </summary>
        public static List<IValueTree> ExecuteSelectColumns(SageConnection connection, ClientInfo table, ColumnSet columnSet, IValueTree key, out ColumnInfo[] columns) {
            columns = null;
            List<IValueTree> list = new List<IValueTree>();
            if ((connection != null) && (table != null)) {
                ColumnBinder dataParams = new ColumnBinder();
                // The binder created on the line above is replaced by the out value, so the
                // parameters passed to Execute are the ones that match the "@n" names in the query
                // text.
                string input = BuildParameterQuery(table, columnSet, key, connection.GetDriver(), out dataParams);
                StatementBase statement = null;
                IRowSet rows = null;
                try {
                    ValueConverter converter = connection.GetNumberFormatter().u();
                    // The converter is set up before any value is read, because every non-null
                    // value, and every value from the else branch below, passes through its hw.
                    converter.L(true);
                    statement = new ReaderFactory().Vz(connection, 1, input);
                    rows = statement.Execute(dataParams);
                    columns = rows.GetColumns();
                    while (rows.MoveNext()) {
                        IValueTree rowKey = RowFactory.L();
                        for (int j = 0; j < columns.Length; j++) {
                            object value;
                            // Values from columns whose b() is 17 or 6 are read through GetValueAs
                            // with 6, and only non-null results are converted.
                            if ((columns[j].b() == 17) || (columns[j].b() == 6)) {
                                value = rows.GetValueAs(j, 6);
                                if (value != null) {
                                    value = converter.hw(value);
                                }
                            } else {
                                value = rows.GetValue(j);
                                value = converter.hw(value);
                            }
                            // A null value adds no pair, so a row's indices stay dense and skip
                            // that column.
                            if (value != null) {
                                int index = rowKey.tr("ColumnName");
                                string columnName;
                                if (ProviderSetup.LicenseCatalog.E(CacheFeature.InternalColumnNames)) {
                                    columnName = columns[j].sg("internalcolumnname");
                                    if (KeywordHelper.Qk(columnName)) {
                                        columnName = columns[j].X();
                                    }
                                } else {
                                    columnName = columns[j].X();
                                }
                                rowKey.Ia("ColumnName", columnName, index);
                                // A converted value that is not a string is stored as null,
                                // because of the as cast.
                                rowKey.Ia("ColumnValue", value as string, index);
                            }
                        }
                        // A row in which every value was null does not produce a key.
                        if (rowKey.Pl().Length > 0) {
                            list.Add(rowKey);
                        }
                    }
                } finally {
                    // Each cleanup step has its own try, so a failure closing the rows still lets
                    // Reset run, and neither cleanup error replaces an exception thrown while
                    // reading.
                    try {
                        if (rows != null) {
                            rows.CloseSource();
                        }
                    } catch {
                    }
                    try {
                        if (statement != null) {
                            statement.Reset();
                        }
                    } catch {
                    }
                }
            }
            return list;
        }

        public static string BuildParameterQuery(ClientInfo table, ColumnSet columnSet, IValueTree key, ServiceContext context, out ColumnBinder parameters) {
            parameters = new ColumnBinder();
            ColumnList<CommandNode> columns = new ColumnList<CommandNode>();
            Expression condition = null;
            foreach (ColumnInfo column in columnSet.W()) {
                columns.Add(new ColumnNode(column.X()));
            }
            // A null key gives no condition, so the query selects all rows of the table.
            int count = (key == null) ? 0 : key.tr("ColumnName");
            for (int i = 0; i < count; i++) {
                string columnName = key.gD("ColumnName", i);
                string columnValue = key.gD("ColumnValue", i);
                if (((ColumnCollection<ColumnInfo>)columnSet).J(columnName)) {
                    if (condition == null) {
                        // The "@n" name is computed before the parameter is added below, so the
                        // placeholder and the parameter get the same number.
                        condition = new BinaryExpression(new ColumnNode(columnName), ComparisonOperator.Eq, new ValueExpression(new ColumnMapping(FieldKind.Int, "@" + (parameters.Count + 1))));
                    } else {
                        Expression comparison = new BinaryExpression(new ColumnNode(columnName), ComparisonOperator.Eq, new ValueExpression(new ColumnMapping(FieldKind.Int, "@" + (parameters.Count + 1))));
                        condition = new LogicalExpression(condition, LogicalOperator.BooleanAnd, comparison);
                    }
                    parameters.Add(new ColumnValue("@" + (parameters.Count + 1), columnSet.c(columnName), columnValue));
                }
            }
            string query = "";
            RequestSender sender = RequestSender.h(context);
            QueryCommand command = new QueryCommand(context);
            // When columnSet has no columns or table is null, the empty query string is returned
            // and nothing is sent.
            if ((columns.Count > 0) && (table != null)) {
                command.ND(columns);
                command.NQ(table);
                if (condition != null) {
                    command.Na(condition);
                }
                sender.f(command);
                query = sender.q();
            }
            return query;
        }

        /// <summary>
        /// Turns every pair of key into a name/value parameter, in index order. A null key yields
        /// an empty binder.
        /// </summary>
        public static ColumnBinder ToNameValuePairs(IValueTree key) {
            ColumnBinder gm = new ColumnBinder();
            if (key != null) {
                int count = key.tr("ColumnName");
                for (int j = 0; j < count; j++) {
                    string name = key.gD("ColumnName", j);
                    string value = key.gD("ColumnValue", j);
                    ColumnValue param = new ColumnValue(name, value);
                    gm.Add(param);
                }
            }
            return gm;
        }
    }
}
