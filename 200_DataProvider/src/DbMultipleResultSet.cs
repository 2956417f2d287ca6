/*
 * Executes a command that may return several result sets and exposes the current one through the
 * cursor interface. The constructor runs the command at once, then either wraps the first result
 * set in a DbQueryResultSet or records the affected-row count. Cursor and column calls are
 * forwarded to that wrapper, and NextResultSet replaces it as the reader advances. Depending on
 * the capabilities' Mode, output parameter values are read live from the command or captured into
 * a snapshot at construction or during NextResultSet, and every returned value goes through
 * ConvertOutputValue.
 */
using System;
using System.Data.Common;
using System.Data;

namespace DataProvider
{
	internal class DbMultipleResultSet : ResultSet, ConnectionHandle, ResultCursor
	{
		protected internal DbCommand command = null;
		private DbDataReader dataReader = null;
		private DataAccessBase _conn;
		/// <summary>
		/// Wrapper for the result set the reader is currently on; null when the command produced no
		/// columns or after NextResultSet finds no further set.
		/// </summary>
		private DbQueryResultSet preFetched = null;
		/// <summary>
		/// Stays -1 unless the first execution returned no columns, in which case it holds the
		/// reader's RecordsAffected.
		/// </summary>
		private int updateCount = -1;
		private ExportSettings settings;
		private Boolean fetchNativeBoolean = true;
		private ValueConverter3 converter = null;
		private ColumnInfo2[] parameters;
		/// <summary>
		/// Snapshot of parameter values keyed by name; left null in ModeAuto, where values are read
		/// straight from the command instead.
		/// </summary>
		private ConnectionProperties<string, object> values;

		/// <summary>
		/// Side effect: the command is executed here, so constructing this object runs the
		/// statement and leaves the reader open until Close.
		/// </summary>
		public DbMultipleResultSet(DbCommand pCommand, TypedValueList pInfo, DataAccessBase owner)
		{
			// Store field
			command = pCommand;
			_conn = owner;
			settings = owner.CreateCapabilities();

			bool hasResult = true;
			int updateCount = -1;
			DbDataReader dr = null;

			// Execute statement
			dr = command.ExecuteReader();

			// Obtain connection flags
			if (dr.FieldCount <= 0)
			{
				// A reader with no fields means a non-query statement, so the affected-row count
				// is kept instead of wrapping a result set.
				hasResult = false;
				updateCount = dr.RecordsAffected;
			}

			// Depending on parameters store first result set or count of updated rows
			dataReader = dr;
			if (hasResult)
			{
				// The wrapper gets no command, so closing it closes only the shared reader; the
				// command is disposed by this object's Close.
				preFetched = new DbQueryResultSet(null, dr, -1, _conn);
				preFetched.SetConvertValues(fetchNativeBoolean);
			}
			else
			{
				this.updateCount = updateCount;
			}

			// Store parameters
			parameters = BuildParameterInfo(pInfo);

			// Choose converter based on connection
			if (owner != null && owner.avf is OptionsProvider)
			{
				converter = ((OptionsProvider)owner.avf).GetStatistics();
			}
			else
			{
				converter = ValueConverter3.Default;
			}

			// Aggregate parameter values
			if (settings.Mode != ExportSettings.ModeAuto)
			{
				// Only ModeManual fills the snapshot here; other non-auto modes start empty and
				// fill it later in NextResultSet.
				values = new ConnectionProperties<string, object>();
				if (settings.Mode == ExportSettings.ModeManual && parameters.Length > 0)
				{
					foreach (ColumnInfo2 info in parameters)
					{
						values.I(info.GetDataTypeName(), _conn.GetParameterValue(command.Parameters[info.GetDataTypeName()]));
					}
				}
			}
		}

		/// <summary>
		/// This and the other cursor moves forward to the current wrapper, answer false when there
		/// is none, and rewrap any failure as a DetailedException.
		/// </summary>
		public Boolean MovePrevious()
		{
			try
			{
				bool result;
				if (preFetched != null)
				{
					result = preFetched.MovePrevious();
				}
				else
				{
					result = false;
				}
				return result;
			}
			catch (Exception e)
			{
				throw new DetailedException("RealMultipleResultSet", ExceptionFormatter.T(e));
			}
		}

		public Boolean ReadNext()
		{
			try
			{
				bool result;
				if (preFetched != null)
				{
					result = preFetched.ReadNext();
				}
				else
				{
					result = false;
				}
				return result;
			}
			catch (Exception e)
			{
				throw new DetailedException("RealMultipleResultSet", ExceptionFormatter.T(e));
			}
		}

		public Boolean MoveAbsolute(Int32 position)
		{
			try
			{
				bool result;
				if (preFetched != null)
				{
					result = preFetched.MoveAbsolute(position);
				}
				else
				{
					result = false;
				}
				return result;
			}
			catch (Exception e)
			{
				throw new DetailedException("RealMultipleResultSet", ExceptionFormatter.T(e));
			}
		}

		/// <summary>
		/// Closes the wrapper, the reader and then the command; errors from disposing the command
		/// are swallowed so the earlier closes still count.
		/// </summary>
		public void Close()
		{
			if (preFetched != null)
			{
				preFetched.Close();
			}
			if (dataReader != null)
			{
				dataReader.Close();
			}
			if (command != null)
			{
				try
				{
					command.Dispose();
				}
				catch (System.Exception)
				{
					// do nothing
				}
			}
		}

		/// <summary>
		/// Returns null, not an empty array, when there is no current result set.
		/// </summary>
		public ConnectionSettings5[] GetColumns()
		{
			try
			{
				ConnectionSettings5[] result;
				if (preFetched != null)
				{
					result = preFetched.GetColumns();
				}
				else
				{
					result = null;
				}
				return result;
			}
			catch (Exception e)
			{
				throw new DetailedException("RealMultipleResultSet", ExceptionFormatter.T(e));
			}
		}

		/// <summary>
		/// Forwards to the current wrapper without a check, so it is only meaningful while a result
		/// set is current.
		/// </summary>
		public object GetValue(Int32 column)
		{
			var result = preFetched.GetValue(column);
			return result;
		}

		public object GetConvertedValue(Int32 column, Int32 targetType)
		{
			var result = preFetched.GetConvertedValue(column, targetType);
			return result;
		}

		public int GetColumnCount()
		{
			int result;
			if (preFetched != null)
			{
				result = preFetched.GetColumnCount();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// With a current result set this is the wrapper's count (the -1 it was built with);
		/// otherwise the stored update count.
		/// </summary>
		public int GetRecordsAffected()
		{
			int result;
			if (preFetched != null)
			{
				result = preFetched.GetRecordsAffected();
			}
			else
			{
				result = updateCount;
			}
			return result;
		}

		public void SetObserver(IConnectionHandler observer)
		{ }

		/// <summary>
		/// ModeBulk captures parameter values on the first call that finds the snapshot empty,
		/// before the reader is advanced.
		/// </summary>
		public bool NextResultSet()
		{
			if (settings.Mode == ExportSettings.ModeBulk && parameters.Length > 0)
			{
				if (values.F() == 0)
				{
					foreach (ColumnInfo2 info in parameters)
					{
						values.I(info.GetDataTypeName(), _conn.GetParameterValue(command.Parameters[info.GetDataTypeName()]));
					}
				}
			}

			// Advancing the shared reader moves to the next result set, which gets a fresh wrapper
			// with its own cached metadata.
			if (dataReader != null && dataReader.NextResult())
			{
				preFetched = new DbQueryResultSet(null, dataReader, -1, _conn);
				preFetched.SetConvertValues(fetchNativeBoolean);
			}
			else
			{
				preFetched = null;

				// When the capabilities are transactional the reader is closed as soon as the
				// results are exhausted, not only in Close.
				if (settings.Transactional && dataReader != null)
				{
					dataReader.Close();
				}

				// ModeStream and ModeSync capture parameter values only once all result sets have
				// been consumed.
				if ((settings.Mode == ExportSettings.ModeStream || settings.Mode == ExportSettings.ModeSync) && parameters.Length > 0)
				{
					foreach (ColumnInfo2 info in parameters)
					{
						values.I(info.GetDataTypeName(), _conn.GetParameterValue(command.Parameters[info.GetDataTypeName()]));
					}
				}
			}

			return preFetched != null;
		}

		/// <summary>
		/// True only when the current wrapper itself also implements ConnectionHandle.
		/// </summary>
		public Boolean HasNestedResults()
		{
			bool b = preFetched != null && preFetched is ConnectionHandle;
			return b;
		}

		public ColumnInfo2[] GetParameters()
		{
			var result = parameters;
			return result;
		}

		/// <summary>
		/// In ModeAuto the value is read live from the command parameter of that name; otherwise it
		/// is looked up in the snapshot, so a name never captured yields whatever the snapshot
		/// returns for a missing key.
		/// </summary>
		public object GetParameterValue(string name, Int32 targetType)
		{
			object value = null;
			if (settings.Mode == ExportSettings.ModeAuto)
			{
				value = _conn.GetParameterValue(command.Parameters[name]);
			}
			else
			{
				value = values.j(name);
			}

			var result = ConvertOutputValue(value, targetType);
			return result;
		}

		/// <summary>
		/// In ModeAuto every return-value parameter is scanned, so if several exist the last one
		/// wins.
		/// </summary>
		public object GetOutputValue(int targetType)
		{
			object value = null;

			if (settings.Mode == ExportSettings.ModeAuto)
			{
				// find return value
				foreach (DbParameter param in command.Parameters)
				{
					if (param.Direction == ParameterDirection.ReturnValue)
					{
						value = _conn.GetParameterValue(param);
					}
				}
			}
			else
			{
				// find output parameter from values
				for (int i = 0; i < parameters.Length; i++)
				{
					// The first stored parameter whose length value is 3 is used, and the loop
					// stops there.
					if (parameters[i].GetLength() == 3)
					{
						value = values.j(parameters[i].GetDataTypeName());
						break;
					}
				}
			}

			var result = ConvertOutputValue(value, targetType);
			return result;
		}

		/// <summary>
		/// Turns the caller's parameter list into column descriptions; entries whose scale is 0 are
		/// skipped, yet ordinals stay 1-based positions in the original list, so skipping the first
		/// of three entries gives ordinals 2 and 3.
		/// </summary>
		private ColumnInfo2[] BuildParameterInfo(TypedValueList pInfo)
		{
			RecordList2<ColumnInfo2> rv = new RecordList2<ColumnInfo2>();

			// Build array of parameter info
			if (pInfo != null)
			{
				for (int i = 0; i < pInfo.E(); i++)
				{
					TypedValue info = pInfo.p(i);
					if (info.GetScale() == 0)
					{
						continue;
					}
					String name = info.GetText();
					int type = info.GetSize();
					// Name is used both as column name and label, with 2000 as both sizes and a
					// default precision derived from the type.
					rv.Add(new ColumnInfo2(i + 1, name, null, null, null, name, info.GetScale(), type, 2000, 2000, ReaderDefaults.W(type), true, false, DataAccessBase.qD(type), null, null));
				}
			}

			var retValue = rv.Length() > 0 ? rv.ToTypedArray(typeof(ConnectionSettings5)) : new ColumnInfo2[0];

			return retValue;
		}

		/// <summary>
		/// Converts a parameter value to the requested type code using the connection's converter.
		/// </summary>
		protected internal object ConvertOutputValue(object value, int targetType)
		{
			// DateTime values are wrapped in DateTimeParser first, so the converter sees the
			// program's own date type.
			if (value is System.DateTime)
			{
				value = new DateTimeParser((DateTime)value);
			}
			if (targetType == 16 || targetType == 23)
			{
				var text = converter.ToText(value);
				return text;
			}
			// -99 returns the value without converting it.
			if (targetType == -99)
			{
				return value;
			}
			// Other targets go through text: the value is formatted, then parsed back into
			// targetType with that type's default precision.
			String token = converter.ToText(value);
			var result = converter.ReadObject(token, targetType, ReaderDefaults.W(targetType));
			return result;
		}
	}
}
