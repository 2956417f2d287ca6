/*
 * Common state and helpers for the operations. Initialize must run first: it takes the connection,
 * query and settings from the context and reads the display-value, display-name, reference-link
 * and update-validation options. InitializeStatement also checks the statement type and prepares a
 * query builder for its table. The helpers map sys_ and system_ prefixes and driver or display
 * table names, and filter excluded tables. BuildPostData builds request bodies and remembers the
 * values it sent. WriteResults writes the count and rows, checking updates against those
 * remembered values.
 */
using BT;
using Hg;
using System;
namespace bn200L {
	internal class OperationBase {
		
		protected internal bFd table;
		
		protected internal Oa tableInfo;
		
		protected internal OperationBase.DisplayValueMode displayValueMode;
		
		protected internal System.String instance = "";
		
		protected internal bool useDisplayTableNames;
		
		protected internal bool excludeReferenceLink;
		
		protected internal bool validateUpdates;
		
		protected internal ieJ settings = null;
		
		protected internal de connection = null;
		
		protected internal iTG context = null;
		
		protected internal bdl query = null;
		
		protected internal KGd queryBuilder = null;
		
		/// <summary>
		/// Filled by subclass row callbacks and read by WriteResults.
		/// </summary>
		protected internal bMp<ieJ> resultRows = new bMp<ieJ>();
		
		/// <summary>
		/// Replaced by every BuildPostData call; WriteResults reads it only for bTa.m statements
		/// when validateUpdates is on.
		/// </summary>
		private bMp<ColumnValue> writtenValues;
		
		/// <summary>
		/// Sets the fields that every other member reads, so subclasses call it, directly or
		/// through InitializeStatement, before anything else.
		/// </summary>
		protected internal void Initialize(iTG operationContext) {
			context = operationContext;
			connection = ((de)(operationContext.YL("connection")));
			query = ((bdl)(context.YL("query")));
			settings = operationContext.Ga();
			Ha.uN(operationContext.GH(), settings, false);
			ieJ target = settings;
			System.String[] values = new System.String[] {
					"/json/error/message",
					"/json/error/detail"};
			System.String[] errorPaths = values;
			values = (new System.String[] {
					""});
			Ha.yP(target, errorPaths, values);
			KFC.f(operationContext, settings);
			instance = settings.YW("instance");
			displayValueMode = ParseDisplayValue(Ha.eV(settings.YW("DisplayValue"), "false"));
			excludeReferenceLink = Ha.ed(connection.HN("ExcludeReferenceLink"), false);
			validateUpdates = Ha.ed(connection.HN("ValidateUpdates"), true);
			useDisplayTableNames = Ha.ed(connection.HN("UseDisplayTableNames"), false);
		}
		
		/// <summary>
		/// Throws code 500 when there is no statement or its type differs from statementType. It
		/// then binds table, tableInfo and a KGd for the lowercased table name, using PageSize with
		/// 10000 passed alongside it.
		/// </summary>
		protected internal void InitializeStatement(iTG operationContext, bTa statementType) {
			Initialize(operationContext);
			if ((query == null)) {
				throw KGU.E("500", "The SQL statement must not be empty.");
			}
			if ((query.d() != statementType)) {
				throw KGU.E("500", "The SQL statement \'{0}\' is not supported.", query.K());
			}
			table = query.m();
			tableInfo = JG.pp(connection, table.K());
			queryBuilder = new KGd(table);
			queryBuilder.E(table.K().ToLower(), tableInfo);
			queryBuilder.V(Ha.z(settings.YW("PageSize"), 10000));
		}
		
		/// <summary>
		/// Compares the lowercased value: "true", "false" and "all" map to their modes, and
		/// anything else to Default. Example: "ALL" gives All, and "yes" gives Default. value must
		/// not be null, because ToLower is called on it.
		/// </summary>
		protected internal static OperationBase.DisplayValueMode ParseDisplayValue(System.String value) {
			System.String lower = value.ToLower();
			if (Ha.eT(lower, "true")) {
				return OperationBase.DisplayValueMode.True;
			}
			if (Ha.eT(lower, "false")) {
				return OperationBase.DisplayValueMode.False;
			}
			if (Ha.eT(lower, "all")) {
				return OperationBase.DisplayValueMode.All;
			}
			return OperationBase.DisplayValueMode.Default;
		}
		
		/// <summary>
		/// Picks a format from the column. bTp.J values become "true" or "false". glide_time and
		/// glide_duration are checked by internal type before the bTp.Q and bTp.H date types. A
		/// duration is applied to a 1970-01-01 00:00:00 start and written as "yyyy-MM-dd HH:mm:ss".
		/// Any other type returns the value unchanged.
		/// </summary>
		protected internal System.String FormatValue(System.String value, bOK column) {
			System.String result = value;
			if ((column.t() == bTp.J)) {
				result = (Ha.ed(result, false) ? "true" : "false");
			}
			else {
				if (Ha.eT(column.MB("other:internaldatatype"), "glide_time")) {
					result = vR.x(result, true, false).FX().FS("");
				}
				else {
					if (Ha.eT(column.MB("other:internaldatatype"), "glide_duration")) {
						vR start = vR.n("1970-01-01 00:00:00", true);
						start.i(Ha.ob(result));
						result = start.FX().FS("yyyy-MM-dd HH:mm:ss");
					}
					else {
						if ((column.t() == bTp.Q)) {
							result = vR.x(result, true, false).FX().FS("yyyy-MM-dd HH:mm:ss");
						}
						else {
							if ((column.t() == bTp.H)) {
								result = vR.x(result, true, false).FS("yyyy-MM-dd");
							}
						}
					}
				}
			}
			System.String formatted = result;
			return formatted;
		}

		/// <summary>
		/// Only the requested direction is applied. toDriver turns sys_ into system_, and otherwise
		/// system_ turns back into sys_; the rest of the name is taken through iOH.p from 4 or 7,
		/// the lengths of those prefixes. Null gives null, and names without the prefix come back
		/// unchanged.
		/// </summary>
		public static System.String MapSystemPrefix(System.String name, bool toDriver) {
			if ((name == null)) {
				return null;
			}
			if ((toDriver
						&& name.StartsWith("sys_"))) {
				return ("system_" + iOH.p(name, 4));
			}
			if (((toDriver == false) 
						&& name.StartsWith("system_"))) {
				return ("sys_" + iOH.p(name, 7));
			}
			return name;
		}
		
		/// <summary>
		/// Excludes twelve fixed v_ tables, any name with '$' at index 2 or later, and, when
		/// IncludeSystemTables is off, names Ha.yy matches against "system_". Example: "ab$c" is
		/// excluded, while "$ab" is not.
		/// </summary>
		public bool IsExcludedTable(System.String name) {
			System.String tableName;
			tableName = name;
			bool excluded;
			excluded = (Ha.eT(tableName, "v_cluster_nodes") || (Ha.eT(tableName, "v_expression_cache") || (Ha.eT(tableName, "v_file_load_order") || (Ha.eT(tableName, "v_iostats") || (Ha.eT(tableName, "v_metadata_delete_order") || (Ha.eT(tableName, "v_metadata_descendant") || (Ha.eT(tableName, "v_metadata_parent") || (Ha.eT(tableName, "v_mysql_proclist") || (Ha.eT(tableName, "v_mysql_status") || (Ha.eT(tableName, "v_mysql_variables") || (Ha.eT(tableName, "v_private_cache") || (Ha.eT(tableName, "v_shared_cache") || ((name.IndexOf('$') >= 2) || ((Ha.ed(settings.YW("IncludeSystemTables"), true) == false) 
						&& Ha.yy(name, "system_", true)))))))))))))));
			return excluded;
		}
		
		/// <summary>
		/// For each statement column it looks up metadata by the lowercased table name. Columns
		/// whose value is null, or whose oa() is true, are skipped, and sys_id is never sent. Every
		/// other column is written at "/json/" plus its lowercased name: other:xpath replaces the
		/// internal name, and other:aggregate forces the aggregate type.
		/// </summary>
		protected internal System.String BuildPostData(System.String tableName) {
			Mb builder = new Mb();
			writtenValues = new bMp<ColumnValue>();
			bFw<bFa> columns = query.m().Me();
			bFp<bFa> enumerator = columns.E();
			try {
				while (enumerator.MoveNext()) {
					bFa item = enumerator.Current;
					bOK column = JG.pf(context, tableName).g(item.w());
					System.String value = null;
					if ((item.TH().TF().g() != bTp.Null)) {
						value = item.TH().TF().MF("");
					}
					if (((column.oa() == false) 
								&& (value != null))) {
						System.String name;
						// other:internalname wins over the column's own name when present, so a
						// renamed column is sent under its server-side name.
						if (Ha.om(column.MB("other:internalname"))) {
							name = column.s();
						}
						else {
							name = column.MB("other:internalname");
						}
						if ((Ha.eT(name, "sys_id") == false)) {
							System.String typeName = ze.f(column.t());
							if ((Ha.om(column.MB("other:aggregate")) == false)) {
								typeName = "aggregate";
							}
							if ((Ha.om(column.MB("other:xpath")) == false)) {
								name = column.MB("other:xpath");
							}
							int dataType = JG.pN(typeName, Ky<KU>.N);
							value = FormatValue(value, column);
							// The formatted value is recorded for WriteResults' update check
							// before the glide_time and glide_duration type override below.
							writtenValues.Add(new ColumnValue(value, column));
							System.String internalType = column.MB("other:internaldatatype");
							if ((Ha.eT(internalType, "glide_time") 
										|| Ha.eT(internalType, "glide_duration"))) {
								dataType = Ky<KU>.N;
							}
							builder.n(("/json/" + name.ToLower()), value, dataType);
						}
					}
				}
			}
			finally {
				if ((enumerator != null)) {
					enumerator.Dispose();
				}
			}
			System.String postData = builder.ToString();
			return postData;
		}
		
		public void WriteResults() {
			context.GL().Yr(true);
			int affectedRows = ((query.d() == bTa.mD) 
						? 1 : resultRows.Mv());
			context.aP("@affectedrows", (affectedRows + ""));
			context.Gc();
			iqz<ieJ> rows = resultRows.i();
			try {
				while (rows.MoveNext()) {
					ieJ row = rows.Current;
					if ((((query.d() == bTa.m) 
								&& validateUpdates) != false)) {
						iqz<ColumnValue> values = writtenValues.i();
						try {
							while (values.MoveNext()) {
								ColumnValue written = values.Current;
								bOK column = written.GetColumn();
								System.String expected = written.GetValue();
								System.String actual = row.YW(column.s());
								if ((column.t() == bTp.Y)) {
									actual = vR.o(expected).FS("");
								}
								if ((Ha.eT(actual, expected) == false)) {
									throw KGU.E("500", "Some of your columns were not updated! The specified columns may be read-only or restricted due to access policies!");
								}
							}
						}
						finally {
							if ((values != null)) {
								values.Dispose();
							}
						}
					}
					context.GL().YJ(row.GY());
					context.GL().Yk(row.GG());
					context.Gc();
				}
			}
			finally {
				if ((rows != null)) {
					rows.Dispose();
				}
			}
		}
		
		/// <summary>
		/// With null it returns null. With toDisplay and display names on, it returns the
		/// connection's name for the table whose other:internalname matches; a failure or no match
		/// returns name unchanged. With toDisplay alone it returns name. Without toDisplay, any
		/// other:internalname replaces name before system_ is turned back into sys_, so
		/// "system_user" with no internal name gives "sys_user".
		/// </summary>
		public System.String ResolveTableName(System.String name, bool toDisplay) {
			if ((name == null)) {
				return null;
			}
			if ((toDisplay 
						&& useDisplayTableNames)) {
				try {
					bSF[] tables = connection.Fr(null, null, null);
					bSF[] list = tables;
					int index = 0;
					while ((index < list.Length)) {
						bSF candidate = list[index];
						System.String internalName = candidate.MB("other:internalname");
						if (Ha.eT(name, internalName)) {
							return candidate.U();
						}
						index = (index + 1);
					}
				}
				catch (System.Exception ) {
				}
			}
			else {
				if ((toDisplay == false)) {
					System.String internalName = JG.V(connection, name, true).MB("other:internalname");
					if (Ha.om(internalName) == false) {
						name = internalName;
					}
					System.String result = MapSystemPrefix(name, false);
					return result;
				}
			}
			return name;
		}
		
		/// <summary>
		/// Reverse of ParseDisplayValue, except that Default and False both give "false".
		/// </summary>
		protected internal static System.String FormatDisplayValue(OperationBase.DisplayValueMode mode) {
			if ((mode == OperationBase.DisplayValueMode.True)) {
				return "true";
			}
			if ((mode == OperationBase.DisplayValueMode.All)) {
				return "all";
			}
			return "false";
		}
		
		/// <summary>
		/// Default is what ParseDisplayValue returns for any text other than true, false or all.
		/// </summary>
		internal enum DisplayValueMode {
			
			Default = 0,
			
			True = 1,
			
			False = 2,
			
			All = 3,
		}
		
		/// <summary>
		/// Pairs a sent, formatted value with its column so WriteResults can compare it with the
		/// returned row.
		/// </summary>
		internal sealed class ColumnValue {
			
			private System.String value;
			
			private bOK column;
			
			public ColumnValue(System.String value, bOK column) {
				this.value = value;
				this.column = column;
			}
			
			public System.String GetValue() {
				System.String result;
				result = value;
				return result;
			}
			
			public bOK GetColumn() {
				bOK result;
				result = column;
				return result;
			}
		}
	}
}
