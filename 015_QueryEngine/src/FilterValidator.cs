/*
 * Rejects update and delete statements whose WHERE clause is anything other than '=' comparisons
 * between a key column and a parameter marker, joined by And. CheckBatchExecutable decides whether
 * the check applies and loads the target table's column set. ValidateBatchInput then walks the
 * filter tree recursively and throws on the first comparison or operator that breaks the rule.
 */
using System;

namespace QueryEngine
{
	/// <exclude/>
	///<summary>
	///Validates the filters of batch queries.
	///</summary>
	internal sealed class FilterValidator
	{
		///<summary>
		///Checks that batch queries will be executable.
		///</summary>
		///<param name="query">The query to be checked</param>
		///<param name="connection">The connection the query runs on</param>
		public static void CheckBatchExecutable(ColumnCheck query, ConnectionBase connection)
		{
			bool offline = connection.IsOffline();
			bool allowNCKIWHere = connection.HasOption("AllowNonKeyColumnInWhereClause", connection.GetBoolSetting(SettingKey.AllowNonKeyColumnInWhereClause, false));
			// The check runs only when the connection is not offline, non-key columns in WHERE are
			// not allowed, and the statement is an update or delete that has a command. Everything
			// else returns without checking.
			if (offline == false && allowNCKIWHere == false && (query != null) && (query.GetCommand() != null) && (query.GetKind() == ColumnKind.Update || query.GetKind() == ColumnKind.Delete))
			{
				ColumnSpec command = query.GetCommand();
				IQueryClause table = command.GetTable();

				ColumnSet theTable = connection.GetColumnSetInternal(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
				ValidateBatchInput(command.GetWhere(), theTable);
			}
		}

		private static void ValidateBatchInput(OrderSpec filter, ColumnSet table)
		{
			// A comparison passes only if three things hold: its operator is EqualTo, one side is
			// a ColumnExpr and the other a ParameterMarker, and the column is a key or has
			// IsValidInWhere set true. Example: with Id a key, Id = ? passes but Id = 5 fails.
			if (filter is ISpanTerm)
			{
				bool isKey = false;
				bool isEqualTo = false;
				bool isParameter = false;
				string columnName = "";
				ISpanTerm comp = (ISpanTerm)filter;
				if (comp.GetOperator() == ColumnCategory.EqualTo)
				{
					isEqualTo = true;
				}

				if (comp.GetLeft() is ColumnExpr)
				{
					columnName = ((ColumnExpr)comp.GetLeft()).GetName();
					if (comp.GetRight() is ParameterMarker)
						isParameter = true;
				}
				else if (comp.GetRight() is ColumnExpr)
				{
					columnName = ((ColumnExpr)comp.GetRight()).GetName();
					if (comp.GetLeft() is ParameterMarker)
						isParameter = true;
				}

				// A null column set, or a column it does not contain, leaves isKey false, so the
				// comparison fails.
				if ((table != null) && table.Contains(columnName))
				{
					if (table.IsKey(columnName))
					{
						isKey = true;
					}
					else
					{
						string validInWhere = table.GetColumnProperty(columnName, WriteStatement.IsValidInWhere);
						if (StringHelper.ToBoolean(validInWhere, false))
						{
							isKey = true;
						}
					}
				}

				if (!(isKey && isEqualTo && isParameter))
				{
					string sqlState500 = "";
					string message500 = "Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.";
					throw ErrorFactory.CreateException(sqlState500, ErrorFactory.Format(message500, new object[] { columnName }), new object[0]);
				}
			}
			else if (filter is IPairTerm)
			{
				IPairTerm compound = (IPairTerm)filter;
				// Any operator other than And fails; the message carries an empty column name.
				if (compound.GetOperator() != FilterOperator2.And)
				{
					string sqlState500 = "";
					string message500 = "Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.";
					throw ErrorFactory.CreateException(sqlState500, ErrorFactory.Format(message500, new object[] { "" }), new object[0]);
				}
				if (compound.GetLeft() is OrderSpec)
					ValidateBatchInput((OrderSpec)compound.GetLeft(), table);
				if (compound.GetRight() is OrderSpec)
					ValidateBatchInput((OrderSpec)compound.GetRight(), table);
			}
			else
			{
				// Any other filter, including a missing WHERE clause, is rejected.
				string sqlState500 = "";
				string message500 = "Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.";
				throw ErrorFactory.CreateException(sqlState500, ErrorFactory.Format(message500, new object[] { "" }), new object[0]);
			}
		}
	}
}
