/*
 * Holds the state of one Cosmos DB query or call, built up by init. init copies and checks the
 * connection settings through SdW.eval and reads endpoint, key and options from reqParams. For
 * SELECT, UPDATE, INSERT or DELETE it also loads the table schema in init2. GenToken either passes
 * a supplied access token or signs a master token with the account key and doCnonce, which is also
 * sent as x-ms-date. accumulateAggregates folds row values into a map that writeAggregates emits.
 * Names gathered by collectColumns, or sch when SelectStarPresent, become schema rows in
 * writeSchema. Every other member relies on md1, lconn and reqParams, so init must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ehp200V
{
	internal class Sda
	{
		#region Internal Members
		//Non-Doc
		protected internal SKx opSetting;
		//Non-Doc
		protected internal Sdx md;
		//Non-Doc
		protected internal BZ scm;
		//Non-Doc
		protected internal nMv stt;
		//Non-Doc
		protected internal bool SelectStarPresent = false;
		//Non-Doc
		protected internal int rowScanDepth = 0;
		//Non-Doc
		protected internal nMh ct;
		//Non-Doc
		protected internal gMn md1;
		//Non-Doc
		protected internal gfd reqParams;
		//Non-Doc
		protected internal bx lconn;
		//Non-Doc
		protected internal njY sc;
		//Non-Doc
		protected internal string doCnonce = CT.I().B();
		//Non-Doc
		protected internal bool calculateAggregates = true;
		//Non-Doc
		protected internal int cid = 0;

		/// <summary>
		/// Filled by collectColumns when withValues is false. Only the keys are used: writeSchema
		/// writes each one as a string column when SelectStarPresent is false.
		/// </summary>
		private gna<string, string> colNames = new gna<string, string>();

		/// <summary>
		/// Builds a new map on every call, from lowercase function name to category. "document" is
		/// filed under "string".
		/// </summary>
		public static gna<string, string> functionDefs()
		{
			gna<string, string> functionDefs = new gna<string, string>();

			functionDefs.B("abs", "mathematical");
			functionDefs.B("ceiling", "mathematical");
			functionDefs.B("floor", "mathematical");
			functionDefs.B("exp", "mathematical");
			functionDefs.B("log", "mathematical");
			functionDefs.B("log10", "mathematical");
			functionDefs.B("round", "mathematical");
			functionDefs.B("trunc", "mathematical");
			functionDefs.B("sqrt", "mathematical");
			functionDefs.B("square", "mathematical");
			functionDefs.B("power", "mathematical");
			functionDefs.B("sign", "mathematical");
			functionDefs.B("acos", "mathematical");
			functionDefs.B("asin", "mathematical");
			functionDefs.B("atan", "mathematical");
			functionDefs.B("atn2", "mathematical");
			functionDefs.B("cos", "mathematical");
			functionDefs.B("cot", "mathematical");
			functionDefs.B("degrees", "mathematical");
			functionDefs.B("pi", "mathematical");
			functionDefs.B("radians", "mathematical");
			functionDefs.B("sin", "mathematical");
			functionDefs.B("tan", "mathematical");
			functionDefs.B("is_array", "type_checking");
			functionDefs.B("is_bool", "type_checking");
			functionDefs.B("is_null", "type_checking");
			functionDefs.B("is_number", "type_checking");
			functionDefs.B("is_object", "type_checking");
			functionDefs.B("is_string", "type_checking");
			functionDefs.B("is_defined", "type_checking");
			functionDefs.B("is_primitive", "type_checking");
			functionDefs.B("length", "string");
			functionDefs.B("concat", "string");
			functionDefs.B("substring", "string");
			functionDefs.B("startswith", "string");
			functionDefs.B("endswith", "string");
			functionDefs.B("contains", "string");
			functionDefs.B("index_of", "string");
			functionDefs.B("left", "string");
			functionDefs.B("right", "string");
			functionDefs.B("ltrim", "string");
			functionDefs.B("rtrim", "string");
			functionDefs.B("lower", "string");
			functionDefs.B("upper", "string");
			functionDefs.B("replace", "string");
			functionDefs.B("replicate", "string");
			functionDefs.B("reverse", "string");
			functionDefs.B("array_length", "arrays");
			functionDefs.B("array_contains", "arrays");
			functionDefs.B("array_concat", "arrays");
			functionDefs.B("array_slice", "arrays");
			functionDefs.B("document", "string");
			return functionDefs;
		}

		//Non-Doc
		protected internal string consistencyLevel;
		//Non-Doc
		protected internal string partitionPath;
		//Non-Doc
		protected internal string dbRid;

		//Non-Doc
		protected internal string collRid;
		//Non-Doc
		protected internal string endpoint;
		/// <summary>
		/// Read from AccountKey in init and used only by GenToken to sign master tokens.
		/// </summary>
		private string accountKey;
		private string tokenType;
		/// <summary>
		/// Derived from partitionPath in writeSchema, then compared with each column name in
		/// writeSchemaColumn to set IsKey.
		/// </summary>
		private string partitionKeyCol;
		/// <summary>
		/// The column whose value is passed to applyAggregate as the count. setCountColumn must set
		/// it before either accumulateAggregates overload runs.
		/// </summary>
		private string countColumn;

		//Non-Doc
		public static char SEPARATOR = '.';

	    #endregion

	    /// <summary>
	    /// cjmsg, cjcde, cjtcde and tmoutr are handed together to dZ.m in init.
	    /// </summary>
	    private static string[] cjmsg = new string[] { "/json/message" };
	    private static string[] cjcde = new string[] { "/json/code" };
	    private static string[] cjtcde = new string[] { "/json/code" };
	    private static string[] tmoutr = new string[] { "429" };
	    /// <summary>
	    /// Column names that writeSchemaColumn marks as read-only.
	    /// </summary>
	    private static string[] cjSCM = new string[] { "_etag", "_rid", "_attachments", "_self", "_ts" };
	    /// <summary>
	    /// The substrings that hasSpecialChars looks for.
	    /// </summary>
	    private static string[] cjSpChr = new string[] { "$", "-" };
	    public static string cjSE = "other:internalname";

	    #region Internal Methods
	    //Non-Doc
	    protected internal virtual void init1(gMn md)
	    {
	        // Called from init once md1 is set, because the settings are stored into md1 under
	        // "opSettings".
	        opSetting = new SKx(md);
	        opSetting.D(SKU.SEPARATECONNECTION);
	        this.md1.yS("opSettings", opSetting);
        }

		//Non-Doc
		public static string toColumnName(string path)
		{
			// A null path gives an empty string, and nothing is passed on to gYZ.G.
			return path != null ? dZ.gw(gYZ.G(path, 1), "/", SEPARATOR.ToString()) : "";
		}

		//Non-Doc
		public static string buildPropertyPath(string name, string sep)
		{
			gBS strBuilder = new gBS();
			string[] parts = dZ.Pr(name, SEPARATOR);

			// Parts for which dZ.AG or dZ.gT holds are wrapped in brackets and get no sep before
			// them. So sep is written only ahead of a plain part, and only when strBuilder.B() is
			// nonzero.
			foreach (string part in parts)
			{
				if (dZ.AG(part))
				{
					strBuilder.Md("[").Md(part).Md("]");
				}
				else if (dZ.gT(part, " ", false))
				{
					strBuilder.Md("[\"").Md(part).Md("\"]");
				}
				else
				{
					if (strBuilder.B() != 0)
					{
						strBuilder.Md(sep);
					}
					strBuilder.Md(part);
				}
			}

			return strBuilder.ToString();
		}

		//Non-Doc
		public static string escapeTimeSeparator(string value)
		{
			return dZ.gw(value, "T", "'T'");
		}

		//Non-Doc
		public static bool hasSpecialChars(string name)
		{
			// Returns true on the first match of "$" or "-". A null name throws from
			// name.Contains.
			foreach (string chr in cjSpChr)
			{
				if (name.Contains(chr))
				{
					return true;
				}
			}
			return false;
		}

		//Non-Doc
		public void init(gMn md)
		{
			// md1 must be set before init1, which stores opSettings into it.
			this.md1 = md;
			lconn = (bx)md.Hn("connection");
			sc = (njY)md.Hn("query");

			reqParams = md.MP();
			
			init1(md);

			SKr.e = "result";
			// Copies md.Md() into reqParams before SdW.eval, so both sources end up in the same
			// parameter set.
			dZ.Ig(md.Md(), reqParams, false);
			// Throws when AccountEndpoint or AccountKey is missing, so init stops here for an
			// incomplete connection.
			SdW.eval(lconn, reqParams);
			
			dZ.m(reqParams, cjmsg, cjcde, cjtcde, tmoutr, "EQUALS", null, null, "json");
			
			endpoint = reqParams.HX("AccountEndpoint");
			// Runs only when endpoint ends with "/", since later urls append "/dbs" straight onto
			// endpoint.
			if (endpoint.EndsWith("/")) endpoint = gYZ.x(endpoint, 0, endpoint.Length - 1);
			
			accountKey = reqParams.HX("AccountKey");
			tokenType = reqParams.HX("tokenType");
			
			// True unless typeDetectionScheme matches "None". It decides whether writeSchema reads
			// sch or colNames.
			SelectStarPresent = !(dZ.Ik(reqParams.HX("typeDetectionScheme"), "None"));
			// 100 and true are the fallbacks passed to dZ.II and dZ.Ij.
			rowScanDepth = dZ.II(reqParams.HX("rowScanDepth"), 100);
			calculateAggregates = dZ.Ij(reqParams.HX("calculateAggregates"), true);
			
			consistencyLevel = dZ.IF(reqParams.HX("consistencyLevel"), "");
			
			// Index 0 needs a non-empty value; SdW.eval stores "." here when dZ.rK holds for the
			// connection's value.
			SEPARATOR = reqParams.HX("SeparatorCharacter")[0];

			// Without a query, or when sc.o() holds, init ends after reading the settings and
			// builds no schema.
			if (sc != null && !sc.o())
			{
				stt = sc.q();

				// EXEC statements skip the expression check and the schema setup.
				if (stt != nMv.EXEC)
				{
					if (lconn.fl("FlattenObjects", true)
						&& containsExpression(sc.N().Vj()))
					{
						throw SlI.U("500", "Cannot flatten JSON expressions or array creation. Set FlattenObjects property to 'true' in order to execute this query.");
					}
					this.ct = sc.N().VK();

					// Only SELECT, UPDATE, INSERT and DELETE reach init2; any other non-EXEC type
					// throws.
					if (isDML(stt))
					{
						init2();
					}
					else
					{
						throw new CQ("500", "Not a valid statement type.");
					}
				}
			}
		}

		//Non-Doc
		public string resolveSid(string dbid)
		{
			// Uses the connection's _schemaRid unless dZ.rK holds for it. In that case the
			// database list is fetched by name in resolveDBRid.
			if (dZ.rK(lconn.dd("_schemaRid")))
			{
				return resolveDBRid(dbid);
			}
			else
			{
				return lconn.dd("_schemaRid");
			}
		}

		private string resolveDBRid(string dbName)
		{
			// Works on a copy of reqParams, so the url, token and request type set for the
			// database listing leave reqParams unchanged.
			gfd map = md1.MP();
			dZ.Ig(reqParams, map, false);
			
			// Signs GET for resource type "dbs" with an empty resource id, matching the url built
			// below.
			map.yT("token", GenToken("GET", "", "dbs"));
			map.yT("x-ms-date", doCnonce);
			map.yT("repeatelementxpath", "/json/Databases");
			map.yT("requesttype", "GET");
			map.yT("url", endpoint + "/dbs");
			
			gfd[] recs = md1.Pz(new Sla(), map);
			
			// An empty listing gives a different message from a listing that lacks the name.
			if (recs.Length == 0)
			{
				throw SlI.U("500", "The requested document, does not exist.");
			}
			
			foreach (gfd r in recs)
			{
				// The first record whose id matches dbName through dZ.Ik wins, and its _rid is
				// returned.
				if (dZ.Ik(r.HX("id"), dbName))
				{
					string rbase64 = r.HX("_rid");
					return rbase64;
				}
			}

			throw SlI.U("500", "Schema '{0}' does not exist.", dbName);
		}

		//Non-Doc
		public string clrsid(string dbs_colName)
		{
			// A dotted name is first tried as a whole table name with TM.F, and a CQ thrown by
			// that lookup is ignored. If TM.F yields null, the text before the first dot is
			// returned and isSchemaPassed is set. For example, "db1.orders" gives "db1".
			if (dbs_colName.Contains("."))
			{
				nvh tm = null;

				try
				{
					tm = TM.F(lconn, dbs_colName, false);
				}
				catch (CQ)
				{ }

				if (tm == null)
				{
					isSchemaPassed = true;
					return dbs_colName.Substring(0, dbs_colName.IndexOf("."));
				}
			}

			// Names without a dot, and dotted names that TM.F resolves, come back unchanged.
			return dbs_colName;
		}

		//Non-Doc
		public string GenToken(string verb, string resourceId, string resourceType)
		{
			string token;

			// A tokenType of "resource" uses the accessToken parameter as it stands. Any other
			// value signs a master token, and any failure there is rethrown as a 500 error.
			if (dZ.Ik(tokenType, "resource"))
			{
				token = reqParams.HX("accessToken");
			}
			else
			{
				try
				{
					token = genMasterToken(verb, resourceId, resourceType, accountKey);
				}
				catch (Exception ex)
				{
					throw SlI.U("500", dZ.AE(ex));
				}
			}

			return token;
		}

		//Non-Doc
		public string genMasterToken(string verb, string resourceId, string resourceType, string key)
		{
			gIl hmac = new gIl(gWS.L(dZ.Ad(key)));

			// The payload is verb, resourceType, resourceId, doCnonce and an empty field, each
			// followed by a newline. Only resourceId keeps its case, so callers that need it
			// lowercase must lower it themselves, as Sdo.rn does.
			string payload = dZ.Pu("{0}\n{1}\n{2}\n{3}\n{4}\n", new string[] { verb.ToLower(), resourceType.ToLower(), resourceId, doCnonce.ToLower(), "" });
			byte[] hash = hmac.ComputeHash(dZ.Ad(payload));
			string signature = dZ.qX(hash);

			// The signature is placed into "type=master&ver=1.0&sig=..." before dZ.rf is applied.
			return dZ.rf(dZ.Pu("type={0}&ver={1}&sig={2}", new string[] { "master", "1.0", signature }));
		}

		//Non-Doc
		public void writeAggregates(gMn meta, gna<npj, string> aggs)
		{
			gYQ it = aggs.q();

			// Each aggregate's value is written under its nlv.m() name, and values flagged by
			// dZ.rK become null. meta.My() is called once, after the loop.
			while (it.Of())
			{
				npj agg = (npj)it.OS();
				string name = ((nlv)agg).m();
				string value = aggs.c(agg);
				meta.PC(name, dZ.rK(value) ? null : value);
			}

			meta.My();
		}

		//Non-Doc
		public void accumulateAggregates(gna<npj, string> aggs, gYv colIndexes, gYl row)
		{
			gYp<Sdx.WK> cols = md.c();
			// Row variant: positions come from colIndexes by column name, so both countColumn and
			// every column of md need an entry there.
			string count = (string)row.R((int)colIndexes.B(countColumn));

			for (int i = 0; i < cols.L(); i++)
			{
				Sdx.WK col = cols.D(i);
				string name = col.U();
				nlv exp = col.E();
				int idx = (int)colIndexes.B(name);
				string value = (string)row.R(idx);
				applyAggregate(aggs, exp, value, count);
			}
		}

		//Non-Doc
		public void accumulateAggregates(gna<npj, string> aggs, gfd rec)
		{
			// Record variant: the values and the count are read from rec by name. md must already
			// be built by init2.
			gYp<Sdx.WK> cols = md.c();

			for (int i = 0; i < cols.L(); i++)
			{
				Sdx.WK col = cols.D(i);
				string name = col.U();
				nlv exp = col.E();
				string value = rec.HX(name);
				applyAggregate(aggs, exp, value, rec.HX(countColumn));
			}
		}

		//Non-Doc
		private void applyAggregate(gna<npj, string> aggs, nlv exp, string value, string count)
		{
			// Expressions that are not npj aggregates leave aggs untouched.
			if (exp is npj)
			{
				npj agg = (npj)exp;
				string func = agg.J();
				string current = aggs.c(agg);

				// When dZ.II returns 0 for count (with -1 as its fallback), the value is blanked
				// before it is folded in.
				if (dZ.II(count, -1) == 0)
				{
					value = "";
				}

				if (dZ.Ik(func, "COUNT"))
				{
					// COUNT and SUM fold the same way, adding dZ.IP of the stored total and of the
					// new value, each with 0L as fallback.
					long total = dZ.IP(current, 0L) + dZ.IP(value, 0L);
					aggs.B(agg, total.ToString());
				}
				else if (dZ.Ik(func, "MAX"))
				{
					// MAX stores value when nothing is stored yet or dZ.PI ranks it above the
					// current one. MIN uses <= 0, so an equal value also replaces the stored one.
					if (current == null || dZ.PI(value, current) > 0)
					{
						aggs.B(agg, value);
					}
				}
				else if (dZ.Ik(func, "MIN"))
				{
					if (current == null || dZ.PI(value, current) <= 0)
					{
						aggs.B(agg, value);
					}
				}
				else if (dZ.Ik(func, "SUM"))
				{
					long total = dZ.IP(current, 0L) + dZ.IP(value, 0L);
					// The total is written as a number.
					aggs.B(agg, total.ToString());
				}
			}
		}

		//Non-Doc
		private void init2()
		{
			// clrsid may set isSchemaPassed here. md is built from the parsed statement, its type
			// and this schema, and the aggregate methods read their columns from it.
			scm = TM.u(md1, lconn.dy(), ct.F(), clrsid(ct.N()));
			md = new Sdx(sc.N(), sc.q(), scm);
		}

		//Non-Doc
		protected internal bool containsExpression(nlQ<nlv> cols)
		{
			// Returns true on the first column that is an SlK or whose J() text contains a comma.
			// The finally block disposes the enumerator even on that early return.
			nlT<nlv> it = cols.w();

			try
			{
				while (it.MoveNext())
				{
					nlv col = it.Current;
					if (col is SlK || col.J().Contains(","))
					{
						return true;
					}
				}
			}
			finally
			{
				IDisposable disposable = it as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			return false;
		}

		//Non-Doc
		public void collectColumns(gYl row, gYv types, bool withValues)
		{
			// Both branches lock allExps while iterating it. Locking a null allExps throws, so it
			// must be assigned first.
			if (withValues)
			{
				lock (allExps)
				{
					gYQ it = glW.SP(allExps);

					while (it.Of())
					{
						string name = (string)it.OS();
						int idx = (int)allExps.B(name);

						// Indexes at or past row.I() are skipped.
						if (idx < row.I())
						{
							object o = row.R(idx);
							// Values that are neither string nor gYl stay empty.
							string value = "";

							if (o is string)
							{
								value = (string)o;
							}
							else if (o is gYl)
							{
								value = getRecordSet((gYl)o);
							}

							// The dZ.PL result replaces value only when dZ.rm is false for it.
							string converted = dZ.PL(value, true);
							if (!dZ.rm(converted))
							{
								value = converted;
							}

							sch.U(name, value);

							if (types != null && types.ContainsKey(name))
							{
								sch.E(name, typeName(((nYU)types.B(name)).a()));
								// The entry is removed after the type is recorded, so a later row
								// does not record it again.
								types.Remove(name);
							}
						}
					}
				}
			}
			else
			{
				lock (allExps)
				{
					gYQ it = glW.SP(allExps);

					while (it.Of())
					{
						string name = (string)it.OS();
						colNames.B(name, "");
					}
				}
			}
		}

		//Non-Doc
		private string typeName(int typeCode)
		{
			// Maps the code from nYU.a() to a type name; any code not listed becomes "string".
			switch (typeCode)
			{
				case 11:
					return "integer";
				case 8:
					return "double";
				case 6:
					return "datetime";
				case 5:
					return "date";
				case 17:
					return "time";
				case 3:
					return "boolean";
				case 12:
					return "long";
				default:
					return "string";
			}
		}

		//Non-Doc
		public void writeSchema(string tableName, string schemaName, bool checkForFlat)
		{
			// sch entries carry their own path and type, while colNames entries are all written as
			// string columns.
			gna<string, dl> s = SelectStarPresent ? sch.L() : null;
			
			if (dZ.rK(partitionPath) == false)
			{
				partitionKeyCol = partitionPath;
				partitionKeyCol = gYZ.G(partitionKeyCol, 1);
			}
			
			if (s != null)
			{
				// Add rid for select * without sub doc sel list.
				if (s.I() == 0)
				{
					s.B("_rid", new dl(""));
				}

				gYp<string> columnNames = GetColumnNamesSorted(s.q());

				foreach (string colName in columnNames)
				{
					dl pi = s.c(colName);
					// An entry with no path is written as the _rid column.
					string parPath = dZ.rK(pi.h()) ? "_rid" : (pi.h());
					writeSchemaColumn(tableName, schemaName, parPath, pi.B(), checkForFlat);
				}
			}
			else
			{
				// An empty name list still yields one _rid column, as in the branch above.
				if (colNames.I() == 0)
				{
					colNames.B("_rid", "");
				}

				gYQ kv = colNames.q();
				gYp<string> names = GetColumnNamesSorted(kv);

				foreach (string colName in names)
				{
					writeSchemaColumn(tableName, schemaName, colName, "string", checkForFlat);
				}
			}
		}

		//Non-Doc
		private string getRecordSet(gYl arr)
		{
			gBS strBuilder = new gBS();
			foreach (object o in arr)
			{
				// Null items are skipped, and "," goes only between items that were written.
				if (o != null)
				{
					if (strBuilder.B() == 0)
					{
						strBuilder.Md(o);
					}
					else
					{
						strBuilder.Md(",").Md(o);
					}
				}
			}

			return strBuilder.ToString();
		}

		//Non-Doc
		private gYp<string> GetColumnNamesSorted(gYQ colNames)
		{
			gYp<string> sortedCollNames = new gYp<string>();

			// Consumes the iterator passed in, so the caller cannot reuse it.
			while (colNames.Of())
			{
				sortedCollNames.Add((string)colNames.OS());
			}

			sortedCollNames.Sort(new NameComparer());

			if (sortedCollNames.F("id"))
			{
				sortedCollNames.Y(0, "id");
			}
			return sortedCollNames;
		}

		//Non-Doc
		private void writeSchemaColumn(string tableName, string dbName, string colName, string colType, bool checkForFlat)
		{
			// _rid is always a key. Any other column is a key when dZ.Ik matches it against
			// partitionKeyCol with "/" passed to dZ.gw as ".".
			bool isKey = colName.Equals("_rid") || dZ.Ik(dZ.gw(partitionKeyCol, "/", "."), colName);
			
			// Only the _rid row carries the partition path and the database and collection rids.
			if (dZ.Ik(colName, "_rid"))
			{
				md1.PC("OTHER:PARTITIONPATH", this.partitionPath);
				md1.PC("OTHER:DBRID", dbRid);
				md1.PC("OTHER:COLLRID", collRid);
			}

			md1.PC("ColumnName", colName);
			md1.PC("DataTypeName", colType);
			md1.PC("TableName", tableName);

			md1.PC("IsKey", dZ.rU(isKey));
			md1.PC("BaseCatalogName", lconn.dy());
			md1.PC("BaseSchemaName", dbName);
			
			// The system fields in cjSCM are flagged read-only.
			if (dZ.Id(cjSCM, colName) > -1)
				md1.PC("IsReadOnly", "true");
			if (checkForFlat)
				md1.PC("@isschema", "true");
			md1.My();
		}

		//Non-Doc
		private bool isDML(nMv typ)
		{
			switch (typ)
			{
				case nMv.SELECT:
				case nMv.UPDATE:
				case nMv.INSERT:
				case nMv.DELETE:
					return true;
			}
			return false;
		}

		//Non-Doc
		public void setCountColumn(string name)
		{
			this.countColumn = name;
		}
		#endregion

		//Non-Doc
		internal sealed class NameComparer : IComparer
		{
			/// <summary>
			/// Uses dZ.PI, the same comparison that MAX and MIN use in applyAggregate.
			/// </summary>
			public int Compare(object x, object y)
			{
				return dZ.PI((string)x, (string)y);
			}
		}

		//Non-Doc
		public sealed class WT
		{
			/// <summary>
			/// Pairs a column map with a row, and the getters return the stored references.
			/// </summary>
			private gYv rm;

			private gYl ro;
			//Non-Doc
			public WT(gYv rm, gYl ro)
			{
				this.rm = rm;
				this.ro = ro;
			}
			//Non-Doc
			public gYv GetMap()
			{
				gYv tmp1 = rm;
				return tmp1;
			}
			//Non-Doc
			public gYl GetRow()
			{
				gYl tmp1 = ro;
				return tmp1;
			}
		}
		#region Non-Doc
		/// <summary>
		/// Filled by collectColumns when withValues is true, and read by writeSchema when
		/// SelectStarPresent.
		/// </summary>
		protected internal dC sch = new dC();
		/// <summary>
		/// Set by clrsid when it cuts a dotted name down to its schema part.
		/// </summary>
		protected internal bool isSchemaPassed = false;
		//Non-Doc
		protected internal gYv allExps = null;
		#endregion
	}
}
