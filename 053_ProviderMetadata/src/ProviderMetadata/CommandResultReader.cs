/*
 * Runs a DbCommand and exposes its output as a cursor over one or more result sets plus a set of
 * output parameters. The constructor executes the reader at once. A row-returning first result is
 * wrapped in a ResultSetReader; otherwise only the affected-row count is kept. NextResult moves
 * the shared DbDataReader forward and replaces the wrapper. Output parameter values are copied
 * into parameterValues at a point chosen by mode.dft: at construction, on the first NextResult, or
 * after the last result. In mode E they are read live from the command instead. Close releases the
 * wrapper, the reader and the command, in that order.
 */
namespace ProviderMetadata
{
    internal class CommandResultReader : IResultReader, IBatchReader, IResultSource
	{	
		private CommandMode mode;
		private TypeMapper typeMapper;
		/// <summary>
		/// Output-side parameters taken from CommandInfo, in binding order. This is never null, at
		/// worst an empty array.
		/// </summary>
		private ColumnInfo3[] parameterColumns;
		/// <summary>
		/// Stays null when mode.dft is E, because GetParameterValue then reads from the command
		/// directly.
		/// </summary>
		private KeyedList<string, object> parameterValues;

		protected internal System.Data.Common.DbCommand Command = null;
		private System.Data.Common.DbDataReader dataReader = null;
		private ResultSetReader resultSet = null;
		private int recordsAffected = -1;
		private bool resultSetOption = true;
		private ValueConverter converter = null;

		public CommandResultReader(System.Data.Common.DbCommand command, CommandInfo commandInfo, TypeMapper mapper)
		{
			this.Command = command;
			this.typeMapper = mapper;
			this.mode = mapper.kv();

			bool hasFields = true;
			int affected = -1;
			System.Data.Common.DbDataReader reader = null;
			reader = this.Command.ExecuteReader();
			// A reader with zero fields means the first result is a non-query, so only its
			// RecordsAffected is kept. For example, an UPDATE touching 3 rows leaves resultSet
			// null and recordsAffected at 3.
			bool skip = reader.FieldCount > 0;
			if(!skip) 
			{
				hasFields = false;
				affected = reader.RecordsAffected;
			}
			dataReader = reader;
			skip = !hasFields;
			if(!skip) 
			{
				this.resultSet = new ResultSetReader((System.Data.Common.DbCommand)null, (System.Data.IDataReader)reader, -1, this.typeMapper);
				this.resultSet.B(resultSetOption);
			}
			else
			{
				recordsAffected = affected;
			}
			parameterColumns = this.BuildParameterColumns(commandInfo);
			// The converter comes from mapper.dce when it implements IConverterProvider; otherwise
			// the shared ValueConverter.a is used.
			skip = mapper == null || !(mapper.dce is IConverterProvider);
			if(!skip) 
			{
				this.converter = ((IConverterProvider)mapper.dce).GY();
			}
			else
			{
				this.converter = ValueConverter.a;
			}
			skip = this.mode.dft == CommandMode.E;
			if(!skip) 
			{
				parameterValues = new KeyedList<string, object>();
				// In mode a, values are captured right after execution, before any result set is
				// read.
				skip = this.mode.dft != CommandMode.a || !(parameterColumns.Length > 0);
				if(!skip) 
				{
					foreach (ColumnInfo3 column in parameterColumns)
					{
						parameterValues.A(column.h(), this.Command.Parameters[column.h()].Value);
					}
				}
			}
		}
		
		public bool ReadRow()
		{
			bool result;
			try 
			{
				bool noResultSet = this.resultSet == null;
				if(!noResultSet) 
				{
					result = this.resultSet.ReadRow();
				}
				else
				{
					result = false;
				}
			}
			catch(System.Exception ex)
			{
				throw new JsonStreamException("RealMultipleResultSet", ExceptionHelper.O(ex));
			}
			return result;
		}
		
		public bool ReadNext()
		{
			bool result;
			try 
			{
				bool noResultSet = this.resultSet == null;
				if(!noResultSet) 
				{
					result = this.resultSet.ReadNext();
				}
				else
				{
					result = false;
				}
			}
			catch(System.Exception ex)
			{
				throw new JsonStreamException("RealMultipleResultSet", ExceptionHelper.O(ex));
			}
			return result;
		}

		public bool ReadAt(int position)
		{
			bool result;
			try 
			{
				bool noResultSet = this.resultSet == null;
				if(!noResultSet) 
				{
					result = this.resultSet.ReadAt(position);
				}
				else
				{
					result = false;
				}
			}
			catch(System.Exception ex)
			{
				throw new JsonStreamException("RealMultipleResultSet", ExceptionHelper.O(ex));
			}
			return result;
		}
		
		/// <summary>
		/// Order matters here: the wrapper first, then the underlying reader, then the command. Any
		/// error from disposing the command is swallowed so Close itself does not throw from that
		/// step.
		/// </summary>
		public void Close()
		{
			bool skip = this.resultSet == null;
			if(!skip) 
			{
				this.resultSet.Close();
			}
			skip = dataReader == null;
			if(!skip) 
			{
				dataReader.Close();
			}

			skip = this.Command == null;
			if(!skip) 
			{
				try 
				{
					this.Command.Dispose();
				}
				catch(System.Exception)
				{
				}
			}
		}
		
		public ResultColumn[] GetColumns()
		{
			ResultColumn[] result;
			try 
			{
				bool noResultSet = this.resultSet == null;
				if(!noResultSet) 
				{
					result = this.resultSet.GetColumns();
				}
				else
				{
					result = null;
				}
			}
			catch(System.Exception ex)
			{
				throw new JsonStreamException("RealMultipleResultSet", ExceptionHelper.O(ex));
			}
			return result;
		}
				
		/// <summary>
		/// These two calls go straight to the current result set with no check of their own.
		/// </summary>
		public object GetValue(int index)
		{
			object result = this.resultSet.GetValue(index); 
			return result;
		}
		
		public object GetValueAt(int index, int type)
		{
			object result = this.resultSet.GetValueAt(index, type); 
			return result;
		}
		
		public int GetFieldCount()
		{
			int result;
			bool noResultSet = this.resultSet == null;
			if(!noResultSet) 
			{
				result = this.resultSet.GetFieldCount();
			}
			else
			{
				result = 0;
			}
			return result;
		}
		
		/// <summary>
		/// With no row set open, this falls back to the count captured at construction.
		/// </summary>
		public int GetRecordsAffected()
		{
			int result;
			bool noResultSet = this.resultSet == null;
			if(!noResultSet) 
			{
				result = this.resultSet.GetRecordsAffected();
			}
			else
			{
				result = recordsAffected;
			}
			return result;
		}
		
		public void SetObserver(IQueryObserver observer)
		{
		}

		/// <summary>
		/// Three capture points depend on mode.dft. In mode D, values are captured before
		/// advancing, but only while parameterValues.O() is 0. In mode dfs, they are captured once
		/// the reader has no further result.
		/// </summary>
		public bool NextResult()
		{
		    bool result;	
			
			bool skip = this.mode.dft != CommandMode.D || !(parameterColumns.Length > 0);
			if(!skip) 
			{
				skip = !(parameterValues.O() == 0);
				if(!skip) 
				{
					foreach (ColumnInfo3 column in parameterColumns)
					{
						parameterValues.A(column.h(), this.Command.Parameters[column.h()].Value);
					}
				}
			}
			// Each new result set gets a fresh ResultSetReader over the same DbDataReader, with
			// the same option passed to B.
			skip = dataReader == null || !dataReader.NextResult();
			if(!skip) 
			{
				this.resultSet = new ResultSetReader((System.Data.Common.DbCommand)null, (System.Data.IDataReader)dataReader, -1, this.typeMapper);
				this.resultSet.B(resultSetOption);
			}
			else
			{
				this.resultSet = null;
				// When mode.X is set, the reader is closed as soon as results run out, ahead of
				// the dfs capture.
				skip = !this.mode.X || dataReader == null;
				if(!skip) 
				{
					dataReader.Close();
				}
				skip = this.mode.dft != CommandMode.dfs || !(parameterColumns.Length > 0);
				if(!skip) 
				{
					foreach (ColumnInfo3 column in parameterColumns)
					{
						parameterValues.A(column.h(), this.Command.Parameters[column.h()].Value);
					}
				}
			}
			result = !(this.resultSet == null);
			return result;
		}

		public bool IsNested()
		{
			bool result;
			bool skip = this.resultSet == null || !(this.resultSet is IBatchReader);
			if(!skip) 
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		public ColumnInfo3[] GetParameters()
		{
			ColumnInfo3[] result = parameterColumns;
			return result;
		}	

		public object GetParameterValue(string name, int type)
		{
			object value = null;
			object result;
			// Mode E reads the live parameter value; any other mode reads the captured copy by
			// name.
			bool skip = !(this.mode.dft == CommandMode.E);
			if(!skip) 
			{
				value = this.Command.Parameters[name].Value;
			}
			else
			{
				value = parameterValues.h(name);
			}
			
			result = ConvertValue(value, type);
			return result;
		}

		/// <summary>
		/// Scans every parameter, so if several have Direction ReturnValue, the last one's value
		/// wins. With none, null is converted.
		/// </summary>
		public object GetReturnValue(int type)
		{
			object value = null; 
			object result;
			foreach (System.Data.Common.DbParameter parameter in this.Command.Parameters)
			{
				bool skip = !(parameter.Direction == System.Data.ParameterDirection.ReturnValue);
				if(!skip) 
				{
					value = parameter.Value;
				}
			}
			
			result = ConvertValue(value, type);
			return result;
		}

		private ColumnInfo3[] BuildParameterColumns(CommandInfo commandInfo)
		{
			ItemList<ColumnInfo3> columns = new ItemList<ColumnInfo3>();
			ParameterBinding binding; string name; int dataType; ColumnInfo3[] result;
			bool skip = commandInfo == null;
			if(!skip) 
			{
				for (int index = 0; index < commandInfo.g(); index++)
				{
					binding = commandInfo.i(index);
					// A binding is kept when U() is non-zero, and, for U() equal to 3, only when
					// its name passes StringHelper.hJ against "RETURN_VALUE".
					bool isOutput = binding.U() != 0 && (binding.U() != 3 || StringHelper.hJ(binding.i(), "RETURN_VALUE"));
					if(isOutput) 
					{
						name = binding.i();
						dataType = binding.d(); 
						// The ordinal is 1-based (index + 1), and size and precision are fixed at
						// 2000.
						columns.Add(new ColumnInfo3(index + 1, name, null, null, null, name, binding.U(), dataType, 2000, 2000, TypeNames.O(dataType), true, false, TypeMapper.YA(dataType), null, null));
					}
				}
			}
			result = columns.IE() > 0 ? columns.t(typeof(ResultColumn)) : new ColumnInfo3[0];
			return result;
		}
		
		/// <summary>
		/// DateTime values are first wrapped in DateHelper. Type 16 returns converter.ie(value).
		/// Type -99 returns the value unchanged, so a DateTime comes back as a DateHelper. Any
		/// other type goes through converter.ie to text and then converter.h with that type and its
		/// TypeNames.O name.
		/// </summary>
		protected internal object ConvertValue(object value, int type)
		{
			string text; object result;
			bool skip = !(value is System.DateTime);
			if(!skip) 
			{
				value = new DateHelper((System.DateTime)value);
			}
			skip = !(type == 16);
			if(!skip) 
			{
				result = this.converter.ie(value);
			}
			else
			{
				skip = !(type == -99);
				if(!skip) 
				{
					result = value;
				}
				else
				{
					text = this.converter.ie(value);
					result = this.converter.h(text, type, TypeNames.O(type));
				}
			}
			return result;
		}

	}
}
