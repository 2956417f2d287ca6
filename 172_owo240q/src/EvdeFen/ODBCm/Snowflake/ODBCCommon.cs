/*
 * Shared base for Snowflake ODBC command classes. Initialize copies per-call state from a context
 * into protected fields and a props bag, copies connection-string settings into props, and fails
 * if no "url" results. Derived classes then use the helpers to turn parsed query parameters into
 * indexed "parametertype" and "parametervalue" entries, encoding dates, times and binaries as
 * strings through GetString and convertToString. Other helpers resolve a column's declared type
 * from table metadata, search the FROM tree for a column, probe for an unused temporary table name
 * and write affected-row results back to the context. Fields are per instance, except tz, a static
 * cache shared by all instances.
 */
using System;

namespace EvdeFen.ODBCm.Snowflake
{
	/// <summary>
	/// Fields stay null until Initialize runs, and most instance helpers read them, so Initialize
	/// must be called first.
	/// </summary>
	internal class ODBCCommon {
		protected internal VWX props = null;
		protected internal VTd context = null;
		protected internal XjI query = null;
		protected internal String logfile = null;
		protected internal String queryId = null;
		protected internal string sessionId = null;
		protected internal string cType = null;
		protected internal bool executingResendQuery = false;
		protected internal dG connection = null;

		/// <summary>
		/// Fallback written to the "applicationname" property when the connection gives none.
		/// </summary>
		private static readonly String UA_VALUE = "EvdeFen_Software";

		/// <summary>
		/// Set from the current time zone on the first timestamp_ltz or timestamp_ntz conversion,
		/// then reused by every instance.
		/// </summary>
		private static TimeZone tz = null;

		//MILLIS_IN_ONE_DAY = 86400 * 1000
		protected internal static readonly long MILLIS_IN_ONE_DAY = 86400000L;

		//TICKS_IN_ONE_MILLISECOND = 10 * 1000
		protected internal static readonly long TICKS_IN_ONE_MILLISECOND = 10000L;

		//MICROS_IN_ONE_SECOND = 1000 * 1000
		protected internal static readonly long MICROS_IN_ONE_SECOND = 1000000L;

		//NANOS_IN_ONE_SECOND = MICROS_IN_ONE_SECOND * 1000
		protected internal static readonly long NANOS_IN_ONE_SECOND = MICROS_IN_ONE_SECOND * 1000L;

		//dateTicksOffset = 621355968000000000L
		protected internal static readonly long dateTicksOffset = 621355968000000000L;

		/// <summary>
		/// Order matters: props and connection must be assigned before anything reads them, and
		/// SetConnectionProperties must run before the url check, because the url reaches props
		/// only through it. iterator@key and rows@next are forwarded only when the context holds a
		/// value for them.
		/// </summary>
		protected internal void Initialize(VTd context) {
			this.context = context;
			this.props = context.EX();
			this.connection = (dG)context.Hn("connection");
			this.sessionId = this.connection.U();
			bool _bIsNull = IF.Uq(this.context.HY("iterator@key"));
			if (!_bIsNull) {
				this.props.nT("iterator@key", this.context.HY("iterator@key"));
			}
			_bIsNull = IF.Uq(this.context.HY("rows@next"));
			if (!_bIsNull) {
				this.props.nT("rows@next", this.context.HY("rows@next"));
			}
			query = (XjI)context.Hn("query");
			queryId = (String)context.Hn("queryId");
			logfile = connection.XH("Logfile");
			// Per-session counter from ODBCHelpers.Increment: the first command of a session gets
			// 0, the next 1, and so on.
			props.nT("sequenceid", String.Concat(ODBCHelpers.Increment(sessionId)));
			executingResendQuery = IF.Us(connection.XH(""), false);
			IF.Ul(props, Gom.czl, Gom.U);
			SetConnectionProperties();
			_bIsNull = IF.Uq(props.HH("url"));
			if (_bIsNull) {
				throw new Ad("CoreException", IF.sf("The parameter '{0}' is missing from connection string.", new string[] { "url" }));
			}
		}

		/// <summary>
		/// Searches the select list for an item whose source is an XdY whose name matches under
		/// IF.Uj; other items are skipped. With no match it falls through to the private overload,
		/// which walks the FROM tree from select.dm().
		/// </summary>
		public static XpY Find(XLm select, String name) {
			XpG<XpY> items = select.dO();
			for (int i = 0; i < items.o(); i++) {
				XpY item = items.b(i);
				XpI source = item.dJ();
				if (source == null || !(source is XdY))
					continue;
				if (IF.Uj(((XdY)source).o(), name))
					return item;
			}
			return Find(name, select.dm());
		}

		/// <summary>
		/// Prefers the column as resolved through select.F, and uses the select's WZ table when the
		/// column carries none. The table name is lowercased before lookup, so rsm keys must be
		/// lowercase; a missing table throws. timestamp_tz is swapped for timestampMapping only
		/// when a mapping is supplied, so a mapping of "timestamp_ntz" turns timestamp_tz into
		/// timestamp_ntz.
		/// </summary>
		public static String GetDatatype(XpY column, XLm select, VBG<String, ms> rsm, String timestampMapping) {
			XpY resolved = select.F(column.U(), column.h());
			if (resolved != null) {
				column = resolved;
			}
			Xjm table = column.dn();
			if (table == null) {
				table = select.WZ();
			}
			String tableName = table.b().ToLower();
			if (!rsm.ContainsKey(tableName)) {
				throw new Ad("CoreException", IF.sf("The table '{0}' doesn't exist.", new string[] { tableName }));
			}
			ms metadata = rsm.C(tableName);
			String internalType = metadata.YB(column.k(), "internaltype");
			if (IF.Uj(internalType, "timestamp_tz") && !IF.Uq(timestampMapping)) {
				internalType = timestampMapping;
			}
			return internalType;
		}

		/// <summary>
		/// Same resolution as the overload above, but looks the column up in a flat column list
		/// through GetColumnMeta, where a blank catalog or schema matches any entry; no match
		/// throws with the table name.
		/// </summary>
		public static String GetDatatype(XpY column, XLm select, XEA<XWs> columns, String timestampMapping) {
			XpY resolved = select.F(column.U(), column.h());
			if (resolved != null) {
				column = resolved;
			}
			Xjm table = column.dn();
			if (table == null) {
				table = select.WZ();
			}
			XWs meta = GetColumnMeta(table.p(), table.I(), table.v(), column.k(), columns);
			if (meta == null) {
				throw new Ad("CoreException", IF.sf("The table '{0}' doesn't exist.", new string[] { table.b() }));
			}
			String internalType = meta.JB("internaltype");
			if (IF.Uj(internalType, "timestamp_tz") && !IF.Uq(timestampMapping)) {
				internalType = timestampMapping;
			}
			return internalType;
		}

		/// <summary>
		/// Wraps any failure from describing sql in an Ad CoreException, keeping the original as
		/// the inner exception.
		/// </summary>
		protected internal Fs GetPrepareResultSetMeta(string sql) {
			FZ m_command = connection.fK();
			try {
				return m_command.b(new Xjm(sql));
			} catch (Exception e) {
				throw new Ad("CoreException", IF.nW(e), e);
			}
		}

		/// <summary>
		/// Emits a one-row, two-column result: Success first, then AffectedRows when errorMessage
		/// is empty or ErrorMessage otherwise. The ord counter gives the header positions 0 and 1,
		/// matching the order in which values are added to ReturnRow.
		/// </summary>
		protected internal void SendResultSetMetaInfo(int affectedRows, string errorMessage) {
			FZ command = connection.fK();
			XWA[] colList = new XWA[1];
			colList[0] = new XWA("AffectedRows", "AffectedRows");
			command.x(colList);
			VWX ret = XBF.F();
			ret.HQ(true);
			VCN head = new VCN();
			int ord = 0;
			head.t("Success", ord++);
			VCG ReturnRow = new VCG();
			if (IF.Uq(errorMessage)) {
				head.t("AffectedRows", ord++);
				ReturnRow.Add("True");
				ReturnRow.Add(IF.UK(affectedRows) ?? "");
			} else {
				head.t("ErrorMessage", ord++);
				ReturnRow.Add("False");
				ReturnRow.Add(errorMessage);
			}
			ret.Hl(head);
			ret.HS(ReturnRow);
			command.w(FZ.c, ret);
		}

		/// <summary>
		/// A null value yields the literal text "null", not a null reference. Date and time types
		/// accept an AT or a string parsed with AT.L; binary accepts a byte array or a stream read
		/// to its end, and either is converted with IF.sj and then IF.sp under ISO8859-1. Any other
		/// value for these types throws. timestamp_tz is not among the date and time checks here,
		/// so it takes the xdi.h path with every other type.
		/// </summary>
		protected internal String GetString(XdI xdi, String type) {
			object val = xdi.M();
			if (val == null) {
				return "null";
			}
			String str;
			if (IF.Uj(type, "time") || IF.Uj(type, "date") || IF.Uj(type, "timestamp") || IF.Uj(type, "timestamp_ltz") || IF.Uj(type, "timestamp_ntz") ) {
				if (val is AT) {
					str = convertToString((AT)val, type);
				} else if (val is String) {
					val = AT.L((String)val);
					str = convertToString((AT)val, type);
				} else {
					throw new Ad("CoreException", IF.sf("Couldn't convert '{0}' to type '{1}'", new string[] { val.ToString(), type }));
				}

			} else if (IF.Uj(type, "binary")) {
				if (val is byte[]) {
					byte[] bytes = (byte[])val;
					str = IF.sp(IF.sj(bytes, false), "ISO8859-1");
				} else if (val is VFW) {
					VFW iStream = (VFW)val;
					int ret = 0;
					byte[] buf = new byte[1024];
					Um bos = new Um();
					// y returns the count read; the loop stops on zero or less, and each pass
					// copies only the filled prefix of buf.
					while ((ret = iStream.y(buf, 0, buf.Length)) > 0) {
						bos.U(buf, 0, ret);
					}
					str = IF.sp(IF.sj(bos.U(), false), "ISO8859-1");
				} else {
					throw new Ad("CoreException", IF.sf("Couldn't convert '{0}' to type '{1}'", new string[] { val.ToString(), type }));
				}
			} else {
				str = xdi.h("");
			}

			return str;
		}

		/// <summary>
		/// Values that are not XdI are skipped without using an index, so j stays dense: with
		/// values XdI, null, XdI the entries go to 0 and 1. The type comes from GetSfType, and the
		/// string passes through IF.Ug before it is stored.
		/// </summary>
		protected internal void GetPrepareResultSetMetaInfo(VWX prop, XpG<XdY> cols) {
			try {
				int j = 0;
				for (int i = 0; i < cols.o(); i++) {
					XdY name = cols.b(i);
					object value = name.dT();
					if (value == null || !(value is XdI)) {
						continue;
					}
					XdI xdi = (XdI)value;
					String type = GetSfType(xdi.t());
					String val = IF.Ug(GetString(xdi, type), false);
					prop.fT("parametertype", type, j);
					prop.fT("parametervalue", val, j);
					j++;
				}
			} catch (Exception e) {
				throw new Ad("CoreException", IF.nW(e), e);
			}
		}

		/// <summary>
		/// Tries the declared column type first: the parameter's name is looked up in the query's
		/// select through Find, and GetDatatype reads the type from rsm, honouring the
		/// _persist_client_timestamp_mapping property. If no column is found, or the declared type
		/// is empty, the type falls back to GetSfType. A null parameter list leaves prop untouched,
		/// and a GetDatatype failure surfaces as a CoreException.
		/// </summary>
		protected internal void SetExecuteResultSetMetaInfo(VWX prop, XpG<XdY> parameters, VBG<String, ms> rsm)
		{
			int j = 0;
			if (parameters == null) 
				return;
			try {
				int i = 0;
				while (i < parameters.o()) {
					XdY col = parameters.b(i);
					object value = col.dT();

					if (value != null && value is XdI) {
						XdI xdi = (XdI)value;
						String tableName = col.o();
						XpY e = Find(this.query.a(), tableName);
						if (e != null) {
							String type = GetDatatype(e, this.query.a(), rsm, this.props.HH("_persist_client_timestamp_mapping"));
							if (IF.Uq(type)) {
								type = GetSfType(xdi.t());
							}
							String val = IF.Ug(GetString(xdi, type), false);
							prop.fT("parametertype", type, j);
							prop.fT("parametervalue", val, j);
							j++;
						} else {
							String type = GetSfType(xdi.t());
							String val = IF.Ug(GetString(xdi, type), false);
							prop.fT("parametertype", type, j);
							prop.fT("parametervalue", val, j);
							j++;
						}
					}
					i++;
				}
			} catch (Exception e) {
				throw new Ad("CoreException", IF.nW(e), e);
			}
		}

		/// <summary>
		/// Same as SetExecuteResultSetMetaInfo, except the declared type comes from a flat column
		/// list through the GetColumnMeta-based GetDatatype overload.
		/// </summary>
		protected internal void SetExecuteResultSetMetaInfoNew(VWX prop, XpG<XdY> parameters, XEA<XWs> columns)
		{
			int j = 0;
			if (parameters == null) 
				return;
			try {
				int i = 0;
				while (i < parameters.o()) {
					XdY col = parameters.b(i);
					object value = col.dT();

					if (value != null && value is XdI) {
						XdI xdi = (XdI)value;
						String tableName = col.o();
						XpY e = Find(this.query.a(), tableName);
						if (e != null) {
							String type = GetDatatype(e, this.query.a(), columns, this.props.HH("_persist_client_timestamp_mapping"));
							if (IF.Uq(type)) {
								type = GetSfType(xdi.t());
							}
							String val = IF.Ug(GetString(xdi, type), false);
							prop.fT("parametertype", type, j);
							prop.fT("parametervalue", val, j);
							j++;
						} else {
							String type = GetSfType(xdi.t());
							String val = IF.Ug(GetString(xdi, type), false);
							prop.fT("parametertype", type, j);
							prop.fT("parametervalue", val, j);
							j++;
						}
					}
					i++;
				}
			} catch (Exception e) {
				throw new Ad("CoreException", IF.nW(e), e);
			}
		}

		protected internal void SetPrepareNonSelectResultSetMetaInfo(string header, VCG dataRow, VCN returnRow) {
			int rowCount = (int)returnRow.o(header);
			context.TW("@affectedrows", (string)dataRow.k(rowCount));
			context.Ef();
		}

		/// <summary>
		/// Adds up the cells under every listed header that returnRow contains, skipping missing
		/// headers; each cell's text goes through IF.z with 0 as the fallback value.
		/// </summary>
		protected internal void SetPrepareNonSelectResultSetMetaInfo(string[] headers, VCG dataRow, VCN returnRow) {
			int numRowsAffected = 0;
			for (int i = 0; i < headers.Length; i++) {
				if (returnRow.ContainsKey(headers[i])) {
					int ret = (int)returnRow.o(headers[i]);
					int val = IF.z(dataRow.k(ret).ToString(), 0);
					numRowsAffected += val;
				}
			}
			context.TW("@affectedrows", String.Concat(numRowsAffected));
			context.Ef();
		}

		/// <summary>
		/// Unlike the list in GetString, this one includes timestamp_tz and leaves out plain
		/// timestamp.
		/// </summary>
		protected internal bool IsDateTimeType(String type) {
			if (IF.Uj(type, "date") || IF.Uj(type, "timestamp_ntz") || IF.Uj(type, "timestamp_ltz")
					|| IF.Uj(type, "timestamp_tz") || IF.Uj(type, "time")) {
					return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Each branch yields a decimal integer string through IF.Ur. For date it is mX's XR value;
		/// for timestamp_tz it is mX's tick count minus dateTicksOffset, times 100 because a tick
		/// is 100 nanoseconds.
		/// </summary>
		protected internal string convertToString(AT sdt, string type) {
			string val;
			if (IF.Uj(type, "time")) {
				long dt = sdt.XR();
				// C# % keeps the sign of the dividend, hence the second add-and-mod: -1000 ms
				// becomes (-1000 + 86400000) % 86400000 = 86399000, so negative inputs still land
				// in 0 to 86399999, and multiplying by a million gives 86399000000000.
				long formatValue = ((dt % MILLIS_IN_ONE_DAY) + MILLIS_IN_ONE_DAY) % MILLIS_IN_ONE_DAY;
				long remainsNanos = formatValue * MICROS_IN_ONE_SECOND;
				val = IF.Ur(remainsNanos);
			} else if (IF.Uj(type, "date")) {
				long dt = sdt.mX().XR();
				val = IF.Ur(dt);
			} else if (IF.Uj(type, "timestamp_ltz")) {
				if (tz == null) {
					tz = TimeZone.CurrentTimeZone;
				}
				long ltznumber = sdt.mX().q() - dateTicksOffset;
				// The current UTC offset in ticks, taken at the present moment rather than from
				// the value's own date: +2 h is 7200000 ms times 10000 = 72000000000 ticks. During
				// daylight saving, that year's DST delta is removed first.
				long diff = ((long)DateTimeOffset.Now.Offset.TotalMilliseconds) * TICKS_IN_ONE_MILLISECOND;
				if(tz.IsDaylightSavingTime(DateTime.Now)) {
					diff -= tz.GetDaylightChanges(DateTime.Now.Year).Delta.Ticks;
				}
							
				ltznumber -= diff;			
				val = IF.Ur(ltznumber * 100); //Date.Ticks are in 100 nanoseconds increments
					
			} else if (IF.Uj(type, "timestamp_ntz")) {
				if (tz == null) {
					tz = TimeZone.CurrentTimeZone;
				}
				long ltznumber = sdt.mX().q() - dateTicksOffset;
				long diff = ((long)DateTimeOffset.Now.Offset.TotalMilliseconds) * TICKS_IN_ONE_MILLISECOND;
				if(tz.IsDaylightSavingTime(DateTime.Now)) {
					diff -= tz.GetDaylightChanges(DateTime.Now.Year).Delta.Ticks;
				}
				
				// Opposite sign to the timestamp_ltz branch, which subtracts the same offset.
				ltznumber += diff;
				val = IF.Ur(ltznumber * 100); //Date.Ticks are in 100 nanoseconds increments
					
			} else if (IF.Uj(type, "timestamp_tz")) {
				long dt = (sdt.mX().q() - dateTicksOffset) * 100L;
				val = IF.Ur(dt);
			} else {
				// Any type outside the five above throws.
				throw new Ad("CoreException", "Unknown data type " + type);
			}

			return val;
		}

		/// <summary>
		/// Maps integer type codes from xdi.t() to Snowflake binding type names; code 16 and any
		/// unlisted code map to TEXT, so the result is never null.
		/// </summary>
		protected internal string GetSfType(int sqlType) {
			string type = null;
			switch (sqlType) {
			case 16:
				type = "TEXT";
				break;
			case 2:
			case 7:
			case 10:
			case 11:
			case 12:
				type = "FIXED";
				break;
			case 8:
			case 15:
				type = "REAL";
				break;
			case 3:
				type = "BOOLEAN";
				break;
			case 5:
				type = "DATE";
				break;
			case 17:
				type = "TIME";
				break;
			case 6:
				type = "TIMESTAMP";
				break;
			case 1:
				type = "BINARY";
				break;
			default:
				type = "TEXT";
				break;
			}
			return type;
		}

		/// <summary>
		/// Tries up to three candidates named NAME_TMP_ plus a GUID. connection.a is expected to
		/// throw for an absent table, and only an error message containing the candidate name and "
		/// does not exist or not authorized." counts as success. If the probe succeeds or fails
		/// differently, the loop retries, and after three attempts it returns null. When either
		/// test-file property is set, no GUID is appended, so every attempt tries the same name. A
		/// blank database or schema falls back to the session one.
		/// </summary>
		protected internal Xjm GenerateUniqueTableName(Xjm tableName) {
			int maxRetries = 3;
			Xjm newTableName = null;
			do {
				// Generate random uniqueID;
				String newTableNamePart = tableName.b() + "_TMP_";
				if(IF.Uq(connection.XH("HTTPTestFile")) && IF.Uq(connection.XH("GenerateHTTPTestFile")))
					newTableNamePart += Guid.NewGuid().ToString();
				String db = IF.Uq(tableName.p()) ? props.HH("_persist_sessiondatabase") : tableName.p();
				String sch = IF.Uq(tableName.I()) ? props.HH("_persist_sessionschema") : tableName.I();
				try {
					// The decrement comes before the probe, so a throwing probe still uses up an
					// attempt.
					maxRetries--;
					ms metadata = connection.a(db, sch, newTableNamePart);
				} catch (Exception e) {
					String lowerCaseMessage = e.Message.ToLower();
					if (lowerCaseMessage.Contains(newTableNamePart.ToLower()) && 
						lowerCaseMessage.Contains(" does not exist or not authorized."))
					{
						newTableName = new Xjm(db, sch, newTableNamePart);
						break;
					}
				}
			} while (maxRetries > 0);
			return newTableName;
		}
		
		/// <summary>
		/// Builds a select over tableName with XpZ, renders it to SQL with a GLE visitor and sends
		/// it as sqltext through context.TR; failures are wrapped as CoreException.
		/// </summary>
		protected internal void SchemaFetch(VWX prop, Xjm tableName) {
			try {
				XpZ xfrom = new XpZ(new GLL());
				xfrom.JW(tableName);
				GLE uts = new GLE();
				uts.jv(GLU.cyf);
				prop.nT("sqltext", IF.Ug(uts.jI(xfrom), false));
				context.TR(new GjL(), prop);
			} catch (Exception e) {
				throw new Ad("CoreException", IF.nW(e), e);
			}
		}

		/// <summary>
		/// Flattens every table's metadata into one column list, in the order the tables are
		/// enumerated, passing -1 as the first argument of each entry.
		/// </summary>
		private XEA<XWs> SFMetaTableToColumns(VBG<String, ms> metaTables) {
			XEA<XWs> result = new XEA<XWs>();
			VCI enumTables = metaTables.D();
			while (enumTables.EK()) {
				ms metaData = metaTables.C((String)enumTables.EB());
				for (int i = 0; i < metaData.k(); i++) {
					result.Add(XWs.E(-1, metaData.j(i), metaData.j(i), metaData.x(i), metaData.b(i), ((QL<XWA>)metaData).x(i)));
				}
			}
			return result;
		}
		
		/// <summary>
		/// Runs Gpd over the select and the flattened rsm columns against this.query; returns true
		/// when t() has at least one entry and false when it is null or empty.
		/// </summary>
		protected internal bool IsSessionChanged(XLm select, VBG<String, ms> rsm) {
			try {
				Gpd sessionchange = new Gpd(select, SFMetaTableToColumns(rsm));
				sessionchange.Xc(this.query);
				VBG<String, String> changes = sessionchange.t();
				if (changes == null || changes.Count == 0) {
					return false;
				} else {
					return true;
				}
			} catch (Exception e) {
				throw new Ad("CoreException", IF.nW(e), e);
			}
		}

		/// <summary>
		/// Renders queryexp with a fresh GLE, without the jv call that SchemaFetch makes, and sends
		/// it through context.TR; it returns true or throws, never false.
		/// </summary>
		protected internal bool ExecuteResendQuery(VWX prop, XLm queryexp) {
			bool retVal = false;
			try
			{
				GLE dbVisitor = new GLE();
				string caretStrippedQuery = dbVisitor.jI(queryexp);
				prop.nT("sqltext", IF.Ug(caretStrippedQuery, false));
				context.TR(new GjL(), prop);
				retVal = true;
			}
			catch (Exception e) {
				throw new Ad("CoreException", IF.nW(e), e);
			}
			return retVal;
		}
		
		/// <summary>
		/// Linear scan that returns the first match. A blank catalog or schema matches anything;
		/// table must equal meta.L() or meta.dK(), and name must equal meta.N() or meta.dZ(), under
		/// IF.Uj. Returns null for no match or an empty list.
		/// </summary>
		protected internal static XWs GetColumnMeta(String catalog, String schema, String table, String name, XEA<XWs> result) {
			XWs retVal = null;
			int index = 0;
			while (index < result.WQ()) {
				XWs meta = result.nu(index);
				if (IF.Uq(catalog) || IF.Uj(catalog, meta.x())) {
					if ((IF.Uq(schema) || IF.Uj(schema, meta.D())) &&
						(IF.Uj(table, meta.L()) || IF.Uj(table, meta.dK())) &&
						(IF.Uj(name, meta.N()) || IF.Uj(name, meta.dZ()))) {
						retVal = meta;
						break;
					}
				}
				index++;
			}

			return retVal;
		}
		
		/// <summary>
		/// Walks FROM nodes by kind. An Xpd matches only when its right side is an XdY named table,
		/// and then returns the left side if that is an XpY. Xpo searches h() and then I(). Xpj and
		/// XpF search their inner select's items and then recurse into its FROM, and XpT recurses
		/// into C(). Any other node, or null, gives null.
		/// </summary>
		private static XpY Find(string table, XpI from) {
			if (from is Xpd) {
				Xpd join = (Xpd) from;
				XpI left = join.I();
				XpI right = join.C();

				bool match = false;
				if (right != null && right is XdY) {
					XdY t = (XdY) right;
					if (t != null && IF.Uj(table, t.o())) {
						match = true;
					}
				}

				if (match) {
					if (left is XpY) {
						return (XpY)left;
					}
				}
				return null;
			} else if (from is Xpo) {
				Xpo join = (Xpo) from;
				XpY e = Find(table, join.h());
				if (e != null) {
					return e;
				}
				return Find(table, join.I());
			} else if (from is Xpj) {
				Xpj join = (Xpj) from;
				XjL l = join.o();
				XpG<XpY> items = l.dO();
				for (int i = 0; i < items.o(); i++) {
					XpY item = items.b(i);
					XpI source = item.dJ();
					if (source == null || !(source is XdY))
						continue;
					if (IF.Uj(table, ((XdY)source).o()))
						return item;
				}
				return Find(table, l.dm());
			} else if (from is XpF) {
				XpF pivot = (XpF) from;
				XjL l = pivot.o();
				XpG<XpY> items = l.dO();
				for (int i = 0; i < items.o(); i++) {
					XpY item = items.b(i);
					XpI source = item.dJ();
					if (source == null || !(source is XdY))
						continue;
					if (IF.Uj(table, ((XdY)source).o()))
						return item;
				}
				return Find(table, l.dm());
			} else if (from is XpT) {
				XpT nested = (XpT)from;
				return Find(table, nested.C());
			} else {
				return null;
			}
		}

		/// <summary>
		/// Copies each connection setting into props only when it has a value, so absent keys leave
		/// props unchanged. applicationname always gets a value, defaulting to UA_VALUE, and
		/// snowflakeversion and appname are always set. Names listed in GoB.n are copied the same
		/// way. OAuth or PKCE auth types add OAuthVersion 2.0 and run GNX.e.
		/// </summary>
		private void SetConnectionProperties()
		{
			if (!IF.Uq(connection.XH("user")))
				this.props.nT("user", connection.XH("user"));

			if (!IF.Uq(connection.XH("password")))
				this.props.nT("password", connection.XH("password"));

			if (!IF.Uq(connection.XH("rolename")))
				this.props.nT("rolename", connection.XH("rolename"));

			if (!IF.Uq(connection.XH("")))
				this.props.nT("authscheme", connection.XH(""));

			if (!IF.Uq(connection.XH("url")))
				this.props.nT("url", connection.XH("url"));

			if (!IF.Uq(connection.XH("account")))
				this.props.nT("account", connection.XH("account"));

			if (!IF.Uq(connection.XH("applicationname")))
				this.props.nT("applicationname", connection.XH("applicationname"));
			else
				this.props.nT("applicationname", UA_VALUE);

			if (!IF.Uq(connection.XH("warehouse")))
				this.props.nT("warehouse", connection.XH("warehouse"));

			if (!IF.Uq(connection.XH("database")))
				this.props.nT("database", connection.XH("database"));

			if (!IF.Uq(connection.XH("schema")))
				this.props.nT("schema", connection.XH("schema"));

			if (!IF.Uq(connection.XH("mfapasscode")))
				this.props.nT("mfapasscode", connection.XH("mfapasscode"));

			if (!IF.Uq(connection.XH("privatekey")))
				this.props.nT("privatekey", connection.XH("privatekey"));

			if (!IF.Uq(connection.XH("privatekeytype")))
				this.props.nT("privatekeytype", connection.XH("privatekeytype"));

			if (!IF.Uq(connection.XH("privatekeypassword")))
				this.props.nT("privatekeypassword", connection.XH("privatekeypassword"));

			if (!IF.Uq(connection.XH("ignorecase")))
				this.props.nT("ignorecase", connection.XH("ignorecase"));

			if (!IF.Uq(connection.XH("asyncquerytimeout")))
				this.props.nT("asyncquerytimeout", connection.XH("asyncquerytimeout"));

			if (!IF.Uq(connection.XH("PageBufferSize")))
				this.props.nT("PageBufferSize", connection.XH("PageBufferSize"));

			if (!IF.Uq(connection.XH("PageSize")))
				this.props.nT("PageSize", connection.XH("PageSize"));

			// The version string written here depends only on the enablearrow option.
			if (connection.Ym("enablearrow", GLU.cyg))
				this.props.nT("snowflakeversion", "3.13.5");
			else
				this.props.nT("snowflakeversion", "3.5.1");
			
			this.props.nT("appname", "JDBC");

			if (!IF.Uq(connection.XH("ReplaceInvalidUTF8Chars")))
				this.props.nT("ReplaceInvalidUTF8Chars", connection.XH("ReplaceInvalidUTF8Chars"));

			if (!IF.Uq(connection.XH("RetryOnS3Timeout")))
			{
				this.props.nT("RetryOnS3Timeout", connection.XH("RetryOnS3Timeout"));
			}

			if (!IF.Uq(connection.XH("parallellevel")))
			{
				this.props.nT("parallellevel", connection.XH("parallellevel"));
			}

			if (!IF.Uq(connection.XH("UseVirtualHosting")))
			{
				this.props.nT("UseVirtualHosting", connection.XH("UseVirtualHosting"));
			}
			if (!IF.Uq(connection.XH("MaxThreads")))
			{
				this.props.nT("MaxThreads", connection.XH("MaxThreads"));
			}

			if (!IF.Uq(connection.XH("proofkey")))
			{
				this.props.nT("proofkey", connection.XH("proofkey"));
			}

			if (!IF.Uq(connection.XH("externaltoken")))
			{
				this.props.nT("externaltoken", connection.XH("externaltoken"));
			}
			
			if (!IF.Uq(connection.XH("sessionparameters")))
			{
				this.props.nT("sessionparameters", connection.XH("sessionparameters"));
			}

			if (!IF.Uq(connection.XH("oauthauthenticator")))
			{
				this.props.nT("oauthauthenticator", connection.XH("oauthauthenticator"));
			}

			if (!IF.Uq(connection.XH("state")))
			{
				this.props.nT("state", connection.XH("state"));
			}

			if (!IF.Uq(connection.XH("PKCEVerifier")))
			{
				this.props.nT("PKCEVerifier", connection.XH("PKCEVerifier"));
			}

			for (int i = 0; i < GoB.n.Length; i++) 
			{
				string propName = GoB.n[i];
				if (!IF.Uq(connection.XH(propName)))
				{
					this.props.nT(propName, connection.XH(propName));
				}
			}
			
			// These pairs are written after every property above, so an SSO entry with the same
			// name replaces it; a parse failure is wrapped as CoreException.
			if (!IF.Uq(connection.XH("SSOProperties"))) 
			{
				try {
					WI sso = new WI(connection.XH("SSOProperties"));
					WX p;
					while ((p = sso.t()) != null) {
						this.props.nT(p.G,p.P);
					}					
				} catch (Exception e) {
					throw new Ad("CoreException", IF.nW(e), e);
				}
			}

			string authtype = connection.XH("");
			if (IF.Uj(authtype,"OAuth") || IF.Uj(authtype,"PKCE"))
			{
				this.props.nT("OAuthVersion", "2.0");
				if (IF.Uj(connection.XH("EvdeFenApp"), "CloudHub"))
				{
					this.props.nT("UseEvdeFenCallback", "True");
				}
				
				GNX.e(this.connection, this.props, null, null, GNX.h);	
			}

			// Applied last, after every property above has been set.
			FY.U(this.props, (LU)connection);
		}
	}
}
