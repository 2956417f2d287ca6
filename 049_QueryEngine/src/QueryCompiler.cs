/*
 * Turns the column nodes held by a set of table definitions into a sorted list of root relations,
 * expands star columns against supplied column metadata, and builds SELECT statement text from the
 * result, including rewrites for pivot and unpivot clauses. BuildColumns builds and caches
 * resolvedTree once. While doing so it keeps apart a root whose columns contain nulls and, when
 * enabled, an ungrouped aggregate root, and refreshStarExpansionWrappers then flattens everything
 * into expandedQueryResults. ResolveAll rewrites that cached tree in place against result-set
 * metadata, and GetDistinctResults and BuildSelectStatements read the flattened records
 * afterwards. SetTables must run before the first BuildColumns, and InitializeResolver must run
 * before any member that calls queryEvaluator.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// Provides pre-expansion of "star" asterisk characters within a query token tree, without
    /// requiring validation of expressions or relations within the expression tree
    /// </summary>
    internal class QueryCompiler : ExecutionContext
    {
        /// <summary>
        /// Table definitions whose column nodes BuildColumns walks; they must be set through
        /// SetTables before the first build, since BuildColumns reads tables.Values without a null
        /// check.
        /// </summary>
        private ComparableOrderedMap<string, TableDefinition> tables;
        /// <summary>
        /// Cache of the sorted root nodes; once non-null, BuildColumns returns it unchanged, and
        /// ResolveAll edits this same list in place, so neither SetTables nor ResetNodes rebuilds
        /// it.
        /// </summary>
        private TypedList<IRelation> resolvedTree;
        /// <summary>
        /// Supplies the filter walker, the provider handed to TableResolver, and the lookup used to
        /// mark pseudo columns in refreshStarExpansionWrappers.
        /// </summary>
        private ComparerSource connectionProvider;

        // the expansion of the root node whose columns may contain nulls
        private TypedList<IRelation> firstPassAsteriskQueryNodeGenericUnqualified = new TypedList<IRelation>();

        // the expansion of the aggregate root node
        private TypedList<IRelation> firstPassAsteriskQueryNodeSpecificUnqualified = new TypedList<IRelation>();

        // determines whether an aggregate root node is expanded separately
        private bool includeAllQualifiedColumnsForUnqualifiedDuplicates = false;

        /// <summary>
        /// Backs SetStrictMode and IsStrictMode.
        /// </summary>
        private bool includeQueryTableNamesInStarExpansion = false;

        /// <summary>
        /// Created once by InitializeResolver; generateClauses, RegisterSource, IsResolvable,
        /// GetTableInfo and GetReference dereference it, so they need that call first.
        /// </summary>
        private TableResolver queryEvaluator;
        /// <summary>
        /// Post-order list of every column record under the resolved roots plus the prefix and
        /// suffix roots; each refreshStarExpansionWrappers call rebuilds it and GetDistinctResults
        /// filters it.
        /// </summary>
        private TypedList<Record> expandedQueryResults;

        /// <summary>
        /// Set by SetFilterColumns; columns whose table name matches one of these by NamesEqual are
        /// left out of star expansion.
        /// </summary>
        private ColumnList<ColumnBase> nativeQueries;
        /// <summary>
        /// Counted in BuildColumns as the sorted roots that are not grouped, aggregate or constant,
        /// then raised by ResolveAll by one less than each star's expansion width; it also serves
        /// as the watermark in refreshStarExpansionWrappers.
        /// </summary>
        private int numPseudoColumnsInQuery = 0;

        /// <summary>
        /// Row offset and limit are only stored and returned by their accessors here.
        /// </summary>
        private int rowOffset = 0;
        private int rowLimit = 0;
        /// <summary>
        /// Alias per field set by SetAlias; BuildSelectStatements looks up the query's entry and
        /// passes it to generateClauses.
        /// </summary>
        private SynchronizedTable<QueryField, string> formattedAliasesMapping = new SynchronizedTable<QueryField, string>();
        /// <summary>
        /// Target columns per query index; the entry under index 0 is read when InitializeResolver
        /// creates the evaluator.
        /// </summary>
        private SynchronizedTable<int, TypedList<QueryField>> mappingOfQueriesToTargetColumns = new SynchronizedTable<int, TypedList<QueryField>>();

        /// <summary>
        /// Filter walker per source, from SetSourceInfo; each walker's nodes are resolved by
        /// createResolvedRelationForResultSet for every select field.
        /// </summary>
        private SynchronizedTable<ColumnSource, FilterWalker> tableToWrappersMap = new SynchronizedTable<ColumnSource, FilterWalker>();

        /// <summary>
        /// Instantiates the tree rewriter
        /// </summary>
        public QueryCompiler(ComparerSource connectionProvider)
        {
            this.connectionProvider = connectionProvider;
        }

        /// <summary>
        /// Refreshes the column expressions for the star expansion wrappers of the current query
        /// </summary>
        private void refreshStarExpansionWrappers(bool c)
        {
            // Flattens each resolved root, in order, into asteriskTree. When c is true (only from
            // BuildColumns) it also marks some column records as pseudo, using a set of
            // lower-cased keys collected from earlier roots.
            TypedList<Record> asteriskTree = new TypedList<Record>();
            // The key set exists only when c is true, and every later use of it sits inside an if
            // (c) block.
            HashSet<string> expandedColumns = (c) ? new HashSet<string>() : null;

            // Counts roots, not records: all records of the same root share one index.
            int starWrapperNodeIndex = 0;

            foreach (IRelation resolvedNode in resolvedTree)
            {
                // Post-order list of the root's column records, so a root that is itself a Record
                // comes after its children.
                TypedList<Record> asteriskExpandedNode = createExpectedMimicTreeExpression(resolvedNode);
                asteriskTree.AddRange(asteriskExpandedNode);

                if (c)
                {
                    foreach (Record expandedNode in asteriskExpandedNode)
                    {
                        ExpressionBase tableId = expandedNode.GetSourceRef();
                        // Only records whose source reference is a ColumnBase take part in the
                        // pseudo marking.
                        if (!(tableId is ColumnBase))
                        {
                            continue;
                        }

                        // The key is the type info column name joined directly to the record's
                        // column name, then lower-cased; for example "Orders" and "Id" give
                        // "ordersid".
                        string tableColumnKey = expandedNode.GetTypeInfo().GetColumnName() + expandedNode.GetColumnName();
                        tableColumnKey = tableColumnKey.ToLower();

                        // nodes before the watermark only record their column key
                        if (starWrapperNodeIndex < numPseudoColumnsInQuery)
                        {
                            // Roots with an index below numPseudoColumnsInQuery only contribute
                            // keys; with a count of 2, roots 0 and 1 fill the set and marking
                            // starts at root 2.
                            expandedColumns.Add(tableColumnKey);

                            continue;
                        }

                        // A record is a candidate only when connectionProvider.el().co returns the
                        // very SentinelHolder.Instance object; the test is by reference, so an
                        // equal but distinct object does not count.
                        if (object.ReferenceEquals(connectionProvider.el().co(tableId), SentinelHolder.Instance))
                        {
                            // if this column has not already been expanded, mark it as pseudo
                            if (!expandedColumns.Contains(tableColumnKey))
                            {
                                expandedNode.SetPseudo(true);
                            }
                        }
                    }
                }

                // Incremented after every root, including roots whose records were all skipped.
                ++starWrapperNodeIndex;
            }

            // now expand the first node of each star expansion
            TypedList<Record> asteriskTreeSpecified = new TypedList<Record>();
            // Only element 0 of each list, the root itself, is expanded;
            // createExpectedMimicTreeExpression walks all of its descendants, so the flattened
            // entries after it are reached through that root.
            if (firstPassAsteriskQueryNodeGenericUnqualified.CountItems() > 0)
            {
                asteriskTreeSpecified.AddRange(createExpectedMimicTreeExpression(firstPassAsteriskQueryNodeGenericUnqualified.GetAt(0)));
            }

            if (firstPassAsteriskQueryNodeSpecificUnqualified.CountItems() > 0)
            {
                asteriskTreeSpecified.AddRange(createExpectedMimicTreeExpression(firstPassAsteriskQueryNodeSpecificUnqualified.GetAt(0)));
            }

            // append the star expanded nodes to the first pass
            foreach (Record asteriskExpandedNode in asteriskTreeSpecified)
            {
                // Prefix and suffix records go after all resolved-root records, prefix first.
                asteriskTree.Add(asteriskExpandedNode);
            }

            // Binding runs once the list is complete, so records from the prefix and suffix roots
            // are bound as well.
            foreach (Record asteriskNode in asteriskTree)
            {
                // only bind nodes with a source that aren't subquery nodes
                if (asteriskNode.HasSource() && !(asteriskNode is SubQueryNodeBase))
                {
                    asteriskNode.BindTo(this);
                }
            }

            // Replaces the previous list, so records that ResolveAll's rewrites removed from the
            // tree no longer appear.
            expandedQueryResults = asteriskTree;
        }

        /// <summary>
        /// Resolves the given query token tree, including any references to parenthesized expressions
        /// </summary>
        private TypedList<IRelation> getResolvedTree(TypedList<ColumnRef2> node)
        {
            // Flattens a child list depth first: IIndexed nodes and childless nodes are kept as
            // they are, and any other node is replaced by the flattened list of its own children,
            // so interior nodes never appear. Example: for [B, C], where C has children [D, E] and
            // B has none, the result is [B, D, E].
            TypedList<IRelation> newResolvedTree = new TypedList<IRelation>();

            foreach (ColumnRef2 queryNode in node)
            {
                if (queryNode is IIndexed)
                {
                    newResolvedTree.Add((IRelation) queryNode);

                    continue;
                }

                TypedList<ColumnRef2> underlyingSubQueryNodes = queryNode.GetChildren();

                // A null child list and an empty one are treated alike.
                if ((underlyingSubQueryNodes == null) || (underlyingSubQueryNodes.CountItems() == 0))
                {
                    newResolvedTree.Add((IRelation) queryNode);
                }
                else
                {
                    newResolvedTree.AddRange(getResolvedTree(underlyingSubQueryNodes));
                }
            }

            return newResolvedTree;
        }

        /// <summary>
        /// Determines whether the topmost ancestor of the given query node is a flagged subquery
        /// </summary>
        private bool isDirectDescendentOfQuery(IRelation node)
        {
            // Climbs to the topmost ancestor; a node without a parent is tested itself, so a
            // FlaggedSubQuery root answers true.
            while (node.GetParent() != null)
            {
                node = node.GetParent();
            }

            return (node is FlaggedSubQuery);
        }

        /// <summary>
        /// returns whether the given name is one of native queries
        /// </summary>
        private bool isNativeQuery(string tableName)
        {
            // A null list means there are no native queries; otherwise the first NamesEqual match
            // against nqObj.n() ends the linear scan.
            if (nativeQueries != null)
            {
                foreach (ColumnBase nqObj in nativeQueries)
                {
                    if (IdentifierComparer.NamesEqual(tableName, nqObj.n()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Re-formats (in-place) the column expression wrappers for the given query evaluator expression,
        /// fully resolving the type information for the given column expressions
        /// </summary>
        private TypedList<Record> createResolvedCOlumnExpressionWrappersForEvalExpression(bool isQualified, bool excludeUnqualifiedDuplicates, SynchronizedTable<string, TypedList<ColumnMetadata>> columnMapping, ColumnMetadata[] columns, IRelation evalExpression, QueryField originalSelectExpression, int pseudoColumnOffset)
        {
            // Works bottom up: children are rewritten first, then the node itself if it is a
            // Record. A new list of expanded records is returned only for a star record that
            // matched the select field; a matched plain column is rebound in place and still
            // yields null, as does anything unmatched.
            TypedList<ColumnRef2> children = evalExpression.GetChildren();
            TypedList<Record> rewrittenTree = null;

            // resolve subquery columns first in a bottom-up approach
            if (children != null)
            {
                foreach (ColumnRef2 subExpr in children)
                {
                    // Each child is matched against the same select field and base offset as its
                    // parent.
                    rewrittenTree = createResolvedCOlumnExpressionWrappersForEvalExpression(isQualified, excludeUnqualifiedDuplicates, columnMapping, columns, subExpr, originalSelectExpression, pseudoColumnOffset);

                    if (rewrittenTree != null)
                    {
                        foreach (Record rewrittenResult in rewrittenTree)
                        {
                            // Every record from a star child is passed to ReplaceChild with the
                            // same original child, in expansion order.
                            evalExpression.ReplaceChild(subExpr, rewrittenResult);
                        }

                        // Cleared so that a child's expansion is never returned as this node's own
                        // result.
                        rewrittenTree = null;
                    }
                }
            }

            // convert pseudo-columns into token expressions
            if (evalExpression is Record)
            {
                Record pseudoColumn = (Record) evalExpression;
                // Under a FlaggedSubQuery root, names are compared by column name on both sides;
                // elsewhere they are compared by alias.
                bool isQueryDescendent = isDirectDescendentOfQuery(evalExpression);

                string columnNameAlias = isQueryDescendent ? pseudoColumn.GetTypeInfo().GetColumnName() : pseudoColumn.GetTypeInfo().GetAlias();
                string columnNameFromSource = isQueryDescendent ? originalSelectExpression.GetColumnName() : originalSelectExpression.GetAlias();

                // skip columns that don't match the pseudo column name
                if (!IdentifierComparer.NamesEqual(columnNameAlias, columnNameFromSource))
                {
                    // A record that belongs to another select field is left alone, and null tells
                    // the caller nothing changed.
                    return null;
                }

                bool selectMatchesPseudoColumn = false;

                // A star record becomes one bound clone per metadata column that passes the
                // filters below; if none pass, the empty list makes the caller keep the star node.
                if (IdentifierComparer.NamesEqual(pseudoColumn.GetColumnName(), "*"))
                {
                    rewrittenTree = new TypedList<Record>();

                    // expand the star into one node for each mapped column
                    selectMatchesPseudoColumn = true;

                    foreach (ColumnMetadata mappedColumn in columns)
                    {
                        // With duplicate exclusion on, only columns whose catalog name equals the
                        // select field's alias are expanded.
                        if (excludeUnqualifiedDuplicates && !IdentifierComparer.NamesEqual(mappedColumn.GetCatalogName(), originalSelectExpression.GetAlias()))
                        {
                            continue;
                        }

                        // columns of native queries are not expanded
                        if (isNativeQuery(mappedColumn.GetTableName()))
                        {
                            continue;
                        }

                        Record expandedColumn = pseudoColumn.CloneBound();
                        rewrittenTree.Add(expandedColumn);
                        // Each clone is bound at the base offset plus the column ordinal (offset 4
                        // and ordinal 2 give position 6), to a column aliased by
                        // createColumnExpression when qualified.
                        expandedColumn.Rebind(pseudoColumnOffset + mappedColumn.GetOrdinal(), createColumnExpression(isQualified, mappedColumn, originalSelectExpression.GetAlias()));
                    }
                }
                else
                {
                    ColumnMetadata gee = null;

                    // A bound literal is first matched by its full name against each column's
                    // table name, and the first hit wins.
                    if (pseudoColumn.IsBoundLiteral())
                    {
                        foreach (ColumnMetadata mappedColumn in columns)
                        {
                            if (IdentifierComparer.NamesEqual(mappedColumn.GetTableName(), pseudoColumn.GetFullName()))
                            {
                                gee = mappedColumn;
                                break;
                            }
                        }
                    }

                    if (gee == null)
                    {
                        // Fallback key into columnMapping: the column name, or with duplicate
                        // exclusion the column name plus "::" and the type info alias,
                        // lower-cased; for example "Price" with alias "o" gives "price::o".
                        string columnName = (excludeUnqualifiedDuplicates) ? (pseudoColumn.GetColumnName() + "::" + pseudoColumn.GetTypeInfo().GetAlias()) : pseudoColumn.GetColumnName();
                        columnName = columnName.ToLower();

                        // A name missing from columnMapping leaves the record unmatched, which
                        // leads to the error below unless the record is pseudo.
                        if (columnMapping.ContainsKey(columnName))
                        {
                            TypedList<ColumnMetadata> columnExpressionList = columnMapping.GetItem(columnName);

                            // More than one candidate is reported as ambiguous through
                            // QueryBinder.ThrowAmbiguousColumn, naming the first candidate's
                            // table.
                            if (columnExpressionList.CountItems() > 1)
                            {
                                QueryBinder.ThrowAmbiguousColumn(columnExpressionList.GetAt(0).GetTableName(), null);
                            }

                            gee = columnExpressionList.GetAt(0);
                        }
                    }

                    if (gee != null)
                    {
                        selectMatchesPseudoColumn = true;

                        // The offset is a parameter copy, so adding the ordinal here shifts no
                        // other column's position.
                        pseudoColumnOffset += gee.GetOrdinal();
                        pseudoColumn.Rebind(pseudoColumnOffset, createColumnExpression(isQualified, gee, originalSelectExpression.GetAlias()));
                    }
                }

                // A record that matched nothing and is not already marked pseudo stops the whole
                // resolution with an error naming alias.name, or just the name when there is no
                // alias.
                if (!selectMatchesPseudoColumn && !pseudoColumn.IsPseudo())
                {
                    string selectName = evalExpression.GetAliasName();
                    selectName = (IdentifierComparer.IsNullOrEmpty(selectName) ? evalExpression.GetName() : (selectName + "." + evalExpression.GetName()));

                    throw new System.Exception("Column or function '" + selectName + "' is not recognized");
                }
            }

            return rewrittenTree;
        }

        /// <summary>
        /// Creates a copy of the given column, aliased against the given select alias name,
        /// when the column is qualified
        /// </summary>
        private ColumnMetadata createColumnExpression(bool isQualified, ColumnMetadata column, string selectColumnName)
        {
            // For unqualified resolution, or a select alias starting with the fixed marker prefix,
            // the metadata object itself is returned rather than a copy.
            if (!isQualified || ((selectColumnName != null) && selectColumnName.StartsWith("mq1234567890")))
            {
                return column;
            }

            string internalTableName = column.GetFacetValue("InternalTableName");
            TypedList<string> attributes = null;
            // Facets are copied only when a non-empty InternalTableName facet exists. The pair
            // list then alternates names and values and ends with a second InternalTableName pair
            // whose value is empty; without that facet the copy gets a null list.
            if ((internalTableName != null) && (internalTableName.Length > 0))
            {
                attributes = new TypedList<string>();

                foreach (string key in column.GetFacetNames())
                {
                    attributes.Add(key);
                    attributes.Add(column.GetFacetValue(key));
                }

                attributes.Add("InternalTableName");
                attributes.Add("");
            }

            // Copies every other property of the column, with the select alias passed in the slot
            // after the schema name.
            return new ExtendedDescriptor(column.GetOrdinal(), column.GetName(), column.GetQualifier(), column.GetSchemaName(), selectColumnName, column.GetDisplayName(), column.GetTableName(), column.GetPrecision(), column.GetScale(), column.GetMaxLength(), column.GetFieldSize(), column.GetStoreIndex(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsNullable(), column.IsUnique(), column.IsIndexed(), column.IsHidden(), column.IsComputed(), column.GetStoreTypeName(), column.GetCollationName(), attributes);
        }

        /// <summary>
        /// Loads the mapping of qualified or unqualified column names to their expression for the given table or query select
        /// </summary>
        private SynchronizedTable<QueryField, TypedList<Record>> createExpressionMappingForNode(QueryField node, TypedList<QueryField> allPreviousNodes)
        {
            // Maps select fields to the distinct records they own and appends each field to
            // allPreviousNodes in order; BuildSelectStatements uses that list as its target
            // columns.
            SynchronizedTable<QueryField, TypedList<Record>> retVal = new SynchronizedTable<QueryField, TypedList<Record>>();

            // A field without a parent gets all distinct records whose type info alias equals its
            // own alias.
            if (!node.HasParent())
            {
                TypedList<Record> expressionMapping = GetDistinctResults(node.GetAlias());
                retVal.Swap(node, expressionMapping);

                allPreviousNodes.Add(node);

                return retVal;
            }
            else
            {
                // distribute the distinct results over the flattened select nodes
                TypedList<Record> attachedExpressionClone = GetDistinctResults(null);
                // In the parent case the unfiltered distinct records are fetched once and handed
                // out across the flattened select fields.
                TypedList<QueryField> selectNodes = QueryBinder.FlattenColumns(node);

                foreach (QueryField selectNode in selectNodes)
                {
                    string selectNodeName = selectNode.GetAlias();

                    TypedList<Record> expressionMapping = new TypedList<Record>();
                    retVal.Swap(selectNode, expressionMapping);
                    allPreviousNodes.Add(selectNode);

                    // The index advances only when nothing is removed, since RemoveAt shifts the
                    // next record into the current slot. A record goes to the first field for
                    // which StringUtil2.k is true and is then gone; records that no field claims
                    // are dropped.
                    for (int mcIndex = 0; mcIndex < attachedExpressionClone.CountItems(); )
                    {
                        Record attachedExpression = attachedExpressionClone.GetAt(mcIndex);

                        if (StringUtil2.k(selectNodeName, attachedExpression.GetAliasName()))
                        {
                            attachedExpressionClone.RemoveAt(mcIndex);

                            expressionMapping.Add(attachedExpression);
                        }
                        else
                        {
                            ++mcIndex;
                        }
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Sets the strict mode flag
        /// </summary>
        public void SetStrictMode(bool b)
        {
            // Stores the flag that IsStrictMode returns.
            this.includeQueryTableNamesInStarExpansion = b;
        }

        /// <summary>
        /// Returns the strict mode flag
        /// </summary>
        public bool IsStrictMode()
        {
            bool retVal = includeQueryTableNamesInStarExpansion;

            return retVal;
        }

        /// <summary>
        /// Sets the table mapping used by this rewriter
        /// </summary>
        public void SetTables(ComparableOrderedMap<string, TableDefinition> tables, bool includeUnqualifiedDuplicateColumns)
        {
            // Has no effect on a tree that is already built, because BuildColumns returns the
            // cached resolvedTree.
            this.tables = tables;
            // When true, BuildColumns keeps an ungrouped aggregate root apart as the suffix
            // expansion.
            includeAllQualifiedColumnsForUnqualifiedDuplicates = includeUnqualifiedDuplicateColumns;
        }

        /// <summary>
        /// Resets the nodes stored from previous query generation attempts
        /// </summary>
        public void ResetNodes()
        {
            // Calls Reset on every stored node but keeps the lists and the cached tree, so the
            // next BuildColumns still returns the same list.
            if (resolvedTree != null)
            {
                foreach (IRelation node in resolvedTree)
                {
                    node.Reset();
                }
            }

            if (firstPassAsteriskQueryNodeGenericUnqualified != null)
            {
                foreach (IRelation node in firstPassAsteriskQueryNodeGenericUnqualified)
                {
                    node.Reset();
                }
            }

            if (firstPassAsteriskQueryNodeSpecificUnqualified != null)
            {
                foreach (IRelation node in firstPassAsteriskQueryNodeSpecificUnqualified)
                {
                    node.Reset();
                }
            }
        }

        /// <summary>
        /// Passes the given query nodes to the filter walker of the connection provider, if any
        /// </summary>
        private void attachMimicTreeExpressionsToQueries(TypedList<IRelation> queryNodes)
        {
            // Nothing happens when connectionProvider.er() returns null.
            FilterWalker walker = this.connectionProvider.er();

            if (walker != null)
            {
                walker.VisitAll(queryNodes);
            }
        }

        /// <summary>
        /// Resolves the compiled columns against the given select fields and source columns
        /// </summary>
        public void ResolveAll(bool qualifyEntireColumn, bool excludeUnqualifiedDuplicates, TypedList<QueryField> entity, SynchronizedTable<string, TypedList<ColumnMetadata>> columnMapping, ColumnMetadata[] columns, int baseWatermark)
        {
            // BuildColumns runs first and returns the cached list itself, so the rewrite below
            // edits resolvedTree directly.
            createResolvedRelationForResultSet(BuildColumns(), qualifyEntireColumn, excludeUnqualifiedDuplicates, entity, columnMapping, columns, baseWatermark);
        }

        /// <summary>
        /// Returns the connection provider assigned to this instance
        /// </summary>
        public ComparerSource GetContext()
        {
            ComparerSource retVal = connectionProvider;

            return retVal;
        }

        /// <summary>
        /// Collects the column nodes of the given node and its descendants in post-order
        /// </summary>
        private TypedList<Record> createExpectedMimicTreeExpression(IRelation node)
        {
            // Post-order: the children's records come before the node's own. For a Record root R
            // with record children A and B the result is [A, B, R]; non-Record nodes are walked
            // but not added.
            TypedList<Record> nodes = new TypedList<Record>();

            TypedList<ColumnRef2> children = node.GetChildren();
            if (children != null)
            {
                foreach (ColumnRef2 child in children)
                {
                    nodes.AddRange(createExpectedMimicTreeExpression(child));
                }
            }

            if (node is Record)
            {
                nodes.Add((Record) node);
            }

            return nodes;
        }

        /// <summary>
        /// Appends the schema, table and column names of the given field, its alias and its aggregate specification
        /// </summary>
        private TextBuilder appendTableReference(TextBuilder builder, QueryField table)
        {
            // Writes whichever of schema, table and column are non-null, bracketed and joined by
            // dots, so a missing schema gives [t].[c] without a leading dot. Then comes " AS "
            // with the bracketed alias when it is not empty, and then the printed aggregate spec.
            bool appended = false;

            if (table.GetSchemaName() != null)
            {
                builder = ColumnNode.AppendBracketed(builder, table.GetSchemaName());
                appended = true;
            }

            if (table.GetTableName() != null)
            {
                if (appended)
                {
                    builder.NV(".");
                }
                builder = ColumnNode.AppendBracketed(builder, table.GetTableName());
                appended = true;
            }

            if (table.GetColumnName() != null)
            {
                if (appended)
                {
                    builder.NV(".");
                }
                builder = ColumnNode.AppendBracketed(builder, table.GetColumnName());
            }

            string alias = table.GetAlias();
            if (!IdentifierComparer.IsNullOrEmpty(alias))
            {
                builder.NV(" AS ");
                builder = ColumnNode.AppendBracketed(builder, alias);
            }

            NameScope aggregateSpec = table.GetAggregateSpec();
            if (aggregateSpec != null)
            {
                FormulaPrinter printer = FormulaPrinter.C();
                builder.NV(printer.ML(aggregateSpec));
            }

            return builder;
        }

        /// <summary>
        /// Generates the clauses that follow the FROM clause for the given target columns
        /// </summary>
        private string[] generateClauses(TypedList<QueryField> targetColumns, string alias)
        {
            // Needs InitializeResolver to have run; the alias is whatever formattedAliasesMapping
            // holds for the query.
            string[] retVal = queryEvaluator.M(BuildColumns(), targetColumns, alias);

            return retVal;
        }

        /// <summary>
        /// Registers the given field as a source with the query evaluator
        /// </summary>
        public void RegisterSource(QueryField source)
        {
            // Wraps the single field in a list for the evaluator; like the other evaluator calls,
            // it needs InitializeResolver first.
            TypedList<QueryField> sources = new TypedList<QueryField>();
            sources.Add(source);
            queryEvaluator.W(BuildColumns(), sources);
        }

        /// <summary>
        /// Resolves the column expression wrappers of the given tree against the given source columns,
        /// replacing expanded star nodes in place
        /// </summary>
        private void createResolvedRelationForResultSet(TypedList<IRelation> preQueryResolvedTree, bool isQualified, bool excludeUnqualifiedDuplicates, TypedList<QueryField> columnToQueryMapping, SynchronizedTable<string, TypedList<ColumnMetadata>> columnMapping, ColumnMetadata[] columns, int baseWatermark)
        {
            // The loop bound is re-read on each pass because the list grows when a star expands.
            for (int queryIndex = 0; queryIndex < preQueryResolvedTree.CountItems(); ++queryIndex)
            {
                IRelation evalExpression = preQueryResolvedTree.GetAt(queryIndex);

                foreach (QueryField selectExpr in columnToQueryMapping)
                {
                    TypedList<Record> replacementMap = createResolvedCOlumnExpressionWrappersForEvalExpression(isQualified, excludeUnqualifiedDuplicates, columnMapping, columns, evalExpression, selectExpr, baseWatermark);

                    if ((replacementMap != null) && (replacementMap.CountItems() > 0))
                    {
                        // The star node is removed and its expansion is inserted in the same
                        // place, which keeps the column order.
                        preQueryResolvedTree.RemoveAt(queryIndex);

                        int columnIndex = queryIndex;
                        foreach (Record expandedNode in replacementMap)
                        {
                            preQueryResolvedTree.InsertAt(columnIndex++, expandedNode);
                        }

                        // Skips over the inserted records and raises the count by the extra width.
                        // For [A, *, B] with the star at index 1 expanding to three records, the
                        // list becomes [A, c1, c2, c3, B], the index moves from 1 to 3, the loop
                        // step lands on B, and the count rises by 2.
                        int lastNodeIndex = replacementMap.CountItems() - 1;
                        queryIndex += lastNodeIndex;

                        numPseudoColumnsInQuery += lastNodeIndex;
                    }
                }
            }

            // Prefix root, suffix root and filter walker nodes are resolved for each select field
            // too; their return values are ignored, so only the in-place rebinding of their
            // records counts.
            foreach (QueryField selectExpr in columnToQueryMapping)
            {
                if (firstPassAsteriskQueryNodeGenericUnqualified.CountItems() > 0)
                {
                    createResolvedCOlumnExpressionWrappersForEvalExpression(isQualified, excludeUnqualifiedDuplicates, columnMapping, columns, firstPassAsteriskQueryNodeGenericUnqualified.GetAt(0), selectExpr, baseWatermark);
                }

                if (firstPassAsteriskQueryNodeSpecificUnqualified.CountItems() > 0)
                {
                    createResolvedCOlumnExpressionWrappersForEvalExpression(isQualified, excludeUnqualifiedDuplicates, columnMapping, columns, firstPassAsteriskQueryNodeSpecificUnqualified.GetAt(0), selectExpr, baseWatermark);
                }

                foreach (FilterWalker wrapper in tableToWrappersMap.Values)
                {
                    foreach (IRelation evalExpression in wrapper.GetNodes())
                    {
                        createResolvedCOlumnExpressionWrappersForEvalExpression(isQualified, excludeUnqualifiedDuplicates, columnMapping, columns, evalExpression, selectExpr, baseWatermark);
                    }
                }
            }

            // Rebuilds expandedQueryResults from the rewritten tree, without pseudo marking since
            // c is false.
            refreshStarExpansionWrappers(false);
        }

        /// <summary>
        /// Returns the resolved tree of queries, building it on the first call
        /// </summary>
        public TypedList<IRelation> BuildColumns()
        {
            // return any existing valid resolved tree that's already been generated
            if (resolvedTree != null)
            {
                return resolvedTree;
            }

            // Each column record of every table is climbed to its root, and each root goes to one
            // of three places.
            IRelation rootResolvedQueryNode = null;
            IRelation mimicNode = null;
            HashSet<IRelation> resolvedQueryNodes = new HashSet<IRelation>();

            foreach (TableDefinition qdMap in tables.Values)
            {
                // retrieve the root of each column node
                foreach (Record queryNode in qdMap.ew())
                {
                    IRelation current = queryNode;

                    while (current.GetParent() != null)
                    {
                        current = current.GetParent();
                    }

                    // When several roots contain nulls, or several qualify as the aggregate root,
                    // the last one seen is kept, and neither kind enters the sorted set.
                    if (current.ContainsNulls())
                    {
                        rootResolvedQueryNode = current;

                        continue;
                    }
                    else if (includeAllQualifiedColumnsForUnqualifiedDuplicates && current.IsAggregate() && !current.IsGrouped())
                    {
                        mimicNode = current;

                        continue;
                    }

                    if (resolvedQueryNodes.Contains(current))
                    {
                        // already resolved
                        continue;
                    }
                    // The HashSet drops duplicates when many records share one root, so each root
                    // is listed once.
                    resolvedQueryNodes.Add(current);
                }
            }

            if (rootResolvedQueryNode != null)
            {
                // Prefix list: the root first, then its flattened descendants from
                // getResolvedTree; the suffix list is built the same way.
                firstPassAsteriskQueryNodeGenericUnqualified = getResolvedTree(rootResolvedQueryNode.GetChildren());
                firstPassAsteriskQueryNodeGenericUnqualified.Insert(0, rootResolvedQueryNode);
            }
            if (mimicNode != null)
            {
                firstPassAsteriskQueryNodeSpecificUnqualified = getResolvedTree(mimicNode.GetChildren());
                firstPassAsteriskQueryNodeSpecificUnqualified.Insert(0, mimicNode);
            }

            // sort the resolved root nodes by their value index
            TypedList<IRelation> secondPassMimicTree = new TypedList<IRelation>();
            foreach (IRelation queryNode in resolvedQueryNodes)
            {
                secondPassMimicTree.Add(queryNode);
            }
            // The set has no defined order; sorting by value index through ColumnDepthComparer
            // fixes the column order, ascending.
            IRelation[] treeMiddle = secondPassMimicTree.ToTypedArray(typeof(IRelation));

            Array.Sort(treeMiddle, new QueryCompiler.ColumnDepthComparer());

            // Reset before counting so that the count starts from zero.
            numPseudoColumnsInQuery = 0;
            foreach (IRelation treeNode in treeMiddle)
            {
                // grouped, aggregate and constant nodes are not counted
                if (treeNode.IsGrouped() || treeNode.IsAggregate() || treeNode.IsConstantValue())
                {
                    continue;
                }

                ++numPseudoColumnsInQuery;
            }

            secondPassMimicTree.Clear();
            secondPassMimicTree.AddRange(treeMiddle);
            // Assigned before the refresh, which iterates resolvedTree and would otherwise meet
            // null.
            resolvedTree = secondPassMimicTree;

            // refresh star expansion wrapper nodes now that all root nodes are resolved
            refreshStarExpansionWrappers(true);

            // The filter walker receives only the sorted roots; the prefix and suffix lists are
            // not passed.
            attachMimicTreeExpressionsToQueries(secondPassMimicTree);

            return secondPassMimicTree;
        }

        /// <summary>
        /// Returns the number of counted column nodes
        /// </summary>
        public int GetPivotCount()
        {
            // Grows with star expansion in ResolveAll, so the value depends on whether resolution
            // has run.
            int retVal = numPseudoColumnsInQuery;

            return retVal;
        }

        /// <summary>
        /// Returns the row offset
        /// </summary>
        public int GetRowOffset()
        {
            int retVal = rowOffset;

            return retVal;
        }

        /// <summary>
        /// Sets the row offset
        /// </summary>
        public void SetRowOffset(int c)
        {
            rowOffset = c;
        }

        /// <summary>
        /// Returns the row limit
        /// </summary>
        public int GetRowLimit()
        {
            int retVal = rowLimit;

            return retVal;
        }

        /// <summary>
        /// Sets the row limit
        /// </summary>
        public void SetRowLimit(int c)
        {
            rowLimit = c;
        }

        /// <summary>
        /// Gets the expansion of the root node whose columns may contain nulls
        /// </summary>
        public TypedList<IRelation> GetPrefixNodes()
        {
            // Empty list until BuildColumns finds a root containing nulls; the field's own list is
            // returned, not a copy.
            TypedList<IRelation> retVal = firstPassAsteriskQueryNodeGenericUnqualified;

            return retVal;
        }

        /// <summary>
        /// Gets the expansion of the aggregate root node
        /// </summary>
        public TypedList<IRelation> GetSuffixNodes()
        {
            TypedList<IRelation> retVal = firstPassAsteriskQueryNodeSpecificUnqualified;

            return retVal;
        }

        /// <summary>
        /// Gets the mapping of the target columns generated for the query with the given index
        /// </summary>
        public TypedList<QueryField> GetParams(int queryIndex)
        {
            TypedList<QueryField> retValue = mappingOfQueriesToTargetColumns.GetItem(queryIndex);

            return retValue;
        }

        /// <summary>
        /// Stores the mapping of the given target query specified by queryIndex to the given column names
        /// </summary>
        public void SetParams(int queryIndex, TypedList<QueryField> columns)
        {
            // The entry under index 0 feeds InitializeResolver, so it should be stored before that
            // call.
            if (mappingOfQueriesToTargetColumns == null)
            {
                mappingOfQueriesToTargetColumns = new SynchronizedTable<int, TypedList<QueryField>>();
            }

            mappingOfQueriesToTargetColumns.Swap(queryIndex, columns);
        }

        /// <summary>
        /// Prepares the query evaluator for the specified number of custom and result table queries
        /// </summary>
        public void InitializeResolver(int numCustomTableQueries, int numResultTableQueries)
        {
            // Only the first call creates the evaluator; later calls are ignored, even with
            // different counts.
            if (queryEvaluator == null)
            {
                queryEvaluator = new TableResolver(numCustomTableQueries, numResultTableQueries, connectionProvider);
                // Also builds the tree if it is not built yet, and passes the target columns
                // stored under index 0.
                queryEvaluator.J(BuildColumns(), mappingOfQueriesToTargetColumns.GetItem(0), null);
            }
        }

        /// <summary>
        /// Determines whether the query evaluator can resolve the given column
        /// </summary>
        public bool IsResolvable(QueryField column)
        {
            bool retVal = queryEvaluator.f(column);

            return retVal;
        }

        /// <summary>
        /// Binds the given field to an alias
        /// </summary>
        public void SetAlias(QueryField original, string aliasedName)
        {
            // A null alias is ignored, leaving any earlier alias for the field in place.
            if (aliasedName != null)
            {
                formattedAliasesMapping.Swap(original, aliasedName);
            }
        }

        /// <summary>
        /// Removes the alias of the given field and returns whether there was one
        /// </summary>
        public bool RemoveAlias(QueryField original)
        {
            bool retVal;

            if (!formattedAliasesMapping.ContainsKey(original))
            {
                retVal = false;
            }
            else
            {
                formattedAliasesMapping.RemoveItem(original);

                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Returns what queryEvaluator.Y gives for the column; queryEvaluator must have been
        /// created by InitializeResolver.
        /// </summary>
        public DataValueCollection GetTableInfo(QueryField column)
        {
            DataValueCollection retVal = queryEvaluator.Y(column);

            return retVal;
        }

        /// <summary>
        /// Returns what queryEvaluator.h gives for the column and index with a null third argument;
        /// it also needs InitializeResolver first.
        /// </summary>
        public OrderedTable GetReference(QueryField column, int queryIndex)
        {
            OrderedTable retVal = queryEvaluator.h(column, queryIndex, null);

            return retVal;
        }

        /// <summary>
        /// Produces a single statement for a native query; otherwise it produces one statement per
        /// clause string from the evaluator, all sharing the same SELECT ... FROM prefix.
        /// </summary>
        public SqlText[] BuildSelectStatements(bool isDistinct, QueryField query, IConnectionSettings selectExpressionFragment)
        {
            SqlText[] retVal;

            // The native path needs both QueryBinder.IsNativeQueryColumn and the flag from
            // GetContext().eK().Y() to be true.
            if (QueryBinder.IsNativeQueryColumn(query) && GetContext().eK().Y())
            {
                // FROM table-valued function holding the native query
                var groupSpec = query.GetGroupSpec();
                ColumnList<ExpressionBase> gvileList = groupSpec.GetGroupFields();

                // Exactly one group field must be present; none or several raise an error.
                if ((gvileList == null) || (gvileList.C() != 1))
                {
                    throw new System.Exception("The native query cannot be spotted from the SELECT statement with table-valued function");
                }

                TextBuilder builder = new TextBuilder();
                ColumnMeta pde = gvileList.t(0).be();

                // The field's value must exist and be of ValueKind.String, else an error is
                // raised.
                if ((pde == null) || (pde.n() != ValueKind.String))
                {
                    throw new System.Exception("Cannot extract the native query");
                }

                // The text from pde.i, called with "Unknown native query", becomes the whole
                // statement.
                builder.NV(pde.i("Unknown native query"));

                string nativeQuery = builder.ToString();

                LiteralNode lsq = new LiteralNode(new TokenReader(nativeQuery), null);
                // The result is a single statement with the default CommandKind.
                retVal = new SqlText[1] { new SqlText(nativeQuery, lsq, default(CommandKind)) };
            }
            else
            {
                TypedList<QueryField> targetColumns = new TypedList<QueryField>();
                // Fills targetColumns in the order the fields were mapped, and every field there
                // has an entry in target_aliasesMap.
                SynchronizedTable<QueryField, TypedList<Record>> target_aliasesMap = createExpressionMappingForNode(query, targetColumns);
                TextBuilder builder = new TextBuilder();

                // SELECT
                builder.NV("SELECT ");

                if (isDistinct)
                {
                    builder.NV("DISTINCT ");
                }

                // determine whether any columns are selected
                bool selectsNoColumns = true;
                // selectsNoColumns stays true only when every target field owns no records.
                foreach (QueryField selectColumn in targetColumns)
                {
                    if (target_aliasesMap.GetItem(selectColumn).CountItems() > 0)
                    {
                        selectsNoColumns = false;

                        break;
                    }
                }

                // SELECT...[FROM]
                bool committedToColumns = false;
                foreach (QueryField selectColumn in targetColumns)
                {
                    TypedList<Record> expressions = target_aliasesMap.GetItem(selectColumn);

                    // A field selects all columns when it owns no records, or when any of its
                    // records is named "*".
                    bool selectsAllColumns = (expressions.CountItems() == 0);
                    bool isAnyPseudocolumn = false;

                    foreach (Record unformattedExpression in expressions)
                    {
                        selectsAllColumns = selectsAllColumns || IdentifierComparer.NamesEqual(unformattedExpression.GetFullName(), "*");
                        isAnyPseudocolumn = isAnyPseudocolumn || unformattedExpression.IsPseudo() || unformattedExpression.IsBoundLiteral();
                    }

                    if (selectsAllColumns)
                    {
                        FormulaPrinter deflatedPsc = FormulaPrinter.C();
                        ColumnList<ColumnBase> columnsToSelect = new ColumnList<ColumnBase>();

                        // A projection is written when the field owns records or when nothing has
                        // been selected yet; it is tied to the field when the map has any entries,
                        // otherwise to null.
                        if ((expressions.CountItems() > 0) || selectsNoColumns)
                        {
                            columnsToSelect.Add(new ColumnProjection((target_aliasesMap.GetCount() > 0) ? selectColumn : null));
                        }

                        // Fallback when nothing is selected: the fragment is asked for the field's
                        // columns, and the projection is replaced by explicit columns. Hidden ones
                        // are preferred, then the first not flagged IsPseudoColumn "true", then
                        // the first one returned.
                        if (selectsNoColumns && (expressions.CountItems() == 0) && !IsResolvable(query) && (selectExpressionFragment != null))
                        {
                            ColumnMetadata[] selectedColumns = selectExpressionFragment.yN(selectColumn.GetSchemaName(), selectColumn.GetTableName(), selectColumn.GetColumnName());

                            if (selectedColumns.Length > 0)
                            {
                                ColumnList<ColumnBase> refreshExpressions = new ColumnList<ColumnBase>();

                                foreach (ColumnMetadata selectedColumn in selectedColumns)
                                {
                                    // Non-hidden columns are skipped, so this first pass keeps
                                    // only hidden ones.
                                    if (!selectedColumn.IsHidden())
                                    {
                                        continue;
                                    }

                                    refreshExpressions.Add(new ResultColumn(selectColumn, selectedColumn.GetDisplayName()));
                                }

                                if (refreshExpressions.C() == 0)
                                {
                                    foreach (ColumnMetadata selectedColumn in selectedColumns)
                                    {
                                        if (!IdentifierComparer.NamesEqual(selectedColumn.GetFacetValue("IsPseudoColumn"), "true"))
                                        {
                                            refreshExpressions.Add(new ResultColumn(selectColumn, selectedColumn.GetDisplayName()));
                                            break;
                                        }
                                    }
                                }

                                if (refreshExpressions.C() == 0)
                                {
                                    refreshExpressions.Add(new ResultColumn(selectColumn, selectedColumns[0].GetDisplayName()));
                                }

                                columnsToSelect.Clear();
                                columnsToSelect.M(refreshExpressions);
                            }
                        }

                        if (columnsToSelect.C() > 0)
                        {
                            if (committedToColumns)
                            {
                                builder.NV(", ");
                            }
                            builder.NV(deflatedPsc.MD(columnsToSelect));

                            committedToColumns = true;
                        }

                        // Cleared after the first all-columns field, so the fallback, and the
                        // projection for a field without records, apply at most once per
                        // statement.
                        selectsNoColumns = false;
                    }

                    // Explicit records are written for a normal field; for a star field only its
                    // pseudo records and bound literals are written.
                    if (!selectsAllColumns || isAnyPseudocolumn)
                    {
                        foreach (Record anyColumn in expressions)
                        {
                            // a star select only adds its pseudo-columns and bound literals
                            if (selectsAllColumns && !(anyColumn.IsPseudo() || anyColumn.IsBoundLiteral()))
                            {
                                continue;
                            }

                            // A comma precedes each item once anything has been written.
                            builder = anyColumn.AppendPath((committedToColumns) ? builder.NV(", ") : builder);
                            committedToColumns = true;
                        }
                    }

                    // include pivot component
                    if (selectColumn.GetSortSpec() != null)
                    {
                        // The pivot call takes h(), then g() for an unpivot, then every ColumnBase
                        // in L() rebound to this field by replacePivotColumn. It is written as a
                        // routine named with the pivot or unpivot marker, and aliased when the
                        // field has an alias.
                        GroupClause node = selectColumn.GetSortSpec();

                        ColumnList<ExpressionBase> pivotColNames = new ColumnList<ExpressionBase>();
                        pivotColNames.Add(node.h());

                        if (node.t() == PivotKind.Unpivot)
                        {
                            pivotColNames.Add(node.g());
                        }

                        foreach (ExpressionBase pcname in node.L())
                        {
                            if (pcname is ColumnBase)
                            {
                                pivotColNames.Add(replacePivotColumn((ColumnBase) pcname, selectColumn));
                            }
                        }

                        string funcName = (node.t() == PivotKind.Pivot) ? "_@@@PIVOT@@@_" : "_@@@UNPIVOT@@@_";
                        string alias = selectColumn.GetAlias();

                        RoutineReference pivotAttractor = (IdentifierComparer.IsNullOrEmpty(alias)) ? new RoutineReference(funcName, pivotColNames) : new RoutineReference(funcName, alias, pivotColNames);

                        ColumnList<ColumnBase> newColumns = new ColumnList<ColumnBase>();
                        newColumns.Add(pivotAttractor);

                        builder.NV(", ").NV(FormulaPrinter.C().MD(newColumns));
                    }
                }

                // FROM...
                builder.NV(" FROM ");
                // The FROM source is the parent field when present, else the group spec, else the
                // field's own schema, table, column and alias.
                if (query.HasParent())
                {
                    builder.NV(FormulaPrinter.C().MR(query.GetParentField()));
                }
                else if (query.HasGroupSpec())
                {
                    builder.NV(FormulaPrinter.C().MN(query.GetGroupSpec()));
                }
                else
                {
                    builder = appendTableReference(builder, query);
                }

                // append the generated clauses
                string[] generatedCOmmands = generateClauses(targetColumns, formattedAliasesMapping.GetItem(query));

                // One statement per clause string, each made of the shared prefix, a space and the
                // clause.
                retVal = new SqlText[generatedCOmmands.Length];

                int queryResult = 0;
                foreach (string generatedCOmmand in generatedCOmmands)
                {
                    // Each statement starts from a fresh copy of the shared prefix, so clauses do
                    // not pile up.
                    TextBuilder commandWithGeneratedOffsets = new TextBuilder(builder.ToString());

                    commandWithGeneratedOffsets.NV(" ").NV(generatedCOmmand);

                    SqlText command = SqlText.g(commandWithGeneratedOffsets.ToString());

                    // incorporate mapping into query
                    if (selectExpressionFragment != null)
                    {
                        // With a fragment, each statement is passed to SqlText.L together with an
                        // AliasResolver built from the fragment.
                        SqlText.L(command, selectExpressionFragment, new AliasResolver(selectExpressionFragment.Ko()), selectExpressionFragment.Kl());
                    }

                    retVal[queryResult++] = command;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Rebinds a result column of a pivot clause to the given field
        /// </summary>
        private ExpressionBase replacePivotColumn(ColumnBase expression, QueryField column)
        {
            // Only ResultColumn expressions are rebuilt. A ColumnProjection among them becomes a
            // projection of the field; any other keeps its h(), n(), expression and explicit-alias
            // flag but points at the field. Everything else is returned as given.
            if (expression is ResultColumn)
            {
                if (expression is ColumnProjection)
                {
                    expression = new ColumnProjection(column);
                }
                else
                {
                    ResultColumn resultColumn = (ResultColumn) expression;
                    expression = new ResultColumn(column, resultColumn.h(), resultColumn.n(), resultColumn.GetExpression(), resultColumn.HasExplicitAlias());
                }
            }

            return expression;
        }

        /// <summary>
        /// Returns the distinct column nodes of the expanded results for the given query name
        /// </summary>
        public TypedList<Record> GetDistinctResults(string queryName)
        {
            // ensure that the columns are built
            BuildColumns();

            // One shared placeholder object marks keys as seen; only the keys matter.
            object entryValue = new object();
            SynchronizedTable<string, object> duplicatePseudoColumnFilter = new SynchronizedTable<string, object>();
            TypedList<Record> refinedExpressionList = new TypedList<Record>();
            // expandedQueryResults is in tree order, so the returned list keeps that order.
            foreach (Record expressionNode in expandedQueryResults)
            {
                AssertHelper.Assert(expressionNode.GetTypeInfo() != null);

                // With a query name, or for a PageQuery record, a record is kept only when its
                // type info alias equals the name by NamesEqual.
                if (((queryName != null) || (expressionNode is PageQuery)) && !IdentifierComparer.NamesEqual(expressionNode.GetTypeInfo().GetAlias(), queryName))
                {
                    continue;
                }

                if (expressionNode.IsPseudo())
                {
                    // constant pseudo-columns without nulls are skipped
                    if (expressionNode.IsConstantValue() && !expressionNode.ContainsNulls())
                    {
                        continue;
                    }
                    // Any other pseudo record must have an alias value, be windowed, aggregate or
                    // grouped, or contain nulls; otherwise the whole call fails.
                    if (!expressionNode.HasAliasValue() && !expressionNode.IsWindowed() && !expressionNode.IsAggregate() && !expressionNode.IsGrouped() && !expressionNode.ContainsNulls())
                    {
                        throw new System.Exception("Query cannot be executed since there are no results for server function or pseudo-column value: " + expressionNode.GetName());
                    }
                }

                // compute the column name qualified with the query name
                string preqName = expressionNode.GetColumnName();
                // Dedup key: the column name, plus "->" and the alias only when no query name was
                // given, upper-cased; for example "id" under alias "q1" gives "ID->Q1".
                if (preqName != null)
                {
                    string queryNameForFilter = expressionNode.GetTypeInfo().GetAlias();

                    if ((queryName == null) && (queryNameForFilter != null))
                    {
                        preqName += "->" + queryNameForFilter;
                    }

                    preqName = preqName.ToUpper();
                }

                // append the server function name, if any
                if (expressionNode.IsBoundLiteral())
                {
                    // A bound literal appends its upper-cased full name, so with full name "now"
                    // the key above becomes "ID->Q1->NOW"; without a column name the full name
                    // alone is the key.
                    string serverFunctionName = expressionNode.GetFullName();

                    if (serverFunctionName != null)
                    {
                        serverFunctionName = serverFunctionName.ToUpper();

                        if (preqName != null)
                        {
                            preqName += "->" + serverFunctionName;
                        }
                        else
                        {
                            preqName = serverFunctionName;
                        }
                    }
                }

                // The first record with a given key wins, and later ones with the same key are
                // dropped.
                if (!duplicatePseudoColumnFilter.ContainsKey(preqName))
                {
                    duplicatePseudoColumnFilter.Swap(preqName, entryValue);
                    refinedExpressionList.Add(expressionNode);
                }
            }

            return refinedExpressionList;
        }

        /// <summary>
        /// Rewrites the given query block for the pivot or unpivot clause of the given field
        /// </summary>
        public ColumnSource RewritePivot(ColumnSource node, QueryField root, string[] columnNames)
        {
            // if missing pivot components, nothing to prepare
            if ((root.GetSortSpec() == null) || (node == null) || !(node is QueryBlock))
            {
                // There is nothing to rewrite without a sort spec or a QueryBlock; callers get
                // null.
                return null;
            }

            QueryBlock block = (QueryBlock) node;
            GroupClause pivot = root.GetSortSpec();
            // A missing alias becomes the empty string, which is used for every new field built
            // below.
            string queryAlias = (IdentifierComparer.IsNullOrEmpty(root.GetAlias()) ? "" : root.GetAlias());

            // a pivot needs an aggregate function
            if (pivot.t() == PivotKind.Pivot)
            {
                // For a pivot, h() must be a RoutineReference whose h() names an aggregate
                // function.
                if (!(pivot.h() is RoutineReference) || !QueryBinder.IsAggregateFunction(pivot.h().h()))
                {
                    throw new System.Exception("Wrong pivot column specified.");
                }
            }

            ColumnList<ColumnBase> dynamicPivotColumn = new ColumnList<ColumnBase>();

            // requested columns that are not part of the pivot become dynamic pivot columns
            if (columnNames != null)
            {
                // Known columns to check requests against: for an unpivot, the ColumnBase entries
                // of L(); for a pivot, the result columns inside the aggregate call.
                ColumnList<ColumnBase> pivotColumn = (pivot.t() == PivotKind.Unpivot) ? filterColumns(pivot.L()) : collectAggregateColumns(pivot.h(), null);

                foreach (string requestedColumn in columnNames)
                {
                    // For a pivot, a request that matches g().h() is skipped.
                    if ((pivot.t() == PivotKind.Pivot) && IdentifierComparer.NamesEqual(requestedColumn, pivot.g().h()))
                    {
                        continue;
                    }

                    bool columnFound = false;
                    foreach (ColumnBase column in pivotColumn)
                    {
                        if (IdentifierComparer.NamesEqual(requestedColumn, column.h()))
                        {
                            columnFound = true;
                            break;
                        }
                    }

                    // An unknown requested name becomes a result column on a field that carries
                    // only the query alias.
                    if (!columnFound)
                    {
                        QueryField rawParsedCol = new QueryField(queryAlias);
                        dynamicPivotColumn.Add(new ResultColumn(rawParsedCol, requestedColumn, requestedColumn));
                    }
                }
            }

            // Built only for a pivot; null selects the unpivot filtering below.
            ColumnList<ColumnBase> pivotClMin = (pivot.t() == PivotKind.Pivot) ? filterColumns(pivot.L()) : null;

            ColumnList<ColumnBase> finalPivotList = new ColumnList<ColumnBase>();
            // Star columns and projections are never carried into the rewritten list.
            foreach (ColumnBase selectedCol in block.GetTableSources())
            {
                // skip star columns
                if ((selectedCol is ColumnProjection) || IdentifierComparer.NamesEqual(selectedCol.h(), "*"))
                {
                    continue;
                }

                // Pivot: the block's own column is kept unless its name matches one in L() or a
                // dynamic column.
                if (pivotClMin != null)
                {
                    bool foundValidMapping = false;

                    foreach (ColumnBase supportedTable in pivotClMin)
                    {
                        if (!namesMatch(selectedCol, supportedTable))
                        {
                            continue;
                        }

                        foundValidMapping = true;

                        break;
                    }

                    foreach (ColumnBase supportedTable in dynamicPivotColumn)
                    {
                        if (!namesMatch(selectedCol, supportedTable))
                        {
                            continue;
                        }

                        foundValidMapping = true;

                        break;
                    }

                    if (!foundValidMapping)
                    {
                        finalPivotList.Add(selectedCol);
                    }

                    continue;
                }

                // the pivot columns themselves are not kept
                if (namesMatch(selectedCol, pivot.g()) || namesMatch(selectedCol, pivot.h()))
                {
                    continue;
                }

                // Reached only for an unpivot, and only by columns not named like g() or h().
                finalPivotList.Add(selectedCol);
            }
            // The dynamic columns are passed to finalPivotList.v with index 0, going from the last
            // one to the first.
            for (int wk = dynamicPivotColumn.C() - 1; wk >= 0; --wk)
            {
                finalPivotList.v(0, dynamicPivotColumn.t(wk));
            }

            block.SetTableSources(finalPivotList);
            // newRoot copies the field's parts with the normalized alias and a null final
            // argument.
            QueryField newRoot = new QueryField(root.GetSchemaName(), root.GetTableName(), root.GetColumnName(), queryAlias, root.GetTableRef(), root.GetParentField(), root.GetNestedQuery(), root.GetGroupSpec(), root.GetAggregateSpec(), null);

            if (pivot.t() == PivotKind.Pivot)
            {
                ColumnList<ColumnBase> nodeList = new ColumnList<ColumnBase>();
                ColumnList<ExpressionBase> keysPivot = new ColumnList<ExpressionBase>();
                // Every entry of finalPivotList except the last goes through nodeList.v at index 0
                // and into keysPivot, walking backwards, so keysPivot lists them last first; g()
                // follows.
                for (int wk = finalPivotList.C() - 2; wk >= 0; --wk)
                {
                    ColumnBase expr = finalPivotList.t(wk);
                    nodeList.v(0, expr);
                    keysPivot.Add(expr);
                }

                keysPivot.Add(pivot.g());
                nodeList.Add(pivot.g());
                nodeList.Add(pivot.h());

                // Inner block: those columns plus g() and h() over the copied root, with keysPivot
                // passed to SetJoins.
                QueryBlock unpivotNode = new QueryBlock(node.C());
                unpivotNode.SetTableSources(nodeList);
                unpivotNode.SetPrimaryField(newRoot);
                unpivotNode.SetJoins(keysPivot, false);
                newRoot = new QueryField(unpivotNode, queryAlias);

                ColumnList<ColumnBase> newNodeResultList = new ColumnList<ColumnBase>();
                ColumnList<ExpressionBase> newKeys = new ColumnList<ExpressionBase>();
                // The outer block takes bm() of the same entries in forward order, as both results
                // and keys, plus the aggregation call.
                for (int wk = 0; wk < (finalPivotList.C() - 1); ++wk)
                {
                    ColumnBase expr = (ColumnBase) finalPivotList.t(wk).bm();
                    newNodeResultList.Add(expr);
                    newKeys.Add(expr);
                }

                string servFunctionName = "_@@@PIVOT_AGGREGATION@@@_";
                bool aggregatesCOunt = IdentifierComparer.NamesEqual(pivot.h().h(), AggregateFunction.CountName);
                // A COUNT aggregate selects the count marker, while the outer routine name stays
                // the generic aggregation marker.
                string funcName = (aggregatesCOunt) ? "_@@@PIVOT_COUNT_AGGREGATION@@@_" : "_@@@PIVOT_AGGREGATION@@@_";

                ColumnList<ExpressionBase> attractorColumns = new ColumnList<ExpressionBase>();
                string expectedResultColumnName = pivot.h().n();

                attractorColumns.Add(pivot.g());  // column group
                // The row-value call pairs g() with a result column named by the value of
                // pivot.h().n().
                attractorColumns.Add(new ResultColumn(expectedResultColumnName));

                RoutineReference aggregateFunctionAttractor = new RoutineReference(RowValue.Tag, attractorColumns);

                ColumnList<ExpressionBase> parameterList = new ColumnList<ExpressionBase>();
                parameterList.Add(aggregateFunctionAttractor);

                RoutineReference aggregateAttractor = new RoutineReference(servFunctionName, funcName, parameterList);

                newNodeResultList.Add(aggregateAttractor);

                QueryBlock pivotNode = new QueryBlock(node.C());
                pivotNode.SetTableSources(newNodeResultList);
                pivotNode.SetPrimaryField(newRoot);
                pivotNode.SetJoins(newKeys, false);
                // SubqueryNode is assigned to a QueryBlock variable, so it is a QueryBlock itself.
                pivotNode = new SubqueryNode(pivotNode, false, true);
                newRoot = new QueryField(pivotNode, queryAlias);

                // replace the first argument of the last column's aggregation
                ColumnList<ExpressionBase> oldAggregationCParams = ((RoutineReference) finalPivotList.t(finalPivotList.C() - 1)).GetArguments();
                // The last entry of finalPivotList is cast to RoutineReference, so a pivot needs
                // one there or the cast throws; the result column takes the chosen marker as its
                // name.
                oldAggregationCParams.J(0, new ResultColumn(funcName));
            }

            // The original block now reads from the rewritten root and is returned wrapped in a
            // new SubqueryNode.
            block.SetPrimaryField(newRoot);
            ColumnSource query = new SubqueryNode(block, false, true);

            return query;
        }

        /// <summary>
        /// Returns the given expressions that are columns
        /// </summary>
        private ColumnList<ColumnBase> filterColumns(ExpressionBase[] keys)
        {
            // Keeps only ColumnBase entries, in order; an empty array gives an empty list.
            ColumnList<ColumnBase> removedKeyList = new ColumnList<ColumnBase>();

            foreach (ExpressionBase key in keys)
            {
                if (!(key is ColumnBase))
                {
                    continue;
                }

                removedKeyList.Add((ColumnBase) key);
            }

            return removedKeyList;
        }

        /// <summary>
        /// Collects the result columns referenced by the given aggregate function, including those of nested functions
        /// </summary>
        private ColumnList<ColumnBase> collectAggregateColumns(ColumnBase column, ColumnList<ColumnBase> seenBefore)
        {
            // Throws unless the node is a RoutineReference named as an aggregate; since nested
            // calls recurse through here, a nested call that is not an aggregate raises the same
            // error.
            string columnName = column.h();

            if (!(column is RoutineReference) || !QueryBinder.IsAggregateFunction(columnName))
            {
                throw new System.Exception("Incorrect column " + columnName + ". Aggregate function expected.");
            }

            if (seenBefore == null)
            {
                seenBefore = new ColumnList<ColumnBase>();
            }

            // ResultColumn arguments are added to the shared list, nested calls are walked into
            // the same list, and other arguments are ignored; for example, arguments (x, 1)
            // contribute only x.
            foreach (ExpressionBase wellKnownColumn in ((RoutineReference) column).GetArguments())
            {
                if (wellKnownColumn is ResultColumn)
                {
                    seenBefore.Add((ResultColumn) wellKnownColumn);

                    continue;
                }

                if (wellKnownColumn is RoutineReference)
                {
                    seenBefore = collectAggregateColumns((RoutineReference) wellKnownColumn, seenBefore);

                    continue;
                }
            }

            return seenBefore;
        }

        /// <summary>
        /// Determines whether the given columns have equal names
        /// </summary>
        private bool namesMatch(ColumnBase match, ColumnBase expected)
        {
            // Compares the values of h() on both sides with IdentifierComparer.NamesEqual.
            bool retVal = IdentifierComparer.NamesEqual(match.h(), expected.h());

            return retVal;
        }

        /// <summary>
        /// Sets the native queries of the current query
        /// </summary>
        public void SetFilterColumns(ColumnList<ColumnBase> nativeQueries)
        {
            // Read by isNativeQuery during star expansion; null turns that check off.
            this.nativeQueries = nativeQueries;
        }

        /// <summary>
        /// Defines or replaces the filter walker for the given source
        /// </summary>
        public void SetSourceInfo(ColumnSource query, FilterWalker wrapper)
        {
            // Walkers registered here are resolved in createResolvedRelationForResultSet, so they
            // must be registered before ResolveAll to take part.
            tableToWrappersMap.Swap(query, wrapper);
        }

        /// <summary>
        /// Returns the filter walker that was assigned to the given source (can be null)
        /// </summary>
        public FilterWalker GetSourceInfoFor(ColumnSource query)
        {
            FilterWalker evaluateQuery = tableToWrappersMap.GetItem(query);

            return evaluateQuery;
        }

        /// <summary>
        /// Comparer that orders relation nodes by their value index
        /// </summary>
        public sealed class ColumnDepthComparer : System.Collections.Generic.IComparer<IRelation>
        {
            /// <summary>
            /// Compares two relation nodes by their value index
            /// </summary>
            public int Compare(IRelation o1, IRelation o2)
            {
                // Negative, zero or positive as o1's value index is below, equal to or above o2's,
                // so Array.Sort orders ascending; equal indexes have no defined relative order,
                // since Array.Sort is not stable.
                int dv = o1.GetValueIndex() - o2.GetValueIndex();
                return dv;
            }
        }
    }
}
