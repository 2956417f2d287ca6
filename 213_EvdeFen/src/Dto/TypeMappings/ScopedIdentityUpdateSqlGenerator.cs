/*
 * Generates INSERT, UPDATE and DELETE statements for Entity Framework Core with no read-back and
 * no rows-affected check inside them. Separate builders create SELECT statements for fetching
 * values afterwards. The three operation overrides write only the modification statement and use
 * the returned ResultSetMapping to report whether the command has columns to read.
 * AppendSelectStatement and AppendSelectWithOrder build their SELECTs from the same column
 * modifications and share the overridden WHERE logic. That logic skips conditions with null values
 * and parameterises read columns by column name, and identity comparisons use scoped_identity().
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace Dto.TypeMappings
{
    public class ScopedIdentityUpdateSqlGenerator : UpdateAndSelectSqlGenerator, ICDataUpdateSqlGenerator, IUpdateSqlGenerator
    {
        public ScopedIdentityUpdateSqlGenerator(UpdateSqlGeneratorDependencies dependencies) : base(dependencies)
        {

        }

        /// <summary>
        /// Only written columns go into the INSERT and read columns are left out. The return value
        /// tells the caller whether any read columns exist (NotLastInResultSet) or not (NoResults),
        /// and no transaction is requested.
        /// </summary>
        public override ResultSetMapping AppendInsertOperation(StringBuilder commandStringBuilder, IReadOnlyModificationCommand command, int commandPosition, out bool requiresTransaction)
        {     
            var schema = command.Schema;
            var tableName = command.TableName;

            var readOperations = command.ColumnModifications.Where(c => c.IsRead).ToList();
            var writeOperations = command.ColumnModifications.Where(c => c.IsWrite).ToList();

            AppendInsertCommand(commandStringBuilder, tableName, schema, writeOperations, Array.Empty<IColumnModification>());

            requiresTransaction = false;

            return readOperations.Count > 0 ? ResultSetMapping.NotLastInResultSet : ResultSetMapping.NoResults;
        }

        public override ResultSetMapping AppendUpdateOperation(
            StringBuilder commandStringBuilder,
            IReadOnlyModificationCommand command, int commandPosition, out bool requiresTransaction)
        {
            var schema = command.Schema;
            var tableName = command.TableName;

            var readOperations = command.ColumnModifications.Where(c => c.IsRead).ToList();
            var writeOperations = command.ColumnModifications.Where(c => c.IsWrite).ToList();
            var conditionOperations = command.ColumnModifications.Where(c => c.IsCondition).ToList();

            // Written columns form the SET list, and condition columns form the WHERE clause
            // through the overridden AppendWhereClause below. No read columns are attached to the
            // statement.
            AppendUpdateCommand(commandStringBuilder, tableName, schema, writeOperations, Array.Empty<IColumnModification>(), conditionOperations, false);

            requiresTransaction = false;

            return readOperations.Count > 0 ? ResultSetMapping.NotLastInResultSet : ResultSetMapping.NoResults;
        }

        public override ResultSetMapping AppendDeleteOperation(
            StringBuilder commandStringBuilder,
            IReadOnlyModificationCommand command, int commandPosition, out bool requiresTransaction)
        {
            var schema = command.Schema;
            var tableName = command.TableName;

            var readOperations = command.ColumnModifications.Where(c => c.IsRead).ToList();
            var conditionOperations = command.ColumnModifications.Where(c => c.IsCondition).ToList();

            // Only condition columns are used. As with insert and update, the result mapping only
            // reports whether read columns exist.
            AppendDeleteCommand(commandStringBuilder, tableName, schema, Array.Empty<IColumnModification>(), conditionOperations, false);

            requiresTransaction = false;

            return readOperations.Count > 0 ? ResultSetMapping.NotLastInResultSet : ResultSetMapping.NoResults;
        }

        public void AppendSelectStatement(
            StringBuilder commandStringBuilder, IReadOnlyModificationCommand command)
        {
            var readOperations = command.ColumnModifications.Where(o => o.IsRead).ToList();
            var keyOperations = command.ColumnModifications.Where(o => o.IsKey).ToList(); ;
            // When there are no key columns, the row is matched on written columns whose values
            // are never generated by the store.
            if (keyOperations.Count == 0)
            {
                keyOperations = command.ColumnModifications.Where(o => o.IsWrite && o.Property.ValueGenerated == Microsoft.EntityFrameworkCore.Metadata.ValueGenerated.Never).ToList();
            }

            AppendSelectCommandHeader(commandStringBuilder, readOperations);
            AppendFromClause(commandStringBuilder, command.TableName, command.Schema);
            AppendWhereClause(commandStringBuilder, keyOperations);

        }

        /// <summary>
        /// Every column is selected, written columns form the filter and key columns form a
        /// descending sort. A key Id and a non-null written Name give roughly WHERE Name =
        /// &lt;param&gt; ORDER BY Id DESC, with the helper's delimiters.
        /// </summary>
        public void AppendSelectWithOrder(
            StringBuilder commandStringBuilder, IReadOnlyModificationCommand command)
        {
            var readOperations = command.ColumnModifications.ToList();
            var identityOperations = command.ColumnModifications.Where(c => c.IsKey).ToList();
            var writeOperations = command.ColumnModifications.Where(o => o.IsWrite).ToList();

            AppendSelectCommandHeader(commandStringBuilder, readOperations);
            AppendFromClause(commandStringBuilder, command.TableName, command.Schema);
            AppendWhereClause(commandStringBuilder, writeOperations);

            AppendOrderClause(commandStringBuilder, identityOperations);
        }

        /// <summary>
        /// Compares the delimited column with scoped_identity(), giving for example Id =
        /// scoped_identity() with the helper's delimiters.
        /// </summary>
        protected override void AppendIdentityWhereCondition(StringBuilder commandStringBuilder, IColumnModification columnModification)
        {
            if (commandStringBuilder == null)
            {
                throw new ArgumentNullException(nameof(commandStringBuilder));
            }
            if (columnModification == null)
            {
                throw new ArgumentNullException(nameof(columnModification));
            }
            SqlGenerationHelper.DelimitIdentifier(commandStringBuilder, columnModification.ColumnName);
            commandStringBuilder.Append(" = ").Append("scoped_identity()");
        }

        /// <summary>
        /// Writes nothing and reports no results, so no affected-row count query follows the
        /// statements.
        /// </summary>
        protected override ResultSetMapping AppendSelectAffectedCountCommand(
            StringBuilder commandStringBuilder,
            string name,
            string? schema,
            int commandPosition)
        {
            return ResultSetMapping.NoResults;
        }

        /// <summary>
        /// Left empty, so no rows-affected condition is added to any WHERE clause.
        /// </summary>
        protected override void AppendRowsAffectedWhereCondition(StringBuilder commandStringBuilder, int expectedRowsAffected)
        {
        }

        protected override void AppendWhereClause(
            StringBuilder commandStringBuilder,
            IReadOnlyList<IColumnModification> operations)
        {
            if (operations.Count > 0)
            {
                // Conditions are collected in a separate builder so that AppendWhereCondition's
                // Length check detects an earlier condition rather than earlier command text.
                // WHERE is emitted only when at least one condition remains, so if every column is
                // skipped for a null value, the statement has no WHERE.
                var where = new StringBuilder();

                for (var i = 0; i < operations.Count; i++)
                {
                    var columnModification = operations[i];

                    AppendWhereCondition(
                        where,
                        columnModification,
                        columnModification.UseOriginalValueParameter);
                }

                if (where.Length > 0)
                {
                    commandStringBuilder
                        .Append(" WHERE ")
                        .Append(where.ToString());
                }
            }
        }

        protected override void AppendWhereCondition(
            StringBuilder commandStringBuilder,
            IColumnModification columnModification,
            bool useOriginalValue)
        {
            // A read column is compared with a parameter named after the column name itself, not
            // the modification's parameter name, and it is never skipped.
            if (columnModification.IsRead)
            {
                if (commandStringBuilder.Length > 0)
                {
                    commandStringBuilder.Append("AND ");
                }

                SqlGenerationHelper.DelimitIdentifier(commandStringBuilder, columnModification.ColumnName);
                commandStringBuilder.Append(" = ");

                SqlGenerationHelper.GenerateParameterName(commandStringBuilder, columnModification.ColumnName);
                commandStringBuilder.Append(" ");

            }
            else
            {
                // A non-read column whose chosen value is null adds no condition at all, so a null
                // original value does not restrict the match.
                var value = useOriginalValue ? columnModification.OriginalValue : columnModification.Value;
                if (value == null)
                {
                    return;
                }

                // Each condition after the first is prefixed with "AND ", and every condition ends
                // with a space, so two columns give A = @p0 AND B = @p1 followed by a trailing
                // space.
                if (commandStringBuilder.Length > 0)
                {
                    commandStringBuilder.Append("AND ");
                }

                SqlGenerationHelper.DelimitIdentifier(commandStringBuilder, columnModification.ColumnName);

                if ((useOriginalValue ? columnModification.OriginalValue : columnModification.Value) == null)
                {
                    commandStringBuilder.Append(" IS NULL");
                }
                else
                {
                    commandStringBuilder.Append(" = ");
                    // When neither parameter kind is in use, the current Value is inlined as a SQL
                    // literal. Otherwise the original or the current parameter name is written,
                    // depending on useOriginalValue.
                    if (!columnModification.UseCurrentValueParameter && !columnModification.UseOriginalValueParameter)
                    {
                        GenerateLiteral(
                            commandStringBuilder,
                            columnModification.Value,
                            columnModification.Property);
                    }
                    else
                    {
                        SqlGenerationHelper.GenerateParameterName(commandStringBuilder,
                            useOriginalValue ? columnModification.OriginalParameterName : columnModification.ParameterName);
                    }
                }

                commandStringBuilder.Append(" ");
            }
        }

        private void GenerateLiteral(
            StringBuilder commandStringBuilder, object? value,
            Microsoft.EntityFrameworkCore.Metadata.IProperty? property)
        {
            // Prefers the mapping configured for the property and falls back to one inferred from
            // the value, which then renders the provider-specific literal text.
            RelationalTypeMapping? typeMapping = property != null ? Dependencies.TypeMappingSource.FindMapping(property) : null;

            typeMapping ??= Dependencies.TypeMappingSource.GetMappingForValue(value);

            commandStringBuilder.Append(typeMapping.GenerateProviderValueSqlLiteral(value));
        }


        private void AppendOrderClause(
            StringBuilder commandStringBuilder,
            IReadOnlyList<IColumnModification> operations)
        {
            if (operations.Count > 0)
            {
                commandStringBuilder
                    .Append(" ORDER BY");

                // Each key column is appended as descending, with commas between them, so keys A
                // and B give ORDER BY A DESC, B DESC. No keys means no ORDER BY clause.
                for (var i = 0; i < operations.Count; i++)
                {
                    var columnModification = operations[i];

                    commandStringBuilder.Append(" ");
                    SqlGenerationHelper.DelimitIdentifier(commandStringBuilder, columnModification.ColumnName);
                    commandStringBuilder.Append(" DESC");

                    if (i != operations.Count - 1)
                    {
                        commandStringBuilder.Append(",");
                    }
                }
            }

        }
    }

}
