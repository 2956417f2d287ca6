/*
 * Builds one Couchbase N1QL UPDATE statement that inserts into, updates or deletes from an array
 * nested inside documents, treating that array as a child table. The caller sets options, then
 * calls one of the row, set-clause or delete setters, which record the operation kind and its
 * inputs. BuildStatement then loads the table's key paths, derives the document-key filter, and
 * assembles UPDATE … [USE KEYS …] SET … RETURNING META().id. The SET part comes from
 * buildInsertSetter, buildUpdateSetter or buildDeleteSetter. These share FOR clauses and element
 * aliases through buildUnnestClauses and the two alias maps. Keys seen and a row count stay on the
 * instance for GetKeys and GetAffectedCount.
 */
using System;

namespace App.Counters
{
    internal sealed class N1qlStatementBuilder
    {
        /// <summary>
        /// Translator that supplies translated rows, JSON paths and formatted values; its RT output
        /// is placed verbatim inside the WHEN, CASE and NOT clauses built here.
        /// </summary>
        private DmlQueryTranslator provider;

        /// <summary>
        /// Column metadata per table, read with the lower-cased table name by
        /// retrieveInsertIdsFromColumns and by the object branch of buildUpdateSetter.
        /// </summary>
        private KeyValueMap<string, ColumnInfo2> columnMetaDataByTable;

        private SchemaRegistry schemaInformation;

        /// <summary>
        /// Serves both as the schema lookup key and, backtick-quoted, as the UPDATE alias that
        /// META(), BuildConcatKey and the FOR paths refer to.
        /// </summary>
        private string tableName;

        /// <summary>
        /// Key paths of the table as flat pairs of marker and property name. A marker of "a" means
        /// the path built so far is an array whose elements hold the property. BuildStatement loads
        /// it, so every builder that walks it depends on BuildStatement having run first.
        /// </summary>
        private string[] columnEntries;

        /// <summary>
        /// `$key` aliases used as the index variable of FOR clauses, keyed by the array path joined
        /// with the schema's name separator; BuildConcatKey reads them back by the same path
        /// strings.
        /// </summary>
        private KeyValueMap<string, string> intermediateAliasesByColumn;

        /// <summary>
        /// `$value` aliases for array elements, keyed by path. BuildStatement stores the quoted
        /// table alias under the empty key, so every path walk starts at the document.
        /// </summary>
        private KeyValueMap<string, string> columnAliasesByValue;

        /// <summary>
        /// Set by whichever data setter ran last; it chooses the SET builder, and whether insert
        /// ids or delete keys are gathered before the statement is built.
        /// </summary>
        private QueryFlags currentOperationType;

        /// <summary>
        /// When true, inserted rows name their parent through the Document.Parent column, a
        /// Document.Id value is rejected, and filter keys are split at filter.position to recover
        /// the document key.
        /// </summary>
        private bool isUseDocumentId;

        /// <summary>
        /// When true, buildMetaOptions keeps the document expiration, and TTL columns are refused
        /// in inserted rows.
        /// </summary>
        private bool isUseTTL;

        /// <summary>
        /// When true, null-literal values are still written instead of being dropped or turning the
        /// scalar row value into null.
        /// </summary>
        private bool isIgnoreExistingColumn;

        /// <summary>
        /// Defaults to "." in the constructor; used for update field paths and for the document id
        /// field name in conditions and RETURNING.
        /// </summary>
        private string keyspaceSeparator;

        /// <summary>
        /// A bounded filter carries key names that become USE KEYS and the insert primary key.
        /// Otherwise its source is cast to Condition and emitted as the insert WHEN. It must be set
        /// before BuildStatement reads it, either by a setter or by the id and delete-key
        /// gathering.
        /// </summary>
        private ProjectionNode filter;

        private ColumnDefinition[] columns;

        /// <summary>
        /// Literal rows from SetChildRows; only the first row's id expression decides the filter,
        /// and every row is turned into an appended element.
        /// </summary>
        private ColumnCollection<ColumnValue[]> rows;

        private ColumnCollection<ColumnRef> setItems;

        /// <summary>
        /// Update condition; it becomes the per-element CASE in the scalar branch or the WHEN in
        /// the object branch of buildUpdateSetter.
        /// </summary>
        private Condition whereClause;

        /// <summary>
        /// Delete condition from SetDeleteFilter; buildDeleteSetter uses it only when no key list
        /// was gathered.
        /// </summary>
        private Condition childCondition;

        /// <summary>
        /// Keys read from the cursor by setPrimaryKeyToDelete; when non-null, buildDeleteSetter
        /// removes elements whose document id is in this list instead of using childCondition.
        /// </summary>
        private ItemList<string> primaryKeysToDelete;

        /// <summary>
        /// Row cursor. When non-null it takes precedence over rows for inserts, and for deletes it
        /// makes BuildStatement switch to key-based deletion.
        /// </summary>
        private RowSource rowData;

        private TableDefinition objectHandle;

        /// <summary>
        /// firstRow and numRows come from SetChildRowSource and are read only in the row-selection
        /// test of buildInsertSetter.
        /// </summary>
        private int firstRow;

        private int numRows;

        /// <summary>
        /// Keys exposed by GetKeys: the insert primary key once per cursor insert, or each key kept
        /// by setPrimaryKeyToDelete.
        /// </summary>
        private ItemList<string> insertedIds;

        /// <summary>
        /// Stays -1 until counted. Cursor inserts count non-null row values and key deletes count
        /// kept keys; batch inserts, updates and condition deletes leave it unchanged.
        /// </summary>
        private int numRowsInserted;

        internal N1qlStatementBuilder(DmlQueryTranslator provider, string tableName, KeyValueMap<string, ColumnInfo2> columnMetaDataByTable, SchemaRegistry schemaInformation)
        {
            this.provider = provider;
            this.tableName = tableName;
            this.columnMetaDataByTable = columnMetaDataByTable;
            this.schemaInformation = schemaInformation;
            this.keyspaceSeparator = ".";
            this.intermediateAliasesByColumn = new KeyValueMap<string, string>();
            this.columnAliasesByValue = new KeyValueMap<string, string>();
            this.numRowsInserted = -1;
            this.insertedIds = new ItemList<string>();
        }

        public void SetUseDocumentKey(bool useDocumentId)
        {
            this.isUseDocumentId = useDocumentId;
        }

        public void SetSeparator(string keyspaceSeparator)
        {
            this.keyspaceSeparator = keyspaceSeparator;
        }

        public void SetKeepExpiry(bool useTTL)
        {
            this.isUseTTL = useTTL;
        }

        public void SetAllowIdColumn(bool ignoreExistingColumn)
        {
            this.isIgnoreExistingColumn = ignoreExistingColumn;
        }

        /// <summary>
        /// Returns the schema's flexible-schema flag for the table. When it is true, child rows are
        /// scalar array elements taken from the column named "value"; otherwise they are JSON
        /// objects built from every writable column.
        /// </summary>
        public bool HasPrimaryKey()
        {
            return schemaInformation.IsFlexibleSchema(tableName);
        }

        public int GetAffectedCount()
        {
            return numRowsInserted;
        }

        public ItemList<string> GetKeys()
        {
            return insertedIds;
        }

        /// <summary>
        /// Each call creates a fresh backtick-quoted `$key` alias numbered from
        /// intermediateAliasesByColumn.F() and records it under the given path for later lookups.
        /// </summary>
        private string intermediateAliasForColumn(string columnName)
        {
            string intermediateAlias = "`$key" + intermediateAliasesByColumn.F() + "`";
            intermediateAliasesByColumn.g(columnName, intermediateAlias);
            return intermediateAlias;
        }

        /// <summary>
        /// Creates a `$value` alias for the elements of the array at the given path and records it
        /// there, so setters and LookupValueAlias can reference the element later.
        /// </summary>
        private string columnAliasForValue(string value)
        {
            string alias = "`$value" + (columnAliasesByValue.F() - 1) + "`";
            columnAliasesByValue.g(value, alias);
            return alias;
        }

        /// <summary>
        /// The parameter only selects the key paths; META() always uses this instance's table
        /// alias. Without key paths the result is META(`table`).id. Otherwise each array level adds
        /// '$' and TOSTRING of its `$key` alias, and the full path adds one more. For pairs
        /// {"k","orders","a","items"} the result is CONCAT(META(`t`).id, '$', TOSTRING(alias of
        /// "orders"), '$', TOSTRING(alias of "orders"+separator+"items")). The aliases are looked
        /// up in intermediateAliasesByColumn, so the FOR clauses for these paths must already have
        /// been built.
        /// </summary>
        public string BuildConcatKey(string tableName)
        {
            string[] flattenedTableNameParts = schemaInformation.GetKeyPaths(tableName);
            if (flattenedTableNameParts == null)
            {
                return "META(" + CouchbaseContext.QuoteIdentifier(this.tableName) + ").id";
            }
            else
            {
                SqlBuilder columnBuilder = new SqlBuilder();
                columnBuilder.Ti("CONCAT(META(`").Ti(this.tableName).Ti("`).id");
                SqlBuilder path = new SqlBuilder();
                for (int i = 0; i < flattenedTableNameParts.Length; i += 2)
                {
                    string objectPart = flattenedTableNameParts[i];
                    string propertyPart = flattenedTableNameParts[i + 1];

                    // Reaching an "a" marker means the path collected so far is an array, so its
                    // index alias becomes part of the key before the property is added.
                    if (objectPart.Equals("a"))
                    {
                        columnBuilder.Ti(", '").Ti('$').Ti("', TOSTRING(").Ti(intermediateAliasesByColumn.r(path.ToString())).Ti(")");
                    }
                    if (i > 0)
                    {
                        path.Ti(schemaInformation.GetNameSeparator());
                    }
                    path.Ti(propertyPart);
                }
                // The leaf path always contributes a final index alias, whether or not its marker
                // was "a".
                columnBuilder.Ti(", '").Ti('$').Ti("', TOSTRING(").Ti(intermediateAliasesByColumn.r(path.ToString())).Ti(")");
                columnBuilder.Ti(")");
                return columnBuilder.ToString();
            }
        }

        public string LookupKeyAlias(string columnName)
        {
            // Resolves the column to its array field through GetFlavorField and returns the
            // `$value` alias recorded for it; that alias exists only after the setters of
            // BuildStatement registered it.
            string columnValue = StringHelper.tQ(schemaInformation.GetFlavorField(columnName), "");
            string valueReference = columnAliasesByValue.r(columnValue);
            return valueReference;
        }

        public string LookupValueAlias(string columnName)
        {
            // Performs the same lookup as LookupKeyAlias.
            string columnValue = StringHelper.tQ(schemaInformation.GetFlavorField(columnName), "");
            string valueReference = columnAliasesByValue.r(columnValue);
            return valueReference;
        }

        /// <summary>
        /// Walks columnEntries and returns the FOR clauses that reach the target array. Trace for
        /// {"k","orders","a","items"} with true: the path starts at the table alias `t` and grows
        /// to `t`.`orders`. The "a" marker then adds FOR `$keyA`:`$valueA` IN `t`.`orders`, and the
        /// path restarts at `$valueA`.`items`. The flag finally adds FOR `$keyB`:`$valueB` IN
        /// `$valueA`.`items`. The alias maps are changed as a side effect.
        /// </summary>
        private string buildUnnestClauses(bool createIntermediateValueAliases)
        {
            SqlBuilder pathBuilder = new SqlBuilder();
            SqlBuilder aliasBuilder = new SqlBuilder();
            ItemList<string> unnestClauses = new ItemList<string>();
            // The empty key holds the quoted table alias, registered by BuildStatement before any
            // setter runs.
            aliasBuilder.Ti(columnAliasesByValue.r(""));
            for (int i = 0; i < columnEntries.Length; i += 2)
            {
                string objectPart = columnEntries[i];
                string propertyPart = columnEntries[i + 1];

                if (objectPart.Equals("a"))
                {
                    string path = pathBuilder.ToString();
                    string unnestAlias = intermediateAliasForColumn(path);
                    string valueRef = columnAliasForValue(path);
                    unnestClauses.Add("FOR " + unnestAlias + ":" + valueRef + " IN " + aliasBuilder.ToString());
                    // From here on, later segments hang off the element alias instead of the
                    // document, because they live inside each array element.
                    aliasBuilder.y(0);
                    aliasBuilder.Ti(valueRef);
                }
                aliasBuilder.Ti(".`").Ti(propertyPart).Ti("`");
                if (pathBuilder.y() > 0)
                {
                    pathBuilder.Ti(schemaInformation.GetNameSeparator());
                }
                pathBuilder.Ti(propertyPart);
            }
            // Inserts and object updates also iterate the leaf array so its elements get aliases.
            // Scalar updates and deletes pass false because they build their own innermost FOR
            // over that array.
            if (createIntermediateValueAliases)
            {
                string path = pathBuilder.ToString();
                string unnestAlias = intermediateAliasForColumn(path);
                string valueRef = columnAliasForValue(path);
                unnestClauses.Add("FOR " + unnestAlias + ":" + valueRef + " IN " + aliasBuilder.ToString());
            }

            SqlBuilder unnestClauseBuilder = new SqlBuilder();
            // Clauses are emitted in reverse, so the deepest array's clause comes first and the
            // one over the table alias comes last, each preceded by a space.
            for (int i = unnestClauses.GetCount() - 1; i >= 0; i--)
            {
                unnestClauseBuilder.Ti(" ");
                unnestClauseBuilder.Ti(unnestClauses.ItemAt(i));
            }

            return unnestClauseBuilder.ToString();
        }

        private string buildMetaOptions()
        {
            // A Couchbase UPDATE resets document expiration unless META().expiration is assigned,
            // so assigning it to itself keeps the existing TTL.
            return isUseTTL ? ", META().expiration = META().expiration" : "";
        }

        /// <summary>
        /// Batch insert. Each data setter overwrites currentOperationType but clears no field set
        /// by another setter, so a leftover rowData still takes precedence during insert handling.
        /// </summary>
        public void SetChildRows(ColumnDefinition[] columns, ColumnCollection<ColumnValue[]> rows)
        {
            this.currentOperationType = QueryFlags.Insert;
            this.columns = columns;
            this.rows = rows;
        }

        /// <summary>
        /// Cursor insert. rowData must already stand on a row, because the do-while loops that
        /// consume it read before they advance.
        /// </summary>
        public void SetChildRowSource(TableDefinition objectHandle, RowSource rowData, int firstRow, int numRows)
        {
            this.currentOperationType = QueryFlags.Insert;
            this.rowData = rowData;
            this.objectHandle = objectHandle;
            this.firstRow = firstRow;
            this.numRows = numRows;
        }

        /// <summary>
        /// Update: whereClause limits which elements change, and filter supplies the document keys
        /// or condition.
        /// </summary>
        public void SetChildSetClauses(ColumnCollection<ColumnRef> setItems, Condition whereClause, ProjectionNode filter)
        {
            this.currentOperationType = QueryFlags.Update;
            this.setItems = setItems;
            this.whereClause = whereClause;
            this.filter = filter;
        }

        /// <summary>
        /// Delete by condition: matching elements are dropped from the array.
        /// </summary>
        public void SetDeleteFilter(Condition whereClause, ProjectionNode filter)
        {
            this.currentOperationType = QueryFlags.Delete;
            this.childCondition = whereClause;
            this.filter = filter;
        }

        /// <summary>
        /// Delete by key. BuildStatement then calls setPrimaryKeyToDelete, which builds the filter
        /// from rowData, so no filter is taken here.
        /// </summary>
        public void SetDeleteSource(TableDefinition objectHandle, RowSource rowData)
        {
            this.currentOperationType = QueryFlags.Delete;
            this.rowData = rowData;
            this.objectHandle = objectHandle;
        }

        /// <summary>
        /// Finds the row's id column: Document.Parent when isUseDocumentId holds, otherwise the key
        /// column. It then sets filter to either a key-name filter or an equality condition. Only
        /// the current cursor row or the first literal row is examined.
        /// </summary>
        private void retrieveInsertIdsFromColumns()
        {
            string idColumn = null;
            ColumnValue idExpression = null;
            string idValue = null;
            bool indexFound = true;
            if (rowData != null)
            {
                // Cursor path: the first column that qualifies wins. Its value stays null when
                // rowData.dU reports the column index as absent.
                for (int i = 0; i < objectHandle.bmg.Length; i++)
                {
                    ColumnDefinition column = objectHandle.c[i];
                    string columnValue = null;
                    if (rowData.dU(objectHandle.k[i]))
                    {
                        columnValue = rowData.dn(objectHandle.k[i]);
                    }

                    if ((isUseDocumentId && CouchbaseContext.IsParentReference(column)) || (!isUseDocumentId && CouchbaseContext.IsKeyColumn(column)))
                    {
                        idColumn = column.D();
                        idValue = columnValue;
                        break;
                    }
                }
            }
            else
            {
                // Batch path: columns unknown to the table metadata are skipped. The loop has no
                // break, so the last qualifying column decides.
                ColumnInfo2 metaData = columnMetaDataByTable.r(tableName.ToLower());

                ColumnValue[] firstRowValues = this.rows.I(0);

                for (int i = 0; i < columns.Length; i++)
                {
                    string name = columns[i].D();
                    if (!metaData.t(name))
                    {
                        continue;
                    }

                    ColumnDefinition column = metaData.F(name);
                    if ((isUseDocumentId && CouchbaseContext.IsParentReference(column)) || (!isUseDocumentId && CouchbaseContext.IsKeyColumn(column)))
                    {
                        idColumn = name;
                        idExpression = firstRowValues[i];

                        ExpressionInfo literal = firstRowValues[i].cY();

                        // A non-literal id expression cannot yield a document key, so indexFound
                        // turns false and the filter falls back to the condition idColumn =
                        // expression.
                        indexFound = literal != null;
                        if (indexFound)
                        {
                            idValue = literal.L((string)null);
                        }
                    }
                }
            }

            if (indexFound)
            {
                // An empty id is rejected, with a message naming Document.Parent or Document.Id
                // according to the mode.
                if (DmlQueryTranslator.IsEmptyLiteral(idValue))
                {
                    if (isUseDocumentId)
                    {
                        throw new CouchbaseException("Couchbase", "INSERT row must provide a non-empty value for Document.Parent");
                    }
                    throw new CouchbaseException("Couchbase", "INSERT row must provide a non-empty value for Document.Id");
                }

                // The filter is created from the schema's root key count when keys are parent
                // paths, and from 0 otherwise. The id value becomes its name, which
                // buildInsertSetter later reads back as primaryKey.
                if (isUseDocumentId)
                {
                    filter = ProjectionNode.FromExclusiveIndex(schemaInformation.CountRootKeys(tableName));
                }
                else
                {
                    filter = ProjectionNode.FromIndex(0);
                }
                filter.AddName(idValue);
            }
            else
            {
                // This source is later cast back to Condition by buildInsertSetter and emitted as
                // the WHEN of the FOR clauses.
                EqualityCriteria pkCondition = new EqualityCriteria(new ColumnBinding(idColumn), ComparisonOperator.Equal, idExpression);
                filter = ProjectionNode.FromSource(pkCondition);
            }
        }

        /// <summary>
        /// Key-based delete: the cursor's only column must be the primary key. Every usable key
        /// goes into primaryKeysToDelete, insertedIds and the filter names, and numRowsInserted
        /// counts them.
        /// </summary>
        private void setPrimaryKeyToDelete()
        {
            if (objectHandle.c.Length != 1 || !CouchbaseContext.IsKeyColumn(objectHandle.c[0]))
            {
                throw new CouchbaseException("Couchbase", "Bulk child DELETE can only use the primary key");
            }

            int columnIndex = objectHandle.k[0];
            int numDocumentsInBucket = schemaInformation.CountRootKeys(tableName);
            // The filter is created from the root key count, and each kept key is added to it, so
            // BuildStatement can split them into document keys for USE KEYS.
            this.filter = ProjectionNode.FromIndex(numDocumentsInBucket);

            primaryKeysToDelete = new ItemList<string>();
            numRowsInserted = 0;

            do
            {
                string primaryKey = rowData.dn(columnIndex);
                // Rows with an empty key or an absent value are skipped. continue in a do-while
                // still jumps to the rowData.dz() test, so skipped rows still advance the cursor.
                if (StringHelper.ji(primaryKey) || !rowData.dU(columnIndex))
                {
                    continue;
                }
                insertedIds.Add(primaryKey);
                numRowsInserted++;
                primaryKeysToDelete.Add(primaryKey);
                filter.AddName(primaryKey);
            } while (rowData.dz());
        }

        /// <summary>
        /// Turns one literal row into the text appended to the child array, or null when the scalar
        /// value should be dropped. Every row must name the same key as primaryKey, so one
        /// statement only ever touches one parent. Column expressions come from BuildTranslatedRow,
        /// which indexes them by column position.
        /// </summary>
        private string constructValueForRowBatch(ColumnDefinition[] visibleColumns, ColumnValue[] row, string primaryKey)
        {
            string rowId = null;
            string value = null;
            ColumnMapping rowBatchInformation = provider.BuildTranslatedRow(visibleColumns, row, null);
            int c;
            // Scalar mode: key columns only supply rowId, and the element value comes from the
            // column matching "value"; other columns are read but produce nothing.
            if (HasPrimaryKey())
            {
                for (c = 0; c < visibleColumns.Length; c++)
                {
                    string columnName = visibleColumns[c].D();
                    ColumnDefinition column = visibleColumns[c];

                    // A row shorter than the column list fails here instead of failing with an
                    // index error on row.
                    if (row.Length <= c)
                    {
                        throw new CouchbaseException("Couchbase", "Value for column [" + columnName + "] not provided in row");
                    }

                    string expressionStr = rowBatchInformation.Names[c];
                    // Child rows may not set Document.Id when parents are addressed by
                    // Document.Parent. An empty key expression is skipped, so rowId can stay null
                    // and fail below.
                    if (CouchbaseContext.IsKeyColumn(column))
                    { // Document.Id
                        if (isUseDocumentId)
                        {
                            throw new CouchbaseException("Couchbase", "Cannot provide Document.Id value when inserting into child table");
                        }
                        else if (DmlQueryTranslator.IsEmptyLiteral(expressionStr))
                        {
                            continue;
                        }
                        rowId = StringHelper.xm(expressionStr, true);
                    }
                    else if (CouchbaseContext.IsParentReference(column) && isUseDocumentId) // Document.Parent
                    {
                        if (DmlQueryTranslator.IsEmptyLiteral(expressionStr))
                        {
                            continue;
                        }
                        rowId = StringHelper.xm(expressionStr, true);
                    }
                    else
                    {
                        if (isUseTTL && CouchbaseContext.IsTtlColumn(column))
                        {
                            throw new CouchbaseException("Couchbase", "Cannot provide TTL value when inserting into child table");
                        }
                        if (StringHelper.tw(column.D(), "value"))
                        {
                            // A null value without isIgnoreExistingColumn yields null, and
                            // buildInsertSetter then leaves the row out.
                            if (!isIgnoreExistingColumn && DmlQueryTranslator.IsNullLiteral(expressionStr))
                            {
                                value = null;
                            }
                            else
                            {
                                value = DmlQueryTranslator.ToSqlNullLiteral(expressionStr);
                            }
                        }
                    }
                }
            }
            else
            {
                // Object mode: every other column with a non-null value, or any value when
                // isIgnoreExistingColumn holds, is written into a JSON object at its field path.
                // Lookup may rename the path, and the column's PathSpecKey property adds an array
                // reference.
                bool jsonEmpty = true;
                AssignmentBuilder objectBuilder = new AssignmentBuilder();
                objectBuilder.E(false);
                for (c = 0; c < visibleColumns.Length; c++)
                {
                    string columnName = visibleColumns[c].D();
                    ColumnDefinition column = visibleColumns[c];

                    if (row.Length <= c)
                    {
                        throw new CouchbaseException("Couchbase", "Value for column [" + columnName + "] not provided in row");
                    }

                    string expressionStr = rowBatchInformation.Names[c];
                    if (CouchbaseContext.IsKeyColumn(column))
                    { // Document.Id
                        if (isUseDocumentId)
                        {
                            throw new CouchbaseException("Couchbase", "Cannot provide Document.Id value when inserting into child table");
                        }
                        else if (DmlQueryTranslator.IsEmptyLiteral(expressionStr))
                        {
                            continue;
                        }
                        rowId = StringHelper.xm(expressionStr, true);
                    }
                    else if (CouchbaseContext.IsParentReference(column) && isUseDocumentId) // Document.Parent
                    {
                        if (DmlQueryTranslator.IsEmptyLiteral(expressionStr))
                        {
                            continue;
                        }
                        rowId = StringHelper.xm(expressionStr, true);
                    }
                    else
                    {
                        if (isUseTTL && CouchbaseContext.IsTtlColumn(column))
                        {
                            throw new CouchbaseException("Couchbase", "Cannot provide TTL value when inserting into child table");
                        }
                        if (isIgnoreExistingColumn || !DmlQueryTranslator.IsNullLiteral(expressionStr))
                        {
                            jsonEmpty = false;
                            string transformedColumnName = CouchbaseContext.GetFieldPath(column);
                            if (rowBatchInformation.Lookup != null && rowBatchInformation.Lookup.ContainsKey(transformedColumnName))
                            {
                                transformedColumnName = rowBatchInformation.Lookup.r(transformedColumnName);
                            }
                            string arrayReference = StringHelper.tQ(column.Rn(CouchbaseContext.PathSpecKey), "");
                            string subJson = provider.BuildJsonPath(transformedColumnName, arrayReference);
                            objectBuilder.C(subJson, DmlQueryTranslator.ToSqlNullLiteral(expressionStr), ValueFlags<FieldKind>.akg);
                        }
                    }
                }
                // A row with no written column still appends an empty object rather than nothing.
                if (jsonEmpty)
                {
                    value = "{}";
                }
                else
                {
                    value = objectBuilder.ToString();
                }
            }

            // rowId is trimmed before it is compared with primaryKey, which comes from the first
            // filter name; a mismatch stops the whole statement.
            if (rowId == null)
            {
                throw new CouchbaseException("Couchbase", "INSERT row must provide a value for the primary key");
            }
            else if (!rowId.Trim().Equals(primaryKey))
            {
                throw new CouchbaseException("Couchbase", "Multiple-value inserts on child tables must share the same primary key");
            }

            return value;
        }

        /// <summary>
        /// Cursor counterpart of constructValueForRowBatch. Column names for the cursor come from
        /// GetSourceColumnNames and are passed to BuildTranslatedRow in place of row values.
        /// Columns are taken from objectHandle.c, and rowId is compared with primaryKey without
        /// trimming.
        /// </summary>
        private string constructValueForRowTable(string primaryKey)
        {
            string rowId = null;
            string value = null;

            string[] reindexedColumnIndexes = DmlQueryTranslator.GetSourceColumnNames(objectHandle, rowData);
            ColumnMapping rowBatchInformation = provider.BuildTranslatedRow(objectHandle.c, null, reindexedColumnIndexes);
            if (HasPrimaryKey())
            {
                for (int c = 0; c < objectHandle.bmg.Length; c++)
                {
                    ColumnDefinition column = objectHandle.c[c];
                    string expressionStr = rowBatchInformation.Names[c];
                    if (CouchbaseContext.IsKeyColumn(column))
                    { // Document.Id
                        if (isUseDocumentId)
                        {
                            throw new CouchbaseException("Couchbase", "Cannot provide Document.Id value when inserting into child table");
                        }
                        else if (DmlQueryTranslator.IsEmptyLiteral(expressionStr))
                        {
                            continue;
                        }
                        rowId = StringHelper.xm(expressionStr, true);
                    }
                    else if (CouchbaseContext.IsParentReference(column) && isUseDocumentId)
                    { // Document.Parent
                        if (DmlQueryTranslator.IsEmptyLiteral(expressionStr))
                        {
                            continue;
                        }
                        rowId = StringHelper.xm(expressionStr, true);
                    }
                    else
                    {
                        if (isUseTTL && CouchbaseContext.IsTtlColumn(column))
                        {
                            throw new CouchbaseException("Couchbase", "Cannot provide TTL value when inserting into child table");
                        }
                        if (StringHelper.tw(column.D(), "value"))
                        {
                            if (!isIgnoreExistingColumn && DmlQueryTranslator.IsNullLiteral(expressionStr))
                            {
                                value = null;
                            }
                            else
                            {
                                value = DmlQueryTranslator.ToSqlNullLiteral(expressionStr);
                            }
                        }
                    }
                }
            }
            else
            {
                bool jsonEmpty = true;
                AssignmentBuilder objectBuilder = new AssignmentBuilder();
                objectBuilder.E(false);
                for (int c = 0; c < objectHandle.bmg.Length; c++)
                {
                    ColumnDefinition column = objectHandle.c[c];
                    string expressionStr = rowBatchInformation.Names[c];
                    if (CouchbaseContext.IsKeyColumn(column))
                    { // Document.Id
                        if (isUseDocumentId)
                        {
                            throw new CouchbaseException("Couchbase", "Cannot provide Document.Id value when inserting into child table");
                        }
                        else if (DmlQueryTranslator.IsEmptyLiteral(expressionStr))
                        {
                            continue;
                        }
                        rowId = StringHelper.xm(expressionStr, true);
                    }
                    else if (CouchbaseContext.IsParentReference(column) && isUseDocumentId)
                    { // Document.Parent
                        if (DmlQueryTranslator.IsEmptyLiteral(expressionStr))
                        {
                            continue;
                        }
                        rowId = StringHelper.xm(expressionStr, true);
                    }
                    else if (isIgnoreExistingColumn || !DmlQueryTranslator.IsNullLiteral(expressionStr))
                    {
                        jsonEmpty = false;
                        string transformedColumnName = CouchbaseContext.GetFieldPath(column);
                        if (rowBatchInformation.Lookup != null && rowBatchInformation.Lookup.ContainsKey(transformedColumnName))
                        {
                            transformedColumnName = rowBatchInformation.Lookup.r(transformedColumnName);
                        }
                        string arrayReference = StringHelper.tQ(column.Rn(CouchbaseContext.PathSpecKey), "");
                        string subJson = provider.BuildJsonPath(transformedColumnName, arrayReference);
                        objectBuilder.o(subJson, StringHelper.tQ(expressionStr, null));
                    }
                }
                if (jsonEmpty)
                {
                    value = "{}";
                }
                else
                {
                    value = objectBuilder.ToString();
                }
            }

            if (rowId == null)
            {
                throw new CouchbaseException("Couchbase", "INSERT row must provide a value for the primary key");
            }
            else if (!rowId.Equals(primaryKey))
            {
                throw new CouchbaseException("Couchbase", "Multiple-value inserts on child tables must share the same primary key");
            }

            return value;
        }

        /// <summary>
        /// Writes path = ARRAY_APPEND(IFMISSINGORNULL(path, []), row1, row2, …), followed by FOR
        /// clauses and an optional WHEN when the array is reached through aliases. For a bounded
        /// filter, primaryKey is the first filter name; otherwise it stays null and filterCondition
        /// selects the elements.
        /// </summary>
        private void buildInsertSetter(SqlBuilder queryBuilder)
        {
            string parentArrayReference = null;
            Condition filterCondition = null;
            string primaryKey = null;
            if (filter.isBounded)
            {
                primaryKey = filter.GetNames()[0];
                if (isUseDocumentId)
                {
                    // The parent key is split at filter.position. BuildIndexedPath then addresses
                    // the target array directly from the key parts, so this case produces no FOR
                    // clauses, WHEN or END. A key that cannot be split stops the build.
                    string[] tablePrefixAndKeyField = CouchbaseContext.SplitPath(primaryKey, filter.position);
                    if (tablePrefixAndKeyField == null)
                    {
                        throw new CouchbaseException("Couchbase", "Unable to parse [" + primaryKey + "] as the parent key for " + tableName);
                    }
                    parentArrayReference = NestedPathHelper.BuildIndexedPath(columnEntries, tablePrefixAndKeyField, CouchbaseContext.QuoteIdentifier(tableName), false);
                }
            }
            else
            {
                filterCondition = (Condition)filter.source;
            }

            string unnestClauses = null;
            string valueReferenced;
            if (parentArrayReference != null)
            {
                valueReferenced = parentArrayReference;
            }
            else
            {
                // Without a direct path, the array is reached through FOR aliases, starting from
                // the alias recorded under the table's top-level name.
                unnestClauses = buildUnnestClauses(true);
                string objectName = StringHelper.tQ(schemaInformation.GetTopLevelName(tableName), "");
                valueReferenced = NestedPathHelper.BuildPathFromMarker(columnEntries, columnAliasesByValue.r(objectName));
            }

            // IFMISSINGORNULL lets the append start from an empty array when the field is missing
            // or null.
            queryBuilder.Ti(valueReferenced).Ti(" = ARRAY_APPEND(IFMISSINGORNULL(").Ti(valueReferenced).Ti(", [])");
            try
            {
                if (rowData != null)
                {
                    // The cursor path records primaryKey once for GetKeys and counts only rows
                    // whose value is non-null.
                    this.insertedIds.Add(primaryKey);
                    numRowsInserted = 0;
                    int rowIndex = 0;
                    do
                    {
                        if (rowIndex % firstRow == numRows)
                        {
                            string rowValue = constructValueForRowTable(primaryKey);
                            if (rowValue != null)
                            {
                                numRowsInserted++;
                                queryBuilder.Ti(", ").Ti(rowValue);
                            }
                        }
                        rowIndex++;
                    } while (rowData.dz());
                }
                else
                {
                    // Batch rows are all converted; null values are left out, and no count is
                    // kept.
                    for (int rowNumber = 0; rowNumber < rows.m(); rowNumber++)
                    {
                        string rowValue = constructValueForRowBatch(columns, rows.I(rowNumber), primaryKey);
                        if (rowValue != null)
                        {
                            queryBuilder.Ti(", ").Ti(rowValue);
                        }
                    }
                }
            }
            catch (CouchbaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CouchbaseException("Couchbase", "Could not build row for child INSERT: " + StringHelper.Mq(ex), ex);
            }
            // Closes ARRAY_APPEND before the FOR suffix.
            queryBuilder.Ti(")");

            // The FOR/END suffix is added whenever FOR clauses were built, with WHEN only for
            // condition filters. For the direct-path case it has to stay absent, because no FOR
            // clauses were built.
            if (unnestClauses != null)
            {
                queryBuilder.Ti(unnestClauses);
                try
                {
                    if (filterCondition != null)
                    {
                        queryBuilder.Ti(" WHEN ").Ti(provider.RT(filterCondition));
                    }
                }
                catch (CouchbaseException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new CouchbaseException("Couchbase", "Could not build condition for child INSERT: " + StringHelper.Mq(ex), ex);
                }
                queryBuilder.Ti(" END");
            }

            // The expiration clause must follow END, because it is a separate SET assignment.
            queryBuilder.Ti(buildMetaOptions());
        }

        /// <summary>
        /// Writes the SET part of an update. primaryKey is the flavor name from BuildStatement and,
        /// unless empty, is emitted verbatim after WHERE.
        /// </summary>
        private void buildUpdateSetter(SqlBuilder queryBuilder, string primaryKey)
        {
            string unnestClauses;
            // Scalar mode emits path = ARRAY CASE WHEN cond THEN expr ELSE `$valueN` END FOR
            // `$keyN`:`$valueN` IN path END. Elements that fail the condition keep their own
            // value. The inner aliases are created before buildUnnestClauses, which affects their
            // numbering.
            if (HasPrimaryKey())
            {
                string arrayColumn = schemaInformation.GetFlavorField(tableName);
                string intermediateValueAlias = intermediateAliasForColumn(arrayColumn);
                string valueReferenceAlias = columnAliasForValue(arrayColumn);
                string objectReference = StringHelper.tQ(schemaInformation.GetTopLevelName(tableName), "");
                unnestClauses = buildUnnestClauses(false);
                string valueReferenced = NestedPathHelper.BuildPathFromMarker(columnEntries, columnAliasesByValue.r(objectReference));

                ColumnValue valueColumn = null;
                ExpressionCursor<ColumnRef> setItemsIterator = setItems.D();
                try
                {
                    // Only assignments to "value" count, and the last one wins; every other set
                    // item is ignored in this mode.
                    while (setItemsIterator.MoveNext())
                    {
                        ColumnRef setItem = setItemsIterator.Current;
                        if (StringHelper.tw(setItem.y(), "value"))
                        {
                            valueColumn = setItem.cT();
                        }
                    }
                }
                finally
                {
                    if (setItemsIterator != null)
                    {
                        ((IDisposable)setItemsIterator).Dispose();
                    }
                }

                if (valueColumn == null)
                {
                    throw new CouchbaseException("Couchbase", "UPDATE of array table must assign the value column");
                }

                string valueExpression;
                try
                {
                    valueExpression = provider.su(valueColumn);
                }
                catch (CouchbaseException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new CouchbaseException("Couchbase", "Could not build assignment for child array UPDATE: " + StringHelper.Mq(ex), ex);
                }

                queryBuilder.Ti(valueReferenced).Ti(" = ");
                if (whereClause == null)
                {
                    // Without a condition every element is replaced by the new expression.
                    queryBuilder.Ti("ARRAY ").Ti(valueExpression);
                }
                else
                {
                    try
                    {
                        queryBuilder
                            .Ti("ARRAY CASE WHEN ")
                            .Ti(provider.RT(whereClause))
                            .Ti(" THEN ")
                            .Ti(valueExpression)
                            .Ti(" ELSE ")
                            .Ti(valueReferenceAlias).Ti(" END");
                    }
                    catch (CouchbaseException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new CouchbaseException("Couchbase", "Could not build condition for child array UPDATE: " + StringHelper.Mq(ex), ex);
                    }
                }
                queryBuilder.Ti(" FOR ").Ti(intermediateValueAlias).Ti(":").Ti(valueReferenceAlias).Ti(" IN ").Ti(valueReferenced);
                queryBuilder.Ti(" END");

                // Outer FOR clauses that reach the array through enclosing arrays need their own
                // END after the inner one.
                if (!StringHelper.ji(unnestClauses))
                {
                    queryBuilder.Ti(unnestClauses);
                    queryBuilder.Ti(" END");
                }
            }
            else
            {
                // Object mode emits one assignment per set item, `$valueN`.field = expr FOR …
                // [WHEN cond] END, separated by commas. Each item repeats the same FOR chain and
                // condition.
                unnestClauses = buildUnnestClauses(true);
                string arrayColumn = schemaInformation.GetFlavorField(tableName);
                string valueReferenceAlias = columnAliasesByValue.r(arrayColumn);
                ColumnInfo2 metaData = columnMetaDataByTable.r(tableName.ToLower());
                bool first = true;
                ExpressionCursor<ColumnRef> setItemsIterator = setItems.D();
                try
                {
                    while (setItemsIterator.MoveNext())
                    {
                        ColumnRef setItem = setItemsIterator.Current;
                        if (!first)
                        {
                            queryBuilder.Ti(", ");
                        }
                        first = false;

                        ColumnDefinition column = metaData.F(setItem.y());
                        // Key, parent and TTL columns are read-only in a child table, so assigning
                        // them stops the build.
                        if (CouchbaseContext.IsKeyColumn(column) || CouchbaseContext.IsParentReference(column) || CouchbaseContext.IsTtlColumn(column))
                        {
                            throw new CouchbaseException("Couchbase", "Could not build child UPDATE: query writes read-only field " + column.D());
                        }

                        string transformedColumnName = CouchbaseContext.GetFieldPath(column);
                        string arrayReference = StringHelper.tQ(column.Rn(CouchbaseContext.PathSpecKey), "");
                        // BuildFieldPath joins the field path and the array reference with
                        // keyspaceSeparator under the element alias.
                        queryBuilder.Ti(valueReferenceAlias).Ti(".").Ti(NestedPathHelper.BuildFieldPath(transformedColumnName, arrayReference, keyspaceSeparator)).Ti(" = ");

                        ColumnValue columnExpression = setItem.cT();
                        try
                        {
                            queryBuilder.Ti(provider.FormatColumnValue(column, columnExpression));
                        }
                        catch (CouchbaseException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            throw new CouchbaseException("Couchbase", "Could not build value for child UPDATE: " + StringHelper.Mq(ex), ex);
                        }

                        queryBuilder.Ti(unnestClauses);
                        if (whereClause != null)
                        {
                            queryBuilder.Ti(" WHEN ");
                            try
                            {
                                queryBuilder.Ti(provider.RT(whereClause));
                            }
                            catch (CouchbaseException)
                            {
                                throw;
                            }
                            catch (Exception ex)
                            {
                                throw new CouchbaseException("Couchbase", "Could not build filter for child UPDATE: " + StringHelper.Mq(ex), ex);
                            }
                        }

                        queryBuilder.Ti(" END");
                    }
                }
                finally
                {
                    if (setItemsIterator != null)
                    {
                        ((IDisposable)setItemsIterator).Dispose();
                    }
                }
            }

            queryBuilder.Ti(buildMetaOptions());

            if (!StringHelper.ji(primaryKey))
            {
                queryBuilder.Ti(" WHERE ").Ti(primaryKey);
            }
        }

        /// <summary>
        /// Rewrites the array keeping only elements that do not match: path = ARRAY `$valueN` FOR
        /// `$keyN`:`$valueN` IN path WHEN NOT (cond) END, then any outer FOR clauses with their
        /// END, the expiration clause and the optional WHERE.
        /// </summary>
        private void buildDeleteSetter(SqlBuilder queryBuilder, string primaryKey)
        {
            string arrayColumn = schemaInformation.GetFlavorField(tableName);
            string intermediateValueAlias = intermediateAliasForColumn(arrayColumn);
            string valueReferenceAlias = columnAliasForValue(arrayColumn);
            string objectReference = StringHelper.tQ(schemaInformation.GetTopLevelName(tableName), "");
            string unnestClauses = buildUnnestClauses(false);
            string valueReferenced = NestedPathHelper.BuildPathFromMarker(columnEntries, columnAliasesByValue.r(objectReference));

            queryBuilder.Ti(valueReferenced).Ti(" = ");

            Condition deleteCondition;
            // Key-based delete builds the condition documentId IN [keys], with each key as a
            // string-kind expression and the id field named through
            // DocumentIdField(keyspaceSeparator).
            if (primaryKeysToDelete != null)
            {
                ItemList<ColumnValue> keyValues = new ItemList<ColumnValue>();
                ItemEnumerator<string> primaryKeysToDeleteIterator = primaryKeysToDelete.GetIterator();
                try
                {
                    while (primaryKeysToDeleteIterator.MoveNext())
                    {
                        string pk = primaryKeysToDeleteIterator.Current;
                        keyValues.Add(new DatePartExpression(ValueKind.String, pk));
                    }
                }
                finally
                {
                    if (primaryKeysToDeleteIterator != null)
                    {
                        ((IDisposable)primaryKeysToDeleteIterator).Dispose();
                    }
                }

                ArrayExpression keyArray = new ArrayExpression(keyValues.ToArray());
                deleteCondition = new EqualityCriteria(new ColumnBinding(CouchbaseContext.DocumentIdField(keyspaceSeparator)), ComparisonOperator.In, keyArray);
            }
            else
            {
                deleteCondition = childCondition;
            }

            // With no condition at all the array is replaced by [] and every element is removed.
            if (deleteCondition != null)
            {
                try
                {
                    queryBuilder.Ti("ARRAY ").Ti(valueReferenceAlias).Ti(" FOR ").Ti(intermediateValueAlias).Ti(":").Ti(valueReferenceAlias).Ti(" IN ").Ti(valueReferenced).Ti(
                         " WHEN NOT (").Ti(provider.RT(deleteCondition)).Ti(")").Ti(" END");
                }
                catch (CouchbaseException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new CouchbaseException("Couchbase",
                                 "Could not build condition for child DELETE: " +
                                 StringHelper.Mq(ex), ex);
                }
            }
            else
            {
                queryBuilder.Ti("[]");
            }

            if (!StringHelper.ji(unnestClauses))
            {
                queryBuilder.Ti(unnestClauses);
                queryBuilder.Ti(" END");
            }
            queryBuilder.Ti(buildMetaOptions());
            if (!StringHelper.ji(primaryKey))
            {
                queryBuilder.Ti(" WHERE ").Ti(primaryKey);
            }
        }

        /// <summary>
        /// Builds the full statement. The order matters: key paths and the table alias entry are
        /// loaded first, then insert ids or delete keys fill the filter, then USE KEYS and SET are
        /// built. The alias maps are never cleared, so a second call adds new aliases on top of the
        /// first.
        /// </summary>
        public string BuildStatement()
        {
            columnEntries = schemaInformation.GetKeyPaths(tableName);
            // Registering the empty key first lets buildUnnestClauses start every path from the
            // quoted table alias.
            columnAliasesByValue.g("", CouchbaseContext.QuoteIdentifier(tableName));
            if (currentOperationType == QueryFlags.Insert)
            {
                retrieveInsertIdsFromColumns();
            }
            else if (currentOperationType == QueryFlags.Delete && rowData != null)
            {
                setPrimaryKeyToDelete();
            }

            string objectName = schemaInformation.GetFlavorName(tableName);
            SqlBuilder documentKeyBuilder = new SqlBuilder();

            // Only a bounded filter with at least one name produces USE KEYS; a condition filter
            // leaves the statement without a key list.
            if (filter.isBounded)
            {
                string[] keysToUse = filter.GetNames();

                KeyValueMap<string, string> uniqueKeys = new KeyValueMap<string, string>();
                if (keysToUse.Length > 0)
                {
                    bool hasDocumentIdInKeyspace = true;
                    // With parent keys, part 0 of each split key is the document key. Child keys
                    // of one document collapse into one entry, for example two children of
                    // document d1 give d1 once. If any key cannot be split, USE KEYS is left out
                    // entirely.
                    if (isUseDocumentId)
                    {
                        for (int keyIndex = 0; keyIndex < keysToUse.Length; keyIndex++)
                        {
                            string[] keyFlattenedTableNameParts = CouchbaseContext.SplitPath(keysToUse[keyIndex], filter.position);
                            if (keyFlattenedTableNameParts == null)
                            {
                                hasDocumentIdInKeyspace = false;
                                break;
                            }
                            uniqueKeys.g(keyFlattenedTableNameParts[0], keyFlattenedTableNameParts[0]);
                        }
                    }
                    else
                    {
                        foreach (string keyInFilter in keysToUse)
                        {
                            uniqueKeys.g(keyInFilter, keyInFilter);
                        }
                    }
                    if (hasDocumentIdInKeyspace)
                    {
                        documentKeyBuilder.Ti("[");
                        // The collected keys, in the order StringHelper.tO returns them, each pass
                        // through StringHelper.xc and are joined with ", " inside brackets.
                        string[] sortedPrimaryKeys = StringHelper.tO<string, string>(uniqueKeys, true);
                        for (int keyIndex = 0; keyIndex < sortedPrimaryKeys.Length; keyIndex++)
                        {
                            if (keyIndex > 0)
                            {
                                documentKeyBuilder.Ti(", ");
                            }
                            documentKeyBuilder.Ti(StringHelper.xc(sortedPrimaryKeys[keyIndex], true));
                        }
                        documentKeyBuilder.Ti("]");
                    }
                }
            }

            SqlBuilder queryBuilder = new SqlBuilder();
            string keyspacePath = schemaInformation.GetCollectionName(tableName);
            string objectNamespace = schemaInformation.GetScopeName(tableName);
            string bucketName = schemaInformation.GetDataverseName(tableName);

            // Produces UPDATE `bucket`, then .`scope` and .`collection` only when those names are
            // present, then AS `table`. For bucket b with neither scope nor collection and table t
            // this gives UPDATE `b` AS `t`.
            queryBuilder.Ti("UPDATE `").Ti(bucketName).Ti('`');
            if (!StringHelper.ji(objectNamespace))
            {
                queryBuilder.Ti(".`").Ti(objectNamespace).Ti('`');
            }
            if (!StringHelper.ji(keyspacePath))
            {
                queryBuilder.Ti(".`").Ti(keyspacePath).Ti('`');
            }
            queryBuilder.Ti(" AS `").Ti(tableName).Ti('`');
            if (documentKeyBuilder.y() != 0)
            {
                queryBuilder.Ti(" USE KEYS ").Ti(documentKeyBuilder.ToString());
            }
            queryBuilder.Ti(" SET ");
            // No case handles any other QueryFlags value, so the SET would then stay empty.
            switch (currentOperationType)
            {
                case QueryFlags.Insert:
                    buildInsertSetter(queryBuilder);
                    break;
                case QueryFlags.Update:
                    buildUpdateSetter(queryBuilder, objectName);
                    break;
                case QueryFlags.Delete:
                    this.buildDeleteSetter(queryBuilder, objectName);
                    break;
            }

            // Every statement returns the ids of the documents it changed, under the quoted
            // document id field name.
            queryBuilder.Ti(" RETURNING META().id AS ");
            queryBuilder.Ti(CouchbaseContext.QuoteIdentifier(CouchbaseContext.DocumentIdField(keyspaceSeparator)));

            return queryBuilder.ToString();
        }
    }
}
