/*
 * Renames column references while rewriting a SQL tree, so that names can be shortened, cut to a
 * length limit and kept unique within each table. RewriteExpression looks up each reference in
 * resolvedNames by its table and column. On a miss, ResolveConflict builds a new name, and
 * IsNameTaken and FindFreeName search for a numeric suffix that table has not used yet. The
 * dictionary lives as long as the instance, so a given table and column always resolve to the same
 * name. SetMaxLength and SetShortenNames therefore affect only names that have not been resolved
 * yet.
 */
namespace QueryRewriting {
    internal class ColumnNameResolver : SqlTreeRewriter {
        private bool shortenNames;
        /// <summary>
        /// Defaults to 0, which still turns on conflict checking but never truncates; only -1 turns
        /// both off.
        /// </summary>
        private int maxLength;
        /// <summary>
        /// Keys are the upper-cased rendered table followed by "[column]", and values are the names
        /// already handed out.
        /// </summary>
        private PropertyDictionary<string, string> resolvedNames;
        public ColumnNameResolver() {
            this.resolvedNames = new PropertyDictionary<string, string>();
        }
        public void SetMaxLength(int length) {
            maxLength = length;
        }
        public void SetShortenNames(bool shorten) {
            shortenNames = shorten;
        }
        protected override Expression2 RewriteExpression(Expression2 expression) {
            if (expression is ColumnReference) {
                SelectQuery source = expression.GetTable();
                // A null name is passed when the reference carries no table.
                SelectQuery table = parentNode.FindTable(source == null ? null : source.GetName());
                string columnName = expression.GetName();
                // For example, table Orders and column Id give the key ORDERS[ID], so spellings
                // that differ only in case share one entry.
                string key = StringUtil2.ToUpper(table.Render() + "[" + columnName + "]");
                string resolved;
                if (this.resolvedNames.ContainsKey(key)) {
                    resolved = this.resolvedNames.Get(key);
                } else {
                    resolved = ResolveConflict(this.resolvedNames, table, columnName, maxLength, shortenNames);
                    this.resolvedNames.Set(key, resolved);
                }
                // Only references that appear in the parent's column list keep their data type in
                // the rebuilt reference.
                if (parentNode.GetColumns().IndexOf(expression) > -1) {
                    return new ColumnReference(expression.GetTable(), resolved, expression.GetDataType(), expression.GetValueExpression());
                }
                return new ColumnReference(expression.GetTable(), resolved, expression.GetValueExpression());
            }
            if (expression is ProcedureCallNode) {
                // A procedure call's inner query is rewritten by a nested visit that shares
                // resolvedNames, and the node is rebuilt only when that visit reports a change.
                ColumnSetNode node = (ColumnSetNode)((ProcedureCall)expression.GetOperand()).GetQuery().GetResult();
                if (this.VisitStatement(new ICommandText((QueryNode)node))) {
                    return new ProcedureCallNode(expression.GetDataType(), new ProcedureCall(node));
                }
                return expression;
            }
            return base.RewriteExpression(expression);
        }
        public static string ResolveConflict(PropertyDictionary<string, string> resolvedNames, SelectQuery table, string columnName, int maxLength, bool shortenNames) {
            string name = columnName;
            if (shortenNames) {
                foreach (string vowel in Vowels) {
                    name = name.Replace(vowel, "");
                }
            }
            // With -1, truncation and conflict checks are both skipped. Any other limit is first
            // lowered by one, so 10 allows 9 characters. A limit of 0 becomes -1, which allows any
            // length but still checks conflicts.
            if (maxLength != -1) {
                maxLength--;
                if (maxLength > 0 && name.Length > maxLength) {
                    name = StringHelper.Substring(name, 0, maxLength);
                }
                if (IsNameTaken(resolvedNames, table, name)) {
                    name = FindFreeName(resolvedNames, table, name, maxLength);
                    if (name == null) {
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ColumnConflict, "Cannot resolve the conflicted column [{0}]", new object[] { columnName });
                    }
                }
            }
            return name;
        }
        private static bool IsNameTaken(PropertyDictionary<string, string> resolvedNames, SelectQuery table, string name) {
            if (resolvedNames != null) {
                // The trailing "[" keeps table Order from matching keys that belong to Orders.
                string prefix = StringUtil2.ToUpper(table.Render() + "[");
                Cursor keys = resolvedNames.GetKeys();
                while (keys.MoveNext()) {
                    string key = (string)keys.GetCurrent();
                    if (StringUtil2.EqualsIgnoreCase(name, resolvedNames.Get(key)) && key.Length > prefix.Length) {
                        if (StringUtil2.EqualsIgnoreCase(prefix, StringHelper.Substring(key, 0, prefix.Length))) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        private static string FindFreeName(PropertyDictionary<string, string> resolvedNames, SelectQuery table, string name, int maxLength) {
            if (StringUtil2.IsNullOrEmpty(name)) {
                return null;
            }
            // Worked example with limit 9 and taken name Cstmrdntf: the base is Cstmrdnt, leaving
            // room for 1 digit, so Cstmrdnt0 to Cstmrdnt9 are tried in turn.
            string prefix = StringHelper.Substring(name, 0, name.Length - 1);
            int room = maxLength > 0 ? maxLength - prefix.Length : int.MaxValue;
            for (int suffix = 0; ; suffix++) {
                // Once the suffix has more digits than the room allows, one more character is
                // dropped and the search restarts. A base that shrinks to empty returns null, and
                // ResolveConflict turns that into an exception.
                if (suffix.ToString().Length > room) {
                    return FindFreeName(resolvedNames, table, prefix, maxLength);
                }
                string candidate = prefix + suffix;
                if (!IsNameTaken(resolvedNames, table, candidate)) {
                    return candidate;
                }
            }
        }
        /// <summary>
        /// Both cases of y are also removed, so Priority becomes Prrt.
        /// </summary>
        private static string[] Vowels = new string[]{"a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y"};
    }
}
