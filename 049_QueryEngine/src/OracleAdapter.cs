/*
 * Adapts the generic sync schema driver to an Oracle database reached through the
 * System.Data.CData.OracleOci provider. Open fixes the maximum table name length, and the methods
 * that build table names shorten them to it. A merge into a target runs between FinishTable, which
 * reads the target's indexes and primary-key constraints into indexEntries and disables them, and
 * PrepareTable, which re-enables them and removes those entries. Temp tables made by
 * CreateTempTableFrom are recorded in tempTables, so index handling skips them and merges truncate
 * them once they have been used as a source. Change capture uses LogMiner or Flashback readers,
 * chosen by ResetTableState and built once by CreateStatementBuilder.
 */
using System;
using System.Linq;

namespace QueryEngine
{
	internal class OracleAdapter : SqlSyncSchemaDriver
	{
		/// <summary>
		/// Limit used when shortening and truncating table names; it is set in Open, so it holds
		/// its usable value only after Open has run.
		/// </summary>
		private int tableNameMaxSize;
		/// <summary>
		/// Built on the first CreateStatementBuilder call and reused after that; Close releases it.
		/// </summary>
		private ICdcSource cdcSource = null;
		/// <summary>
		/// Index and constraint entries recorded by FinishTable, each holding the table name, the
		/// index name and the constraint type; PrepareTable consumes and removes them.
		/// </summary>
		private ValueList <ParamEntry> indexEntries = new ValueList <ParamEntry>();
		/// <summary>
		/// Names of temp tables made by CreateTempTableFrom; it stays null until the first one is
		/// made.
		/// </summary>
		private TypedList < string > tempTables = null;
		/// <summary>
		/// Chooses the LogMiner readers over the Flashback readers; ResetTableState sets it.
		/// </summary>
		private bool useLogMiner = true;
		/// <summary>
		/// When true, FinishTable and PrepareTable leave tables listed in tempTables alone.
		/// </summary>
		private bool ignoreTempTables = true;

		public OracleAdapter (AdapterOptions b): base (b)
		{
		}

		public override void Open ()
		{
			base.Open ();
			lastAffectedCount = RealDbConnectionBase.SchemaFlag;
			// The setting text is parsed with 30 as the second argument; values above 30, and -1,
			// are clamped to 30 below. For example, 64 becomes 30 and 20 stays 20.
			tableNameMaxSize = StringUtil.ParseInt (GetConnectionSetting ("tablenamemaxsize"), 30);

			if (tableNameMaxSize > 30 || tableNameMaxSize == - 1) {
				tableNameMaxSize = 30;
			}
		}

		/// <summary>
		/// Logs the call at info level and returns the result of GetCDataColumns for the same three
		/// arguments, once the connection has been opened.
		/// </summary>
		public override ColumnMetadata[] GetColumns (string b, string c, string m)
		{
			EnsureOpened ();
			ColumnMetadata[] o;
			LogInfo (StringUtil.FormatMessage ("Invoking getColumns({0}, {1}, {2})", b, c, m), RealDbConnectionBase.InfoLogLevel);
			o = GetCDataColumns (b, c, m);
			return o;
		}

		protected internal override DataProviderBase CreateDriver (string b, string c, SynchronizedTable < string, string > m)
		{
			// The arguments are not used; every call returns the adapter for this single provider
			// name.
			DataProviderBase o = DataProviderBase.GetAdapterForProvider ("System.Data.CData.OracleOci");
			return o;
		}

		protected internal override DdlTypeRewriter CreateMetaDataFormat ()
		{
			// A new rewriter is built on each call, carrying the length limit that Open set.
			DdlTypeRewriter b = new IndexOfRewriter (this, tableNameMaxSize, false, true);
			return b;
		}

		/// <summary>
		/// Builds the type table that maps generic type descriptions to Oracle type names. Several
		/// entries share a Name, such as NUMBER and TIMESTAMP, and are told apart by Length and
		/// Description. VARCHAR2 entries keep "{0}" in DefaultValue for the length to be filled in.
		/// </summary>
		protected internal override CellBatch CreateDataTypeTable ()
		{
			CellBatch b = new CellBatch ();
			ConnectionOptions c = new ConnectionOptions ();
			c.Name = "VARCHAR2";
			c.Length = 16;
			c.Scale = 4000;
			c.DefaultValue = "VARCHAR2({0})";
			c.Caption = "length";
			c.Description = "VARCHAR";
			c.IsEnabled = false;
			c.IsVisible = true;
			c.Format = null;
			c.Category = null;
			b.Add (c);
			ConnectionOptions m = new ConnectionOptions ();
			m.Name = "CLOB";
			m.Length = 16;
			m.Scale = int.MaxValue;
			m.DefaultValue = "CLOB";
			m.Caption = null;
			m.Description = "VARCHAR";
			m.IsEnabled = true;
			m.IsVisible = true;
			m.Format = null;
			m.Category = null;
			b.Add (m);
			ConnectionOptions o = new ConnectionOptions ();
			o.Name = "NUMBER";
			o.Length = 3;
			o.Scale = 38;
			o.DefaultValue = "NUMBER";
			o.Caption = null;
			o.Description = "BIT";
			o.IsEnabled = true;
			o.IsVisible = true;
			o.Format = null;
			o.Category = null;
			b.Add (o);
			ConnectionOptions r = new ConnectionOptions ();
			r.Name = "BLOB";
			r.Length = 1;
			r.Scale = int.MaxValue;
			r.DefaultValue = "BLOB";
			r.Caption = null;
			r.Description = "BINARY";
			r.IsEnabled = true;
			r.IsVisible = true;
			r.Format = null;
			r.Category = null;
			b.Add (r);
			ConnectionOptions ab = new ConnectionOptions ();
			ab.Name = "NUMBER";
			ab.Length = 12;
			ab.Scale = 38;
			ab.DefaultValue = "NUMBER";
			ab.Caption = null;
			ab.Description = "BIGINT";
			ab.IsEnabled = true;
			ab.IsVisible = true;
			ab.Format = null;
			ab.Category = null;
			b.Add (ab);
			ConnectionOptions ad = new ConnectionOptions ();
			ad.Name = "NUMBER";
			ad.Length = 11;
			ad.Scale = 38;
			ad.DefaultValue = "NUMBER";
			ad.Caption = null;
			ad.Description = "INTEGER";
			ad.IsEnabled = true;
			ad.IsVisible = true;
			ad.Format = null;
			ad.Category = null;
			b.Add (ad);
			ConnectionOptions af = new ConnectionOptions ();
			af.Name = "NUMBER";
			af.Length = 10;
			af.Scale = 38;
			af.DefaultValue = "NUMBER";
			af.Caption = null;
			af.Description = "SMALLINT";
			af.IsEnabled = true;
			af.IsVisible = true;
			af.Format = null;
			af.Category = null;
			b.Add (af);
			ConnectionOptions aj = new ConnectionOptions ();
			aj.Name = "NUMBER";
			aj.Length = 15;
			aj.Scale = 38;
			aj.DefaultValue = "NUMBER";
			aj.Caption = null;
			aj.Description = "FLOAT";
			aj.IsEnabled = true;
			aj.IsVisible = true;
			aj.Format = null;
			aj.Category = null;
			b.Add (aj);
			ConnectionOptions am = new ConnectionOptions ();
			am.Name = "NUMBER";
			am.Length = 8;
			am.Scale = 38;
			am.DefaultValue = "NUMBER";
			am.Caption = null;
			am.Description = "DOUBLE";
			am.IsEnabled = true;
			am.IsVisible = true;
			am.Format = null;
			am.Category = null;
			b.Add (am);
			ConnectionOptions ao = new ConnectionOptions ();
			ao.Name = "NUMBER";
			ao.Length = 7;
			ao.Scale = 38;
			ao.DefaultValue = "NUMBER";
			ao.Caption = null;
			ao.Description = "DECIMAL";
			ao.IsEnabled = true;
			ao.IsVisible = true;
			ao.Format = null;
			ao.Category = null;
			b.Add (ao);
			ConnectionOptions aq = new ConnectionOptions ();
			aq.Name = "DATE";
			aq.Length = 5;
			aq.Scale = 7;
			aq.DefaultValue = "DATE";
			aq.Caption = null;
			aq.Description = "DATE";
			aq.IsEnabled = true;
			aq.IsVisible = true;
			aq.Format = null;
			aq.Category = null;
			b.Add (aq);
			ConnectionOptions ar = new ConnectionOptions ();
			ar.Name = "TIMESTAMP";
			ar.Length = 17;
			ar.Scale = 11;
			ar.DefaultValue = "TIMESTAMP";
			ar.Caption = null;
			ar.Description = "TIME";
			ar.IsEnabled = true;
			ar.IsVisible = true;
			ar.Format = null;
			ar.Category = null;
			b.Add (ar);
			ConnectionOptions av = new ConnectionOptions ();
			av.Name = "TIMESTAMP";
			av.Length = 6;
			av.Scale = 11;
			av.DefaultValue = "TIMESTAMP";
			av.Caption = null;
			av.Description = "TIMESTAMP";
			av.IsEnabled = true;
			av.IsVisible = true;
			av.Format = null;
			av.Category = null;
			b.Add (av);
			ConnectionOptions ay = new ConnectionOptions ();
			// The UUID entry is a VARCHAR2 of 36, with both IsEnabled and IsVisible false.
			ay.Name = "VARCHAR2(36)";
			ay.Length = 9;
			ay.Scale = 36;
			ay.DefaultValue = "VARCHAR2({0})";
			ay.Caption = null;
			ay.Description = "UUID";
			ay.IsEnabled = false;
			ay.IsVisible = false;
			ay.Format = null;
			ay.Category = null;
			b.Add (ay);
			CellBatch bc = b;
			return bc;
		}

		public override AlterResult TransferRows (DbConnection2 b, QueryField c, AlterOptions m)
		{
			// The flag below is cleared on the object that Clone returns, and that object is what
			// the base call receives.
			AlterOptions o = m.Clone ();

			// When mode 1 and option bit 32 are both set, bit 32 is cleared and a warning is
			// logged. For example, Options 33 becomes 1.
			if (o.HasMode (1) && o.HasOption (32)) {
				o.Options &= ~32;
				WriteLog (RealDbConnectionBase.WarningLogLevel, "[" + GetUserConnectionId () + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
			}

			AlterResult r = base.TransferRows (b, c, o);
			return r;
		}

		/// <summary>
		/// Merges rows from b into c. Key columns are those of c's columns that
		/// SqlStatements.IsKeyColumn accepts under m. A merge runs only on a supported server
		/// version; otherwise a DataException is thrown.
		/// </summary>
		public override void ExecuteMerge (QueryField b, QueryField c, AlterOptions m)
		{

			if (!IsServerVersionSupported ()) {
				throw new DataException (ErrorMessages.Format ("The merge operation is not supported in {0} data base.", GetProviderName ()));
			}

			ColumnMetadata[] o = GetColumns (c.GetSchemaName (), c.GetTableName (), c.GetColumnName ());
			TypedList < string > r = new TypedList < string > ();
			TypedList < int > ab = new TypedList < int > ();
			int ad = 0, af = o.Length;

			// Collects every column's display name and records the positions of the key columns.
			// For example, for columns ID, NAME and AGE with ID as the key, r is [ID, NAME, AGE]
			// and ab is [0].
			while (ad < af) {
				ColumnMetadata aj = o [ad];
				r.Add (aj.GetDisplayName ());
				if (SqlStatements.IsKeyColumn (aj, m)) {
					ab.Add (ad);
				}
				ad++;
			}

			int[] am = new int[ab.CountItems ()];
			ad = 0;

			while (ad < am.Length) {
				am[ad] = ab.GetAt (ad);
				ad++;
			}

			// ao is the target (c) and aq is the source (b), both shortened to the length limit
			// before they are qualified.
			string ao = GetTableQualifiedName (RealDbConnectionBase.ShortenTableNameOf (c, tableNameMaxSize));
			string aq = GetTableQualifiedName (RealDbConnectionBase.ShortenTableNameOf (b, tableNameMaxSize));
			string ar = BuildMergeStatement (ao, aq, r, am);
			// Indexes on the target are suspended before the merge and restored after it, also
			// when the merge throws.
			FinishTable (c);
			try {
				ExecuteAndRelease (new SessionContext (new SqlText (ar, null, CommandKind.Native), 1), null, 0);
			} finally {
				PrepareTable (c);
			}

			// A source that is a registered temp table is emptied after the merge; a failed
			// truncate is logged and does not fail the merge.
			if (tempTables != null) {
				if (tempTables.Contains (b.GetColumnName ())) {
					try {
						ExecuteAndRelease (new SessionContext (new SqlText ("TRUNCATE TABLE " + aq, null, CommandKind.Native), 1), null, 0);
					} catch (Exception av) {
						LogFormatted (RealDbConnectionBase.DefaultLogLevel, "Truncating table is failed, ERROR: {0}", StringUtil.GetErrorMessage (av));
					}
				}
			}
		}

		/// <summary>
		/// Re-enables what FinishTable disabled for this table. Entries labelled "P" get ENABLE
		/// CONSTRAINT and all others get ALTER INDEX ... REBUILD.
		/// </summary>
		public override void PrepareTable (QueryField b)
		{
			QueryField c = RealDbConnectionBase.ShortenTableNameOf (b, tableNameMaxSize);

			if (tempTables != null && tempTables.Contains (c.GetColumnName ()) && ignoreTempTables) {
				LogFormatted (RealDbConnectionBase.InfoLogLevel, "Ignore PostWrite when the '{0}' table is the temp table. ", c.GetColumnName ());
			} else {
				try {
					// Walks the list backwards so that RemoveAt does not shift entries that have
					// not been visited yet.
					int m = indexEntries.GetCount () - 1;

					while (m >= 0) {
						ParamEntry o = indexEntries.GetAt (m);

						if (StringUtil.EqualsIgnoreCase (o.Name, c.GetColumnName ())) {
							if (StringUtil.EqualsIgnoreCase ("P", o.Label)) {
								LogFormatted (RealDbConnectionBase.InfoLogLevel, "Enable the '{0}' primary key. ", o.Value);
								ExecuteAndRelease (new SessionContext (new SqlText ("ALTER TABLE " + GetTableQualifiedName (c) + " ENABLE CONSTRAINT " + o.Value, null, CommandKind.Native), 1), null, 0);
							} else {
								LogFormatted (RealDbConnectionBase.InfoLogLevel, "Enable the '{0}' index.", o.Value);
								ExecuteAndRelease (new SessionContext (new SqlText ("ALTER INDEX " + o.Value + " REBUILD", null, CommandKind.Native), 1), null, 0);
							}

							// Only entries that were re-enabled are removed. If a statement
							// throws, the catch below logs the error, and the entries not reached
							// yet stay in the list.
							indexEntries.RemoveAt (m);
						}

						m--;
					}

				} catch (Exception r) {
					LogFormatted (RealDbConnectionBase.DefaultLogLevel, "Invoking postWrite is failed, ERROR: {0}", StringUtil.GetErrorMessage (r));
				}
			}
		}

		/// <summary>
		/// Reads the table's indexes and their constraint types into indexEntries, then disables
		/// them: ALTER TABLE ... DISABLE CONSTRAINT for "P" entries and ALTER INDEX ... UNUSABLE
		/// for the others. Errors are logged, not thrown.
		/// </summary>
		public override void FinishTable (QueryField b)
		{
			QueryField c = RealDbConnectionBase.ShortenTableNameOf (b, tableNameMaxSize);

			if (tempTables != null && tempTables.Contains (c.GetColumnName ()) && ignoreTempTables) {
				LogFormatted (RealDbConnectionBase.InfoLogLevel, "Ignore PreWrite when the '{0}' table is the temp table. ", c.GetColumnName ());
			} else {
				TextBuilder m = new TextBuilder ();

				if (!StringUtil.IsNullOrEmpty (c.GetTableName ())) {
					// The value from GetTableName is matched against TABLE_OWNER. Single quotes
					// are doubled inside the literal, so O'X becomes 'O''X'.
					m.Append (" i.TABLE_OWNER='").Append (c.GetTableName ().Replace ("'", "''")).Append ("'");
				}

				// The value from GetColumnName is matched against TABLE_NAME; AND is added only
				// when an owner condition is already present.
				if (!StringUtil.IsNullOrEmpty (c.GetColumnName ()) && m.Length () > 0) {
					m.Append (" AND ");
					m.Append (" i.TABLE_NAME='").Append (c.GetColumnName ().Replace ("'", "''")).Append ("'");
				} else if (!StringUtil.IsNullOrEmpty (c.GetColumnName ()) && m.Length () == 0) {
					m.Append (" i.TABLE_NAME='").Append (c.GetColumnName ().Replace ("'", "''")).Append ("'");
				}

				// The LEFT JOIN keeps indexes that have no constraint; their CONSTRAINT_TYPE reads
				// as "" through the default below.
				m.Insert (0, "SELECT i.INDEX_NAME, c.CONSTRAINT_TYPE FROM ALL_INDEXES i LEFT JOIN USER_CONSTRAINTS c ON i.INDEX_NAME=c.CONSTRAINT_NAME AND i.TABLE_OWNER=c.OWNER WHERE ");
				DataReaderWrapper o = null;

				try {
					try {
						o = ExecuteSimpleQuery (m.ToString (), new DataValueCollection ());

						while (o.Read ()) {
							ParamEntry r = new ParamEntry ();
							r.Name = c.GetColumnName ();
							r.Value = o.GetStringOrDefault ("INDEX_NAME", "");
							r.Label = o.GetStringOrDefault ("CONSTRAINT_TYPE", "");
							indexEntries.Add (r);
						}
					} finally {
						// The reader is disposed before the ALTER statements below are run.
						if (o != null) {
							o.Dispose ();
						}
					}

					int ab = 0;

					// Every entry whose name matches this table is disabled, including entries
					// added by earlier calls, and all of them stay in the list for PrepareTable.
					while (ab < indexEntries.GetCount ()) {
						ParamEntry ad = indexEntries.GetAt (ab);

						if (StringUtil.EqualsIgnoreCase (ad.Name, c.GetColumnName ())) {
							if (StringUtil.EqualsIgnoreCase ("P", ad.Label)) {
								LogFormatted (RealDbConnectionBase.InfoLogLevel, "Disable the '{0}' primary key. ", ad.Value);
								ExecuteAndRelease (new SessionContext (new SqlText ("ALTER TABLE " + GetTableQualifiedName (c) + " DISABLE CONSTRAINT " + ad.Value, null, CommandKind.Native), 1), null, 0);
							} else {
								LogFormatted (RealDbConnectionBase.InfoLogLevel, "Disable the '{0}' index.", ad.Value);
								ExecuteAndRelease (new SessionContext (new SqlText ("ALTER INDEX " + ad.Value + " UNUSABLE", null, CommandKind.Native), 1), null, 0);
							}
						}

						ab++;
					}
				} catch (Exception af) {
					LogFormatted (RealDbConnectionBase.DefaultLogLevel, "Invoking preWrite is failed. ERROR: {0}", StringUtil.GetErrorMessage (af));
				}
			}
		}

		/// <summary>
		/// Creates a global temporary table in b's table-name slot, named from c's column-name slot
		/// and shaped like the columns found under b's own names. Both names are normalized, and
		/// the table name is truncated to the length limit. Each is upper-cased when identifierCase
		/// is upper case.
		/// </summary>
		public override QueryField CreateTempTableFrom (QueryField b, QueryField c, bool m, AlterOptions o)
		{
			string r = IdentifierQuoter2.Normalize (b.GetColumnName (), identifierCase);
			r = RealDbConnectionBase.TruncateName (r, tableNameMaxSize);
			r = identifierCase.IsUpperCase () ? StringUtil.ToUpper (r) : r;
			string ab = IdentifierQuoter2.Normalize (b.GetTableName (), identifierCase);
			ab = identifierCase.IsUpperCase () ? StringUtil.ToUpper (ab) : ab;
			string ad = IdentifierQuoter2.Normalize (c.GetColumnName (), identifierCase);
			ad = RealDbConnectionBase.TruncateName (ad, tableNameMaxSize);
			ad = identifierCase.IsUpperCase () ? StringUtil.ToUpper (ad) : ad;
			QueryField af = new QueryField (null, ab, ad, ad);

			// With m set, any existing table of that name is removed first.
			if (m) {
				DropTableIfExists (af);
			}

			try {
				ColumnMetadata[] aj = GetColumns (b.GetSchemaName (), b.GetTableName (), r);

				// A source with no columns gives nothing to copy; this exception and any other
				// from creation are wrapped into one provider error that names the temp table.
				if (aj == null || aj.Length < 1) {
					throw new System.Exception ("Lack of the column information.");
				}

				SqlStatements.CreateTableWithColumns (this, af, aj, "GLOBAL TEMPORARY", "PRESERVE", o);
				ignoreTempTables = true;
			} catch (System.Exception am) {
				throw ErrorMessages.CreateException (GetProviderName (), "Failed to create the temp table '{0}'. Error message: [{1}].", af == null ? "" : af.GetQualifiedName (), StringUtil.GetErrorMessage (am));
			}

			if (tempTables == null) {
				tempTables = new TypedList < string > ();
			}

			// Registering the name makes FinishTable and PrepareTable skip this table, and makes
			// ExecuteMerge truncate it after it has been used as a source.
			tempTables.Add (af.GetColumnName ());
			QueryField ao = af;
			return ao;
		}

		/// <summary>
		/// Turns a query tree into Oracle SQL: the rewriter from CreateMetaDataFormat edits the
		/// query first, then BuildPagedQuery prints it with any row limits applied.
		/// </summary>
		public override string GetQueryString (IQueryNode b)
		{
			SqlText c = new SqlText (b);
			DdlTypeRewriter m = CreateMetaDataFormat ();

			if (m != null) {
				m.ProcessQuery (c);
			}

			IdentifierFormatter o = new IdentifierFormatter ();
			o.SetIdentifierCase (this.identifierCase);
			string r = BuildPagedQuery (c, this.identifierCase, o);
			return r;
		}

		public override ICdcSource CreateStatementBuilder (bool b)
		{
			ICdcSource c;

			// The reader is chosen only on the first call. Later calls return the same instance
			// whatever b or useLogMiner hold then, so ResetTableState must run before the first
			// call to have any effect.
			if (cdcSource == null) {
				if (useLogMiner) {
					if (b) {
						cdcSource = new SyncLogMinerSource (this);
					} else {
						cdcSource = new LogMinerSource (this);
					}
				} else {
					if (b) {
						cdcSource = new ActiveRowsReader (this);
					} else {
						cdcSource = new DeletedRowsReader (this);
					}
				}
			}

			c = cdcSource;
			return c;
		}

		/// <summary>
		/// Chooses the capture method for a table. LogMiner is checked first, Flashback is the
		/// fallback, and a SinkException is thrown when neither is available.
		/// </summary>
		public override void ResetTableState (QueryField b)
		{
			if (IsLogMinerEnabled (b)) {
				useLogMiner = true;
			} else if (IsFlashbackEnabled (b.GetColumnName ())) {
				useLogMiner = false;
			} else {
				throw new SinkException ("Replicate", "Please enable the Oracle Logminor or Oracle Flashback When ReplicationType is set to ChangeDataCapture");
			}
		}

		public override void Close ()
		{
			// The capture reader is released before the base connection closes.
			if (cdcSource != null) {
				cdcSource.Release ();
			}

			base.Close ();
		}

		/// <summary>
		/// Wraps a procedure call in braces. For example, "pkg.proc" with parameters RETURN_VALUE
		/// (scale 1), x and y gives "{? = CALL pkg.proc(?,?)}". Text that already starts with "?"
		/// or "call" in any case is only wrapped.
		/// </summary>
		protected internal override string PrepareQueryText (string b, DataValueCollection c)
		{
			string m = null;
			string o = StringUtil.ToLower (b.Trim ());

			if (!o.StartsWith ("?") && !o.StartsWith ("call")) {
				string r = "";
				string ab = "";

				// With a null collection no parentheses are added, which gives "{CALL pkg.proc}";
				// an empty collection gives "()".
				if (c != null) {
					int ad = 0;

					while (ad < c.GetCount ()) {
						// A parameter named RETURN_VALUE with scale 1 or 3 becomes the "? = "
						// prefix instead of a placeholder; several of them still give one prefix.
						if ((c.GetItem (ad).GetScale () == 1 || c.GetItem (ad).GetScale () == 3) && StringUtil.EqualsIgnoreCase (c.GetItem (ad).GetName (), "RETURN_VALUE")) {
							r = "? = ";
						} else {
							ab += "?,";
						}

						ad++;
					}

					if (!StringUtil.IsNullOrEmpty (ab)) {
						ab = "(" + StringUtil2.Substring (ab, 0, ab.Length - 1) + ")";
					} else {
						ab = "()";
					}
				}

				// The test above used the trimmed lower-case copy, but the call text is built from
				// the original b.
				m = r + "CALL " + b + ab;
			} else {
				m = b;
			}

			string af = "{" + m + "}";
			return af;
		}

		/// <summary>
		/// Builds procedure descriptors from the reader rows that pass the filters. A null reader
		/// gives an empty array. The reader is disposed at the end, and any error from disposing it
		/// is ignored.
		/// </summary>
		protected internal override ModuleDescriptor[] ReadProcedures (DataReaderWrapper b, string c, string m, string o)
		{
			TypedList < ModuleDescriptor > r = new TypedList < ModuleDescriptor > ();

			if (b != null) {
				try {
					while (b.Read ()) {
						// The catalog argument is replaced on each row by the catalog read from
						// that row.
						c = GetSpecificCatalog (b);
						ModuleDescriptor ab = CreateProcedureInfo (b, c, m);

						// A row is kept when the schema filter (m) is empty or matches, and the name
						// filter (o) is empty or matches.
						if (ab != null && (StringUtil.IsNullOrEmpty (m) || StringUtil.EqualsIgnoreCase (ab.GetTitle (), m)) && (StringUtil.IsNullOrEmpty (o) || StringUtil.EqualsIgnoreCase (ab.GetCategory (), o))) {
							LogInfo (StringUtil.FormatMessage ("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", ab.GetName (), ab.GetTitle (), ab.GetCategory ()), RealDbConnectionBase.InfoLogLevel);
							r.Add (ab);
						}
					}
				} finally {
					try {
						b.Dispose ();
					} catch (Exception) {

					}
				}
			}

			LogInfo ("Success getProcedures. Count:" + r.CountItems (), RealDbConnectionBase.InfoLogLevel);
			ModuleDescriptor[] af = r.ToTypedArray (typeof (ModuleDescriptor));
			return af;
		}

		/// <summary>
		/// Returns the GetComment value of each primary-key entry from GetPrimaryKeyInfos, in the
		/// order those entries come back.
		/// </summary>
		internal override TypedList < string > GetKeyColumnSet (string b, string c, string m)
		{
			IndexDefinition[] o = GetPrimaryKeyInfos (b, c, m);
			TypedList < string > r = new TypedList < string > ();

			foreach (IndexDefinition ab in o) {
				r.Add (ab.GetComment ());
			}

			TypedList < string > ad = r;
			return ad;
		}

		/// <summary>
		/// Runs one PL/SQL block that deletes all rows and then drops the table. The block swallows
		/// an error only when SQLCODE is -942 and re-raises any other.
		/// </summary>
		private void DropTableIfExists (QueryField b)
		{
			string c = "BEGIN\n  EXECUTE IMMEDIATE 'DELETE FROM {0}';  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n  EXCEPTION\n  WHEN OTHERS THEN\n  IF SQLCODE != -942 THEN\n    RAISE;\n  END IF;\nEND;";
			string r = c;
			// The qualified name is passed once and fills both {0} placeholders.
			c = StringUtil.FormatMessage (r, GetTableQualifiedName (b));
			SessionContext m = new SessionContext (new SqlText (c, null, CommandKind.Native), 1);
			ExecuteAndRelease (m, new DataValueCollection (), 0);
		}

		/// <summary>
		/// Prints the query, wrapping it for row limits when the query has a range. A range whose
		/// limit and offset are both zero or less leaves the query unwrapped.
		/// </summary>
		private string BuildPagedQuery (SqlText b, ReplacementTemplate c, SqlDialect2 m)
		{
			ColumnSource o = b.GetRange ();
			FormulaPrinter r = FormulaPrinter.Create (m);
			r.SetIdentifierCase (c);

			if (o != null) {
				// Wraps the query for row limits. With an offset, rows are numbered as
				// "ROW_NUMBER" from ROWNUM and filtered on that column. Offset 10 with limit 5
				// gives "\"ROW_NUMBER\" > 10 and \"ROW_NUMBER\" <= 15". A limit alone filters
				// ROWNUM directly.
				string ab = "SELECT * FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" FROM ({0}) \"SQL\" ) WHERE \"ROW_NUMBER\" {1}";

				if (o.GetLimit () > 0 && o.GetOffset () > 0) {
					string ad = "> " + o.GetOffset () + " and \"ROW_NUMBER\" <= " + (o.GetLimit () + o.GetOffset ());
					ab = StringUtil.FormatMessage (ab, r.Print (b.GetNode ()), ad);
					return ab;
				}

				if (o.GetLimit () <= 0 && o.GetOffset () <= 0) {
				} else {
					// An offset alone keeps only a lower bound; for example, offset 10 gives
					// "ROW_NUMBER" > 10.
					if (o.GetOffset () > 0) {
						string af = "> " + o.GetOffset ();
						ab = StringUtil.FormatMessage (ab, r.Print (b.GetNode ()), af);
						return ab;
					}

					if (o.GetLimit () > 0) {
						// The limit-alone form uses a template without the ROW_NUMBER column,
						// because it filters ROWNUM directly.
						ab = "SELECT * FROM ( SELECT \"SQL\".* FROM ({0}) \"SQL\" ) WHERE ROWNUM {1}";
						string aj = "<= " + o.GetLimit ();
						ab = StringUtil.FormatMessage (ab, r.Print (b.GetNode ()), aj);
					}

					return ab;
				}
			}

			return r.Print (b.GetNode ());
		}

		/// <summary>
		/// Builds a MERGE from source c into target b. Key columns join A to B, the other columns
		/// are updated, and every column is inserted when there is no match. For example, columns
		/// ID and NAME with key [0] give ON (A.ID=B.ID) WHEN MATCHED THEN UPDATE SET A.NAME=B.NAME
		/// WHEN NOT MATCHED THEN INSERT (ID,NAME) VALUES (B.ID,B.NAME), with each name passed
		/// through base.QuoteIdentifier.
		/// </summary>
		private string BuildMergeStatement (string b, string c, TypedList < string > m, int[] o)
		{
			TextBuilder r = new TextBuilder ();
			TextBuilder ab = new TextBuilder ();
			TextBuilder ad = new TextBuilder ();
			TextBuilder af = new TextBuilder ();
			int aj = 0;

			while (aj < m.CountItems ()) {
				string am = m.GetAt (aj);

				if (ad.Length () > 0) {
					ad.Append (",");
				}

				ad.Append (base.QuoteIdentifier (am));
				bool ao = false;
				int aq = 0;

				// Linear search of the key positions; each column takes part in at most one of the
				// ON or SET lists.
				while (aq < o.Length) {
					if (o [aq] == aj) {
						ao = true;

						if (r.Length () > 0) {
							r.Append (" AND ");
						}

						r.Append ("A.").Append (base.QuoteIdentifier (am)).Append ("=B.").Append (base.QuoteIdentifier (am));
						break;
					}

					aq++;
				}

				if (!ao) {
					if (ab.Length () > 0) {
						ab.Append (",");
					}

					ab.Append ("A.").Append (base.QuoteIdentifier (am)).Append ("=B.").Append (base.QuoteIdentifier (am));
				}

				if (af.Length () > 0) {
					af.Append (",");
				}

				af.Append ("B.").Append (base.QuoteIdentifier (am));
				aj++;
			}

			// When every column is a key, the SET list is empty and the WHEN MATCHED clause is
			// left out.
			string ar = "MERGE /*+ APPEND */ INTO " + b + " A USING " + c + " B ON (" + r.ToString () + ")" + (ab.Length () > 0 ? " WHEN MATCHED THEN UPDATE SET " + ab.ToString () : "") + " WHEN NOT MATCHED THEN INSERT (" + ad.ToString () + ") VALUES (" + af.ToString () + ")";
			return ar;
		}

		/// <summary>
		/// True only when the database is in ARCHIVELOG mode with minimal supplemental logging set
		/// to YES, and the first log-group row for the table is ALL COLUMN LOGGING. Errors are
		/// logged at level 2 and lead to false.
		/// </summary>
		private bool IsLogMinerEnabled (QueryField b)
		{
			ConnectionHandle c = null;
			DbConnection2 m = null;

			try {
				bool o = false;
				string r = "SELECT LOG_MODE, SUPPLEMENTAL_LOG_DATA_MIN FROM V$DATABASE";
				c = CreateQueryExecutor (new SessionContext (SqlText.Parse (r), 1));
				m = ExecuteQuery (c, null, 0);

				if (m.Next ()) {
					if (StringUtil.EqualsIgnoreCase ((string)m.GetValue (0, 16), "ARCHIVELOG") && StringUtil.EqualsIgnoreCase ((string)m.GetValue (1, 16), "YES")) {
						o = true;
					}
				}

				if (o) {
					string ab = b.GetTableName ();
					string ad = b.GetColumnName ();
					// When exactly one table matches, its stored names replace the given ones, so
					// the log-group lookup uses the spelling that GetTables returns.
					CacheKey[] af = GetTables (b.GetSchemaName (), ab, ad, new string[]{
								"table"
							});

					if (af != null && af.Length == 1) {
						ab = af [0].GetTable ();
						ad = af [0].GetColumn ();
					}

					r = "SELECT LOG_GROUP_TYPE FROM DBA_LOG_GROUPS WHERE OWNER = ? AND TABLE_NAME = ?";
					DataValueCollection aj = new DataValueCollection ();
					aj.Add (new DataValue ("@1", ab));
					aj.Add (new DataValue ("@2", ad));
					c = CreateQueryExecutor (new SessionContext (SqlText.Parse (r), 1));
					m = ExecuteQuery (c, aj, 0);

					if (m.Next ()) {
						if (StringUtil.EqualsIgnoreCase ((string)m.GetValue (0, 16), "ALL COLUMN LOGGING")) {
							bool ao = true;
							return ao;
						}
					}
				}
			} catch (System.Exception am) {
				LogInfo ("Failed to check the database log mode : " + StringUtil.GetErrorMessage (am), 2);
			} finally {
				if (m != null) {
					try {
						m.Close ();
					} catch (System.Exception) {
					}
				}

				if (c != null) {
					try {
						c.Release ();
					} catch (System.Exception) {
					}
				}
			}

			bool ay = false;
			return ay;
		}

		/// <summary>
		/// Reads TABLE_NAME from DBA_FLASHBACK_ARCHIVE_TABLES where the name equals b and STATUS is
		/// ENABLED; the query is built as a tree and rendered by the default printer.
		/// </summary>
		private bool IsFlashbackEnabled (string b)
		{
			DbConnection2 c = null;
			ConnectionHandle m = null;
			string o = "";

			try {
				DataValueCollection r = new DataValueCollection ();
				r.Add (new DataValue ("@p1", 16, b));
				r.Add (new DataValue ("@p2", 16, "ENABLED"));
				LeafExpression ab = new LeafExpression (new ResultColumn ("TABLE_NAME"), AtomKind.Equal, new ColumnRef ("@p1"));
				LeafExpression ad = new LeafExpression (new ResultColumn ("STATUS"), AtomKind.Equal, new ColumnRef ("@p2"));
				BinaryExpression af = new BinaryExpression (ab, Connective.And, ad);
				ColumnList < ColumnBase > aj = new ColumnList < ColumnBase > ();
				aj.Add (new ResultColumn ("TABLE_NAME", "TABLE_NAME", null));
				QueryBlock am = new QueryBlock (null);
				am.SetPrimaryField (new QueryField ("", "", "DBA_FLASHBACK_ARCHIVE_TABLES"));
				am.SetTableSources (aj);
				am.AddCondition (af);
				FormulaPrinter ao = FormulaPrinter.CreateDefault ();
				ao.Render (am);
				m = CreateQueryExecutor (new SessionContext (SqlText.Parse (ao.GetText ()), 1));
				c = ExecuteQuery (m, r, 0);

				if (c.Next ()) {
					o = (string)c.GetValue (0, 16);
				}
			} catch (System.Exception aq) {
				// Errors are logged rather than thrown; the result then comes from comparing b
				// with the unchanged initial value of o.
				LogInfo (StringUtil.GetErrorMessage (aq), 2);
			} finally {
				if (c != null) {
					try {
						c.Close ();
					} catch (System.Exception) {
					}
				}

				if (m != null) {
					try {
						m.Release ();
					} catch (System.Exception) {
					}
				}
			}

			// Only the first returned row is read; it must name b, compared without regard to
			// case.
			bool bc = StringUtil.EqualsIgnoreCase (o, b);
			return bc;
		}

		/// <summary>
		/// Returns true only for a non-empty string that starts, ignoring case, with the provider
		/// name that CreateDriver uses.
		/// </summary>
		public static new bool QuoteIdentifier (string b)
		{
			bool c = !StringUtil.IsNullOrEmpty (b) && StringUtil.StartsWithIgnoreCase (b, "System.Data.CData.OracleOci");
			return c;
		}
	}
}
