/*
 * Generates the SQL text for EF Core insert, update and delete commands, plus SELECT statements
 * that read rows back. The three Append*Operation overrides split a command's column modifications
 * into read, write and condition lists, pass them to the base class's command builders, and report
 * a result set whenever any column is read back. AppendSelectByKey and AppendSelectOrdered build a
 * SELECT from the base header and FROM helpers plus this class's WHERE and ORDER BY builders.
 * Every WHERE condition goes through AppendWhereClause and AppendWhereCondition, which write
 * either parameter names or inline literals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace Annotations
{
	public class SqlUpdateCommandGenerator : UpdateSqlGenerator, ISqlUpdateHelper, IUpdateSqlGenerator
	{
		public SqlUpdateCommandGenerator(UpdateSqlGeneratorDependencies dependencies)
			: base(dependencies)
		{
		}

		/// <summary>
		/// Only write columns go into the INSERT. LastInResultSet is returned when any column is
		/// read back, so EF Core expects results for this command; otherwise NoResultSet.
		/// </summary>
		public override ResultSetMapping AppendInsertOperation(StringBuilder commandStringBuilder, IReadOnlyModificationCommand command, int commandPosition)
		{
			string schema = command.Schema;
			string tableName = command.TableName;
			List<IColumnModification> readColumnModifications = command.ColumnModifications.Where((IColumnModification column) => column.IsRead).ToList();
			List<IColumnModification> writeColumnModifications = command.ColumnModifications.Where((IColumnModification column) => column.IsWrite).ToList();
			AppendInsertCommand(commandStringBuilder, tableName, schema, writeColumnModifications);
			if (readColumnModifications.Count > 0)
			{
				return ResultSetMapping.LastInResultSet;
			}
			return ResultSetMapping.NoResultSet;
		}

		/// <summary>
		/// Write columns become the SET list and condition columns the filter in the base
		/// AppendUpdateCommand; the result-set choice follows the same read-column rule as inserts.
		/// </summary>
		public override ResultSetMapping AppendUpdateOperation(StringBuilder commandStringBuilder, IReadOnlyModificationCommand command, int commandPosition)
		{
			string schema = command.Schema;
			string tableName = command.TableName;
			List<IColumnModification> readColumnModifications = command.ColumnModifications.Where((IColumnModification column) => column.IsRead).ToList();
			List<IColumnModification> updateColumnModifications = command.ColumnModifications.Where((IColumnModification column) => column.IsWrite).ToList();
			List<IColumnModification> conditionColumnModifications = command.ColumnModifications.Where((IColumnModification column) => column.IsCondition).ToList();
			AppendUpdateCommand(commandStringBuilder, tableName, schema, updateColumnModifications, conditionColumnModifications);
			if (readColumnModifications.Count > 0)
			{
				return ResultSetMapping.LastInResultSet;
			}
			return ResultSetMapping.NoResultSet;
		}

		/// <summary>
		/// Only condition columns reach the delete; the read-column check mirrors the other two
		/// operations.
		/// </summary>
		public override ResultSetMapping AppendDeleteOperation(StringBuilder commandStringBuilder, IReadOnlyModificationCommand command, int commandPosition)
		{
			string schema = command.Schema;
			string tableName = command.TableName;
			List<IColumnModification> readColumnModifications = command.ColumnModifications.Where((IColumnModification column) => column.IsRead).ToList();
			List<IColumnModification> conditionColumnModifications = command.ColumnModifications.Where((IColumnModification column) => column.IsCondition).ToList();
			AppendDeleteCommand(commandStringBuilder, tableName, schema, conditionColumnModifications);
			if (readColumnModifications.Count > 0)
			{
				return ResultSetMapping.LastInResultSet;
			}
			return ResultSetMapping.NoResultSet;
		}

		/// <summary>
		/// Builds SELECT read columns FROM table WHERE keys. Without key columns, the filter falls
		/// back to written columns whose values are never generated, i.e. the values the client
		/// supplied.
		/// </summary>
		public void AppendSelectByKey(StringBuilder commandStringBuilder, IReadOnlyModificationCommand command)
		{
			List<IColumnModification> readColumnModifications = command.ColumnModifications.Where((IColumnModification column) => column.IsRead).ToList();
			List<IColumnModification> keyColumnModifications = command.ColumnModifications.Where((IColumnModification column) => column.IsKey).ToList();
			if (keyColumnModifications.Count == 0)
			{
				keyColumnModifications = command.ColumnModifications.Where((IColumnModification column) => column.IsWrite && column.Property.ValueGenerated == ValueGenerated.Never).ToList();
			}
			AppendSelectCommandHeader(commandStringBuilder, readColumnModifications);
			AppendFromClause(commandStringBuilder, command.TableName, command.Schema);
			AppendWhereClause(commandStringBuilder, keyColumnModifications);
		}

		/// <summary>
		/// Selects every column, filters on the written values and sorts by key descending, so when
		/// several rows match those values the one with the highest key comes first.
		/// </summary>
		public void AppendSelectOrdered(StringBuilder commandStringBuilder, IReadOnlyModificationCommand command)
		{
			List<IColumnModification> readColumnModifications = command.ColumnModifications.ToList();
			List<IColumnModification> keyColumnModifications = command.ColumnModifications.Where((IColumnModification column) => column.IsKey).ToList();
			List<IColumnModification> writeColumnModifications = command.ColumnModifications.Where((IColumnModification column) => column.IsWrite).ToList();
			AppendSelectCommandHeader(commandStringBuilder, readColumnModifications);
			AppendFromClause(commandStringBuilder, command.TableName, command.Schema);
			AppendWhereClause(commandStringBuilder, writeColumnModifications);
			AppendOrderByDescending(commandStringBuilder, keyColumnModifications);
		}

		/// <summary>
		/// Compares the column with scoped_identity(), written as plain text; both arguments must
		/// be non-null.
		/// </summary>
		protected override void AppendIdentityWhereCondition(StringBuilder commandStringBuilder, IColumnModification columnModification)
		{
			if (commandStringBuilder == null)
			{
				throw new ArgumentNullException("commandStringBuilder");
			}
			if (columnModification == null)
			{
				throw new ArgumentNullException("columnModification");
			}
			SqlGenerationHelper.DelimitIdentifier(commandStringBuilder, columnModification.ColumnName);
			commandStringBuilder.Append(" = ").Append("scoped_identity()");
		}

		/// <summary>
		/// Left empty, so no rows-affected condition is written into statements.
		/// </summary>
		protected override void AppendRowsAffectedWhereCondition(StringBuilder commandStringBuilder, int expectedRowsAffected)
		{
		}

		protected override void AppendWhereClause(StringBuilder commandStringBuilder, IReadOnlyList<IColumnModification> operations)
		{
			if (operations.Count <= 0)
			{
				return;
			}
			// Conditions go into a fresh builder so the Length check in AppendWhereCondition means
			// "a condition already exists" and not "command text exists", and so WHERE is left out
			// when every condition was skipped. Two conditions give " WHERE a = p1 AND b = p2 ".
			StringBuilder conditions = new StringBuilder();
			for (int i = 0; i < operations.Count; i++)
			{
				IColumnModification columnModification = operations[i];
				// UseOriginalValueParameter decides whether the original or the current value is
				// tested.
				AppendWhereCondition(conditions, columnModification, columnModification.UseOriginalValueParameter);
			}
			if (conditions.Length > 0)
			{
				commandStringBuilder.Append(" WHERE ").Append(conditions.ToString());
			}
		}

		protected override void AppendWhereCondition(StringBuilder commandStringBuilder, IColumnModification columnModification, bool useOriginalValue)
		{
			// Read columns are matched against a parameter named from the column name, not against
			// the command's ParameterName.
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
				// A null value adds nothing for this column, not an IS NULL test, so rows are
				// matched on the remaining columns only.
				if ((!useOriginalValue ? columnModification.Value : columnModification.OriginalValue) == null)
				{
					return;
				}
				if (commandStringBuilder.Length > 0)
				{
					commandStringBuilder.Append("AND ");
				}
				SqlGenerationHelper.DelimitIdentifier(commandStringBuilder, columnModification.ColumnName);
				commandStringBuilder.Append(" = ");
				// With neither parameter in use, the current Value is inlined as a SQL literal;
				// otherwise the original or current parameter name is written, following
				// useOriginalValue.
				if (!columnModification.UseCurrentValueParameter && !columnModification.UseOriginalValueParameter)
				{
					AppendSqlLiteral(commandStringBuilder, columnModification.Value, columnModification.Property);
				}
				else
				{
					SqlGenerationHelper.GenerateParameterName(commandStringBuilder, useOriginalValue ? columnModification.OriginalParameterName : columnModification.ParameterName);
				}
				// The trailing space separates this condition from the next "AND ".
				commandStringBuilder.Append(" ");
			}
		}

		void AppendSqlLiteral(StringBuilder commandStringBuilder, object value, IProperty property)
		{
			// The mapping is picked from the value's runtime type and then renders the literal,
			// e.g. an int goes through the int mapping.
			RelationalTypeMapping relationalTypeMapping = Dependencies.TypeMappingSource.GetMappingForValue(value);
			commandStringBuilder.Append(relationalTypeMapping.GenerateProviderValueSqlLiteral(value));
		}

		/// <summary>
		/// Produces " ORDER BY a DESC, b DESC", with commas only between columns; an empty list
		/// writes nothing.
		/// </summary>
		void AppendOrderByDescending(StringBuilder commandStringBuilder, IReadOnlyList<IColumnModification> operations)
		{
			if (operations.Count <= 0)
			{
				return;
			}
			commandStringBuilder.Append(" ORDER BY");
			for (int i = 0; i < operations.Count; i++)
			{
				IColumnModification columnModification = operations[i];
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
