/*
 * Runs a write statement against a table. A plain statement goes straight through the connection's
 * query executor. A statement that reads its rows from another source streams them into batches of
 * up to 25 rows, which a BatchRunner runs in groups of up to MaxThreads batches. CreateTable must
 * run first, because it sets the connection, output, table columns, primary-key names and runner
 * that the other methods use. WriteResult takes a result map and either reports affected rows or
 * appends a result row.
 */
using System;

namespace QueryEngine
{
	internal class StatementExecutor : IOperation, IResultWriter
	{
		public void CreateTable(DataConnection connection, CommandParameter command, QueryContext context)
		{
			this.connection = connection;
			this.output = context.GetExecutionContext();
			this.columns = DbUtilities.GetTableByName(connection, command.GetStatement().GetTableName());
			for (int i = 0; i < this.columns.GetColumnCount(); i++)
			{
				if (this.columns.IsPrimaryKey(i))
				{
					// Key names are stored lower-cased with empty values, so the map works as a
					// name set for the per-item write sink.
					this.keyColumns.Put(this.columns.GetColumnName(i).ToLower(), "");
				}
			}
			this.isQuery = DbUtilities.IsValueNode(command.GetStatement());
			// MaxThreads falls back to 5 when the option gives no number.
			int maxThreads = StringUtil.ToInt(connection.GetOptionString("MaxThreads"), 5);
			this.batchRunner = new BatchRunner(this, maxThreads);
			if (this.isQuery)
			{
				this.ExecuteFromQuery(command, connection);
				return;
			}
			this.ExecuteStatement(command);
		}

		private void ExecuteStatement(CommandParameter command)
		{
			try
			{
				IBatchExecutor executor = this.connection.CreateQueryExecutor(command.GetStatement());
				try
				{
					if (command.GetStatement().GetParameters().GetCount() > 0)
					{
						ExecutionContext parameters = new ExecutionContext(command.GetStatement().GetParameters().GetCount());
						IExpressionEnumerator<BoolConstant> enumerator = command.GetStatement().GetParameters().GetItemEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								BoolConstant parameter = enumerator.Current;
								parameters.Add(new IParameterItem(parameter.GetName().Substring(1), parameter.GetValue(), parameter.GetDbType()));
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
						executor.ExecuteWithParameters(null, command, parameters);
					}
					else
					{
						executor.Execute(null, command);
					}
					executor.Complete();
					if (executor.GetError(0) != null)
					{
						throw new CdcException("", StringUtil.GetMessage(executor.GetError(0)));
					}
					this.output.GetOutput().SetAttribute("@affectedrows", "1");
					this.output.WriteOutput();
				}
				finally
				{
					executor.Close();
				}
			}
			catch (CdcException ex)
			{
				throw ex;
			}
			catch (Exception ex2)
			{
				throw new CdcException("", StringUtil.GetMessage(ex2));
			}
		}

		/// <summary>
		/// An empty source name leaves the reader null, so no rows are read.
		/// </summary>
		private void ExecuteFromQuery(CommandParameter command, DataConnection connection)
		{
			string sourceName = DbUtilities.GetNodeName(command.GetStatement());
			DataReaderBase reader;
			try
			{
				reader = (StringUtil.IsNullOrEmpty(sourceName) ? null : connection.GetTransactionHelper().OpenReader(new TableInfo(sourceName)));
			}
			catch (Exception ex)
			{
				throw new WrappedException(StringUtil.GetMessage(ex));
			}
			ReaderFieldMap fieldMap = new ReaderFieldMap(reader, command, connection, this.columns, true);
			for (int i = 0; i < fieldMap.FieldInfos.Length; i++)
			{
				// Fields without a matching table column get a bare column info, so later code can
				// read every entry's name.
				if (fieldMap.FieldInfos[i] == null)
				{
					IColumnInfo column = new IColumnInfo(fieldMap.FieldNames[i], null);
					fieldMap.FieldInfos[i] = column;
				}
			}
			if (reader != null)
			{
				int maxThreads = StringUtil.ToInt(connection.GetOptionString("MaxThreads"), 5);
				// Values below 1 are raised to 1.
				if (maxThreads < 1)
				{
					maxThreads = 1;
				}
				ItemList<IErrorSink> batches = new ItemList<IErrorSink>();
				IErrorSink batch = this.CreateSink(fieldMap);
				int rowCount = 0;
				while (reader.MoveNext())
				{
					rowCount++;
					this.ReadRow(reader, fieldMap, batch);
					// A batch closes at 25 rows, and a group runs when it holds maxThreads
					// batches. With maxThreads 5, batches close at rows 25, 50 and so on, and the
					// first group runs after row 125.
					if (rowCount == reader.GetFieldCount() || batch.GetRowCount() == 25)
					{
						batches.Add(batch);
						batch = this.CreateSink(fieldMap);
					}
					if (rowCount == reader.GetFieldCount() || batches.CountItems() == maxThreads)
					{
						this.batchRunner.ExecuteAll(batches);
						batches.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Builds one row map keyed by field name, trying text first and then up to 400000 bytes
		/// decoded to a string. A field that yields neither, or throws on both attempts, is left
		/// out of the row.
		/// </summary>
		private void ReadRow(DataReaderBase reader, ReaderFieldMap fieldMap, IErrorSink batch)
		{
			ConnectionContext3 row = new ConnectionContext3();
			for (int i = 0; i < fieldMap.FieldInfos.Length; i++)
			{
				string name = fieldMap.FieldInfos[i].GetName();
				string value = null;
				bool hasValue = false;
				try
				{
					if (reader.IsNull(i))
					{
						value = reader.GetText(i);
						hasValue = true;
					}
				}
				catch (Exception)
				{
				}
				if (!hasValue)
				{
					try
					{
						int bufferSize = 400000;
						byte[] buffer = new byte[bufferSize];
						int read = reader.ReadBytes(i, buffer, 0, bufferSize);
						if (read > 0)
						{
							value = StringUtil.BytesToString(buffer, 0, read);
							hasValue = true;
						}
					}
					catch (Exception)
					{
					}
				}
				if (hasValue)
				{
					row.Put(name, value);
				}
			}
			batch.AddRow(row);
		}

		private IErrorSink CreateSink(ReaderFieldMap fieldMap)
		{
			// BatchWriteItem mode selects the batch writer. Otherwise the per-item sink receives
			// the key-name set.
			if (DynamoDbHelper.UseBatchWriteItem(this.connection))
			{
				return new BatchWriteExecutor(this.output, fieldMap);
			}
			return new StatementExecutor2(this.output, this.keyColumns, fieldMap);
		}

		public void WriteResult(ConnectionContext3 result)
		{
			if (!this.isQuery)
			{
				// A missing Success entry falls back to true. A false value throws with the
				// result's ErrorMessage.
				if (StringUtil.ToBool(result.Get("Success") + "", true))
				{
					this.output.SetOutputValue("@affectedrows", result.Get("AffectedRows") + "");
					this.output.WriteOutput();
					return;
				}
				throw new CdcException("500", result.Get("ErrorMessage") + "");
			}
			else
			{
				try
				{
					// For query-driven writes, values are collected in the result schema's column
					// order and appended as one row. Any failure becomes a CdcException with code
					// 500.
					JsonArray values = new JsonArray();
					ColumnEnumerator<IColumnInfo> resultColumns = this.connection.GetTransactionHelper().GetResultSchema().GetColumnEnumerator();
					try
					{
						while (resultColumns.MoveNext())
						{
							IColumnInfo column = resultColumns.Current;
							values.Add(result.Get(column.GetName()));
						}
					}
					finally
					{
						if (resultColumns != null)
						{
							((IDisposable)resultColumns).Dispose();
						}
					}
					this.connection.GetTransactionHelper().GetResultWriter().AddRow(values);
				}
				catch (Exception ex)
				{
					throw new CdcException("500", StringUtil.GetMessage(ex));
				}
				return;
			}
		}

		private DataConnection connection;

		private IDocumentEditor output;

		private bool isQuery;

		private ColumnMetadataCollection columns;

		private BatchRunner batchRunner = null;

		private ConnectionContext3 keyColumns = new ConnectionContext3();
	}
}
