/*
 * Runs Oracle LogMiner as a change source for one table and tracks the SCN window of the current
 * read. PrepareRange must come first. It fixes startScn from the given position, then uses
 * ResolveScnState to choose between two paths: record an end SCN from the online log, or check the
 * database log mode, collect redo log files and start a LogMiner session once. ReadChanges then
 * resolves the table, checks its supplemental logging, asks the subclass's BuildMineQuery for the
 * SQL, executes it and wraps the rows in SyncColumnMapper. ResetSession ends LogMiner and clears
 * the window, so the next PrepareRange starts a new session.
 */
using System;
using System.Data.Common;

namespace QueryEngine
{
	internal abstract class LogMinerSourceBase : ICdcSource
	{
		#region Member Variables
	
		/// <summary>
		/// Name of the SCN column used in every generated query and as the first selected column of
		/// each mined row. It is static and shared by all subclasses.
		/// </summary>
		protected internal static string ScnColumnName = "SCN";
		private RealDbConnectionBase connection;
		/// <summary>
		/// Start position used when PrepareRange gets no position. When StringUtil.Qn matches
		/// startScn to it, LogMiner is not started.
		/// </summary>
		private static string DefaultScn = "0";
		/// <summary>
		/// Sent as OPTIONS on each DBMS_LOGMNR.ADD_LOGFILE call.
		/// </summary>
		private static int AddFileOption = 3;
		private static int DictFromOnlineCatalog = 16;
		private static int CommittedDataOnly = 2;
		
		/// <summary>
		/// Set by PrepareRange and returned by GetStartScn. ResolveScnState compares against it, so
		/// it must be assigned before that call.
		/// </summary>
		private string startScn;
		private string endScn;
		/// <summary>
		/// True until a session is started and again after ResetSession, so StartLogMiner runs at
		/// most once between resets.
		/// </summary>
		private bool needStartLogMiner = true;
	
		#endregion
	
		#region Constructors
	
		/// <summary>
		/// Constructor
		/// </summary>
		public LogMinerSourceBase(RealDbConnectionBase b)
		{
			connection = b;
		}
		#endregion
		
		#region Methods 
		
		#region Override Methods
	
		/// <summary>
		/// b is the saved start position as a string, or null. c is the value ResolveScnState
		/// compares startScn with.
		/// </summary>
		public void PrepareRange(object b, object c) {
			// Get the start position
			if (b == null)
			{
				startScn = DefaultScn;
			}
			else 
			{
				startScn = GetStartPosition((string)b);
			}
			// ResolveScnState reads startScn, so this test must follow the assignment above. If c
			// is null, or startScn lies past it by CompareScn, only the current end SCN is
			// recorded and LogMiner is left alone. Otherwise endScn is cleared and the session may
			// be started.
			if (ResolveScnState(null, null, null, c) == RealDbConnectionBase.SecondaryIsolation)
			{
				endScn = GetCurrentEndScn();
			}
			else
			{
				endScn = null;
				if (needStartLogMiner && !StringUtil.Qn(startScn, DefaultScn))
				{
					this.CheckDatabaseLogMode();
					
					// Log file
					var array = this.GetRedoLogFiles(startScn);
					// SCN
					var text = string.Concat(StringUtil.Qp(startScn, 0L) + 1L);
					// Start Logminer
					StartLogMiner(array, text);
					// Next time don't need
					needStartLogMiner = false;
				}
			}
		}
		
		/// <summary>
		/// The three arguments are ignored. The value is what the last PrepareRange or ResetSession
		/// left, which is null after a reset.
		/// </summary>
		public string GetStartScn(string b, string c, string d) {
			string val = startScn;
			return val;
		}
		
		/// <summary>
		/// Null after ResetSession and whenever the last PrepareRange took the branch that may
		/// start LogMiner.
		/// </summary>
		public string GetEndScn(string b, string c, string d) {
			string val = endScn;
			return val;
		}
		
		public string GetScnColumnName(string b, string c, string d) {
			string val = ScnColumnName;
			return val;
		}
		
		public virtual DbConnection2 ReadChanges(ConnectionHandle b, DataValueCollection c) {
			DbConnection2 aym = null;
			string text = null;
			string text2 = null;

			// Without the full chain down to the column source, no query runs and aym, text and
			// text2 stay null.
			if (!(b == null || b.Ke() == null) && b.Ke().k() != null && b.Ke().k().Z() != null)
			{
				ColumnSource k = b.Ke().k().Z();
				ColumnList<ColumnBase> forClauseField = k.bF();
				QueryField ttable = k.bs();
				// A single ColumnProjection stands for all columns. It is replaced by one
				// ResultColumn per column the connection reports for the table, named by display
				// name.
				if (forClauseField.C() == 1 && forClauseField.t(0) is ColumnProjection)
				{
					ColumnMetadata[] routineParams = connection.GetColumns(ttable.GetSchemaName(), ttable.GetTableName(), ttable.GetColumnName());
					forClauseField.Clear();
					foreach (var ExpressionBase2 in routineParams)
					{
						forClauseField.Add(new ResultColumn(ExpressionBase2.GetDisplayName()));
					}
				}
				// Exactly one match is required. Its GetTable and GetColumn values become the
				// owner and table name used for the logging check, key lookup, mine query and
				// final column metadata.
				var array = connection.GetTables(ttable.GetSchemaName(), ttable.GetTableName(), ttable.GetColumnName(), new string[] { "table" });
				if (array != null && array.Length == 1)
				{
					text = array[0].GetTable();
					text2 = array[0].GetColumn();
				}
				else
				{
					throw new SinkException("[Oracle CDC]", StringUtil.mI("The table {0} does not exist.", ttable.GetColumnName()));
				}
				
				var list = b.Ke().k().Z().bx();
				var val = new DataValueCollection();
				if (list != null)
				{
					// One bind value is derived through ColumnBinder from c, the column source's
					// list and ScnColumnName. It is skipped when that list is null.
					var value = ColumnBinder.J(c, ColumnBinder.R(list, ScnColumnName, false));
					val.Add(value);
				}
				// A table without ALL COLUMN LOGGING fails here, before any mine query runs.
				if (!HasAllColumnLogging(text, text2))
				{
					throw new SinkException("[Oracle CDC]", StringUtil.mI("The table {0} need to enable the ALL COLUMNS SUPPLEMENTAL LOG.", text2));
				}
				// Key columns come from GetPrimaryKeyInfos for the resolved owner and table. The
				// SQL goes through ReplaceParameters before it is set on the handle and executed
				// with val.
				var ak1 = BuildMineQuery(text, text2, forClauseField, connection.GetPrimaryKeyInfos(null, text, text2));
				b.KG(new SessionContext(SqlText.g(ReplaceParameters(ak1)), 1));
				aym = connection.ExecuteQuery(b, val, 0);
			}
			var result = new SyncColumnMapper(aym, connection.GetColumns(null, text, text2));
			return result;
		}
		
		public int ResolveScnState(string b, string c, string d, object f) {
			// Returns SecondaryIsolation when f is null or CompareScn(startScn, f) is positive.
			// Otherwise, including when the two compare equal, it returns DefaultIsolation. The
			// first three arguments are ignored.
			var result = (f != null) ? ((CompareScn(startScn, (string)f) > 0L) ? RealDbConnectionBase.SecondaryIsolation : RealDbConnectionBase.DefaultIsolation) : (RealDbConnectionBase.SecondaryIsolation);
			return result;
		}
		
		public void NoOpCheckpoint(string b, string c, string d, object f) 
		{
		}

		public bool SupportsRestart() {
			bool val = true;
			return val;
		}
		
		public bool SupportsTruncate() {
			bool val = false;
			return val;
		}

		public bool SupportsSnapshot() {
			bool val = true;
			return val;
		}
		
		public void ResetSession() 
		{
			try
			{
				// A failure here is only logged as a warning, so the state below is always reset
				// and the next PrepareRange starts a fresh session.
				EndLogMiner();
			}
			catch (System.Exception arg)
			{
				connection.LogInfo(StringUtil.vb(arg), RealDbConnectionBase.WarningLogLevel);
			}
			needStartLogMiner = true;
			startScn = null;
			endScn = null;
		}
		#endregion

		#region Internal Methods
		
		/// <summary>
		/// Reads the first V$DATABASE row and requires LOG_MODE to match ARCHIVELOG and
		/// SUPPLEMENTAL_LOG_DATA_MIN to match YES. Errors while closing are swallowed.
		/// </summary>
		private void CheckDatabaseLogMode()
		{
			ConnectionHandle aym = null;
			DbConnection2 aym2 = null;
			try
			{
				var uri = "SELECT LOG_MODE, SUPPLEMENTAL_LOG_DATA_MIN FROM V$DATABASE";
				aym = connection.CreateQueryExecutor(new SessionContext(SqlText.g(uri), 1));
				aym2 = connection.ExecuteQuery(aym, null, 0);
				if (aym2.HasRows())
				{
					if (!StringUtil.Qn((string)aym2.GetValue(0), "ARCHIVELOG"))
					{
						throw new SinkException("[Oracle CDC]", "It is necessary to enable the ARCHIVELOG");
					}
					if (!StringUtil.Qn((string)aym2.GetValue(1), "YES"))
					{
						throw new SinkException("[Oracle CDC]", "It is necessary to enable the SUPPLEMENTAL LOG");
					}
				}
			}
			catch (System.Exception arg)
			{
				// The specific SinkExceptions thrown inside the try land here too. They are
				// rethrown wrapped in this generic one as inner exception.
				throw new SinkException("[Oracle CDC]", "Failed to check the database log mode", arg);
			}
			finally
			{
				if (aym2 != null)
				{
					try
					{
						aym2.Close();
					}
					catch (System.Exception)
					{
					}
				}
				if (aym != null)
				{
					try
					{
						aym.KU();
					}
					catch (System.Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Returns true on the first DBA_LOG_GROUPS row for the owner and table whose
		/// LOG_GROUP_TYPE StringUtil.Qn matches ALL COLUMN LOGGING, and false when none does. The
		/// finally block closes the reader and handle on both paths.
		/// </summary>
		private bool HasAllColumnLogging(string object_owner, string table_name)
		{
			ConnectionHandle aym = null;
			DbConnection2 aym2 = null;
			bool result;
			try
			{
				var uri = "SELECT LOG_GROUP_TYPE FROM DBA_LOG_GROUPS WHERE OWNER = ? AND TABLE_NAME = ?";
				var lStatementParams = new DataValueCollection();
				lStatementParams.Add(new DataValue("@1", (object)object_owner));
				lStatementParams.Add(new DataValue("@2", (object)table_name));
				aym = connection.CreateQueryExecutor(new SessionContext(SqlText.g(uri), 1));
				aym2 = connection.ExecuteQuery(aym, lStatementParams, 0);
				while (aym2.HasRows())
				{
					if (StringUtil.Qn((string)aym2.GetValue(0), "ALL COLUMN LOGGING"))
					{
						result = true;
						return result;
					}
				}
			}
			catch (System.Exception arg)
			{
				throw new SinkException("[Oracle CDC]", "Failed to check the table-level SUPPLEMENTAL logging", arg);
			}
			finally
			{
				if (aym2 != null)
				{
					aym2.Close();
				}
				if (aym != null)
				{
					aym.KU();
				}
			}
			result = false;
			return result;
		}
		/// <summary>
		/// Builds one anonymous PL/SQL block with an ADD_LOGFILE call per file, each name escaped
		/// for its literal, followed by START_LOGMNR. With an empty array, only START_LOGMNR is
		/// issued.
		/// </summary>
		private void StartLogMiner(string[] array, string text)
		{
			ConnectionHandle aym2 = null;
			var stringBuilder = new TextBuilder();
			stringBuilder.NV ("BEGIN ");
			for (int i = 0; i < array.Length; i++)
			{
				stringBuilder.NV ("DBMS_LOGMNR.ADD_LOGFILE(LOGFILENAME => '").NV (EscapeLiteral(array[i]));
				stringBuilder.NV ("' , OPTIONS => ").NV ((object)AddFileOption).NV (" );");
			}
			stringBuilder.NV ("DBMS_LOGMNR.START_LOGMNR(OPTIONS => ");
			// 16 + 2 = 18 is sent as the single OPTIONS number, and text is written after it.
			stringBuilder.NV ((object)(DictFromOnlineCatalog + CommittedDataOnly));
			stringBuilder.NV (" ").NV (text).NV (");");
			stringBuilder.NV ("END;");
			try
			{
				var uri = stringBuilder.ToString();
				aym2 = connection.CreateQueryExecutor(new SessionContext(SqlText.g(uri), 1));
				connection.ExecuteQuery(aym2, null, 0);
			}
			catch (System.Exception arg)
			{
				throw new SinkException("[Oracle CDC]", "Failed to start the LogMiner", arg);
			}
			finally
			{
				if (aym2 != null)
				{
					try
					{
						aym2.KU();
					}
					catch (System.Exception)
					{
					}
				}
			}
		}
		/// <summary>
		/// Errors are wrapped in SinkException. ResetSession, the caller, only logs them.
		/// </summary>
		private void EndLogMiner()
		{
			string uri = "BEGIN DBMS_LOGMNR.END_LOGMNR(); END;";
			ConnectionHandle aym = null;
			try
			{
				aym = connection.CreateQueryExecutor(new SessionContext(SqlText.g(uri), 1));
				connection.ExecuteQuery(aym, new DataValueCollection(), 0);
			}
			catch (System.Exception arg)
			{
				throw new SinkException("[Oracle CDC]", "Failed to end the LogMiner", arg);
			}
			finally
			{
				if (aym != null)
				{
					try
					{
						aym.KU();
					}
					catch (System.Exception)
					{
					}
				}
			}
		}
		/// <summary>
		/// Collects every archived log name whose NEXT_CHANGE# is above text, in SEQUENCE# order.
		/// It then appends the member from the first unarchived online log row, so the online log
		/// is added last.
		/// </summary>
		private string[] GetRedoLogFiles(string text)
		{
			TypedList<string> fuw = new TypedList<string>();
			ConnectionHandle aym = null;
			DbConnection2 aym2 = null;
			try
			{
				var lStatementParams = new DataValueCollection();
				lStatementParams.Add(new DataValue("@1", (object)text));
				var uri = "SELECT NAME FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? order by SEQUENCE#";
				aym = connection.CreateQueryExecutor(new SessionContext(SqlText.g(uri), 1));
				aym2 = connection.ExecuteQuery(aym, lStatementParams, 0);
				while (aym2.HasRows())
				{
					fuw.Add((string)aym2.GetValue(0));
				}
				var uri2 = "SELECT b.MEMBER,a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
				aym = connection.CreateQueryExecutor(new SessionContext(SqlText.g(uri2), 1));
				aym2 = connection.ExecuteQuery(aym, null, 0);
				if (aym2.HasRows())
				{
					fuw.Add((string)aym2.GetValue(0));
				}
			}
			catch (System.Exception arg)
			{
				throw new SinkException("[Oracle CDC]", "Failed to get the redo log files", arg);
			}
			finally
			{
				if (aym2 != null)
				{
					aym2.Close();
				}
				if (aym != null)
				{
					aym.KU();
				}
			}
			return StringUtil.vv(fuw);
		}
		/// <summary>
		/// Difference of the two StringUtil.Qp results, each called with long.MaxValue as second
		/// argument. Callers use only its sign.
		/// </summary>
		private long CompareScn(string text, string text2)
		{
			long result = StringUtil.Qp(text, 9223372036854775807L) - StringUtil.Qp(text2, 9223372036854775807L);
			return result;
		}
		/// <summary>
		/// Returns the FIRST_CHANGE# of the first unarchived online log row, passed through
		/// StringUtil.cm, or null when there is no row.
		/// </summary>
		private string GetCurrentEndScn()
		{
			ConnectionHandle aym = null;
			DbConnection2 aym2 = null;
			try
			{
				var uri = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
				aym = connection.CreateQueryExecutor(new SessionContext(SqlText.g(uri), 1));
				aym2 = connection.ExecuteQuery(aym, null, 0);
				if (aym2.HasRows())
				{
					var result = StringUtil.cm(aym2.GetValue(0));
					return result;
				}
			}
			catch (System.Exception arg)
			{
				throw new SinkException("[Oracle CDC]", "Failed to get the end SCN", arg);
			}
			finally
			{
				if (aym2 != null)
				{
					aym2.Close();
				}
				if (aym != null)
				{
					aym.KU();
				}
			}
			return null;
		}
		/// <summary>
		/// Takes MIN(FIRST_CHANGE#) of the archived logs ending above text, and keeps it when
		/// CompareScn(text, it) is negative, otherwise keeps text. If StringUtil.yv accepts that
		/// result, the first unarchived online log's FIRST_CHANGE# is compared the same way. The
		/// result stays null when neither query gives a row.
		/// </summary>
		private string GetStartPosition(string text)
		{
			string text2 = null;
			ConnectionHandle aym = null;
			DbConnection2 aym2 = null;
			string result;
			try
			{
				var lStatementParams = new DataValueCollection();
				lStatementParams.Add(new DataValue("@1", (object)text));
				var uri = "SELECT MIN(FIRST_CHANGE#) FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? order by SEQUENCE#";
				aym = connection.CreateQueryExecutor(new SessionContext(SqlText.g(uri), 1));
				aym2 = connection.ExecuteQuery(aym, lStatementParams, 0);
				if (aym2.HasRows())
				{
					string text3 = (string)aym2.GetValueConverted(0, 16);
					text2 = ((CompareScn(text, text3) < 0L) ? text3 : text);
				}
				if (StringUtil.yv(text2))
				{
					var uri2 = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
					aym = connection.CreateQueryExecutor(new SessionContext(SqlText.g(uri2), 1));
					aym2 = connection.ExecuteQuery(aym, null, 0);
					if (aym2.HasRows())
					{
						string text3 = (string)aym2.GetValueConverted(0, 16);
						text2 = ((CompareScn(text, text3) < 0L) ? text3 : text);
					}
				}
			}
			catch (System.Exception arg)
			{
				throw new SinkException("[Oracle CDC]", "Failed to get the Start Position", arg);
			}
			finally
			{
				if (aym2 != null)
				{
					aym2.Close();
				}
				if (aym != null)
				{
					aym.KU();
				}
			}
			result = text2;
			return result;
		}
		private string ReplaceParameters(string b)
		{
			var dbStringFormat = ReplacementTemplate.x;
			dbStringFormat.R("@replparam{0}");
			var builder = FormulaPrinter.C();
			builder.MM(dbStringFormat);
			string t = builder.MW(SqlText.g(b).B());
			return t;
		}

		/// <summary>
		/// Doubles each single quote so a name can sit inside a quoted SQL literal, for example
		/// O'BRIEN becomes O''BRIEN. Null stays null.
		/// </summary>
		protected static string EscapeLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Subclasses supply the mine query. Its select-list order decides the column positions the
		/// returned reader exposes.
		/// </summary>
		public abstract string BuildMineQuery(string object_owner, string table_name, ColumnList<ColumnBase> forClauseField, IndexDefinition[] primaryKeyColumns);
		#endregion
		#endregion
	}
}
