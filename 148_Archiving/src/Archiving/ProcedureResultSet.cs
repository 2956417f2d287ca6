/*
 * Exposes a stored procedure's output parameters as a result set. After the procedure's own
 * results are consumed, EnsureOutputParameters calls FetchOutputParameters, which runs a separate
 * SELECT of the session variables for the selected parameters. The columns of that query's first
 * row become a ParameterInfo2 collection, and GetFields and GetValueByName read through it and the
 * cached reader. SetParameters must be called before the first fetch, because the stored list is
 * read at that point.
 */
using System;
using System.Data.Common;

namespace Archiving
{
	internal class ProcedureResultSet : ResultSetCursor2, IBufferedMarker
	{
		private ParameterCollection2 parameters;
		private CacheReader outputReader;
		private CommandParameterList commandParameters;
		public ProcedureResultSet(BinlogSession session, ConnectionHandler handler) : base(session, handler)
		{
		}
		public override bool SupportsReset()
		{
			bool result = true;
			return result;
		}
		public void SetParameters(CommandParameterList parameterList)
		{
			commandParameters = parameterList;
		}
		/// <summary>
		/// Returns null when the list is null or no parameter has q() equal to 1 or 2. Otherwise it
		/// runs the query on a new cursor bound to the current command and returns that cursor. For
		/// example, parameters a (q 1), b (q 0) and c (q 2) give SELECT @`a` AS `a`,@`c` AS `c`;
		/// </summary>
		private CacheReader FetchOutputParameters(CommandParameterList parameterList)
		{
			CacheReader reader = null;
			bool isFirst;
			bool hasOutput;
			HtmlWriter sql;
			CommandParameter parameter;
			TraceWriter tracer;
			CharsetRegistry charsets;
			ResultSetCursor2 cursor;
			StatementExecutor executor;
			CacheReader result;
			bool check = parameterList == null;
			if (!check)
			{
				isFirst = true;
				hasOutput = false;
				sql = new HtmlWriter("SELECT ");
				BufferEnumerator<CommandParameter> enumerator = parameterList.M();
				try
				{
					while (enumerator.MoveNext())
					{
						parameter = enumerator.Current;
						check = parameter.q() != 1 && !(parameter.q() == 2);
						if (!check)
						{
							hasOutput = true;
							check = isFirst;
							if (!check)
							{
								sql.pF(",");
							}
							else
							{
								isFirst = false;
							}
							sql.pF("@");
							sql.pF(QuoteIdentifier(parameter.e()));
							sql.pF(" AS ");
							sql.pF(QuoteIdentifier(parameter.e()));
						}
					}
				}
				finally
				{
					check = enumerator == null;
					if (!check)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				sql.pF(";");
				// No query is sent when no parameter was selected, so the bare "SELECT ;" is never
				// executed.
				check = !hasOutput;
				if (!check)
				{
					tracer = command.GetLogger();
					charsets = connectionInfo;
					check = tracer == null;
					if (!check)
					{
						tracer.Write(2, "MySQLQuerySPResult", "Retrieve Stored Procedure Out Parameters");
					}
					cursor = new ResultSetCursor2(null, command);
					executor = new StatementExecutor();
					executor.Initialize(charsets, sql.ToString(), tracer);
					executor.Execute(cursor);
					reader = cursor;
				}
			}
			result = reader;
			return result;
		}
		/// <summary>
		/// Wraps the name in backticks and doubles any backtick inside it, so x`y becomes `x``y`.
		/// </summary>
		private static string QuoteIdentifier(string name)
		{
			return "`" + (name ?? "").Replace("`", "``") + "`";
		}
		/// <summary>
		/// Returns null until IsOutputDone() reports true, so callers get no fields while earlier
		/// results are still pending.
		/// </summary>
		public ParameterInfo2[] GetFields()
		{
			ParameterInfo2[] result;
			bool check = !IsOutputDone();
			if (!check)
			{
				this.EnsureOutputParameters();
				result = this.parameters.GetAllParameters();
			}
			else
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// The index from K(name) is used directly as a column position in the output reader. This
		/// matches because EnsureOutputParameters adds the parameters in column order from 0. A
		/// negative index yields null.
		/// </summary>
		public object GetValueByName(string name, int type)
		{
			this.EnsureOutputParameters();
			int index = this.parameters.K(name);
			object result;
			bool check = index <= -1;
			if (!check)
			{
				result = this.outputReader.GetValueAt(index, type);
			}
			else
			{
				result = null;
			}
			return result;
		}
		public object GetValueAt(int index)
		{
			object result = null;
			return result;
		}
		protected internal override bool HasMoreResults()
		{
			bool result;
			ReadNextRow();
			result = true;
			return result;
		}
		protected internal override bool HasPendingRows()
		{
			bool result = true;
			return result;
		}
		/// <summary>
		/// Parses the bytes as an OK packet, using the connection's flags and server encoding. Bit
		/// 8 of its status sets hasMoreRows. A positive GetAffectedRows value becomes
		/// lastInsertIdValue, and zero or less clears it. Setting isEndOfData and returning false
		/// ends row reading.
		/// </summary>
		protected internal override bool ReadRowData(byte[] data)
		{
			OkPacket packet = PacketCodec.ReadOkPacket(new PacketReader(data), connectionInfo.GetFlags(), connectionInfo.GetServerEncoding());
			this.hasMoreRows = packet.HasStatusFlag(8);
			affectedRows = packet.GetFieldCount();
			long insertId = packet.GetAffectedRows();
			bool result;
			bool check = insertId <= 0L;
			if (!check)
			{
				lastInsertIdValue = insertId;
			}
			else
			{
				lastInsertIdValue = null;
			}
			base.isEndOfData = true;
			result = false;
			return result;
		}
		/// <summary>
		/// Runs only once, because the collection is assigned before any work. If fetching throws,
		/// the collection is cleared and the error is passed on, so a later call tries again.
		/// </summary>
		private void EnsureOutputParameters()
		{
			ColumnDefinition[] columns;
			int index;
			ColumnDefinition column;
			bool check = !(this.parameters == null);
			if (!check)
			{
				this.parameters = new ParameterCollection2();
				try
				{
					// Keeps calling IsFinished until it returns false, and only then sends the
					// output query.
					do
					{
						check = this.IsFinished();
					}
					while (check);
					this.outputReader = FetchOutputParameters(commandParameters);
					// With a null reader or no first row, the collection stays empty but non-null,
					// so later calls do not fetch again.
					check = this.outputReader == null || !this.outputReader.ReadNextRow();
					if (!check)
					{
						columns = this.outputReader.GetColumns();
						for (index = 0; index < columns.Length; index++)
						{
							column = columns[index];
							this.parameters.e(new ParameterInfo2(index, "", null, null, null, column.AliasName(), 4, column.Precision(), column.Length(), column.Digits(), column.Rank(), false, true, column.SystemType(), null, null));
						}
					}
				}
				catch (Exception)
				{
					this.parameters = null;
					throw;
				}
			}
		}
	}
}
