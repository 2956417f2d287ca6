/*
 * Turns Entity Framework delete, update and insert command trees into SQL strings for a named
 * dialect by walking them with a visitor. Each Translate method resets the shared builder and
 * column list, then visits the target scan to fix the table. It then collects set-clause columns,
 * whose values come back through the valueExpression field. Delete and update hand their predicate
 * to a separate PredicateVisitor, seeded with a map from the target's type name to the table.
 * Update and insert may return a second SELECT string built from the Returning expression, and the
 * other expression kinds are rejected as unsupported.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;

namespace SqlCommandTranslation
{
    /// <summary>
    /// Each visit override either records state (table, columns, current value) or rejects the
    /// node; the instance fields are overwritten on every call, so one instance should run one
    /// translation at a time.
    /// </summary>
    sealed class SqlCommandTranslator : DbExpressionVisitor
    {
        /// <summary>
        /// Builder for the statement being produced; it is replaced at the start of each Translate
        /// method and again by BuildReturningStatement.
        /// </summary>
        SqlBuilder builder;
        /// <summary>
        /// Set only by Visit(DbScanExpression) and never reset between calls, so each Translate
        /// method visits the target before it reads this field.
        /// </summary>
        SqlTable targetTable;
        System.Data.Entity.Core.Common.DbProviderManifest providerManifest;
        /// <summary>
        /// Holds the set-clause columns for insert and update, or the projected columns for a
        /// returning select; each Translate method and BuildReturningStatement start it afresh.
        /// </summary>
        List<SqlColumn> columns = new List<SqlColumn>();
        /// <summary>
        /// Output slot for value visits: the null, constant and parameter visits write it, and
        /// AddSetClause reads it right after calling Accept.
        /// </summary>
        SqlExpression valueExpression = null;

        /// <summary>
        /// The manifest is kept only to be passed to each PredicateVisitor.
        /// </summary>
        public SqlCommandTranslator(System.Data.Entity.Core.Common.DbProviderManifest dbProviderManifest)
        {
            providerManifest = dbProviderManifest;
        }

        /// <summary>
        /// Builds a single DELETE: the target scan sets the table, and a PredicateVisitor
        /// translates the predicate into the criteria. Returns a one-element array; paramValues is
        /// passed by reference to that visitor.
        /// </summary>
        public string[] TranslateDelete(DbDeleteCommandTree dcTree, string dialect, ref TypedHashtable<string, string> paramValues)
        {
            builder = SqlBuilder.CreateBuilder(dialect);
            builder.SetStatement(new SqlDeleteStatement());
            columns = new List<SqlColumn>();
            // Dispatches to Visit(DbScanExpression); any other target expression kind reaches a
            // visit that throws.
            dcTree.Target.Expression.Accept(this);
            PredicateVisitor predicateVisitor = new PredicateVisitor(providerManifest, ref paramValues);
            var aliasMap = new Dictionary<string, SqlTable>();
            // Maps the target variable's full EDM type name to the resolved table; the map is
            // given to predicateVisitor before the predicate is visited.
            aliasMap.Add(dcTree.Target.VariableType.EdmType.FullName, this.targetTable);
            predicateVisitor.a(aliasMap);
            // Accept returns an object that is cast to SqlConditionNode; a result of any other
            // type fails the cast with InvalidCastException.
            builder.SetCriteria((SqlConditionNode)dcTree.Predicate.Accept(predicateVisitor));
            builder.SetTable(this.targetTable);
            return new string[] { builder.Build() };
        }

        /// <summary>
        /// Builds an UPDATE whose SET columns come from the set clauses and whose criteria come
        /// from the predicate, optionally followed by a SELECT for the Returning expression.
        /// </summary>
        public string[] TranslateUpdate(DbUpdateCommandTree dcTree, string dialect, ref TypedHashtable<string, string> paramValues)
        {
            builder = SqlBuilder.CreateBuilder(dialect);
            builder.SetStatement(new SqlUpdateStatement());
            columns = new List<SqlColumn>();
            dcTree.Target.Expression.Accept(this);

            // Each clause appends one named column carrying its value; for example, a clause
            // setting Name to parameter p0 yields column Name with value @p0.
            foreach (DbSetClause dsc in dcTree.SetClauses)
                AddSetClause(dsc);

            PredicateVisitor predicateVisitor = new PredicateVisitor(providerManifest, ref paramValues);
            var aliasMap = new Dictionary<string, SqlTable>();
            aliasMap.Add(dcTree.Target.VariableType.EdmType.FullName, this.targetTable);
            predicateVisitor.a(aliasMap);

            builder.SetCriteria((SqlConditionNode)dcTree.Predicate.Accept(predicateVisitor));
            builder.SetUpdateColumns(columns);
            builder.SetTable(this.targetTable);
            // Build must run before BuildReturningStatement, which replaces builder and columns
            // with its own.
            string update = builder.Build();
            string returning = BuildReturningStatement (dcTree.Returning);
            // When StringUtilities.u accepts the returning text (null if there is no Returning
            // expression), only the update is returned; otherwise the array holds the update, then
            // the select.
            if(StringUtilities.u(returning))
                return new string[] { update };
            return new string[] { update, returning };
        }

        /// <summary>
        /// Builds an INSERT from the set clauses, with no predicate, plus an optional returning
        /// SELECT handled as in TranslateUpdate.
        /// </summary>
        public string[] TranslateInsert(DbInsertCommandTree dcTree, string dialect, ref TypedHashtable<string, string> paramValues)
        {
            builder = SqlBuilder.CreateBuilder(dialect);
            builder.SetStatement(new SqlInsertStatement());
            columns = new List<SqlColumn>();
            dcTree.Target.Expression.Accept(this);

            foreach (DbSetClause dsc in dcTree.SetClauses)
                AddSetClause(dsc);
            // The same list feeds both the column names and the values, since each
            // SqlGeneralColumn made by AddSetClause holds a name and its value expression.
            builder.SetColumns(columns);
            builder.SetValues(columns);
            builder.SetTable(this.targetTable);
            string statement = builder.Build();
            string returning = BuildReturningStatement(dcTree.Returning);
            if (StringUtilities.u(returning))
                return new string[] { statement };
            return new string[] { statement, returning };
        }

        /// <summary>
        /// Resolves the target table in three steps: a non-empty "Table" annotation, else a simple
        /// defining query, else the element type's name.
        /// </summary>
        public override void Visit(DbScanExpression expression)
        {
            var target = expression.Target;
            // Reads the "Table" entry from the entity set's metadata; a null or empty result falls
            // through to the next step.
            var table = MetadataAnnotations.K<string>((MetadataItem)target, "Table");
            if (!string.IsNullOrEmpty(table))
            {
                targetTable = new SqlTable(table);
                return;
            }
            var definingQuery = MetadataAnnotations.K<string>((MetadataItem)target, "DefiningQuery");
            if (!string.IsNullOrEmpty(definingQuery))
            {
                try
                {
                    SqlParser parser = SqlParser.Parse(definingQuery);
                    if (parser.GetSelect() != null)
                    {
                        SqlQueryStatement select = parser.GetSelect();
                        // Only a plain single-table select is reduced to its table; any criteria,
                        // GROUP BY entry or join leaves the scan unsupported.
                        if (select.GetCriteria() == null && select.GetGroupBy().Size() == 0 && select.GetJoins().Size() == 0)
                        {
                            targetTable = select.GetTable();
                            return;
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Reached when the defining query fails to parse, is not a select, or is too
                // complex; parse exceptions are swallowed by the catch, so all these cases end in
                // the same NotSupportedException.
                throw new NotSupportedException(MessageFormatter.m("Scan expressions backed by DefiningQuery are not supported.", new Object[0]));
            }
            // With neither annotation set, the entity type's own name is used as the table name.
            targetTable = new SqlTable(target.ElementType.Name);
        }

        /// <summary>
        /// Turns one set clause into a column: the property must be a DbPropertyExpression, and
        /// visiting the value fills valueExpression, which is then paired with the property name.
        /// </summary>
        private void AddSetClause(DbSetClause sc)
        {
            DbPropertyExpression propertyExpression = sc.Property as DbPropertyExpression;
            if (propertyExpression == null)
                CommandTreeSqlGenerator.ThrowUnsupportedExpression(sc.Property);
            // Only null, constant and parameter values set valueExpression; other value kinds
            // reach a visit that throws.
            sc.Value.Accept(this);
            var column = new SqlGeneralColumn(propertyExpression.Property.Name, valueExpression);
            columns.Add(column);
        }

        public override void Visit(DbNullExpression expression)
        {
            valueExpression = new SqlValueExpression(SqlValue.GetNullValueInstance());
        }

        public override void Visit(DbConstantExpression expression)
        {
            valueExpression = CommandTreeSqlGenerator.CreateConstantValue(expression);
        }

        public override void Visit(DbParameterReferenceExpression expression)
        {
            // Parameters are written as @name for every dialect; for example, parameter p0 becomes
            // @p0.
            valueExpression = new SqlValueExpression("@" + expression.ParameterName);
        }

        /// <summary>
        /// Used for the Returning projection: property arguments become columns by name, constant
        /// arguments become default constant columns, and any other argument is rejected.
        /// </summary>
        public override void Visit(DbNewInstanceExpression expression)
        {
            foreach (DbExpression dbExpression in expression.Arguments)
            {
                DbPropertyExpression propertyExpression = dbExpression as DbPropertyExpression;
                if (propertyExpression != null)
                {
                    columns.Add(new SqlGeneralColumn(propertyExpression.Property.Name));
                }
                else
                {
                    DbConstantExpression constantExpression = dbExpression as DbConstantExpression;
                    if (constantExpression != null)
                    {
                        columns.Add(CommandTreeSqlGenerator.CreateDefaultConstantColumn(constantExpression));
                    }
                    else
                    {
                        CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)dbExpression);
                    }
                }
            }
        }

        /// <summary>
        /// This and the following overrides reject their node kinds, leaving scans, set values and
        /// new-instance projections as the kinds translated here; predicates go through
        /// PredicateVisitor instead.
        /// </summary>
        public override void Visit(DbComparisonExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbProjectExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbFilterExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        /// <summary>
        /// Catch-all for the base DbExpression overload, covering node kinds without their own
        /// override.
        /// </summary>
        public override void Visit(DbExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(expression);
        }


        public override void Visit(DbAndExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbOrExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbIsNullExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }


        public override void Visit(DbSortExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }


        public override void Visit(DbApplyExpression expression)
        {
           CommandTreeSqlGenerator.ThrowUnsupportedExpression( (DbExpression)expression);
        }

        public override void Visit(DbArithmeticExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbCaseExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression(expression);
        }

        public override void Visit(DbCastExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbCrossJoinExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbDerefExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbDistinctExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbElementExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbEntityRefExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbExceptExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbFunctionExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbGroupByExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbIntersectExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbIsEmptyExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbIsOfExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbJoinExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbLikeExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbLimitExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbNotExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbOfTypeExpression expression)
        {
           CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }


        /// <summary>
        /// Property references are read directly in AddSetClause and the new-instance visit, so a
        /// property that reaches Accept on its own is rejected.
        /// </summary>
        public override void Visit(DbPropertyExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbQuantifierExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbRefExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbRefKeyExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbRelationshipNavigationExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbSkipExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbTreatExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbUnionAllExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }

        public override void Visit(DbVariableReferenceExpression expression)
        {
            CommandTreeSqlGenerator.ThrowUnsupportedExpression((DbExpression)expression);
        }


        /// <summary>
        /// Builds the SELECT that reads back returned values. Null input gives null; otherwise a
        /// fresh builder, created without a dialect argument, projects the visited columns over
        /// targetTable.
        /// </summary>
        private string BuildReturningStatement(DbExpression dbExpression)
        {
            if (dbExpression == null)
                return null;
            builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(new SqlSelectStatement());
            columns = new List<SqlColumn>();
            builder.SetSelectOptionsPart(false, true);
            // A DbNewInstanceExpression refills columns for the SetColumns call that follows;
            // other kinds throw.
            dbExpression.Accept(this);
            builder.SetColumns(columns);
            builder.SetTable(this.targetTable);
            return builder.Build();
        }
    }

}
