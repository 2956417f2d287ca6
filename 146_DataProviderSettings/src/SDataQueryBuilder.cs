/*
 * Translates a parsed command into the parts of an SData request: a select list, an orderBy
 * clause, a filter string, key values, and, for updates, the column-to-value bindings of the where
 * clause. The constructor takes column metadata, the command and its action type.
 * BuildForOperation, BuildQuery, AppendFilter or BuildOrderBy then fill the fields the getters
 * return. Field names come from each column's other:xPath attribute, or otherwise from the column
 * name with its first letter lowered. Key-column comparisons become values rather than filter
 * text, and when SupportsServerFilter is set, mixing the two kinds turns filtering off.
 */
using System;

namespace DataProviderSettings {
    class SDataQueryBuilder {
        #region Member variables

        private ParameterKind actionType;
        private CommandBase command;

        private ColumnSet columns = null;
        /// <summary>
        /// Filled only for Update commands, by CollectBindings, and keyed by column name.
        /// </summary>
        private ColumnMap<string, string> bindings = new ColumnMap<string, string>();
        /// <summary>
        /// BuildQuery appends to this buffer and nothing in the class clears it, so a second
        /// BuildQuery on the same instance appends again.
        /// </summary>
        private StringBuffer filter = new StringBuffer();   // Filter of the request
        private string selectClause = "";
        private string orderByClause = "";
        /// <summary>
        /// Once set, it is never reset in this class. AppendFilter then does nothing, and
        /// GetFilterText and GetFilterValues return empty results.
        /// </summary>
        private bool filterDisabled = false;
        /// <summary>
        /// Values compared against key columns, in the order they are met. A constant list adds one
        /// entry per item.
        /// </summary>
        private RowList<string> filterValues = new RowList<string>();
        /// <summary>
        /// Set by BuildSelectClause when a * column is selected, in which case the select clause is
        /// left empty.
        /// </summary>
        protected internal bool FetchAllFields = false;
        /// <summary>
        /// Cleared by AppendFilter when it meets an OR, and never set back to true in this class.
        /// </summary>
        public bool ServerFilterable = true;
        /// <summary>
        /// First path segments of nested select fields. Any entry makes BuildSelectClause return an
        /// empty select.
        /// </summary>
        private RowList<string> selectRoots = new RowList<string>();
        /// <summary>
        /// When true, a where clause that mixes key and non-key comparisons disables filtering.
        /// </summary>
        internal bool SupportsServerFilter = false;

        #endregion

        #region Constructor
        public SDataQueryBuilder(ColumnSet columnSet, CommandBase cmd, ParameterKind opType) {
            this.columns = columnSet;
            this.actionType = opType;
            this.command = cmd;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the live list rather than a copy, unless filtering is disabled, in which case a
        /// new empty list is returned.
        /// </summary>
        public RowList<string> GetFilterValues() {
            RowList<string> ret;
            if (filterDisabled) {
                ret = new RowList<string>();
            } else {
                ret = filterValues;
            }
            return ret;
        }

        public ColumnMap<string, string> GetBindings() {
            return bindings;
        }

        public string GetFilterText() {
            string wc;
            if (filterDisabled) {
                wc = "";
            } else {
                wc = filter.ToString();
            }
            return wc;
        }

        public string GetSelectClause() {
            return selectClause;
        }

        public RowList<string> GetSelectRoots() {
            return selectRoots;
        }

        public string GetOrderByClause() {
            return orderByClause;
        }

        /// <summary>
        /// Select runs BuildQuery and Update runs BuildBindings; any other action type leaves every
        /// part empty.
        /// </summary>
        public void BuildForOperation() {
            if (this.actionType == ParameterKind.Select) {
                this.BuildQuery();
            } else if (this.actionType == ParameterKind.Update) {
                this.BuildBindings();
            }
        }

        /// <summary>
        /// Builds the select list, the order by clause and the server filter of the command
        /// </summary>
        public void BuildQuery() {
            // Reset first because BuildSelectClause only ever sets it to true.
            FetchAllFields = false;
            selectClause = this.BuildSelectClause();
            orderByClause = BuildOrderBy(command);
            if (command.GetWhere() != null) {
                AppendFilter(command.GetWhere(), filter, false);
            }
        }

        /// <summary>
        /// Appends the part of the where clause that can be passed to the server API
        /// </summary>
        public void AppendFilter(EntityLink expr, StringBuffer buffer, bool nested) {
            // Once filtering is disabled, later comparisons are dropped entirely.
            if (filterDisabled) {
                return;
            }

            if (expr is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)expr;
                int start = buffer.Length();
                LogicalOperator op = logical.GetOperator();
                // An OR anywhere makes the query unfilterable on the server. This subtree writes
                // nothing, but text already in the buffer stays.
                if (op == LogicalOperator.Or) {
                    ServerFilterable = false;
                    return;
                }

                AppendFilter(logical.GetLeft(), buffer, false);
                // The connector is added only when the left side wrote something, after any
                // trailing connector is removed, so a skipped left side leaves no leading " and ".
                if (start != buffer.Length()) {
                    if (buffer.ToString().EndsWith(" and ")) {
                        buffer.SetLength(buffer.Length() - 5);
                    } else if (buffer.ToString().EndsWith(" or ")) {
                        buffer.SetLength(buffer.Length() - 4);
                    }
                    switch (op) {
                        case LogicalOperator.And:
                            buffer.Append(" and ");
                            break;
                        default:
                            throw ErrorFactory.Create("500", "Invalid logical operator. Only the AND operator is supported.");
                    }
                }
                AppendFilter(logical.GetRight(), buffer, false);
                // Trimming after the right side handles a right side that wrote nothing: "a eq 1
                // and " becomes "a eq 1".
                if (buffer.ToString().EndsWith(" and ")) {
                    buffer.SetLength(buffer.Length() - 5);
                } else if (buffer.ToString().EndsWith(" or ")) {
                    buffer.SetLength(buffer.Length() - 4);
                }
            } else if (expr is IAliasNode) {
                // An aliased expression is filtered as its inner expression.
                AppendFilter(((IAliasNode)expr).GetInner(), buffer, true);
            } else if (expr is BinaryExpression) {
                bool reversed = false;
                BinaryExpression binary = (BinaryExpression)expr;
                CommandOptions column;
                EntityLink operand;
                // Only column-against-value comparisons are translated. When the column is on the
                // right, reversed is set and the operator is mirrored, so "5 < Qty" becomes "qty
                // gt 5". Other shapes, such as column against column, write nothing.
                if (binary.GetLeft() is ColumnNode && (binary.GetRight() is ValueExpression || binary.GetRight() is ConstantExpression)) {
                    column = this.ResolveColumn((ColumnNode)binary.GetLeft());
                    operand = binary.GetRight();
                } else if (binary.GetRight() is ColumnNode && (binary.GetLeft() is ValueExpression || binary.GetLeft() is ConstantExpression)) {
                    reversed = true;
                    column = this.ResolveColumn((ColumnNode)binary.GetRight());
                    operand = binary.GetLeft();
                } else {
                    return;
                }

                string name = column.Columns.GetName();
                // Comparisons on these two columns write nothing.
                if (StringHelper2.EqualsIgnoreCase(name, "RelatedResourceType") || StringHelper2.EqualsIgnoreCase(name, "RelatedResourceUUID")) {
                    return;
                }

                // Key columns produce filter values instead of text. With SupportsServerFilter set
                // and filter text already present, filtering is disabled and the collected values
                // are dropped.
                if (KeywordHelper.ToBool(KeywordHelper.AsString(column.Columns.GetIsKey()), false)) {
                    if (buffer.Length() > 0 && SupportsServerFilter) {
                        filterDisabled = true;
                        filterValues.Clear();
                    } else if (operand is ValueExpression) {
                        filterValues.Add(ResolveOperand(operand).GetLocation());
                    } else if (operand is ConstantExpression) {
                        foreach (EntityLink item in ((ConstantExpression)operand).GetValues()) {
                            filterValues.Add(ResolveOperand(item).GetLocation());
                        }
                    }
                } else {
                    // The opposite case: with SupportsServerFilter set, a non-key comparison after
                    // key values have been collected disables filtering.
                    if (SupportsServerFilter && filterValues.GetCount() > 0) {
                        filterDisabled = true;
                        filterValues.Clear();
                    } else {
                        if (KeywordHelper.EqualsIgnoreCase(binary.GetOperatorText(), "like")) {
                            throw ErrorFactory.Create("500", "LIKE operator not supported for server-side filtering.");
                        }

                        string xPath = KeywordHelper.IfNull(column.Columns.GetAttribute("other:xPath"), "");
                        // A nested xPath throws. A flat xPath replaces the column name, and
                        // otherwise the camel-cased name is used.
                        if (xPath.Contains("/")) {
                            throw ErrorFactory.CreateFormatted("500", "Filtering using nested values is not supported: {0}", new string[] { name });
                        }
                        if (xPath.Length > 0) {
                            name = xPath;
                        } else {
                            name = ToCamelCase(name);
                        }

                        string value = "";
                        if (operand is ValueExpression) {
                            value = ResolveOperand(operand).GetLocation();
                        } else {
                            // A constant list becomes a quoted, comma-separated list in
                            // parentheses, so items a and b give "('a','b')".
                            foreach (EntityLink item in ((ConstantExpression)operand).GetValues()) {
                                if (value.Length > 0) {
                                    value += ",";
                                }
                                value = value + "'" + ResolveOperand(item).GetLocation() + "'";
                            }
                            value = "(" + value + ")";
                        }

                        buffer.Append(name);
                        string op = binary.GetOperatorText();
                        buffer.Append(this.MapOperator(op, reversed));
                        // Data types 5 and 6 are wrapped in @ signs, and type 16 in double quotes
                        // except for IN. All other types are written bare. For example, a type 16
                        // column AccountName = Acme with no xPath gives accountName eq "Acme".
                        if (column.Columns.GetDataType() == 5 || column.Columns.GetDataType() == 6) {
                            buffer.Append("@").Append(value).Append("@");
                        } else if (column.Columns.GetDataType() == 16 && binary.GetOperator() != ComparisonOperator.In) {
                            buffer.Append("\"").Append(value).Append("\"");
                        } else {
                            buffer.Append(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the order by clause of the command
        /// </summary>
        public string BuildOrderBy(CommandBase cmd) {
            StringBuffer orderby = new StringBuffer();
            int index = 0;
            // The command must be a RestrictionBag, or the cast fails.
            RowValueEnumerator<SortItem> items = ((RestrictionBag)cmd).GetOrderBy().GetEnumerator();
            try {
                while (items.MoveNext()) {
                    SortItem item = items.Current;
                    if (item.GetExpression() is ColumnNode) {
                        ColumnNode columnNode = (ColumnNode)item.GetExpression();
                        string oname = columnNode.GetName();
                        // When the command's column list has a node for the sort name, that node's
                        // name is used for the metadata lookup.
                        CommandNode selected = cmd.FindColumn("", columnNode.GetName());
                        if (selected != null) {
                            oname = selected.GetName();
                        }

                        ColumnInfo info = ConnectionParser.FindColumn(oname, columns);
                        string xPath = KeywordHelper.IfNull(info.GetAttribute("other:xPath"), "");
                        if (xPath.Contains("/")) {
                            throw ErrorFactory.CreateFormatted("500", "Ordering by nested values is not supported: {0}", new string[] { oname });
                        }
                        // ORDER BY AccountName DESC, Code with no xPath attributes gives
                        // "accountName desc,code asc". A leading "$" on the resulting name is
                        // removed.
                        oname = xPath.Length > 0 ? xPath : ToCamelCase(oname);
                        if (oname[0] == '$') {
                            oname = StringHelper2.Substring(oname, 1);
                        }

                        string direction = "asc";
                        if (item.GetDataType() == SortDirection.Descending) {
                            direction = "desc";
                        }

                        // The comma test depends on how many names were written, so items that are
                        // not plain columns leave no leading comma.
                        if (orderby.Length() > 0) {
                            orderby.Append(",");
                        }
                        orderby.Append(oname).Append(" ").Append(direction);
                    }
                    index++;
                }
            } finally {
                // The enumerator is disposed even when a nested xPath throws.
                if (items != null) {
                    ((IDisposable)items).Dispose();
                }
            }
            return orderby.ToString();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only the where clause contributes, so a command without one leaves bindings empty.
        /// </summary>
        private void BuildBindings() {
            if (this.command.GetWhere() != null) {
                this.CollectBindings(this.command.GetWhere());
            }
        }

        /// <summary>
        /// Collects the column = value pairs of the where clause
        /// </summary>
        private void CollectBindings(EntityLink expr) {
            // Both sides of every logical node are walked, whatever the operator.
            if (expr is LogicalExpression) {
                LogicalExpression logical = (LogicalExpression)expr;
                this.CollectBindings(logical.GetLeft());
                this.CollectBindings(logical.GetRight());
                return;
            }

            // Any node that is neither logical nor binary fails this cast. A binary node without a
            // column and value pair is skipped.
            BinaryExpression binary = (BinaryExpression)expr;
            CommandOptions column;
            CommandOptions value;
            if (binary.GetLeft() is ColumnNode && (binary.GetRight() is ValueExpression || binary.GetRight() is ConstantExpression)) {
                value = ResolveOperand(binary.GetRight());
                column = this.ResolveColumn((ColumnNode)binary.GetLeft());
            } else if (binary.GetRight() is ColumnNode && (binary.GetLeft() is ValueExpression || binary.GetLeft() is ConstantExpression)) {
                value = ResolveOperand(binary.GetLeft());
                column = this.ResolveColumn((ColumnNode)binary.GetRight());
            } else {
                return;
            }
            bindings.Put(column.Columns.GetName(), value.GetLocation());
        }

        /// <summary>
        /// Columns and single values are resolved. Any other operand, including a
        /// ConstantExpression itself, gives a new empty CommandOptions, which is why AppendFilter
        /// resolves each list item separately.
        /// </summary>
        private CommandOptions ResolveOperand(EntityLink operand) {
            CommandOptions result = new CommandOptions();
            if (operand is ColumnNode) {
                result = this.ResolveColumn((ColumnNode)operand);
            } else if (operand is ValueExpression) {
                result = ResolveValue((ValueExpression)operand);
            }
            return result;
        }

        /// <summary>
        /// Location takes the mapping's value, but a Null kind overrides it with null. Kinds other
        /// than the four listed leave CatalogType at its default.
        /// </summary>
        private CommandOptions ResolveValue(ValueExpression value) {
            CommandOptions result = new CommandOptions();
            ColumnMapping mapping = value.GetMapping();
            if (mapping.GetKind() == FieldKind.String) {
                result.CatalogType = ConnectionParser.ValueKind.String;
            } else if (mapping.GetKind() == FieldKind.Date) {
                result.CatalogType = ConnectionParser.ValueKind.Date;
            } else if (mapping.GetKind() == FieldKind.Number) {
                result.CatalogType = ConnectionParser.ValueKind.Number;
            }
            result.Location = mapping.GetValue(null);
            if (mapping.GetKind() == FieldKind.Null) {
                result.CatalogType = ConnectionParser.ValueKind.Null;
                result.Location = null;
            }
            return result;
        }

        /// <summary>
        /// Location is the column's other:xPath attribute, which may be null. An unknown column
        /// named Updated, in any case, gets a synthetic column of data type 5 with location
        /// "updated". Any other unknown column leaves Columns null.
        /// </summary>
        private CommandOptions ResolveColumn(ColumnNode node) {
            CommandOptions result = new CommandOptions();
            result.CatalogType = ConnectionParser.ValueKind.Column;
            ColumnInfo info = FindColumn(node.GetName());
            result.Columns = info;
            if (info == null) {
                if (KeywordHelper.EqualsIgnoreCase(node.GetName(), "Updated")) {
                    result.Location = "updated";
                    result.Columns = new ColumnInfo("Updated", "Updated", 5, 2000);
                }
            } else {
                result.Location = info.GetAttribute("other:xPath");
            }
            return result;
        }

        /// <summary>
        /// Mirroring is applied first, then mapping. The comparisons are case-sensitive, so "=" and
        /// any unlisted text, including lowercase forms, map to " eq ", and "IS NOT" maps to " ne
        /// ".
        /// </summary>
        private string MapOperator(string op, bool reversed) {
            string result;
            if (reversed) {
                op = this.InvertOperator(op);
            }

            if (op.Equals("!=") || op.Equals("IS NOT")) {
                result = " ne ";
            } else if (op.Equals("<")) {
                result = " lt ";
            } else if (op.Equals("<=")) {
                result = " le ";
            } else if (op.Equals(">")) {
                result = " gt ";
            } else if (op.Equals(">=")) {
                result = " ge ";
            } else if (op.Equals("LIKE")) {
                result = " like ";
            } else if (op.Equals("IN")) {
                result = " in ";
            } else {
                result = " eq ";
            }
            return result;
        }

        /// <summary>
        /// Only the four ordering operators swap ("&gt;=" becomes "&lt;="); everything else is
        /// returned unchanged.
        /// </summary>
        private string InvertOperator(string op) {
            string result;
            if (op.Equals(">=")) {
                result = "<=";
            } else if (op.Equals("<=")) {
                result = ">=";
            } else if (op.Equals(">")) {
                result = "<";
            } else if (op.Equals("<")) {
                result = ">";
            } else {
                result = op;
            }
            return result;
        }

        /// <summary>
        /// Lowers only the first character: "AccountName" gives "accountName", "X" gives "x", and
        /// null gives "".
        /// </summary>
        protected internal string ToCamelCase(string name) {
            string result;
            if (name == null) {
                result = "";
            } else if (name.Length > 1) {
                result = char.ToLower(name[0]).ToString() + StringHelper2.Substring(name, 1);
            } else {
                result = name.ToLower();
            }
            return result;
        }

        /// <summary>
        /// Only QueryCommand columns are read. Function columns are skipped, and a * column sets
        /// FetchAllFields and returns "" at once. Paths are lowercased, a leading "$" is removed,
        /// and the results are joined with commas.
        /// </summary>
        private string BuildSelectClause() {
            StringBuffer select = new StringBuffer();
            if (command is QueryCommand && command.GetColumns() != null) {
                RowList<string> added = new RowList<string>();
                RowValueEnumerator<CommandNode> nodes = command.GetColumns().GetEnumerator();
                try {
                    while (nodes.MoveNext()) {
                        CommandNode node = nodes.Current;
                        if (node is FunctionNode || node is FunctionCall) {
                            continue;
                        }
                        if (node is WildcardColumn) {
                            FetchAllFields = true;
                            return "";
                        }

                        string path = ResolveFieldPath(node.GetName());
                        // Only flat paths are recorded in added, so a repeated flat field is
                        // dropped, while nested fields are tracked by their root instead.
                        if (added.Contains(path)) {
                            continue;
                        }

                        // For Name, Name and Address/City, the second Name is skipped and Address
                        // is recorded as a root. Because a root exists, the method returns an
                        // empty select.
                        if (path.IndexOf('/') > 0) {
                            string root = StringHelper2.Substring(path, 0, path.IndexOf('/'));
                            if (!selectRoots.Contains(root)) {
                                selectRoots.Add(root);
                            }
                        } else {
                            added.Add(path);
                        }

                        if (select.Length() > 0) {
                            select.Append(",");
                        }
                        if (path[0] == '$') {
                            path = StringHelper2.Substring(path, 1);
                        }
                        select.Append(path.ToLower());
                    }
                } finally {
                    if (nodes != null) {
                        ((IDisposable)nodes).Dispose();
                    }
                }
            }

            // Any nested field means no select list is sent at all.
            if (selectRoots.GetCount() > 0) {
                return "";
            }
            return select.ToString();
        }

        /// <summary>
        /// A column missing from the metadata keeps the name as given.
        /// </summary>
        private string ResolveFieldPath(string name) {
            string path = name;
            ColumnInfo info = FindColumn(name);
            if (info != null) {
                path = GetFieldPath(info);
            }
            return path;
        }

        private string GetFieldPath(ColumnInfo info) {
            string path = "";
            if (info != null) {
                path = info.GetAttribute("other:xPath");
                if (KeywordHelper.IsNullOrEmpty(path)) {
                    path = info.GetName();
                }
            }
            return path;
        }

        /// <summary>
        /// Lookup errors are swallowed and return null, as does a missing or empty column set.
        /// Callers treat null as an unknown column.
        /// </summary>
        private ColumnInfo FindColumn(string name) {
            ColumnInfo info = null;
            try {
                if (columns != null && !columns.IsEmpty()) {
                    info = columns.FindColumn(name);
                }
            } catch (Exception) {
            }
            return info;
        }

        #endregion
    }
}
