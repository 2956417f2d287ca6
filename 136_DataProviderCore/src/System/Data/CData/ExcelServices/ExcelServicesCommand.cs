/*
 * Implements an ADO.NET command that keeps command text, type, timeout, transaction, parameters
 * and context variables, and turns them into a provider statement. The statement is created lazily
 * and is replaced whenever the command text no longer matches it. Every execute path first runs
 * VerifyConnectionPresentAndOpen, which builds or rebinds the statement and opens or initializes
 * the connection. It then runs the statement with the ParameterSet built by DeriveParameters, and
 * OnSPOutputResultFetched copies output and return values back into the parameters. A flag guarded
 * by SyncObject allows one pending Begin call at a time across both the non-query and the reader
 * forms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using DataProviderCore;



namespace System.Data.CData.ExcelServices {
[System.ComponentModel.Designer("System.Data.CData.ExcelServices.ExcelServicesCommandDesigner, System.Data.CData.ExcelServices.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
public class ExcelServicesCommand : DataCommandBase, IDbCommand, IDisposable, ICloneable
{
    
/// <summary>
/// The getter always returns the same fixed description string, and the setter discards whatever is
/// assigned.
/// </summary>
[ParenthesizePropertyName(true), Description("Information about the component. Click to visit the product web page."), DefaultValue("CData ODBC Driver for Microsoft SharePoint Excel 2024 - www.driver-vendor.example"), Editor(typeof(AboutExcelServicesConnectionTypeEditor), typeof(UITypeEditor))]
public string About {
  get {
  string version = "CData ADO.NET Provider for Microsoft SharePoint Excel 2024 [Build 9175]";
  return version;
}
set {}
}

public ExcelServicesCommand() : this(null, (ExcelServicesConnection)null)
{
}

public ExcelServicesCommand(string commandText) : this(commandText, (ExcelServicesConnection)null)
{
}

/// <summary>
/// Copies every setting, and adds each parameter through its Clone result rather than the source's
/// parameter objects. Connection and transaction are shared by reference. The new command starts
/// with no statement, an empty parser cache, an empty parameter cache and no context variables.
/// </summary>
public ExcelServicesCommand(ExcelServicesCommand cmd) : this(cmd.CommandText, cmd.Connection)
{
	CommandTimeout = cmd.CommandTimeout;
	CommandType = cmd.CommandType;
	DesignTimeVisible = cmd.DesignTimeVisible;
	Transaction = cmd.Transaction;
	UpdatedRowSource = cmd.UpdatedRowSource;
	foreach (ExcelServicesParameter p in cmd.Parameters)
	{
		Parameters.Add((ExcelServicesParameter)p.Clone()); 
	}
}

public ExcelServicesCommand(string commandText, ExcelServicesConnection connection) : 
		this(commandText, connection, (ExcelServicesTransaction)null)
{
}

/// <summary>
/// Reported through UpdatedRowSource; nothing else in this class reads it.
/// </summary>
internal UpdateRowSource updatedRowSource = UpdateRowSource.None;

private ExcelServicesTransaction transaction = null;

private ExcelServicesParameterCollection parameters = new ExcelServicesParameterCollection();

private ExcelServicesConnection providerexcelservicesConnection;

/// <summary>
/// Created by Prepare or VerifyConnectionPresentAndOpen, recreated when CommandText changes, and
/// released and set to null by Close.
/// </summary>
private ProviderStatement _adoStatement;

private bool _designTimeVisible = true;
private string _commandText = "";
private int _commandTimeout = 0;
private int _commandType = (int)CommandType.Text;

/// <summary>
/// Guards _pendingAsyncRequest, so two concurrent Begin calls cannot both see the flag clear.
/// </summary>
private object SyncObject = new object();
private bool _pendingAsyncRequest = false;

/// <summary>
/// The delegates are kept in fields so that the End methods can call EndInvoke on the same instance
/// the matching Begin call started. A newer Begin call overwrites them.
/// </summary>
private delegate int NonQueryEventHandler(CommandBehavior behavior);
private NonQueryEventHandler _nonQueryEvent;
private delegate ExcelServicesDataReader ReaderQueryEventHandler(CommandBehavior behavior);
private ReaderQueryEventHandler _readerQueryEvent;

/// <summary>
/// Reused across executions: DeriveParameters resizes it and updates its entries in place rather
/// than allocating new ones.
/// </summary>
private ParameterSet _parameterCache = new ParameterSet();
private Dictionary<string,SqlParser> _sqlParsers;
/// <summary>
/// Keys are lower-cased by SetContextVariable; the map is handed to the statement on each Prepare
/// and each verify.
/// </summary>
private ContextVariableMap<string, string> _contextVariables = new ContextVariableMap<string, string>();

public ExcelServicesCommand(string commandText, ExcelServicesConnection connection, 
			ExcelServicesTransaction transaction)
{
	// The ordinal comparer means "select 1" and "SELECT 1" are parsed and cached separately.
	_sqlParsers = new Dictionary<string,SqlParser>(StringComparer.Ordinal);
	Connection  = connection;
	CommandText = commandText;
	Transaction = transaction;
}

override public string CommandText
{
	get 
	{ 
		string val = _commandText; 
		return val; 
	}	
	set 
	{ 
		_commandText = value;
	}
}

override protected DbConnection DbConnection
{
	get 
	{
		DbConnection connection = providerexcelservicesConnection;
		return connection; 
	}
	set 
	{
		providerexcelservicesConnection = (ExcelServicesConnection)value;
	}
}

public ExcelServicesConnection Connection
{
	get 
	{
		ExcelServicesConnection connection = providerexcelservicesConnection;
		return connection; 
	}
	set 
	{
		providerexcelservicesConnection = value;
	}
}

override public int CommandTimeout
{
	get 
	{ 
		int val = _commandTimeout; 
		return val; 
	}
	set 
	{
		_commandTimeout = value;
		// The timeout is also applied whenever a statement is created; this line pushes a later
		// change onto a statement that already exists.
		if (_adoStatement != null) _adoStatement.C(_commandTimeout);
	}
}

override public CommandType CommandType
{
	get { CommandType val = (CommandType)_commandType; 
		return val; }
	// Kept as an int because the statement factories take the command type as an int.
	set { _commandType = (int)value; }
}

override protected DbParameterCollection DbParameterCollection
{
	get 
	{
		DbParameterCollection parameterCollection = Parameters;
		return parameterCollection; 
	}
}

public ExcelServicesParameterCollection Parameters
{
	get { ExcelServicesParameterCollection val = parameters; 
		return val; }
}

[ DefaultValue(true) ]
[ DesignOnly(true) ]
[ Browsable (false) ]
[ EditorBrowsable(EditorBrowsableState.Never) ]
override public bool DesignTimeVisible
{
	get { bool val = _designTimeVisible; 
		return val; }
	set { _designTimeVisible = value; }
}

override protected DbTransaction DbTransaction
{
	get 
	{
		DbTransaction tx = Transaction;
		return tx; 
	}
	set 
	{
		Transaction = (ExcelServicesTransaction)value;
	}
}

public ExcelServicesTransaction Transaction
{
	get { ExcelServicesTransaction val = transaction; 
		return val; }	
	set { transaction = value; }
}

override public UpdateRowSource UpdatedRowSource
{
	get { UpdateRowSource val = updatedRowSource; 
		return val; }
	set { updatedRowSource = value; }
}

override public void Cancel()
{
	// Does nothing when the command has never been prepared or executed, because no statement
	// exists yet.
	if (_adoStatement != null) _adoStatement.Sv();
}

override protected DbParameter CreateDbParameter()
{
	DbParameter param = new ExcelServicesParameter();
	return param;
}

public ExcelServicesParameter CreateParameter()
{
	ExcelServicesParameter param = new ExcelServicesParameter();
	return param;
}

override public int ExecuteNonQuery()
{
	int rowAffectedCount = ExecuteNonQuery(CommandBehavior.Default);
	return rowAffectedCount;
}

override public object ExecuteScalar()
{
	// Returns column 0 of the first row, or a plain null (not DBNull) when the reader yields no
	// rows. The reader is disposed either way.
	VerifyConnectionPresentAndOpen();
	using (DbDataReader dataReader = ExecuteReader(CommandBehavior.SingleRow))
	{
		if (dataReader.Read())
		{
			object value = dataReader.GetValue(0);
			return value;
		}

		return null;
	}
}

public System.IAsyncResult BeginExecuteNonQuery()
{
	IAsyncResult asyncResult = BeginExecuteNonQuery(CommandBehavior.Default, null, null);
	return asyncResult;
}

public System.IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, Object state)
{
	IAsyncResult asyncResult = BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
	return asyncResult;
}

/// <summary>
/// The flag is cleared before EndInvoke, so a new Begin call is accepted once End has been entered.
/// EndInvoke blocks until the work ends and rethrows any exception it raised.
/// </summary>
public int EndExecuteNonQuery(System.IAsyncResult asyncResult)
{
	lock (SyncObject)
	{
		_pendingAsyncRequest = false;
	}

	int val = _nonQueryEvent.EndInvoke(asyncResult);	
	return val;
}

public void SetContextVariable(string variableName, string variableValue)
{
	// Uses culture-sensitive ToLower, so names differing only in case overwrite one another. A
	// null name throws.
	_contextVariables[variableName.ToLower()] = variableValue;
}

override protected DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
{
	DbDataReader reader = ExecuteDataReader(behavior);
	return reader;
}

private ExcelServicesDataReader ExecuteDataReader(CommandBehavior behavior)
{
	VerifyConnectionPresentAndOpen();

	try
	{
		ExcelServicesDataReader dr = null;
		// The statement receives the converted behavior before it executes, because the reader is
		// built from the same converted value.
		_adoStatement.g(DbTypeConverter.C(behavior));
		// Falls back to SchemaDefaults.J as the result name when the statement's Ox call returns
		// null.
		string resultIdentifier = (_adoStatement.Ox() == null ? SchemaDefaults.J : _adoStatement.Ox().O());
		RawResultReader rsbResult = _adoStatement.lc(DeriveParameters());
		// Only CommandBehavior.CloseConnection subscribes OnDataReaderClosed, so only then does
		// closing the reader also close the statement and the connection. Otherwise the handler is
		// null and the += below adds nothing.
		EventHandler onDataReaderClosed = ((behavior & CommandBehavior.CloseConnection) != 0 ? new EventHandler(this.OnDataReaderClosed) : null);
		dr = new ExcelServicesDataReader(rsbResult, resultIdentifier, DbTypeConverter.C(behavior));
		if (_adoStatement.L() == true) dr.u(1);
		// Lets the reader hand output-parameter results back to OnSPOutputResultFetched as they
		// are fetched.
		dr.e(new EventHandler(this.OnSPOutputResultFetched));
		dr.Closed += onDataReaderClosed;
		dr.P(Connection.Y().Gm());
		dr.O();
		return dr;
	}
	catch (Exception ex)
	{
		// An exception that already wraps a DbException is rethrown unchanged. Any other exception
		// becomes an error with code 500 whose message embeds the original message.
		if (ex.InnerException is DbException) throw;
		throw ErrorMessageCatalog.BuildException(500, ErrorFactory.C("Could not execute the specified command: {0}", ex.Message), ex);
	}
}

/// <summary>
/// Returns the affected-row count read from the result before its outputs are consumed; a null
/// result yields 0. The finally block runs the result and statement cleanup calls even when
/// execution throws.
/// </summary>
private int ExecuteNonQuery(CommandBehavior behavior)
{
	VerifyConnectionPresentAndOpen();
	RawResultReader rsbResult = null;
	try
	{
		_adoStatement.g(DbTypeConverter.C(behavior));
		rsbResult = _adoStatement.lc(DeriveParameters());
		if (rsbResult != null)
		{
			int recordsAffected = rsbResult.Mu();
			// For a multi-result reader, each result set is visited, advancing with vZ, and
			// outputs are copied whenever FG reports them. A single OutputParameterReader is
			// handled once.
			if (rsbResult is MultiResultReader)
			{
				MultiResultReader rs = (MultiResultReader)rsbResult;
				do
				{
					if (rs.FG()==true) OnSPOutputResultFetched(rs, new EventArgs());
				} 
				while (rs.vZ()==true);
			}
			else if (rsbResult is OutputParameterReader)
			{
				OnSPOutputResultFetched(rsbResult, new EventArgs());
			}
			return recordsAffected;
		}
		else return 0;
	}
	catch (Exception e)
	{
		if (e.InnerException is DbException) throw;
		throw ErrorMessageCatalog.BuildException(500, ErrorFactory.C("Could not execute the specified command: {0}", e.Message), e);
	}
	finally
	{
		if (rsbResult != null) 
			rsbResult.MR();
		if(_adoStatement.j() == null)
			_adoStatement.SF();
	}
}

/// <summary>
/// The check and the set happen under one lock, so a second Begin call (non-query or reader) throws
/// until EndExecuteNonQuery or EndExecuteReader clears the flag.
/// </summary>
private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state)
{
	lock (SyncObject)
	{
		if (_pendingAsyncRequest) throw ErrorMessageCatalog.CreateExceptionWithMessage(500, ErrorFactory.C("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
		_pendingAsyncRequest = true;
	}
	
	_nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
	IAsyncResult asyncResult = _nonQueryEvent.BeginInvoke(behavior, callback, state);
	
	return asyncResult;
}

public ExcelServicesDataReader ExecuteReader()
{
	// Any reader from this command that is still open is closed first, so base.reader only ever
	// tracks the newest one.
	if(base.reader != null && !base.reader.IsClosed)
		base.reader.Close(); 
	base.reader = base.ExecuteReader();
	ExcelServicesDataReader returnValue = (ExcelServicesDataReader)base.reader;
	return returnValue;
}

public ExcelServicesDataReader ExecuteReader(CommandBehavior behavior)
{
	if(base.reader != null && !base.reader.IsClosed)
		base.reader.Close(); 
	base.reader = base.ExecuteReader(behavior);
	ExcelServicesDataReader returnValue = (ExcelServicesDataReader)base.reader;
	return returnValue;
}

public IAsyncResult BeginExecuteReader(CommandBehavior behavior)
{
	IAsyncResult asyncResult = BeginExecuteReader(null, null, behavior);
	return asyncResult;
}

public IAsyncResult BeginExecuteReader()
{
	IAsyncResult asyncResult = BeginExecuteReader(null, null, CommandBehavior.Default);
	return asyncResult;
}

public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state)
{
	IAsyncResult asyncResult = BeginExecuteReader(callback, state, CommandBehavior.Default);
	return asyncResult;
}

public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior)
{
	lock (SyncObject)
	{
		if (_pendingAsyncRequest) throw ErrorMessageCatalog.CreateExceptionWithMessage(500, ErrorFactory.C("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
		_pendingAsyncRequest = true;
	}
	
	// Bound to the public ExecuteReader(CommandBehavior) overload, so asynchronous reads also
	// close a previous open reader.
	_readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
	IAsyncResult asyncResult = _readerQueryEvent.BeginInvoke(behavior, callback, state);
	
	return asyncResult;
}

public ExcelServicesDataReader EndExecuteReader(System.IAsyncResult asyncResult)
{
	lock (SyncObject)
	{
		_pendingAsyncRequest = false;
	}

	ExcelServicesDataReader val = _readerQueryEvent.EndInvoke(asyncResult);	
	return val;
}

/// <summary>
/// Unlike the execute paths, a missing or closed connection makes this return silently rather than
/// throw. The statement is created through the connection's D factory, or recreated when the text
/// differs, and then receives the context variables.
/// </summary>
override public void Prepare()
{
	if (Connection == null || Connection.State != ConnectionState.Open) 
	{
		return;
	}

	if (_adoStatement == null)
	{
		_adoStatement = providerexcelservicesConnection.D(_commandType, _commandText);
		_adoStatement.C(_commandTimeout);
	}
	else
	{
		// A null CommandText keeps the existing statement instead of recreating it.
		if (_commandText != null && !_commandText.Equals(_adoStatement.s().A()))
		{
			_adoStatement.SF();
			_adoStatement = providerexcelservicesConnection.D(_commandType, _commandText);
			_adoStatement.C(_commandTimeout);
		}
	}
	_adoStatement.e(_contextVariables);
	_adoStatement.SM();
}

public void BuildParameters()
{
}

/// <summary>
/// Walks the chain that starts at the native connection's vM and follows wb. It collects warnings
/// from each WarningSource link and returns an empty list when there is no native connection.
/// </summary>
public System.Collections.Generic.List<ConnectionWarning2> GetWarnings()
{
	System.Collections.Generic.List<ConnectionWarning2> l = new System.Collections.Generic.List<ConnectionWarning2>();
	ProviderConnectionCore lastNativeCon = Connection.Y();
	if (lastNativeCon != null)
	{
		ConnectionWarning currentConnection = lastNativeCon.vM();
		while (currentConnection != null)
		{
			if (currentConnection is WarningSource)
			{
				System.Collections.Generic.List<ConnectionWarning2> warnings = ((WarningSource)currentConnection).Q();
				if (warnings != null)
				{
					l.AddRange(warnings);
				}
			}
			currentConnection = currentConnection.wb();
		}
	}
	return l;
}

/// <summary>
/// Same chain walk as GetWarnings, calling M on each WarningSource link.
/// </summary>
public void ClearWarnings()
{
	ProviderConnectionCore lastNativeCon = Connection.Y();
	if (lastNativeCon != null)
	{
		ConnectionWarning currentConnection = lastNativeCon.vM();
		while (currentConnection != null)
		{
			if (currentConnection is WarningSource)
			{
				((WarningSource)currentConnection).M();
			}
			currentConnection = currentConnection.wb();
		}
	}
}

/// <summary>
/// Parsers are cached per command text, compared ordinally and case-sensitively.
/// </summary>
internal override SqlParser GetSqlParser(string commandText)
{
	string sql = commandText;
	SqlParser parser;
	// TryGetValue runs first, so Add never sees a duplicate key; each distinct text is parsed only
	// once per command.
	if (_sqlParsers.TryGetValue(sql, out  parser))
	{
		return parser;
	}
	
	_sqlParsers.Add(sql, SqlParser.i(commandText));
	return _sqlParsers[sql];
}

internal override ProviderStatement GetCDataStatement()
{
	ProviderStatement statement = _adoStatement;
	return statement;
}

internal override System.Collections.Hashtable GetContextVariables()
{
	System.Collections.Hashtable variables = _contextVariables;
	return variables;
}

/// <summary>
/// An empty CommandText throws before the try block, so that error is not passed through WrapError.
/// Command types other than StoredProcedure and Text leave the collection untouched.
/// </summary>
internal void FillDeriveParameters()
{
	string sqlText = CommandText;
	if (string.IsNullOrEmpty(sqlText))
		throw ErrorMessageCatalog.CreateExceptionWithMessage(500, ErrorFactory.C("{0} property has not been initialized", "CommandText"));
	
	try
	{
		if (_commandType == (int)CommandType.StoredProcedure)
		{
			// Stored procedures: the collection is rebuilt from the schema rows for the procedure
			// name.
			parameters.Clear();
			DataTable dataTable = Connection.GetSchema(SchemaNames.n, new string[] { sqlText });
			foreach (DataRow row in dataTable.Rows)
			{
				string paramNameVal = row["PARAMETER_NAME"] as string;
				DbType dataTypeVal = DbTypeConverter.m(row["PROVIDER_TYPE"] as Type);
				ExcelServicesParameter parameter = new ExcelServicesParameter(paramNameVal, dataTypeVal);
				
				string parameterMode = row["PARAMETER_MODE"] as string;
				ParameterDirection direction = ParameterDirection.Input;
				// The match ignores case, and any mode other than OUT or INOUT, including a
				// missing one, becomes Input.
				if (parameterMode != null)
				{
					StringComparison comparisonType = StringComparison.InvariantCultureIgnoreCase;
					
					if (parameterMode.Equals("OUT", comparisonType))
					{
						direction = ParameterDirection.Output;
					}
					else if (parameterMode.Equals("INOUT", comparisonType))
					{
						direction = ParameterDirection.InputOutput;
					}
				}
				parameter.Direction = direction;
				parameters.Add(parameter);
			}
		}
		else if (_commandType == (int)CommandType.Text)
		{
			// Text commands: if Prepare returns early and no statement exists, the collection ends
			// up empty.
			Prepare();
			parameters.Clear();
			if (_adoStatement != null && _adoStatement.s() != null && _adoStatement.s().s() != null)
			{
				ProcedureMetadata statement = _adoStatement.s().s();
				System.Collections.Generic.List<ParameterMetadata> paramsList = new System.Collections.Generic.List<ParameterMetadata>();
				ProcedureParameterReader.k(statement, paramsList);
				foreach (ParameterMetadata paramSchema in paramsList)
				{
					// Skips names already added, so a parameter used twice in the SQL yields one
					// entry.
					if (!parameters.Contains(paramSchema.C()))
					{
						ExcelServicesParameter parameter = new ExcelServicesParameter(paramSchema.C(), paramSchema.O(), DbTypeConverter.mm(paramSchema.B()));
						parameters.Add(parameter); 
					}
				}
			}
		}
	}
	catch (Exception e)
	{
		throw ErrorMessageCatalog.WrapError(e);
	}
}

/// <summary>
/// Converts the active parameters into the cached ParameterSet, one entry per ordinal, holding the
/// name, direction code, type code and converted value.
/// </summary>
internal override ParameterSet DeriveParameters()
{
	ParameterSet parameterSchema = _parameterCache;
	ExcelServicesParameterCollection activeParameters = Parameters;
	
	// Positional mode: used when the statement is a ParameterizedStatement and StringUtil.ER
	// matches the first parameter's name against "?".
	if (_adoStatement is ParameterizedStatement && Parameters.Count > 0 && StringUtil.ER(Parameters[0].GetParamName(), "?", false))
	{
		ResultSetDescriptor definition = ((ParameterizedStatement)_adoStatement).O();
		int count = definition.H().lF();
		int[] mappings = new int[count];

		// For each declared parameter i, records the index of the first user parameter that
		// StringUtil.t matches, or -1. Example: declared [p2, p1] with user parameters [p1, p2]
		// gives mappings [1, 0], and the remapped order is [p2, p1].
		for (int i = 0; i < count; i++)
		{
			ParameterDescriptor dataColumn = ((TypedList<ParameterDescriptor>)definition).B(i);
			mappings[i] = -1;
			
			for (int j = 0; j < Parameters.Count; j++)
			{
				ExcelServicesParameter parameter = Parameters[j];
				if (StringUtil.t(parameter.GetParamName(), 1, dataColumn.e(), 0))
				{
					mappings[i] = j;
					break;
				}				
			}
		}
		
		// Declared parameters with no match, and user parameters matched by none, are left out of
		// the remapped collection.
		ExcelServicesParameterCollection remappings = new ExcelServicesParameterCollection();

		for (int i = 0; i < count; i++)
		{
			if (mappings[i] >= 0)
			{
				remappings.Add(Parameters[mappings[i]]);
			}
		}
		
		activeParameters = remappings;
	}

	parameterSchema.B(activeParameters.Count);

	int ordinal = 0;
	foreach (ExcelServicesParameter parameter in activeParameters)
	{
		object parameterValue;
		int parameterDirection;

		// Return-value parameters are not sent: the set shrinks by one and the ordinal is not
		// advanced. Example: [ReturnValue, x] sizes the set to 2, then to 1, and x lands at
		// ordinal 0.
		if (parameter.Direction == ParameterDirection.ReturnValue)
		{
			parameterSchema.B(parameterSchema.Count - 1);
			continue;
		}

		switch (parameter.Direction)
		{
			// Input maps to 0, Output to 1 and InputOutput to 2.
			case ParameterDirection.Input: parameterDirection = 0; break;
			case ParameterDirection.Output: parameterDirection = 1; break;
			case ParameterDirection.InputOutput: parameterDirection = 2; break;
			default: parameterDirection = 1; break;
		}

		if (parameter.Value is DateTime)
		{
			DateTime dateTimeValue = (DateTime)parameter.Value;
			
			if (Connection != null)
			{
				ProviderConnectionCore nativeConnection = Connection.Y();
				// When the connection flag is set, any non-UTC value is converted to UTC;
				// ToUniversalTime treats an Unspecified value as local. When the flag is clear,
				// UTC values are converted to local time.
				bool useLocalTime = nativeConnection.bna.bov;
				if (useLocalTime && dateTimeValue.Kind != DateTimeKind.Utc) dateTimeValue = dateTimeValue.ToUniversalTime();
				else if (!useLocalTime && dateTimeValue.Kind == DateTimeKind.Utc) dateTimeValue = dateTimeValue.ToLocalTime();
			}

			parameterValue = new DateTimeValue(dateTimeValue);
		}
		else if (parameter.Value is TimeSpan)
		{
			// Days are dropped: only Hours, Minutes, Seconds and the sub-second ticks are passed.
			// Ticks are 100 ns each, so multiplying by 100 gives nanoseconds; 1.5 s leaves
			// 5,000,000 ticks, which becomes 500,000,000.
			if (GetUseRSBTime())
			{
				TimeSpan timeValue = (TimeSpan)parameter.Value;
				parameterValue = TimeValueFactory.S(timeValue.Hours, timeValue.Minutes, timeValue.Seconds, (int)(timeValue.Ticks % TimeSpan.TicksPerSecond) * 100);
			}
			else
			{
				TimeSpan todValue = (TimeSpan)parameter.Value;
				// Without the option, the TimeSpan's ticks are added to TimeConstants.R to form a
				// DateTime, which is flagged with QE(2).
				DateTime todDateTimeValue = new DateTime(todValue.Ticks + TimeConstants.R);
				parameterValue = new DateTimeValue(todDateTimeValue);
				((DateTimeValue)parameterValue).QE(2);
			}
		}
		else if (parameter.Value == DBNull.Value)
		{
			// DBNull becomes null, so the type code below stays 13 unless the parameter's value
			// was set explicitly.
			parameterValue = null;
		}
		else if (parameter.Value is byte[])
		{
			byte[] bytesValue = (byte[])parameter.Value;
			parameterValue = new BinaryValue(bytesValue);
		}
		else if (parameter.Value is Stream)
		{
			Stream streamValue = (Stream)parameter.Value;
			parameterValue = (StreamValue)streamValue;
		}
		else
		{
			parameterValue = parameter.Value;
		}

		// An explicit DbType of DateTime, Date or Time overrides the earlier QE flag. For example,
		// a TimeSpan sent with DbType.DateTime ends with QE(0).
		if (parameterValue is DateTimeValue)
		{
			if (DbType.DateTime == parameter.DbType)
			{
				((DateTimeValue)parameterValue).QE(0);
			}
			else if (DbType.Date == parameter.DbType)
			{
				((DateTimeValue)parameterValue).QE(1);
			}
			else if (DbType.Time == parameter.DbType)
			{
				((DateTimeValue)parameterValue).QE(2);
			}
		}

		// Type code: 13 for a null value without an explicitly set value, 1 for streams, and the
		// parameter's own DbType otherwise. DbType.Object is replaced by a type inferred from the
		// value's runtime type.
		int dbType = 13;
		if (parameterValue != null)
		{
			if (parameterValue is StreamValue)
			{
				dbType = 1;
			}
			else
			{
				dbType = (int)(parameter.DbType == DbType.Object ? DbTypeConverter.m(parameterValue.GetType()) : parameter.DbType);
			}
		}
		else
		{
			if (parameter.GetValueSetFlag())
			{
				dbType = (int)parameter.DbType;
			}
		}

		// Slots already filled from an earlier call are updated in place; empty slots get new
		// metadata, which is stored back into the set.
		ParameterMetadata columnSchema = parameterSchema.L(ordinal);

		if (columnSchema == null)
		{
			if (parameterValue is StreamValue)
			{
				columnSchema = new ParameterMetadata(parameter.GetUnprefixedName(), dbType, parameterDirection, (StreamValue)parameterValue, parameter.Size);
			}
			else
			{
				columnSchema = new ParameterMetadata(parameter.GetUnprefixedName(), dbType, parameterDirection, parameterValue);
			}
			parameterSchema.L(ordinal, columnSchema);
		}
		else
		{
			// From the cache
			columnSchema = parameterSchema.L(ordinal);
			columnSchema.i(parameter.GetUnprefixedName());
			columnSchema.P(dbType);
			columnSchema.L(parameterDirection);
			if (parameterValue is StreamValue)
			{
				columnSchema.q((StreamValue)parameterValue, parameter.Size);
			}
			else
			{
				columnSchema.U(parameterValue);
			}
		}
		columnSchema.s(Connection.Y().vJ());
		ordinal++;
	}

	return parameterSchema;
}

/// <summary>
/// Clones through the copy constructor, so the copy's parameters are Clone results and the copy
/// gets no statement.
/// </summary>
object ICloneable.Clone()
{
	object cmd = new ExcelServicesCommand(this);
	return cmd;
}

/// <summary>
/// Errors from the statement cleanup are ignored, so the fields are still cleared and base.Close
/// still runs.
/// </summary>
override protected void Close()
{
	lock(this)
	{
		if (_adoStatement != null)
		{
			try
			{
				_adoStatement.SF();
			}
			catch
			{
			}
			_adoStatement = null;
		}
		
		_sqlParsers = null;
		parameters = null;
		_parameterCache = null;
	}
	base.Close();
}

// private methods

private void VerifyConnectionPresentAndOpen()
{
	// Precondition for every execute path: throws error 240 without a Connection, and leaves
	// _adoStatement created and bound to a native connection.
	StatementFactory nativeCmdText;
	ProviderConnectionCore _nativeConnection;
	
	if (Connection == null)
	{
		throw ErrorMessageCatalog.CreateException(240);
	}

	_nativeConnection = Connection.Y();

	// With no native connection, or when its i() check fails, the shared DEFAULT_CONNECTION and
	// its vI factory are used instead of the connection's own t() factory.
	if (_nativeConnection == null || !_nativeConnection.i())
	{
		_nativeConnection = DEFAULT_CONNECTION;
		nativeCmdText = _nativeConnection.vI();
	}
	else
	{
		nativeCmdText = Connection.t();
	}

	if (_adoStatement == null)
	{
		_adoStatement = nativeCmdText.nI(_nativeConnection, _commandType, _commandText);
		_adoStatement.C(_commandTimeout);
	}
	else
	{
		if (_commandText != null && !_commandText.Equals(_adoStatement.s().A()))
		{
			_adoStatement.SF();
			_adoStatement = nativeCmdText.nI(_nativeConnection, _commandType, _commandText);
			_adoStatement.C(_commandTimeout);
		}
		else
		{
			// For unchanged text, the existing statement is only rebound when it points at a
			// different native connection object.
			if (!ReferenceEquals(_adoStatement.y(), _nativeConnection)) _adoStatement.m(_nativeConnection);
		}
	}
	_adoStatement.e(_contextVariables);
	
	// The bits returned by Sb decide what happens next: bit 2 selects Open over Initialize, and
	// bit 4 triggers license validation.
	int connectionState = _adoStatement.Sb();
	if (!_nativeConnection.i())
	{
		if ((connectionState & 2) > 0)
		{
			Connection.Open();
		}
		else
		{
			Connection.Initialize();
		}
		// After opening or initializing, the statement is rebound to the connection's new native
		// connection, and the follow-up calls run on that binding.
		_adoStatement.m(Connection.Y());
		_adoStatement.ld(_adoStatement.s());
		_adoStatement.L(_adoStatement.k());
		_adoStatement.SI();
	}
	if ((connectionState & 4) > 0)
	{
		Connection.ValidateLicense();
	}
}

// internal event

private void OnDataReaderClosed(object sender, EventArgs e)
{
	// close cdata connection
	if (_adoStatement != null)
		_adoStatement.SF();

	// close ado connection
	if (Connection != null)
		Connection.Close();
}

/// <summary>
/// The sender must be an OutputParameterReader; that cast is outside the per-parameter try, so a
/// different sender throws. Failures on single parameters are swallowed, so the remaining
/// parameters are still filled.
/// </summary>
private void OnSPOutputResultFetched(object sender, EventArgs e)
{
	OutputParameterReader statement = (OutputParameterReader)sender;
	if (parameters != null)
	{
		foreach (ExcelServicesParameter parameter in parameters)
		{
			try
			{
				if (parameter.Direction == ParameterDirection.Output ||
					parameter.Direction == ParameterDirection.InputOutput)
				{
					parameter.Value = statement.nI(parameter.GetUnprefixedName(), (int)parameter.DbType);
				}
				if (parameter.Direction == ParameterDirection.ReturnValue)
				{
					parameter.Value = statement.vY((int)parameter.DbType);
				}
				// Any parameter whose value is a nested RawResultReader, whatever its direction,
				// is replaced by a data reader over that result, named after the parameter.
				if (parameter.Value is RawResultReader)
				{
					RawResultReader childResult = (RawResultReader)parameter.Value;
					ExcelServicesDataReader childDataReader = new ExcelServicesDataReader(childResult, parameter.GetUnprefixedName(), DbTypeConverter.C(CommandBehavior.Default)); 
					childDataReader.O();
					parameter.Value = childDataReader;
				}
			}
			catch (Exception)
			{
			}
		}
	}
}

/// <summary>
/// False without a Connection; otherwise reads the UseRSBTime option, defaulting to false.
/// </summary>
private bool GetUseRSBTime()
{
	bool useRSBTime;
	
	if (Connection == null)
		useRSBTime = false;
	else
		useRSBTime = Connection.Y().nM(ConnectionOption.UseRSBTime, false);
	
	return useRSBTime;
}

/// <summary>
/// One instance shared by all commands; VerifyConnectionPresentAndOpen falls back to it when no
/// usable native connection exists.
/// </summary>
private static DataConnectionImpl DEFAULT_CONNECTION = new DataConnectionImpl(DriverSettings.EditionName);
}
}
