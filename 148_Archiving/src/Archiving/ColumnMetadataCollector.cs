/*
 * Visitor that turns each column reported by a resource mapper into a ColumnMetadata and appends
 * it to one ordered ColumnCollection. With allowMissing on, a column lacking a definition gets a
 * placeholder definition, and COLUMN_NOT_FOUND errors are marked handled instead of raised.
 * Wildcard placeholders (ArgumentPlaceholder) drop pseudo columns the filter excludes and drop key
 * columns. Exceptions raised while checking them are stored for GetError rather than thrown.
 * SetFullMetadata and SetColumnFilter only affect columns collected after they are called.
 */
namespace Archiving {
    using System;
    
    internal class ColumnMetadataCollector : IResourceVisitor
    {
        /// <summary>
        /// Holds the most recent exception caught while examining a wildcard column; a later one
        /// overwrites an earlier one.
        /// </summary>
        private Exception error = null;
        private ColumnCollection columns = null;
        private ColumnFilter columnFilter = null;
        private bool fullMetadata = false;
        private bool allowMissing = false;
        
        public ColumnMetadataCollector(bool allowMissing) : base() {
            columns = new ColumnCollection();
            this.allowMissing = allowMissing;
        }
        
        public void SetFullMetadata(bool fullMetadata) {
            this.fullMetadata = fullMetadata;
        }
        
        public void SetColumnFilter(ColumnFilter filter) {
            columnFilter = filter;
        }
        
        public void CollectColumn(ResourceMapper mapper, ObjectName table, Clause column, ColumnDefinition definition) {
            string tableText;
            string columnText;
            string tableName;
            string aliasName;
            bool skip;
            // With allowMissing off, a null definition is not replaced, so the
            // definition.TableName() call below would run on null.
            bool condition = !allowMissing;
            if (!condition) {
                tableText = table != null ? table.GetName() : "";
                columnText = column.GetName();
                condition = !(definition == null);
                if (!condition) {
                    // Placeholder for a column absent from metadata: ordinal -1 and fixed type
                    // values, carrying the caller's table text (empty when no table) and column
                    // name.
                    definition = new ColumnDefinition(-1, "", "", tableText, columnText, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
                }
            }
            tableName = definition.TableName();
            aliasName = definition.AliasName();
            // The definition's table name is the default; an explicit table replaces it with that
            // table's alias.
            condition = table == null;
            if (!condition) {
                tableName = table.GetAlias();
            }
            skip = false;
            // Only wildcard placeholders go through the skip checks; a named column keeps its own
            // alias and is always added.
            condition = !(column is ArgumentPlaceholder);
            if (!condition) {
                try {
                    bool isPseudoColumn = StringUtil.ParseBool(definition.LookupValue("IsPseudoColumn"), false);
                    // A pseudo column is kept only when there is no filter or the filter includes
                    // its table and alias. Example: IsPseudoColumn "true" plus a filter rejecting
                    // the table sets skip.
                    condition = !isPseudoColumn || columnFilter == null || columnFilter.Includes(tableName, aliasName);
                    if (!condition) {
                        skip = true;
                    }
                    else {
                        // Key columns are also left out of wildcard expansion.
                        condition = !definition.IsKey();
                        if (!condition) {
                            skip = true;
                        }
                    }
                }
                catch (Exception ex) {
                    // skip is still false here, so the column whose check failed is added anyway.
                    error = ex;
                }
            }
            else {
                aliasName = column.GetAlias();
            }
            condition = skip;
            if (!condition) {
                // The ordinal is the current count, so columns are numbered 0, 1, 2… in the order
                // they are visited.
                columns.Add(CreateColumn(columns.GetCount(), definition, tableName, aliasName));
            }
        }
        
        public void HandleColumnError(ResourceMapper mapper, ObjectName table, Clause column, LogException exception, bool[] handled) {
            bool condition = !allowMissing;
            if (!condition) {
                // Only errors whose code contains COLUMN_NOT_FOUND are suppressed, and only with
                // allowMissing on. handled is a one-slot out flag the caller reads.
                condition = !StringUtil.ContainsItem(ExceptionFactory.GetErrorCode(null, exception), "COLUMN_NOT_FOUND");
                if (!condition) {
                    handled[0] = true;
                }
            }
        }
        
        public ColumnCollection GetColumns() {
            ColumnCollection c = columns;
            return c;
        }
        
        public Exception GetError() {
            Exception e = error;
            return e;
        }
        
        private ColumnMetadata CreateColumn(int ordinal, ColumnDefinition definition, string tableName, string aliasName) {
            ColumnMetadata column;
            // With fullMetadata set, unique is fixed to true and read-only and expression to
            // false. Otherwise those three flags come from the definition, and every other field
            // is copied in both branches.
            bool condition = !fullMetadata;
            if (!condition) {
                column = new ColumnMetadata(ordinal, definition.Name(), definition.TypeName(), definition.TableName(), tableName, aliasName, aliasName, definition.Precision(), definition.Scale(), definition.Length(), definition.Digits(), definition.Rank(), definition.IsUnsigned(), definition.IsAutoIncrement(), definition.IsKey(), true, definition.IsHidden(), false, false, definition.CollationName(), definition.Remarks(), AttributeHelpers.PairsOf(definition));
            }
            else {
                column = new ColumnMetadata(ordinal, definition.Name(), definition.TypeName(), definition.TableName(), tableName, aliasName, aliasName, definition.Precision(), definition.Scale(), definition.Length(), definition.Digits(), definition.Rank(), definition.IsUnsigned(), definition.IsAutoIncrement(), definition.IsKey(), definition.IsUnique(), definition.IsHidden(), definition.IsReadOnly(), definition.IsExpression(), definition.CollationName(), definition.Remarks(), AttributeHelpers.PairsOf(definition));
            }
            return column;
        }
    }
}
