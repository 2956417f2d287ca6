/*
 * Reads table changes from Oracle redo logs through LogMiner for replication. ProcessChanges runs
 * first: it picks a start SCN from the saved positions and the available logs, then either records
 * an end SCN or registers log files and starts a LogMiner session. CreateReader then resolves the
 * target table, asks a subclass for the mining SQL through BuildQuery, binds the start SCN taken
 * from the statement filter, and returns a LogMinerReader over the result. On multitenant
 * databases both steps may switch the session to the root container. They record this in
 * Session.Settings.ContainerSwitched so that ProcessChanges or ApplyContainerReset can switch
 * back.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;

namespace Compression
{
	internal abstract class LogMinerCdcBase : ICdcSource
	{
		/// <summary>
		/// Name of the LogMiner SCN column. The subclasses' queries select and filter on it, and
		/// CreateReader looks for it in the statement filter.
		/// </summary>
		protected internal static string ScnColumn = "SCN";

		/// <summary>
		/// Start SCN used when no saved positions exist. While startScn equals it, ProcessChanges
		/// does not start LogMiner.
		/// </summary>
		private static string InitialScn = "0";
		/// <summary>
		/// Passed as OPTIONS to every DBMS_LOGMNR.ADD_LOGFILE call that StartLogMiner emits.
		/// </summary>
		private static int AddFileOption = 3;
		/// <summary>
		/// Added to CommittedDataOnly to form the START_LOGMNR options value, 16 + 2 = 18.
		/// </summary>
		private static int DictionaryFromOnlineCatalog = 16;
		private static int CommittedDataOnly = 2;
		/// <summary>
		/// Container the session is switched into before LogMiner work on a multitenant database
		/// whose session is not already in the root.
		/// </summary>
		private static string RootContainer = "CDB$ROOT";

		protected internal IOracleSession Session;
		private string startScn;
		private string endScn;
		/// <summary>
		/// Saved SCN positions from the last ProcessChanges call. ResolveStartScn searches them
		/// when the logs begin after the requested SCN.
		/// </summary>
		private RowList<object> positions = new RowList<object>();
		private bool active = true;

		public abstract string BuildQuery(string schema, string table, RowList<string> columns, ForeignKeyInfo[] keys, ColumnInfo[] columnInfos, bool quoteColumns);

		public LogMinerCdcBase(IOracleSession session)
		{
			this.Session = session;
		}

		/// <summary>
		/// Must run before CreateReader and the SCN getters, because it sets startScn and endScn.
		/// With saved positions, the smallest non-null one is adjusted by ResolveStartScn;
		/// otherwise the start is InitialScn. When lastPosition is null or lies below startScn,
		/// only the end SCN is queried and nothing is started. Otherwise endScn is cleared. Then,
		/// unless LogMiner already answers or the start is InitialScn, the logs from startScn
		/// onward are added and mining starts.
		/// </summary>
		public void ProcessChanges(RowList<object> savedPositions, object lastPosition)
		{
			string[] logFiles;
			string startPosition;
			if (!(savedPositions == null || savedPositions.GetCount() == 0))
			{
				// Keeps the saved list so that ResolveStartScn can move on to a later saved
				// position.
				positions = savedPositions;
				startScn = ResolveStartScn(FindNextPosition(positions, null));
			}
			else
			{
				startScn = InitialScn;
			}
			// CompareScn also returns CompareGreater for a null lastPosition, so a run with no
			// last position takes this early return.
			if (CompareScn(null, null, null, lastPosition) == DbProvider.CompareGreater)
			{
				endScn = QueryEndScn();
				return;
			}
			endScn = null;
			if (!(IsLogMinerStarted() || StringUtil.AreEqual(startScn, InitialScn)))
			{
				// LogMiner work runs from the root container, and the flag lets the block below
				// restore the configured container.
				if (Session.Settings.IsMultitenant && !Session.Settings.IsRootContainer)
				{
					SetContainer(RootContainer);
					Session.Settings.ContainerSwitched = true;
				}
				logFiles = GetLogFiles(startScn);
				// A start SCN that does not parse as a number becomes 1.
				startPosition = StringUtil.ToLong(startScn, 1L).ToString();
				StartLogMiner(logFiles, startPosition);
			}
			// Runs whether or not LogMiner was started above, so a switch left from an earlier
			// call is undone as well.
			if (Session.Settings.ContainerSwitched)
			{
				SetContainer(Session.Settings.ContainerName);
				Session.Settings.ContainerSwitched = false;
			}
		}

		/// <summary>
		/// Returns the value set by the last ProcessChanges call, which is the same for every
		/// table; the arguments are not used.
		/// </summary>
		public string GetStartScn(string catalog, string schema, string table)
		{
			string result = startScn;
			return result;
		}

		/// <summary>
		/// Null after ProcessChanges took the LogMiner path; it is set only on that method's
		/// early-return path.
		/// </summary>
		public string GetEndScn(string catalog, string schema, string table)
		{
			string result = endScn;
			return result;
		}

		public string GetScnColumn(string catalog, string schema, string table)
		{
			string result = ScnColumn;
			return result;
		}

		/// <summary>
		/// When the statement has no context, target or restrictions, no query runs and the
		/// returned LogMinerReader wraps a null reader. Otherwise the table must resolve to exactly
		/// one match and have a primary key, and the filter must carry an SCN condition; each
		/// failure throws CodedException. On multitenant databases the session is left in the root
		/// container, to be switched back by ApplyContainerReset.
		/// </summary>
		public virtual IResultReader CreateReader(IStatement statement, SchemaContext parameters)
		{
			IResultReader reader = null;
			string schema = null;
			string table = null;
			bool quoteColumns = false;
			ColumnInfo[] columnInfos = null;
			RowList<string> columns = null;
			if (!(statement == null || statement.GetContext() == null || statement.GetContext().GetTarget() == null || statement.GetContext().GetTarget().GetRestrictions() == null))
			{
				SchemaRestrictions restrictions = statement.GetContext().GetTarget().GetRestrictions();
				IExpressionList<EntityProperty> properties = restrictions.GetProperties();
				UriResolver tableRef = restrictions.GetTable();
				string[] toTable = new string[] { "table" };
				ODataRequest[] tables = Session.GetTables(tableRef.GetCatalog(), tableRef.GetSchema(), tableRef.GetTableName(), toTable);
				if (!(tables == null || tables.Length != 1))
				{
					schema = tables[0].GetSchema();
					table = tables[0].GetName();
				}
				else
				{
					throw new CodedException("[Oracle CDC]", StringUtil.Format("The table {0} does not exist.", tableRef.GetTableName()));
				}
				columnInfos = Session.GetColumns(null, schema, table, null);
				// A single ComplexTypeMarker property stands for all columns. It is replaced by
				// one property per table column, and the names are then quoted in the query.
				if (properties.GetCount() == 1 && properties.Get(0) is ComplexTypeMarker)
				{
					quoteColumns = true;
					properties.Clear();
					ColumnInfo[] array = columnInfos;
					for (int index = 0; index < array.Length; index = checked(index + 1))
					{
						ColumnInfo column = array[index];
						properties.Add(new EntityTypeMarker(column.GetName()));
					}
				}
				if (properties.GetCount() > 0)
				{
					columns = new RowList<string>(properties.GetCount());
					using (ExpressionEnumerator<EntityProperty> enumerator = properties.Enumerate())
					{
						while (enumerator.MoveNext())
						{
							EntityProperty property = enumerator.Current;
							columns.Add(property.GetName());
						}
					}
				}
				Direction filter = restrictions.GetFilter();
				ForeignKeyInfo[] keys = Session.GetPrimaryKeys(null, schema, table);
				if (keys == null || keys.Length == 0)
				{
					throw new CodedException("[Oracle CDC]", StringUtil.Format("The CDC does not support the table {0} without primary keys", table));
				}
				string query = BuildQuery(schema, table, columns, keys, columnInfos, quoteColumns);
				// RewriteParameters rewrites the parameter markers of the built query before it is
				// set on the statement.
				statement.SetQuery(new IStatementOptions(QueryOperation.Parse(RewriteParameters(query)), 1));
				SchemaContext queryParameters = new SchemaContext();
				QueryParameter startParameter = null;
				if (filter != null)
				{
					// The constant compared with the SCN column in the filter becomes the start
					// SCN, bound as @replparam1.
					startParameter = UriFormatter.ResolveParameter(parameters, (ConstantExpression)UriFormatter.FindCondition(filter, ScnColumn, false));
					queryParameters.Add(new QueryParameter(StringUtil.Format("@replparam{0}", "1"), startParameter.GetValue(), startParameter.GetDbType(), startParameter.GetSize(), startParameter.GetScale()));
					// The delete query applies its SCN filter twice, once per subquery, so it
					// needs the same value bound a second time as @replparam2.
					if (this is LogMinerDeleteCdc)
					{
						queryParameters.Add(new QueryParameter(StringUtil.Format("@replparam{0}", "2"), startParameter.GetValue(), startParameter.GetDbType(), startParameter.GetSize(), startParameter.GetScale()));
					}
				}
				else
				{
					throw new CodedException("[Oracle CDC]", "Failed to get the start SCN");
				}
				if (Session.Settings.IsMultitenant && !Session.Settings.IsRootContainer)
				{
					SetContainer(RootContainer);
					Session.Settings.ContainerSwitched = true;
				}
				// Checked after the container switch, since it reads V$LOGMNR_CONTENTS for rows of
				// this table after the start SCN.
				if (startParameter != null && HasDictionaryMismatch(tables[0], startParameter.GetText()))
				{
					throw new CodedException("[Oracle CDC]", StringUtil.Format("When analyzing logs with LogMiner, a dictionary mismatch issue was encountered due to metadata changes in the source table '{0}'. Please set DropExisting=true and perform a full replication.", table));
				}
				reader = Session.Execute(statement, queryParameters, 0);
			}
			IResultReader result = new LogMinerReader(reader, columnInfos);
			return result;
		}

		/// <summary>
		/// Returns CompareGreater when position is null or startScn is above it, and
		/// CompareNotGreater otherwise. For example, startScn 500 against position "400" gives
		/// CompareGreater, and against "500" gives CompareNotGreater. The cast requires position to
		/// be a string.
		/// </summary>
		public int CompareScn(string catalog, string schema, string table, object position)
		{
			int result;
			if (position == null)
			{
				result = DbProvider.CompareGreater;
			}
			else
			{
				result = ((Diff(startScn, (string)position) > 0) ? DbProvider.CompareGreater : DbProvider.CompareNotGreater);
			}
			return result;
		}

		/// <summary>
		/// Undoes a root-container switch left by CreateReader or ProcessChanges by restoring
		/// Session.Settings.ContainerName. With no switch recorded it does nothing.
		/// </summary>
		public void ApplyContainerReset(string catalog, string schema, string table, object position)
		{
			if (Session.Settings.ContainerSwitched)
			{
				SetContainer(Session.Settings.ContainerName);
				Session.Settings.ContainerSwitched = false;
			}
		}

		public bool SupportsTransactions()
		{
			bool result = true;
			return result;
		}

		public virtual bool IsCompactMode()
		{
			bool result = false;
			return result;
		}

		public bool SupportsSnapshot()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Maps an Oracle datetime type name to a code: 1 TIMESTAMP, 2 TIMESTAMP WITH LOCAL TIME
		/// ZONE, 3 TIMESTAMP WITH TIME ZONE, 4 DATE. Whitespace, parentheses and digits are removed
		/// first, so "TIMESTAMP(6) WITH TIME ZONE" becomes "TIMESTAMPWITHTIMEZONE" and maps to 3.
		/// Any other name is logged and treated as 1.
		/// </summary>
		public int GetDateTypeCode(string dataType)
		{
			string normalized = Regex.Replace(dataType, "[\\s()\\d]+", "").ToUpper();
			int result = 1;
			if (StringUtil.SameText(normalized, "TIMESTAMP"))
			{
				result = 1;
			}
			else if (StringUtil.SameText(normalized, "TIMESTAMPWITHLOCALTIMEZONE"))
			{
				result = 2;
			}
			else if (StringUtil.SameText(normalized, "TIMESTAMPWITHTIMEZONE"))
			{
				result = 3;
			}
			else if (StringUtil.SameText(normalized, "DATE"))
			{
				result = 4;
			}
			else
			{
				if (Session.GetConnection().GetLogger() != null)
				{
					Session.GetConnection().GetLogger().Log(2, LogCategory.Replication, dataType + " is not a valid datetime_datatype.", new object[0]);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the first column whose name matches by StringUtil.AreEqual. Returns null when
		/// none matches or the array is null.
		/// </summary>
		protected internal ColumnInfo FindColumn(ColumnInfo[] columns, string name)
		{
			ColumnInfo result;
			if (columns == null)
			{
				result = null;
			}
			else
			{
				ColumnInfo[] array = columns;
				for (int index = 0; index < array.Length; index = checked(index + 1))
				{
					ColumnInfo column = array[index];
					if (StringUtil.AreEqual(column.GetName(), name))
					{
						result = column;
						return result;
					}
				}
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Doubles single quotes so the value can sit inside a SQL string literal, for example it's
		/// becomes it''s; null stays null.
		/// </summary>
		protected internal static string EscapeLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Probes V$LOGMNR_CONTENTS for one row. Any exception, not only one from an inactive
		/// session, is logged and read as not started.
		/// </summary>
		private bool IsLogMinerStarted()
		{
			bool result;
			try
			{
				string query = "SELECT * FROM V$LOGMNR_CONTENTS WHERE ROWNUM = 1;";
				Session.ExecuteSql(query, (SchemaContext)null);
				if (Session.GetConnection().GetLogger() != null)
				{
					Session.GetConnection().GetLogger().Log(2, LogCategory.Replication, "LogMiner has started.", new object[0]);
				}
				result = true;
			}
			catch (Exception ex)
			{
				if (Session.GetConnection().GetLogger() != null)
				{
					Session.GetConnection().GetLogger().Log(2, LogCategory.Replication, "LogMiner has not started. Exception message:" + StringUtil.GetMessage(ex), new object[0]);
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns the smallest non-null value greater than after, or the smallest overall when
		/// after is empty; if none qualifies, after itself is returned. For values 50, 20, 80 and
		/// after "30" the result is "50"; with after null it is "20".
		/// </summary>
		private string FindNextPosition(RowList<object> values, string after)
		{
			string result = null;
			using (ItemEnumerator<object> enumerator = values.Enumerate())
			{
				while (enumerator.MoveNext())
				{
					object value = enumerator.Current;
					string text;
					if (value == null)
					{
						continue;
					}
					text = StringUtil.ToText(value);
					if (StringUtil.IsEmpty(after) || Diff(text, after) > 0)
					{
						if (result == null || Diff(text, result) < 0)
						{
							result = text;
						}
					}
				}
			}
			if (StringUtil.IsEmpty(result))
			{
				result = after;
			}
			return result;
		}

		/// <summary>
		/// Runs ALTER SESSION SET CONTAINER with the quoted name. Failures are rethrown as
		/// CodedException carrying the SQL text.
		/// </summary>
		private void SetContainer(string container)
		{
			IStatement statement = null;
			IResultReader reader = null;
			string text = null;
			try
			{
				try
				{
					text = "alter session set container=" + Session.QuoteIdentifier(container);
					IStatementOptions toSqlQuery = new IStatementOptions(QueryOperation.Parse(text), 1);
					statement = Session.CreateStatement(toSqlQuery);
					reader = Session.Execute(statement, new SchemaContext(), 0);
				}
				catch (Exception ex)
				{
					throw new CodedException("[Oracle CDC]", StringUtil.Format("Alter session set container failed. {0}", text), ex);
				}
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				if (statement != null)
				{
					statement.Close();
				}
			}
		}

		/// <summary>
		/// Returns true when V$LOGMNR_CONTENTS holds at least one STATUS 2 row for this table after
		/// scn. Values are put into literals through EscapeLiteral rather than bound as parameters,
		/// and close errors are ignored.
		/// </summary>
		private bool HasDictionaryMismatch(ODataRequest table, string scn)
		{
			IStatement statement = null;
			IResultReader reader = null;
			DecimalBuilder builder = new DecimalBuilder();
			builder.Append("SELECT 1 FROM V$LOGMNR_CONTENTS WHERE STATUS = 2");
			builder.Append(" AND SCN > '").Append(EscapeLiteral(scn)).Append("'");
			builder.Append(" AND SEG_OWNER = '").Append(EscapeLiteral(table.GetSchema())).Append("'");
			builder.Append(" AND TABLE_NAME = '").Append(EscapeLiteral(table.GetName())).Append("'");
			string toSqlQuery = builder.ToString();
			try
			{
				IStatementOptions toSqlQuery2 = new IStatementOptions(QueryOperation.Parse(toSqlQuery), 1);
				statement = Session.CreateStatement(toSqlQuery2);
				reader = Session.Execute(statement, null, 0);
				return reader.Read();
			}
			finally
			{
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Builds one anonymous PL/SQL block and runs it as a single statement. The block adds each
		/// log file with AddFileOption, then calls DBMS_LOGMNR.START_LOGMNR with the summed options
		/// followed by startPosition.
		/// </summary>
		private void StartLogMiner(string[] logFiles, string startPosition)
		{
			IStatement statement = null;
			DecimalBuilder builder = new DecimalBuilder();
			builder.Append("BEGIN ");
			string[] array = logFiles;
			int index = 0;
			while (index < array.Length)
			{
				string logFile = array[index];
				builder.Append("DBMS_LOGMNR.ADD_LOGFILE(LOGFILENAME => '").Append(EscapeLiteral(logFile));
				builder.Append("' , OPTIONS => ").Append(AddFileOption).Append(" );");
				index = checked(index + 1);
			}
			builder.Append("DBMS_LOGMNR.START_LOGMNR(OPTIONS => ").Append(DictionaryFromOnlineCatalog + CommittedDataOnly).Append("");
			builder.Append(startPosition).Append(");");
			builder.Append("END;");
			try
			{
				try
				{
					IStatementOptions toSqlQuery = new IStatementOptions(QueryOperation.Parse(builder.ToString()), 1);
					statement = Session.CreateStatement(toSqlQuery);
					Session.Execute(statement, null, 0);
				}
				catch (Exception ex)
				{
					throw new CodedException("[Oracle CDC]", "Failed to start the LogMiner", ex);
				}
			}
			finally
			{
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Lists the archived logs whose NEXT_CHANGE# lies above scn, in SEQUENCE# order. It then
		/// appends the member from the first row of the unarchived online log query, so mining can
		/// reach changes that are not yet archived.
		/// </summary>
		private string[] GetLogFiles(string scn)
		{
			RowList<string> collection = new RowList<string>();
			IStatement statement = null;
			IResultReader reader = null;
			try
			{
				try
				{
					SchemaContext parameters = new SchemaContext();
					parameters.Add(new QueryParameter("@1", scn));
					string csqlquery = "SELECT NAME FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? and STANDBY_DEST = 'NO' order by SEQUENCE#";
					IStatementOptions toSqlQuery = new IStatementOptions(QueryOperation.Parse(csqlquery), 1);
					statement = Session.CreateStatement(toSqlQuery);
					reader = Session.Execute(statement, parameters, 0);
					while (reader.Read())
					{
						collection.Add((string)reader.GetValue(0));
					}
					string csqlquery2 = "SELECT b.MEMBER,a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
					IStatementOptions toSqlQuery2 = new IStatementOptions(QueryOperation.Parse(csqlquery2), 1);
					statement = Session.CreateStatement(toSqlQuery2);
					reader = Session.Execute(statement, null, 0);
					if (reader.Read())
					{
						collection.Add((string)reader.GetValue(0));
					}
				}
				catch (Exception ex)
				{
					throw new CodedException("[Oracle CDC]", "Failed to get the redo log files", ex);
				}
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				if (statement != null)
				{
					statement.Close();
				}
			}
			return StringUtil.ToArray(collection);
		}

		/// <summary>
		/// Signed difference of two numeric strings, for example Diff("100", "40") is 60. A value
		/// that does not parse counts as long.MaxValue.
		/// </summary>
		private long Diff(string first, string second)
		{
			long result = StringUtil.ToLong(first, long.MaxValue) - StringUtil.ToLong(second, long.MaxValue);
			return result;
		}

		/// <summary>
		/// Returns one below the current boundary. On version 10 or older the boundary is the
		/// FIRST_CHANGE# of the unarchived online log; otherwise it is V$DATABASE.CURRENT_SCN. For
		/// CURRENT_SCN 5000 it returns "4999", and it returns null when the query yields no row.
		/// </summary>
		private string QueryEndScn()
		{
			IStatement statement = null;
			IResultReader reader = null;
			string result = null;
			try
			{
				try
				{
					string csqlquery = ((Session.Settings.Version.Major <= 10) ? "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'" : "SELECT CURRENT_SCN FROM V$DATABASE");
					IStatementOptions toSqlQuery = new IStatementOptions(QueryOperation.Parse(csqlquery), 1);
					statement = Session.CreateStatement(toSqlQuery);
					reader = Session.Execute(statement, null, 0);
					if (reader.Read())
					{
						string text = StringUtil.ToText(reader.GetValue(0));
						result = StringUtil.FromLong(StringUtil.ToLong(text, 1L) - 1L);
					}
				}
				catch (Exception ex)
				{
					throw new CodedException("[Oracle CDC]", "Failed to get the end SCN", ex);
				}
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				if (statement != null)
				{
					statement.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// Moves scn forward to where the available logs begin. It takes the earliest FIRST_CHANGE#
		/// among archived logs ending after scn, or the unarchived online log's FIRST_CHANGE# if
		/// that gives nothing, and keeps scn when scn is already later. If the result lies beyond
		/// scn, it is advanced to the next saved position above it. For example, with saved
		/// positions 100 and 250, scn 100 and logs starting at 200, the result is 250.
		/// </summary>
		private string ResolveStartScn(string scn)
		{
			string result = null;
			IStatement statement = null;
			IResultReader reader = null;
			try
			{
				try
				{
					SchemaContext parameters = new SchemaContext();
					parameters.Add(new QueryParameter("@1", scn));
					string csqlquery = "SELECT MIN(FIRST_CHANGE#) FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? and STANDBY_DEST = 'NO' order by SEQUENCE#";
					IStatementOptions toSqlQuery = new IStatementOptions(QueryOperation.Parse(csqlquery), 1);
					statement = Session.CreateStatement(toSqlQuery);
					reader = Session.Execute(statement, parameters, 0);
					if (reader.Read())
					{
						string text = (string)reader.GetTypedValue(0, 16);
						if (Diff(scn, text) < 0)
						{
							result = text;
						}
						else
						{
							result = scn;
						}
					}
					// Falls back to the online log only when the archived-log query produced no
					// usable value.
					if (StringUtil.IsEmpty(result))
					{
						string csqlquery2 = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
						IStatementOptions toSqlQuery2 = new IStatementOptions(QueryOperation.Parse(csqlquery2), 1);
						statement = Session.CreateStatement(toSqlQuery2);
						reader = Session.Execute(statement, null, 0);
						if (reader.Read())
						{
							string text2 = (string)reader.GetTypedValue(0, 16);
							if (Diff(scn, text2) < 0)
							{
								result = text2;
							}
							else
							{
								result = scn;
							}
						}
					}
				}
				catch (Exception ex)
				{
					throw new CodedException("[Oracle CDC]", "Failed to get the Start Position", ex);
				}
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				if (statement != null)
				{
					statement.Close();
				}
			}
			if (Diff(result, scn) > 0)
			{
				result = FindNextPosition(positions, result);
			}
			return result;
		}

		private string RewriteParameters(string query)
		{
			ParameterContext context = ParameterContext.Default;
			context.Register("@replparam{0}");
			SqlRewriter rewriter = SqlRewriter.Create();
			rewriter.SetContext(context);
			string result = rewriter.Rewrite(QueryOperation.Parse(query).GetText());
			return result;
		}
	}
}
