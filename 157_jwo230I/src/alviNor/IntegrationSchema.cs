/*
 * Turns a custom WQL query into a schema of columns, then later runs the query and streams its
 * rows, paging through results. CreateWqlSchemaScript parses the query, finds its data source with
 * DataSourceIdReader, and gets field types from DataSourceFieldReader and
 * ReferenceFieldMappingReader. It hands these to WqlSchemaView, which writes the columns: xpath
 * columns for result fields and "_Prompt" columns for query parameters. ExecuteWqlScript reads
 * those columns back, fills parameters from equality filters, posts the query and queues later
 * page offsets. Every HTTP call goes through JsonRequestHandler, which sends each parsed row to an
 * observer's vX callback. ServerTimestampScript separately sends a SOAP server-timestamp request.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace alviNor {
    /// <summary>
    /// Builds a SOAP Server_Timestamp_Get request and posts it. Authentication depends on the auth
    /// scheme read from the connection settings.
    /// </summary>
    class ServerTimestampScript : WiA, LP {

		public string Uy() {
			string workdayEmpty = "";
			return workdayEmpty;
		}

		public void Ug(WWY request) {
			XW(request);

			string authScheme = WiR.T(((WBe)this).o);
			
			// The password element of the SOAP header is registered under "sensitiveurlparams".
			dmz.tH("sensitiveurlparams", "wsse:Password");

			WL webRequest = new WL(dmz, Hk.kx(request));

			webRequest.eQ(((WBe)this).o.JA());
			webRequest.kI("text/xml");
			webRequest.kv(true);

			string url = this.B("Human_Resources");
			webRequest.yO(url);
			
			string version = this.w();

            Wee envelope = new Wee();
            envelope.WF("<soapenv:Envelope xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:bsvc=\"urn:com.workday/bsvc\">\r\n");

			// The basic-auth branch writes a header into the envelope. It has to run after the
			// Envelope opening tag and before the Body is appended. Any other scheme sends a
			// Bearer header built from oauthaccesstoken instead.
			if (sR.Rj(authScheme, "basic")) {
                envelope.WF(WiA.e(((WBe)this).o.JJ("user"), ((WBe)this).o.JJ("password"), ((WBe)this).o.JJ("Tenant")));
            } else {
			    webRequest.B("Bearer " + ((WBe)this).o.JJ("oauthaccesstoken"));
			}

			envelope.WF("  <soapenv:Body>\r\n");
			// The version attribute comes from this.w() and is written verbatim between the
			// quotes, with no escaping.
			envelope.WF("    <bsvc:Server_Timestamp_Get bsvc:version=\"");
			envelope.WF(version);
			envelope.WF("\"/>\r\n");
			envelope.WF("  </soapenv:Body>\r\n");
			envelope.WF("</soapenv:Envelope>\r\n");
			
            WF client = new WF(webRequest);
			
			client.w(envelope.ToString());
			client.T("POST");
		}
	}

	/// <summary>
	/// Shared base for the WQL scripts. It holds the connection checks, metadata-filter parsing,
	/// table-name helpers and URL helpers used by the derived scripts.
	/// </summary>
	class WorkdayScriptBase : WBC {

		/// <summary>
		/// After the base settings step, rejects a connection where UseSplitTables parses as true
		/// (default false) and MetadataFilters passes the same check that treats the value as
		/// absent elsewhere.
		/// </summary>
		protected internal override void XX(bool saveOperations) {
			base.XX(saveOperations);
			
			string useSplitTables = base.o.JJ("UseSplitTables");
			string metadataFilters = base.o.JJ("MetadataFilters");

			if (sR.RY(useSplitTables, false) && !sR.TV(metadataFilters)) {
				throw WiL.n("Cannot enable UseSplitTables and apply MetadataFilters on the same connection.", new string[0]);
			}
		}

		/// <summary>
		/// Folds the comma-separated MetadataFilters value into a bit mask. Each option is
		/// lower-cased and trimmed, so "Calculated, undefined" gives 1 | 4 = 5. When the setting
		/// fails the sR.TV check, the result is 0.
		/// </summary>
		protected internal int GetMetadataFilterFlags() {
			string metadataFilters = base.o.JJ("MetadataFilters");
			
			if(sR.TV(metadataFilters)) {
				return 0;
			}
			
			int metadataFilterFlags = 0;
			foreach (string metadataFilter in sR.mL(metadataFilters, ",")) {
				string filter = metadataFilter.ToLower().Trim();
				
				if (filter.Equals("calculated")) {
					metadataFilterFlags |= 1;
				} 
				else if (filter.Equals("multiinstance")) {
					metadataFilterFlags |= 2;
				} 
				else if (filter.Equals("undefined")) {
					metadataFilterFlags |= 4;
				} 
				else {
					// Any other token aborts the whole parse, so a single typo rejects the setting
					// rather than being ignored.
					throw new Mu("Workday", "Unrecognized MetadataFilters option: " + metadataFilter);
				}
			}

			return metadataFilterFlags;
		}

		/// <summary>
		/// Removes the last "_suffix" from a table name, for example "Employees_3" becomes
		/// "Employees". The name comes back unchanged when the WiR.o check on the connection
		/// settings returns false or throws, or when there is no underscore.
		/// </summary>
		protected internal string GetBaseTableName(string tableName) {
			try {
				if (!WiR.o(base.o)) {
					return tableName;
				}

			} catch (Exception) {
				return tableName;
			}

			int idIndexOfLastUnderscore = tableName.LastIndexOf('_');
			if (idIndexOfLastUnderscore == -1) {
				return tableName;
			}

			return WeA.Y(tableName, 0, idIndexOfLastUnderscore);
		}

		/// <summary>
		/// Appends a 1-based page number: ("Employees", 0) gives "Employees_1". Combined with
		/// GetBaseTableName, this strips back to "Employees".
		/// </summary>
		protected internal string GetPagedTableName(string tableName, int pageSuffix) {
			string newTableName = tableName + "_" + (pageSuffix + 1);

			return newTableName;
		}

		/// <summary>
		/// The WQL API root: the connection's i value, the fixed "/ccx/api/wql/v1/" segment, then
		/// dne.
		/// </summary>
		protected internal string GetBaseUrl() {
			string baseUrl = i + "/ccx/api/wql/v1/" + dne;
			return baseUrl;
		}

		/// <summary>
		/// Offset 0 returns the URL untouched. Otherwise "&amp;offset=N" is appended, so the URL
		/// must already contain a query string; offset 200 gives url + "&amp;offset=200".
		/// </summary>
		public static string AppendOffset(string url, int offset) {
			string result = offset == 0 ? url : url + "&offset=" + offset;
			return result;
		}

		/// <summary>
		/// Accepts only text whose last '/' is followed by one space and then exactly 32 characters
		/// that each pass sR.TH, and returns those 32 characters. For "x/ " plus 32 accepted
		/// characters, the index moves past '/', checks the space, and returns the tail. Any other
		/// shape returns null.
		/// </summary>
		public static string ExtractAccessToken(string accessToken) {
			if (sR.TV(accessToken)) {
				return null;
			}

			int iterator = accessToken.LastIndexOf('/');
			if (iterator == -1) {
				return null;
			}
			iterator = iterator + 1;

			// The check on iterator == Length comes first, so a trailing '/' returns null instead
			// of indexing past the end.
			if (iterator == accessToken.Length || accessToken[iterator] != ' ') {
				return null;
			}
			iterator = iterator + 1;
			
			// Ensure the access token is the correct length
			if ((accessToken.Length - iterator) != 32) {
				return null;
			}			

			for (int token_index = iterator; token_index < accessToken.Length; token_index++) {
				char c = accessToken[token_index];
				if (!sR.TH(c)) {
					return null;
				}
			}

			// Strip only the beginning
			string token = WeA.k(accessToken, iterator);
			return token;
		}
	}

	/// <summary>
	/// Handles the create-schema request. It validates the inputs, resolves the data source and
	/// field types over HTTP, and passes the result to WqlSchemaView to write the schema.
	/// </summary>
	class CreateWqlSchemaScript : WorkdayScriptBase, LP {
		public string Uy() {
			string lol = "";
			return lol;
		}

		/// <summary>
		/// Set during Ug and read afterwards by GetReferenceFields and GetRelatedFields, so both
		/// helpers depend on Ug having run first.
		/// </summary>
		private string dataSourceId;
		private RCR<ARW.cO> queryFields;

		public void Ug(WWY request) {
			XW(request);
			
			string tableName = request.dd("TableName");
			string inputWql = request.dd("WQL");
			string parameters = request.dd("Parameters");
			
			// WriteToFile defaults to true. When it is true, the file name is the connection's
			// NU() value combined with TableName plus ".rsd". This happens before TableName is
			// validated.
			bool writeToFile = sR.RY(request.dd("WriteToFile"), true);

			if (writeToFile) {
				dmz.tH("FileName", sR.L(base.o.NU(), tableName + ".rsd"));
			}

			if (sR.TV(tableName)) {
				throw WiL.n("Failed when creating schema for the WQL query. {0}", new string[] { "A TableName is required" });
			}

			if (sR.TV(inputWql)) {
				throw WiL.n("Failed when creating schema for the WQL query. {0}", new string[] { "A WQL query is required" });
			}

			// The Parameters text is parsed into parameter definitions. The same list goes to the
			// parser and later to the view, where each parameter becomes a "_Prompt" column.
			RCR<ARW.cP> queryParameters = ARW.cP.k(parameters);
			ARW parser = new ARW(inputWql, queryParameters);
			
			parser.a();

			string dataSourceAlias = parser.n();

			if (sR.TV(dataSourceAlias)) {
				throw WiL.n("Failed when creating schema for the WQL query. {0}", new string[] { "Could not extract data source from WQL query" });
			}

			// The alias parsed from the query must match a data source alias exactly, or
			// DataSourceIdReader throws.
			dataSourceId = new DataSourceIdReader().Read(dmy, dmz, GetBaseUrl(), dataSourceAlias);

			queryFields = parser.u();

			// Field types are resolved in two rounds. First, one paged read maps every referenced
			// field name to its id and type. Then each Reference field gets its related-field map.
			// The first map must exist before the second step, because it supplies the ids.
			xjF<string, FieldReference> fieldNameToReference = GetReferenceFields();
			xjF<string, xjF<string, FieldReference>> relatedFields = GetRelatedFields(fieldNameToReference);

			string catalogName = base.o.yz();
			// Fixed schema name. ExecuteWqlScript uses the same "WQL" schema when it looks the
			// table up again.
			string schemaName = "WQL";
			gs dataTypes = base.o.bl();
			
			WqlSchemaView view = new WqlSchemaView(catalogName, schemaName, dataTypes, inputWql, queryFields, queryParameters, fieldNameToReference, relatedFields);

			// SimplifyNames is forced to "false", apparently to keep the dotted column names (such
			// as "x.id" or "x.value") that WqlSchemaView builds.
			dmz.tH("TableName", tableName);
			dmz.tH("SimplifyNames", "false");

			dmy.tg((LP)view, dmz);
		}

		/// <summary>
		/// Collects the distinct non-null referenced names from the query fields, so a field used
		/// twice is requested once, then resolves them all in one reader pass.
		/// </summary>
		private xjF<string, FieldReference> GetReferenceFields() {
			HashSet<string> referenceFieldNames = new HashSet<string>();
			using (WMi<ARW.cO> fields = queryFields.T()) {
				while (fields.MoveNext()) {
					ARW.cO field = fields.Current;
					if (field.c == null) {
						continue;
					}

					referenceFieldNames.Add(field.c);
				}
			}

			xjF<string, FieldReference> fieldNameToReference = new DataSourceFieldReader().Read(dmy, dmz, GetBaseUrl(), dataSourceId, referenceFieldNames);
			return fieldNameToReference;
		}

		/// <summary>
		/// For each Reference field, fetches the related fields of the referenced data-source
		/// field, using the Id found earlier. It also adds "Multi-instance" placeholders with a
		/// null Id for every related alias that the query names but the lookup did not return.
		/// </summary>
		private xjF<string, xjF<string, FieldReference>> GetRelatedFields(xjF<string, FieldReference> fieldNameToReference) {
			xjF<string, xjF<string, FieldReference>> relatedFields = new xjF<string, xjF<string, FieldReference>>();

			using (WMi<ARW.cO> fields = queryFields.T()) {
				while (fields.MoveNext()) {
					ARW.cO field = fields.Current;
					if (field.T != ARW.cn.Reference) {
						continue;
					}

					if (relatedFields.ContainsKey(field.duq)) {
						continue;
					}

					if (!fieldNameToReference.ContainsKey(field.c)) {
						throw WiL.n("Failed when creating schema for the WQL query. {0}", new string[] { "Could not find fields related to [" + field.c + "]" });
					}

					// A reference name missing from the first map fails the whole schema creation,
					// because the related lookup needs its Id.
					string idFieldName = fieldNameToReference.Y(field.c).Id;

					xjF<string, FieldReference> references = new ReferenceFieldMappingReader().Read(dmy, dmz, GetBaseUrl(), dataSourceId, idFieldName);

					relatedFields.j(field.c, references);

					using (WMi<ARW.cF> relatedQueryFields = field.M.T()) {
						while (relatedQueryFields.MoveNext()) {
							ARW.cF relatedField = relatedQueryFields.Current;
							if (references.ContainsKey(relatedField.l)) {
								continue;
							}

							references.j(relatedField.l, new FieldReference(null, relatedField.l, "Multi-instance"));
						}
					}
				}
			}

			return relatedFields;
		}
	}

	/// <summary>
	/// Writes the schema for one WQL query. It emits the operation settings, a VIEW table and
	/// 1-based ordered columns: field columns first, then parameter prompt columns.
	/// </summary>
	sealed class WqlSchemaView : kQ {
		private string catalog;
		private string schema;
		private gs dataTypes;
		private string wql;

		private RCR<ARW.cO> queryFields;
		private RCR<ARW.cP> queryParameters;
		private xjF<string, FieldReference> fieldNameToReference;
		private xjF<string, xjF<string, FieldReference>> relatedFields;

		public WqlSchemaView(string catalogName, string schemaName, gs columnTypes, string wqlQuery, RCR<ARW.cO> fields, RCR<ARW.cP> parameters, xjF<string, FieldReference> references, xjF<string, xjF<string, FieldReference>> related) {
			catalog = catalogName;
			schema = schemaName;
			dataTypes = columnTypes;
			wql = wqlQuery;
			queryFields = fields;
			queryParameters = parameters;
			fieldNameToReference = references;
			relatedFields = related;
		}

		protected internal override void Ub(Wee xml) {
			xml.WF("  <api:set attr=\"operationName\" value=\"ExecuteWQLSchema\" />\r\n");
			// Backslashes are doubled after the sR.TK step, so "a\b" is written as "a\\b" inside
			// the value attribute.
			string escapedWql = sR.TK(this.wql).Replace("\\", "\\\\");
			xml.WF("  <api:set attr=\"wql\" value=\"").WF(escapedWql).WF("\" />\r\n");
		}

		/// <summary>
		/// Only the GET operation is emitted, and its verb is replaced by the fixed
		/// execute-operation name. Other operations produce nothing.
		/// </summary>
		protected internal override void vO(Wee xml, string operation, string sqlVerb, xWP table) {
			if (!operation.Equals("GET")) {
				return;
			}

			base.vO(xml, operation, "workdayadoExecuteOperation", table);
		}

		/// <summary>
		/// The view is declared with an empty column list. Its columns come only from Av.
		/// </summary>
		protected internal override xWP Ag(string catalogName, string schemaName, string tableName) {
			RCR<string> columnNames = new RCR<string>();
			xWP view = new xWP(catalogName, schemaName, tableName, "VIEW", null, "A custom view created with CreateWQLSchema", false, columnNames);
			return view;
		}

		/// <summary>
		/// Parameter columns are added after field columns. Because AddColumn numbers by the
		/// current count, the ordinals continue without a gap.
		/// </summary>
		protected internal override xxY[] Av(string catalogName, string schemaName, string tableName) {
			RCR<xxY> columns = new RCR<xxY>();

			GenerateColumnsForFields(columns);
			GenerateColumnsForParameters(columns);

			xxY[] result = columns.m();
			return result;
		}

		private void GenerateColumnsForFields(RCR<xxY> columns) {
			using (WMi<ARW.cO> fields = queryFields.T()) {
				while (fields.MoveNext()) {
					ARW.cO dataSourceField = fields.Current;
					// Every column's xpath starts at "/data/" plus the field's duq name.
					// ExecuteWqlScript uses these xpaths as the JSON paths to read.
					string xpath = "/data/" + dataSourceField.duq;

					// A field without a referenced name gets an empty type. Otherwise its type is
					// looked up in the map that GetReferenceFields filled.
					string wqlType = dataSourceField.c == null ? "" : fieldNameToReference.Y(dataSourceField.c).Type;

					switch (dataSourceField.T) {
						case ARW.cn.Field:
							AddColumnsForType(columns, dataSourceField.duq, wqlType, xpath);
							break;
						// Multi-instance references, including the placeholders for unresolved
						// names, produce columns from their own type. Other references produce one
						// column per related field, named "field.related" with the xpath
						// "/data/field/related".
						case ARW.cn.Reference:
							if (WeA.o(wqlType, "Multi-instance")) {
								AddColumnsForType(columns, dataSourceField.duq, wqlType, xpath);
							} else {
								using (WMi<ARW.cF> relatedQueryFields = dataSourceField.M.T()) {
									while (relatedQueryFields.MoveNext()) {
										ARW.cF fieldToReference = relatedQueryFields.Current;
										string relatedType = relatedFields.Y(dataSourceField.c).Y(fieldToReference.l).Type;

										AddColumnsForType(columns, dataSourceField.duq + "." + fieldToReference.R, relatedType, xpath + "/" + fieldToReference.R);
									}
								}
							}
							break;
						// COUNT aggregates are typed 12 with "numeric". Currency aggregates split
						// into ".value" (7) and ".currency" (16). Other aggregates are typed 8 and
						// keep the field type.
						case ARW.cn.Aggregate:
							if (sR.Rj(dataSourceField.g, "COUNT")) {
								AddColumn(columns, dataSourceField.duq, 12, "numeric", xpath);
							} else if (WeA.o(wqlType, "currency")) {
								AddColumn(columns, dataSourceField.duq + ".value", 7, wqlType, xpath + "/value");
								AddColumn(columns, dataSourceField.duq + ".currency", 16, wqlType, xpath + "/currency");
							} else {
								AddColumn(columns, dataSourceField.duq, 8, wqlType, xpath);
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Currency types split into value and currency sub-columns. Single and self-referencing
		/// instances split into ".id" and ".descriptor". Any other type is mapped through ARR.G and
		/// RFv.T, falling back to 16 when ARR.G returns null.
		/// </summary>
		private void AddColumnsForType(RCR<xxY> columns, string name, string type, string xpath) {
			if (WeA.o(type, "currency")) {
				AddColumn(columns, name + ".value", 7, type, xpath + "/value");
				AddColumn(columns, name + ".currency", 16, type, xpath + "/currency");
			} else if (WeA.o(type, "Self referencing instance") || WeA.o(type, "Single instance")) {
				AddColumn(columns, name + ".id", 16, type, xpath + "/id");
				AddColumn(columns, name + ".descriptor", 16, type, xpath + "/descriptor");
			} else {
				string simpleType = ARR.G(type);

				int dataType;
				if (simpleType == null) {
					dataType = 16; // The type is not a simple type, just return a string
				} else {
					dataType = RFv.T(simpleType);
				}
				AddColumn(columns, name, dataType, type, xpath);
			}
		}

		private void AddColumn(RCR<xxY> columns, string name, int type, string wqlType, string xpath) {
			WMN otherProperties = new WMN();
			otherProperties.k("other:xpath", xpath);
			otherProperties.k("other:wqltype", wqlType);

			// The ordinal is the column count plus one, so the first column is 1. The dataTypes
			// lookups fill the remaining type details from the numeric type alone.
			columns.Add(new xxY(columns.iU() + 1, catalog, schema, name, name, type, dataTypes.C(type), dataTypes.R(type), dataTypes.u(type), false, false, false, true, true, false, false, "A column discovered from the WQL query", null, otherProperties));
		}

		/// <summary>
		/// Each parameter becomes a "&lt;name&gt;_Prompt" column, so "startDate" becomes
		/// "startDate_Prompt". It carries other:internalname but no other:xpath. ExecuteWqlScript
		/// relies on that difference to tell prompts from data columns.
		/// </summary>
		private void GenerateColumnsForParameters(RCR<xxY> columns) {
			using (WMi<ARW.cP> parameters = queryParameters.T()) {
				while (parameters.MoveNext()) {
					ARW.cP inputParameter = parameters.Current;
					WMN otherProperties = new WMN();
					otherProperties.k("other:wqltype", inputParameter.dus);
					otherProperties.k("other:internalname", inputParameter.dur);

					int dataType = GetParameterDataType(inputParameter.dus);
					string columnName = inputParameter.dur + "_Prompt";
					
					columns.Add(new xxY(columns.iU() + 1, catalog, schema, columnName, columnName, dataType, dataTypes.C(dataType), dataTypes.R(dataType), dataTypes.u(dataType), false, false, false, true, true, false, false, "The value of the " + inputParameter.dur + " query parameter", null, otherProperties));
				}
			}
		}

		/// <summary>
		/// Maps the parameter's WQL type to a column type. Unmatched types fall back to 16, the
		/// same string type used for non-simple field types.
		/// </summary>
		private int GetParameterDataType(string wqlType) {
			if (WeA.o(wqlType, "Date")) {
				return 5;
			}
			if (WeA.o(wqlType, "Time")) {
				return 17;
			}
			if (WeA.o(wqlType, "DateTimeZone")) {
				return 6;
			}
			if (WeA.o(wqlType, "Boolean")) {
				return 3;
			}
			if (WeA.o(wqlType, "Numeric")) {
				return 8;
			}
			return 16;
		}
	}

	/// <summary>
	/// Pages through data sources, 100 per request, until one whose alias matches the name exactly
	/// is found or every row has been counted.
	/// </summary>
	sealed class DataSourceIdReader : FY {
		private int dataSourceNum;
		private int dataSourceTotal;

		private string dataSourceId;
		private string dataSourceAlias;
		private bool shouldStop() {
			return !sR.TV(dataSourceId);
		}

		/// <summary>
		/// For example, with 250 data sources and no match, requests go out with no offset, then
		/// offsets 100 and 200. The loop stops when the count reaches 250. If the first page has no
		/// rows, the total stays -1 and the loop stops after one request.
		/// </summary>
		public string Read(WWY request, WFQ options, string basePath, string aliasName) {
			dataSourceAlias = aliasName;
			dataSourceNum = 0;
			dataSourceTotal = -1;

			while (true) {
				RCR<string> outputPaths = new RCR<string>();
				outputPaths.Add("/data");
				
				WMN fields = new WMN();
				fields.k("/total", "@total");
				fields.k("/data/id", "ID");
				fields.k("/data/alias", "alias");

				// The alias is passed through sR.TT before going into the query string.
				string url = basePath + "/dataSources?alias=" + sR.TT(aliasName) + "&limit=100";

				if (dataSourceNum > 0) {
					url = url + "&offset=" + dataSourceNum;
				}

				options.tH("URL", url);

				JsonRequestHandler handler = new JsonRequestHandler(request, options, this);
				handler.Configure(outputPaths, fields, 1);

				try {
					handler.Execute();
				} catch (Exception ex) {
					throw WiL.V(ex);
				}

				// Loops only while nothing is found and fewer rows have been counted than the
				// reported total.
				if (!(!shouldStop() && dataSourceNum < dataSourceTotal)) {
					break;
				}
			}

			if (sR.TV(dataSourceId)) {
				throw WiL.n("Failed when creating schema for the WQL query. {0}", new string[] { "Could not find data source named [" + aliasName + "]" });
			}

			request.Xy().WU("*");
			string result = dataSourceId;
			return result;
		}

		/// <summary>
		/// Row callback from JsonRequestHandler. It reads the total once, records the ID of the
		/// matching alias, and counts rows so Read knows the next offset.
		/// </summary>
		public void vX(WWY row) {
			WFQ values = row.Xy();
			ARx.o(values);
			
			// Once an ID is recorded, later rows are ignored and not counted. Read's loop then
			// ends on its found check.
			if (shouldStop()) {
                return;
            }
			
			if (dataSourceTotal == -1) {
				dataSourceTotal = sR.Rm(values.Wy("@total"), -1);
			}

			if (dataSourceAlias.Equals(values.Wy("alias"))) {
				dataSourceId = values.Wy("ID");
			}

			dataSourceNum++;
		}
	}

	/// <summary>
	/// Pages through a data source's fields, 100 at a time, to find the id and type of each wanted
	/// alias. It stops early once all of them are found.
	/// </summary>
	sealed class DataSourceFieldReader : FY {
		private int dataSourceFieldNum;
		private int dataSourceFieldTotal;
		private HashSet<string> referenceFieldNamesToMap;
		private xjF<string, FieldReference> fieldNameToReference;

		private bool allFieldsMapped() {
			return referenceFieldNamesToMap.Count == 0;
		}

		/// <summary>
		/// The passed set is consumed: each matched alias is removed from it. Whatever remains
		/// after paging becomes a "Multi-instance" placeholder with a null id, so every requested
		/// name ends up in the returned map.
		/// </summary>
		public xjF<string, FieldReference> Read(WWY request, WFQ options, string basePath, string dataSourceId, HashSet<string> fields) {
			referenceFieldNamesToMap = fields;
			fieldNameToReference = new xjF<string, FieldReference>();

			dataSourceFieldNum = 0;
			dataSourceFieldTotal = -1;

            while (true) {
				RCR<string> outputPaths = new RCR<string>();
				outputPaths.Add("/data");

				WMN fieldPaths = new WMN();
				fieldPaths.k("/total", "@total");
				fieldPaths.k("/data/id", "ID");
				fieldPaths.k("/data/alias", "alias");
				fieldPaths.k("/data/type", "type");

				string url = basePath + "/dataSources/" + sR.TT(dataSourceId) + "/fields?limit=100";

				if (dataSourceFieldNum > 0) {
					url = url + "&offset=" + dataSourceFieldNum;
				}

				options.tH("URL", url);

				JsonRequestHandler handler = new JsonRequestHandler(request, options, this);
				handler.Configure(outputPaths, fieldPaths, 1);

				try {
					handler.Execute();
				} catch (Exception ex) {
					throw WiL.V(ex);
				}

				// Stops when nothing is left to map or the counted rows reach the total read from
				// the first row. A total of -1 ends the loop after the first page.
				if (!(!allFieldsMapped() && dataSourceFieldNum < dataSourceFieldTotal)) {
					break;
				}
			}

			foreach (string referenceFieldName in referenceFieldNamesToMap) {
				fieldNameToReference.j(referenceFieldName, new FieldReference(null, referenceFieldName, "Multi-instance"));
			}

			request.Xy().WU("*");
			xjF<string, FieldReference> result = fieldNameToReference;
			return result;
		}

		/// <summary>
		/// Only aliases still in the set are stored, so a duplicate alias later in the listing
		/// cannot overwrite the first match.
		/// </summary>
		public void vX(WWY row) {
			WFQ values = row.Xy();
			ARx.o(values);
			
			if (allFieldsMapped()) {
				return;
			}
			
			if (dataSourceFieldTotal == -1) {
				dataSourceFieldTotal = sR.Rm(values.Wy("@total"), -1);
			}

			string id = values.Wy("ID");
			string alias = values.Wy("alias");
			string type = values.Wy("type");
			if (referenceFieldNamesToMap.Contains(alias)) {
				referenceFieldNamesToMap.Remove(alias);
				fieldNameToReference.j(alias, new FieldReference(id, alias, type));
			}
			dataSourceFieldNum++;
		}
	}

	/// <summary>
	/// Fetches the related fields of one data-source field in a single unpaged request and maps
	/// each related alias to its id and type.
	/// </summary>
	sealed class ReferenceFieldMappingReader : FY {
		private xjF<string, FieldReference> relatedFields;

		/// <summary>
		/// The map is recreated on every call, so a reused reader never mixes results from
		/// different fields. Within one response, a repeated alias is passed to j again.
		/// </summary>
		public xjF<string, FieldReference> Read(WWY request, WFQ options, string basePath, string dataSourceId, string fieldName) {
			relatedFields = new xjF<string, FieldReference>();

			RCR<string> outputPaths = new RCR<string>();
			outputPaths.Add("/relatedFields");

			WMN fieldPaths = new WMN();
			fieldPaths.k("/relatedFields/id", "ID");
			fieldPaths.k("/relatedFields/alias", "alias");
			fieldPaths.k("/relatedFields/type", "type");

			string url = basePath + "/dataSources/" + sR.TT(dataSourceId) + "/fields/" + sR.TT(fieldName);

			options.tH("URL", url);

			JsonRequestHandler handler = new JsonRequestHandler(request, options, this);
			handler.Configure(outputPaths, fieldPaths, 1);

			try {
				handler.Execute();
			} catch (Exception ex) {
				throw WiL.V(ex);
			}

			request.Xy().WU("*");
			xjF<string, FieldReference> result = relatedFields;
			return result;
		}

		public void vX(WWY row) {
			WFQ values = row.Xy();
			ARx.o(values);
			
			string id = values.Wy("ID");
			string alias = values.Wy("alias");
			string type = values.Wy("type");
			relatedFields.j(alias, new FieldReference(id, alias, type));
		}
	}

	/// <summary>
	/// Immutable record of a field's id, alias and type. The id is null for the "Multi-instance"
	/// placeholders created when a lookup fails.
	/// </summary>
	sealed class FieldReference {
		public readonly string Id;
		public readonly string Alias;
		public readonly string Type;

		public FieldReference(string id, string alias, string type) {
			Id = id;
			Alias = alias;
			Type = type;
		}
	}
	
	/// <summary>
	/// Sends one authenticated JSON request and feeds the response to a parser that calls vX for
	/// each row. SetRowValues must come before Configure, because Configure decides whether rows go
	/// straight to the observer or through this class to get extra values.
	/// </summary>
	class JsonRequestHandler : xH, xg, FY {
		private WWY scriptRequest;

		private WFQ options;

		private FY observer;

		private RCR<string> rowValues;

		private FO parser;

		public Exception Error;

		/// <summary>
		/// Set by the status callback d for status codes of 400 or above. After that, response
		/// chunks are buffered but no longer streamed to the parser.
		/// </summary>
		private bool hasErrorStatus = false;
		
		public bool SuppressErrors = false;

		/// <summary>
		/// Holds about the first 8 KB of the response, so a failed request can still parse the
		/// error body that was received.
		/// </summary>
		private CY responseBuffer = new CY();

		public JsonRequestHandler(WWY request, WFQ requestOptions, FY rowObserver) {
			scriptRequest = request;
			options = requestOptions;
			observer = rowObserver;
		}

		/// <summary>
		/// Null or empty lists are stored as null, which makes Configure route rows straight to the
		/// observer.
		/// </summary>
		public void SetRowValues(RCR<string> values) {
			bool hasValues = values != null && values.iU() != 0;

			if (!hasValues) {
				rowValues = null;
			} else {
				rowValues = values;
			}
		}

		/// <summary>
		/// Modes 2 and 3 use the Fj parser, and every other mode uses FO. The readers pass 1 and
		/// ExecuteWqlScript passes 3. The error paths are added to whatever field map is supplied,
		/// and a new map is made when it is null.
		/// </summary>
		public void Configure(RCR<string> outputPaths, WMN fields, int mode) {
			bool useDefaultParser = (mode != 2) && !(mode == 3);
			
			if (!useDefaultParser) {
				parser = new Fj(scriptRequest);
				((Fj)parser).R(true);
				((Fj)parser).Y(false);
				parser.Y(!(mode == 2));
				parser.o(!(mode == 3));
			} else {
				parser = new FO(scriptRequest);
				parser.Y(false);
			}

			parser.s(rowValues == null ? observer : this);
			parser.vH(outputPaths);

			if (fields == null) {
				fields = new WMN();
			}

			fields.k("/errors/error", "@errors.error");
			fields.k("/errors", "@error");
			fields.k("/code", "@code");
			parser.vS(fields);
		}

		/// <summary>
		/// Requires a bearer token in the options and reads the URL from the options. It posts
		/// PostData when present and otherwise sends a request with no body. Errors from the
		/// transfer or from parsing chunks are raised after the connection is closed.
		/// </summary>
		public void Execute() {
			string token = options.Wy("token");

			if (sR.TV(token)) {
				throw WiL.n("AuthScheme=OAuth but no OAuth credentials found. Please set InitiateOAuth=GETANDREFRESH or provide an OAuthAccessToken.", new string[0]);
			}
			
			string url = options.Wy("URL");
			string postData = options.Wy("PostData");

			WL webRequest = new WL(options, Hk.kx(scriptRequest));
			webRequest.eQ(Hk.kx(scriptRequest));
			webRequest.kI("application/json; charset=utf-8");
			webRequest.B("Bearer " + token);
			webRequest.yO(url);

			WF request = new WF(webRequest);
			request.k((xH)this);

			try {
				if (sR.TV(postData)) {
					request.o();
				} else {
					request.w(postData);
					request.G();
				}
			} catch (Exception ex) {
				// On failure, the buffered text is parsed under "/json" so error fields in the
				// body can still reach the parser, before the exception is recorded.
				string reply = responseBuffer.P();

				this.parser.f(reply, "/json");

				// SuppressErrors keeps transfer exceptions from being rethrown. An Error set while
				// parsing chunks is still thrown.
				if (!SuppressErrors) {
					Error = ex;
				}
			} finally {
				request.s();
			}

			if (Error != null) {
				throw Error;
			}

			// The parser is finished only when no error was recorded.
			parser.P();
			parser.o();
		}

		/// <summary>
		/// Adds each (column, value) pair from rowValues to the row before passing it on. For
		/// ["a_Prompt", "x"], column a_Prompt gets "x". This is how prompt values appear in every
		/// result row.
		/// </summary>
		public void vX(WWY row) {
			int index = 0;

			while (index < rowValues.iU()) {
				string columnName = rowValues.tX(index);
				string value = rowValues.tX(index + 1);

				row.tN(columnName, value);
				index += 2;
			}

			observer.vX(row);
		}

		/// <summary>
		/// The header name is compared without regard to case, and the content type is handed to
		/// the parser.
		/// </summary>
		public void vA(string name, string value) {
			if ("content-type".ToLower().Equals(name.ToLower())) {
				parser.e(value);
			}
		}

		public void d(string statusLine, int statusCode, string description) {
			if (statusCode >= 400) {
				hasErrorStatus = true;
			}
		}

		/// <summary>
		/// Only chunks with type 1 are handled. The size check happens before appending, so the
		/// buffer can pass 8 KB by up to one chunk. Parser failures of type Mu are stored in Error
		/// for Execute to throw.
		/// </summary>
		public void y(int mimeType, long contentLength, int length, byte[] data) {
			if (mimeType != 1) {
				return;
			}
			
			try {
				if (responseBuffer.V() < 8 * 1024) {
					responseBuffer.P(data);
				}

				if (!hasErrorStatus) {
					parser.Q(responseBuffer.P());
				}
			} catch (Mu ex) {
				Error = ex;
			}
		}

		public void vN(int code, string text) {}

		public void E(string name, int code, string text) {}

		public void vv(int code, string text) {}
		
		public void S(int code) {}

		public void vg(int code, string text) {}

		public void l(string name, int code, string text) {}

		public void vy(string text, bool[] result) {}

		public void g(string first, string second, string third, string fourth, string fifth, bool flag) {}

		public void y(byte[] buffer, string first, string second, string third, bool[] result) {}

		public void z(string text) {}

		public void vN(int code) {}
	} 

	/// <summary>
	/// Runs a stored WQL query. It fills prompt parameters from equality filters, posts the query
	/// for one page, passes each row on, and on the first page queues the offsets of the remaining
	/// pages.
	/// </summary>
	class ExecuteWqlScript : WorkdayScriptBase, LP, FY {

		private int _totalRows;

		private int _rowsRead;
		
		public string Uy() {
			string lol = "";
			return lol;
		}

		/// <summary>
		/// The table is looked up in the "WQL" schema under the source name, so its columns carry
		/// the other:xpath and other:internalname values written by WqlSchemaView.
		/// </summary>
		public void Ug(WWY request) {
			XW(request);

			string sourceName = base.Y.o().T();
			iF table = Hk.h(request, base.o.yz(), "WQL", sourceName);
			string wql = request.dd("wql");

			xjF<string, ARW.cP> queryParameters = GetQueryParameters(table);
			xjF<string, string> parameterValues = GetParameterValues(table, base.Y.o().ci());

			// Only the counts are compared. A filter combined with OR contributes no values, which
			// then fails this check.
			if (queryParameters.V() != parameterValues.V()) {
				throw WiL.n("Custom WQL queries must provide values for all parameters, but some were missing.", new string[0]);
			}

			wql = new ARF(wql).k(queryParameters, parameterValues);

			// PageSize defaults to 10000 and any value outside 1..10000 is reset to 10000, so 0 or
			// 20000 both become 10000.
			int pageSize = sR.Rm(dmz.Wy("PageSize"), 10000);
			if (pageSize < 1 || pageSize > 10000) {
				pageSize = 10000;
			}

			// rows@next holds the offset of a queued page. When it is empty, this is the first
			// page and no offset is added. Otherwise the URL becomes
			// ".../data?limit=500&offset=1000".
			string nextPage = request.dd("rows@next");

			string url = GetBaseUrl() + "/data?limit=" + pageSize;

			if (!sR.TV(nextPage)) {
				url = url + "&offset=" + nextPage;
			}

			RCR<string> fieldsRequired = new RCR<string>();
			fieldsRequired.Add("/data");

			WMN inputFields = GetColumnPaths(table);
			inputFields.k("/total", "@total");

			_rowsRead = 0;
			_totalRows = -1;

			dmz.tH("PostData", AYz.e(wql));
			dmz.tH("URL", url);

			JsonRequestHandler handler = new JsonRequestHandler(request, dmz, this);
			// Prompt values are set before Configure so that every row passes through the handler
			// and receives its "_Prompt" values. Mode 3 selects the alternate parser.
			handler.SetRowValues(GetPromptValues(table, parameterValues));
			handler.Configure(fieldsRequired, inputFields, 3);

			try {
				handler.Execute();
			} catch (Exception ex) {
				throw WiL.V(ex);
			}

			// Only the first page queues the others. Queued pages arrive with rows@next set, so
			// they never queue again.
			if (sR.TV(nextPage)) {
				AddPageOffsets(pageSize);
			}
		}

		/// <summary>
		/// Maps each column's xpath to its lower-cased column name. Prompt columns have no xpath
		/// and are left out.
		/// </summary>
		private WMN GetColumnPaths(iF table) {
			WMN paths = new WMN();

			using (WMi<xxY> columns = table.Q().T()) {
				while (columns.MoveNext()) {
					xxY field = columns.Current;

					// Ignore columns without the xpath other
					string xpath = field.KO("other:xpath");

					if (sR.TV(xpath)) {
						continue;
					}

					paths.k(xpath, field.C().ToLower());
				}
			}
			return paths;
		}

		/// <summary>
		/// Builds a flat list of alternating names and values, such as [name1, value1, name2,
		/// value2], in the order the handler's vX expects.
		/// </summary>
		private RCR<string> GetPromptValues(iF table, xjF<string, string> parameterValues) {
			RCR<string> promptValues = new RCR<string>();

			using (WMi<xxY> columns = table.Q().T()) {
				while (columns.MoveNext()) {
					xxY column = columns.Current;

					// Ignore columns without an internal name
					string name = column.KO("other:internalname");

					if (sR.TV(name)) {
						continue;
					}

					promptValues.Add(column.C());
					promptValues.Add(parameterValues.Y(name));
				}
			}

			return promptValues;
		}

		/// <summary>
		/// Columns with an xpath are result fields and are skipped. The rest are prompt columns,
		/// rebuilt as parameter definitions keyed by their internal name.
		/// </summary>
		private xjF<string, ARW.cP> GetQueryParameters(iF table) {
			xjF<string, ARW.cP> parameters = new xjF<string, ARW.cP>();

			for (int i = 0; i < table.P(); i++) {
				xxY column = table.x(i);
				string xpath = column.KO("other:xpath");

				if (!sR.TV(xpath)) {
					continue;
				}

				string name = column.KO("other:internalname");
				string wqlType = column.KO("other:wqltype");

				ARW.cP value = new ARW.cP(name, wqlType);

				parameters.j(name, value);
			}

			return parameters;
		}

		private xjF<string, string> GetParameterValues(iF table, Riv criteria) {
			xjF<string, string> values = new xjF<string, string>();

			CollectParameterValues(values, table, criteria);

			xjF<string, string> result = values;
			return result;
		}

		/// <summary>
		/// Queues offsets starting after the rows already read, one step of pageSize at a time.
		/// With pageSize 100, 100 rows read and a total of 350, it queues 100, 200 and 300. A total
		/// still at -1 queues nothing.
		/// </summary>
		private void AddPageOffsets(int pageSize) {
			RxH pageProvider = (RxH)dmy.dH("pageprovider");

			int offset = this._rowsRead;

			while (offset < this._totalRows) {
				pageProvider.gl(offset + "");

				offset += pageSize;
			}
		}

		/// <summary>
		/// Walks the filter tree and collects one value per prompt. An OR node stops the walk under
		/// it. Any other binary condition has both sides visited.
		/// </summary>
		private void CollectParameterValues(xjF<string, string> values, iF table, RLN criteria) {
			if (criteria is RiP) {
				RiP condition = (RiP)criteria;

				if (condition.k() == RkB.Or) {
					return;
				}

				CollectParameterValues(values, table, condition.I());
				CollectParameterValues(values, table, condition.x());
			} else if (criteria is Rij) {
				Rij predicate = (Rij)criteria;

				kj column = new kj();
				kj value = new kj();
				RNN comparison = predicate.k();

				Hk.k(predicate, column, value, table, comparison, null);

				// Prompts accept only equality, because each one becomes a single substituted
				// value.
				if (comparison != RNN.Equal) {
					throw WiL.n("Prompt [{0}] does not support the {1} operator.", new string[] { column.h.C(), Rij.e(comparison) });
				}

				string internalName = column.h.KO("other:internalname");

				// A second value for the same prompt is rejected rather than overwritten.
				if (values.ContainsKey(internalName)) {
					throw WiL.n("Prompt [{0}] has already been given a value in this query.", new string[] { column.h.C() });
				}

				values.j(internalName, value.M);
			}
		}

		/// <summary>
		/// Reads the total from the first row, then counts every row. AddPageOffsets uses both
		/// values after the request finishes.
		/// </summary>
		public void vX(WWY row) {
			WFQ values = row.Xy();
			ARx.o(values);

			if (_totalRows == -1) {
				_totalRows = sR.Rm(values.Wy("@total"), -1);
			}

			_rowsRead++;

			row.XU();
		}
	}
}
