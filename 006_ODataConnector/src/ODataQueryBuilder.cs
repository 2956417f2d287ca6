/*
 * Builds the pieces of OData requests and reader output around a shared ReaderContext host: column
 * descriptions from entity metadata, key URLs of the form table(name=value), row values, and JSON
 * or Atom XML entity payloads. Initialize must run first, since Host and Query stay null until it
 * sets them and the metadata, key and row methods read them. BuildColumns reads only the first
 * element of Entries, while ProcessEntries walks all of them. UsedColumnNames is shared by
 * BuildColumns, ProcessEntries and WriteColumn to keep emitted column names unique without regard
 * to letter case. ApplyEntryValues sorts a row's values into simple and complex columns, which
 * BuildJsonEntityWithId and BuildXmlEntityWithId then serialize, each property through
 * FormatJsonProperty or FormatXmlProperty.
 */
using System;

namespace ODataConnector {
	internal class ODataQueryBuilder {
		/// <summary>
		/// Sets Host and Query, then lets DelimitedListParser.QB and
		/// ConnectionSettings.ApplyConnectionSettings work on Query, so the tenant step below sees
		/// whatever they leave there. BaseUrl comes from the "url" entry of the host's
		/// "_connection" record. The tenant is folded into the "customqueryoptions" entry of Query
		/// rather than kept as a separate option.
		/// </summary>
		protected internal void Initialize (ReaderContext host) {
			Host = host;
			Query = host.Vr ();
			DelimitedListParser.QB (host.VA (), Query, false);
			ConnectionSettings.ApplyConnectionSettings (host, Query);
			ServiceHost service = (ServiceHost)Host.rh ("language.service");
			EntityRecord connection = service.VN ("_connection");
			BaseUrl = connection.re ("url");
			// A slash is added when the URL's last "/" is not its final character, so "svc/api"
			// becomes "svc/api/" and later code can append a table name directly, as
			// BuildKeyFilter does with BaseUrl plus TableName.
			if (BaseUrl.LastIndexOf ("/") != BaseUrl.Length - 1) {
				BaseUrl += "/";
			}
			// When yA returns false for the tenant value, it is appended to any existing options:
			// options "a=1" with tenant "t1" give "a=1&tenant=t1", and with no existing options
			// the result is "tenant=t1".
			if (!DelimitedListParser.yA (Query.re ("tenant"))) {
				if (!DelimitedListParser.yA (Query.re ("customqueryoptions"))) {
					Query.Ao ("customqueryoptions", Query.re ("customqueryoptions") + "&tenant=" + Query.re ("tenant"));
				} else {
					Query.Ao ("customqueryoptions", "tenant=" + Query.re ("tenant"));
				}
			}
		}

		/// <summary>
		/// Runs an EntitySchemaQuery through Host.uD for the table named in the "_query" record and
		/// copies the first result's detected_odata_version into Query's "odataversion". The
		/// caller's request is borrowed for this call: its "query:table" and "connectionobject"
		/// entries are swapped for the query table and the connection object from
		/// ConnectionSettings, then put back. With no results, or when yA returns true for the
		/// detected version, Query is left as it was.
		/// </summary>
		protected internal void DetectODataVersion (EntityRecord request) {
			ServiceHost service = (ServiceHost)Host.rh ("language.service");
			EntityRecord queryInfo = service.VN ("_query");
			string savedTable = request.re ("query:table");
			string savedConnectionObject = request.re ("connectionobject");
			request.Ao ("query:table", queryInfo.re ("table"));
			request.Ao ("connectionobject", ConnectionSettings.GetConnectionObject (Host));
			// Entries is emptied before the query; BuildColumns later reads only index 0 of this
			// list.
			Entries.Clear ();
			EntityRecord[] results = Host.uD (new EntitySchemaQuery (), request);
			if (results.Length > 0) {
				if (!DelimitedListParser.yA (results[0].re ("detected_odata_version"))) {
					Query.Ao ("odataversion", results[0].re ("detected_odata_version"));
				}
			}
			// Putting the saved values back lets the caller keep using the request with its own
			// table and connection object after the detection query.
			request.Ao ("query:table", savedTable);
			request.Ao ("connectionobject", savedConnectionObject);
		}

		/// <summary>
		/// Emits one column description per output column through Host: each is a run of Host.uT
		/// name/value pairs closed by Host.Ve. The order is Id (when useidurl is on), Etag (when
		/// useetags is on), one column per property with an Edm type, then pseudo columns, all from
		/// the first element of Entries. Every column carries the same navigation lists, entity
		/// name, schema namespace and chosen OData version. Emitted names go into UsedColumnNames
		/// in lower case; pseudo columns are checked against it but not added. An empty Entries
		/// emits nothing.
		/// </summary>
		public void BuildColumns () {
			ServiceHost service = (ServiceHost)Host.rh ("language.service");
			EntityRecord connection = service.VN ("_connection");
			string columnSize = connection.re ("columnsize");
			string defaultColumnSize = connection.re ("defaultcolumnsize");
			// Missing settings default here: useidurl to true and useetags to false;
			// BuildEntityKey, BuildKeyFilter and ProcessEntries use the same true default for
			// useidurl.
			bool useIdUrl = DelimitedListParser.z (connection.re ("useidurl"), true);
			bool useEtags = DelimitedListParser.z (connection.re ("useetags"), false);
			if (Entries.I () > 0) {
				// Using only the first response
				DataRow row = (DataRow)Entries.k (0);

				/* Navigation Information */
				string navTables = "";
				// The three navigation loops join each field's values with commas, and the index
				// handed to q starts at 1; entity sets Orders and Items would give "Orders,Items".
				for (int i = 0; i < row.a ("navigationproperty_entityset"); i++) {
					if (navTables.Length > 0) {
						navTables += ",";
					}
					navTables += row.q ("navigationproperty_entityset", i + 1);
				}
				string navTargets = "";
				for (int i = 0; i < row.a ("navigationproperty_name"); i++) {
					if (navTargets.Length > 0) {
						navTargets += ",";
					}
					navTargets += row.q ("navigationproperty_name", i + 1);
				}
				string navIsCollection = "";
				for (int i = 0; i < row.a ("navigationproperty_iscollection"); i++) {
					if (navIsCollection.Length > 0) {
						navIsCollection += ",";
					}
					navIsCollection += row.q ("navigationproperty_iscollection", i + 1);
				}

				string constraintKey = "navigationproperty_constraintproperties";
				string referencedKey = "navigationproperty_constraintreferencedproperties";
				if (row.a ("association_constraintreferencedproperties") > 0) {
					// OData 2 uses different names
					constraintKey = "association_constraintproperties";
					referencedKey = "association_constraintreferencedproperties";
				}

				// Maps each constraint property name to its referenced property, pairing element j
				// of one Wn result with element j of the other. Slots where yA returns true for
				// either side are skipped. Each property column later gets its mapped value as
				// "references".
				NameValueList references = new NameValueList ();
				for (int i = 0; i < row.a (constraintKey); i++) {
					if (!DelimitedListParser.yA (row.q (constraintKey, i + 1)) && !DelimitedListParser.yA (row.q (referencedKey, i + 1))) {
						string[] constraintProperties = DelimitedListParser.Wn (row.q (constraintKey, i + 1), ",");
						string[] referencedProperties = DelimitedListParser.Wn (row.q (referencedKey, i + 1), ",");
						// Lists of unequal length cannot be paired by position, so mismatched
						// ReferentialConstraint metadata stops the whole column build with an
						// error.
						if (constraintProperties.Length != referencedProperties.Length) {
							throw ErrorFactory.J ("ADO Core", "An error occurred while reading the metadata. There is a mismatch in the number of ReferentialConstraint properties for the table.");
						}
						for (int j = 0; j < referencedProperties.Length; j++) {
							references.O (constraintProperties[j], referencedProperties[j]);
						}
					}
				}

				// The row's odataversion value (via P) is kept when yA returns true for the
				// connection setting or the setting equals AUTO in any letter case, so "auto"
				// counts; any other connection value, such as "4.0", overrides what the metadata
				// reported.
				string odataVersion = row.P ("odataversion");
				if (DelimitedListParser.yA (connection.re ("odataversion")) || connection.re ("odataversion").ToUpper ().Equals ("AUTO")) {
					// keep it.
				} else {
					odataVersion = connection.re ("odataversion");
				}

				// With useidurl on, a read-only Id column is the key; the property loop then sets
				// IsKey false on every real property while keeping its metadata key flag in
				// other:internalkey. Recording "id" makes the uniqueness check rename a property
				// called Id to Id2.
				if (useIdUrl) {
					// Add the "id" back
					Host.uT ("other:int_ColumnName", "MelmeTro.Id");
					Host.uT ("ColumnName", "Id");
					Host.uT ("IsKey", "true");
					Host.uT ("other:internalkey", "false");
					Host.uT ("SystemDataType", "string");
					Host.uT ("IsReadOnly", "true");
					Host.uT ("Description", "The Id of the row.");
					Host.uT ("other:DataSourceDataType", "Edm.String");
					Host.uT ("EntityName", row.P ("entityname"));
					Host.uT ("SchemaNamespace", row.P ("schemanamespace"));
					Host.uT ("navtables", navTables);
					Host.uT ("navtargets", navTargets);
					Host.uT ("naviscollection", navIsCollection);
					Host.uT ("values", "");
					Host.uT ("detected_odata_version", odataVersion);
					Host.Ve ();

					UsedColumnNames.Add ("id");
				}

				// Recording "etag" makes a property named Etag come out as Etag2.
				if (useEtags) {
					// Add the "etag" back
					Host.uT ("other:int_ColumnName", "MelmeTro.Etag");
					Host.uT ("ColumnName", "Etag");
					Host.uT ("IsKey", "false");
					Host.uT ("other:internalkey", "false");
					Host.uT ("SystemDataType", "string");
					Host.uT ("IsReadOnly", "true");
					Host.uT ("Description", "The Etag of the Entity.");
					Host.uT ("other:DataSourceDataType", "Edm.String");
					Host.uT ("EntityName", row.P ("entityname"));
					Host.uT ("SchemaNamespace", row.P ("schemanamespace"));
					Host.uT ("navtables", navTables);
					Host.uT ("navtargets", navTargets);
					Host.uT ("naviscollection", navIsCollection);
					Host.uT ("values", "");
					Host.uT ("detected_odata_version", odataVersion);
					Host.Ve ();

					UsedColumnNames.Add ("etag");
				}

				/* Columns Information */
				for (int i = 1; i < row.a ("property_name") + 1; i++) {
					// property_name mapping to column_name
					string columnName = row.q ("property_name", i);
					/* Some Dynamic systems allow for periods in the columns. */
					columnName = DelimitedListParser.C (columnName, ".", "_");
					// Uniqueness is checked in lower case but the original case is kept: with
					// "name" and "name2" used, a property "Name" becomes "Name3". The chosen name
					// is recorded only after the type check below, so a skipped property reserves
					// no name.
					if (UsedColumnNames.Contains (columnName.ToLower ())) {
						// make sure column names are unique
						for (int suffix = 2; true; suffix++) {
							if (!UsedColumnNames.Contains (columnName.ToLower () + suffix)) {
								columnName = columnName + suffix;
								break;
							}
						}
					}
					string propertyType = row.q ("property_type", i);
					/* property types mappingp to systemdatatype */
					string systemType = "";
					// A type without a leading "Edm." is kept only when ".Edm." appears inside it;
					// otherwise the property gets no column at all. For kept types, StringHelper.n
					// is given the position just past the period before "Edm.".
					if (!propertyType.StartsWith ("Edm.")) {
						if (!propertyType.Contains (".Edm.")) {
							continue;
						}
						propertyType = StringHelper.n (propertyType, propertyType.IndexOf (".Edm.") + 1, propertyType.Length);
					}
					// Anything not listed here, such as Edm.Guid or Edm.Binary, falls through to
					// "string".
					if (propertyType.Equals ("Edm.Boolean")) {
						systemType = "boolean";
					} else if (propertyType.Equals ("Edm.DateTime") || propertyType.Equals ("Edm.DateTimeOffset")) {
						systemType = "datetime";
					} else if (propertyType.Equals ("Edm.Time") || propertyType.Equals ("Edm.TimeOfDay")) {
						systemType = "time";
					} else if (propertyType.Equals ("Edm.Double") || propertyType.Equals ("Edm.Single")) {
						systemType = "double";
					} else if (propertyType.Equals ("Edm.Decimal")) {
						systemType = "decimal";
					} else if (propertyType.Equals ("Edm.Byte") || propertyType.Equals ("Edm.SByte") || propertyType.Equals ("Edm.Int16") || propertyType.Equals ("Edm.Int32")) {
						systemType = "int";
					} else if (propertyType.Equals ("Edm.Int64")) {
						systemType = "long";
					} else {
						systemType = "string";
					}
					// other:int_ColumnName keeps the raw property name while ColumnName holds the
					// possibly renamed one; BuildKeyFilter reads other:int_ColumnName first when
					// building key filters.
					Host.uT ("other:int_ColumnName", row.q ("property_name", i));
					Host.uT ("ColumnName", columnName);
					UsedColumnNames.Add (columnName.ToLower ());
					Host.uT ("other:DataSourceDataType", row.q ("property_type", i));
					Host.uT ("SystemDataType", systemType);
					if (useIdUrl) {
						Host.uT ("IsKey", "false");
					} else {
						Host.uT ("IsKey", row.q ("property_iskey", i));
					}
					// other:internalkey carries the metadata key flag on every property column,
					// whether or not IsKey was forced false above; BuildKeyFilter reads it to pick
					// key columns.
					Host.uT ("other:internalkey", row.q ("property_iskey", i));
					Host.uT ("IsReadOnly", "false");
					Host.uT ("Description", "This field is dynamic and maps to the OData column with the same name.");
					Host.uT ("Required", row.q ("property_required", i));
					Host.uT ("EntityName", row.P ("entityname"));
					Host.uT ("SchemaNamespace", row.P ("schemanamespace"));
					Host.uT ("other:iscollection", row.q ("property_iscollection", i));
					Host.uT ("values", row.q ("property_members", i));
					Host.uT ("navtables", navTables);
					Host.uT ("navtargets", navTargets);
					Host.uT ("naviscollection", navIsCollection);
					Host.uT ("detected_odata_version", odataVersion);
					if (references.ContainsKey (row.q ("property_name", i))) {
						Host.uT ("references", (string)references.C (row.q ("property_name", i)));
					}

					// ColumnSize is chosen in priority order: the connection's columnsize, the
					// property's maxlength when yA is false and yB is true for it, the
					// connection's defaultcolumnsize, then 60 for Edm.Time or Edm.TimeOfDay;
					// otherwise no ColumnSize is set. Host.Ve still closes the column after this
					// chain for every property that reached it.
					if (columnSize != null && !columnSize.Equals ("")) {
						Host.uT ("ColumnSize", columnSize ?? "");
					} else if (!DelimitedListParser.yA (row.q ("property_maxlength", i)) && DelimitedListParser.yB (row.q ("property_maxlength", i))) {
						Host.uT ("ColumnSize", row.q ("property_maxlength", i));
					} else if (defaultColumnSize != null && !defaultColumnSize.Equals ("")) {
						Host.uT ("ColumnSize", defaultColumnSize ?? "");
					} else if (propertyType.Equals ("Edm.Time") || propertyType.Equals ("Edm.TimeOfDay")) {
						Host.uT ("ColumnSize", "60");
					} Host.Ve ();
				}

				/* Now add the query pseudo columns */
				if (!DelimitedListParser.yA (connection.re ("pseudocolumns"))) {
					// The value "*=*" adds four fixed pseudo columns, Filter, DirectURL,
					// HTTPMethod and URLType, each skipped when a column already used that name in
					// any case. Any other value is split by Wn on "," and each entry becomes its
					// own pseudo column. Every pseudo column is a read-only string whose internal
					// name carries the "MelmeTro." prefix.
					if (connection.re ("pseudocolumns").Equals ("*=*")) {
						if (!UsedColumnNames.Contains ("filter")) {
							Host.uT ("other:int_ColumnName", "MelmeTro.Filter");
							Host.uT ("ColumnName", "Filter");
							Host.uT ("other:DataSourceDataType", "String");
							Host.uT ("SystemDataType", "string");
							Host.uT ("IsKey", "false");
							Host.uT ("other:internalkey", "false");
							Host.uT ("IsReadOnly", "true");
							Host.uT ("Description", "An optional custom filter that can be used instead of the one generated from the Query. Only used when selecting data.");
							Host.uT ("Required", "false");
							Host.uT ("EntityName", row.P ("entityname"));
							Host.uT ("SchemaNamespace", row.P ("schemanamespace"));
							Host.uT ("navtables", navTables);
							Host.uT ("navtargets", navTargets);
							Host.uT ("naviscollection", navIsCollection);
							Host.uT ("detected_odata_version", odataVersion);
							Host.uT ("values", "");
							Host.Ve ();
						}
						if (!UsedColumnNames.Contains ("directurl")) {
							Host.uT ("other:int_ColumnName", "MelmeTro.DirectURL");
							Host.uT ("ColumnName", "DirectURL");
							Host.uT ("other:DataSourceDataType", "String");
							Host.uT ("SystemDataType", "string");
							Host.uT ("IsKey", "false");
							Host.uT ("other:internalkey", "false");
							Host.uT ("IsReadOnly", "true");
							Host.uT ("Description", "A direct URL to get data from. Overrides all other inputs other than InlineData and gets data from this URL during a SELECT.");
							Host.uT ("Required", "false");
							Host.uT ("EntityName", row.P ("entityname"));
							Host.uT ("SchemaNamespace", row.P ("schemanamespace"));
							Host.uT ("navtables", navTables);
							Host.uT ("navtargets", navTargets);
							Host.uT ("naviscollection", navIsCollection);
							Host.uT ("detected_odata_version", odataVersion);
							Host.uT ("values", "");
							Host.Ve ();
						}
						if (!UsedColumnNames.Contains ("httpmethod")) {
							Host.uT ("other:int_ColumnName", "MelmeTro.HTTPMethod");
							Host.uT ("ColumnName", "HTTPMethod");
							Host.uT ("other:DataSourceDataType", "String");
							Host.uT ("SystemDataType", "string");
							Host.uT ("IsKey", "false");
							Host.uT ("other:internalkey", "false");
							Host.uT ("IsReadOnly", "true");
							Host.uT ("Description", "The http method to use when executing this request. It is an override for unique circumstances and should not normally need to be set.");
							Host.uT ("Required", "false");
							Host.uT ("EntityName", row.P ("entityname"));
							Host.uT ("SchemaNamespace", row.P ("schemanamespace"));
							Host.uT ("navtables", navTables);
							Host.uT ("navtargets", navTargets);
							Host.uT ("naviscollection", navIsCollection);
							Host.uT ("detected_odata_version", odataVersion);
							Host.uT ("values", "");
							Host.Ve ();
						}
						if (!UsedColumnNames.Contains ("urltype")) {
							Host.uT ("other:int_ColumnName", "MelmeTro.URLType");
							Host.uT ("ColumnName", "URLType");
							Host.uT ("other:DataSourceDataType", "String");
							Host.uT ("SystemDataType", "string");
							Host.uT ("IsKey", "false");
							Host.uT ("other:internalkey", "false");
							Host.uT ("IsReadOnly", "true");
							Host.uT ("Description", "The type of url being submitted when specifying the directurl. In general this should never be specified.");
							Host.uT ("Required", "false");
							Host.uT ("EntityName", row.P ("entityname"));
							Host.uT ("SchemaNamespace", row.P ("schemanamespace"));
							Host.uT ("navtables", navTables);
							Host.uT ("navtargets", navTargets);
							Host.uT ("naviscollection", navIsCollection);
							Host.uT ("detected_odata_version", odataVersion);
							Host.uT ("values", "");
							Host.Ve ();
						}
					} else {
						string[] pseudoColumns = DelimitedListParser.Wn (connection.re ("pseudocolumns"), ",");
						for (int i = 0; i < pseudoColumns.Length; i++) {
							if (!UsedColumnNames.Contains (pseudoColumns[i].ToLower ())) {
								Host.uT ("other:int_ColumnName", "MelmeTro." + pseudoColumns[i]);
								Host.uT ("ColumnName", pseudoColumns[i]);
								Host.uT ("other:DataSourceDataType", "String");
								Host.uT ("SystemDataType", "string");
								Host.uT ("IsKey", "false");
								Host.uT ("other:internalkey", "false");
								Host.uT ("IsReadOnly", "true");
								Host.uT ("Description", "The pseudo-column " + pseudoColumns[i] + " available for inputs only.");
								Host.uT ("Required", "false");
								Host.uT ("EntityName", row.P ("entityname"));
								Host.uT ("SchemaNamespace", row.P ("schemanamespace"));
								Host.uT ("navtables", navTables);
								Host.uT ("navtargets", navTargets);
								Host.uT ("naviscollection", navIsCollection);
								Host.uT ("detected_odata_version", odataVersion);
								Host.uT ("values", "");
								Host.Ve ();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// With useidurl on, the default, the key is just the row's "id" value. Otherwise each
		/// enabled column whose row value passes the yA check adds name=value, the value formatted
		/// by FormatKeyValue for odataVersion, and the pairs are joined as tablePath(...). Example
		/// at version 3: column A of type Edm.Int64 holding 5 and column B of type Edm.Guid holding
		/// g give tablePath(A=5l,B=guid'g'), each name passed through yi. If no column contributes,
		/// the result is "" and no ")" is added.
		/// </summary>
		protected internal string BuildEntityKey (NameValueList columns, object rowObject, string tablePath, double odataVersion) {
			DataRow row = (DataRow)rowObject;
			string key = "";
			ServiceHost service = (ServiceHost)Host.rh ("language.service");
			EntityRecord connection = service.VN ("_connection");
			EntityRecord queryInfo = service.VN ("_query");
			// Here useidurl defaults to true, as it does in BuildColumns, so a connection that
			// leaves it unset gets an Id column and is keyed by id here.
			bool useIdUrl = DelimitedListParser.z (connection.re ("useidurl"), true);
			if (useIdUrl) {
				key = row.P ("id");
			} else {
				KeyEnumerator enumerator = columns.a ();
				while (enumerator.VQ ()) {
					SessionSettings column = (SessionSettings)enumerator.VK ();
					if (column.IsEnabled) {
						// The key name comes from Description, falling back to Name; the type
						// comes from Url, falling back to ToEdmType of Path, so a system type such
						// as "long" still formats as Edm.Int64.
						string name = column.Description;
						if (DelimitedListParser.yA (name)) {
							name = column.Name;
						}
						string type = column.Url;
						if (DelimitedListParser.yA (type)) {
							type = ToEdmType (column.Path);
						}
						string value = row.P (name);
						// Pseudo columns (the "MelmeTro." prefix) and empty values never become
						// part of the key.
						if (!name.StartsWith ("MelmeTro.") && !DelimitedListParser.yA (value)) {
							value = FormatKeyValue (type, value, odataVersion);
							if (key.Equals ("")) {
								key = tablePath;
								key = key + "(" + DelimitedListParser.yi (name) + "=" + value;
							} else {
								key = key + "," + DelimitedListParser.yi (name) + "=" + value;
							}
						}
					}
				}
				if (!DelimitedListParser.yA (key)) {
					key += ")";
				}
			}
			return key;
		}

		/// <summary>
		/// Builds the key URL for one entity of the "_query" table, reading each key value from
		/// values by column name or, when fromProperties is true, under "properties:" plus the
		/// name. Tables whose name starts with "sys_" get "". With useidurl on and fromProperties
		/// false the result is just Host.Vi("id"). Otherwise the table is looked up, its columns
		/// are read, and key values are joined as tableUrl(name=value,...) in the same form
		/// BuildEntityKey uses.
		/// </summary>
		protected internal string BuildKeyFilter (bool fromProperties, EntityRecord values) {
			string filter = "";
			// 3.0 stays in force when there are no columns and is also the fallback passed to L
			// below, so formatting then follows the rules for versions below 4 in FormatKeyValue.
			double odataVersion = 3.0;
			ServiceHost service = (ServiceHost)Host.rh ("language.service");
			EntityRecord connection = service.VN ("_connection");
			EntityRecord queryInfo = service.VN ("_query");

			if (queryInfo != null && !queryInfo.re ("table").StartsWith ("sys_")) {
				string table = queryInfo.re ("table");
				if (table == null) {
					table = queryInfo.re ("table");
				}
				bool useIdUrl = DelimitedListParser.z (connection.re ("useidurl"), true);
				if (useIdUrl && !fromProperties) {
					filter = Host.Vi ("id");
				} else if (!DelimitedListParser.yA (table)) {
					string tableUrl = "";
					Query.Ao ("tablename", table);
					Query.Ao ("connectionobject", connection.re ("connectionobject"));
					EntityRecord[] tables = Host.uD (new TableListQuery (), Query);
					// An empty table list throws an error naming the table. The URL comes from the
					// first result's tablehref, or BaseUrl plus its TableName, but only when that
					// result's TableName matches the table in any case; otherwise tableUrl stays
					// "".
					if (tables.Length > 0) {
						EntityRecord tableInfo = tables[0];
						if (table.ToLower ().Equals (tableInfo.re ("TableName").ToLower ())) {
							tableUrl = tableInfo.re ("tablehref");
							if (DelimitedListParser.yA (tableUrl)) {
								tableUrl = BaseUrl + tableInfo.re ("TableName");
							}
						}
					} else {
						throw ErrorFactory.J ("ADO Core", "Unable to find the table {0}.", table);
					}

					// The column records read below use the field names BuildColumns sets
					// (other:internalkey, other:int_ColumnName, other:DataSourceDataType,
					// detected_odata_version), with columnname and systemdatatype as fallbacks.
					Query.Ao ("query:table", table);
					Query.Ao ("connectionobject", connection.re ("connectionobject"));
					EntityRecord[] columns = Host.uD (new EntitySchemaQuery (), Query);

					for (int i = 0; i < columns.Length; i++) {
						EntityRecord column = columns[i];
						if (i == 0) {
							// The version is read once, from the first column; BuildColumns stamps
							// the same detected_odata_version on every column it emits.
							odataVersion = DelimitedListParser.L (column.re ("detected_odata_version"), 3.0);
						}
						bool isKey = DelimitedListParser.z (column.re ("other:internalkey"), false);
						string columnName = column.re ("other:int_ColumnName");
						if (DelimitedListParser.yA (columnName)) {
							columnName = column.re ("columnname");
						}
						string dataType = column.re ("other:DataSourceDataType");
						if (DelimitedListParser.yA (dataType)) {
							dataType = ToEdmType (column.re ("systemdatatype"));
						}
						string value = values.re (columnName);
						if (fromProperties) {
							value = values.re ("properties:" + columnName);
						}
						// Only columns flagged by other:internalkey and holding a value count. A
						// single Edm.Int32 key holding 7 gives tableUrl(name=7) at any version,
						// since FormatKeyValue has no Edm.Int32 case; the name passes through yi.
						if (isKey && !DelimitedListParser.yA (value)) {
							value = FormatKeyValue (dataType, value, odataVersion);
							if (filter.Equals ("")) {
								filter = tableUrl;
								filter = filter + "(" + DelimitedListParser.yi (columnName) + "=" + value;
							} else {
								filter = filter + "," + DelimitedListParser.yi (columnName) + "=" + value;
							}
						}
					}
					if (!DelimitedListParser.yA (filter)) {
						filter += ")";
					}
				}
			}
			return filter;
		}

		/// <summary>
		/// Turns a raw key value into a URL literal for the given OData version. The type is
		/// matched in lower case, whatever case the caller passes. Types not listed are returned
		/// as is.
		/// </summary>
		private static string FormatKeyValue (string type, string value, double odataVersion) {
			type = type.ToLower ();
			// At version 4 and above, Edm.Date, Edm.DateTimeOffset and Edm.TimeOfDay are handed to
			// Qs with a pattern and get no prefix, while only binary, duration and string values
			// are wrapped. Below 4, most types get a prefix such as datetime'...' or guid'...', or
			// a trailing letter.
			if (odataVersion >= 4) {
				if (type.Equals ("edm.date")) {
					string dateFormat = "yyyy-MM-dd";
					value = DelimitedListParser.Qs (value, "", dateFormat);
				} else if (type.Equals ("edm.datetimeoffset")) {
					string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:sszzz";
					value = DelimitedListParser.Qs (value, "", dateTimeFormat);
				} else if (type.Equals ("edm.timeofday")) {
					string timeFormat = "HH:mm:ss";
					value = DelimitedListParser.Qs (value, "", timeFormat);
				} else if (type.Equals ("edm.binary")) {
					value = "binary'" + value + "'";
				} else if (type.Equals ("edm.duration")) {
					value = "duration'" + value + "'";
				} else if (type.Equals ("edm.string")) {
					value = "'" + DelimitedListParser.yi (value) + "'";
				}
			} else {
				if (type.Equals ("edm.datetime")) {
					string dateFormat = "yyyy-MM-dd'T'HH:mm:sszzz";
					value = "datetime'" + DelimitedListParser.Qs (value, "", dateFormat) + "'";
				} else if (type.Equals ("edm.datetimeoffset")) {
					string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:sszzz";
					value = "datetimeoffset'" + DelimitedListParser.Qs (value, "", dateTimeFormat) + "'";
				} else if (type.Equals ("edm.time")) {
					string timeFormat = "HH:mm:ss";
					value = "time'" + DelimitedListParser.Qs (value, "", timeFormat) + "'";
				} else if (type.Equals ("edm.guid")) {
					value = "guid'" + value + "'";
				} else if (type.Equals ("edm.int64")) {
					// Example below version 4: Edm.Int64 "42" becomes 42l, Edm.Decimal "1.5"
					// becomes 1.5m and Edm.Single or Edm.Float "2" becomes 2f.
					value += "l";
				} else if (type.Equals ("edm.decimal")) {
					value += "m";
				} else if (type.Equals ("edm.double")) {
					value += "d";
				} else if (type.Equals ("edm.single") || type.Equals ("edm.float")) {
					value += "f";
				} else if (type.Equals ("edm.binary")) {
					value = "X'" + DelimitedListParser.yi (value) + "'";
				} else if (type.StartsWith ("edm.geography")) {
					value = "geography'" + DelimitedListParser.yi (value) + "'";
				} else if (type.Equals ("edm.string")) {
					value = "'" + DelimitedListParser.yi (value) + "'";
				}
			}
			return value;
		}

		/// <summary>
		/// Adds a slash only when baseUrl lacks one, then appends path and "/odata/": "svc" and
		/// "v1" give "svc/v1/odata/". BaseUrl itself is not used or changed.
		/// </summary>
		protected internal static string BuildServiceUrl (string baseUrl, string path) {
			if (!baseUrl.EndsWith ("/")) {
				baseUrl += "/";
			}
			return baseUrl + path + "/odata/";
		}

		/// <summary>
		/// A maxRows of 0 means no limit in ProcessEntries, so every entry is written and closed
		/// with Host.Ve.
		/// </summary>
		public void ProcessAllEntries () {
			ProcessEntries (0, 0);
		}

		/// <summary>
		/// Writes one output row per element of Entries: selected entry: values, then all
		/// properties:, odata: and oauth: values, each through WriteColumn under the name C
		/// produces from its key, then the next-page marker, then Host.Ve. rowCount is the number
		/// of rows already written and maxRows the limit, with 0 or less meaning none.
		/// </summary>
		public void ProcessEntries (int rowCount, int maxRows) {
			ServiceHost service = (ServiceHost)Host.rh ("language.service");
			EntityRecord connection = service.VN ("_connection");

			for (int i = 0; i < Entries.I (); i++) {
				DataRow entry = (DataRow)Entries.k (i);
				ObjectList keys = entry.q ("entry:*");
				for (int j = 0; j < keys.I (); j++) {
					string key = (string)keys.G (j);
					if (key.StartsWith ("entry:")) {
						// && binds before ||, so entry:id is written only when useidurl is on,
						// while entry:inline keys are written whatever that setting is.
						// entry:entry_etag goes through the other branch with the longer prefix
						// given to C; other entry: keys are not written.
						if (DelimitedListParser.z (connection.re ("useidurl"), true) && key.Equals ("entry:id") || key.StartsWith ("entry:inline")) {
							WriteColumn (DelimitedListParser.C (key, "entry:", ""), entry.q (key, 1));
						} else if (key.Equals ("entry:entry_etag")) {
							WriteColumn (DelimitedListParser.C (key, "entry:entry_", ""), entry.q (key, 1));
						}
					}
				}
				keys = entry.q ("properties:*");
				for (int j = 0; j < keys.I (); j++) {
					string key = (string)keys.G (j);
					if (key.StartsWith ("properties:")) {
						WriteColumn (DelimitedListParser.C (key, "properties:", ""), entry.q (key, 1));
					}
				}
				// Unlike the loops above, the odata: and oauth: loops write every key they get
				// without checking its prefix.
				keys = entry.q ("odata:*");
				for (int j = 0; j < keys.I (); j++) {
					string key = (string)keys.G (j);
					WriteColumn (DelimitedListParser.C (key, "odata:", ""), entry.q (key, 1));
				}
				ObjectList oauthKeys = entry.q ("oauth:*");
				for (int j = 0; j < oauthKeys.I (); j++) {
					string key = (string)oauthKeys.G (j);
					WriteColumn (DelimitedListParser.C (key, "oauth:", ""), entry.q (key, 1));
				}

				rowCount++;

				// rows@next is written only while the limit is not yet reached; with UseRowOffsets
				// its value is the running count, a "|" and the next-page value, such as "6|"
				// followed by the page value. Example with maxRows 2: the second entry has
				// rowCount 2, so it gets no rows@next because 2 < 2 fails, yet the row is still
				// closed; a third entry reaches rowCount 3 and is neither closed nor cleared.
				if (!DelimitedListParser.yA (entry.q ("meta:nextpage", 1)) && (rowCount < maxRows || maxRows <= 0)) {
					WriteColumn ("rows@next", UseRowOffsets ? rowCount + "|" + entry.q ("meta:nextpage", 1) : entry.q ("meta:nextpage", 1));
				}
				// Clearing UsedColumnNames after each closed row lets the next row reuse the same
				// names; a row past the limit leaves its names in place.
				if (rowCount <= maxRows || maxRows <= 0) {
					Host.Ve ();
					UsedColumnNames.Clear ();
				}
			}
		}

		/// <summary>
		/// Joins prefix and name with "_" when yA returns false for the prefix: "addr" and "city"
		/// give "addr_city".
		/// </summary>
		protected internal void WritePrefixedColumn (string prefix, string name, string value) {
			if (!DelimitedListParser.yA (prefix)) {
				WriteColumn (prefix + "_" + name, value);
			} else {
				WriteColumn (name, value);
			}
		}
		/* Ensure all columns returned are unique. */
		protected internal void WriteColumn (string name, string value) {
			// Names compare in lower case but keep their case: writing "Total" when "total" is
			// taken tries "total2", then "total3" and so on until one is free, and writes "Total2"
			// or the first free suffix.
			if (UsedColumnNames.Contains (name.ToLower ())) {
				// make sure column names are unique
				for (int suffix = 2; true; suffix++) {
					if (!UsedColumnNames.Contains (name.ToLower () + suffix)) {
						name = name + suffix;
						break;
					}
				}
			}
			// Recording the lowered name is what lets later duplicates in the same row, including
			// names BuildColumns recorded, be caught.
			UsedColumnNames.Add (name.ToLower ());
			Host.uT (name, value);
		}

		/// <summary>
		/// Returns a new ObjectList holding the elements of source in the same order, so adding to
		/// or removing from the copy leaves source as it was.
		/// </summary>
		public ObjectList CopyList (ObjectList source) {
			ObjectList copy = new ObjectList ();
			for (int i = 0; i < source.I (); i++) {
				copy.Add (source.G (i));
			}
			return copy;
		}

		/// <summary>
		/// Maps a system type name, in any letter case, to an Edm type; "date" maps to Edm.DateTime
		/// like "datetime", and unknown names become Edm.String. When yA returns true for type it
		/// comes back unchanged and is not lower-cased.
		/// </summary>
		public static string ToEdmType (string type) {
			if (!DelimitedListParser.yA (type)) {
				type = type.ToLower ();
				if (type.Equals ("double")) {
					type = "Edm.Double";
				} else if (type.Equals ("decimal")) {
					type = "Edm.Decimal";
				} else if (type.Equals ("boolean")) {
					type = "Edm.Boolean";
				} else if (type.Equals ("time")) {
					type = "Edm.Time";
				} else if (type.Equals ("datetime") || type.Equals ("date")) {
					type = "Edm.DateTime";
				} else if (type.Equals ("integer") || type.Equals ("int")) {
					type = "Edm.Int32";
				} else if (type.Equals ("long")) {
					type = "Edm.Int64";
				} else {
					type = "Edm.String";
				}
			}
			return type;
		}

		/// <summary>
		/// Doubles every single quote, so O'Brien becomes O''Brien; when yA returns true the value
		/// is returned as is.
		/// </summary>
		protected internal string EscapeQuotes (string value) {
			if (!DelimitedListParser.yA (value)) {
				if (value.IndexOf ("'") >= 0) {
					value = value.Replace ("'", "''");
				}
			}
			return value;
		}

		/// <summary>
		/// Same as BuildJsonEntityWithId with an empty entityId.
		/// </summary>
		protected internal string BuildJsonEntity (ObjectList simpleColumns, NameValueList complexColumns, double odataVersion, string schemaNamespace, string entityName) {
			string payload = BuildJsonEntityWithId (simpleColumns, complexColumns, odataVersion, schemaNamespace, entityName, "");
			return payload;
		}

		/*
		 * This method produces what should be a valid JSON "create" payload.
		 */
		protected internal string BuildJsonEntityWithId (ObjectList simpleColumns, NameValueList complexColumns, double odataVersion, string schemaNamespace, string entityName, string entityId) {
			// @odata.type is written first, as "#" plus namespace, ".", and entity name through
			// yN, and each later property begins with ",\r\n", so this first line keeps the object
			// from starting with a comma. @odata.id follows only when yA returns false for
			// entityId.
			TextBuilder writer = new TextBuilder ();
			writer.rQ ("  \"@odata.type\": " + DelimitedListParser.yN ("#" + schemaNamespace + "." + entityName));
			if (!DelimitedListParser.yA (entityId)) {
				writer.rQ (",\r\n  \"@odata.id\": " + DelimitedListParser.yN (entityId));
			}

			for (int i = 0; i < simpleColumns.I (); i++) {
				SessionSettings column = (SessionSettings)simpleColumns.G (i);
				// IsVisible columns write Email verbatim as the JSON value with no quoting, so it
				// must already be valid JSON; other columns go through FormatJsonProperty.
				if (column.IsVisible) {
					writer.rQ (",\r\n  \"" + column.Name + "\": " + column.Email);
				} else {
					string property = FormatJsonProperty (column, "  ");
					writer.rQ (",\r\n" + property);
				}
			}

			// create complex columns now
			KeyEnumerator complexKeys = complexColumns.k ();
			while (complexKeys.VQ ()) {
				string complexKey = (string)complexKeys.VK ();
				SessionSettings complexColumn = (SessionSettings)complexColumns.C (complexKey);
				// Complex columns whose Details.q() is above 0 become a nested object, a comma
				// written before every member after the first; the rest write their Email verbatim
				// as the value.
				if (complexColumn.Details.q () > 0) {
					KeyEnumerator memberKeys = complexColumn.Details.k ();
					writer.rQ (",\r\n  \"" + complexColumn.Name + "\": {\r\n");
					for (int index = 1; memberKeys.VQ (); index++) {
						if (index > 1) {
							writer.rQ (",\r\n");
						}
						string memberKey = (string)memberKeys.VK ();
						SessionSettings member = (SessionSettings)complexColumn.Details.C (memberKey);
						string property = FormatJsonProperty (member, "    ");
						writer.rQ (property);
					}
					writer.rQ ("\r\n  }\r\n");
				} else {
					SessionSettings column = (SessionSettings)complexColumns.C (complexKey);
					writer.rQ (",\r\n  \"" + column.Name + "\": " + column.Email + "\r\n");
				}
			}
			// The collected properties are wrapped in braces with CRLF line breaks.
			string payload = "{\r\n" + writer.ToString () + "\r\n}";
			return payload.ToString ();
		}

		/// <summary>
		/// Same as BuildXmlEntityWithId with an empty entityId.
		/// </summary>
		protected internal string BuildXmlEntity (ObjectList simpleColumns, NameValueList complexColumns, double odataVersion, string schemaNamespace, string entityName) {
			string payload = BuildXmlEntityWithId (simpleColumns, complexColumns, odataVersion, schemaNamespace, entityName, "");
			return payload;
		}

		/// <summary>
		/// Collects the property elements first, then wraps them in an Atom entry with m:properties
		/// inside content. The category scheme depends on the version, one value below 4 and
		/// another at 4 and above; the term is schemaNamespace.entityName through yg, and an id
		/// element appears only when yA returns false for entityId.
		/// </summary>
		protected internal string BuildXmlEntityWithId (ObjectList simpleColumns, NameValueList complexColumns, double odataVersion, string schemaNamespace, string entityName, string entityId) {
			TextBuilder c = new TextBuilder ();
			for (int i = 0; i < simpleColumns.I (); i++) {
				SessionSettings column = (SessionSettings)simpleColumns.G (i);
				// As in the JSON builder, IsVisible columns contribute Email verbatim, here as a
				// whole line, so it must already be a complete XML element.
				if (column.IsVisible) {
					c.rQ (column.Email + "\r\n");
				} else {
					string property = FormatXmlProperty (column, "      ");
					c.rQ (property);
				}
			}
			// create complex columns now
			KeyEnumerator complexKeys = complexColumns.k ();
			while (complexKeys.VQ ()) {
				string complexKey = (string)complexKeys.VK ();
				SessionSettings complexColumn = (SessionSettings)complexColumns.C (complexKey);
				if (complexColumn.Details.q () > 0) {
					KeyEnumerator memberKeys = complexColumn.Details.k ();
					// Complex types carry m:type from Url, prefixed with "#" at version 4 and
					// above; their members are indented one level deeper than top-level
					// properties.
					c.rQ ("      <d:" + complexColumn.Name + " m:type=\"" + (odataVersion >= 4 ? "#" : "") + complexColumn.Url + "\">\r\n");
					while (memberKeys.VQ ()) {
						string memberKey = (string)memberKeys.VK ();
						SessionSettings member = (SessionSettings)complexColumn.Details.C (memberKey);
						string property = FormatXmlProperty (member, "        ");
						c.rQ (property);
					}
					c.rQ ("      </d:" + complexColumn.Name + ">\r\n");
				} else {
					// A complex column without members keeps its value in Email, written verbatim
					// between the tags.
					complexColumn = (SessionSettings)complexColumns.C (complexKey);
					c.rQ ("      <d:" + complexColumn.Name + " m:type=\"" + (odataVersion >= 4 ? "#" : "") + complexColumn.Url + "\">");
					c.rQ (complexColumn.Email);
					c.rQ ("</d:" + complexColumn.Name + ">\r\n");
				}
			}
			string scheme = "http://docs.oasis-open.org/odata/ns/scheme";
			if (odataVersion < 4) {
				scheme = "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
			}
			string payload = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<entry xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"\r\n  xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"\r\n  xmlns=\"http://www.w3.org/2005/Atom\">\r\n" + (DelimitedListParser.yA (entityId) ? "" : "  <id>" + entityId + "</id>\r\n") + "  <category scheme=\"" + scheme + "\" term=\"" + DelimitedListParser.yg (schemaNamespace + "." + entityName) + "\"/>\r\n  <content type=\"application/xml\">\r\n    <m:properties>\r\n" + c + "    </m:properties>\r\n  </content>\r\n</entry>";
			return payload.ToString ();
		}

		/// <summary>
		/// Turns the named values of one row into column objects for the entity builders. Each name
		/// is looked up in columnMap in lower case, and the template found there is copied with
		/// CopyTo into a new SessionSettings whose Email is set to the row value, so the template
		/// is not the object handed on. Names whose value is null or that are missing from
		/// columnMap are skipped. The copy lands in simpleColumns or complexColumns by IsVisible,
		/// its Url type and its Description.
		/// </summary>
		protected internal void ApplyEntryValues (
			ObjectList simpleColumns,
			NameValueList complexColumns,
			object rowObject,
			ObjectList columnNames,
			NameValueList columnMap) {
			DataRow row = (DataRow)rowObject;
			for (int i = 0; i < columnNames.I (); i++) {
				string columnName = (string)columnNames.G (i);
				string value = row.P (columnName);
				if (value != null) {
					// ok, time to build the column.
					if (!columnMap.ContainsKey (columnName.ToLower ())) {
						continue;
					}
					SessionSettings template = (SessionSettings)columnMap.C (columnName.ToLower ());
					SessionSettings column = new SessionSettings ();
					template.CopyTo (column);
					column.Email = value;
					string type = column.Url;
					string description = column.Description;

					// The builders write the Email of IsVisible columns verbatim.
					if (column.IsVisible) {
						// simple column
						simpleColumns.Add (column);
						continue;
					}
					// IndexOf("Edm.") != 0 means the type does not begin with "Edm.", including
					// when it holds no "Edm." at all. With a period after the first character of
					// Description, the column becomes a member of a complex column named from
					// Description; its name and type are cut by StringHelper calls around the
					// first period and the "Edm." position.
					if (type.IndexOf ("Edm.") != 0 && description.IndexOf (".") > 0) {
						// complex column
						string typePrefix = StringHelper.n (type, 0, type.IndexOf ("Edm."));

						SessionSettings complexColumn = new SessionSettings ();

						// remove some prefixes
						if (description.StartsWith (typePrefix)) {
							string remainder = StringHelper.k (description, typePrefix.Length);
							column.Name = StringHelper.k (remainder, remainder.IndexOf (".") + 1);
							complexColumn.Name = StringHelper.n (remainder, 0, remainder.IndexOf ("."));
						} else {
							column.Name = StringHelper.k (description, description.IndexOf (".") + 1);
							complexColumn.Name = StringHelper.n (description, 0, description.IndexOf ("."));
						}
						column.Url = StringHelper.k (type, type.IndexOf ("Edm."));

						// A member name may appear only once per complex column; a repeat throws
						// "The Complex Type is invalid." A new complex column is stored under its
						// name with its first member, and later members join it.
						if (complexColumns.ContainsKey (complexColumn.Name)) {
							if (((SessionSettings)complexColumns.C (complexColumn.Name)).Details.ContainsKey (column.Name)) {
								throw ErrorFactory.J ("ADO Core", "The Complex Type is invalid.");
							}
							((SessionSettings)complexColumns.C (complexColumn.Name)).Details.O (column.Name, column);
						} else {
							complexColumn.Url = StringHelper.n (type, 0, type.IndexOf ("Edm.") - 1);
							complexColumn.Details.O (column.Name, column);

							complexColumns.O (complexColumn.Name, complexColumn);
						}
					} else if (type.IndexOf ("Edm.") != 0) {
						// complex column
						column.Name = description;
						// With no period after the first character of Description, the whole
						// column becomes a complex column keyed by Description and no members are
						// added here, so the builders write its Email verbatim.
						column.Url = StringHelper.n (type, 0, type.IndexOf (".Edm."));
						complexColumns.O (column.Name, column);
					} else {
						// simple column
						simpleColumns.Add (column);
					}
				}
			}
		}

		/// <summary>
		/// Returns one "name": value pair at the given indent. An empty Email yields an empty
		/// string value whatever the type. Edm.DateTime and Edm.DateTimeOffset go through
		/// FormatDateTime; Edm.String, an empty type, Edm.Boolean, Edm.Guid, Edm.Decimal,
		/// Edm.Double, Edm.Int32 and Edm.Int64 share one yN branch. Any other type, such as
		/// Edm.Time or Edm.Single, throws an error naming the type.
		/// </summary>
		private string FormatJsonProperty (SessionSettings column, string indent) {
			TextBuilder c = new TextBuilder ();
			if (column.Email.Equals ("")) {
				c.rQ (indent + DelimitedListParser.yN (column.Name) + ": \"\"");
			} else if (column.Url.Equals ("Edm.DateTime") || column.Url.Equals ("Edm.DateTimeOffset")) {
				c.rQ (indent + DelimitedListParser.yN (column.Name) + ": " + DelimitedListParser.yN (FormatDateTime (column.Email)));
			} else if (column.Url.Equals ("Edm.String") || column.Url.Equals ("") || column.Url.Equals ("Edm.Boolean") || column.Url.Equals ("Edm.Guid") || column.Email.Equals ("") || column.Url.Equals ("Edm.Decimal") || column.Url.Equals ("Edm.Double") || column.Url.Equals ("Edm.Int32") || column.Url.Equals ("Edm.Int64")) {
				c.rQ (indent + DelimitedListParser.yN (column.Name) + ": " + DelimitedListParser.yN (column.Email));
			} else {
				throw ErrorFactory.J ("ADO Core", "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", column.Url);
			}
			return c.ToString ();
		}

		/// <summary>
		/// Edm.String and an empty type are tested before the empty-value check, so an empty string
		/// value gives an empty element while other types with an empty value get m:null="true".
		/// Edm.Boolean values are lower-cased, "True" becoming "true", and Edm.DateTimeOffset is
		/// written with m:type Edm.DateTime. Unlisted types throw as in the JSON version.
		/// </summary>
		private string FormatXmlProperty (SessionSettings column, string indent) {
			string property = "";
			if (column.Url.Equals ("Edm.String") || column.Url.Equals ("")) {
				property = indent + "<d:" + column.Name + ">" + DelimitedListParser.yg (column.Email) + "</d:" + column.Name + ">\r\n";
			} else if (column.Email.Equals ("")) {
				property = indent + "<d:" + column.Name + " m:null=\"true\"/>\r\n";
			} else if (column.Url.Equals ("Edm.Boolean")) {
				property = indent + "<d:" + column.Name + " m:type=\"Edm.Boolean\">" + DelimitedListParser.yg (column.Email.ToLower ()) + "</d:" + column.Name + ">\r\n";
			} else if (column.Url.Equals ("Edm.DateTime") || column.Url.Equals ("Edm.DateTimeOffset")) {
				property = indent + "<d:" + column.Name + " m:type=\"Edm.DateTime\">" + DelimitedListParser.yg (FormatDateTime (column.Email)) + "</d:" + column.Name + ">\r\n";
			} else if (column.Url.Equals ("Edm.Decimal") || column.Url.Equals ("Edm.Double") || column.Url.Equals ("Edm.Guid") || column.Url.Equals ("Edm.Int32") || column.Url.Equals ("Edm.Int64")) {
				property = indent + "<d:" + column.Name + " m:type=\"" + column.Url + "\">" + DelimitedListParser.yg (column.Email) + "</d:" + column.Name + ">\r\n";
			} else {
				throw ErrorFactory.J ("ADO Core", "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", column.Url);
			}
			return property;
		}

		/// <summary>
		/// Uses the same pattern as the datetime and datetimeoffset key literals in FormatKeyValue.
		/// </summary>
		protected internal string FormatDateTime (string value) {
			string format = "yyyy-MM-dd'T'HH:mm:sszzz";
			return DelimitedListParser.Qs (value, "", format);
		}

		/// <summary>
		/// Sends query to the host's IQueryExecutor as a MetadataRequest when metadataOnly is true,
		/// else as a DataRequest, with "connection" set to "". Entries is emptied only when a sink
		/// is given. A PayloadException is rethrown only when throwOnError is true and otherwise
		/// ignored; other exceptions reach the caller.
		/// </summary>
		protected internal void ExecuteQuery (string query, bool throwOnError, IResultSink sink, bool metadataOnly) {
			ICommand command;
			try {
				command = null;
				if (metadataOnly)
					command = new MetadataRequest ();
				else
					command = new DataRequest ();

				EntityRecord request = Host.Vr ();
				request.Ao ("query", query);
				request.Ao ("connection", "");
				if (sink != null) {
					Entries.Clear ();
				}
				((IQueryExecutor)Host).c (command, request, sink, null);
			} catch (PayloadException ex) {
				if (throwOnError)
					throw ex;
			}
		}

		/// <summary>
		/// Holds DataRow objects: BuildColumns reads index 0 and ProcessEntries all of them.
		/// DetectODataVersion and ExecuteQuery with a sink empty it.
		/// </summary>
		protected internal ObjectList Entries = new ObjectList ();
		/// <summary>
		/// Lower-cased names already emitted; BuildColumns adds to it without clearing, while
		/// ProcessEntries clears it after each closed row.
		/// </summary>
		protected internal ObjectList UsedColumnNames = new ObjectList ();
		/// <summary>
		/// Null until Initialize runs; the host-facing methods use it without a null check.
		/// </summary>
		protected internal ReaderContext Host = null;
		protected internal EntityRecord Query = null;
		/// <summary>
		/// Ends with "/" after Initialize; BuildKeyFilter appends a TableName to it.
		/// </summary>
		protected internal string BaseUrl = "";
		/// <summary>
		/// When true, rows@next carries the running row count and "|" before the next-page value.
		/// </summary>
		protected internal bool UseRowOffsets = false;
	}
}
