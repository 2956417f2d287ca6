/*
 * ListOperationBase holds the state the list activities share: the context, the Parameters bag
 * Prepare builds, the Rows buffer the hosts' AddRow fills, and lazily created schema and
 * column-index helpers. RunBatch chooses a bulk path from the operation name and a non-empty
 * UPDATESELECT, DELETESELECT or INSERTSELECT query value. On that path it reads a temp table, maps
 * each column through BuildFieldMap, runs the select, and sends one insert, update or delete call
 * carrying all rows. ProcessResponse then reads the first response's soapresponse with SoapParser
 * and writes one LastResultInfo record per parsed result.
 */
using System;

namespace Inventory.Records
{
	internal class ListOperationBase {
		/// <summary>
		/// Must be the first call on an instance, since it stores the context and replaces
		/// Parameters with a fresh bag.
		/// </summary>
		protected internal void Prepare(ActivityContext context) {
			Context = context;
			Parameters = context.WU();
			// Load the message object.
			ListUtil.Fd(context.WO(), Parameters, false);
			ProcessHelper.h(context, Parameters);
		}
		/// <summary>
		/// Returns true only when the operation name matches one of the three modes and its select
		/// value is non-empty; otherwise the caller falls back to its single-item path. The host
		/// must be the concrete class for the mode, since it is cast to read continueonerror.
		/// </summary>
		protected internal bool RunBatch(string operationName, IListHost host) {
			bool handled = false;
			LanguageService language = (LanguageService)Context.gg("language.service");
			ParameterBag query = language.WJ("_query");
			string selectQuery = "";
			string mode = "";
			if (operationName.Equals("spsUpdate")) {
				mode = "update";

				if (ListUtil.KX(((ExecuteUpdateOperation)(object)host).Parameters.gR("continueonerror")) == false) {
					Parameters.SR("continueonerror", ((ExecuteUpdateOperation)(object)host).Parameters.gR("continueonerror"));
				}

				selectQuery = query.gR("UPDATESELECT");

			} else if (operationName.Equals("spsDelete")) {
				mode = "delete";

				if (ListUtil.KX(((DeleteItemOperation)(object)host).Parameters.gR("continueonerror")) == false) {
					Parameters.SR("continueonerror", ((DeleteItemOperation)(object)host).Parameters.gR("continueonerror"));
				}

				selectQuery = query.gR("DELETESELECT");

			} else if (operationName.Equals("spsInsert")) {
				mode = "insert";

				if (ListUtil.KX(((InsertItemOperation)(object)host).Parameters.gR("continueonerror")) == false) {
					Parameters.SR("continueonerror", ((InsertItemOperation)(object)host).Parameters.gR("continueonerror"));
				}

				selectQuery = query.gR("INSERTSELECT");
			}
			if (selectQuery != null && selectQuery.Length > 0) {
				ParameterBag connection = language.WJ("_connection");
				handled = true;

				// Get the name of the temporary table...
				string tempTable = "";
				// The offset 6 is the length of " FROM ", so StringUtil.r starts right after it;
				// when " FROM " is missing or begins the query, tempTable stays empty and the
				// method throws.
				if (selectQuery.IndexOf(" FROM ") > 0) {
					tempTable = StringUtil.r(selectQuery, selectQuery.IndexOf(" FROM ") + 6);
				}

				if (tempTable.Equals("")) {
					throw new ProcessException("Unable to determine the name of the temporary table used to perform the bulk operation!");
				}

				string listName = query.gR("table");

				// Get the metadata for the table...
				FieldMap fieldMap = BuildFieldMap(listName, host);

				if (schema == null) {
					schema = new SchemaHelper(Context);
				}

				// Bulk load the data to process...
				ParameterBag[] rows = schema.h(tempTable);

				RunSelect(selectQuery, host);

				Parameters.SR("List", listName);
				// ItemCount is the count of rows schema.h returned for the temp table.
				Parameters.SR("ItemCount", "" + rows.Length);
				for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++) {
					ParameterBag row = rows[rowIndex];

					// Process each column in the batch...
					for (int columnIndex = 0; columnIndex < row.gJ("*").Length; columnIndex++) {
						// Column names from each row are looked up in the field map, whose keys
						// BuildFieldMap stores in lower case.
						ColumnInfo column = (ColumnInfo)fieldMap.d(row.gJ("*")[columnIndex].ToString());

						// fieldname# and format# are written only for the first row, so each
						// column's definition appears once, while every row adds its value under
						// the lower-cased internal name followed by #.
						if (rowIndex == 0) {
							Parameters.SR("fieldname#", column.InternalName);
							Parameters.SR("format#", column.FormatType);
						}

						string key = column.InternalName.ToLower() + "#";
						Parameters.SR(key, row.gR(column.InternalName));
					}
				}

				// Perform the batch operation...
				Rows.Clear();
				if (mode.Equals("insert")) {
					((ActivityRunner)(object)Context).kg((IActivity)new InsertItemCall(), Parameters, host);

				} else if (mode.Equals("update")) {
					// Update and delete also set itemid to a fixed text; insert does not.
					Parameters.SR("itemid", "placeholder");
					((ActivityRunner)(object)Context).kg((IActivity)new UpdateItemCall(), Parameters, host);

				} else if (mode.Equals("delete")) {
					Parameters.SR("itemid", "placeholder");
					((ActivityRunner)(object)Context).kg((IActivity)new DeleteItemCall(), Parameters, host);
				}
				// An empty Rows after the batch call throws, so schema.K is not called on the temp
				// table in that case.
				if (Rows.x() == 0) {
					throw new ProcessException("Unable to process the batch operation!");
				}

				schema.K(tempTable);
			}
			return handled;

		}
		/// <summary>
		/// Reads soapresponse only from the first row of responses.
		/// </summary>
		protected internal void ProcessResponse(RowCollection responses) {
			FieldSpec[] fields;
			FieldSpec[] columns;
			string soapResponse;
			FieldMap paths;
			SoapParser parser;
			NameCollection<ParameterBag> results;

			if (schema == null) {
				schema = new SchemaHelper(Context);
			}
			fields = new FieldSpec[1];
			fields[0] = new FieldSpec("Id", "VARCHAR", 30);
			// Any exception from schema.K on LastResultInfo is swallowed, so the method goes on
			// whether that call succeeds or not.
			try {
				schema.K("LastResultInfo");
			} catch (System.Exception) {
			}
			columns = schema.s(fields);
			soapResponse = ((DataRow)responses.u(0)).u("soapresponse");

			Rows.Clear();

			if (schema == null) {
				schema = new SchemaHelper(Context);
			}
			// Column positions are found by name once per instance and cached, and later calls
			// reuse them.
			if (columnIndexes == null) {
				columnIndexes = new ColumnIndexMap<string, int>();

				int successIndex = -1;
				int statusIndex = -1;
				int messageIndex = -1;
				int descriptionIndex = -1;
				int idIndex = -1;
				for (int index = 0; index < columns.Length; index++) {
					if (columns[index].d().Equals("Success"))
						successIndex = index;
					else if (columns[index].d().Equals("ErrorStatusCode"))
						statusIndex = index;
					else if (columns[index].d().Equals("ErrorMessage"))
						messageIndex = index;
					else if (columns[index].d().Equals("ErrorDescription"))
						descriptionIndex = index;
					else if (columns[index].d().Equals("Id"))
						idIndex = index;
				}
				columnIndexes.p("Success", successIndex);
				columnIndexes.p("ErrorStatusCode", statusIndex);
				columnIndexes.p("ErrorMessage", messageIndex);
				columnIndexes.p("ErrorDescription", descriptionIndex);
				columnIndexes.p("id", idIndex);
			}

			// Create a message and parse out the results.
			paths = new FieldMap();
			parser = new SoapParser(Context);
			paths.Sv("/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result@ID", "methodid");
			paths.Sv("/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/ErrorCode", "errorcode");
			paths.Sv("/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/ErrorText", "errortext");

			// Parse out the batch elements.
			parser.b(paths, "/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result", false);
			parser.e(soapResponse);
			parser.d();
			results = parser.s();
			for (int resultIndex = 0; resultIndex < results.f(); resultIndex++) {
				ParameterBag result = results.r(resultIndex);
				string methodId = result.gR("methodid");
				string errorCode = result.gR("errorcode");
				// Success needs the exact code 0x00000000; the leading 0x is removed before
				// NumberParser.V, so 0x0000000A is passed on as 0000000A.
				bool success = errorCode.Equals("0x00000000");

				if (errorCode.IndexOf("0x") == 0) errorCode = StringUtil.r(errorCode, 2);
				int statusCode = (int)NumberParser.V(errorCode);

				string message = (success ? "Success!" : result.gR("errortext"));
				// ErrorDescription gets the same text as ErrorMessage.
				string description = message;

				// StringUtil.L gets the range from 0 to the first comma of the result's ID
				// attribute.
				string itemId = StringUtil.L(methodId, 0, methodId.IndexOf(","));

				// Create a new row for each entity.
				string[] values = new string[5];
				values[columnIndexes.b("Success")] = "" + success;
				values[columnIndexes.b("ErrorStatusCode")] = "" + statusCode;
				values[columnIndexes.b("ErrorMessage")] = message;
				values[columnIndexes.b("ErrorDescription")] = description;
				values[columnIndexes.b("id")] = itemId;

				schema.x("LastResultInfo", columns, values);
			}

		}
		/// <summary>
		/// Asks GetColumnsOperation for the columns with sysresults set, through the given host,
		/// and reads the column rows back from Rows. Each key is the lower-cased ColumnName and
		/// each value pairs internalcolumnname with systemdatatype.
		/// </summary>
		protected internal FieldMap BuildFieldMap(string listName, IListHost host) {
			FieldMap fieldMap = new FieldMap();
			LanguageService language = (LanguageService)Context.gg("language.service");
			ParameterBag connection = language.WJ("_connection");

			ParameterBag request = Context.WU();
			request.SR("query:table", listName);
			request.SR("sysresults", "TRUE");
			request.SR("connectionobject", connection.gR("connectionobject"));

			((ActivityRunner)(object)Context).kg((IActivity)new GetColumnsOperation(), request, host);

			// Read all of the columns and return them...
			for (int index = 0; index < Rows.x(); index++) {
				DataRow row = (DataRow)Rows.b(index);
				string columnName = row.u("ColumnName");
				string valueName = ListUtil.Ks(columnName);
				ColumnInfo column = new ColumnInfo(row.u("internalcolumnname"), row.u("systemdatatype"));
				fieldMap.Sv(columnName.ToLower(), column);
			}

			return fieldMap;
		}
		/// <summary>
		/// When ListUtil.KX returns false, StringUtil.L gets the range from 0 to two past the first
		/// ;#, which takes in the separator. For 5;#Name that range ends right after ;#, and a
		/// value without ;# is returned as is.
		/// </summary>
		protected internal string TrimLookupId(string value) {
			string result;
			if (ListUtil.KX(value) == true) {
				result = value;
			} else {
				int separator = value.IndexOf(";#");
				if (separator >= 0) {
					value = StringUtil.L(value, 0, separator + 2);
				}
				result = value;
			}
			return result;
		}
		/// <summary>
		/// Runs the select text through ExecuteQueryCall with an empty connection entry, clearing
		/// Rows first so that only the query results reach the host.
		/// </summary>
		private void RunSelect(string selectQuery, IListHost host) {
			try {
				// Process the query from the temp table.
				IActivity activity = new ExecuteQueryCall();
				ParameterBag request = Context.WU();
				request.SR("query", selectQuery);
				request.SR("connection", "");
				Rows.Clear();
				((ActivityRunner)(object)Context).Z(activity, request, host, (ParameterBag)null);
			} catch (MappingException ex) {
				throw ex;
			}
		}

		/// <summary>
		/// The shared result buffer, cleared before each nested call in this class and filled by
		/// the hosts' AddRow.
		/// </summary>
		protected internal RowCollection Rows = new RowCollection();
		protected internal ActivityContext Context = null;
		protected internal ParameterBag Parameters = null;
		/// <summary>
		/// Created on first use by RunBatch or ProcessResponse.
		/// </summary>
		private SchemaHelper schema = null;
		/// <summary>
		/// Cache of LastResultInfo column positions, keyed by column name and filled once in
		/// ProcessResponse.
		/// </summary>
		private ColumnIndexMap<string, int> columnIndexes = null;

		public ListOperationBase() {
		}
	}

	/// <summary>
	/// Pairs a column's internalcolumnname with its systemdatatype for the batch field entries.
	/// </summary>
	internal sealed class ColumnInfo {
		public ColumnInfo(string internalName, string formatType) {
			InternalName = internalName;
			FormatType = formatType;
		}
		public string InternalName;
		public string FormatType;
	}
}
