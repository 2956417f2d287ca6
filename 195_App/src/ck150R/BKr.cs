/*
 * Discovers columns and reads rows for a query against one table, in two modes chosen by
 * PushSchema and PushData. With schema only, up to RowScanDepth result rows are scanned, their
 * paths are collected into columns, and the result of q is kept in the static schema field. With
 * data, on the first page (PushedRows 0) the schema is rebuilt from SelectColumns/SelectAliases or
 * from a sample query. Then every schema column named in SelectAliases is mapped to a result path,
 * the full query runs, and Pn extends the rows@next paging token. Because schema is static, a data
 * call can read a schema stored by an earlier call on any instance.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using evdefen.core;
using evdefen.core.xml;
using evdefen.provider;
using evdefen.util;

namespace ck150R {
	internal class BKr : BKm, xD, on {
		private BDr item;
		private BKH columns;
		/// <summary>
		/// Shared by all instances; the schema-only phase clears it and replaces it with the
		/// discovered schema.
		/// </summary>
		private static BTe<Bns> schema;
		/// <summary>
		/// Counter behind the $1, $2, ... names given to select expressions that are not plain
		/// names; reset before each rebuild of the select list.
		/// </summary>
		private int unnamedCount = 0;
		private int pushedRows = 0;
		/// <summary>
		/// -1 means no limit; Pn appends this value to rows@next.
		/// </summary>
		private int limit = 0;
		public void Pt(BDr input){
			item = input;
			columns = new BKH();
			this.q(this);
			chd = new BoB(item);
			BTP mappings = new BTP();
			BTP aggregates = new BTP();
			F(item, che);
			if (!BHF.M()){
				BHF.ys(item,null);
				che.qs("UsePlatformHTTPClient=true");
			}
			string server = item.GC("server");
			string query = item.GC("n1qlQuery");
			string table = item.GC("TableName");
			// With no TableName, the table is taken from the word after "FROM "; SELECT * FROM
			// `beer` WHERE ... gives beer.
			if (BHF.qd(table)){
				table = GetTableName(query);
			}
			// Backticks are added only when the query lacks `table`; Replace wraps every
			// occurrence, so FROM beer becomes FROM `beer`.
			if (query.IndexOf("`"+table+"`")<0){
				query = query.Replace(table,"`"+table+"`");
			}
			string selectColumns = item.GC("SelectColumns");
			string selectAliases = item.GC("SelectAliases");
			bool pushSchema = BHF.ss(item.GC("PushSchema"),false);
			bool pushData = BHF.ss(item.GC("PushData"),false);
			bool detectDataTypes = BHF.ss(item.GC("DetectDataTypes"),false);
			// RowScanDepth defaults to 100 sampled rows.
			int rowScanDepth = BHF.V(item.GC("RowScanDepth"),100);
			this.limit = BHF.V(item.GC("Limit"),-1);
			try {
				che.qd(p(server, cha));
				che.Y("application/xml");
				chd.Y(true);
				chd.Xe('.');
				if (pushSchema && !pushData){
					schema = null;
					chd.p(null,"/results",true);
					che.qe(query);
					che.qV(che.F());
					M(item,che);
					BTe<Bns> rows = chd.j();
					// The scan stops at whichever is smaller, rowScanDepth or the number of parsed
					// rows.
					for (int i=0;i<rowScanDepth && i<rows.q();i++){
						ScanRow(rows.Y(i),pushData);
					}
					schema = q(item,columns,!pushSchema);
				}
				if (pushData){
					pushedRows = BHF.qC(item.GC("PushedRows"));
					// The schema is rebuilt only for the first page; later pages reuse the stored
					// static schema.
					if (pushSchema && pushedRows == 0){
						bool idSeen = false;
						mappings = new BTP();
						string[] columnList = BHF.T(selectColumns, true, ',');
						string[] aliasList = BHF.T(selectAliases, true, ',');
						selectColumns = "";
						// Explicit column mapping is used when columns and aliases pair up one to
						// one (and the columns are not a bare *), or when the aliases are *;
						// otherwise the select list is copied from the query text.
						if ((columnList.Length == aliasList.Length && !columnList[0].Equals("*")) || aliasList[0].Equals("*")){
							for (int i=0;i<columnList.Length;i++){
								// An alias counts only if it exists, is not *, and differs from
								// the column name ignoring case.
								bool hasAlias = i < aliasList.Length && !aliasList[i].Equals("*") && !aliasList[i].ToLower().Equals(columnList[i].ToLower());
								if (!selectColumns.Equals("")){
									selectColumns += ",";
								}
								string column = BHF.sb(BHF.sT(columnList[i]));
								string alias = BHF.sb(BHF.sT(aliasList[i]));
								int schemaIndex = L(schema,column);
								// The first column named id, in any case, is replaced with
								// META(`table`).id AS id, so the document key is returned under
								// id.
								if (!idSeen && column.ToLower().Equals("id")){
									idSeen = true;
									columnList[i] = "META(`"+table+"`).id AS id";
								} else {
									columnList[i] = hasAlias ? column + " AS " + U(alias) : schemaIndex > -1 ? schema.Y(schemaIndex).GetAttr("ColumnName") : BKm.B(column);
								}
								// A column wrapped in brackets, such as [tags], is reduced to tags
								// before its result path is built.
								if (column.IndexOf("[") == 0 && column.IndexOf("]") == column.Length-1){
									column = BTu.W(column, 1);
									column = BTu.M(column, 0, column.Length-1);
								}
								// An alias without an underscore is used whole; otherwise its text
								// after the last '.' is used. A column without an underscore is
								// used whole; otherwise its text after the last '_' is used, so
								// address_city maps to /results/city.
								string path = "/results/" + (hasAlias ? alias.IndexOf("_")<0 ? alias : BTu.W(alias,alias.LastIndexOf(".")+1) : column.IndexOf("_")<0 ? column : BTu.W(column,column.LastIndexOf("_")+1));
								mappings.EE(path, hasAlias ? alias : column);
								selectColumns += columnList[i];
							}
						} else {
							// Takes the raw text between "SELECT " and " FROM " as the select
							// list.
							selectColumns = BTu.M(query,query.IndexOf("SELECT ")+"SELECT ".Length,query.IndexOf(" FROM "));
						}
						// Without type detection, and unless the list is *, columns come straight
						// from the select-list names, each with an empty type.
						if (!detectDataTypes && !selectColumns.Equals("*")){
							unnamedCount = 0;
							columnList = BHF.T(selectColumns.Replace("`",""), true, ',');
							for (int i=0;i<columnList.Length;i++){
								columns.Add(new BKv(GetColumnName(columnList[i]),""));
							}
						} else {
							if (BHF.ss(item.GC(""),false)){
								// A LIMIT clause is cut to rowScanDepth when no limit is set or
								// rowScanDepth is smaller. With rowScanDepth 100 and limit -1, ...
								// LIMIT 500 becomes ... LIMIT 100.
								if (query.IndexOf("LIMIT")>-1 && (this.limit == -1 || rowScanDepth<this.limit)){
									query = BTu.M(query, 0, query.IndexOf("LIMIT")) + "LIMIT " + rowScanDepth;
								}
								che.qe(query);
							} else {
								// The offset of table.Length+4 skips the space, both backticks and
								// the trailing space, so SELECT a FROM `t` WHERE x=1 LIMIT 5 gives
								// WHERE x=1 after LIMIT is cut.
								string condition = BTu.W(query,query.IndexOf(" `"+table+"` ")+table.Length+4);
								if (condition.IndexOf("LIMIT")>-1){
									condition = BTu.M(condition,0,condition.IndexOf("LIMIT"));
								}
								if (condition.IndexOf("OFFSET")>-1){
									condition = BTu.M(condition,0,condition.IndexOf("OFFSET"));
								}
								// A USE KEYS clause drops the whole condition from the sample
								// query.
								if (condition.IndexOf("USE KEYS")>-1){
									condition = "";
								}
								// Index 7 is the length of "SELECT ", so fields is the text up to
								// " FROM".
								string fields = BTu.M(query,7,query.IndexOf(" FROM"));
								che.qe(j(table,fields,condition,rowScanDepth));
							}
							chd.p(mappings,"/results",true);
							che.qV(che.F());
							M(item,che);
							BTe<Bns> sampleRows = chd.j();
							for (int i=0; i<rowScanDepth && i<sampleRows.q(); i++){
								// Passing !pushSchema (false here) collects paths without the
								// table prefix.
								CollectColumns(sampleRows.Y(i),pushData,!pushSchema);
							}
						}
						schema = q(item,columns,pushSchema);
					}
					mappings.Clear();
					// A fresh parser keeps the sample run's mappings and rows out of the data run.
					chd = new BoB(item);
					chd.Y(true);
					chd.Xe('.');
					foreach (Bns col in schema){
						string column = col.GetAttr("ColumnName");
						// Only schema columns listed in SelectAliases get a result path; any other
						// column gets no mapping.
						if (Y(BHF.T(selectAliases,true,','), column, false)>-1){
							string leafName = col.GetAttr("other:LeafName");
							string defaultAlias = col.GetAttr("other:DefaultAlias");
							string path = "/results/" + (BTu.g(leafName, defaultAlias) ? leafName : defaultAlias);
							mappings.EE(path, column);
							if (BHF.ss(col.GetAttr("other:IsAggregate"), false)){
								aggregates.EE(path, column);
							}
						}
					}
					// The result count from /metrics/resultCount/ is mapped to rows@next, the
					// token Pn later adjusts.
					mappings.EE("/metrics/resultCount/","rows@next");
					chd.XY(aggregates);
					chd.p(mappings,"/results",false);
					che.qe(query);
					che.qV(che.F());
					M(item,che);
					// Registers this instance, whose Pn rewrites rows@next, with the parser before
					// g runs the parse.
					chd.Z(this);
					chd.g();
					// The key index is copied first so entries added in the loop do not affect the
					// checks. A column whose exact name is missing but whose lower-case name is
					// present gets an entry under its exact name with the same value, so either
					// spelling finds it.
					BTP keyIndex = new BTP(item.GE().GetKeyIndex());
					foreach (Bns col in schema){
						if (!keyIndex.ContainsKey(col.GetAttr("ColumnName")) && keyIndex.ContainsKey(col.GetAttr("ColumnName").ToLower())){
							item.GE().GetKeyIndex().Add(col.GetAttr("ColumnName"),keyIndex.wr(col.GetAttr("ColumnName").ToLower()));
						}
					}
				}
			}catch (System.Exception ex){
				F(item,che,ex);
				throw new BHW(ex);
			}
		}

		/// <summary>
		/// Reduces a select expression to a column name: t.name AS n gives n, and t.address.city
		/// gives city. COUNT(*) is not a plain name and becomes $1. ARRAY_AGG(x) AS list gives
		/// list[] because of AGG(.
		/// </summary>
		private string GetColumnName(string expression){
			string name = expression.Trim();
			string result;
			if (name.IndexOf(" AS ")>-1){
				name = BTu.W(name, name.IndexOf(" AS ")+" AS ".Length);
			}
			if (name.IndexOf(" ")>-1){
				name = BTu.W(name, name.LastIndexOf(" ")+1);
			}
			if (name.IndexOf(".")>-1){
				name = BTu.W(name, name.LastIndexOf(".")+1);
			}
			if (!IsPlainName(name)){
				unnamedCount++;
				name = "$" + unnamedCount;
			}
			if (expression.IndexOf("[]")>-1 || (expression.IndexOf("[")>-1 && expression.IndexOf(":")>-1 && expression.IndexOf("]")>-1) || expression.IndexOf("AGG(")>-1){
				name += "[]";
			}
			result = name;
			return result;
		}

		/// <summary>
		/// A name is plain unless it contains a bracket, a parenthesis or a colon.
		/// </summary>
		private bool IsPlainName(string name){
			char[] chars = name.ToCharArray();
			foreach (char ch in chars){
				if (ch != '[' && ch != ']' && ch != '(' && ch != ')' && ch != ':'){
					continue;
				} else {
					return false;
				}
			}
			return true;
		}
		
		private string GetTableName(string query){
			string table = BTu.W(query, query.IndexOf("FROM ")+"FROM ".Length);
			table = BTu.M(table, 0, table.IndexOf(" ")).Replace("`","");
			string result = table;
			return result;
		}
		
		private void ScanRow(Bns row, bool pushData){
			CollectColumns(row,pushData,true);
		}
		
		/// <summary>
		/// qualified adds the table name and a dot as a prefix to the path lookup and removes it
		/// from the names. When pushData is set, paths containing ':' are skipped. A path for which
		/// R is false gets [] and an empty type. A column seen again has the new type appended
		/// after '|', so types accumulate, for example int|string. The DetectDataTypes default here
		/// is true, while Pt's default is false.
		/// </summary>
		private void CollectColumns(Bns row, bool pushData, bool qualified){
			string table = item.GC("TableName");
			string prefix = qualified?table+".":"";
			object[] paths = d(row,prefix+"*");
			BTe<string> arrayPaths = new BTe<string>();
			foreach (object pathObject in paths){
				string path = pathObject.ToString();
				if (!pushData || path.IndexOf(":")<0){
					string name = BTu.W(path,prefix.Length);
					string dataType = "";
					bool detect = BHF.ss(item.GC("detectdatatypes"),true);
					if (!R(row,path)){
						name += "[]";
						dataType = "";
					}else{
						row.UseVectorItem(true);
						dataType = !detect || BHF.qd(row.GetAttr(path)) ? "" : row.GetAttr(path);
					}
					int index = columns.p(name);
					if (index>-1){
						if (detect){
							columns.L(index).o(columns.L(index).I() + "|" + dataType);
						}
					} else {
						columns.F(new BKv(name,dataType));
					}
					// Names that BHF.x changes with the pattern .[\d]+. are remembered once each.
					// The second loop then tells the column named by the form with ".0." reduced
					// to "." about that array path through g, if such a column exists.
					string normalized = BHF.x(name, ".[\\d]+.", ".0.");
					if (!normalized.Equals(name) && arrayPaths.IndexOf(normalized)<0){
						arrayPaths.Add(normalized);
					}
				}
			}
			foreach (string arrayPath in arrayPaths){
				string plainPath = arrayPath.Replace(".0.", ".");
				int index = columns.p(plainPath);
				if (index>-1){
					columns.L(index).g(arrayPath);
				}
			}
		}
		
		/// <summary>
		/// rows@next becomes its current value plus pushedRows, then '|' and limit; 50 with 100
		/// pushed rows and limit -1 gives 150|-1.
		/// </summary>
		public void Pn(BDr input){
			input.GE().SetAttr("rows@next",""+(BHF.qC(input.GE().GetAttr("rows@next"))+pushedRows)+"|"+this.limit);
			input.Gw();
		}

		public string EJ() {
			string info = GetInfo();
			return info;
		}
		protected internal virtual string GetInfo(){
			string info = "<rsb:info desc='Gets fields from the specified bucket on the Couchbase server.'>" + BKm.f + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=Server                desc='The address of the Couchbase server.'/><input name=TableName             desc='The table (bucket) to get the columns (fields) for.' /><input name=n1qlQuery             desc='The N1QL query to use to list the columns.' /><input name=DetectDataTypes       desc='Whether or not to determine data types of columns.' /><input name=RowScanDepth          desc='The number of documents to scan to determine column names.' /><input name=SelectColumns         desc='The columns being selected.' /><input name=PushSchema            desc='Whether or not to push the table schema from results.' /><input name=PushData              desc='Whether or not to push the table data from results.' /><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
			return info;
		}
	}
}
