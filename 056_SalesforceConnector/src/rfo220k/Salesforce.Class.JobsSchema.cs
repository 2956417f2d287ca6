/*
 * Builds the metadata rows a Salesforce data provider reports: table lists, column schemas, index
 * lists and picklist values. It also provides a stored procedure that runs bulk query jobs.
 * Handlers start in qr, and several register themselves as callbacks that receive parsed rows in
 * oL or pushed rows in qZ, writing an output row through the context for each one. UmX merges two
 * REST describe calls into the virtual OrderItemsREST table, which Umt appends to the table list
 * when EnableOrderAPI is set. UmB keeps its job state in fields and hands back a continuation
 * token in nextpage, so later calls can page through the remaining batch results.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;

using EvdeFen.AdoNetCore.Firem.Salesforce;

namespace rfo220k {
	/// <summary>
	/// Produces column schema rows. With SortColumns on, rows are gathered and emitted in name
	/// order at the end; otherwise each row goes out as soon as it is built.
	/// </summary>
	internal class UmX : UNX, Him {
		/// <summary>
		/// Null selects the unsorted mode, and both qr and AddColumns test it to decide where a row
		/// goes.
		/// </summary>
		private Sge<RWB> sortedColumns;
		
		public void qr(RvR context) {
			n(context);
			string tableName, apiVersion;
			RWB[] columns;
			// SortColumns is read from the connection; when it is on, a fresh list is made for
			// this call.
			bool condition = !Htv.Mb(fjm.EI("SortColumns"), false);
			if (!condition){
				sortedColumns = new Sge<RWB>();
			}
			
			tableName = context.XW("tableName");
			// OrderItemsREST has no describe of its own. Its columns are the union of the
			// OrderItem and Order describes, with Order fields renamed so the two sets cannot
			// clash.
			condition = !Htv.MD(tableName, "OrderItemsREST");
			if (!condition) {
				apiVersion = Htv.Mv(fjm.EI("ApiVersion"), "56.0");
				// The pattern /services/.* in ServerUrl is replaced by the describe path. For
				// example, with ApiVersion 56.0 the URL ends in
				// /services/data/v56.0/sobjects/OrderItem/describe, and 56.0 is also what is
				// passed as the default when ApiVersion is unset.
				u.dE("DescribeUrl", Htv.vp(u.Iy("ServerUrl"), "/services/.*", "/services/data/v" + apiVersion + "/sobjects/OrderItem/describe"));
				// Item columns are added first, then Order columns. Both describes read
				// DescribeUrl from the same u, so it must be reset before the second call.
				AddColumns(context, context.EH(new UmQ(), u), false);
				u.dE("DescribeUrl", Htv.vp(u.Iy("ServerUrl"), "/services/.*", "/services/data/v" + apiVersion + "/sobjects/Order/describe"));
				AddColumns(context, context.EH(new UmQ(), u), true);

				// The synthetic OrderExternalId column is written outside AddColumns, so it is
				// emitted at once and is not part of the sorted list.
				context.Eq("ColumnName", "OrderExternalId");
				context.Eq("CatalogName", fjm.dF());
				context.Eq("SchemaName", fjm.dr());
				context.Eq("TableName", "OrderItemsREST");
				context.pM();
			} else {
				// For any other table the work goes to UmU. Without sorting its rows pass straight
				// through; with sorting they are collected into sortedColumns.
				condition = !(sortedColumns == null);
				if (!condition) {
					context.Et(new UmU(), context.pF());
				} else {
					columns = context.EH(new UmU(), context.pF());
					Htv.oG<RWB>(sortedColumns, columns);
				}
			}
			
			condition = sortedColumns == null;
			if (!condition) {
				// Sorting uses UmP, which orders rows by ColumnName.
				Htv.op<RWB>(sortedColumns, new UmP());

				UOO<RWB> enumerator = sortedColumns.g();
				try {
					// Each sorted row is copied into the context's current row before it is
					// emitted, because the rows in the list were built apart from the context.
					while (enumerator.MoveNext()) {
						RWB column = enumerator.Current;
						Htv.vX(column, context.pr(), false);
						context.pM();
					}
				} finally {
					if (enumerator != null) {
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}
		}
		
		public string WC() {
			string result = null;
			return result;
		}
		
		/// <summary>
		/// Copies each described field into a schema row for OrderItemsREST. Item fields starting
		/// with Order are dropped, and Order fields get the Order prefix unless they already have
		/// it, with the original name kept in other:internalName. For example, Order field Status
		/// becomes OrderStatus, and item field OrderId is dropped.
		/// </summary>
		private void AddColumns(RvR context, RWB[] columns, bool isOrderColumns) {
			foreach (RWB source in columns) {
				RWB target;
				// Without sorting, the context's current row is filled in place; with sorting, a
				// new row is taken so that it can outlive this loop.
				target = (sortedColumns == null) ? context.pr() : context.po();
				foreach (string name in source.pW()) {
					// Every value of a multi-valued attribute is copied, not just the first.
					for (int index = 0; index < source.Iu(name); index++) {
						target.dd(name, source.dM(name, index));
					}
				}
				target.dE("CatalogName", fjm.dF());
				target.dE("SchemaName", fjm.dr());
				target.dE("TableName", "OrderItemsREST");
				
				
				// The name is read from target, which holds the copied column values whether or
				// not sorting is on.
				string columnName = target.Iy("ColumnName");
				// StartsWith is case-sensitive here, so only the exact prefix Order counts.
				bool hasOrderPrefix = columnName.StartsWith("Order");
				bool include;
				if (isOrderColumns) {
					if (!hasOrderPrefix) {
						target.dE("ColumnName", "Order" + columnName);
					}
					target.dE("isOrderColumn", "true");
					target.dE("other:internalName", columnName);
					include = true;
				} else {
					include = !hasOrderPrefix;
				}
				if (include) {
					if (sortedColumns != null) {
						sortedColumns.Add(target);
					} else {
						context.pM();
					}
				}
					
				// The current row is cleared after each field, so the copied values of an excluded
				// field do not leak into the next one.
				context.pr().Is(null);
			}
		}
		
	}

	/// <summary>
	/// Orders schema rows by ColumnName through Htv.ow. If reading or comparing throws, the pair is
	/// treated as equal, so one bad row does not abort the sort.
	/// </summary>
	internal sealed class UmP : System.Collections.Generic.IComparer<RWB> {
		
		public int Compare(RWB first, RWB second) {
			try {
				string firstName = first.Iy("ColumnName");
				string secondName = second.Iy("ColumnName");
				return Htv.ow(firstName, secondName);
			} catch (System.Exception){
				return 0;
			}
			
		}
	}

	/// <summary>
	/// Calls the describe URL that UmX places in u under DescribeUrl and turns each returned field
	/// into a column schema row.
	/// </summary>
	internal class UmQ : UNX, Him, HXL {
		private readonly Sge<string> columnNames = new Sge<string>();
		public void qr(RvR context) {
			n(context);
			// The session id is sent as a bearer token, and JSON is set as both content types.
			HXU request = new HXU(u);
			request.Eg(u.Iy("DescribeUrl"));
			request.SE("Bearer " + u.Iy("SessionId"));
			request.SI("application/json");
			request.Y("application/json");
			
			HPU parser = new HPU(context);
			// The parser is given the root path and the fields array path, and this handler is
			// registered with it so that oL receives each parsed field.
			Sge<string> paths = new Sge<string>();
			paths.Add("/json");
			paths.Add("/json/fields");
			parser.oK(paths);
			
			parser.e(this);
			UaD executor = new UaD(request, parser, UNX.x(context));
			executor.i();
		}
		
		/// <summary>
		/// Maps one describe field to a schema row. All needed attributes are read into locals
		/// first, because the row is cleared before the schema values are written to it.
		/// </summary>
		public void oL(RvR context) {
			RWB row = context.pr();
			bool isString = false;
			string name = row.Iy("name");
			string soapType = row.Iy("soaptype");
			string type = row.Iy("type");
			string precision = row.Iy("precision");
			string scale = row.Iy("scale");
			string digits = row.Iy("digits");
			string updateable = row.Iy("updateable");
			string createable = row.Iy("createable");
			string maskType = row.Iy("maskType");
			string length = row.Iy("length");
			
			row.Is(null);
			

			context.Eq("ColumnName", UNX.c(columnNames, name));
			// Only the field named ID, as matched by UOQ.x, is reported as key, indexed and
			// unique.
			if (UOQ.x(name, "ID")) {
				context.Eq("IsKey", "true");
				context.Eq("isindexed", "true");
				context.Eq("IsUnique", "true");
			} else {
				context.Eq("IsKey", "false");
			}
			
			// The type follows soaptype: double, boolean, int, date, datetime and time map
			// directly, and every other soap type is treated as string. Currency fields are double
			// in the describe but are reported as decimal.
			if (UOQ.x(soapType, "xsd:double")) {
				context.Eq("DataTypeName", "double");
				context.Eq("NumericPrecision", precision);
				context.Eq("NumericScale", scale);
				if ("currency".Equals(type)) {
					context.Eq("iscurrency", "true");
					context.Eq("DataTypeName", "decimal");
				}
			} else if (UOQ.x(soapType, "xsd:boolean")) {
				context.Eq("DataTypeName", "boolean");
			} else if (UOQ.x(soapType, "xsd:int")) {
				context.Eq("DataTypeName", "int");
				context.Eq("NumericPrecision", digits);
				context.Eq("NumericScale", scale);
			} else if (UOQ.x(soapType, "xsd:date")) {
				context.Eq("DataTypeName", "date");
			} else if (UOQ.x(soapType, "xsd:datetime")) {
				context.Eq("DataTypeName", "datetime");
			} else if (UOQ.x(soapType, "xsd:time")) {
				context.Eq("DataTypeName", "time");
				context.Eq("DataTypeName", "time");
			} else {
				context.Eq("DataTypeName", "string");
				isString = true;
			}
			
			// A length with a mask type gets a minimum size for that mask. For example, length 9
			// with mask ssn gives 11, while creditCard and nino raise the size to at least 19 and
			// 13. Htv.Mt is given 2000 as its default for the length.
			if (!Htv.gj(length) && !Htv.gj(maskType)) {
				int size = Htv.Mt(length, 2000);
				if ((maskType.Equals("ssn") || maskType.Equals("sin")) && size < 11) {
					size = 11;
				}else if (maskType.Equals("creditCard") && size < 19) {
					size = 19;
				}else if (maskType.Equals("nino") && size < 13) {
					size = 13;
				} 
				context.Eq("ColumnSize", "" + size);
			} else if ("0".Equals(length)) {
				if ("xsd:base64Binary".Equals(soapType)) {
					context.Eq("ColumnSize", "7000000");
				} else if (isString) {
					context.Eq("ColumnSize", "2000");
				}
			} else if (UOQ.x(type, "picklist")) {
				context.Eq("ColumnSize", "" + 255);
			}else {
				context.Eq("ColumnSize", length);
			}


			// An updateable field is writable. Otherwise IsReadOnly is the negated createable
			// flag, so a field that is only createable is still reported writable.
			if (Htv.Mb(updateable, false)) {
				context.Eq("IsReadOnly", "false");
			} else {
				context.Eq("IsReadOnly", Htv.nZ(!Htv.Mb(createable, false)));
			}
			context.Eq("IsCreateable", createable);
			context.pM();
		}
		
		public string WC() {
			string result = null;
			return result;
		}
	}


	

	/// <summary>
	/// Lists the indexes of a table from its column metadata. Each column flagged isindexed becomes
	/// a one-column index row, with its name from Hae.oD, ascending sort order and the fixed
	/// IndexType 3.
	/// </summary>
	internal class Umj : UNX, Him {
		public void qr(RvR context) {
			n(context);
			
			string tableName = context.XW("tablename");
			
			foreach (SWe column in Hae.b(fjm, (string)null, (string)null, tableName)) {
				if (!Htv.Mb(column.HM("isindexed"), false)){
					continue;
				}

				string indexName = Hae.oD(column);
				fjk.Eq("CatalogName", column.g());
				fjk.Eq("SchemaName", column.v());
				fjk.Eq("TableName", column.e());
				fjk.Eq("IndexName", indexName);
				fjk.Eq("ColumnName", column.n());
				// Key columns are reported unique regardless of their isunique flag.
				fjk.Eq("IsUnique", (column.Fn() ? "true" : "" + Htv.Mb(column.HM("isunique"), false)));
				fjk.Eq("IsKey", "" + column.Fn());
				fjk.Eq("IndexType", "" + 3);
				fjk.Eq("IndexSortOrder", "A");
				fjk.pM();
				

			}
			
		}
		
		public string WC() {
			string result = null;
			return result;
		}
	}

	/// <summary>
	/// Builds the table list. Rows from UaY arrive in qZ, where they are filtered, renamed and held
	/// in tables; qr then emits them, optionally with descriptions, and can append the virtual
	/// OrderItemsRest table.
	/// </summary>
	internal class Umt : UNX, Him, Hzv {
		/// <summary>
		/// Stays false unless the connection sets ExposeNonqueryable; while false, tables not
		/// marked queryable are skipped.
		/// </summary>
		private bool exposeNonqueryable = false;
		/// <summary>
		/// Holds the lowercased names already given out, passed to UNX.c and UNX.U whenever a new
		/// name is picked.
		/// </summary>
		private readonly Sge<string> tableNames = new Sge<string>();

		private readonly Sge<RWB> tables = new Sge<RWB>();
		/// <summary>
		/// Holds the original API names of the kept tables, used to look up their descriptions.
		/// </summary>
		private readonly Sge<string> internalNames = new Sge<string>();
		
		public void qr(RvR context) {
			// Returns early when Hae.ov rejects the context, before any state is touched.
			if (!Hae.ov(context)) {
				return;
			}

			HCg connection = (HCg)context.XN("connection");

			if (!Htv.gj(connection.EI("ExposeNonqueryable"))) {
				exposeNonqueryable = Htv.Mb(connection.EI("ExposeNonqueryable"), false);
			}

			n(context);
			u.dE("connectionobject", fjp);
			// UaY is run next with this handler as its row callback, so tables and internalNames
			// are filled once that call returns.
			fjj.Clear();
			((RvU)context).rM(new UaY(), u, this);
			
			// Descriptions are fetched only for the Tables or TablesAndColumns settings, in one
			// call keyed by the collected internal names.
			bool includeDescriptions = Htv.MD(u.Iy("IncludeMetadataDescription"), "Tables") || Htv.MD(u.Iy("IncludeMetadataDescription"), "TablesAndColumns");
			UKO descriptions = null;
			if (includeDescriptions) {
				descriptions = new UKO(internalNames);
				((RvU)context).Et(descriptions, u);
			}
			UOO<RWB> enumerator = tables.g();
			try {
				while (enumerator.MoveNext()) {
					RWB table = enumerator.Current;
					foreach (string key in table.pW()) {
						fjk.Eq(key, table.Iy(key));
					}
					
					if (descriptions != null) {
						// Descriptions are matched by the internal API name, since tablename may
						// have been replaced by a label or a short name.
						fjk.Eq("Description", descriptions.U(table.Iy("internal")));
					}
					
					fjk.pM();
				}
			} finally {
				if (enumerator != null) {
					((System.IDisposable)enumerator).Dispose();
				}
			}
			
			// The virtual table is added only with EnableOrderAPI, and the current row is cleared
			// first so that no values from the last table carry over.
			if (!connection.Fo("EnableOrderAPI", false)) {
				return;
			}
			fjk.pr().Is(null);
			fjk.Eq("TableName", "OrderItemsRest");
			fjk.Eq("BaseCatalogName", connection.dF());
			fjk.Eq("BaseSchemaName", connection.dr());
			fjk.Eq("TableType", "TABLE");
			fjk.Eq("SupportGetDeleted", "false");
			fjk.pM();
		}
		
		public string WC() {
			string result = null;
			return result;
		}
		
		/// <summary>
		/// Receives each table row from UaY, keeping the API name in internal before any renaming.
		/// With fjr set, the label becomes the table name; otherwise, with B set, a name ending in
		/// __c is shortened, so Invoice__c is passed to UNX.U as Invoice together with the full
		/// name.
		/// </summary>
		public void qZ(RWB row) {
			if (!exposeNonqueryable && !row.Iy("queryable").ToLower().Equals("true")) {
				return;
			}

			row.dE("internal", row.Iy("tablename"));
			internalNames.Add(row.Iy("tablename"));
			if (fjr) {
				string label = UNX.c(tableNames, row.Iy("label"));
				row.dE("tablename", label);
				tableNames.Add(label.ToLower());
			} else if (this.B) {
				string tableName = row.Iy("tablename");
				if (tableName.EndsWith("__c")) {
					string shortName = UNX.U(tableNames, UOQ.h(tableName, 0, tableName.Length - 3), tableName);
					row.dE("tablename", shortName);
					tableNames.Add(shortName.ToLower());
				} else {
					tableNames.Add(tableName.ToLower());
				}
			}
			row.dE("BaseCatalogName", fjm.dF());
			row.dE("BaseSchemaName", fjm.dr());
			row.dE("TableType", "TABLE");
			tables.Add(row);
		}
	}

	/// <summary>
	/// Exposes each record type as a VIEW named after its object and developer name, reading the
	/// results page by page. For example, object Account with developer name Partner gives
	/// Account_Partner, and the record type id is kept under other:recordTypeId.
	/// </summary>
	internal class UmY : UNX, Him, Hzv {
		private string objectType;
		private string nextPage;
		private string developerName;
		/// <summary>
		/// Set by qZ on the first row of each page so that only that row's rows@next value is
		/// taken; qr resets it before asking for the next page.
		/// </summary>
		private bool nextPageRead = false;

		public static readonly string k = "other:recordTypeId";
		
		public void qr(RvR context) {
			// fjm is set from the context here, before the check that reads
			// ExposeConceptualEntities from it.
			fjm = (HBg)context.XN("connection");
			if (!Hae.oe(context) || !Htv.Mb(fjm.EI("ExposeConceptualEntities"), false)) {
				return;
			}
			n(context);
			u.dE("query", "SELECT Id, Name, DeveloperName, SObjectType FROM RecordType");
			u.dE("pushRowsNextInItem", "true");			
			// The first page comes from Uam using the query, while later pages come from Uaz using
			// the stored locator. The loop stops once the locator read from a page passes the
			// Htv.gj check.
			do {
				if (Htv.gj(nextPage)) {
					((RvU)context).rM(new Uam(), u, this);
				} else {
					nextPageRead = false;
					u.dE("query", "SELECT Id, Name, DeveloperName, SObjectType FROM RecordType");
					u.dE("pushRowsNextInItem", "true");
					u.dE("querylocator", nextPage);
					((RvU)context).rM(new Uaz(), u, this);
				}
			} while (!Htv.gj(nextPage));
		}
		
		public string WC() {
			string result = null;
			return result;
		}
		
		public void qZ(RWB row) {
			if (!nextPageRead) {
				nextPageRead = true;
				nextPage = row.Iy("rows@next");
			}
			
			objectType = row.Iy("sobjecttype");
			developerName = row.Iy("developername");
			fjk.Eq("BaseCatalogName", fjm.dF());
			fjk.Eq("BaseSchemaName", fjm.dr());
			fjk.Eq("TableType", "VIEW");
			fjk.Eq("TableName", objectType + "_" + developerName);
			fjk.Eq("Description", "This is a conceptual entity representing " + objectType + " records of type " + developerName);
			fjk.Eq("internal", objectType);
			fjk.Eq("queryable", "true");
			fjk.Eq(k, row.Iy("id"));
			fjk.pM();
		}
	}

	/// <summary>
	/// Writes pushed rows into a page of the shared QueryPageBuffer held in the context, instead of
	/// into the context's rows.
	/// </summary>
	internal class Umf : Hzv {
		private RvR context;
		private SYH buffer;
		private SRW page;
		
		public Umf(RvR context, string[] columns, int pageSize) {
			this.context = context;
			buffer = (SYH)context.XN("QueryPageBuffer");
			// The buffer is set up only on first use, sized as pageSize times the column count;
			// for example, 100 rows of 5 columns gives 500.
			if (!buffer.n()) {
				buffer.rZ(pageSize * columns.Length, columns);
			}
			
			page = buffer.KX();
		}
		
		/// <summary>
		/// Finishes the page: a cleared row is emitted through the context, and the page is given
		/// back to the buffer.
		/// </summary>
		public void O() {
			context.pr().Is(null);
			context.pM();
			buffer.to(page);
		}
		
		public void qZ(RWB row) {
			int index = 0;
			page.KK();
			// Values are stored by position, following the order in which the page lists its
			// columns.
			foreach (string column in page.KL()) {
				page.rI(index, row.Iy(column));
				index++;
			}
		}
	}
	
	/// <summary>
	/// Produces picklist values for a table. Without a RecordTypeId input the UmU behaviour is
	/// used; with one, the ui-api picklist-values endpoint for that object and record type is
	/// called instead.
	/// </summary>
	internal class Umg : UmU, HXL {
		private string tableName;
		
		public override void qr(RvR context) {
			n(context);
			tableName = Hae.Wv(fjl.h().Bo(), "TableName");
			string recordTypeId = Hae.Wv(fjl.h().Bo(), "RecordTypeId");
			if (Htv.gj(recordTypeId)) {
				base.qr(context);
				return;
			}
			string apiVersion = Htv.Mv(fjm.EI("ApiVersion"), "56.0");
			string url = Htv.vp(u.Iy("ServerUrl"), "/services/.*", ("/services/data/v" + apiVersion + "/ui-api/object-info/" + tableName + "/picklist-values/" + recordTypeId));
			HXU request = new HXU(u);
			request.Eg(url);
			request.SE("Bearer " + u.Iy("SessionId"));
			request.SI("application/json");
			request.Y("application/json");
			
			HPU parser = new HPU(context);
			Sge<string> paths = new Sge<string>();
			paths.Add("/json/picklistFieldValues/*");
			paths.Add("/json/picklistFieldValues/*/values");
			parser.oK(paths);
			
			// The key under picklistFieldValues is the field name, and the mapping stores it in
			// each row as column_name.
			RzD mapping = new RzD();
			mapping.T("/json/picklistFieldValues/%", "column_name");
			parser.b(mapping);
			
			parser.e(this);
			UaD executor = new UaD(request, parser, UNX.x(context));
			executor.i();
		}
		
		/// <summary>
		/// Used on the UmU path. After calling f, it reads the column name from the current row and
		/// emits one row for each value of the multi-valued picklist attributes.
		/// </summary>
		public override void qZ(RWB row) {
			int count = row.Iu("picklistvalues_value");
			f(row, row.Iy("name"));
			string columnName = fjk.pr().Iy("columnname");
			for (int i = 0; i < count; i++) {
				fjk.Eq("tablename", h);
				fjk.Eq("columnname", columnName);
				fjk.Eq("picklist_isactive", row.dM("picklistvalues_active", i));
				fjk.Eq("picklist_isdefault", row.dM("picklistvalues_defaultvalue", i));
				fjk.Eq("picklist_label", row.dM("picklistvalues_label", i));
				fjk.Eq("picklist_value", row.dM("picklistvalues_value", i));
				// The id joins the column name and the value with a bar, for example Status|Open.
				fjk.Eq("id", columnName + "|" + fjk.pr().Iy("picklist_value"));
				fjk.pM();
			}

		}
		
		public void oL(RvR context) {
			RWB row = context.pr();
			// A value is the default when it equals the field's defaultValue.value. The rows from
			// this endpoint carry no active flag, so all of them are reported active.
			bool isDefault = Htv.MD(row.Iy("defaultValue.value"), row.Iy("value"));
			context.Eq("tablename", tableName);
			context.Eq("columnname", row.Iy("column_name"));
			context.Eq("picklist_isactive", "true");
			context.Eq("picklist_isdefault", (isDefault ? "true" : "false"));
			context.Eq("picklist_label", row.Iy("label"));
			context.Eq("picklist_value", row.Iy("value"));
			context.Eq("id", row.Iy("column_name") + "|" + row.Iy("value"));
			context.pM();
		}
	}

	/// <summary>
	/// Holds five internal strings and has no behaviour.
	/// </summary>
	internal class UmL {
		internal string H;
		internal string j;
		internal string V;
		internal string t;
		internal string I;
	}

	/// <summary>
	/// Runs a bulk query job as a stored procedure. A first call validates the query, creates or
	/// reuses a job and a batch, waits for a completed batch and returns its first result. Later
	/// calls pass the returned rows@next token to continue with the remaining results and batches.
	/// </summary>
	internal class UmB : UNX, Him {
		private string tableName = "";
		private RWB parameters;
		private readonly string contentType = "CSV";
		private readonly string action = "query";
		/// <summary>
		/// Guards CloseJob so that a job is closed at most once per call.
		/// </summary>
		private bool jobClosed = false;
		/// <summary>
		/// Comes from the skiperrors input; when set, ReportError ignores failures instead of
		/// throwing.
		/// </summary>
		private bool skipErrors = false;
		
		public void qr(RvR context) {
			// fjk is set first because every helper reads inputs and builds requests through it.
			fjk = context;
			this.skipErrors = Htv.Mb(fjk.XW("skiperrors"), false);
			// Holds a copy of the inputs and collects jobid, batchid, resultid and query for the
			// final Uae call.
			this.parameters = fjk.po();
			Htv.vX(fjk.pF(), this.parameters, false);
			string batchId = fjk.XW("batchid");
			string resultId = fjk.XW("resultid");
			string nextPage = fjk.XW("rows@next");
			// A rows@next token means a continuation, which skips validation and job setup.
			if (!Htv.gj(nextPage)) {
				nextPage = ParseNextPage(resultId, nextPage);
			} else {
				ValidateInput();
				string jobId = GetJob();
				Rfm<string, string> batches = this.GetBatches(jobId, batchId);
				// The job is closed after its batches exist and before results are read. CloseJob
				// does nothing when the caller supplied a jobid.
				CloseJob(jobId);
				nextPage = this.ProcessBatches(resultId, batches, jobId);
			}
			this.parameters.dE("nextpage", nextPage);
			// Uae is run with the collected parameters, including the token to return for the next
			// page.
			context.Et(new Uae(), this.parameters);
		}
		
		/// <summary>
		/// Validation is skipped when both batchid and jobid pass the Htv.gj check. Otherwise a
		/// query is required, and ChunkSize must lie between 0 and 250000, so the -1 passed as the
		/// default to Htv.Mt fails as well.
		/// </summary>
		private void ValidateInput() {
			string chunkSize = fjk.XW("chunksize");
			string batchId = fjk.XW("batchid");
			string jobId = fjk.XW("jobid");
			string query = fjk.XW("query");
			if (!(Htv.gj(batchId) || Htv.gj(jobId))) {
				return;
			}
			if (Htv.gj(query)) {
				throw new HQa("Query batch invalid input", "Query or BatchId and JobId should be specified : order to execute this stored procedure.");
			}

			this.ValidateQuery();
			if (!(Htv.Mt(chunkSize, -1) >= 0 && Htv.Mt(chunkSize, -1) <= 250000)) {
				throw new HQa("Query batch invalid input", "ChunkSize should be an integer equal or greater than 0 and equal or lower than 250 000.");
			}
		}
		
		private void ValidateQuery() {
			string query = fjk.XW("Query");
			if (Htv.gj(query)) {
				return;
			}

			// Any exception raised inside, including the HQa thrown here, is rethrown as a Query
			// Validation HQa carrying the message from Htv.wU.
			try {
				SeC statement = SeC.J(query);
				if (statement.l() != SCW.Select) {
					throw new HQa("Query Validation", "Invalid SELECT statement");
				}
				tableName = statement.e().i();
				if (Htv.gj(tableName)) {
					throw new HQa("Query Validation", "Invalid SELECT statement, table missing.");
				}
				SNB<SNa> columns = statement.e().BV();
				// A single SCv item is expanded to the table's real column names; any other list
				// is checked item by item.
				if (columns.v() == 1 && columns.h(0) is SCv) {
					this.ExpandColumns(tableName, query);
				} else {
					this.ValidateColumns(columns);
				}
			}catch (System.Exception ex) {
				throw new HQa("Query Validation", Htv.wU(ex));
			}
			
		}
		
		/// <summary>
		/// Rewrites the query with the table's column names in place of the asterisk and stores the
		/// result in parameters. For example, SELECT * FROM Account with columns Id and Name
		/// becomes SELECT Id, Name FROM Account.
		/// </summary>
		private void ExpandColumns(string table, string query) {
			fjm = (HBg)fjk.XN("connection");
			string columnList = "";
			SWe[] columns = Hae.m(fjm, table).e();
			for (int i = 0; i < columns.Length; i++) {
				SWe column = columns[i];
				string columnName = column.n();
				if (columnList.Length > 0) {
					columnList += ", ";
				}
				columnList += columnName;
			}
			query = query.Replace("*", columnList);
			this.parameters.dE("query", query);
		}
		
		/// <summary>
		/// Rejects SmU, SmL and SCv items, so a mix of * and named columns also fails here.
		/// </summary>
		private void ValidateColumns(SNB<SNa> columns) {
			SNm<SNa> enumerator = columns.f();
			try {
				while (enumerator.MoveNext()) {
					SNa column = enumerator.Current;
					if (column is SmU || column is SmL || column is SCv) {
						throw new HQa("Query Validation", "Only column names are allowed : SELECT statement. Do not add constants or formulas as columns. You must use * or column names, not both at the same time.");
					}
				}
			} finally {
				if (enumerator != null) {
					((System.IDisposable)enumerator).Dispose();
				}
			}
		}
		
		/// <summary>
		/// Without a jobid, a new CSV query job for the parsed table is created through UCf;
		/// otherwise the given job is read through UaH. Failure counts on the first returned job
		/// are reported, and that job's id is returned.
		/// </summary>
		private string GetJob() {
			RWB[] jobs;
			string jobId = this.parameters.Iy("jobid");
			RWB request = fjk.po();
			Htv.vX(this.parameters, request, false);
			if (Htv.gj(jobId)) {
				request.dE("action", action);
				request.dE("contenttype", contentType);
				request.dE("objectname", tableName);
				jobs = fjk.EH(new UCf(), request);
			} else {
				request.dE("id", jobId);
				jobs = fjk.EH(new UaH(), request);
			}

			if (jobs != null && jobs.Length > 0) {
				int batchesFailed = Htv.Mt(jobs[0].Iy("numberbatchesfailed"), 0);
				int recordsFailed = Htv.Mt(jobs[0].Iy("numberrecordsfailed"), 0);
				jobId = jobs[0].Iy("id");
				if (batchesFailed > 0 || recordsFailed > 0) {
					this.ReportError("Query Batch", (Htv.gj(jobId) ? "Failed to create job." : "Specified job failed.") + " Number of batches failed:" + batchesFailed + ". Number of records failed:" + recordsFailed);
				}
			}else {
				// When the response is empty, the failure is reported, and the id returned is the
				// one taken from parameters.
				this.ReportError("Query Batch", (Htv.gj(jobId) ? "Failed to create job." : "Failed to get specified job"));
			}
			return jobId;
		}
		
		private Rfm<string, string> GetBatches(string jobId, string batchId) {
			Rfm<string, string> batches = this.CheckBatches(jobId, batchId, false);
			return batches;
		}
		
		/// <summary>
		/// Returns a map of batch id to state for the job. Without a batchId it first creates a
		/// batch for the query. With chunksize above 0 it waits until that batch reaches
		/// NOTPROCESSED and then leaves it out of the map.
		/// </summary>
		private Rfm<string, string> CheckBatches(string jobId, string batchId, bool chunked) {
			string createdBatchId = "";
			RWB[] batches = null;
			Rfm<string, string> states = new Rfm<string, string>();
			RWB request = fjk.po();
			Htv.vX(this.parameters, request, false);
			request.dE("jobid", jobId);
			if (Htv.gj(batchId)) {
				request.dE("id", jobId);
				request.dE("contenttype", contentType);
				request.dE("action", action);
				request.dE("aggregate", request.Iy("query"));
				RWB[] created = fjk.EH(new UCY(), request);
				try {
					// A fixed ten-second pause follows batch creation, and an exception from the
					// sleep is ignored.
					System.Threading.Thread.Sleep(10000);
				}catch (System.Exception){
					
				}

				if (Htv.Mt(this.parameters.Iy("chunksize"), 0) > 0 && created != null && created.Length > 0) {
					createdBatchId = created[0].Iy("id");
					string createdState = created[0].Iy("state");
					// Each poll is a recursive call for the created batch with chunked set, so its
					// NOTPROCESSED state is not reported as an error.
					while (!Htv.MD(createdState, "NOTPROCESSED")) {
						createdState = this.CheckBatches(jobId, createdBatchId, true).h(createdBatchId);
					}
				}
			} else {
				request.dE("batchid", batchId);
			}
			batches = fjk.EH(new UCK(), request);
			if (batches != null && batches.Length > 0) {
				for (int i = 0; i < batches.Length; i++) {
					RWB batch = batches[i];
					string state = batch.Iy("state");
					string id = batch.Iy("id");
					if (Htv.MD(createdBatchId, id)) {
						continue;
					}

					// A batch is reported when it is FAILED, when it is NOTPROCESSED outside the
					// chunked poll, or when any of its records failed.
					if (!(!Htv.MD(state, "FAILED") && (!Htv.MD(state, "NOTPROCESSED") || chunked) && !(Htv.Mt(batch.Iy("numberrecordsfailed"), 0) > 0))) {
						this.ReportError("Query Batch", "Batch failed with state: " + state + ". State message:" + batch.Iy("StateMessage"));
					}

					states.oX(id, state);
				}
			} else {
				// No batches means creation or lookup failed. The job is closed before throwing,
				// and this throw happens even when skiperrors is set.
				this.CloseJob(jobId);
				throw new HQa("Query Batch", (Htv.gj(batchId) ? "Failed to create batch." : "Failed to get specified batch."));
			}
			return states;
		}
		
		/// <summary>
		/// When a resultId is given, only that id is returned. Otherwise the batch's result ids are
		/// listed, taking id or else result from each row, and empty ids are reported.
		/// </summary>
		private Rze<string> GetResults(string jobId, string batchId, string resultId) {
			Rze<string> results = new Rze<string>();
			RWB request = fjk.po();
			Htv.vX(this.parameters, request, false);
			if (Htv.gj(resultId)) {
				request.dE("jobid", jobId);
				request.dE("batchid", batchId);
				RWB[] rows = fjk.EH(new UCv(), request);
				if (rows != null && rows.Length > 0) {
					for (int i = 0; i < rows.Length; i++) {
						RWB row = rows[i];
						string result = (!Htv.gj(row.Iy("id")) ? row.Iy("id") : row.Iy("result"));
						results.Add(result);
						if (Htv.gj(result)) {
							this.ReportError("Batch Query", "Batch result failed. Error:" + row.Iy("Errors_Message"));
						}
					}
				}else {
					this.ReportError("Query Batch", "Failed to get results for batch:" + batchId);
				}
			} else {
				results.Add(resultId);
			}
			return results;
		}
		
		/// <summary>
		/// Only jobs created by this call are closed, and an exception from the close request is
		/// ignored.
		/// </summary>
		private void CloseJob(string jobId) {
			if (!Htv.gj(fjk.XW("jobid")) || jobClosed) {
				return;
			}

			try {
				this.parameters.dE("id", jobId);
				RWB[] response = fjk.EH(new UCQ(), this.parameters);
				jobClosed = true;
			} catch (System.Exception){
				return;
			}
		}
		
		/// <summary>
		/// Resumes from a token built by ProcessBatches. In a token with a Results part, the first
		/// unread result id is taken and stripped from the token. For example, J|Resultsb0;r2,r3
		/// sets jobid J, batchid b0 and resultid r2 and leaves J|Resultsb0;r3; the next call takes
		/// r3 and strips the whole Results part, leaving an empty token.
		/// </summary>
		private string ParseNextPage(string resultId, string nextPage) {
			string resultsKey = "";
			string remaining = "";
			string consumed = "";
			Rfm<string, string> batches = new Rfm<string, string>();
			string[] parts = Htv.oX(nextPage, "|");
			if (nextPage.Contains("Results")) {
				string[] results = Htv.oX((parts.Length == 3 ? parts[2]: parts[1]), ";");
				resultsKey = results[0];
				int i = 0;
				string[] resultIds = Htv.oX(results[1], ",");
				for (i = 0; i < resultIds.Length; i++) {
					if (i == 0) {
						resultId = resultIds[0];
						this.parameters.dE("resultid", resultId);
						this.parameters.dE("jobid", parts[0]);
						this.parameters.dE("batchid", Htv.vJ(resultsKey, "Results", ""));
						continue;
					}

					remaining += (remaining.Length == 0 ? "Results" + resultsKey + "|" + resultIds[i] : "," + resultIds[i]);
				}
				// When a Batches part precedes the results, parts has three items and only the
				// |Results section is stripped, so J|Batchesb1;QUEUED|Resultsb0;r3 becomes
				// J|Batchesb1;QUEUED.
				consumed = remaining.Length > 0 ? resultId + "," :
					(parts.Length == 3 ? "" : parts[0]) + "|" + resultsKey + ";" + resultId;
				nextPage = Htv.vJ(nextPage, consumed, "");
			} else {
				// A token without Results lists the pending batches as id;state pairs after
				// Batches, and ProcessBatches resumes from those.
				string[] batchList = Htv.oX(Htv.vJ(parts[1], "Batches", ""), ",");
				for (int j = 0; j < batchList.Length; j++) {
					batches.oX(Htv.oX(batchList[j], ";")[0], Htv.oX(batchList[j], ";")[1]);
				}
				nextPage = this.ProcessBatches(resultId, batches, parts[0]);
			}
			return nextPage;
		}
		
		/// <summary>
		/// Finds the first completed batch, makes its first result current in parameters and
		/// encodes the rest into the token: remaining batches as jobId|Batches id;state pairs, then
		/// |Results batchId;ids for the other results. For example, b0 completed with r1,r2,r3 and
		/// b1 QUEUED gives J|Batchesb1;QUEUED|Resultsb0;r2,r3.
		/// </summary>
		private string ProcessBatches(string resultId, Rfm<string, string> batches, string jobId) {
			string batchId = "";
			string state = "";
			string remaining = "";
			bool retried = false;
			bool pending = true;
			// Passes over the batches until one reaches COMPLETED, or until none is still pending
			// because the rest failed or none is left. The first pass uses cached states, and later
			// passes query each batch. Only one batch's results are consumed per call.
			while (!Htv.MD(state, "COMPLETED") && pending) {
				pending = false;
				RzK iterator = batches.f();
				while (iterator.aC()) {
					batchId = (string)iterator.au();
					state = batches.h(batchId);
					// Only after the first pass does a batch that is not yet COMPLETED have its
					// state queried again.
					if (!(Htv.MD(state, "COMPLETED") || !retried)) {
						state = this.GetBatches(jobId, batchId).h(batchId);
					}
					if (!Htv.MD(state, "COMPLETED")) {
						// FAILED and NOTPROCESSED batches are not waited on, so they do not keep
						// the loop going.
						pending = pending || !(Htv.MD(state, "FAILED") || Htv.MD(state, "NOTPROCESSED"));
						continue;
					}

					// The completed batch is removed so that it is not listed in the token.
					batches.P(batchId);
					Rze<string> results = this.GetResults(jobId, batchId, resultId);
					for (int i = 0; i < results.au(); i++) {
						if (i == 0) {
							this.parameters.dE("resultid", results.T(0));
							this.parameters.dE("batchid", batchId);
							this.parameters.dE("jobid", jobId);
							continue;
						}

						remaining += (remaining.Length == 0 ? "|Results" + batchId + ";" + results.T(i) : "," + results.T(i));
					}
					break;
				}
				retried = true;
			}
			UOf builder = new UOf();
			RzK keys = batches.f();
			while (keys.aC()) {
				batchId = (string)keys.au();
				string entry = batchId + ";" + batches.h(batchId);
				builder.IG(builder.e() == 0 ? jobId + "|Batches" + entry : "," + entry);
			}
			// With no batches left, the job id goes in front of the Results part; with nothing
			// left at all the token is empty, which ends the paging.
			builder.IG(builder.e() == 0 && remaining.Length > 0 ? jobId + remaining : remaining);
			return builder.ToString();
		}
		
		private void ReportError(string title, string message) {
			bool skip = this.skipErrors;
			if (!skip) {
				throw new HQa(title, message);
			}
		}
		
		public string WC() {
			string result = null;
			return result;
		}
	}
}
