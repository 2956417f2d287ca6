/*
 * Wraps an executed ADO.NET command as a cursor over one or more result sets, keeps the identity
 * and state of a query, and adds a decorator that pairs a fixed affected-row count with an
 * optional inner reader. ResultSetReader runs its command as soon as it is constructed and keeps
 * either a DbQueryResultSet for row-returning results or the affected-row count; NextResult moves
 * it on to later results. Depending on the connection's QueryOptions mode, output parameter values
 * are copied into a table right after execution, before the first NextResult, or once the results
 * run out, and GetParameterValue reads from that table. QueryInfo gets a process-wide numeric id
 * and holds the owner, query tree, binding and flags for one query. ReaderDecorator forwards each
 * call to its inner reader and returns empty defaults when there is none.
 */
using System;
using System.Data;
using System.Data.Common;

namespace QueryEngine
{
	#region RealMultipleResultSet
	internal class ResultSetReader : DbConnection2, EmptyResultSet, IBatchAdvancer
	{
		#region Private Fields

		private QueryOptions							_options;
		private RealDbConnectionBase							_connection;
		private ScanSettings[]						_parameters;

		/// <summary>
		/// Snapshot of output parameter values keyed by parameter name; it is created only when the
		/// mode is not ModeNone and stays null otherwise.
		/// </summary>
		private SynchronizedTable<string, object>	_outputValues;

        protected internal System.Data.Common.DbCommand Command = null;				// command object
        private System.Data.Common.DbDataReader _reader = null;           // data reader object
        /// <summary>
        /// Null when the current result returns no rows or when NextResult has found no further
        /// result.
        /// </summary>
        private DbQueryResultSet _resultSet = null;
		/// <summary>
		/// Affected-row count for a result that has no columns; -1 until such a result is seen.
		/// </summary>
		private int							_updateCount = -1;

		/// <summary>
		/// Nothing in this class changes this value, so every result set created here gets value
		/// conversion turned on.
		/// </summary>
		private bool						_convertValues = true;
		private DataValueConverter						_converter = null;

		#endregion
		
		#region Construction
		/// <summary>
		/// Executes the command at once, so building this object runs the SQL. It reads the options
		/// through addGd before the later null check on addGd.
		/// </summary>
		public ResultSetReader(System.Data.Common.DbCommand addCmd, DataValueCollection addSoType, RealDbConnectionBase addGd)
		{
			Command = addCmd;
			_connection = addGd;
			_options = _connection.GetConnectionOptions();
			bool isUpdateOnly = true;
			int v_nUpdateCount = -1;
			System.Data.Common.DbDataReader dr = null;

			dr = Command.ExecuteReader();
			
			ScanSettings v_param;
			// A first result with columns is treated as a row set; a result with no columns only
			// reports RecordsAffected.
			if (dr.FieldCount>0)
			{
				isUpdateOnly = false;
			} 
			else
			{
				v_nUpdateCount = dr.RecordsAffected;
			}
			_reader = dr;

			if ( ! isUpdateOnly )
			{
				// we have a query
				_resultSet = new DbQueryResultSet( null, dr, -1, _connection );
				_resultSet.SetConvertValues(_convertValues);
			}
			else
			{
				// we have no query
                _updateCount = v_nUpdateCount;
			}

			// Built after execution; RetrieveSDO returns an empty array rather than null, so the
			// later Length checks do not need a null test.
			_parameters = RetrieveSDO( addSoType );
			
			// The date/time converter comes from the driver settings when the connection carries
			// them; otherwise the shared default is used.
			if (addGd != null && addGd.connectionInfo is DriverSettings)
			{
				_converter = ((DriverSettings)addGd.connectionInfo).GetDateTimeSettings();
			}
			else
			{
				_converter = DataValueConverter.Default;
			}

			if ( _options.Mode != QueryOptions.ModeNone )
			{
				_outputValues = new SynchronizedTable<string, object>();

				// In read mode, output values are captured right after execution, before any rows
				// are consumed.
				if ( ( _options.Mode == QueryOptions.ModeRead ) && ( _parameters.Length > 0 ) )
				{
					ScanSettings [] parameters = _parameters;
					for ( int v_int = 0; v_int < parameters.Length; ++v_int )
					{
						v_param = parameters[v_int];
						_outputValues.Swap ( v_param.GetUnit() , Command.Parameters[v_param.GetUnit()].Value );
					}
				}
			}
		}
		#endregion
		
		#region Interface methods
		
		/// <summary>
		/// Returns false when there is no current row set and wraps any failure in a SinkException.
		/// </summary>
		public bool Read()
		{
			try
			{
				if ( _resultSet != null )
				{
					return _resultSet.MovePrevious();
				}
				else
				{
					return false;
				}
			}
			catch (System.Exception oie)
			{
				throw new SinkException ( "RealMultipleResultSet" , ExceptionFormatter.R ( oie ) );
			}
		}

		public bool Advance()
		{
			try
			{
				if ( _resultSet != null )
				{
					return _resultSet.MoveNext();
				}
				else
				{
					return false;
				}
			}
			catch (System.Exception oie)
			{
				throw new SinkException ( "RealMultipleResultSet" , ExceptionFormatter.R ( oie ) );
			}
		}

		/// <summary>
		/// Positions the row set at absolute row addI; returns false when there is no current row
		/// set.
		/// </summary>
		public bool Read(int addI)
		{
			try
			{
				if ( _resultSet != null )
				{
					return _resultSet.MoveToAbsolute(addI);
				}
				else
				{
					return false;
				}
			}
			catch (System.Exception oie)
			{
				throw new SinkException ( "RealMultipleResultSet" , ExceptionFormatter.R ( oie ) );
			}
		}

		/// <summary>
		/// Closes in order: the result set, then the reader, then the command. Errors from
		/// disposing the command are swallowed so that Close finishes.
		/// </summary>
		public void Close()
		{
			if ( _resultSet != null )
			{
				_resultSet.Close();
			}
			if ( _reader != null )
				_reader.Close();
			if ( Command != null )
				try { Command.Dispose(); } 
				catch ( System.Exception ) {}
		}

	
		/// <summary>
		/// Returns null, not an empty array, when the current result has no columns.
		/// </summary>
		public ColumnMetadata [] GetColumns()
		{
			try
			{
				if ( _resultSet != null )
				{
					return _resultSet.GetColumns();
				}
				else
				{
					return null;
				}
			}
			catch (System.Exception oie)
			{
				throw new SinkException ( "RealMultipleResultSet" , ExceptionFormatter.R ( oie ) );
			}
		}
		
	
	
		/// <summary>
		/// Reads from the current result set with no null check, so a caller must first know that a
		/// row set is open.
		/// </summary>
		public Object GetValue ( int addIndex )
		{
			var toRet = _resultSet.GetValue(addIndex);
			
			return toRet;
		}

		public Object GetValueAt(int addInIndex, int addOutIndex)
		{
			var toRet = _resultSet.GetValueConverted(addInIndex, addOutIndex);

			return toRet;
		}

		
		public int GetFieldCount()
		{
			if ( _resultSet != null )
			{
				return _resultSet.GetColumnCount();
			}
			else
			{
				return 0;
			}

		}

		/// <summary>
		/// With a row set open this returns the result set's GetResultIndex value; otherwise it
		/// returns the count stored for an update-only result, or -1.
		/// </summary>
		public int GetRecordsAffected()
		{
			if ( _resultSet != null )
			{
				return _resultSet.GetResultIndex();
			}
			else
			{
				return _updateCount;
			}


		}
		
		public void SetContext(IStateSink addSink)
		{

		}

		#endregion

		#region Methods
		/// <summary>
		/// In write mode, output values are captured once, on the first call that finds the table
		/// empty. After that the reader advances: a further result becomes a new DbQueryResultSet,
		/// and when there is none the reader may be closed (Verbose) and, in ModeAll, the output
		/// values are captured at the end.
		/// </summary>
		public bool NextResult()
		{
			
			if ( ( _options.Mode == QueryOptions.ModeWrite ) && ( _parameters.Length > 0 ) )
			{
				if ( _outputValues.GetCount() == 0 )
				{
					ScanSettings v_param;
					ScanSettings [] parameters = _parameters;
					for ( int v_int = 0; v_int < parameters.Length; ++v_int )
					{
						v_param = parameters[v_int];
						_outputValues.Swap ( v_param.GetUnit() , Command.Parameters[v_param.GetUnit()].Value );
					}
				}
			}

			if ( _reader != null && _reader.NextResult() )
			{
				_resultSet = new DbQueryResultSet( null, _reader, -1, _connection );
				_resultSet.SetConvertValues(_convertValues);
			}
			else
			{
				_resultSet = null;
				
				// When the results run out, the reader is closed only if the Verbose option is
				// set.
				if (_options.Verbose && _reader != null)
				{
					_reader.Close();
				}
				
				if ( ( _options.Mode == QueryOptions.ModeAll ) && ( _parameters.Length > 0 ) )
				{
					ScanSettings v_param;
					ScanSettings [] parameters = _parameters;
					for ( int v_int = 0; v_int < parameters.Length; ++v_int )
					{
						v_param = parameters[v_int];
						_outputValues.Swap ( v_param.GetUnit() , Command.Parameters[v_param.GetUnit()].Value );
					}
				}
			}
			
			// True only when a further result was found.
			bool ret = _resultSet != null;
			
			return ret;					
		}

		/// <summary>
		/// True when the current result set itself implements EmptyResultSet.
		/// </summary>
		public bool HasNestedReader()
		{
			if ( _resultSet != null && _resultSet is EmptyResultSet)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

	
		public ScanSettings [] GetParameters()
		{
			ScanSettings[] _toRet = _parameters;
			return _toRet;
		}
	
		
	
		/// <summary>
		/// In ModeNone the value is read live from the command parameter; in any other mode it
		/// comes from the captured snapshot, and its type is then converted by ConvertValue.
		/// </summary>
		public Object GetParameterValue ( string addName, int addOutSqlType )
		{
			Object _t = null;

			if (_options.Mode == QueryOptions.ModeNone )
			{
				_t = Command.Parameters[addName].Value;
			}
			else
			{
				_t = _outputValues.GetItem ( addName );
			}

			var ret = ConvertValue ( _t, addOutSqlType );
			
			return ret;
		}

		/// <summary>
		/// Scans every parameter, so when several have ReturnValue direction the last one wins;
		/// with none the value passed on is null.
		/// </summary>
		public Object GetReturnValue( int addOutSqlType )
		{
			Object _t = null;
			System.Data.Common.DbParameter p;
			
			
			foreach (System.Data.Common.DbParameter p_p in Command.Parameters)
			{
				p = p_p;
				
				if (p.Direction == System.Data.ParameterDirection.ReturnValue)
				{
					_t = p.Value;
				}
			}

			var ret = ConvertValue(_t, addOutSqlType);
			
			return ret;
		}


		
	
		/// <summary>
		/// Turns the descriptors into parameter metadata. It skips entries with scale 0, and
		/// entries with scale 3 unless StringUtil.Qn matches the name against "RETURN_VALUE".
		/// Ordinals are 1-based: the descriptor at index 2 becomes ordinal 3.
		/// </summary>
		private ScanSettings [] RetrieveSDO ( DataValueCollection addSoType )
		{
			TypedList<ScanSettings> parameterList = new TypedList<ScanSettings>();
			if ( addSoType != null )
			{
				for ( int v_int = 0; v_int < addSoType.C(); ++v_int )
				{
					DataValue _so = addSoType.t(v_int);
					if ( _so.GetScale() == 0 
						|| ( _so.GetScale() == 3 
								&& ! StringUtil.Qn ( _so.GetName() , "RETURN_VALUE" ) ) )
					{
						continue;
					}
					
					string v_colname = _so.GetName();
					
					int v_type = _so.GetPrecision();
					
					parameterList.Add ( 
						new ScanSettings(	
						v_int + 1 , v_colname , null , null , null , v_colname, 
							_so.GetScale() , v_type , 2000,2000, ColumnTypeMapper.W ( v_type ) , 
							true , false , RealDbConnectionBase.GetTypeNameForCode ( v_type ) , null , null
						) 
						);
				}
			}
			
			ScanSettings [] result = parameterList.CountItems() > 0 ? 
				parameterList.ToTypedArray(typeof( ColumnMetadata )) : new ScanSettings[0];
			return result;
		}

		/// <summary>
		/// DateTime values are wrapped in a DateTimeValue first. Code 16 returns the formatted
		/// value and -99 returns the raw object; any other code formats the value and then converts
		/// that result to the type code, with the type mapped by ColumnTypeMapper.W.
		/// </summary>
		protected internal object ConvertValue ( object addOo, int addInt )
		{
			string o_myvalue;
			if (addOo is DateTime)
			{ 
				addOo = new DateTimeValue ( (DateTime)addOo ); 
			}

			if (addInt == 16) { return _converter.FormatValue(addOo); }
			else if (addInt == -99) { return addOo; }
			else { o_myvalue = _converter.FormatValue(addOo); return _converter.ConvertValue(o_myvalue, addInt, ColumnTypeMapper.W(addInt)); }
		}
		#endregion

	}
	#endregion

	#region RealResult
	internal class QueryInfo : ConnectionHandle
	{
		#region Private Fields
		/// <summary>
		/// Starts at -1, so the first id issued is "0".
		/// </summary>
		private static long		s_lastId			= -1;
		private string				_id;
		
		private int					_state;
		private AdapterOptions					_source;
		private SessionContext					_owner;
		private DataValueCollection					_queryTree;
		private StatementBase				_binding;
		private bool				_passthrough;
		private bool				_sealed;
		#endregion
		
		#region Static Construction
		static QueryInfo ( )
		{
		} // static RealResult
		#endregion
		
		#region Construction
			/// <summary>
			/// A missing or unreadable QueryPassthrough option gives false, because any exception
			/// while it is read is caught.
			/// </summary>
			public QueryInfo(AdapterOptions addGd, SessionContext addDic)
		{
			this._source = addGd;
			this._owner = addDic;
			_id = NextId().ToString();
			try
			{
				_passthrough = StringUtil.QX ( this._source.Hb ( "QueryPassthrough" ) , false ); 
			}
			catch(Exception)
			{
				_passthrough = false;
			}
		} 
		#endregion

		#region Static Interface Methods
		/// <summary>
		/// The atomic increment keeps ids distinct across threads. Any value at or above
		/// Int32.MaxValue is returned as 0.
		/// </summary>
		private static long NextId ( )
		{
			long v_ret = System.Threading.Interlocked.Increment ( ref s_lastId );
			if ( v_ret >= Int32.MaxValue )
			{
				v_ret = 0;
			}
	
			return v_ret;
		}
		#endregion

		#region Interface Methods
		public AdapterOptions GetSource()
		{
			var toRet = _source;
			
			return toRet;
		}

		public string GetId()
		{
			var toRet = _id;
			
			return toRet;
		}
	
		public virtual void OnClose()
		{
		}
		
		public void SetSealed(bool addRetrieveAffected)
		{
			_sealed = addRetrieveAffected;
		}

		public bool IsSealed()
		{
			var toRet = _sealed;
			
			return toRet;
		}

		public SessionContext GetOwner()
		{
			var toRet = _owner;
			
			return toRet;
		}

		public void SetOwner ( SessionContext addDic )
		{
			_owner = addDic;
		}

		public DataValueCollection GetQueryTree()
		{
			var toRet = _queryTree;
			
			return toRet;
		}

		public void SetQueryTree ( DataValueCollection addSo )
		{
			_queryTree = addSo;
		}

		public int GetState()
		{
			var toRet = _state;
			
			return toRet;
		}

		public void SetState ( int addI )
		{
			_state = addI;
		}

		public bool IsPassthrough ( )
		{
			var toRet = _passthrough;
			
			return toRet;
		}


		public void SetPassthrough ( bool addB )
		{
			_passthrough = addB;
		}

		/// <summary>
		/// Returns the procedure's command only when the binding is a ProcedureStatement; it
		/// returns null for any other binding, including an unset one.
		/// </summary>
		internal ParameterCollection GetBinding()
		{
			ParameterCollection v_ret;
			if ( _binding is ProcedureStatement )
			{
				v_ret = ((ProcedureStatement)_binding).GetProcedureCommand();
			}
			else
			{
				v_ret = null;
			}
			return v_ret;
		}

		internal void SetBinding(StatementBase addGan)
		{
			_binding = addGan;
		}
		#endregion
		}
	#endregion

	#region RealResult
	/// <summary>
	/// The affected-row count is fixed when the decorator is built and never comes from the inner
	/// reader.
	/// </summary>
	internal class ReaderDecorator : DbConnection2
	{
		#region Private Fields
		private int								_recordsAffected = -1;
		private DbConnection2								_inner = null;

		#endregion
		
		#region Construction
		public ReaderDecorator(int addHowmany, DbConnection2 addOuter)
		{
			_recordsAffected			= addHowmany;
			_inner			= addOuter;
		}
		#endregion

		#region Interface methods

		/// <summary>
		/// With no inner reader, cursor moves return false, so this acts as an empty result.
		/// </summary>
		public bool Read()
		{
			if ( _inner == null )
			{
				return false;
			}
			else
			{
				return _inner.Read();
			}

		}

		public bool Advance()
		{
			if ( _inner == null )
			{
				return false;
			}
			else
			{
				return _inner.Advance();
			}
		}

		public bool Read(int addI)
		{
			if ( _inner == null )
			{
				return false;
			}
			else
			{
				return _inner.Read(addI);
			}
		}

		public void Close()
		{
			if (_inner != null)
				_inner.Close();
		}

		/// <summary>
		/// Returns an empty array, not null, when there is no inner reader.
		/// </summary>
		public ColumnMetadata [] GetColumns()
		{
			if ( _inner == null )
			{
				return new ColumnMetadata[0];
			}
			else
			{
				return _inner.GetColumns();
			}
		}

		public Object GetValue ( int addIndex )
		{
			if ( _inner == null )
			{
				return null;
			}
			else
			{
				return _inner.GetValue(addIndex);
			}
		}

		public Object GetValueAt(int addInIndex, int addOutIndex)
		{
			if (_inner == null)
			{
				return null;
			}
			else
			{
				return _inner.GetValueAt(addInIndex, addOutIndex);
			}
		}
		
		public int GetFieldCount()
		{
			if ( _inner == null )
			{
				return 0;
			}
			else
			{
				return _inner.GetFieldCount();
			}
		}

		/// <summary>
		/// Returns the constructor's count even when an inner reader is present.
		/// </summary>
		public int GetRecordsAffected()
		{
			return _recordsAffected;
		}

		public void SetContext(IStateSink addSink)
		{
			if (null != _inner)
				_inner.SetContext(addSink);
		}

		#endregion
	}


	#endregion

}
