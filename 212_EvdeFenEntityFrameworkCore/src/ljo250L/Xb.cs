/*
 * Sends a group of EF Core modification commands, all aimed at one table with the same written and
 * read columns, to the database. TryAddCommand admits commands until the size limit or a mismatch,
 * and Execute then either runs a lone command directly or loads every command's values into a
 * DataTable and pushes them through a DbDataAdapter whose insert command is built from the first
 * command. When the first result-set mapping carries NotLastInResultSet, ReadBackResults queries
 * the table again, feeds the rows to each command's PropagateResults and compares its count with
 * the count the database reported, throwing DbUpdateConcurrencyException on a mismatch.
 * ExecuteAsync runs the same synchronous Execute on a thread-pool thread.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
namespace ljo250L;
/// <summary>
/// A batch of commands to send to the database during update.
/// </summary>
public abstract class Xb : AffectedCountModificationCommandBatch
{
	/// <summary>
	/// Upper bound checked by TryAddCommand and reported through MaxBatchSize.
	/// </summary>
	private readonly int _maxBatchSize;

	/// <summary>
	/// Parameter count of the most recently accepted command, as computed by CountParameters; each
	/// accepted command replaces the earlier value.
	/// </summary>
	private int _parameterCount;

	/// <summary>
	/// Static, so one value is shared by every instance; when non-empty it is used as the name
	/// passed to BuildSql in place of the one taken from the connection.
	/// </summary>
	private static string _connectionName;

	private IRelationalCommandBuilderFactory _commandBuilderFactory;

	private readonly IDiagnosticsLogger<DbLoggerCategory.Database.Command> _logger;

	/// <summary>
	/// Commands accepted by TryAddCommand, in order; Execute reads base.ResultSetMappings with the
	/// same index, so this list must stay in step with the base batch.
	/// </summary>
	private List<IReadOnlyModificationCommand> _commands;

	/// <summary>
	/// Only CreateDataAdapter is used from this factory, and only when the batch holds more than
	/// one command.
	/// </summary>
	protected abstract DbProviderFactory GetProviderFactory();

	private IDiagnosticsLogger<DbLoggerCategory.Database.Command> GetLogger()
	{
		return _logger;
	}

	/// <summary>
	/// Executes the commands in the batch, including both SQL commands and result set propagation.
	/// </summary>
	/// <param name="connection">The connection to use for database access.</param>
	public override void Execute(IRelationalConnection connection)
	{
		if (_commands.Count == 0)
		{
			return;
		}
		// One name is chosen for the whole batch, so every command's SQL is rebuilt by BuildSql
		// for the same target.
		string str = (string.IsNullOrEmpty(_connectionName) ? Xk.O(connection.DbConnection) : _connectionName);
		bool flag = false;
		if (_commands.Count == 1)
		{
			// Single-command path: parameters carry their values directly (setValues true) and the
			// statement runs once.
			DbCommand dbCommand = CreateCommand(connection, base.UpdateSqlGenerator, _commands[0], 0, str);
			BindParameters(_commands[0], dbCommand, setValues: true);
			XT.O(GetLogger(), dbCommand);
			int num = dbCommand.ExecuteNonQuery();
			// For a lone command only its own mapping decides whether the affected-row count is
			// checked against a read-back.
			flag = base.ResultSetMappings[0].HasFlag(ResultSetMapping.NotLastInResultSet);
			if (flag)
			{
				VerifyAffectedRows(connection, _commands, num);
			}
			return;
		}
		// Multi-command path: the DataTable gets one column per parameter, in parameter order, so
		// a parameter's index from BindParameters is also the ordinal of its DataRow column.
		DataTable dataTable = new DataTable();
		DbDataAdapter dataAdapter = GetProviderFactory().CreateDataAdapter();
		int[] array = null;
		for (int i = 0; i < _commands.Count; i++)
		{
			if (i == 0)
			{
				DbCommand dbCommand2 = CreateCommand(connection, base.UpdateSqlGenerator, _commands[i], i, str);
				// Values are not set here (setValues false); the adapter fills each parameter from
				// the DataRow column named by its SourceColumn.
				array = BindParameters(_commands[i], dbCommand2, setValues: false);
				XT.O(GetLogger(), dbCommand2);
				foreach (DbParameter parameter in dbCommand2.Parameters)
				{
					DataColumn column = new DataColumn(parameter.SourceColumn);
					dataTable.Columns.Add(column);
				}
				// Only the first command's SQL is kept, and every row added below is in the Added
				// state, so DbDataAdapter.Update runs this InsertCommand once per row; this relies
				// on IsCompatible having forced identical tables and column lists.
				dataAdapter.InsertCommand = dbCommand2;
				flag = base.ResultSetMappings[i].HasFlag(ResultSetMapping.NotLastInResultSet);
			}
			DataRow dataRow = dataTable.NewRow();
			for (int j = 0; j < array.Length; j++)
			{
				// array[j] is the index of the first parameter for column j, or -1 when the column
				// contributes no parameter.
				int num2 = array[j];
				if (num2 != -1)
				{
					IColumnModification columnModification = _commands[i].ColumnModifications[j];
					if (columnModification.UseCurrentValueParameter)
					{
						// Null values become DBNull.Value, since DataRow and the provider expect
						// DBNull for SQL NULL.
						dataRow[num2] = ((!(columnModification.Value == null)) ? columnModification.Value : DBNull.Value);
						if (columnModification.Property.IsConcurrencyToken
							&& columnModification.UseOriginalValueParameter)
						{
							// A concurrency token using both values has its original-value
							// parameter right after its current-value one, hence num2 + 1; for
							// example with parameters Id=0, Name=1, RowVersion=2 the original
							// RowVersion goes to column 3.
							dataRow[num2 + 1] = ((!(columnModification.OriginalValue == null))
								? columnModification.OriginalValue : DBNull.Value);
						}
					}
					else
					{
						// Columns without a current-value parameter were bound under their
						// original parameter name, so the original value fills that slot.
						dataRow[num2] = ((!(columnModification.OriginalValue == null)) ? columnModification.OriginalValue : DBNull.Value);
					}
				}
			}
			dataTable.Rows.Add(dataRow);
		}
		// Update returns the total rows affected across all rows of the table, which is the count
		// checked below.
		int num3 = dataAdapter.Update(dataTable);
		if (flag)
		{
			int num4 = ReadBackResults(connection, _commands);
			if (num3 != num4)
			{
				throw new DbUpdateConcurrencyException(RelationalStrings.UpdateConcurrencyException(num3, num4), GetEntries(_commands));
			}
		}
	}

	/// <summary>
	/// Executes the commands in the batch asynchronously, including both SQL commands and result set propagation.
	/// </summary>
	/// <param name="connection">The connection to use for database access.</param>
	/// <param name="cancellationToken">Not observed; the batch runs to completion.</param>
	/// <returns>A task representing the asynchronous operation.</returns>
	public override async Task ExecuteAsync(IRelationalConnection connection, CancellationToken cancellationToken = default(CancellationToken))
	{
		await ExecuteInBackgroundAsync(connection);
	}

	/// <summary>
	/// Attempts to add the given command to the batch. This will fail and return false if, for example,
	/// the batch is full or the given command targets another table or column set than the commands already in the batch.
	/// </summary>
	/// <param name="command">The command to add.</param>
	/// <returns>True if the command was pushed to the current batch; otherwise, false.</returns>
	public override bool TryAddCommand(IReadOnlyModificationCommand command)
	{
		if (_commands.Count >= _maxBatchSize)
		{
			return false;
		}
		if (_commands.Count > 0 && !IsCompatible(_commands[0], command))
		{
			return false;
		}
		// CountParameters counts one parameter per current-value use and one per original-value
		// use; an insert of Id and Name plus a token with both values gives 4.
		_parameterCount = CountParameters(command);
		// The command is added locally before base.TryAddCommand, so a rejection by the base must
		// remove it again to keep both lists aligned.
		_commands.Add(command);
		if (!base.TryAddCommand(command))
		{
			_commands.RemoveAt(_commands.Count - 1);
			return false;
		}
		return true;
	}

	protected override int MaxBatchSize => _maxBatchSize;

	/// <summary>
	/// Runs the batch on a worker thread.
	/// </summary>
	/// <param name="connection"></param>
	/// <param name="cancellationToken"></param>
	/// <returns></returns>
	protected Task ExecuteInBackgroundAsync(IRelationalConnection connection, CancellationToken cancellationToken = default(CancellationToken))
	{
		TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
		CancellationTokenRegistration registration = default(CancellationTokenRegistration);
		if (cancellationToken.CanBeCanceled && cancellationToken.IsCancellationRequested)
		{
			tcs.SetCanceled();
		}
		try
		{
			// The synchronous Execute runs on a thread-pool thread; the continuation moves its
			// outcome onto the TaskCompletionSource, passing on the first inner exception so
			// awaiting callers see the original exception rather than an AggregateException.
			Task.Factory.StartNew((object o) => Execute(connection), null).ContinueWith(delegate(Task task)
			{
				registration.Dispose();
				if (task.IsFaulted)
				{
					Exception innerException = task.Exception.InnerException;
					tcs.SetException(innerException);
				}
				else if (task.IsCanceled)
				{
					tcs.SetCanceled();
				}
				else
				{
					tcs.SetResult(result: true);
				}
			}, TaskScheduler.Default);
			return tcs.Task;
		}
		catch (Exception exception)
		{
			tcs.SetException(exception);
			return null;
		}
	}

	/// <summary>
	/// Returns 1 when the reader yields a row, after handing that first row to the command's
	/// PropagateResults, and 0 when it is empty; the reader is disposed in both cases.
	/// </summary>
	private int PropagateRow(IRelationalConnection connection, DbCommand cmd, DbDataReader reader, IReadOnlyModificationCommand command)
	{
		using (reader)
		{
			if (!reader.Read())
			{
				return 0;
			}
			RelationalDataReader val = new RelationalDataReader();
			val.Initialize(connection, cmd, reader, Guid.Empty, null);
			command.PropagateResults(val);
			return 1;
		}
	}

	/// <summary>
	/// Counts the rows that can be accounted for: a command with no read columns counts as 1
	/// without a query, and others count 1 when a matching row is found and propagated, so the
	/// result runs from 0 up to cmdlist.Count.
	/// </summary>
	private int ReadBackResults(IRelationalConnection connection, List<IReadOnlyModificationCommand> cmdlist)
	{
		DbConnection dbConnection = connection.DbConnection;
		DbDataReader val = null;
		int num = 0;
		for (int i = 0; i < cmdlist.Count; i++)
		{
			IReadOnlyModificationCommand readOnlyModificationCommand = cmdlist[i];
			List<IColumnModification> source = readOnlyModificationCommand.ColumnModifications.Where((IColumnModification ds) => ds.IsRead).ToList();
			if (source.Count == 0)
			{
				num++;
				continue;
			}
			// Key columns select the row; when the command has none, written columns with
			// ValueGenerated.Never are used instead.
			List<IColumnModification> list = readOnlyModificationCommand.ColumnModifications.Where((IColumnModification ds) => ds.IsKey).ToList();
			if (list.Count == 0)
			{
				list = readOnlyModificationCommand.ColumnModifications.Where((IColumnModification ds) => ds.IsWrite && ds.Property.ValueGenerated == ValueGenerated.Never).ToList();
			}
			SqlCollection<SqlColumn> val2 = new SqlCollection<SqlColumn>();
			foreach (IColumnModification item in list)
			{
				ColumnModification readAbleColumn = (ColumnModification)item;
				SqlColumn val3 = new SqlGeneralColumn(readAbleColumn.ColumnName);
				val2.Add(val3);
			}
			SqlBuilder val4 = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			val4.SetStatement(new SqlSelectStatement((Dialect)null));
			val4.SetSelectOptionsPart(false, true);
			val4.SetColumns(val2);
			val4.SetTable(SqlTable.CreateBuilder(readOnlyModificationCommand.TableName).Build());
			DbCommand val5 = null;
			// The table query runs only once, for the first command that needs read-back; later
			// commands reuse the same reader, each taking its next row.
			if (val == null)
			{
				val5 = dbConnection.CreateCommand();
				val5.CommandText = val4.Build();
				val5.CommandType = CommandType.Text;
				val = val5.ExecuteReader();
			}
			List<IColumnModification> list2 = readOnlyModificationCommand.ColumnModifications.Where((IColumnModification ds) => ds.IsKey).ToList();
			if (val.Read())
			{
				// Holds the non-null key values of the current row, keyed by column name, for the
				// parameters built below.
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				foreach (IColumnModification item2 in list2)
				{
					ColumnModification readAbleColumn2 = (ColumnModification)item2;
					object value = val.GetValue(readAbleColumn2.ColumnName);
					if (value != null && value != DBNull.Value)
					{
						dictionary.Add(readAbleColumn2.ColumnName, value);
					}
				}
				StringBuilder stringBuilder = new StringBuilder();
				((XS)base.UpdateSqlGenerator).m(stringBuilder, readOnlyModificationCommand);
				val5 = connection.DbConnection.CreateCommand();
				val5.CommandText = stringBuilder.ToString();
				foreach (IColumnModification current2 in list)
				{
					ColumnModification readAbleColumn3 = (ColumnModification)current2;
					DbParameter val6 = val5.CreateParameter();
					// Read columns take their value from the row just read, looked up by column
					// name; other columns reuse the command's original or current value under the
					// matching parameter name.
					if (readAbleColumn3.IsRead)
					{
						val6.ParameterName = readAbleColumn3.ColumnName;
						if (dictionary.ContainsKey(readAbleColumn3.ColumnName))
						{
							val6.Value = dictionary[readAbleColumn3.ColumnName];
						}
					}
					else
					{
						val6.ParameterName = (readAbleColumn3.UseOriginalValueParameter ? readAbleColumn3.OriginalParameterName : readAbleColumn3.ParameterName);
						if (readAbleColumn3.UseOriginalValueParameter)
						{
							val6.Value = readAbleColumn3.OriginalValue;
						}
						else
						{
							val6.Value = readAbleColumn3.Value;
						}
					}
					val5.Parameters.Add(val6);
				}
				int num2 = PropagateRow(connection, val5, val5.ExecuteReader(), readOnlyModificationCommand);
				num += num2;
				// When the query returns no row and the command has key columns, a second
				// statement from the generator's i method is run with every written column as a
				// parameter, and its row, if any, is propagated instead.
				if (num2 == 0 && list2.Count != 0)
				{
					StringBuilder stringBuilder2 = new StringBuilder();
					((XS)base.UpdateSqlGenerator).i(stringBuilder2, readOnlyModificationCommand);
					DbCommand val8 = connection.DbConnection.CreateCommand();
					val8.Parameters.Clear();
					List<IColumnModification> list3 = readOnlyModificationCommand.ColumnModifications.Where((IColumnModification ds) => ds.IsWrite).ToList();
					for (int j = 0; j < list3.Count; j++)
					{
						DbParameter val9 = val8.CreateParameter();
						val9.ParameterName = list3[j].ParameterName;
						if (list3[j].UseCurrentValueParameter)
						{
							val9.Value = list3[j].Value;
						}
						if (list3[j].UseOriginalValueParameter)
						{
							// A column using both values ends up with the original value, because
							// this assignment comes after the current-value one.
							val9.Value = list3[j].OriginalValue;
						}
						val8.Parameters.Add(val9);
					}
					val8.CommandText = stringBuilder2.ToString();
					num += PropagateRow(connection, val8, val8.ExecuteReader(), readOnlyModificationCommand);
				}
			}
		}
		val?.Dispose();
		return num;
	}

	/// <summary>
	/// Compares the read-back count with the count from ExecuteNonQuery; the exception message
	/// receives the number of commands and the read-back count.
	/// </summary>
	private void VerifyAffectedRows(IRelationalConnection connection, List<IReadOnlyModificationCommand> list, int num)
	{
		int num2 = ReadBackResults(connection, list);
		if (num2 != num)
		{
			throw new DbUpdateConcurrencyException(RelationalStrings.UpdateConcurrencyException(list.Count, num2), GetEntries(list));
		}
	}

	/// <summary>
	/// Only Added, Modified and Deleted are handled; any other state throws NotSupportedException,
	/// and the generator's requiresTransaction output is not used.
	/// </summary>
	private static DbCommand CreateCommand(IRelationalConnection connection, IUpdateSqlGenerator sqlGen, IReadOnlyModificationCommand command, int commandPosition, string sql)
	{
		DbCommand val = connection.DbConnection.CreateCommand();
		val.CommandType = CommandType.Text;
		StringBuilder stringBuilder = new StringBuilder();
		bool requiresTransaction;
		switch (command.EntityState)
		{
		case EntityState.Added:
			sqlGen.AppendInsertOperation(stringBuilder, command, commandPosition, out requiresTransaction);
			val.CommandText = BuildSql(stringBuilder, sql);
			break;
		case EntityState.Modified:
			sqlGen.AppendUpdateOperation(stringBuilder, command, commandPosition, out requiresTransaction);
			val.CommandText = BuildSql(stringBuilder, sql);
			break;
		case EntityState.Deleted:
			sqlGen.AppendDeleteOperation(stringBuilder, command, commandPosition, out requiresTransaction);
			val.CommandText = BuildSql(stringBuilder, sql);
			break;
		default:
			throw new NotSupportedException("Does not support this EntityState in EFCore: " + command.EntityState.ToString() + ".");
		}
		return val;
	}

	/// <summary>
	/// Builds the parameters for every written or condition column and returns, per column
	/// modification, the index of its first parameter or -1; for columns Id(write), Ts(read only),
	/// Name(write) the result is [0, -1, 1].
	/// </summary>
	private int[] BindParameters(IReadOnlyModificationCommand command, DbCommand dbCommand, bool setValues)
	{
		int[] array = new int[command.ColumnModifications.Count];
		int num = 0;
		for (int i = 0; i < command.ColumnModifications.Count; i++)
		{
			IColumnModification columnModification = command.ColumnModifications[i];
			if (columnModification.IsWrite || columnModification.IsCondition)
			{
				if (columnModification.Property.IsConcurrencyToken)
				{
					if (columnModification.UseCurrentValueParameter)
					{
						DbParameter val = dbCommand.CreateParameter();
						val.ParameterName = columnModification.ParameterName;
						if (setValues)
						{
							val.Value = ((!(columnModification.Value == null)) ? columnModification.Value : DBNull.Value);
						}
						val.SourceColumn = columnModification.ColumnName;
						dbCommand.Parameters.Add(val);
					}
					if (columnModification.UseOriginalValueParameter)
					{
						DbParameter val2 = dbCommand.CreateParameter();
						val2.ParameterName = columnModification.OriginalParameterName;
						if (setValues)
						{
							val2.Value = ((!(columnModification.OriginalValue == null)) ? columnModification.OriginalValue : DBNull.Value);
						}
						// When both values of a token are bound, the original parameter's
						// SourceColumn is its parameter name, so the DataTable in Execute does not
						// get two columns with the same name.
						val2.SourceColumn = (columnModification.UseCurrentValueParameter
							? columnModification.OriginalParameterName : columnModification.ColumnName);
						dbCommand.Parameters.Add(val2);
					}
				}
				else
				{
					DbParameter val3 = dbCommand.CreateParameter();
					if (columnModification.UseCurrentValueParameter)
					{
						val3.ParameterName = columnModification.ParameterName;
						if (setValues)
						{
							val3.Value = ((!(columnModification.Value == null)) ? columnModification.Value : DBNull.Value);
						}
					}
					else
					{
						val3.ParameterName = columnModification.OriginalParameterName;
						if (setValues)
						{
							val3.Value = ((!(columnModification.OriginalValue == null)) ? columnModification.OriginalValue : DBNull.Value);
						}
					}
					val3.SourceColumn = columnModification.ColumnName;
					dbCommand.Parameters.Add(val3);
				}
				array[i] = num;
				// The next column's index is the parameter count so far, which steps by 2 after a
				// token that added both parameters.
				num = dbCommand.Parameters.Count;
			}
			else
			{
				array[i] = -1;
			}
		}
		return array;
	}

	private static int CountParameters(IReadOnlyModificationCommand cmd)
	{
		int num = 0;
		foreach (IColumnModification columnModification in cmd.ColumnModifications)
		{
			ColumnModification column = (ColumnModification)columnModification;
			if (column.UseCurrentValueParameter)
			{
				num++;
			}
			if (column.UseOriginalValueParameter)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Flattens the entries of all commands, in command order, for DbUpdateConcurrencyException.
	/// </summary>
	private static IReadOnlyList<IUpdateEntry> GetEntries(List<IReadOnlyModificationCommand> list)
	{
		List<IUpdateEntry> list2 = new List<IUpdateEntry>();
		for (int i = 0; i < list.Count; i++)
		{
			list2.AddRange(list[i].Entries);
		}
		return list2;
	}

	/// <summary>
	/// The generator's SQL text is parsed and rebuilt with a builder created for connectionName, so
	/// what runs is the rebuilt text rather than the generator's output.
	/// </summary>
	private static string BuildSql(StringBuilder builder, string connectionName)
	{
		SqlBuilder val = EvdeFen.Sql.SqlBuilder.CreateBuilder(connectionName);
		SqlParser val2 = SqlParser.Parse(builder.ToString());
		val.SetStatement(val2.GetStatement());
		return val.Build();
	}

	/// <summary>
	/// Two commands are compatible only with ordinally equal table and schema names and the same
	/// written and read column names in the same order; inserts writing (Name, Price) and (Price,
	/// Name) are not compatible because SequenceEqual respects order.
	/// </summary>
	private static bool IsCompatible(IReadOnlyModificationCommand x, IReadOnlyModificationCommand y)
	{
		bool result = true;
		if (!string.Equals(x.TableName, y.TableName, StringComparison.Ordinal))
		{
			result = false;
		}
		else if (!string.Equals(x.Schema, y.Schema, StringComparison.Ordinal))
		{
			result = false;
		}
		else if (!x.ColumnModifications.Where((IColumnModification ds) => ds.IsWrite).Select((IColumnModification ds) => ds.ColumnName).SequenceEqual(y.ColumnModifications.Where((IColumnModification ds) => ds.IsWrite).Select((IColumnModification ds) => ds.ColumnName)))
		{
			result = false;
		}
		else if (!x.ColumnModifications.Where((IColumnModification ds) => ds.IsRead).Select((IColumnModification ds) => ds.ColumnName).SequenceEqual(y.ColumnModifications.Where((IColumnModification ds) => ds.IsRead).Select((IColumnModification ds) => ds.ColumnName)))
		{
			result = false;
		}
		return result;
	}
}
