/*
 * Builds the commands for a six-column metadata table (Catalog, Schema, Name, Type, SubType,
 * Status), which the constructor defines through the base class. QueryByParameters binds the
 * prepared insert command to six positional parameters. BuildQuery makes a select that filters on
 * Type, optional SubTypes and Catalog, Schema and Name. QueryWithStatus selects Status with
 * Catalog, Schema and Name passed as named parameters. Both query methods start from a fresh query
 * object that copies parts of a constructor-built template, and they switch to the Is operator for
 * null arguments. Each method returns a QueryResult that pairs a CacheEntry with its parameters.
 */
using System;

namespace ApiScript.Translation
{
    internal sealed class TableMetadataQuery : MetadataCommandBase
    {
        /// <summary>
        /// Template that QueryWithStatus copies from with RF() and RW(); the query methods add
        /// conditions to their own new objects and never to the templates.
        /// </summary>
        private readonly QueryState statusQuery;
        /// <summary>
        /// Insert command for all six columns, used only by QueryByParameters.
        /// </summary>
        private readonly CommandMessage insertCommand;
        /// <summary>
        /// Select template that BuildQuery copies from with RF().
        /// </summary>
        private readonly QueryBuilder selectQuery;

        public TableMetadataQuery(QueryShape shape)
        {
            {  
                // The 6 passed here equals the number of columns added below.
                base.G(shape, 6);
                // The column order here is the same order the insert command names below.
                X.Add(base.K("Catalog", "VARCHAR", "512"));
                X.Add(base.K("Schema", "VARCHAR", "512"));
                X.Add(base.K("Name", "VARCHAR", "512"));
                X.Add(base.K("Type", "VARCHAR", "50"));
                X.Add(base.K("SubType", "VARCHAR", "50"));
                X.Add(base.K("Status", "VARCHAR", "5"));
                this.statusQuery = base.K(new string[]
                {
                    "Status"
                }, null, null, null);
                // Six columns are paired with six placeholders, @p0 to @p5, which
                // QueryByParameters binds as p0 to p5.
                this.insertCommand = base.n(new string[]
                {
                    "Catalog",
                    "Schema",
                    "Name",
                    "Type",
                    "SubType",
                    "Status"
                }, new object[]
                {
                    new LiteralExpression("@p0"),
                    new LiteralExpression("@p1"),
                    new LiteralExpression("@p2"),
                    new LiteralExpression("@p3"),
                    new LiteralExpression("@p4"),
                    new LiteralExpression("@p5")
                });
                this.selectQuery = base.K(null, null);
            }
        }

        /// <summary>
        /// Despite its name, this binds the insert command and runs no select. The argument order
        /// must follow the column order, because p0 to p5 map onto Catalog through Status.
        /// </summary>
        public QueryResult QueryByParameters(string catalog, string schema, string name, string type, string subType, string status)
        {
            QueryResult result;
            {
                // The list is sized for exactly the six parameters.
                ParameterList parameters = new ParameterList(6);
                parameters.Add(new ParameterEntry("p0", catalog));
                parameters.Add(new ParameterEntry("p1", schema));
                parameters.Add(new ParameterEntry("p2", name));
                parameters.Add(new ParameterEntry("p3", type));
                parameters.Add(new ParameterEntry("p4", subType));
                parameters.Add(new ParameterEntry("p5", status));
                QueryResult queryResult = new QueryResult(new CacheEntry(this.insertCommand), parameters);
                result = queryResult;
            }
            return result;
        }

        /// <summary>
        /// A null list gives a null array, so BuildQuery adds no SubType condition.
        /// </summary>
        public QueryResult QueryWithSubTypeList(string catalog, string schema, string name, string type, ChunkList<string> subTypes)
        {
            string[] array = null;
            QueryResult result;
            if (subTypes != null)
            {
                array = subTypes.L();
            }
            QueryResult queryResult = this.BuildQuery(catalog, schema, name, type, array);
            result = queryResult;
            return result;
        }

        /// <summary>
        /// Values are written into the query as string literals rather than bound, so the returned
        /// parameter list is empty. Type is always the first condition. Example: subTypes ["A"]
        /// adds SubType = 'A'; ["A", "B"] adds SubType In ('A', 'B').
        /// </summary>
        public QueryResult BuildQuery(string catalog, string schema, string name, string type, string[] subTypes)
        {
            QueryBuilder query = new QueryBuilder(null);
            query.WS(this.selectQuery.RF());
            ChunkList<Expression2> conditions = new ChunkList<Expression2>();
            conditions.Add(new BinaryExpression(new ColumnReference("Type"), ExpressionOperator.Equal, new LiteralExpression(ValueKind.String, type)));
            if (subTypes != null)
            {
                if (subTypes.Length == 1)
                {
                    conditions.Add(new BinaryExpression(new ColumnReference("SubType"), ExpressionOperator.Equal, new LiteralExpression(ValueKind.String, subTypes[0])));
                }
                else
                {
                    Expression[] array = new Expression[subTypes.Length];
                    for (int i = 0; i < subTypes.Length; i++)
                    {
                        array[i] = new LiteralExpression(ValueKind.String, subTypes[i]);
                    }
                    conditions.Add(new BinaryExpression(new ColumnReference("SubType"), ExpressionOperator.In, new ArrayExpression(array)));
                }
            }
            // A null catalog is compared with the Is operator against TypedValue.b() instead of
            // Equal; the same applies to schema and name.
            if (catalog != null)
            {
                conditions.Add(new BinaryExpression(new ColumnReference("Catalog"), ExpressionOperator.Equal, new LiteralExpression(ValueKind.String, catalog)));
            }
            else
            {
                conditions.Add(new BinaryExpression(new ColumnReference("Catalog"), ExpressionOperator.Is, new LiteralExpression(TypedValue.b())));
            }
            if (schema != null)
            {
                conditions.Add(new BinaryExpression(new ColumnReference("Schema"), ExpressionOperator.Equal, new LiteralExpression(ValueKind.String, schema)));
            }
            else
            {
                conditions.Add(new BinaryExpression(new ColumnReference("Schema"), ExpressionOperator.Is, new LiteralExpression(TypedValue.b())));
            }
            if (name != null)
            {
                conditions.Add(new BinaryExpression(new ColumnReference("Name"), ExpressionOperator.Equal, new LiteralExpression(ValueKind.String, name)));
            }
            else
            {
                conditions.Add(new BinaryExpression(new ColumnReference("Name"), ExpressionOperator.Is, new LiteralExpression(TypedValue.b())));
            }
            if (conditions.Fx() > 0)
            {
                // All conditions are combined with And.
                query.FZ(FieldMerger.E(conditions, JoinKind.And));
            }
            return new QueryResult(new CacheEntry(query), new ParameterList());
        }

        /// <summary>
        /// For each non-null Catalog, Schema or Name, a row matches when the column equals the
        /// bound @ value or Is TypedValue.b(). A null argument keeps only the Is test. Type and
        /// SubType are inlined as literals, not bound.
        /// </summary>
        public QueryResult QueryWithStatus(string catalog, string schema, string name, string type, string subType)
        {
            QueryState query = new QueryState(null);
            query.WS(this.statusQuery.RF());
            query.FY(this.statusQuery.RW());
            ParameterList parameters = new ParameterList();
            ChunkList<Expression2> conditions = new ChunkList<Expression2>();
            ConditionalPredicate item;
            if (catalog != null)
            {
                item = new ConditionalPredicate(new BinaryExpression(new ColumnReference("Catalog"), ExpressionOperator.Equal, new LiteralExpression("@Catalog")), JoinKind.Or, new BinaryExpression(new ColumnReference("Catalog"), ExpressionOperator.Is, new LiteralExpression(TypedValue.b())));
                conditions.Add(item);
                // The parameter name has no "@", while the query text uses "@Catalog"; Schema and
                // Name follow the same pattern.
                parameters.Add(new ParameterEntry("Catalog", catalog));
            }
            else
            {
                conditions.Add(new BinaryExpression(new ColumnReference("Catalog"), ExpressionOperator.Is, new LiteralExpression(TypedValue.b())));
            }
            if (schema != null)
            {
                item = new ConditionalPredicate(new BinaryExpression(new ColumnReference("Schema"), ExpressionOperator.Equal, new LiteralExpression("@Schema")), JoinKind.Or, new BinaryExpression(new ColumnReference("Schema"), ExpressionOperator.Is, new LiteralExpression(TypedValue.b())));
                conditions.Add(item);
                parameters.Add(new ParameterEntry("Schema", schema));
            }
            else
            {
                conditions.Add(new BinaryExpression(new ColumnReference("Schema"), ExpressionOperator.Is, new LiteralExpression(TypedValue.b())));
            }
            if (name != null)
            {
                item = new ConditionalPredicate(new BinaryExpression(new ColumnReference("Name"), ExpressionOperator.Equal, new LiteralExpression("@Name")), JoinKind.Or, new BinaryExpression(new ColumnReference("Name"), ExpressionOperator.Is, new LiteralExpression(TypedValue.b())));
                conditions.Add(item);
                parameters.Add(new ParameterEntry("Name", name));
            }
            else
            {
                conditions.Add(new BinaryExpression(new ColumnReference("Name"), ExpressionOperator.Is, new LiteralExpression(TypedValue.b())));
            }
            // Type and SubType are always compared with Equal, even when the argument is null.
            conditions.Add(new BinaryExpression(new ColumnReference("Type"), ExpressionOperator.Equal, new LiteralExpression(ValueKind.String, type)));
            conditions.Add(new BinaryExpression(new ColumnReference("SubType"), ExpressionOperator.Equal, new LiteralExpression(ValueKind.String, subType)));
            query.FZ(FieldMerger.E(conditions, JoinKind.And));
            // The query and the collected named parameters both pass through E before they are
            // returned.
            return new QueryResult(new CacheEntry(query), this.E(query, parameters));
        }
    }
}
