/*
 * Reads database metadata and runs DB2-specific SQL for DB2 and AS400 connections, on top of
 * DataAccessBase. Catalogs, schemas, tables, keys and foreign keys come from ADO.NET GetSchema
 * collections. Columns come either from the base reader or from a SYSCAT.COLUMNS query, depending
 * on isAs400. DB2 type names and provider types are turned into integer type codes that
 * ConvertValue, ReadValue and the column readers branch on. Initialize must run on an open
 * connection to fill catalog and to run DetectServerType, which can switch isAs400 on; until then
 * catalog is null. When Settings.UppercaseNames() is set, most methods upper-case names before
 * querying or building SQL.
 */
using System;
using System.Data;
using System.Data.Common;
namespace DataProvider
{
	internal partial class Db2SchemaProvider : DataAccessBase
	{
		/// <summary>
		/// Database name of the open connection, stored by Initialize; it is the only catalog
		/// GetDatabases reports and is stamped on schemas, columns and keys instead of any catalog
		/// value in result rows.
		/// </summary>
		private string catalog;
		/// <summary>
		/// Set by the constructor and possibly switched to true by DetectServerType. When true,
		/// columns are read by the base class; when false, they come from the SYSCAT.COLUMNS query
		/// and the custom ReadColumnInfo branch.
		/// </summary>
		private bool isAs400;
		/// <summary>
		/// Starts as a non-AS400 provider; Initialize can still turn the flag on after probing the
		/// server.
		/// </summary>
		public Db2SchemaProvider(IDatabase w) : this(w, false)
		{
		}
		public Db2SchemaProvider(IDatabase w, bool aa) : base(w)
		{
			isAs400 = aa;
		}
		/// <summary>
		/// Both flags come from values looked up through QuoteIdentifier and parsed with
		/// StringUtil.ToBool; anything that does not parse counts as false.
		/// </summary>
		public override NameCaseOptions GetNameOptions()
		{
			NameCaseOptions w = base.GetNameOptions();
			w.SetStoresLowerCase(StringUtil.ToBool(this.QuoteIdentifier("storeslowercaseidentifiers"), false));
			w.SetStoresUpperCase(StringUtil.ToBool(this.QuoteIdentifier("storesuppercaseidentifiers"), false));
			NameCaseOptions aa = w;
			return aa;
		}
		/// <summary>
		/// Built once and cached in CachedCapabilities, so the Includes and Validate settings are
		/// applied only on the first call and every later call returns that same object.
		/// </summary>
		public override ExportSettings CreateCapabilities()
		{
			ExportSettings w;
			bool aa = !(CachedCapabilities == null);
			if (!aa)
			{
				CachedCapabilities = base.CreateCapabilities();
				ExportSettings ac = CachedCapabilities;
				string[] ab = new string[2]
				{
					"database",
					"server"
				};
				ac.Includes = ab;
				CachedCapabilities.Validate = true;
			}
			w = CachedCapabilities;
			return w;
		}
		public override string GetDataAccessName()
		{
			string w = "DB2DataAccess";
			return w;
		}
		/// <summary>
		/// Always returns a one-element array holding the connection's database; before Initialize
		/// has set catalog, that entry carries a null name.
		/// </summary>
		public override ProviderEntry[] GetDatabases()
		{
			EnsureOpen();
			this.Log("Invoking getCatalogs()", DataAccessBase.LevelInfo);
			this.Log("Single Catalog:" + catalog, DataAccessBase.LevelInfo);
			ProviderEntry[] w;
			ProviderEntry[] aa = new ProviderEntry[1]
			{
				new ProviderEntry(catalog, null)
			};
			w = aa;
			return w;
		}
		/// <summary>
		/// Only the current catalog, or a null catalog, has schemas; any other name returns an
		/// empty array without querying. With UppercaseNames on, "sample" is upper-cased to
		/// "SAMPLE" before it is compared with catalog.
		/// </summary>
		public override FieldGroup[] GetSchemas(string w)
		{
			EnsureOpen();
			w = (Settings.UppercaseNames() ? StringUtil.ToUpper(w) : w);
			string ak = "Invoking getSchemas({0})";
			System.Data.DataTable aa;
			FieldGroup[] ab;
			int ac;
			System.Data.DataRow ae;
			FieldGroup[] af;
			string[] ag = new string[1]
			{
				w
			};
			this.Log(StringUtil.Format(ak, ag), DataAccessBase.LevelInfo);
			bool ah = w == null || StringUtil.NamesEqual(w, catalog);
			if (!ah)
			{
				af = new FieldGroup[0];
			}
			else
			{
				// Each row of the Schemas collection becomes one FieldGroup under catalog; a
				// TABLE_SCHEMA value that is not a string becomes null through the as cast.
				aa = Connection.GetSchema("Schemas");
				ab = new FieldGroup[aa.Rows.Count];
				for (ac = 0; ac < aa.Rows.Count; ac = ac + 1)
				{
					ae = aa.Rows[ac];
					ab[ac] = new FieldGroup(catalog, ae["TABLE_SCHEMA"] as string, null);
					string @as = "SchemaInfo Catalog:{0}, Schema:{1}";
					ag = new string[2]
					{
						ab[ac].GetName(),
						ab[ac].GetAlias()
					};
					this.Log(StringUtil.Format(@as, ag), DataAccessBase.LevelInfo);
				}
				this.Log("Success getSchemas. SchemaCount:" + ab.Length, DataAccessBase.LevelInfo);
				af = ab;
			}
			return af;
		}
		/// <summary>
		/// The restrictions are catalog, schema and table. Only the table name goes through
		/// QuoteIfMixedCase, while ReadPrimaryKeyNames still receives the unquoted name.
		/// </summary>
		internal override RecordList2<string> GetPrimaryKeyNames(string w, string aa, string ab)
		{
			System.Data.Common.DbConnection ag = Connection;
			string ah = "PrimaryKeys";
			RecordList2<string> ac;
			string[] ae = new string[3]
			{
				w,
				aa,
				this.QuoteIfMixedCase(ab)
			};
			ac = this.ReadPrimaryKeyNames(new ResultSetReader(ag.GetSchema(ah, ae)), w, aa, ab);
			return ac;
		}
		/// <summary>
		/// The fourth restriction is TABLE when ac is true and VIEW otherwise, so one call returns
		/// tables or views but never both.
		/// </summary>
		protected internal override ColumnKey[] GetTableInfoList(string w, string aa, string ab, bool ac)
		{
			System.Data.Common.DbConnection ah = Connection;
			string ai = "Tables";
			ResultSetReader ae;
			ColumnKey[] af;
			string[] ag = new string[4]
			{
				w,
				aa,
				ab,
				ac ? "TABLE" : "VIEW"
			};
			ae = new ResultSetReader(ah.GetSchema(ai, ag));
			af = this.ReadTables(ae, w, aa, ac);
			return af;
		}
		/// <summary>
		/// Catalog, schema and table are upper-cased first when UppercaseNames is set; the column
		/// pattern ac is left as given.
		/// </summary>
		public override ConnectionSettings5[] GetColumns(string w, string aa, string ab, string ac)
		{
			EnsureOpen();
			w = (Settings.UppercaseNames() ? StringUtil.ToUpper(w) : w);
			aa = (Settings.UppercaseNames() ? StringUtil.ToUpper(aa) : aa);
			ab = (Settings.UppercaseNames() ? StringUtil.ToUpper(ab) : ab);
			TypedValueList ae;
			SqlBuilder af;
			ResultSetReader ag;
			ConnectionSettings5[] ah;
			// The flag chooses the path: AS400 hands escaped names to the base reader, while plain
			// DB2 queries the SYSCAT.COLUMNS catalog view directly.
			bool ai = !isAs400;
			if (!ai)
			{
				ah = base.GetColumns(this.EscapeIdentifier(w), this.EscapeIdentifier(aa), this.EscapeIdentifier(ab), this.EscapeIdentifier(ac));
			}
			else
			{
				string at = "Invoking getColumns({0}, {1}, {2})";
				string[] aj = new string[3]
				{
					w,
					aa,
					ab
				};
				this.Log(StringUtil.Format(at, aj), DataAccessBase.LevelDebug);
				ae = new TypedValueList();
				// TABSCHEMA is aliased to TABLE_SCHEMA, and the remaining columns keep their
				// catalog names, which ReadColumnInfo reads by name.
				af = new SqlBuilder("SELECT TABSCHEMA AS ").Append("TABLE_SCHEMA");
				af.Append(", TABNAME, COLNAME, TYPENAME, KEYSEQ, LENGTH, COLNO, SCALE, NULLS, IDENTITY ");
				af.Append("FROM SYSCAT.COLUMNS " + "WHERE ");
				// The schema filter is added only for a non-empty schema. With schema null and
				// table T, the text becomes "... WHERE TABNAME=@TABLE_NAME ORDER BY COLNO" with
				// one parameter bound.
				ai = StringUtil.IsNullOrEmpty(aa);
				if (!ai)
				{
					ae.Add(new TypedValue("TABLE_SCHEMA", (object)aa));
					af.Append("TABSCHEMA=").Append("@TABLE_SCHEMA").Append(" AND ");
				}
				// The table name is always bound. ORDER BY COLNO returns the columns in their
				// declared order.
				ae.Add(new TypedValue("TABLE_NAME", (object)ab));
				af.Append("TABNAME=").Append("@TABLE_NAME").Append(" ORDER BY COLNO");
				ag = this.ExecuteQuery(af.ToString(), ae);
				ah = this.ReadColumns(ag, null, w, aa, ab);
			}
			return ah;
		}
		/// <summary>
		/// Despite its name, this method reads the ForeignKeys collection. ac equal to 1 puts the
		/// three names in the last three restriction slots; any other value puts them in the first
		/// three. Both results go through ReadForeignKeys.
		/// </summary>
		public override ColumnDescriptor3[] GetProcedures(string w, string aa, string ab, int ac)
		{
			EnsureOpen();
			w = (Settings.UppercaseNames() ? StringUtil.ToUpper(w) : w);
			aa = (Settings.UppercaseNames() ? StringUtil.ToUpper(aa) : aa);
			ab = (Settings.UppercaseNames() ? StringUtil.ToUpper(ab) : ab);
			string ar = "Invoking getForeignKeys({0}, {1}, {2}, {3})";
			ResultSetReader ae;
			ColumnDescriptor3[] af;
			string[] ag = new string[4]
			{
				w,
				aa,
				ab,
				string.Concat(ac)
			};
			this.Log(StringUtil.Format(ar, ag), DataAccessBase.LevelInfo);
			bool ah = !(ac == 1);
			if (!ah)
			{
				System.Data.Common.DbConnection @as = Connection;
				string at = "ForeignKeys";
				ag = new string[6]
				{
					null,
					null,
					null,
					w,
					aa,
					ab
				};
				ae = new ResultSetReader(@as.GetSchema(at, ag));
			}
			else
			{
				System.Data.Common.DbConnection au = Connection;
				string av = "ForeignKeys";
				ag = new string[6]
				{
					w,
					aa,
					ab,
					null,
					null,
					null
				};
				ae = new ResultSetReader(au.GetSchema(av, ag));
			}
			af = this.ReadForeignKeys(ae, aa, ab);
			return af;
		}
		/// <summary>
		/// Reads the PrimaryKeys collection with catalog, schema and table as restrictions. Unlike
		/// GetPrimaryKeyNames, the table name is passed without mixed-case quoting.
		/// </summary>
		public override ConnectionDescriptor[] GetIndexes(string w, string aa, string ab)
		{
			w = (Settings.UppercaseNames() ? StringUtil.ToUpper(w) : w);
			aa = (Settings.UppercaseNames() ? StringUtil.ToUpper(aa) : aa);
			ab = (Settings.UppercaseNames() ? StringUtil.ToUpper(ab) : ab);
			string ak = "Invoking getPrimaryKeys({0}, {1}, {2})";
			ResultSetReader ac;
			ConnectionDescriptor[] ae;
			string[] af = new string[3]
			{
				w,
				aa,
				ab
			};
			this.Log(StringUtil.Format(ak, af), DataAccessBase.LevelInfo);
			System.Data.Common.DbConnection aq = Connection;
			string ar = "PrimaryKeys";
			af = new string[3]
			{
				w,
				aa,
				ab
			};
			ac = new ResultSetReader(aq.GetSchema(ar, af));
			ae = this.ReadPrimaryKeys(ac, aa, ab);
			return ae;
		}
		/// <summary>
		/// Uses the inner provider's rendering when one exists. Otherwise a RenameSource whose
		/// target is a TableRenameTarget becomes "RENAME TABLE &lt;quoted source&gt; TO &lt;quoted
		/// table&gt;", and every other node, including null, goes to the generic
		/// IdentifierFormatter.
		/// </summary>
		public override string RenderQuery(ColumnSchemaRow w)
		{
			DataAccessBase aa = this.GetInnerProvider();
			RenameSource ab;
			TableRenameTarget ac;
			ParsedStatement ae;
			SqlGeneratorContext af;
			IdentifierFormatter ag;
			string ah = null;
			bool ai = aa != null;
			if (!ai)
			{
				// ai stays true for anything that is not a table rename, which sends it to the
				// generic formatting below.
				ai = (w == null || !(w is RenameSource));
				if (!ai)
				{
					ab = (RenameSource)w;
					ai = !(ab.GetTarget() is TableRenameTarget);
					if (!ai)
					{
						ac = (TableRenameTarget)ab.GetTarget();
						string aq = "RENAME TABLE {0} TO {1}";
						string[] aj = new string[2]
						{
							this.QuoteName(ab.GetSource()),
							this.QuoteName(ac.GetTable())
						};
						ah = StringUtil.Format(aq, aj);
					}
				}
				if (ai)
				{
					// When a QueryRewriter is set, it visits the parsed statement before the
					// formatter, built from Settings, renders the text.
					ae = new ParsedStatement(w);
					ai = QueryRewriter == null;
					if (!ai)
					{
						QueryRewriter.VisitNode(ae);
					}
					af = new SqlGeneratorContext(Settings);
					ag = IdentifierFormatter.Create(af);
					ag.SetSettings(Settings);
					ah = ag.Format(w);
				}
			}
			else
			{
				ah = aa.RenderQuery(w);
			}
			return ah;
		}
		/// <summary>
		/// Works on a clone of the options so the caller's object keeps its own Persist value, and
		/// forces Persist off for this synchronization.
		/// </summary>
		public override ResultBuffer Synchronize(ResultSet w, QualifiedName aa, QueryOptions ab)
		{
			QueryOptions ac = ab.Clone();
			ac.Persist = false;
			ResultBuffer ae = base.Synchronize(w, aa, ac);
			return ae;
		}
		/// <summary>
		/// A table counts as existing only if GetColumns returns at least one column. An exception
		/// from that probe is caught and leaves ac false, so nothing is dropped.
		/// </summary>
		public override void DropTableIfExists(QualifiedName w, bool aa)
		{
			ConnectionSettings5[] ab;
			bool ac = false;
			System.Exception ae;
			bool ak;
			try
			{
				ab = this.GetColumns(w.GetCatalog(), w.GetSchema(), w.GetName(), null);
				ak = ab == null || !(ab.Length > 0);
				if (!ak)
				{
					ac = true;
				}
			}
			catch (System.Exception ar)
			{
				ae = ar;
			}
			ak = !ac;
			if (!ak)
			{
				// The statement text comes from formatting a TableRequest for the table name; it
				// is parsed and then executed through CreateTableHandle and CreateTable with no
				// parameters.
				TableRequest af = new TableRequest(null);
				af.SetTable(w);
				IdentifierFormatter ag = IdentifierFormatter.Create();
				ag.Visit(af);
				NamedItem ah = new NamedItem(ParsedStatement.ParseSingle(ag.GetText()), 1);
				EvdeFenStatement ai = null;
				ResultSet aj = null;
				try
				{
					ai = this.CreateTableHandle(ah);
					aj = this.CreateTable(ai, new TypedValueList(), 0);
				}
				finally
				{
					ak = aj == null;
					if (!ak)
					{
						try
						{
							aj.Close();
						}
						catch (System.Exception @as)
						{
							ae = @as;
						}
					}
					ak = ai == null;
					if (!ak)
					{
						try
						{
							ai.Close();
						}
						catch (System.Exception at)
						{
							ae = at;
						}
					}
				}
			}
		}
		/// <summary>
		/// Merges rows from w into the table named by aa, using the key columns selected by
		/// SchemaUtilities.IsMatchingKey for the options ab. This throws NativeExecuteException
		/// unless the provider is AS400 or SupportsMerge reports true.
		/// </summary>
		public override void MergeTempTable(QualifiedName w, QualifiedName aa, QueryOptions ab)
		{
			string ac;
			QualifiedName ae;
			ConnectionSettings5[] af;
			RecordList2<string> ag;
			RecordList2<int> ah;
			int ai, aj;
			ConnectionSettings5 ak;
			int[] aq;
			string ar;
			bool @as = this.isAs400 || this.SupportsMerge();
			if (!@as)
			{
				string av = "The merge operation is not supported in {0} data base.";
				object[] at = new object[1]
				{
					this.GetProviderName()
				};
				throw new NativeExecuteException(ResourceMessages.Format(av, at));
			}
			ac = this.NormalizeName(aa.GetName());
			// The target name is normalized part by part before its columns are looked up, so the
			// column list and the MERGE INTO name refer to the same table.
			ae = QualifiedName.BeginWithParts(this.NormalizeName(aa.GetCatalog()), this.NormalizeName(aa.GetSchema()), ac).GetAlias();
			af = this.GetColumns(ae.GetCatalog(), ae.GetSchema(), ae.GetName(), null);
			ag = new RecordList2<string>();
			ah = new RecordList2<int>();
			aj = af.Length;
			for (ai = 0; ai < aj; ai = ai + 1)
			{
				ak = af[ai];
				// The column name comes from GetPassword as it stands, and every target column
				// goes into the insert list. The position of each column that matches a key goes
				// into ah.
				ag.Add(ak.GetPassword());
				@as = !SchemaUtilities.IsMatchingKey(ak, ab);
				if (!@as)
				{
					ah.Add(ai);
				}
			}
			// The key positions are copied into a plain int array for BuildMergeSql. For example,
			// if the columns are ID and NAME and only ID is a key, the array is [0].
			aq = new int[ah.Length()];
			for (ai = 0; ai < aq.Length; ai = ai + 1)
			{
				aq[ai] = ah.GetAt(ai);
			}
			ar = this.BuildMergeSql(this.QuoteName(ae), this.QuoteName(w), ag, aq);
			this.ExecuteNonQuery(new NamedItem(new ParsedStatement(ar, null, CommandKind.Native), 1), null, 0);
		}
		/// <summary>
		/// Creates the table aa with the same layout as w, using DB2's CREATE TABLE ... LIKE, and
		/// returns the normalized name of the new table. When ab is true, any existing table of
		/// that name is dropped first through DropTableSilently.
		/// </summary>
		public override QualifiedName CreateTempTable(QualifiedName w, QualifiedName aa, bool ab, QueryOptions ac)
		{
			string ae = this.NormalizeName(aa.GetName());
			QualifiedName af = QualifiedName.BeginWithParts(this.NormalizeName(aa.GetCatalog()), this.NormalizeName(aa.GetSchema()), ae).GetAlias();
			// Both quoted names are upper-cased when UppercaseNames is set, which keeps them
			// consistent with the upper-cased names that DropTableSilently uses.
			string ag = Settings.UppercaseNames() ? StringUtil.ToUpper(this.QuoteName(af)) : this.QuoteName(af);
			string ah = Settings.UppercaseNames() ? StringUtil.ToUpper(this.QuoteName(w)) : this.QuoteName(w);
			string ai;
			QualifiedName aj;
			bool ak = !ab;
			if (!ak)
			{
				this.DropTableSilently(af);
			}
			// INCLUDING IDENTITY COLUMN ATTRIBUTES copies the identity settings of the template's
			// columns as well as the column definitions.
			ai = "CREATE TABLE {0} LIKE {1} INCLUDING IDENTITY COLUMN ATTRIBUTES";
			string au = ai;
			string[] aq = new string[2]
			{
				ag,
				ah
			};
			this.ExecuteNonQuery(new NamedItem(new ParsedStatement(StringUtil.Format(au, aq), null, CommandKind.Native), 1), null, 0);
			aj = af;
			return aj;
		}
		/// <summary>
		/// The base class initializes first. Only an open connection then supplies catalog and gets
		/// probed for its server type; a closed one leaves both as they were.
		/// </summary>
		protected internal override void Initialize(bool w)
		{
			base.Initialize(w);
			bool aa = !this.IsOpen;
			if (!aa)
			{
				this.catalog = Connection.Database;
				this.DetectServerType();
			}
		}
		public override string GetProviderName()
		{
			string w = isAs400 ? "AS400" : "DB2";
			return w;
		}
		/// <summary>
		/// Both branches ask for the same factory name, so isAs400 does not change the result.
		/// </summary>
		protected internal override ConnectionFactory CreateIdentifier(string w, string aa, ConnectionProperties<string, string> ab)
		{
			ConnectionFactory ac;
			bool ae = !isAs400;
			if (!ae)
			{
				ac = ConnectionFactory.GetFactory("IBM.Data.DB2");
			}
			else
			{
				ac = ConnectionFactory.GetFactory("IBM.Data.DB2");
			}
			return ac;
		}
		/// <summary>
		/// The row loader is the nested rewriter, which turns INDEXOF calls into DB2 LOCATE
		/// expressions.
		/// </summary>
		protected internal override SchemaMappingRewriter CreateRowLoader()
		{
			SchemaMappingRewriter w = new Db2SchemaProvider.IndexOfRewriter(this, true, true);
			return w;
		}
		/// <summary>
		/// Builds the provider connection string from the properties. Server and port are required,
		/// while database, user and password are added only when non-empty. For example, server h,
		/// port 50000, database D and user u give "Server=h:50000;Database=D;UID=u;".
		/// </summary>
		protected internal override string GetDefaultSetting(ConnectionProperties<string, string> w)
		{
			SqlBuilder aa = new SqlBuilder();
			string ab = w.Get("server");
			string ac;
			string ae;
			string af;
			string ag;
			string ah;
			bool ai = ab != null && ab.Length > 0;
			if (!ai)
			{
				throw new DetailedException("DB2", "You must provide a server to connect.");
			}
			aa.Append("Server=").Append(ab).Append(":");
			ac = w.Get("port");
			ai = (ac != null && ac.Length > 0);
			if (!ai)
			{
				throw new DetailedException("DB2", "To connect please provide a value for port.");
			}
			aa.Append(ac).Append(";");
			ae = w.Get("database");
			ai = (ae == null || !(ae.Length > 0));
			if (!ai)
			{
				aa.Append("Database=").Append(ae).Append(";");
			}
			af = w.Get("user");
			ai = (af == null || !(af.Length > 0));
			if (!ai)
			{
				aa.Append("UID=").Append(af).Append(";");
			}
			ag = w.Get("password");
			ai = (ag == null || !(ag.Length > 0));
			if (!ai)
			{
				aa.Append("PWD=").Append(ag).Append(";");
			}
			ah = aa.ToString();
			return ah;
		}
		/// <summary>
		/// AS400 rows go to the base reader. DB2 rows come from the SYSCAT.COLUMNS query in
		/// GetColumns and are mapped here by column name.
		/// </summary>
		protected internal override ConnectionSettings5 ReadColumnInfo(ResultSetReader w, RecordList2<string> aa, string ab, string ac, string ae)
		{
			string af;
			string ag;
			string ah;
			string ai;
			string aj;
			RecordList2<string> ak;
			int aq;
			bool ar;
			bool @as;
			int at;
			ConnectionSettings5 au;
			bool aw = !isAs400;
			if (!aw)
			{
				au = base.ReadColumnInfo(w, aa, ab, ac, ae);
			}
			else
			{
				af = w.GetStringOr("tabschema", ac);
				ag = w.GetStringOr("tabname", ae);
				ah = w.GetString("colname");
				ai = w.GetString("typename");
				// The literal returned by GetDefaultLiteral for the type name is stored under the
				// isSearchable property, and SystemDataType records the raw type name.
				aj = this.GetDefaultLiteral(-99, ai);
				ak = new RecordList2<string>();
				ak.Add("isSearchable");
				ak.Add(aj);
				ak.Add("SystemDataType");
				ak.Add(ai);
				aq = this.GetTypeCode(ai);
				// IsLocalDateTime is added only for type code 6, which GetTypeCode gives to
				// TIMESTAMP. IsDateTimeType returns true for any name, so the code alone decides.
				aw = (aq != 6 || !this.IsDateTimeType(ai));
				if (!aw)
				{
					ak.Add("IsLocalDateTime");
					ak.Add("true");
				}
				// identity and nulls fall back to false when they cannot be parsed. A keyseq above
				// 0 marks the column as part of a key, and a missing length defaults to 2000,
				// which also feeds the display size.
				ar = StringUtil.ToBool(w.GetString("identity"), false);
				@as = (w.GetIntOr("keyseq", 0) > 0);
				at = w.GetIntOr("length", 2000);
				au = new ConnectionSettings5(w.GetInt("COLNO"), this.catalog, af, ag, ah, aq, 0, at, ReaderDefaults.GetDisplaySize(aq, at), w.GetInt("scale"), false, true, false, StringUtil.ToBool(w.GetString("nulls"), false), false, @as, ar, null, null, ak);
			}
			return au;
		}
		/// <summary>
		/// Type code 3 turns a bool into 1 or 0, code 9 turns a non-null value into its ToString
		/// text, and a null value with code 1 becomes the DB2 blob null object. Every other
		/// combination falls through to base.ConvertValue.
		/// </summary>
		public override object ConvertValue(object w, int aa, int ab)
		{
			object ac = null;
			bool ae = !(aa == 3);
			if (!ae)
			{
				ae = !(w is bool);
				if (!ae)
				{
					ac = ((bool)w) ? 1 : 0;
				}
			}
			else
			{
				ae = !(aa == 9);
				if (!ae)
				{
					// With code 9, a null w goes to the base conversion instead of ToString.
					ae = w == null;
					if (!ae)
					{
						ac = w.ToString();
					}
				}
				else
				{
					// ae is false only when w is null and aa is 1, which is the single case that
					// needs the blob null.
					ae = (w != null || aa != 1 && aa != 1 && !(aa == 1));
					if (!ae)
					{
						ac = this.GetDb2BlobNull();
					}
				}
			}
			if (ae)
			{
				ac = base.ConvertValue(w, aa, ab);
			}
			return ac;
		}
		/// <summary>
		/// Type code 6 is read as a timestamp using DateTimeSettings, code 1 as binary data, and
		/// everything else by the base reader.
		/// </summary>
		protected internal override object ReadValue(System.Data.IDataReader w, int aa, int ab)
		{
			object ac;
			bool ae = !(ab == 6);
			if (!ae)
			{
				ac = this.ReadTimestamp(w, aa, DateTimeSettings);
			}
			else
			{
				ae = (ab != 1 && ab != 1 && !(ab == 1));
				if (!ae)
				{
					ac = this.ReadBinary(w, aa);
				}
				else
				{
					ac = base.ReadValue(w, aa, ab);
				}
			}
			return ac;
		}
		/// <summary>
		/// Matches DB2 type names without regard to case. Any name not listed, such as XML, falls
		/// into the same code 16 used for VARCHAR. For example, "integer" gives 11 and "decfloat"
		/// gives 15.
		/// </summary>
		protected internal int GetTypeCode(string w)
		{
			int aa;
			bool ab = !StringUtil.EqualsIgnoreCase(w, "SMALLINT");
			if (!ab)
			{
				aa = 10;
			}
			else
			{
				ab = (!StringUtil.EqualsIgnoreCase(w, "INT") && !StringUtil.EqualsIgnoreCase(w, "INTEGER"));
				if (!ab)
				{
					aa = 11;
				}
				else
				{
					ab = !StringUtil.EqualsIgnoreCase(w, "BIGINT");
					if (!ab)
					{
						aa = 12;
					}
					else
					{
						ab = (!StringUtil.EqualsIgnoreCase(w, "DECIMAL") && !StringUtil.EqualsIgnoreCase(w, "NUMERIC"));
						if (!ab)
						{
							aa = 7;
						}
						else
						{
							ab = !StringUtil.EqualsIgnoreCase(w, "DOUBLE");
							if (!ab)
							{
								aa = 8;
							}
							else
							{
								ab = (!StringUtil.EqualsIgnoreCase(w, "REAL") && !StringUtil.EqualsIgnoreCase(w, "FLOAT") && !StringUtil.EqualsIgnoreCase(w, "DECFLOAT"));
								if (!ab)
								{
									aa = 15;
								}
								else
								{
									ab = !StringUtil.EqualsIgnoreCase(w, "DATE");
									if (!ab)
									{
										aa = 5;
									}
									else
									{
										ab = !StringUtil.EqualsIgnoreCase(w, "TIME");
										if (!ab)
										{
											aa = 17;
										}
										else
										{
											ab = !StringUtil.EqualsIgnoreCase(w, "TIMESTAMP");
											if (!ab)
											{
												aa = 6;
											}
											else
											{
												ab = !StringUtil.EqualsIgnoreCase(w, "CHARACTER");
												if (!ab)
												{
													aa = 23;
												}
												else
												{
													ab = (!StringUtil.EqualsIgnoreCase(w, "VARCHAR") && !StringUtil.EqualsIgnoreCase(w, "LONG VARCHAR") && !StringUtil.EqualsIgnoreCase(w, "CLOB"));
													if (!ab)
													{
														aa = 16;
													}
													else
													{
														ab = !StringUtil.EqualsIgnoreCase(w, "BLOB");
														if (!ab)
														{
															aa = 1;
														}
														else
														{
															aa = 16;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return aa;
		}
		protected internal override SchemaEntry ReadProcedureInfo(ResultSetReader w, string aa, string ab)
		{
			// Catalog and schema fall back to the supplied aa and ab when the row lacks them,
			// while the name and type columns are read directly.
			SchemaEntry ac = new SchemaEntry(w.GetStringOr("procedure_catalog", aa), w.GetStringOr("procedure_schema", ab), w.GetString("procedure_name"), w.GetString("procedure_type_name"), null, null);
			return ac;
		}
		protected internal override ColumnInfo2 ReadProcedureParameter(ResultSetReader w, string aa, string ab, string ac)
		{
			string ae = w.GetStringOr("procedure_catalog", aa);
			string af = w.GetStringOr("procedure_schema", ab);
			string ag = w.GetStringOr("procedure_name", ac);
			string ah = w.GetString("column_name");
			string ai = w.GetString("sql_type_name");
			int aj = this.GetDbTypeCode(ai);
			int ak = w.GetIntOr("column_size", 2000);
			int aq = w.GetIntOr("column_type", 0);
			int at = w.GetInt("ordinal_position");
			// The parameter's full name is built with bracket quoting and an @ before the
			// parameter. For example, catalog C, schema S, procedure P and parameter X give
			// "[C].[S].[P].[@X]".
			string au = "[{0}].[{1}].[{2}].[@{3}]";
			ColumnInfo2 ar;
			string[] @as = new string[4]
			{
				ae,
				af,
				ag,
				ah
			};
			// The size defaults to 2000 and the column type to 0 when absent. Searchability is
			// derived from the type code that GetDbTypeCode returns for the SQL type name.
			ar = new ColumnInfo2(at, StringUtil.Format(au, @as), ae, af, ag, ah, aq, aj, ak, ReaderDefaults.GetDisplaySize(aj, ak), w.GetInt("numeric_scale"), false, false, DataAccessBase.IsSearchableType(aj), null, null);
			return ar;
		}
		/// <summary>
		/// Quotes a name only when it is neither empty, already quoted, nor upper case. "Orders"
		/// and "orders" become "\"Orders\"" and "\"orders\"", while "ORDERS", null and "\"x\"" are
		/// returned unchanged.
		/// </summary>
		private string QuoteIfMixedCase(string w)
		{
			string aa;
			bool ab = StringUtil.IsNullOrEmpty(w) || w.StartsWith("\"") || w.ToUpper().Equals(w);
			if (!ab)
			{
				w = "\"" + w + "\"";
			}
			aa = w;
			return aa;
		}
		/// <summary>
		/// The column is used both as the MAX argument and as the result alias. With UppercaseNames
		/// on, column id on table s.t gives "SELECT MAX(ID) AS ID FROM &lt;quoted S.T&gt;".
		/// </summary>
		protected internal override string BuildMaxValueQuery(string w, string aa, string ab, string ac)
		{
			string ae = this.QuoteName(QualifiedName.BeginWithParts(aa, ab, ac).GetAlias());
			ae = (Settings.UppercaseNames() ? StringUtil.ToUpper(ae) : ae);
			w = (Settings.UppercaseNames() ? StringUtil.ToUpper(w) : w);
			string aj = "SELECT MAX({0}) AS {1} FROM {2}";
			string af;
			string[] ag = new string[3]
			{
				w,
				w,
				ae
			};
			af = StringUtil.Format(aj, ag);
			return af;
		}
		/// <summary>
		/// Each entry pairs a DB2 column type and an Alias template with a TypeName. The template's
		/// {0} and {1} placeholders are named in DefaultValue, such as "length" or "precision,
		/// scale". Several names appear more than once with different Scale values and DefaultSize
		/// codes, so one DB2 type can serve several generic types.
		/// </summary>
		protected internal override TypeMappingList GetDataTypes()
		{
			TypeMappingList w = new TypeMappingList();
			ColumnSpec aa = new ColumnSpec();
			aa.ColumnName = "VARCHAR";
			aa.DefaultSize = 16;
			aa.Scale = 4000;
			aa.Alias = "VARCHAR({0})";
			aa.DefaultValue = "length";
			aa.TypeName = "VARCHAR";
			aa.AllowNull = false;
			aa.Searchable = true;
			aa.Tag = null;
			aa.Source = null;
			w.Add((object)aa);
			ColumnSpec ab = new ColumnSpec();
			ab.ColumnName = "CLOB";
			ab.DefaultSize = 16;
			ab.Scale = 1048576;
			ab.Alias = "CLOB";
			ab.DefaultValue = null;
			ab.TypeName = "VARCHAR";
			ab.AllowNull = true;
			ab.Searchable = true;
			ab.Tag = null;
			ab.Source = null;
			w.Add((object)ab);
			ColumnSpec ac = new ColumnSpec();
			ac.ColumnName = "CLOB";
			ac.DefaultSize = 16;
			ac.Scale = 2147483647;
			ac.Alias = "CLOB({0})";
			ac.DefaultValue = "length";
			ac.TypeName = "VARCHAR";
			ac.AllowNull = false;
			ac.Searchable = true;
			ac.Tag = null;
			ac.Source = null;
			w.Add((object)ac);
			ColumnSpec ae = new ColumnSpec();
			ae.Scale = 255;
			ae.Alias = "CHARACTER({0})";
			ae.DefaultValue = "length";
			ae.TypeName = "CHAR";
			ae.AllowNull = false;
			ae.Searchable = true;
			ae.Tag = null;
			ae.Source = null;
			ae.DefaultSize = 23;
			ae.ColumnName = "CHARACTER";
			w.Add((object)ae);
			ColumnSpec af = new ColumnSpec();
			af.Scale = 32704;
			af.SizeOverride = 16;
			af.Alias = "VARCHAR({0})";
			af.DefaultValue = "length";
			af.TypeName = "CHAR";
			af.AllowNull = false;
			af.Searchable = true;
			af.Tag = null;
			af.Source = null;
			af.DefaultSize = 23;
			af.ColumnName = "VARCHAR";
			w.Add((object)af);
			ColumnSpec ag = new ColumnSpec();
			ag.Scale = 2147483647;
			ag.SizeOverride = 16;
			ag.Alias = "CLOB({0})";
			ag.DefaultValue = "length";
			ag.TypeName = "CHAR";
			ag.AllowNull = false;
			ag.Searchable = true;
			ag.Tag = null;
			ag.Source = null;
			ag.DefaultSize = 23;
			ag.ColumnName = "CLOB";
			w.Add((object)ag);
			ColumnSpec ah = new ColumnSpec();
			ah.ColumnName = "SMALLINT";
			ah.DefaultSize = 3;
			ah.Scale = 5;
			ah.Alias = "SMALLINT";
			ah.DefaultValue = null;
			ah.TypeName = "BIT";
			ah.AllowNull = true;
			ah.Searchable = true;
			ah.Tag = null;
			ah.Source = null;
			w.Add((object)ah);
			ColumnSpec ai = new ColumnSpec();
			ai.ColumnName = "BLOB";
			ai.DefaultSize = 1;
			ai.Scale = 1048576;
			ai.Alias = "BLOB";
			ai.DefaultValue = null;
			ai.TypeName = "BINARY";
			ai.AllowNull = true;
			ai.Searchable = true;
			ai.Tag = null;
			ai.Source = null;
			w.Add((object)ai);
			ColumnSpec aj = new ColumnSpec();
			aj.ColumnName = "BLOB";
			aj.DefaultSize = 1;
			aj.Scale = 2147483647;
			aj.Alias = "BLOB({0})";
			aj.DefaultValue = "length";
			aj.TypeName = "BINARY";
			aj.AllowNull = false;
			aj.Searchable = true;
			aj.Tag = null;
			aj.Source = null;
			w.Add((object)aj);
			ColumnSpec ak = new ColumnSpec();
			ak.Scale = 32704;
			ak.Alias = "VARBINARY({0})";
			ak.DefaultValue = "length";
			ak.TypeName = "VARBINARY";
			ak.AllowNull = false;
			ak.Searchable = true;
			ak.Tag = null;
			ak.Source = null;
			ak.DefaultSize = 1;
			ak.ColumnName = "BINARY";
			w.Add((object)ak);
			ColumnSpec aq = new ColumnSpec();
			aq.Scale = 2147483647;
			aq.Alias = "BLOB({0})";
			aq.DefaultValue = "length";
			aq.TypeName = "VARBINARY";
			aq.Searchable = true;
			aq.AllowNull = false;
			aq.Tag = null;
			aq.Source = null;
			aq.DefaultSize = 1;
			aq.ColumnName = "BLOB";
			w.Add((object)aq);
			ColumnSpec ar = new ColumnSpec();
			ar.ColumnName = "BIGINT";
			ar.DefaultSize = 12;
			ar.Scale = 20;
			ar.Alias = "BIGINT";
			ar.DefaultValue = null;
			ar.TypeName = "BIGINT";
			ar.AllowNull = true;
			ar.Searchable = true;
			ar.Tag = null;
			ar.Source = null;
			w.Add((object)ar);
			ColumnSpec @as = new ColumnSpec();
			@as.ColumnName = "INT";
			@as.DefaultSize = 11;
			@as.Scale = 10;
			@as.Alias = "INT";
			@as.DefaultValue = null;
			@as.TypeName = "INTEGER";
			@as.AllowNull = true;
			@as.Searchable = true;
			@as.Tag = null;
			@as.Source = null;
			w.Add((object)@as);
			ColumnSpec at = new ColumnSpec();
			at.ColumnName = "SMALLINT";
			at.DefaultSize = 10;
			at.Scale = 5;
			at.Alias = "SMALLINT";
			at.DefaultValue = null;
			at.TypeName = "SMALLINT";
			at.AllowNull = true;
			at.Searchable = true;
			at.Tag = null;
			at.Source = null;
			w.Add((object)at);
			ColumnSpec au = new ColumnSpec();
			au.ColumnName = "REAL";
			au.DefaultSize = 15;
			au.Scale = 24;
			au.Alias = "REAL";
			au.DefaultValue = null;
			au.TypeName = "FLOAT";
			au.AllowNull = true;
			au.Searchable = true;
			au.Tag = null;
			au.Source = null;
			w.Add((object)au);
			ColumnSpec av = new ColumnSpec();
			av.ColumnName = "DOUBLE";
			av.DefaultSize = 8;
			av.Scale = 53;
			av.Alias = "DOUBLE";
			av.DefaultValue = null;
			av.TypeName = "DOUBLE";
			av.AllowNull = true;
			av.Searchable = true;
			av.Tag = null;
			av.Source = null;
			w.Add((object)av);
			ColumnSpec aw = new ColumnSpec();
			aw.ColumnName = "DECIMAL";
			aw.DefaultSize = 7;
			aw.Scale = 31;
			aw.Alias = "DECIMAL({0}, {1})";
			aw.DefaultValue = "precision, scale";
			aw.TypeName = "DECIMAL";
			aw.AllowNull = true;
			aw.Searchable = false;
			aw.Tag = "31";
			aw.Source = "0";
			w.Add((object)aw);
			ColumnSpec ay = new ColumnSpec();
			ay.ColumnName = "DATE";
			ay.DefaultSize = 5;
			ay.Scale = 10;
			ay.Alias = "DATE";
			ay.DefaultValue = null;
			ay.TypeName = "DATE";
			ay.AllowNull = true;
			ay.Searchable = true;
			ay.Tag = null;
			ay.Source = null;
			w.Add((object)ay);
			ColumnSpec bg = new ColumnSpec();
			bg.ColumnName = "TIME";
			bg.DefaultSize = 17;
			bg.Scale = 8;
			bg.Alias = "TIME";
			bg.DefaultValue = null;
			bg.TypeName = "TIME";
			bg.AllowNull = true;
			bg.Searchable = true;
			bg.Tag = null;
			bg.Source = null;
			w.Add((object)bg);
			ColumnSpec bl = new ColumnSpec();
			bl.ColumnName = "TIMESTAMP";
			bl.DefaultSize = 6;
			bl.Scale = 32;
			bl.Alias = "TIMESTAMP";
			bl.DefaultValue = null;
			bl.TypeName = "TIMESTAMP";
			bl.AllowNull = true;
			bl.Searchable = true;
			bl.Tag = null;
			bl.Source = null;
			w.Add((object)bl);
			ColumnSpec bu = new ColumnSpec();
			bu.ColumnName = "VARCHAR(36)";
			bu.DefaultSize = 9;
			bu.Scale = 36;
			bu.Alias = "VARCHAR({0})";
			bu.DefaultValue = null;
			bu.TypeName = "UUID";
			bu.AllowNull = false;
			bu.Searchable = false;
			bu.Tag = null;
			bu.Source = null;
			w.Add((object)bu);
			TypeMappingList bv = w;
			return bv;
		}
		/// <summary>
		/// Returns true for any name, so callers' timestamp checks depend only on the type code.
		/// </summary>
		protected internal override bool IsDateTimeType(string w)
		{
			bool aa = true;
			return aa;
		}
		protected internal override ColumnDescriptor3 ReadForeignKeyInfo(ResultSetReader w, string aa, string ab)
		{
			// Both the primary-key side and the foreign-key side get this.catalog instead of a
			// catalog read from the row.
			ColumnDescriptor3 ac = new ColumnDescriptor3(w.GetShort("KEY_SEQ"), this.catalog, w.GetString("PKTABLE_SCHEMA"), w.GetString("PKTABLE_NAME"), w.GetString("PKCOLUMN_NAME"), this.catalog, w.GetString("FKTABLE_SCHEMA"), w.GetString("FKTABLE_NAME"), w.GetString("FKCOLUMN_NAME"), w.GetString("PK_NAME"), w.GetString("FK_NAME"), w.GetInt("DEFERRABILITY"), null);
			return ac;
		}
		protected internal override ConnectionDescriptor CreatePrimaryKeyInfo(ResultSetReader w, string aa, string ab)
		{
			// The key position comes from KEY_SEQ, and the catalog is always the connection's
			// database.
			ConnectionDescriptor ac = new ConnectionDescriptor(w.GetShort("KEY_SEQ"), w.GetString("PK_NAME"), this.catalog, w.GetString("TABLE_SCHEMA"), w.GetString("TABLE_NAME"), w.GetString("COLUMN_NAME"), null);
			return ac;
		}
		/// <summary>
		/// Describes each column of a live reader from its GetSchemaTable rows; a null schema table
		/// gives an empty list. Optional schema columns are read only when present, and each has a
		/// default: ordinal falls back to the position, sizes to 0, and nullable to the opposite of
		/// IsKey.
		/// </summary>
		protected internal override RecordList2<ExtendedSettings> ReadColumnSchema(System.Data.IDataReader w, ColumnSchemaRow aa)
		{
			RecordList2<ExtendedSettings> ab = new RecordList2<ExtendedSettings>();
			DataTable ac = w.GetSchemaTable();
			int ae;
			bool af;
			int ag, ah;
			DataRow ai;
			string aj, aq, ar, @as;
			QualifiedName at;
			string au;
			bool av;
			int aw;
			string ay;
			RecordList2<string> bg;
			RecordList2<ExtendedSettings> bl;
			bool bu = !(ac == null);
			if (!bu)
			{
				bl = ab;
			}
			else
			{
				ae = w.FieldCount;
				af = ac.Columns.Contains("DataTypeName");
				for (ag = 0; ag < ae; ag = ag + 1)
				{
					ah = ag;
					ai = ac.Rows[ah];
					aj = null;
					// Reading BaseCatalogName is wrapped because the DataRow indexer throws when
					// that column is missing from the schema table; in that case aj stays null.
					try
					{
						aj = (ai["BaseCatalogName"] as string);
					}
					catch (System.Exception)
					{
					}
					aq = (ai["BaseSchemaName"] as string);
					ar = null;
					@as = null;
					// The source table is taken from the statement's select list only when that
					// list has exactly as many items as the reader has fields, so positions line
					// up one to one.
					bu = (aa == null || aa.GetSelectList() == null || !(aa.GetSelectList().GetCount() == ae));
					if (!bu)
					{
						at = DataAccessBase.GetSourceTable(aa, ag);
						bu = (at == null);
						if (!bu)
						{
							ar = at.GetName();
							@as = at.GetAlias();
						}
					}
					bu = !(ar == null);
					if (!bu)
					{
						@as = ar;
					}
					au = (ai["ColumnName"] as string);
					av = false;
					av = ((ac.Columns.IndexOf("IsKey") > -1) ? DataAccessBase.ToBoolean(ai["IsKey"], false) : false);
					// The ProviderType cell must unbox to int. MapProviderType throws for the
					// types it rejects, which stops the whole list from being built.
					aw = this.MapProviderType((int)ai["ProviderType"]);
					ay = DataTypeNames.GetName(aw);
					bg = new RecordList2<string>();
					bg.Add("SystemDataType");
					bg.Add(ay);
					bu = (aw != 6 || !this.IsDateTimeType(ay));
					if (!bu)
					{
						bg.Add("IsLocalDateTime");
						bg.Add("true");
					}
					// The column name is passed twice, once as the name and once as the label.
					ab.Add(new ExtendedSettings((ac.Columns.IndexOf("Ordinal") > -1) ? DataAccessBase.ToInt32(ai["Ordinal"], ah) : ah, aj, aq, ar, @as, au, au, aw, 0, (ac.Columns.IndexOf("ColumnSize") > -1) ? DataAccessBase.ToInt32(ai["ColumnSize"], 0) : 0, (ac.Columns.IndexOf("NumericPrecision") > -1) ? DataAccessBase.ToInt32(ai["NumericPrecision"], 0) : 0, (ac.Columns.IndexOf("NumericScale") > -1) ? DataAccessBase.ToInt32(ai["NumericScale"], 0) : 0, false, false, false, (ac.Columns.IndexOf("IsNullable") > -1) ? DataAccessBase.ToBoolean(ai["IsNullable"], !av) : (!av), (ac.Columns.IndexOf("IsReadOnly") > -1) ? DataAccessBase.ToBoolean(ai["IsReadOnly"], false) : false, av, (ac.Columns.IndexOf("IsAutoIncrement") > -1) ? DataAccessBase.ToBoolean(ai["IsAutoIncrement"], false) : false, null, null, bg));
				}
				bl = ab;
			}
			return bl;
		}
		/// <summary>
		/// Runs DB2 DROP TABLE inside a compound block with a CONTINUE handler for one SQLSTATE, so
		/// that error lets the block finish instead of failing the call. The name is upper-cased
		/// when UppercaseNames is set and is placed inside the single-quoted EXECUTE IMMEDIATE
		/// string.
		/// </summary>
		private void DropTableSilently(QualifiedName w)
		{
			string aa = this.QuoteName(w);
			aa = (Settings.UppercaseNames() ? StringUtil.ToUpper(aa) : aa);
			SqlBuilder ab = new SqlBuilder();
			ab.Append("BEGIN\n");
			ab.Append("  DECLARE CONTINUE HANDLER FOR SQLSTATE '42704'\n");
			ab.Append("  BEGIN END;\n");
			ab.Append("  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n");
			ab.Append("END\n");
			string ah = ab.ToString();
			string ac;
			NamedItem ae;
			string[] af = new string[1]
			{
				aa
			};
			ac = StringUtil.Format(ah, af);
			ae = new NamedItem(new ParsedStatement(ac, null, CommandKind.Native), 1);
			this.ExecuteNonQuery(ae, new TypedValueList(), 0);
		}
		/// <summary>
		/// Probes the server in order. If the first query succeeds, isAs400 is left as it was. If
		/// it fails and the QSYS2.TABLES query succeeds, the provider switches to AS400. If both
		/// fail, the first exception is thrown again.
		/// </summary>
		private void DetectServerType()
		{
			bool ab = Connection == null;
			if (!ab)
			{
				try
				{
					this.ExecuteQuery("SELECT SERVICE_LEVEL FROM TABLE(SYSPROC.ENV_GET_INST_INFO())", new TypedValueList());
				}
				catch (System.Exception w)
				{
					try
					{
						this.ExecuteQuery("SELECT * FROM QSYS2.TABLES WHERE 1 = 0", new TypedValueList());
						this.isAs400 = true;
					}
					catch (System.Exception)
					{
						throw w;
					}
				}
			}
		}
		/// <summary>
		/// Builds four lists in one pass over the columns: the ON conditions for key columns, the
		/// UPDATE SET pairs for the other columns, and the INSERT column and VALUES lists for all
		/// columns. For example, columns ID and NAME with key [0] give, before escaping, "MERGE
		/// INTO T A USING S B ON (A.ID=B.ID) WHEN MATCHED THEN UPDATE SET A.NAME=B.NAME WHEN NOT
		/// MATCHED THEN INSERT (ID,NAME) VALUES (B.ID,B.NAME)".
		/// </summary>
		private string BuildMergeSql(string w, string aa, RecordList2<string> ab, int[] ac)
		{
			SqlBuilder ae = new SqlBuilder();
			SqlBuilder af = new SqlBuilder();
			SqlBuilder ag = new SqlBuilder();
			SqlBuilder ah = new SqlBuilder();
			w = (Settings.UppercaseNames() ? StringUtil.ToUpper(w) : w);
			aa = (Settings.UppercaseNames() ? StringUtil.ToUpper(aa) : aa);
			string ar;
			for (int ai = 0; ai < ab.Length(); ai = ai + 1)
			{
				string aj = ab.GetAt(ai);
				aj = (Settings.UppercaseNames() ? StringUtil.ToUpper(aj) : aj);
				bool ak;
				int aq;
				bool @as = ag.GetLength() <= 0;
				if (!@as)
				{
					ag.Append(",");
				}
				ag.Append(this.EscapeIdentifier(aj));
				ak = false;
				// This is a linear search of the key positions; finding one puts the column into
				// the ON clause and keeps it out of the UPDATE SET list.
				for (aq = 0; aq < ac.Length; aq = aq + 1)
				{
					@as = !(ac[aq] == ai);
					if (!@as)
					{
						ak = true;
						@as = ae.GetLength() <= 0;
						if (!@as)
						{
							ae.Append(" AND ");
						}
						ae.Append("A.").Append(this.EscapeIdentifier(aj)).Append("=B.").Append(this.EscapeIdentifier(aj));
						break;
					}
				}
				@as = ak;
				if (!@as)
				{
					@as = af.GetLength() <= 0;
					if (!@as)
					{
						af.Append(",");
					}
					af.Append("A.").Append(this.EscapeIdentifier(aj)).Append("=B.").Append(this.EscapeIdentifier(aj));
				}
				@as = ah.GetLength() <= 0;
				if (!@as)
				{
					ah.Append(",");
				}
				ah.Append("B.").Append(this.EscapeIdentifier(aj));
			}
			string[] at = new string[13];
			at[0] = "MERGE INTO ";
			at[1] = w;
			at[2] = " A USING ";
			at[3] = aa;
			at[4] = " B ON (";
			at[5] = ae.ToString();
			at[6] = ")";
			// When every column is a key there is nothing to update, so the WHEN MATCHED clause is
			// left out entirely.
			at[7] = ((af.GetLength() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + af.ToString()) : "");
			at[8] = " WHEN NOT MATCHED THEN INSERT (";
			at[9] = ag.ToString();
			at[10] = ") VALUES (";
			at[11] = ah.ToString();
			at[12] = ")";
			ar = string.Concat(at);
			return ar;
		}
		/// <summary>
		/// Reads the static Null field of DB2Blob through reflection from the assembly that holds
		/// the connection type, and caches it for all instances. With no connection and nothing
		/// cached, it returns null; a reflection failure is logged and rethrown as a plain
		/// Exception.
		/// </summary>
		private object GetDb2BlobNull()
		{
			object aa;
			bool ab = Db2SchemaProvider.db2BlobNull != null || Connection == null;
			if (!ab)
			{
				try
				{
					Db2SchemaProvider.db2BlobNull = Connection.GetType().Assembly.GetType("IBM.Data.DB2Types.DB2Blob").GetField("Null").GetValue(null);
				}
				catch (System.Exception)
				{
					this.Log("Getting the DB2 Binrary Null object is failed.", DataAccessBase.LevelError);
					throw new System.Exception("Getting the DB2 Binrary Null object is failed.");
				}
			}
			aa = Db2SchemaProvider.db2BlobNull;
			return aa;
		}
		public static bool IsDb2ConnectionName(string w)
		{
			// Matches "db2" or "IBM.Data.DB2" without regard to case; null or empty names give
			// false.
			bool aa = !StringUtil.IsNullOrEmpty(w) && (StringUtil.EqualsIgnoreCase(w, "db2") || StringUtil.EqualsIgnoreCase(w, "IBM.Data.DB2"));
			return aa;
		}
		/// <summary>
		/// Folds provider types into the same integer codes that GetTypeCode produces. Character
		/// and large-object text types give 16, binary types give 1, three listed types throw, and
		/// any value not listed defaults to 16.
		/// </summary>
		private int MapProviderType(int w)
		{
			Db2SchemaProvider.Db2ProviderType aa = (Db2SchemaProvider.Db2ProviderType)w;
			int ab;
			switch (aa)
			{
			case Db2SchemaProvider.Db2ProviderType.SmallInt:
				ab = 10;
				break;
			case Db2SchemaProvider.Db2ProviderType.Integer:
				ab = 11;
				break;
			case Db2SchemaProvider.Db2ProviderType.BigInt:
				ab = 12;
				break;
			case Db2SchemaProvider.Db2ProviderType.Real:
			case Db2SchemaProvider.Db2ProviderType.Real370:
				ab = 15;
				break;
			case Db2SchemaProvider.Db2ProviderType.Double:
			case Db2SchemaProvider.Db2ProviderType.Float:
				ab = 8;
				break;
			case Db2SchemaProvider.Db2ProviderType.Decimal:
			case Db2SchemaProvider.Db2ProviderType.Numeric:
			case Db2SchemaProvider.Db2ProviderType.DecimalFloat:
				ab = 7;
				break;
			case Db2SchemaProvider.Db2ProviderType.Date:
				ab = 5;
				break;
			case Db2SchemaProvider.Db2ProviderType.Time:
				ab = 17;
				break;
			case Db2SchemaProvider.Db2ProviderType.Timestamp:
				ab = 6;
				break;
			case Db2SchemaProvider.Db2ProviderType.Char:
			case Db2SchemaProvider.Db2ProviderType.VarChar:
			case Db2SchemaProvider.Db2ProviderType.LongVarChar:
			case Db2SchemaProvider.Db2ProviderType.Graphic:
			case Db2SchemaProvider.Db2ProviderType.VarGraphic:
			case Db2SchemaProvider.Db2ProviderType.LongVarGraphic:
			case Db2SchemaProvider.Db2ProviderType.Clob:
			case Db2SchemaProvider.Db2ProviderType.DbClob:
				ab = 16;
				break;
			case Db2SchemaProvider.Db2ProviderType.Binary:
			case Db2SchemaProvider.Db2ProviderType.VarBinary:
			case Db2SchemaProvider.Db2ProviderType.LongVarBinary:
			case Db2SchemaProvider.Db2ProviderType.Blob:
			case Db2SchemaProvider.Db2ProviderType.RowId:
				ab = 1;
				break;
			case Db2SchemaProvider.Db2ProviderType.Invalid:
			case Db2SchemaProvider.Db2ProviderType.Datalink:
			case Db2SchemaProvider.Db2ProviderType.Xml:
				throw new System.Exception("Invalid DataType. Type:" + aa);
			default:
				ab = 16;
				break;
			}
			return ab;
		}
		/// <summary>
		/// Static, so the blob null object is looked up at most once per process and then shared by
		/// every provider instance.
		/// </summary>
		private static object db2BlobNull = null;
		/// <summary>
		/// Rewrites INDEXOF(a, b) into LOCATE(b, a) - 1, both in value expressions and in select
		/// items. Subtracting 1 turns LOCATE's 1-based position into a 0-based one, and its 0 for
		/// not found into -1. Any other node goes to the base rewriter.
		/// </summary>
		private sealed class IndexOfRewriter : SchemaMappingRewriter
		{
			public IndexOfRewriter(DataAccessBase w, bool aa, bool ab) : base(w, aa, ab)
			{
			}
			protected override Expression RewriteValueExpression(Expression w)
			{
				FunctionCall aa;
				ItemList2<Expression> ab;
				Expression ac;
				Expression ae;
				FunctionCall af;
				Expression ag = null;
				bool ah = !(w is FunctionCall);
				if (!ah)
				{
					aa = (FunctionCall)w;
					ah = !StringUtil.NamesEqual(aa.GetName(), "INDEXOF");
					if (!ah)
					{
						ab = aa.GetArguments();
						// Assumes the call has at least two arguments. The swap happens in place
						// on the original call's argument list, and that same list is reused by
						// the new LOCATE call.
						ac = ab.GetAt(0);
						ae = ab.GetAt(1);
						ab.SetAt(0, ae);
						ab.SetAt(1, ac);
						af = new FunctionCall("LOCATE", aa.GetQualifier(), ab, aa.GetOption(), aa.GetAlias());
						// The original qualifier, option and alias are kept on the LOCATE call,
						// and the subtraction wraps it as a new binary expression.
						ag = new BinaryExpression(OperatorKind.Subtract, af, new ValueExpression(LiteralKind.Integer, "1"));
					}
				}
				if (ah)
				{
					ag = base.RewriteValueExpression(w);
				}
				return ag;
			}
			protected override SqlNode RewriteSelectItem(SqlNode w)
			{
				FunctionCall aa;
				ItemList2<Expression> ab;
				Expression ac;
				Expression ae;
				FunctionCall af;
				SqlNode ag = null;
				bool ah = !(w is FunctionCall);
				if (!ah)
				{
					aa = (FunctionCall)w;
					ah = !StringUtil.NamesEqual(aa.GetName(), "INDEXOF");
					if (!ah)
					{
						ab = aa.GetArguments();
						ac = ab.GetAt(0);
						ae = ab.GetAt(1);
						ab.SetAt(0, ae);
						ab.SetAt(1, ac);
						af = new FunctionCall("LOCATE", aa.GetQualifier(), ab, aa.GetOption(), aa.GetAlias());
						// A select item must be a SqlNode, so the same LOCATE - 1 expression is
						// wrapped in ExpressionWrapper here.
						ag = new ExpressionWrapper(new BinaryExpression(OperatorKind.Subtract, af, new ValueExpression(LiteralKind.Integer, "1")));
					}
				}
				if (ah)
				{
					ag = base.RewriteSelectItem(w);
				}
				return ag;
			}
		}
	}
}
