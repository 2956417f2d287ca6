/*
 * Turns query field references into RelationshipFieldInfo records whose Select text is the SOQL
 * name of each field. The factory chooses the plain builder when there is no resolver or it has no
 * relations, and the child-relationship builder otherwise. The plain builder reads connection
 * options once in its constructor and resolves every field against the select's own object. The
 * child builder resolves against the resolver's parent table. It walks the resolver's relations in
 * order to prefix a relationship path, and when nothing matches it throws or returns an empty
 * string depending on the API flag.
 */
namespace SalesforceConnector
{
    /// <summary>
    /// Creates the column info builders for queries.
    /// </summary>
    internal class RelationshipFieldBuilderFactory
    {
        /// <summary>
        /// The private constructor leaves Create as the only entry point.
        /// </summary>
        private RelationshipFieldBuilderFactory()
        {
        }

        /// <summary>
        /// Calculates if it should build Subselected column info object or just a plain <seealso cref="RelationshipFieldBuilder"/>.
        /// </summary>
        public static RelationshipFieldBuilder Create(RelationshipResolver si, ConnectionInfo aConn, DescribeObject selectList, bool isAPI3)
        {
            // The null test comes first, so a missing resolver never reaches GetRelationCount.
            if (si != null && si.GetRelationCount() > 0)
                return new ChildRelationshipFieldBuilder(si, aConn, selectList, isAPI3);

            return new RelationshipFieldBuilder(aConn, selectList);
        }
    }

    internal class RelationshipFieldBuilder
    {
        protected internal ConnectionInfo Schema;
        protected internal IFunctionNode Relationship;

        protected internal bool IncludeBinaryValues;
        protected internal bool AlwaysConvertCurrency;
        protected internal bool UseApiNames;

        protected internal RelationshipFieldBuilder(ConnectionInfo aConn, DescribeObject selectList)
        {
            Relationship = selectList;
            Schema = aConn;
            AlwaysConvertCurrency = aConn.ES("AlwaysConvertCurrency", false);
            // IncludeBinaryValues is assigned the negation of what ES returns for the
            // IncludeBinaryFieldValues key.
            IncludeBinaryValues = !(aConn.ES("IncludeBinaryFieldValues", true));
            // UseApiNames decides whether BuildChildFieldInfo looks up table metadata and is
            // passed on to every ResolveFieldName call.
            UseApiNames = SalesforceDataLoader.UsesDisplayNamesOrStripSuffix(Schema);
        }

        /// <summary>
        /// The information that the columnmap component requires:
        /// - the columnAlias for the column node -- the column alias is unique within a table select
        /// - the subselected table -- for reconstructing the join conditions between subselected tables
        /// - the column name as it's known in salesforce.. so we can construct a query later
        /// - the table name as it's known in salesforce
        /// - the parent column name.. for parent supporting relationships
        /// </summary>
        /// <returns>the column info object to return with the resultset columnmap</returns>
        public virtual RelationshipFieldInfo BuildFieldInfo(FieldReference node)
        {
            // The field is always resolved against the select's own object B(). ObjectName and
            // Label stay null on this path.
            return new RelationshipFieldInfo
                   {
                       FieldPath = node.n(),
                       RelationshipName = Relationship.B(),
                       Select = SalesforceDataLoader.ResolveFieldName(this.UseApiNames, (SalesforceConnection2)Schema, Relationship.B(), node.n())
                   };
        }
    }

    /// <summary>
    /// Handles parent to child supported relationships.  This Column Info constructor provides
    /// the capacity for subselect information
    /// </summary>
    /// ColumnInfo calculates and returns information about the subselected column.
    /// General structure is: (SELECT [ColumnName] FROM [Child]) AS [Parent],
    ///       the structure of the columnAlias is: (SELECT [ColumnName] FROM [Child])
    /// This way we know which subselected table each column is relevant to
    internal class ChildRelationshipFieldBuilder : RelationshipFieldBuilder
    {
        private readonly RelationshipResolver relationshipResolver;
        private readonly bool isApi3;
        private readonly ItemList<string> ambiguousAliases;

        /// <summary>
        /// Required constructor.
        /// </summary>
        /// <param name="aSi">a loaded, non-null SelectInfo. </param>
        /// <param name="aConn">the connection</param>
        /// <param name="selectList">column to be queried</param>
        /// <param name="isAPI3">is the api version 3.8 or later</param>
        public ChildRelationshipFieldBuilder(RelationshipResolver aSi, ConnectionInfo aConn, DescribeObject selectList, bool isAPI3) : base(aConn, selectList)
        {
            relationshipResolver = aSi;
            isApi3 = isAPI3;
            // The ambiguous aliases are fetched once here and reused for every relation match in
            // ResolveFieldName.
            ambiguousAliases = aSi.GetAmbiguousAliases();
        }

        /// <summary>
        /// Builds the column info for a column of a subselected table.
        /// Its structure should be: (SELECT ColumnName FROM TableName) AS ParentTable.. so that it's usage is now known
        /// </summary>
        public override RelationshipFieldInfo BuildFieldInfo(FieldReference node)
        {
            // Function nodes are refused only when the resolver reports joins. The exception
            // carries an empty code.
            if (node is FunctionExpression && relationshipResolver.GetJoinCount() > 0)
            {
                throw new SalesforceException2("", "Aggregations in Parent to Child queries are not supported by Salesforce.");
            }

            return BuildChildFieldInfo(node);
        }

        /// <summary>
        /// Given where we are in the recursion, it returns the proper object name.
        /// parentName = Account, subselectTable = Contact, column = Title
        /// </summary>
        public RelationshipFieldInfo BuildChildFieldInfo(FieldReference node)
        {
            RelationshipFieldInfo results = new RelationshipFieldInfo
                        {
                            RelationshipName = node.G()
                        };

            // Only a null qualifier falls back to the parent table. An empty one is kept as it is.
            if (results.RelationshipName == null)
            {
                results.RelationshipName = relationshipResolver.GetParentTableName();
            }

            // table stays null when UseApiNames is false, so ResolveColumnName then receives no
            // metadata.
            ChildRelationshipList table = null;
            if (base.UseApiNames)
            {
                string realTableName = results.RelationshipName;
                // When Io finds the name as an alias of the select, O replaces it before the
                // metadata lookup.
                if (Relationship != null && Relationship.Io(realTableName) != null)
                {
                    realTableName = Relationship.O(realTableName);
                }

                table = ContextStore2.z((SalesforceConnection2)Schema, realTableName);
            }

            results.FieldPath = SalesforceDataLoader.ResolveColumnName(base.UseApiNames, table, node.n());
            // ObjectName is always the parent table, whatever qualifier the node had.
            results.ObjectName = relationshipResolver.GetParentTableName();
            // Only the kind of the first relation, from FT(0), chooses which branch
            // ResolveFieldName takes.
            results.Select = this.ResolveFieldName(relationshipResolver.GetParentObjectName(), relationshipResolver.GetRelations().FT(0).GetKind(), node);

            return results;
        }

        /// <summary>
        /// Gets the relationship path.
        /// </summary>
        /// <param name="rightTable">The right child table name.</param>
        /// <param name="comparisonOp">The type of join.</param>
        /// <param name="node">The data node of joined table.</param>
        /// <returns>Relationship path.</returns>
        public string ResolveFieldName(string rightTable, QueryMode comparisonOp, FieldReference node)
        {
            string targetColumn = StringUtil.AL(node.G(), Relationship.B());
            // The node's own hx() edge is used when present. Otherwise an edge is built from
            // targetColumn, which is AL of the qualifier and the select's object.
            ChildRelationship edge = node.hx() != null ? node.hx() : ChildRelationship.O(targetColumn)
                                                            .X();
            string lastColumnName = SalesforceDataLoader.ResolveFieldName(base.UseApiNames, (SalesforceConnection2)Schema, edge.L(), node.n());

            // In both branches the relations are tried in order and the first rule that matches
            // returns. For example, rightTable "Account", label "Contacts" and lastColumnName
            // "Title" give "Account.Contacts.Title" through the label rules, and "Account.Title"
            // through the lookup rule.
            if (comparisonOp == QueryMode.RIGHT_OUTER)
            {
                foreach (RequestRoute availableRelationshipInfo in relationshipResolver.GetRelations())
                {
                    if (QueryHelpers.MatchesLookup(availableRelationshipInfo, edge, ambiguousAliases))
                    {
                        return rightTable + "." + lastColumnName;
                    }

                    if (QueryHelpers.MatchesSecondary(availableRelationshipInfo, edge, ambiguousAliases) &&
                        availableRelationshipInfo.MatchesExpectedTarget())
                    {
                        return rightTable + "." + availableRelationshipInfo.label + "." + lastColumnName;
                    }

                    if (QueryHelpers.MatchesSecondary(availableRelationshipInfo, edge, ambiguousAliases) &&
                        !availableRelationshipInfo.IsCompleted())
                    {
                        return rightTable + "." + availableRelationshipInfo.Y + "." + lastColumnName;
                    }
                }
            }
            else
            {
                foreach (RequestRoute availableRelationshipInfo in relationshipResolver.GetRelations())
                {
                    if (QueryHelpers.MatchesLookup(availableRelationshipInfo, edge, ambiguousAliases))
                    {
                        return rightTable + "." + lastColumnName;
                    }

                    if (QueryHelpers.MatchesSecondary(availableRelationshipInfo, edge, ambiguousAliases) &&
                        availableRelationshipInfo.IsCompleted())
                    {
                        return rightTable + "." + availableRelationshipInfo.label + "." + lastColumnName;
                    }

                    if (QueryHelpers.MatchesPrimary(availableRelationshipInfo, edge, ambiguousAliases) &&
                        availableRelationshipInfo.MatchesRequestedTarget())
                    {
                        // Some matches return an empty string instead of a path, so the caller's
                        // Select text is empty for that field.
                        return string.Empty;
                    }

                    if (QueryHelpers.MatchesPrimary(availableRelationshipInfo, edge, ambiguousAliases) &&
                        availableRelationshipInfo.IsIdle())
                    {
                        return rightTable + "." + availableRelationshipInfo.label + "." + lastColumnName;
                    }

                    if (QueryHelpers.MatchesSecondary(availableRelationshipInfo, edge, ambiguousAliases) &&
                        availableRelationshipInfo.IsIdle())
                    {
                        return rightTable + "." + availableRelationshipInfo.Y + "." + lastColumnName;
                    }

                    if (!availableRelationshipInfo.IsIdle() &&
                        (QueryHelpers.MatchesSecondary(availableRelationshipInfo, edge, ambiguousAliases) ||
                         QueryHelpers.MatchesSecondary(availableRelationshipInfo, node.hx(), ambiguousAliases)))
                    {
                        return string.Empty;
                    }
                }
            }

            // When nothing matches, callers without the API3 flag get an exception with code
            // "300", while API3 callers get an empty string.
            if (!isApi3)
            {
                throw new SalesforceException2(
                    "300", "Salesforce field name could not be found for column [" + edge.L() + "].[" + node.n() + "]");
            }

            return string.Empty;
        }
    }
}
