/*
 * Runs text or stored-procedure commands over an SQLConnection through a statement object that is
 * created on first use and rebuilt when CommandText changes. Before each execution,
 * VerifyConnectionPresentAndOpen prepares that statement, opens or initializes the connection as
 * the statement requires, and passes on the context variables. DeriveParameters then turns the
 * public SQLParameter collection into a reused provider parameter collection, converting dates,
 * times, byte arrays and streams. Results come back as an SQLDataReader or a rows-affected count,
 * and OnSPOutputResultFetched copies output and return values back into the parameters. The
 * asynchronous Begin/End pairs run the synchronous methods through delegates, and a single pending
 * flag guarded by SyncObject allows only one such operation at a time.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.IO;
using System.Collections.Generic;
using CData.NetPlatform;

namespace System.Data.CData.SQL
{

  [Designer("System.Data.CData.SQL.SQLCommandDesigner, System.Data.CData.SQL.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	public class SQLCommand : BaseDbCommand, IDbCommand, IDisposable, ICloneable
	{
    #region Properties

    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
		private SQLTransaction transaction = null;
		private SQLParameterCollection parameters = new SQLParameterCollection();
		private SQLConnection providertdsConnection;
		/// <summary>
		/// Created on first use by Prepare or VerifyConnectionPresentAndOpen, and replaced when
		/// CommandText no longer matches its parser's text. Close releases it and sets it to null,
		/// and CommandTimeout and Cancel forward to it only while it exists.
		/// </summary>
		private IAdoStatement _adoStatement;

    /// <summary>
    /// Shared by every command. VerifyConnectionPresentAndOpen falls back to it when the
    /// SQLConnection has no open underlying connection, so a statement can be created before the
    /// real connection is opened or initialized.
    /// </summary>
    private static StaticAdoConnection DEFAULT_CONNECTION = new StaticAdoConnection(AdoInstance.PLATFORM);

		/// <summary>
		/// Information about the component.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("CData ODBC Driver for SQL Server 2024 - www.cdata.example")]
		[Editor(typeof(AboutSQLConnectionTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
		public string About
		{
			get { return "CData ADO.NET Provider for SQL Server 2024 [Build 9175]"; }
			// The setter discards its value, so the property always reads back the same fixed
			// string.
			set { }
		}

		private delegate int NonQueryEventHandler(CommandBehavior behavior);
		private delegate SQLDataReader ReaderQueryEventHandler(CommandBehavior behavior);
		bool _designTimeVisible = true;
		private string _commandText = "";
		private int _commandTimeout = 0;
		private int _commandType = (int)CommandType.Text;
		/// <summary>
		/// Holds the delegate of the latest BeginExecuteNonQuery. EndExecuteNonQuery calls
		/// EndInvoke on this field, so an End call must pair with the most recent Begin.
		/// </summary>
		private NonQueryEventHandler _nonQueryEvent;
		private ReaderQueryEventHandler _readerQueryEvent;
		/// <summary>
		/// Guards only _pendingAsyncRequest. It is separate from the lock(this) used in Close.
		/// </summary>
		private object SyncObject = new object();

		/// <summary>
		/// True from a Begin call until its End call. The non-query and reader paths share this one
		/// flag, so only one asynchronous operation of either kind can be pending on a command.
		/// </summary>
		private bool _pendingAsyncRequest = false;

		/// <summary>
		/// Reused across executions by DeriveParameters: each slot is created once and then updated
		/// in place on later calls. Close sets it to null.
		/// </summary>
		private ProviderParameterCollection _parameterCache = new ProviderParameterCollection();
		/// <summary>
		/// Keys are stored lowercased by SetContextVariable, and the whole table is handed to the
		/// statement before every Prepare and execution.
		/// </summary>
		GenericHashtable<String, String> _contextVariables = new GenericHashtable<String, String>();

    #endregion 
    
    #region Connstructors and destructor

    public SQLCommand() : this(null, null) { }
		public SQLCommand(string commandText) : this(commandText, null) { }

		/// <summary>
		/// Copies the settings and adds the result of Clone on each parameter rather than the same
		/// instance. The statement, the parser cache and the context variables are not copied, so
		/// the new command starts with fresh ones.
		/// </summary>
		public SQLCommand(SQLCommand cmd)
      : this(cmd.CommandText, cmd.Connection)
		{
			this.CommandTimeout = cmd.CommandTimeout;
			this.CommandType = cmd.CommandType;
			this.DesignTimeVisible = cmd.DesignTimeVisible;
			this.Transaction = cmd.Transaction;
			this.UpdatedRowSource = cmd.UpdatedRowSource;
			foreach (SQLParameter parameter in cmd.Parameters)
      {
        this.Parameters.Add(parameter.Clone());
      }
		}

		public SQLCommand(string commandText, SQLConnection connection)
      : this(commandText, connection, null)
		{ }

		public SQLCommand(string commandText, SQLConnection connection, SQLTransaction transaction)
		{
			// Keyed by exact command text with ordinal comparison. It must exist before
			// GetSqlParser is used, so every constructor path passes through here.
			_sqlParsers = new Dictionary<string, AdoParser>(StringComparer.Ordinal);
			Connection = connection;
			CommandText = commandText;
			Transaction = transaction;
		}

    #endregion 
    
    #region DbCommand methods

    public override string CommandText
    {
      get { return _commandText; }
      // The statement is not touched here. A changed text is detected at the next Prepare or
      // execution by comparing it with the parser's no-parameters text, which then rebuilds the
      // statement.
      set { _commandText = value; }
    }

		protected override DbConnection DbConnection
    {
      get
      {
        return providertdsConnection;
      }
			set
			{
				// The cast throws InvalidCastException if any other DbConnection type is assigned
				// through the base property.
				providertdsConnection = (SQLConnection)value;
      }
    }

    public SQLConnection Connection
    {
      get { return providertdsConnection; }
      set { providertdsConnection = value; }
    }

    public override int CommandTimeout
    {
      get { return _commandTimeout; }
      set
      {
        _commandTimeout = value;

        // Statements created later pick up _commandTimeout when they are built, so this only
        // pushes the new value into an existing statement.
        if (_adoStatement != null)
        {
          _adoStatement.setCommandTimeout(_commandTimeout);
        }
      }
    }

      public override CommandType CommandType
      {
          get { return (CommandType)_commandType; }
          // Stored as an int, and the other methods compare against (int)CommandType values.
          set { _commandType = (int)value; }
      }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return Parameters; }
    }

    public SQLParameterCollection Parameters
    {
      get { return parameters; }
    }

    [DesignOnly(true)]
    [DefaultValue(true)]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool DesignTimeVisible
    {
      get { return _designTimeVisible; }
      set { _designTimeVisible = value; }
    }

    protected override DbTransaction DbTransaction
    {
      get { return Transaction; }
      set { Transaction = (SQLTransaction)value; }
    }

    public SQLTransaction Transaction
    {
      get { return transaction; }
      set { transaction = value; }
    }

    public override UpdateRowSource UpdatedRowSource
    {
      get { return updatedRowSource; }
      set { updatedRowSource = value; }
    }

      public override void Cancel()
      {
          // Does nothing until a statement has been created by a Prepare or an execution.
          if (_adoStatement != null)
          {
              _adoStatement.cancel();
          }
      }


			protected override DbParameter CreateDbParameter()
			{
				DbParameter dbParameter = new SQLParameter();
				return dbParameter;
			}

    public SQLParameter CreateParameter()
    {
      SQLParameter parameter = new SQLParameter();

      return parameter;
    }

		public override int ExecuteNonQuery()
		{
			int result = ExecuteNonQuery(CommandBehavior.Default);
			return result;
		}

		public override object ExecuteScalar()
		{
			// Fails early with the missing-connection error before a reader is built.
			VerifyConnectionPresentAndOpen();
			using (SQLDataReader rdr = ExecuteReader(CommandBehavior.SingleRow)) // See MSDN to understand "SingleRow"
			{
				// Returns column 0 of the first row, or null when the result has no rows. The
				// using block closes the reader either way.
				return rdr.Read() ? rdr.GetValue(0) : null;
			}
		}

		public IAsyncResult BeginExecuteNonQuery()
		{
			return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
		}

		public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state)
		{
			return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
		}

		public int EndExecuteNonQuery(IAsyncResult asyncResult)
		{
			lock (SyncObject)
			{
				// The flag is cleared before EndInvoke, so a new Begin is allowed even when
				// EndInvoke rethrows the execution's exception.
				_pendingAsyncRequest = false;
			}
			return _nonQueryEvent.EndInvoke(asyncResult);
		}

		public void SetContextVariable(String variableName, String variableValue)
		{
			// Names are lowercased. Setting a name a second time replaces its value.
			_contextVariables[variableName.ToLower()] = variableValue;
		}
		#endregion

		#region DbCommand internals

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			SQLDataReader result = ExecuteDataReader(behavior);
			return result;
		}

		/// <summary>
		/// Prepares the statement, executes it with the derived parameters, and wraps the result
		/// set in an SQLDataReader that carries the default schema and the behavior flags.
		/// </summary>
		private SQLDataReader ExecuteDataReader(CommandBehavior behavior)
		{
			VerifyConnectionPresentAndOpen();

			SQLDataReader reader = null;

			try
			{
				// A close handler is attached only when CommandBehavior.CloseConnection is
				// requested. Otherwise it is null, and the later += adds nothing.
				EventHandler closeCallback = (behavior & CommandBehavior.CloseConnection) != 0 ? new EventHandler(OnDataReaderClosed) : null;

				_adoStatement.setBehavior(BHelper.toAdoConstant(behavior));

				// With no interaction context, the reader gets the empty-catalog constant as its
				// default schema.
				String defaultSchema = _adoStatement.getInteractionContext() == null ? DTConstants.EMPTY_CATALOG : _adoStatement.getInteractionContext().getDefaultSchemaName();

				// Parameters are derived right before execution, so current parameter values are
				// sent.
				IProviderTDSResultSet resultSet = _adoStatement.executeResS(DeriveParameters());

				reader = new SQLDataReader(resultSet, defaultSchema, BHelper.toAdoConstant(behavior));

				if (_adoStatement.getAllowSeekableRecordSets())
				{
					reader.changeResultSetConcurrency(1);
				}

				// Lets the reader push output and return values back into the parameters when it
				// reaches them.
				reader.setCallback(new EventHandler(OnSPOutputResultFetched));
				reader.Closed += closeCallback;
				reader.setCalendar(Connection.AdoConnection().getDefaultCalendar());
				// Primes the reader with readNextRow before it is handed to the caller.
				reader.readNextRow();
			}
			catch (Exception e)
			{
				// A failure whose InnerException is a DbException is rethrown unchanged. Any other
				// failure is wrapped as error 500 with the original message.
				if (e.InnerException is DbException)
				{
					throw;
				}
				throw ADOExceptionHandler.Handle(500, MessageFormatter.format("Could not execute the specified command: {0}", e.Message), e);
			}

			return reader;
		}

		/// <summary>
		/// Executes the statement and returns the rows-affected count read from the first result,
		/// or 0 when no result set comes back. Output parameters are filled along the way.
		/// </summary>
		private int ExecuteNonQuery(CommandBehavior behavior)
		{
			VerifyConnectionPresentAndOpen();
			IProviderTDSResultSet rs = null;
			try
			{
				_adoStatement.setBehavior(BHelper.toAdoConstant(behavior));
				rs = _adoStatement.executeResS(DeriveParameters());
				if (rs != null)
				{
					int rowsAff = rs.getRowsAffected();
					// For a multi-result set, the do-while checks the current result first and
					// then advances, so every result with output parameters updates the
					// parameters.
					if (rs is IProviderTDSMultiResultSet)
					{
						IProviderTDSMultiResultSet mrs = (IProviderTDSMultiResultSet)rs;
						do
						{
							if (mrs.hasOutputParameters())
							{
								OnSPOutputResultFetched(mrs, new EventArgs());
							}
						}
						while (mrs.getMoreResults());
					}
					else if (rs is IProviderTDSUpdateCount)
					{
						OnSPOutputResultFetched(rs, new EventArgs());
					}
					return rowsAff;
				}
				else
				{
					return 0;
				}
			}
			catch (Exception e)
			{
				if (e.InnerException is DbException)
				{
					throw;
				}
				throw ADOExceptionHandler.Handle(500, MessageFormatter.format("Could not execute the specified command: {0}", e.Message), e);
			}
			finally
			{
				// Runs on success and on failure: the result set is always uninitialized, and the
				// statement's connection is released only when getAdditionalData returns null.
				if (rs != null)
				{
					rs.uninitializeP();
				}

				if (_adoStatement.getAdditionalData() == null)
				{
					_adoStatement.releaseConnection();
				}
			}
		}

		private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state)
		{
			lock (SyncObject)
			{
        // The flag is checked and set under the same lock, so two threads cannot both start an
        // asynchronous operation.
        if (_pendingAsyncRequest)
        {
          throw ADOExceptionHandler.Handle(500,
          MessageFormatter.format("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
        }
				_pendingAsyncRequest = true;
			}

			// The delegate is stored so that EndExecuteNonQuery can call EndInvoke on it.
			_nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
			IAsyncResult iAsyncResult = _nonQueryEvent.BeginInvoke(behavior, callback, state);

			return iAsyncResult;
		}
		#endregion

		#region Public SQLCommand methods

		/// <summary>
		///	Sends the <see cref="CommandText"/> to
		///	the <see cref="Connection"/> and
		///	builds a <see cref="SQLDataReader"/>.
		/// </summary>
		///	<returns>A <see cref="SQLDataReader"/>object.</returns>
		public new SQLDataReader ExecuteReader()
		{
			SQLDataReader reader;

			// Closes the reader left open by an earlier execution before starting a new one, so a
			// command tracks one open reader through base.DataReader.
			if (null != base.DataReader && !base.DataReader.IsClosed)
			{
				base.DataReader.Close();
			}

			base.DataReader = base.ExecuteReader();
			// The cast expects the base ExecuteReader to return the SQLDataReader built in
			// ExecuteDataReader.
			reader = (SQLDataReader)base.DataReader;
			return reader;
		}

		/// <summary>
		///	Sends the <see cref="CommandText"/> to
		///	the <see cref="Connection"/> and
		///	builds a <see cref="SQLDataReader"/>.
		/// </summary>
		///	<param name="behavior">
		///	A <see cref="CommandBehavior"/> value.
		///	
		///	<para>One of the enumeration values that specifies
		///	one or several characteristics to be applied to
		///	the data reader.</para>
		///	</param>
		///	<returns>A <see cref="SQLDataReader"/>object.</returns>
		public new SQLDataReader ExecuteReader(CommandBehavior behavior)
		{
			SQLDataReader reader;

			if (null != base.DataReader && !base.DataReader.IsClosed)
			{
				base.DataReader.Close();
			}

			base.DataReader = base.ExecuteReader(behavior);
			reader = (SQLDataReader)base.DataReader;
			return reader;
		}

		public IAsyncResult BeginExecuteReader(CommandBehavior behavior)
		{
			return BeginExecuteReader(null, null, behavior);
		}

		public IAsyncResult BeginExecuteReader()
		{
			return BeginExecuteReader(null, null, CommandBehavior.Default);
		}

		public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state)
		{
			return BeginExecuteReader(callback, state, CommandBehavior.Default);
		}

		public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior)
		{
			lock (SyncObject)
			{
        if (_pendingAsyncRequest)
        {
          throw ADOExceptionHandler.Handle(500,
          MessageFormatter.format("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
        }
				_pendingAsyncRequest = true;
			}

			// Binds to the public ExecuteReader(CommandBehavior) overload, so an earlier open
			// reader is closed here as well.
			_readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
			IAsyncResult iAsyncResult = _readerQueryEvent.BeginInvoke(behavior, callback, state);

			return iAsyncResult;
		}

		public SQLDataReader EndExecuteReader(IAsyncResult asyncResult)
		{
			lock (SyncObject)
			{
				_pendingAsyncRequest = false;
			}
			return _readerQueryEvent.EndInvoke(asyncResult);
		}

		public override void Prepare()
		{
			// Returns silently without an open connection, so callers cannot rely on a statement
			// existing afterwards.
			if (Connection == null || Connection.State != ConnectionState.Open)
				return;

			if (_adoStatement == null)
			{
				_adoStatement = providertdsConnection.createAdoStatement(_commandType, _commandText);
				_adoStatement.setCommandTimeout(_commandTimeout);
			}
			else if (_commandText != null && !_commandText.Equals(_adoStatement.getAdoParser().getNoParametersText()))
			{
				// CommandText differs from the text the current parser was built for, so the old
				// statement releases its connection and a new one is created with the current
				// timeout.
				_adoStatement.releaseConnection();
				_adoStatement = providertdsConnection.createAdoStatement(_commandType, _commandText);
				_adoStatement.setCommandTimeout(_commandTimeout);
			}
			_adoStatement.setContextVariables(_contextVariables);
			// Context variables are set before prepare so the statement sees them while preparing.
			_adoStatement.prepare();
		}

		public void BuildParameters()
		{
		}

		/// <summary>
		/// Walks the connection's event chain through getNextEvent and collects the lists from
		/// every ProviderTDSWarning node, skipping other event kinds and null lists. Without an
		/// underlying connection object it returns an empty list.
		/// </summary>
		public List<GenericCustomWarning> GetWarnings()
		{
			List<GenericCustomWarning> warnings = new List<GenericCustomWarning>();
			IAdoConnection adoConnection = this.Connection.AdoConnection();
			if (adoConnection != null)
			{
				ProviderTDSEvent currentWarning = adoConnection.getWarnings();
				while (currentWarning != null)
				{
					if (currentWarning is ProviderTDSWarning)
					{
						List<GenericCustomWarning> sourceWarningList = ((ProviderTDSWarning)currentWarning).getWarnings();
						if (sourceWarningList != null)
							warnings.AddRange(sourceWarningList);
					}
					currentWarning = currentWarning.getNextEvent();
				}
			}
			return warnings;
		}

		/// <summary>
		/// Walks the same event chain as GetWarnings and clears the warnings on each
		/// ProviderTDSWarning node, leaving other events untouched.
		/// </summary>
		public void ClearWarnings()
		{
			IAdoConnection adoConnection = this.Connection.AdoConnection();
			if (adoConnection != null)
			{
				ProviderTDSEvent currentWarning = adoConnection.getWarnings();
				while (currentWarning != null)
				{
					if (currentWarning is ProviderTDSWarning)
					{
						((ProviderTDSWarning)currentWarning).clearWarnings();
					}
					currentWarning = currentWarning.getNextEvent();
				}
			}
		}

		private Dictionary<string, AdoParser> _sqlParsers;

		/// <summary>
		/// Builds a parser only on the first request for a given text and returns the cached one
		/// afterwards. The cache is set to null by Close.
		/// </summary>
		internal override AdoParser GetSqlParser(String commandText)
		{
			String key = commandText;
			AdoParser parser;

			// Parsers are cached per command text and compared ordinally, so texts differing
			// only in case get their own parser.
			if (!_sqlParsers.TryGetValue(key, out parser))
			{
				_sqlParsers.Add(key, AdoParser.create(commandText));
				parser = _sqlParsers[key];
			}

			return parser;
		}


		internal override IAdoStatement GetCDataStatement()
		{
			return _adoStatement;
		}

		internal override System.Collections.Hashtable GetContextVariables()
		{
			return _contextVariables;
		}

		internal void FillDeriveParameters()
		{
			string commandText = this.CommandText;
			// A null or empty CommandText is rejected as error 500 before any work is done.
			if (String.IsNullOrEmpty(commandText))
			{
				throw ADOExceptionHandler.Handle(500,
				MessageFormatter.format("{0} property has not been initialized", "CommandText"));
			}
			try
			{
				if (_commandType == (int)CommandType.StoredProcedure)
				{
					// The collection is cleared before the schema query, so a failing query leaves
					// it empty.
					parameters.Clear();
					// The command text is passed as the restriction for the procedure-parameter
					// schema, so CommandText must name the procedure.
					DataTable schema = Connection.GetSchema(SchemaTables.PROCEDURE_PARAMETERS, new string[] { commandText });

					foreach (DataRow restriction in schema.Rows)
					{
						string name = restriction["PARAMETER_NAME"] as string;

						DbType dbType = BHelper.toDbType(restriction["PROVIDER_TYPE"] as Type);

						SQLParameter parameter = new SQLParameter(name, dbType);
						string direction = restriction["PARAMETER_MODE"] as string;
						// Defaults to Input. Only OUT and INOUT, matched case-insensitively,
						// change it, so IN, null or any other mode stays Input.
						ParameterDirection paraDirection = ParameterDirection.Input;
						if (direction != null)
						{
							StringComparison stringComparison = StringComparison.InvariantCultureIgnoreCase;
							if (direction.Equals("OUT", stringComparison))
							{
								paraDirection = ParameterDirection.Output;
							}
							else if (direction.Equals("INOUT", stringComparison))
							{
								paraDirection = ParameterDirection.InputOutput;
							}
						}

						parameter.Direction = paraDirection;
						parameters.Add(parameter);
					}
				}
				else if (_commandType == (int)CommandType.Text)
				{
					// Prepare builds or refreshes the statement and its parser. Without an open
					// connection Prepare returns early, and the null checks below then skip
					// filling.
					Prepare();
					parameters.Clear();
					if (_adoStatement != null && _adoStatement.getAdoParser() != null && _adoStatement.getAdoParser().getOutputExpressions() != null)
					{

						ProviderTDSOutputExpressionList outs = _adoStatement.getAdoParser().getOutputExpressions();
						List<ProviderTDSDbParameter> extraParamsList = new List<ProviderTDSDbParameter>();

						SchemaPluging.addExtraParams(outs, extraParamsList);

						foreach (ProviderTDSDbParameter extraParam in extraParamsList)
						{
							// Parameters whose names are already present are skipped, so repeated
							// output expressions add one parameter each.
							if (!parameters.Contains(extraParam.getName()))
							{
								SQLParameter parameter = new SQLParameter(extraParam.getName(), extraParam.getSimpleDatatype(), BHelper.toDbTypeFromProvider(extraParam.getProviderType()));
								parameters.Add(parameter);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Every failure here is routed through the provider's exception handler.
				throw ADOExceptionHandler.Handle(e);
			}
		}

		#region Utility methods

		/// <summary>
		/// Converts the current parameters into the cached provider collection and returns that
		/// same instance on every call. A slot's contents are overwritten by the next call.
		/// </summary>
		internal override ProviderParameterCollection DeriveParameters()
    {
      ProviderParameterCollection pc = _parameterCache;
      ProviderTDSOutputExpressions outputExpressions;

      SQLParameterCollection parameterMetadata = Parameters;

      // In positional mode, when the statement exposes output expressions and the first
      // parameter's original name is "?", parameters are reordered to match the expressions. Each
      // expression takes the first parameter whose original name, compared from index 1, matches
      // the expression name, compared from index 0. Expressions with no match are dropped, and a
      // parameter matched by several expressions is added several times.
      if ((_adoStatement is IStatementInteractionContext2) && Parameters.Count > 0 && StringUtils.equals(Parameters[0].GetOriginalName(), "?", false))
      {
        outputExpressions = ((IStatementInteractionContext2)_adoStatement).getOutputExpressions();
        int count = outputExpressions.getList().getCount();
        int[] indexes = new int[count];
        for (int i = 0; i < count; i++)
        {
          ProviderTDSOutputExpression expression = outputExpressions.getParameter(i);
          indexes[i] = -1;
          for (int j = 0; j < Parameters.Count; j++)
          {
            SQLParameter parameter = Parameters[j];
            if (StringUtils.equalsIgnoreCase(parameter.GetOriginalName(), 1, expression.getName(), 0))
            {
              indexes[i] = j;
              break;
            }
          }
        }
        parameterMetadata = new SQLParameterCollection();
        for (int i = 0; i < count; i++)
        {
          if (indexes[i] >= 0)
          {
            parameterMetadata.Add(Parameters[indexes[i]]);
          }
        }
      }

      // One slot per parameter at first, minus one for each ReturnValue parameter. Such parameters
      // also do not advance inputCount. Example: three parameters with one ReturnValue give a
      // count of 2, and the other two fill slots 0 and 1 in order.
      pc.setParameterCount(parameterMetadata.Count);
      int inputCount = 0;

      foreach (SQLParameter sqlParameter in parameterMetadata)
      {
        if (System.Data.ParameterDirection.ReturnValue == sqlParameter.Direction)
        {
          pc.setParameterCount(pc.get_Count() - 1);
          continue;
        }
        // Input maps to 0, Output to 1 and InputOutput to 2. ReturnValue was already skipped, so
        // the default of 1 applies only to values outside these cases.
        int direction = 1;
        switch (sqlParameter.Direction)
        {
          case ParameterDirection.Input:
            direction = 0;
            break;
          case ParameterDirection.Output:
            direction = 1;
            break;
          case ParameterDirection.InputOutput:
            direction = 2;
            break;
        }
        
        Object value = sqlParameter.Value;
        // With DatetimeAsUTC set, any value whose Kind is not Utc is converted to UTC, and
        // Unspecified is treated as local by ToUniversalTime. Without that setting, UTC values
        // become local. With no connection, the value is left unchanged.
        if (sqlParameter.Value is DateTime)
        {
          DateTime time = (DateTime)sqlParameter.Value;
          if (this.Connection != null)
          {
            bool datetimeAsUtc = this.Connection.AdoConnection().adoConnectionSettings.DatetimeAsUTC == true;
            if (datetimeAsUtc && time.Kind != DateTimeKind.Utc)
            {
              time = time.ToUniversalTime();
            }
            else if (!datetimeAsUtc && time.Kind == DateTimeKind.Utc)
            {
              time = time.ToLocalTime();
            }
          }
          value = new CHMDateTime(time);
        }
        else if (sqlParameter.Value is TimeSpan)
        {
          if (GetUseRSBTime())
          {
            TimeSpan span = (TimeSpan)sqlParameter.Value;
            // The sub-second part is taken in 100 ns ticks and multiplied by 100, which gives
            // nanoseconds. For example, 0.5 s is 5,000,000 ticks, which becomes 500,000,000. Hours
            // is the 0–23 component, so whole days in the span are not passed.
            value = Time.transform(span.Hours, span.Minutes, span.Seconds, ((int)(span.Ticks % TimeSpan.TicksPerSecond)) * 100);
          }
          else
          {
            TimeSpan span = (TimeSpan)sqlParameter.Value;
            // The span is shifted onto the minimum date and sent as a date-time of type 2.
            DateTime time = new DateTime(span.Ticks + MinDateTimeHelper.MinDateTimeTicks);
            value = new CHMDateTime(time);
            ((CHMDateTime)value).setType(2);
          }
        }
        else if (sqlParameter.Value == DBNull.Value)
        {
          // DBNull becomes a null value, which later selects the null branch of the type choice.
          value = null;
        }
        else if (sqlParameter.Value is byte[])
        {
          byte[] data = (byte[])sqlParameter.Value;
          value = new CHMBLOOB(data);
        }
        else if (sqlParameter.Value is Stream)
        {
          Stream stream = (Stream)sqlParameter.Value;
          value = (StreamBlob)stream;
        }

        // An explicit DbType of DateTime, Date or Time sets the value's type to 0, 1 or 2. With
        // any other DbType the type set earlier is kept.
        if (value is CHMDateTime)
        {
          if (DbType.DateTime == sqlParameter.DbType)
          {
            ((CHMDateTime)value).setType(0);
          }
          else if (DbType.Date == sqlParameter.DbType)
          {
            ((CHMDateTime)value).setType(1);
          }
          else if (DbType.Time == sqlParameter.DbType)
          {
            ((CHMDateTime)value).setType(2);
          }
        }
				
        // When the value is null and no DbType was set, this default is sent. Streams are sent as
        // type 1. Otherwise the DbType is used, or the value's runtime type is mapped when the
        // DbType is Object.
        int staticType = 13;
        if (value != null)
        {
          if (value is StreamBlob)
          {
            staticType = 1;
          }
          else
          {
            staticType = (int)(sqlParameter.DbType == DbType.Object ? BHelper.toDbType(value.GetType()) : sqlParameter.DbType);
          }
        }
        else if (sqlParameter.IsDbTypeSet())
        {
          staticType = (int)sqlParameter.DbType;
        }

        ProviderTDSDbParameter sqlParameterEx = pc.get(inputCount);
        // The first execution creates the slot. Later executions reuse and overwrite it, which
        // keeps the cache's length and order stable.
        if (sqlParameterEx == null)
        {
          if (value is StreamBlob)
          {
            sqlParameterEx = new ProviderTDSDbParameter(sqlParameter.GetName(), staticType, direction, (StreamBlob)value, sqlParameter.Size);
          }
          else
          {
            sqlParameterEx = new ProviderTDSDbParameter(sqlParameter.GetName(), staticType, direction, value);
          }

          pc.set(inputCount, sqlParameterEx);
        }
        else
        {
          sqlParameterEx = pc.get(inputCount);
          sqlParameterEx.setName(sqlParameter.GetName());
          sqlParameterEx.setDBType(staticType);
          sqlParameterEx.setDirection(direction);
          if (value is StreamBlob)
          {
            sqlParameterEx.setValue((StreamBlob)value, sqlParameter.Size);
          }
          else
          {
            sqlParameterEx.setValue(value);
          }
        }
        // Read from the connection for every parameter on every call.
        sqlParameterEx.setSkipEncoding(Connection.AdoConnection().getSkipEncoding());
        inputCount++;
      }
      
      return _parameterCache;
		}
		#endregion
		#region IDbCommand members

		object ICloneable.Clone()
		{
			// Goes through the copy constructor, so the clone gets cloned parameters and a fresh
			// statement.
			object result = new SQLCommand(this);

			return result;
		}
		#endregion
		#endregion
		#region Object methods

		protected override void Close()
		{
			// Held while the statement and caches are cleared, so no other code locking this
			// command sees a half-cleared state.
			lock (this)
			{
				if (_adoStatement != null)
				{
					try
					{
						// Errors from releasing are swallowed, so the remaining cleanup and
						// base.Close still run.
						_adoStatement.releaseConnection();
					}
					catch
					{ }
					_adoStatement = null;
				}
				_sqlParsers = null;
				// After this, Parameters returns null, and OnSPOutputResultFetched checks for
				// that.
				parameters = null;
				_parameterCache = null;
			}
			base.Close();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Checks that the connection is present, creates the data engine statement and opens the connection when required.
		/// </summary>
		private void VerifyConnectionPresentAndOpen()
		{
			// Every execution path calls this first, so a command without a Connection fails with
			// error 240.
			if (Connection == null)
			{
        throw ADOExceptionHandler.Handle(240);
			}

			IAdoConnection adoConnection = Connection.AdoConnection();
			IAdoAdapter adapter;
			// When the real connection is missing or closed, the shared static connection and its
			// adapter are used to create the statement.
			if (adoConnection == null || !adoConnection.isOpen())
			{
				adoConnection = DEFAULT_CONNECTION;
				adapter = adoConnection.getAdapter();
			}
			else
			{
				adapter = Connection.GetAdapter();
			}

			if (_adoStatement == null)
			{
				_adoStatement = adapter.createAdoStatement(adoConnection, _commandType, _commandText);
				_adoStatement.setCommandTimeout(_commandTimeout);
			}
			else if (_commandText != null && !_commandText.Equals(_adoStatement.getAdoParser().getNoParametersText()))
			{
				// CommandText changed since the statement was built, so the statement is replaced
				// just as in Prepare.
				_adoStatement.releaseConnection();
				_adoStatement = adapter.createAdoStatement(adoConnection, _commandType, _commandText);
				_adoStatement.setCommandTimeout(_commandTimeout);
			}
			else
			{
				// Same text, so the statement is kept and only rebound when the connection it
				// holds differs from the one chosen above.
				if (_adoStatement.getAdoConnection() != adoConnection)
				{
					_adoStatement.setAdoConnection(adoConnection);
				}
			}
			_adoStatement.setContextVariables(_contextVariables);

			// The statement's open level decides how the connection is brought up and whether the
			// opened event is raised.
			int adoLevel = _adoStatement.getConnectionOpenLevel();

			// Only when the chosen connection is closed, as in the fallback case: bit 0x02 selects
			// a full Open, otherwise Initialize runs. The statement is then rebound to the real
			// connection and reinitialized.
			if (!adoConnection.isOpen())
			{
				if ((adoLevel & 0x02) > 0)
				{
					Connection.Open();
				}
				else
				{
					Connection.Initialize();
				}
				_adoStatement.setAdoConnection(Connection.AdoConnection());
				_adoStatement.setAdoSource(_adoStatement.getAdoConnection());
				_adoStatement.setTargetDescriptionFromCache(_adoStatement.getAdoSource());
				_adoStatement.internalInitialize();
			}

			// Raised whenever bit 0x04 is set, whether or not the connection was opened just now.
			if ((adoLevel & 0x04) > 0)
			{
				Connection.connectionEventOpened();
			}
		}

		/// <summary>
		/// Attached only for CommandBehavior.CloseConnection. When the reader closes, the
		/// statement's connection is released and the SQLConnection is closed.
		/// </summary>
		private void OnDataReaderClosed(object sender, EventArgs e)
		{
			if (_adoStatement != null)
			{
				_adoStatement.releaseConnection();
			}

			if (Connection != null)
			{
				Connection.Close();
			}
		}

		/// <summary>
		/// The sender must be an update-count result. Output and InputOutput parameters are read by
		/// name, ReturnValue parameters get the return value, and a value that is itself a result
		/// set is wrapped in a primed SQLDataReader named after the parameter.
		/// </summary>
		private void OnSPOutputResultFetched(object sender, EventArgs e)
		{
			IProviderTDSUpdateCount rb = (IProviderTDSUpdateCount)sender;
			// Parameters is null after Close, and in that case nothing is copied back.
			if (this.parameters != null)
			{
				foreach (object item in this.parameters)
				{
					SQLParameter sqlParameter = (SQLParameter)item;
					// Errors are caught per parameter, so one failed read leaves that parameter
					// unchanged and the others are still filled.
					try
					{
						if (sqlParameter.Direction == ParameterDirection.Output || sqlParameter.Direction == ParameterDirection.InputOutput)
						{
							sqlParameter.Value = rb.getSPOutpuValue(sqlParameter.GetName(), (int)sqlParameter.DbType);
						}
						if (sqlParameter.Direction == ParameterDirection.ReturnValue)
						{
							sqlParameter.Value = rb.getSPReturnValue((int)sqlParameter.DbType);
						}
						if (sqlParameter.Value is IProviderTDSResultSet)
						{
							SQLDataReader reader = new SQLDataReader((IProviderTDSResultSet)sqlParameter.Value, sqlParameter.GetName(), BHelper.toAdoConstant(CommandBehavior.Default));
							reader.readNextRow();
							sqlParameter.Value = reader;
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		#endregion

		private bool GetUseRSBTime()
		{
			// Without a connection, TimeSpan values use the date-time conversion path in
			// DeriveParameters.
			if (Connection == null)
			{
				return false;
			}
			return Connection.AdoConnection().getSetting(SettingKey.UseRSBTime, false);
		}
  }
}
