/*
 * Implements an ADO.NET command that holds command text, command type, timeout, parameters and
 * context variables, and runs them through a statement object it creates lazily from the
 * connection's provider. Each execute path first calls VerifyConnectionPresentAndOpen, which
 * creates, replaces or rebinds that statement and may open or initialize the connection.
 * DeriveParameters then turns the public parameter list into a reused parameter cache that is
 * handed to the statement. Results come back as a RESTDataReader or as a row count, and output,
 * in-out and return-value parameters are filled from the result through OnSPOutputResultFetched.
 * The Begin/End pairs run the same synchronous methods through delegates, and a shared flag allows
 * only one pending request per command.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Data;
using System.Data.Common;
namespace System.Data.CData.REST
{
	[Designer("System.Data.CData.REST.RESTCommandDesigner, System.Data.CData.REST.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	public class RESTCommand : EvdeFen.Data.gB, IDbCommand, IDisposable, ICloneable
	{
		/// <summary>
		/// Backing store for both Connection and the DbConnection override, so setting either one
		/// changes what the other returns.
		/// </summary>
		private RESTConnection providerrestConnection = null;
		/// <summary>
		/// The getter always returns a fixed build string and the setter discards its value, so
		/// assignments made here have no effect.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("CData ODBC Driver for REST 2024 - www.vendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(System.Data.CData.REST.AboutRESTConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About
		{
			get
			{
				return "CData ADO.NET Provider for REST 2024 [Build 9175]";
			}
			set
			{
			}
		}
		/// <summary>
		/// Every constructor chains down to the three-argument one, which assigns connection, text
		/// and transaction through their property setters.
		/// </summary>
		public RESTCommand()
			: this((string)null, (RESTConnection)null)
		{
		}
		public RESTCommand(string commandText)
			: this(commandText, (RESTConnection)null)
		{
		}
		/// <summary>
		/// Copy constructor used by ICloneable.Clone. It copies each settable property and adds
		/// each parameter's Clone() result to the new command's own collection. The statement,
		/// parser cache, parameter cache and context variables start fresh, so the copy builds its
		/// own on first execution.
		/// </summary>
		public RESTCommand(RESTCommand cmd) : this(cmd.CommandText, cmd.Connection)
		{
			CommandTimeout = cmd.CommandTimeout;
			CommandType = cmd.CommandType;
			DesignTimeVisible = cmd.DesignTimeVisible;
			Transaction = cmd.Transaction;
			UpdatedRowSource = cmd.UpdatedRowSource;
			foreach(RESTParameter parameter in cmd.Parameters)
			{
				Parameters.Add(parameter.Clone());
			}
		}
		public RESTCommand(string commandText, RESTConnection connection) : this(commandText, connection, (RESTTransaction)null)
		{ }
		internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
		private RESTTransaction transaction = null;
		private RESTParameterCollection parameters = new RESTParameterCollection();
		private bool _designTimeVisible = true;
		private string _commandText = "";
		private int _commandTimeout = 0;
		/// <summary>
		/// Stored as an int because it is passed as-is to the statement factories in Prepare and
		/// VerifyConnectionPresentAndOpen.
		/// </summary>
		private int _commandType = (int)CommandType.Text;
		/// <summary>
		/// Lock object guarding _pendingAsyncRequest, which every Begin method sets and every End
		/// method clears.
		/// </summary>
		private Object SyncObject = new Object();
		private bool _pendingAsyncRequest = false;
		/// <summary>
		/// These delegate types exist only to run ExecuteNonQuery and ExecuteReader through
		/// BeginInvoke. The instances are kept in fields so that the matching End method can call
		/// EndInvoke on the same delegate.
		/// </summary>
		private delegate int NonQueryEventHandler(CommandBehavior behavior);
		private delegate RESTDataReader ReaderQueryEventHandler(CommandBehavior behavior);
		private NonQueryEventHandler _nonQueryEvent = null;
		private ReaderQueryEventHandler _readerQueryEvent = null;
		/// <summary>
		/// Created on the first execute or Prepare and replaced when the command text changes. It
		/// is null before then and after Close.
		/// </summary>
		private EvdeFen.Data.gCI _adoStatement = null;
		/// <summary>
		/// Reused on every execution: DeriveParameters updates its entries in place by index
		/// instead of building a new cache.
		/// </summary>
		private EvdeFen.Data.DJu _parameterCache = new EvdeFen.Data.DJu();
		/// <summary>
		/// Static and shared by all commands. It is used as the fallback when the connection has no
		/// connection info, or when that info fails its U() check.
		/// </summary>
		private static EvdeFen.Data.fh DEFAULT_CONNECTION = new EvdeFen.Data.fh(EvdeFen.Data.gg.eh);
		private Dictionary<string, EvdeFen.Data.gZr> _sqlParsers = new Dictionary<string, EvdeFen.Data.gZr>(StringComparer.Ordinal);
		private EvdeFen.Data.DPL<string, string> _contextVariables = new EvdeFen.Data.DPL<string, string>();
		public RESTCommand(string commandText, RESTConnection connection, RESTTransaction transaction)
		{
			Connection = connection;
			CommandText = commandText;
			Transaction = transaction;
		}
		public override string CommandText
		{
			get
			{
				return _commandText;
			}
			set
			{
				// Setting the text does not touch the current statement. The mismatch is detected
				// on the next execute or Prepare, which then replaces the statement.
				_commandText = value;
			}
		}
		protected override System.Data.Common.DbConnection DbConnection
		{
			get
			{
				return providerrestConnection;
			}
			set
			{
				providerrestConnection = (RESTConnection)value;
			}
		}
		public RESTConnection Connection
		{
			get
			{
				return providerrestConnection;
			}
			set
			{
				providerrestConnection = value;
			}
		}
		public override int CommandTimeout
		{
			get
			{
				return _commandTimeout;
			}
			set
			{
				// If a statement already exists, it receives the new value immediately. Otherwise
				// the value is applied when the statement is created.
				_commandTimeout = value;
				if (_adoStatement != null)
				{
					_adoStatement.n(_commandTimeout);
				}
			}
		}
		public override CommandType CommandType
		{
			get
			{
				return (CommandType)_commandType;
			}
			set
			{
					// A change takes effect only when a new statement is created. An existing
					// statement is replaced only when the command text differs, so changing the
					// type alone leaves it in place.
					_commandType = (int)value;
			}
		}
		protected override System.Data.Common.DbParameterCollection DbParameterCollection
		{
			get
			{
				return Parameters;
			}
		}
		public RESTParameterCollection Parameters
		{
			get
			{
				return parameters;
			}
		}
		[DefaultValue(true)]
		[Browsable(false)]
		[DesignOnly(true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool DesignTimeVisible
		{
			get
			{
				return _designTimeVisible;
			}
			set
			{
				_designTimeVisible = value;
			}
		}
		protected override System.Data.Common.DbTransaction DbTransaction
		{
			get
			{
				return Transaction;
			}
			set
			{
				Transaction = (RESTTransaction)value;
			}
		}
		public RESTTransaction Transaction
		{
			get
			{
				return transaction;
			}
			set
			{
				transaction = value;
			}
		}
		public override UpdateRowSource UpdatedRowSource
		{
			get
			{
				return updatedRowSource;
			}
			set
			{
				updatedRowSource = value;
			}
		}
		/// <summary>
		/// Does nothing before the first execute or Prepare, because no statement exists yet.
		/// </summary>
		public override void Cancel()
		{
			if (_adoStatement != null)
			{
				_adoStatement.ME();
			}
		}
		protected override System.Data.Common.DbParameter CreateDbParameter()
		{
			return new RESTParameter();
		}
		public RESTParameter CreateParameter()
		{
			return new RESTParameter();
		}
		public override int ExecuteNonQuery()
		{
			return ExecuteNonQuery(CommandBehavior.Default);
		}
		/// <summary>
		/// Executes with SingleRow behavior and returns column 0 of the first row, or null when
		/// there is no row. The reader is disposed before either return.
		/// </summary>
		public override object ExecuteScalar()
		{
			VerifyConnectionPresentAndOpen();
			using (RESTDataReader reader = ExecuteReader(CommandBehavior.SingleRow))
			{
				if (reader.Read())
				{
					return reader.GetValue(0);
				}
			}
			return null;
		}
		public IAsyncResult BeginExecuteNonQuery()
		{
			return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
		}
		public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state)
		{
			return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
		}
		/// <summary>
		/// The pending flag is cleared before EndInvoke, so a new Begin call is accepted even if
		/// EndInvoke then throws.
		/// </summary>
		public int EndExecuteNonQuery(IAsyncResult asyncResult)
		{
			lock (SyncObject)
			{
				_pendingAsyncRequest = false;
			}
			return _nonQueryEvent.EndInvoke(asyncResult);
		}
		public void SetContextVariable(string variableName, string variableValue)
		{
			// Keys are lower-cased, so "Region" and "REGION" address the same entry, and a later
			// call overwrites an earlier one. A null name throws on ToLower.
			_contextVariables[variableName.ToLower()] = variableValue;
		}
		protected override System.Data.Common.DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			RESTDataReader reader = ExecuteDataReader(behavior);
			return reader;
		}
		/// <summary>
		/// Reached through base.ExecuteReader via ExecuteDbDataReader. It verifies the connection,
		/// executes with the derived parameters, and wires the reader so that output parameters are
		/// filled once the reader fetches them.
		/// </summary>
		private RESTDataReader ExecuteDataReader(CommandBehavior behavior)
		{
			VerifyConnectionPresentAndOpen();
			RESTDataReader rtv = null;
			try
			{
				rtv = null;
				
				// Only with CloseConnection does closing the reader also release the statement and
				// close the connection. Otherwise a null handler is attached, and adding null
				// leaves the Closed event unchanged.
				EventHandler closedDelegate = ((behavior & CommandBehavior.CloseConnection) != 0) ? new EventHandler(this.OnDataReaderClosed) : null;
				
				_adoStatement.F(EvdeFen.Data.IO.l(behavior));
				// Falls back to the Th.U value when the statement's i() is null.
				string schemaName = (_adoStatement.i() == null) ? EvdeFen.Data.Th.U : _adoStatement.i().t();
				EvdeFen.Data.Bs resultSet = _adoStatement.LN(DeriveParameters());
				rtv = new RESTDataReader(resultSet, schemaName, EvdeFen.Data.IO.l(behavior));
				if (_adoStatement.R())
				{
					rtv.K(1);
				}
				rtv.Q(new EventHandler(OnSPOutputResultFetched));
				rtv.Closed += closedDelegate;
				rtv.N(((EvdeFen.Data.gk)Connection).h().BJ());
				rtv.R();
			}
			catch (Exception exception)
			{
				// Exceptions whose inner exception is already a DbException propagate unchanged.
				// Everything else is wrapped with code 500 and the original message, keeping the
				// original as the inner exception.
				if (exception.InnerException is DbException)
					throw;
				throw EvdeFen.Data.O.m(500, EvdeFen.Data.hN.j("Could not execute the specified command: {0}", new object[]{exception.Message}), exception);
			}
			return rtv;
		}
		/// <summary>
		/// Runs the statement and returns the count from Wg() on the result set, or 0 when
		/// execution yields no result set. Output parameters are filled before returning.
		/// </summary>
		private int ExecuteNonQuery(CommandBehavior behavior)
		{
			VerifyConnectionPresentAndOpen();
			EvdeFen.Data.Bs resultSet = null;
			try
			{
				_adoStatement.F(EvdeFen.Data.IO.l(behavior));
				resultSet = _adoStatement.LN(DeriveParameters());
				if (resultSet != null)
				{
					int rtv = resultSet.Wg();
					// For a kC result, every result for which OJ() is true fills output
					// parameters, and the loop advances while OD() returns true. A plain kf result
					// fills them once.
					if (resultSet is EvdeFen.Data.kC)
					{
						EvdeFen.Data.kC mrs = (EvdeFen.Data.kC)resultSet;
						do
						{
							if (mrs.OJ())
							{
								OnSPOutputResultFetched(mrs, new EventArgs());
							}
						
						} while (mrs.OD());
					}
					else if (resultSet is EvdeFen.Data.kf)
					{
						OnSPOutputResultFetched(resultSet, new EventArgs());
					}
					return rtv;
				}
				else
					return 0;
			}
			catch (Exception exception)
			{
				if (exception.InnerException is DbException)
					throw;
				throw EvdeFen.Data.O.m(500, EvdeFen.Data.hN.j("Could not execute the specified command: {0}", new object[]{exception.Message}), exception);
			}
			finally
			{
				// Runs on success and on failure, so the result set is always released. The
				// statement itself is also released when its v() is null.
				if (resultSet != null)
				{
					resultSet.Vh();
				}
				if (_adoStatement.v() == null)
				{
					_adoStatement.ML();
				}
			}
		}
		/// <summary>
		/// Only one asynchronous request may be pending per command, whether a non-query or a
		/// reader. A second Begin before the matching End throws with code 500.
		/// </summary>
		private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state)
		{
			lock (SyncObject)
			{
				if (_pendingAsyncRequest)
				{
					throw EvdeFen.Data.O.B(500, EvdeFen.Data.hN.j("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[]{""}));
				}
				_pendingAsyncRequest = true;
			}
			_nonQueryEvent = new NonQueryEventHandler(this.ExecuteNonQuery);
			return _nonQueryEvent.BeginInvoke(behavior, callback, state);
		}
		public RESTDataReader ExecuteReader()
		{
			// Any reader still held in D is closed before the new one is stored there. This keeps
			// at most one open reader per command.
			if (    (D != null)
				 && !(D.IsClosed)    )
			{
				D.Close();
			}
			D = base.ExecuteReader();
			return (RESTDataReader)D;
		}
		public RESTDataReader ExecuteReader(CommandBehavior behavior)
		{
			if (    (D != null)
				 && !(D.IsClosed)    )
			{
				D.Close();
			}
			D = base.ExecuteReader(behavior);
			return (RESTDataReader)D;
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
					throw EvdeFen.Data.O.B(500, EvdeFen.Data.hN.j("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[]{""}));
				}
				_pendingAsyncRequest = true;
			}
			_readerQueryEvent = new ReaderQueryEventHandler(this.ExecuteReader);
			return _readerQueryEvent.BeginInvoke(behavior, callback, state);
		}
		public RESTDataReader EndExecuteReader(IAsyncResult asyncResult)
		{
			lock (SyncObject)
			{
				_pendingAsyncRequest = false;
			}
			return _readerQueryEvent.EndInvoke(asyncResult);
		}
		/// <summary>
		/// Returns silently unless the connection exists and is open. Like the execute path, it
		/// creates the statement, or replaces it when the text differs from the statement's, then
		/// pushes the context variables and prepares.
		/// </summary>
		public override void Prepare()
		{
			if ((Connection == null) || (Connection.State != ConnectionState.Open))
				return;
			
			if (_adoStatement == null)
			{
				_adoStatement = providerrestConnection.X(_commandType, _commandText);
				_adoStatement.n(_commandTimeout);
			}
			else if ((_commandText != null) && !_commandText.Equals(_adoStatement.H().w()))
			{
				_adoStatement.ML();
				_adoStatement = providerrestConnection.X(_commandType, _commandText);
				_adoStatement.n(_commandTimeout);
			}
			_adoStatement.pD(_contextVariables);
			_adoStatement.Mq();
		}
		public void BuildParameters()
		{
		}
		/// <summary>
		/// Walks the message chain reachable from the connection info until a null link, and
		/// gathers the entries of every DJV message. Returns an empty list when there is no
		/// connection info.
		/// </summary>
		public List<EvdeFen.Data.DJT> GetWarnings()
		{
			List<EvdeFen.Data.DJT> rtv = new List<EvdeFen.Data.DJT>();
			EvdeFen.Data.fk conInfo = ((EvdeFen.Data.gk)Connection).h();
			if (conInfo != null)
			{
				for (EvdeFen.Data.MD wMsg = conInfo.WA(); wMsg != null; wMsg = wMsg.DM())
				{
					if (wMsg is EvdeFen.Data.DJV)
					{
						List<EvdeFen.Data.DJT> msgs = ((EvdeFen.Data.DJV)wMsg).D();
						if (msgs != null)
						{
							rtv.AddRange(msgs);
						}
					}
				}
			}
			return rtv;
		}
		/// <summary>
		/// Walks the same chain as GetWarnings and calls p() on every DJV message in it.
		/// </summary>
		public void ClearWarnings()
		{
			EvdeFen.Data.fk conInfo = ((EvdeFen.Data.gk)Connection).h();
			if (conInfo != null)
			{
				for (EvdeFen.Data.MD wMsg = conInfo.WA(); wMsg != null; wMsg = wMsg.DM())
				{
					if (wMsg is EvdeFen.Data.DJV)
					{
						((EvdeFen.Data.DJV)wMsg).p();
					}
				}
			}
		}
		/// <summary>
		/// On a miss, the text is parsed once and stored, and later calls with the same text return
		/// that stored parser. A null text throws from the dictionary.
		/// </summary>
		internal override EvdeFen.Data.gZr GetSqlParser(string commandText)
		{
			// Parsers are cached per command text, keyed ordinally, so texts differing only in
			// case get their own parser.
			string sqlKey = commandText;
			EvdeFen.Data.gZr parser;
			if (_sqlParsers.TryGetValue(sqlKey, out parser))
			{
				return parser;
			}
			else
			{
				_sqlParsers.Add(sqlKey, EvdeFen.Data.gZr.U(commandText));
				return _sqlParsers[sqlKey];
			}
		}
		internal override EvdeFen.Data.gCI GetCDataStatement()
		{
			return _adoStatement;
		}
		internal override System.Collections.Hashtable GetContextVariables()
		{
			return _contextVariables;
		}
	  /// <summary>
	  /// Replaces the parameter list with one derived from the command. Stored procedures read
	  /// parameter rows from the connection's schema, and text commands take the markers found by
	  /// Prepare. Other command types leave the list unchanged. Any failure is rethrown through
	  /// O.b.
	  /// </summary>
	  internal void FillDeriveParameters()
		{
			string commandText = CommandText;
			if (string.IsNullOrEmpty(commandText))
			{
				throw EvdeFen.Data.O.B(500, EvdeFen.Data.hN.j("{0} property has not been initialized", new object[]{"CommandText"}));
			}
			try
			{
				if (_commandType == (int)CommandType.StoredProcedure)
				{
					parameters.Clear();
					DataTable pTable = Connection.GetSchema(EvdeFen.Data.TI.Y, new string[]{commandText} );
					foreach (DataRow pRow in pTable.Rows)
					{
						string name = pRow["PARAMETER_NAME"] as string;
						DbType paramType = EvdeFen.Data.IO.Q(pRow["PROVIDER_TYPE"] as System.Type);

						RESTParameter param = new RESTParameter(name, paramType);

						string mode = pRow["PARAMETER_MODE"] as string;

						ParameterDirection direction = ParameterDirection.Input;

						// The mode is compared case-insensitively: "out" gives Output and "InOut"
						// gives InputOutput. Any other value, or a null mode, gives Input.
						if (mode != null)
						{
							StringComparison comp = StringComparison.InvariantCultureIgnoreCase;
							
							if (mode.Equals("OUT", comp))
							{
								direction = ParameterDirection.Output;
							}
							else if (mode.Equals("INOUT", comp))
							{
								direction = ParameterDirection.InputOutput;
							}
						}
						
						param.Direction = direction;
						
						parameters.Add(param);
					}
				}
				else if (_commandType == (int)CommandType.Text)
				{
					Prepare();
					
					// Cleared only after Prepare, so if Prepare throws, the existing list stays as
					// it was.
					parameters.Clear();

					if ((_adoStatement != null) && (_adoStatement.H() != null) && (_adoStatement.H().b() != null))
					{
						EvdeFen.Data.gYX paramInfoArray = _adoStatement.H().b();
				
						List<EvdeFen.Data.DJM> dParamInfoArray = new List<EvdeFen.Data.DJM>();
				
						EvdeFen.Data.DsM.j(paramInfoArray, dParamInfoArray);
				
						foreach (EvdeFen.Data.DJM dParamInfo in dParamInfoArray)
						{
							// A name already in the collection is added only once; later markers
							// with the same name are skipped.
							if (!parameters.Contains(dParamInfo.o()))
							{
								RESTParameter param = new RESTParameter(dParamInfo.o(), dParamInfo.F(), EvdeFen.Data.IO.Qg(dParamInfo.w()));
								
								parameters.Add(param);
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				throw EvdeFen.Data.O.b(ex);
			}
		}
		/// <summary>
		/// Builds the cache passed to the statement from the public parameters. It converts each
		/// value to the statement's value types, chooses a DbType, and maps direction to an integer
		/// code.
		/// </summary>
		internal override EvdeFen.Data.DJu DeriveParameters()
		{
			EvdeFen.Data.DJu rtv = _parameterCache;
			RESTParameterCollection paramCollection = Parameters;
			// Reordering runs only for a gIL statement whose first parameter passes the LA.oY
			// check against "?". Otherwise the public collection is used in its own order.
			if ((_adoStatement is EvdeFen.Data.gIL) && (Parameters.Count > 0) && (EvdeFen.Data.LA.oY(Parameters[0].Y(), "?", false)))
			{
				// This code block is necessary only for translation from ordinal paramater markers to positional parameter
				// markers.
				EvdeFen.Data.gEg qParsed = ((EvdeFen.Data.gIL)_adoStatement).d();
				int qParamCount = qParsed.x().Lq();
				// Example: with three markers and a map of [2, -1, 0], the new collection holds
				// Parameters[2] then Parameters[0]. The unmatched second marker contributes
				// nothing.
				int[] paramMap = new int[qParamCount];
				// For each ordinal parameter marker in the parsed command identify the first  
				// Parameters list entry that has a matching parameter name or index and record
				// map the parameter index for the parsed command parmaeter marker
				for (int pMarkIndex = 0; pMarkIndex < qParamCount; pMarkIndex++)
				{
					EvdeFen.Data.DJP pMark = qParsed.v(pMarkIndex);
					paramMap[pMarkIndex] = -1;
					for (int paramIndex = 0; paramIndex < Parameters.Count; paramIndex++)
					{
						RESTParameter param = Parameters[paramIndex];
						if (EvdeFen.Data.LA.c(param.Y(), 1, pMark.H(), 0))
						{
							paramMap[pMarkIndex] = paramIndex;
							break;
						}
					}
				}
				// Now create the positionally sorted parameter list
				paramCollection = new RESTParameterCollection();
				for (int pMarkIndex = 0; pMarkIndex < qParamCount; pMarkIndex++)
				{
					if (paramMap[pMarkIndex] >= 0)
					{
						paramCollection.Add(Parameters[paramMap[pMarkIndex]]);
					}
				}
			}
		  rtv.b(paramCollection.Count);
			int pInfoIndex = 0;
			foreach (RESTParameter param in paramCollection)
			{
				// Return-value parameters get no cache entry and do not advance pInfoIndex. Their
				// value is filled after execution.
				if (param.Direction == ParameterDirection.ReturnValue)
				{
					rtv.b(rtv.get_Count() - 1);
					continue;
				}
				// Direction codes: Input 0, Output 1, InputOutput 2.
				int inOutDir = 1;
				switch (param.Direction)
				{
					case ParameterDirection.Input:
						inOutDir = 0;
						break;
					case ParameterDirection.Output:
						inOutDir = 1;
						break;
					case ParameterDirection.InputOutput:
						inOutDir = 2;
						break;
				}
				object pval = param.Value;
				// When the connection's bhk flag is set, non-UTC values, including Unspecified
				// ones, are converted to UTC. When it is clear, UTC values are converted to local
				// time. Without a connection, the value is wrapped unchanged.
				if (param.Value is DateTime)
				{
					DateTime dtval = (DateTime)param.Value;
					if (Connection != null)
					{
						bool isLocal = ((EvdeFen.Data.gk)Connection).h().s.bhk;
						if (isLocal && dtval.Kind != DateTimeKind.Utc)
						{
							dtval = dtval.ToUniversalTime();
						}
						else if (!isLocal && dtval.Kind == DateTimeKind.Utc)
						{
							dtval = dtval.ToLocalTime();
						}
					}
					pval = new EvdeFen.Data.Af(dtval);
				}
				else if (param.Value is TimeSpan)
				{
					// Example for the first branch: 1.5 seconds is 15,000,000 ticks. 15,000,000 %
					// 10,000,000 gives 5,000,000, and times 100 gives 500,000,000 nanoseconds as
					// the fractional part.
					if (GetUseRSBTime())
					{
						TimeSpan timeSpan = (TimeSpan)param.Value;
						pval = EvdeFen.Data.Ek.I(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, (int)(timeSpan.Ticks % 10000000) * 100);
					}
					else
					{
						TimeSpan timeSpan = (TimeSpan)param.Value;
						// The span's ticks are offset by the constant gWf.J and wrapped like a
						// DateTime value, with RR(2) applied.
						DateTime dtval = new DateTime(timeSpan.Ticks + EvdeFen.Data.gWf.J);
						pval = new EvdeFen.Data.Af(dtval);
			((EvdeFen.Data.Af)pval).RR(2);
					}
				}
				else if (param.Value == DBNull.Value)
				{
					// DBNull becomes null, so the type selection below treats it as a missing
					// value.
					pval = null;
				}
	  else if (param.Value is byte[])
	  {
					byte[] bArr = (byte[])param.Value;
					pval = new EvdeFen.Data.Jqq(bArr);
	  }
	  else if (param.Value is System.IO.Stream)
	  {
					System.IO.Stream sVal = (System.IO.Stream)param.Value;
					pval = (EvdeFen.Data.JDW)sVal;
			}
				// DbType DateTime, Date and Time map to RR(0), RR(1) and RR(2). This runs after
				// the TimeSpan branch, so a TimeSpan parameter declared as DbType.Date ends with
				// RR(1).
				if (pval is EvdeFen.Data.Af) {
					if(DbType.DateTime == param.DbType) {
						((EvdeFen.Data.Af)pval).RR(0);
					} else if(DbType.Date == param.DbType) {
						((EvdeFen.Data.Af)pval).RR(1);
					} else if(DbType.Time == param.DbType) {
						((EvdeFen.Data.Af)pval).RR(2);
					}
				}
				// Stream values are always Binary. Other non-null values use the declared DbType,
				// or a type inferred from the converted value when the declared type is Object. A
				// null value stays Object unless param.N() is true, in which case the declared
				// DbType is used.
				int dbDataType = (int)DbType.Object;
				if (pval != null)
				{
					if (pval is EvdeFen.Data.JDW)
					{
						dbDataType = (int)DbType.Binary;
					}
					else
					{
						dbDataType = (int)(param.DbType == DbType.Object ? EvdeFen.Data.IO.Q(pval.GetType()) : param.DbType);
					}
				}
				else if (param.N())
				{
					dbDataType = (int)param.DbType;
				}
				
	 	 // Entries are matched to parameters by position. An existing cache entry is overwritten
	 	 // field by field, and a missing one is created and stored at that index.
	 	 EvdeFen.Data.DJM inoutParam = rtv.e(pInfoIndex);
				if (inoutParam == null)
				{
					if (pval is EvdeFen.Data.JDW)
					{
						inoutParam = new EvdeFen.Data.DJM(param.R(), dbDataType, inOutDir, (EvdeFen.Data.JDW)pval, param.Size);
					}
					else
					{
						inoutParam = new EvdeFen.Data.DJM(param.R(), dbDataType, inOutDir, pval); 
					}
					rtv.w(pInfoIndex, inoutParam);
				}
				else
				{
					inoutParam.c(param.R());
					inoutParam.H(dbDataType);
					inoutParam.i(inOutDir);
					if (pval is EvdeFen.Data.JDW)
					{
						inoutParam.K((EvdeFen.Data.JDW)pval, param.Size);
					}
					else
					{
						inoutParam.p(pval);
					}
				}
				inoutParam.v(((EvdeFen.Data.gk)Connection).h().Wu());
				++pInfoIndex;
			}
			return rtv;
		}
		object ICloneable.Clone()
		{
			return new RESTCommand(this);
		}
		/// <summary>
		/// Locks the command, releases the statement while ignoring any error from that, and drops
		/// the parser cache, parameters and parameter cache. After this, Parameters returns null.
		/// </summary>
		protected override void Close()
		{
			lock (this)
			{
				if(_adoStatement != null)
				{
					try
					{
						_adoStatement.ML();
					}
					catch{}
					_adoStatement = null;
				}
				_sqlParsers = null;
				parameters = null;
				_parameterCache = null;
			}
			base.Close();
		}
		/// <summary>
		/// Throws code 240 when there is no connection. Otherwise it makes sure _adoStatement
		/// matches the current text and connection info, and acts on the bit flags returned by
		/// Mu().
		/// </summary>
		private void VerifyConnectionPresentAndOpen()
		{
			if (Connection == null)
				throw EvdeFen.Data.O.A(240);
			EvdeFen.Data.fk conInfo = ((EvdeFen.Data.gk)Connection).h();
			EvdeFen.Data.gJq provider;
			if ((conInfo == null) || !conInfo.U())
			{
				conInfo = DEFAULT_CONNECTION;
				provider = conInfo.WL();
			}
			else
			{
				provider = Connection.y();
			}
			// A missing statement is created, and one with different text is released and
			// recreated. One with the same text but bound to different connection info is rebound
			// instead.
			if (_adoStatement == null)
			{
				_adoStatement = provider.JA(conInfo, _commandType, _commandText);
				_adoStatement.n(_commandTimeout);
			}
			else if ((_commandText != null) && !_commandText.Equals(_adoStatement.H().w()))
			{
				_adoStatement.ML();
				_adoStatement = provider.JA(conInfo, _commandType, _commandText);
				_adoStatement.n(_commandTimeout);
			}
			else if (_adoStatement.F() != conInfo)
			{
				_adoStatement.p(conInfo);
			}
			_adoStatement.pD(_contextVariables);
			// When the connection info is not yet usable, bit 2 selects Open over Initialize, and
			// the statement is then rebound to the connection's current info. Independently, bit 4
			// triggers a call to Connection.h(). For example, a code of 6 opens the connection and
			// then calls h().
			int prepareActionsCode = _adoStatement.Mu();
			if (!conInfo.U())
			{
				if ((prepareActionsCode & 2) > 0)
				{
					Connection.Open();
				}
				else
				{
					Connection.Initialize();
				}
				_adoStatement.p(((EvdeFen.Data.gk)Connection).h());
				_adoStatement.Lr(_adoStatement.H());
				_adoStatement.a(_adoStatement.n());
				_adoStatement.MM();
			}
			if ((prepareActionsCode & 4) > 0)
			{
				Connection.h();
			}
		}
		/// <summary>
		/// Attached only for CloseConnection readers. It releases the statement and closes the
		/// connection when the reader closes.
		/// </summary>
		private void OnDataReaderClosed(object sender, EventArgs e)
		{
			if (_adoStatement != null)
			{
				_adoStatement.ML();
			}
			if (Connection != null)
			{
				Connection.Close();
			}
		}
		/// <summary>
		/// Copies output and in-out values, and the return value, from the result into the matching
		/// parameters. A failure on one parameter is caught, so the remaining parameters are still
		/// processed. Returns at once after Close, because parameters is then null.
		/// </summary>
		private void OnSPOutputResultFetched(object sender, EventArgs e)
		{
			EvdeFen.Data.kf rs = (EvdeFen.Data.kf)sender;
			if (parameters == null)
				return;
			foreach (RESTParameter param in parameters)
			{
				try
				{
					if ((param.Direction == ParameterDirection.Output) || (param.Direction == ParameterDirection.InputOutput))
					{
						param.Value = rs.Jq(param.R(), (int)param.DbType);
					}
					if (param.Direction == ParameterDirection.ReturnValue)
					{
						param.Value = rs.Wh((int)param.DbType);
					}
					// A value that is itself a result set is exposed as a RESTDataReader named
					// after the parameter.
					if (param.Value is EvdeFen.Data.Bs)
					{
						RESTDataReader dr = new RESTDataReader((EvdeFen.Data.Bs)param.Value, param.R(), EvdeFen.Data.IO.l(CommandBehavior.Default));
						dr.R();
						param.Value = dr;
					}
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Returns false when there is no connection. Otherwise it reads the UseRSBTime setting,
		/// defaulting to false.
		/// </summary>
		private bool GetUseRSBTime()
		{
			if (Connection == null)
				return false;
			return ((EvdeFen.Data.gk)Connection).h().JW(EvdeFen.Data.DDP.UseRSBTime, false);
		}
	}
}
