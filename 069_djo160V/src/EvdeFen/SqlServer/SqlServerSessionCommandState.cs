/*
 * Handles statements that act on session state rather than a table: DECLARE, SET and SELECT of
 * variables. Execute dispatches on the parsed statement type. A SET is split into variable
 * assignment or option setting, and any other statement type raises error 16. Declaring and
 * assigning change the session's variable store and send nothing back. Setting an option replies
 * with a done token. Selecting variables looks each name up and returns their values as a one-row
 * result.
 */
using System;

using EvdeFen.Core;
using EvdeFen.TDSConnector;

namespace EvdeFen.SqlServer
{
	internal sealed class SqlServerSessionCommandState : CommandState
	{
		private SessionState session;

		public SqlServerSessionCommandState(SessionState session)
		{
			this.session = session;
		}

		public override void Execute(DataRoute dataRoute, Statement statement, object[] obj)
		{
			SqlStatement sqlStatement = statement.GetSqlStatement();

			if (sqlStatement is DeclareStatement)
			{
				this.Declare(dataRoute, (DeclareStatement)sqlStatement);
			}
			else if (sqlStatement is SetStatement)
			{
				SetStatement setStatement = (SetStatement)sqlStatement;
				if (setStatement.IsVariableAssignment())
				{
					this.AssignVariable(dataRoute, setStatement);
				}
				else
				{
					this.SetOption(dataRoute, setStatement);
				}
			}
			else if (sqlStatement is SelectQuery)
			{
				this.SelectVariables(dataRoute, (SelectQuery)sqlStatement);
			}
			else
			{
				throw new SqlServerException(16, ErrorMessages.UnsupportedStatement(statement.GetText()));
			}
		}

		private void Declare(DataRoute dataRoute, DeclareStatement declareStatement)
		{
			// The declared type name is parsed into a type descriptor that is stored with the new
			// variable.
			DataTypeUtility type = DataTypeUtility.Parse(declareStatement.TypeName);
			this.session.Variables.Declare(declareStatement.VariableName, type);
		}

		private void SetOption(DataRoute dataRoute, SetStatement setStatement)
		{
			// The code returned by SetOption is placed in the done token sent back to the client.
			short command = this.session.Options.SetOption(setStatement.OptionName, setStatement.OptionValue);
			TdsOutputStream tds = new TdsOutputStream();
			TdsDataContext.AddDoneToken(tds, this.session.TdsVersion, 0, command, 0L);
			dataRoute.Send(4, tds.ToArray(), 3);
		}

		private void AssignVariable(DataRoute dataRoute, SetStatement setStatement)
		{
			// The expression is cast to FunctionColumn, so any other expression kind throws here.
			// The evaluated value is stored without checking it against the declared type.
			SqlServerFunction function = new SqlServerFunction((FunctionColumn)setStatement.Expression);
			object value = function.Evaluate();
			this.session.Variables.SetValue(setStatement.VariableName, value);
		}

		private void SelectVariables(DataRoute dataRoute, SelectQuery query)
		{
			// A query that does not return a result sends nothing.
			if (query.ReturnsResult)
			{
				BulkCopyColumnMetaData[] columns = new BulkCopyColumnMetaData[query.Columns.Count()];
				TdsList rows = new TdsList();
				TdsList row = new TdsList();
				int index = 0;

				foreach (SelectColumn column in query.Columns)
				{
					SessionVariable variable = this.FindVariable(column.Name);
					if (variable != null)
					{
						DataTypeUtility type = variable.GetTypeInfo();
						columns[index++] = BulkCopyColumnFactory.CreateColumn(column.Alias, type.TDSType, (int)type.TDSTypeLength, type.TDSPrecision, type.TDSScale, false, false, false);
						row.Add(variable.GetValue());
					}
					else
					{
						// An unknown name aborts the whole select with error 16 before any row is
						// sent.
						throw new SqlServerException(16, ErrorMessages.UnknownVariable(column.Name));
					}
				}

				rows.Add(row);
				TdsList metaData = BulkCopyColumnFactory.CreateMetaData(columns, query);
				SqlServerBulkCopyTdsResultSetRowProvider provider = new SqlServerBulkCopyTdsResultSetRowProvider(metaData, rows);
				this.SendRows(dataRoute, provider, 193, false);
			}
		}

		private SessionVariable FindVariable(String name)
		{
			SessionVariable variable;
			if (name == null)
			{
				variable = null;
			}
			else if (name.StartsWith("@@"))
			{
				variable = this.session.GlobalVariables.Find(name);
			}
			else if (name.StartsWith("@"))
			{
				variable = this.session.Variables.Find(name);
			}
			else
			{
				variable = this.session.Options.Find(name);
			}
			return variable;
		}
	}
}
