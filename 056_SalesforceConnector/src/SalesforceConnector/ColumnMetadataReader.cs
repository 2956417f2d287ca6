/*
 * Produces the column metadata rows for one Salesforce object. Execute reads connection and
 * request settings into fields, may parse a MetadataOverride spec, may load column descriptions,
 * and then runs DescribeObjectOperation with this instance as its handler. ProcessField maps each
 * field it receives onto the current row of the shared context: name, key flags, references, data
 * type, size, nullability, read-only state and description. ApplyOverrides then adjusts that row.
 * In bulk mode ProcessField only buffers fields, and Execute replays them afterwards. Pseudo
 * columns are added for SOQL, for upload objects and after polymorphic fields.
 */
using System;


namespace SalesforceConnector
{
	internal class ColumnMetadataReader : SalesforceCommand, IOperation, IQueryProgress
	{

		/// <summary>
		/// Raw tableName request value, written as TableName on every row. tableNameLower holds the
		/// lowercased copy used for the Site and binary-size checks.
		/// </summary>
		protected internal string tableName = "";
		/// <summary>
		/// Fields buffered by ProcessField while useBulkApi is true; Execute replays them once the
		/// describe returns.
		/// </summary>
		private ItemList<IOptionBag> bulkFields = new ItemList<IOptionBag>();
		/// <summary>
		/// Used as a set: the lowercased compoundFieldName values seen while buffering, with empty
		/// values. The replay uses it to drop address and location parent fields.
		/// </summary>
		private ColumnDictionary compoundFieldNames = new ColumnDictionary();
		private bool useBulkApi = false;
		/// <summary>
		/// Set at the start of Execute. ProcessField, WriteColumnName and ApplyOverrides all write
		/// through it, so they depend on Execute having run first.
		/// </summary>
		private IExecutionContext currentContext;
		/// <summary>
		/// -1 means no override. GetPrecision and GetScale only use values above 0, so 0 also falls
		/// back to the field's own precision or scale.
		/// </summary>
		private int precisionOverride = -1;
		private int scaleOverride = -1;
		/// <summary>
		/// Lowercased column names already emitted in display-name or suffix-stripping mode, used
		/// to keep generated names unique within this object.
		/// </summary>
		private ItemList<string> usedColumnNames = new ItemList<string>();
		/// <summary>
		/// Stays null unless a MetadataOverride spec is parsed. Keys are lowercased "table:column"
		/// and values are the trimmed size text.
		/// </summary>
		private ConnectorTypeMap<string, string> metadataOverrides;
		private bool disableIsDbGenerated = false;
		private bool reportBinaryType = false;
		private bool alwaysNullable = false;
		private bool supportNativeDataType = false;
		private bool numbersAsDecimals = false;
		private bool maxFormulaPrecision = false;
		/// <summary>
		/// Stays -1 when maxFormulaPrecision is off or when its type lookup throws, and
		/// GetPrecision then ignores it.
		/// </summary>
		private int maxDoublePrecision = -1;
		private int maxDecimalPrecision = -1;
		/// <summary>
		/// Created only when IncludeMetadataDescription asks for column descriptions; ProcessField
		/// checks it for null.
		/// </summary>
		private BulkBatchSubmitter descriptionLoader;
		/// <summary>
		/// Resolved object name, used for the describe request, description lookups, override keys
		/// and upload pseudo-column checks.
		/// </summary>
		private string objectName;
		private bool skipFormulaFields;
		private string tableNameLower = "";
		/// <summary>
		/// Returns an empty string, while the other operations shown here return null.
		/// </summary>
		public string GetWhereClause() {
			string whereClause = "";
			return whereClause;
		}
		public virtual void Execute(IExecutionContext executionContext) {
			// Must be assigned before the describe runs, because ProcessField writes into
			// currentContext.
			currentContext = executionContext;
			Initialize(executionContext);
			string metadataOverride = connection.sG("metadataoverride");
			string columnName;
			TypeReference typeReference;
			bool includeDescriptions;
			ItemList<string> objectNames;
			string pseudoColumns;
			IOptionBag bulkField;
			// The spec is parsed before any request is made, so a malformed spec throws
			// ConfigurationError before any row is written.
			if (!SafeStringUtil.Pd(metadataOverride)) {
				ParseMetadataOverride(metadataOverride);
			}
			// The chained assignment gives both fields the raw value. Only tableNameLower is
			// lowercased next, and a null name stays null.
			this.tableName = tableNameLower = requestOptions.Gk("tableName");
			tableNameLower = ((tableNameLower != null) ? tableNameLower.ToLower() : tableNameLower);
			columnName = executionContext.AX("ColumnName");
			objectName = tableNameLower;
			requestOptions.Ts("fieldname", columnName);
			useBulkApi = SafeStringUtil.yH(connection.sG("usebulkapi"), false);
			supportNativeDataType = SafeStringUtil.yH(connection.sG("SupportNativeDataType"), false);
			disableIsDbGenerated = SafeStringUtil.yH(connection.sG("disableisdbgenerated"), false);
			// Both the user setting skipformulafields and the internal _skipformulafields must
			// pass. FormulaFieldsExporter sets _skipformulafields to "false" while it reads
			// metadata, so formula fields are kept for that export.
			skipFormulaFields = (SafeStringUtil.yH(connection.sG("skipformulafields"), false) && SafeStringUtil.yH(connection.sG("_skipformulafields"), true));
			precisionOverride = SafeStringUtil.yk(connection.sG("precisionoverride"), -1);
			scaleOverride = SafeStringUtil.yk(connection.sG("scaleoverride"), -1);
			reportBinaryType = SafeStringUtil.yH(connection.sG("reportbinarytype"), false);
			alwaysNullable = SafeStringUtil.yH(connection.sG("alwaysnullable"), false);
			maxFormulaPrecision = SafeStringUtil.yH(connection.sG("maxformulaprecision"), false);
			numbersAsDecimals = SafeStringUtil.yH(connection.sG("DBAmpNumbersAsDecimals"), false);
			objectName = SalesforceCommand.ResolveConceptualName(useFriendlyNames, connection, tableNameLower);
			// Reads the k value of type entries 8 and 7 as ceilings for calculated double and
			// decimal fields. Each lookup is caught on its own, so a failure leaves that ceiling
			// at -1.
			if (maxFormulaPrecision) {
				var typeInfo = ((ConfigProvider) connection).VD();
				try {
					typeReference = typeInfo.U(8, null, null, null, false);
					maxDoublePrecision = typeReference.k;
				} catch (Exception) {
				}
				try {
					typeReference = typeInfo.U(7, null, null, null, false);
					maxDecimalPrecision = typeReference.k;
				} catch (Exception) {
				}
			}
			requestOptions.Ts("objectname", objectName);
			// Descriptions are loaded only for "Columns" or "TablesAndColumns". The loader runs
			// before the describe so that ProcessField can query GetColumnDescription.
			includeDescriptions = SafeStringUtil.yA(requestOptions.Gk("IncludeMetadataDescription"), "Columns") || SafeStringUtil.yA(requestOptions.Gk("IncludeMetadataDescription"), "TablesAndColumns");
			if (includeDescriptions) {
				objectNames = new ItemList<string>();
				objectNames.Add(objectName);
				descriptionLoader = new BulkBatchSubmitter(objectNames);
				((IQueryRunner) executionContext).sC(descriptionLoader, requestOptions);
			}
			// This instance is passed as the handler, so field callbacks land in ProcessField on
			// this object.
			executionContext.ew(new DescribeObjectOperation(), requestOptions, this, executionContext.Ih());
			pseudoColumns = connection.sG("pseudocolumns");
			// Only the exact value "*=*" adds the SOQL and ExternalIdColumn pseudo columns. These
			// are finished with sX, whereas WritePseudoColumn uses IM.
			if ((pseudoColumns != null) && pseudoColumns.Equals("*=*")) {
				executionContext.su("ColumnName", "SOQL");
				executionContext.su("IsKey", "false");
				executionContext.su("IsNullable", "true");
				executionContext.su("ColumnSize", "2000");
				executionContext.su("NumericScale", "0");
				executionContext.su("DataTypeName", "String");
				executionContext.su("IsPseudoColumn", "true");
				executionContext.su("IsReadOnly", "false");
				executionContext.su("Description", "Specifies the SOQL query to execute against the Salesforce servers. If this pseudo column is set from the WHERE clause it will take precedence over the original query.");
				executionContext.sX("SOQL", "SQOL");
				executionContext.su("ColumnName", "ExternalIdColumn");
				executionContext.su("IsKey", "false");
				executionContext.su("IsNullable", "true");
				executionContext.su("ColumnSize", "2000");
				executionContext.su("NumericScale", "0");
				executionContext.su("DataTypeName", "String");
				executionContext.su("IsPseudoColumn", "true");
				executionContext.su("IsReadOnly", "false");
				executionContext.su("Description", "Specifies the external Id column to use if performing an insert. If this value is specified, upsert will be used when the INSERT command is called.");
				executionContext.sX("ExternalIdColumn", "ExternalIdColumn");
			}
			if (ColumnPathHelper.TD(objectName, "document") || ColumnPathHelper.TD(objectName, "attachment") || ColumnPathHelper.TD(objectName, "contentdocument")) {
				WriteUploadPseudoColumns(executionContext);
			}
			// useBulkApi is cleared before the replay. Otherwise ProcessField would buffer each
			// field again and no column would be written.
			if (useBulkApi) {
				useBulkApi = false;
				ItemCursor<IOptionBag> cursor = bulkFields.S();
				try {
					while (cursor.MoveNext()) {
						bulkField = cursor.Current;
						// An address or location field whose name matched another field's
						// compoundFieldName is skipped. The fields that named it as their compound
						// parent are still written.
						bool isCompoundParent = compoundFieldNames.ContainsKey(bulkField.Gk("name").ToLower()) && (SafeStringUtil.yi(bulkField.Gk("type"), "").Equals("address") || SafeStringUtil.yi(bulkField.Gk("type"), "").Equals("location"));
						if (!isCompoundParent) {
							this.ProcessField(bulkField);
						}
					}
				} finally {
					if (cursor != null) {
						((IDisposable) cursor).Dispose();
					}
				}
			}
		}
		/// <summary>
		/// Handles one described field. In bulk mode it only buffers the field; otherwise it fills
		/// the current row attribute by attribute and finishes it with sX. Some branches return
		/// early without writing the field.
		/// </summary>
		public virtual void ProcessField(IOptionBag field) {
			string name;
			bool isKey;
			int referenceCount;
			QueryTextBuilder references;
			string relationshipName;
			bool namePointing, polymorphicForeignKey;
			string soapType, type;
			bool isDefaultString;
			string dataType, maskType;
			int columnSize;
			string length, updateable, nillable, createable;
			bool isDbGenerated;
			string labelOnly;
			string description;
			// Compound parent names are collected during buffering, so the replay can recognize a
			// parent whatever order its sub-fields arrived in.
			if (useBulkApi) {
				if (!SafeStringUtil.Pd(field.Gk("compoundFieldName"))) {
					compoundFieldNames.d(field.Gk("compoundFieldName").ToLower(), "");
				}
				bulkFields.Add(field);
				return;
			}
			currentContext.IN().Ge(null);
			// A calculated field returns here before anything is written for it.
			if (skipFormulaFields && SafeStringUtil.yH(field.Gk("calculated"), false)) {
				return;
			}
			currentContext.su("relationshipnames", field.Gk("relationshipnames"));
			currentContext.su("childtableRelatedFields", field.Gk("childtableRelatedFields"));
			currentContext.su("childtables", field.Gk("childtables"));
			currentContext.su("compoundfieldname", field.Gk("compoundFieldName"));
			currentContext.su("objectname", field.Gk("objectname"));
			currentContext.su("BaseCatalogName", connection.TY());
			currentContext.su("BaseSchemaName", connection.TN());
			currentContext.su("TableName", tableName);
			name = field.Gk("name");
			// Only the field named ID (compared with TD) is a key, and its idEnabled value, with
			// true as the fallback, must also pass. A key is also marked indexed and unique.
			isKey = (ColumnPathHelper.TD(name, "ID") && SafeStringUtil.yH(field.Gk("idEnabled"), true));
			if (isKey) {
				currentContext.su("iskey", "true");
				currentContext.su("isindexed", "true");
				currentContext.su("isunique", "true");
			} else {
				currentContext.su("iskey", "false");
			}
			WriteColumnName(field, name);
			referenceCount = field.Gw("referenceto");
			references = new QueryTextBuilder();
			// referenceto collects every target joined with commas, for example "Account,Contact".
			for (int index = 0; index < referenceCount; index++) {
				if (index > 0) {
					references.GD(",");
				}
				references.GD(field.TM("referenceto", index));
			}
			currentContext.su("referenceto", references.ToString());
			// When this branch runs, the joined text is wrapped; for example Account becomes
			// "[Account].[Id]". Otherwise references is written as an empty string.
			if (references.p() > 0 && references.d(",") == -1) {
				references = new QueryTextBuilder("[" + references + "].[Id]");
				currentContext.su("references", references.ToString());
			} else {
				currentContext.su("references", "");
			}
			relationshipName = field.Gk("relationshipname");
			if (relationshipName == null) {
				relationshipName = "";
			}
			currentContext.su("namepointing", field.Gk("namepointing"));
			namePointing = SafeStringUtil.yH(field.Gk("namepointing"), false);
			polymorphicForeignKey = SafeStringUtil.yH(field.Gk("polymorphicForeignKey"), false);
			// When namepointing and polymorphicForeignKey disagree, and the field has a
			// relationship name and several comma-separated targets, the relationship name is
			// blanked. FolderId is the one exception.
			if (namePointing != polymorphicForeignKey && !SafeStringUtil.Pd(relationshipName) && references.ToString().IndexOf(',') > -1) {
				if (!name.Equals("FolderId")) {
					relationshipName = "";
				}
			}
			currentContext.su("relationshipName", relationshipName);
			soapType = field.Gk("soaptype");
			type = field.Gk("type");
			// Address and location fields are written only when aggregateCompoundFields is set,
			// with their soap type lowercased as compoundfieldtype; otherwise the whole field is
			// dropped here. complexvalue fields record their own name as xmlcompoundfieldname.
			if (ColumnPathHelper.TD(type, "address") || ColumnPathHelper.TD(type, "location")) {
				if (aggregateCompoundFields) {
					currentContext.su("compoundfieldtype", soapType.ToLower());
				} else {
					return;
				}
			} else {
				if (ColumnPathHelper.TD(type, "complexvalue")) {
					currentContext.su("xmlcompoundfieldname", name);
				}
			}
			currentContext.su("sf_type", type);
			currentContext.su("int_DSType", soapType);
			currentContext.su("idLookup", field.Gk("idLookup"));
			currentContext.su("externalId", "" + SafeStringUtil.yH(field.Gk("externalId"), false));
			currentContext.su("IsAutoIncrement", "" + SafeStringUtil.yH(field.Gk("autonumber"), false));
			currentContext.su("calculated", ("" + SafeStringUtil.yH(field.Gk("calculated"), false)).ToLower());
			currentContext.su("calculatedformula", field.Gk("calculatedformula"));
			isDefaultString = false;
			// The data type comes from soaptype. xsd:double becomes double, and currency becomes
			// decimal unless CurrencyFieldsAsDouble is set. Booleans can become strings of size 5.
			// xsd:base64Binary is binary only with reportBinaryType. Anything unmatched falls back
			// to string, with isDefaultString set.
			if (ColumnPathHelper.TD(soapType, "xsd:double")) {
				if ("currency".Equals(type)) {
					currentContext.su("iscurrency", "true");
					if (SafeStringUtil.yH(connection.sG("CurrencyFieldsAsDouble"), false)) {
						dataType = "double";
					} else {
						dataType = "decimal";
					}
				} else {
					dataType = "double";
				}
				currentContext.su("DataTypeName", dataType);
				currentContext.su("NumericPrecision", GetPrecision(field, dataType));
				currentContext.su("NumericScale", GetScale(field));
			} else if (ColumnPathHelper.TD(soapType, "xsd:boolean")) {
				if (SafeStringUtil.yH(connection.sG("DBAmpBooleansAsStrings"), false)) {
					currentContext.su("DataTypeName", "string");
					currentContext.su("ColumnSize", "5");
				} else {
					currentContext.su("DataTypeName", "boolean");
				}
			} else if (ColumnPathHelper.TD(soapType, "xsd:int")) {
				currentContext.su("DataTypeName", "int");
				currentContext.su("NumericPrecision", field.Gk("digits"));
				currentContext.su("NumericScale", field.Gk("scale"));
			} else if (ColumnPathHelper.TD(soapType, "xsd:date")) {
				currentContext.su("DataTypeName", "date");
			} else if (ColumnPathHelper.TD(soapType, "xsd:datetime")) {
				currentContext.su("DataTypeName", "datetime");
			} else if (ColumnPathHelper.TD(soapType, "xsd:time")) {
				currentContext.su("DataTypeName", "time");
				currentContext.su("datatype", "time");
			} else if (reportBinaryType && ColumnPathHelper.TD(soapType, "xsd:base64Binary")) {
				currentContext.su("DataTypeName", "binary");
			} else {
				currentContext.su("DataTypeName", "string");
				isDefaultString = true;
			}
			maskType = field.Gk("masktype");
			// A masked field takes its size from length (2000 as the fallback), raised to a
			// minimum for its mask: ssn or sin 11, creditCard 19, nino 13. For example, masktype
			// ssn with length 9 gives 11, and length 20 stays 20.
			if (!SafeStringUtil.Pd(field.Gk("length")) && !SafeStringUtil.Pd(maskType)) {
				columnSize = SafeStringUtil.yk(field.Gk("length"), 2000);
				if ((maskType.Equals("ssn") || maskType.Equals("sin")) && (columnSize < 11)) {
					columnSize = 11;
				} else if (maskType.Equals("creditCard") && (columnSize < 19)) {
					columnSize = 19;
				} else if (maskType.Equals("nino") && (columnSize < 13)) {
					columnSize = 13;
				}
				currentContext.su("columnsize", "" + columnSize);
			} else {
				length = field.Gk("length");
				// With length "0", base64 fields get a table-based size and default strings get
				// 2000; other types get no columnsize. The "0" test comes first, so a picklist of
				// length 0 does not get 255.
				if ("0".Equals(length)) {
					if ("xsd:base64Binary".Equals(soapType)) {
						currentContext.su("columnsize", GetBinaryColumnSize());
					} else if (isDefaultString) {
						currentContext.su("columnsize", "2000");
					}
				} else if (ColumnPathHelper.TD(type, "picklist")) {
					currentContext.su("columnsize", "" + 255);
				} else {
					currentContext.su("columnsize", length);
				}
			}
			updateable = field.Gk("updateable");
			nillable = field.Gk("nillable");
			createable = field.Gk("createable");
			// A field is writable when updateable or createable is "true". So a field that can
			// only be set on create is still reported as not read-only.
			if (updateable != null && ColumnPathHelper.TD(updateable, "true")) {
				currentContext.su("isreadonly", "false");
			} else if (createable != null && ColumnPathHelper.TD(createable, "true")) {
				currentContext.su("isreadonly", "false");
			} else {
				currentContext.su("isreadonly", "true");
			}
			currentContext.su("iscreateable", createable);
			isDbGenerated = SafeStringUtil.yH(field.Gk("defaultedOnCreate"), false);
			// With disableisdbgenerated set, a defaultedOnCreate field stays generated only if
			// updateable and nillable are both exactly "false". For example, updateable "true"
			// makes it false.
			if (isDbGenerated && disableIsDbGenerated) {
				isDbGenerated = ("false".Equals(updateable) && "false".Equals(nillable));
			}
			currentContext.su("isdbgenerated", "" + isDbGenerated);
			// alwaysNullable makes every non-key column nullable and the key not nullable.
			// Otherwise only LastModifiedDate and LastModifiedById are forced nullable, and all
			// other fields keep their nillable value.
			if (alwaysNullable) {
				nillable = isKey ? "false" : "true";
			} else if (SafeStringUtil.yA(name, "lastmodifieddate") || SafeStringUtil.yA(name, "lastmodifiedbyid")) {
				nillable = "true";
			}
			if (nillable != null && ColumnPathHelper.TD(nillable, "true")) {
				currentContext.su("isnullable", "true");
			} else {
				currentContext.su("isnullable", "false");
			}
			// Description priority: the bare label when GetLabelOnly is "true", then the loaded
			// description when a loader exists, then a formatted sentence built from the label.
			labelOnly = connection.sG("GetLabelOnly");
			if (labelOnly != null && labelOnly.ToLower().Equals("true")) {
				description = field.Gk("label");
			} else if (descriptionLoader != null) {
				description = descriptionLoader.GetColumnDescription(objectName, field.Gk("name"));
			} else {
				description = LocalizedMessages.Format("Label {0} corresponds to this field.", new object[]{field.Gk("label")});
			}
			currentContext.su("description", description);
			currentContext.su("label", field.Gk("label"));
			currentContext.su("internal", name);
			currentContext.su("isgroupable", field.Gk("groupable"));
			currentContext.su("filterable", field.Gk("filterable"));
			currentContext.su("sortable", field.Gk("sortable"));
			currentContext.su("aggregatable", field.Gk("aggregatable"));
			currentContext.su("isPolymorphic", field.Gk("namePointing"));
			// These two Site fields are forced to double(10,2) after type mapping. ApplyOverrides
			// runs later and can still rewrite them.
			if (tableNameLower.Equals("site")) {
				if (name.ToLower().Equals("dailybandwidthused") || name.ToLower().Equals("dailyrequesttimeused")) {
					currentContext.su("DataTypeName", "double");
					currentContext.su("NumericPrecision", "10");
					currentContext.su("NumericScale", "2");
				}
			}
			// Name, unique and autoNumber fields are marked indexed, and only unique fields are
			// also marked isunique.
			if (SafeStringUtil.yH(field.Gk("nameField"), false) || SafeStringUtil.yH(field.Gk("unique"), false) || SafeStringUtil.yH(field.Gk("autoNumber"), false)) {
				if (SafeStringUtil.yH(field.Gk("unique"), false)) {
					currentContext.su("isunique", "true");
				}
				currentContext.su("isindexed", "true");
			}
			if (supportNativeDataType && !SafeStringUtil.Pd(type)) {
				currentContext.su("SystemDataType", type);
			}
			// Runs after every attribute is set, because it reads the final DataTypeName, internal
			// and int_dstype values from the row.
			ApplyOverrides(field);
			currentContext.sX(name, name);
			// A polymorphic field gets two string pseudo columns after its own row; for example,
			// WhoId adds WhoIdType and WhoIdExternalFieldName. Only the Type column carries
			// polymorphicnamepointing, set to the relationship name.
			if (namePointing) {
				foreach (string pseudoColumn in new string[]{name + "Type", name + "ExternalFieldName"}) {
					currentContext.IN().Ge(null);
					currentContext.su("ColumnName", pseudoColumn);
					currentContext.su("IsKey", "false");
					currentContext.su("IsNullable", "true");
					currentContext.su("ColumnSize", "2000");
					currentContext.su("NumericScale", "0");
					currentContext.su("DataTypeName", "String");
					currentContext.su("IsPseudoColumn", "true");
					currentContext.su("IsReadOnly", "false");
					if (pseudoColumn.EndsWith("ExternalFieldName")) {
						description = "Specifies the external field name of the '" + name + "' polymorphic field to use in an INSERT/UPDATE/UPSERT statement";
					} else {
						description = "Specifies the type of the '" + name + "' polymorphic field to use in the statement.";
						currentContext.su("polymorphicnamepointing", relationshipName);
					}
					currentContext.su("Description", description);
					currentContext.IM();
				}
			}
		}
		/// <summary>
		/// Writes the column name in one of three modes. In display-name mode the label is made
		/// unique against usedColumnNames. In suffix-stripping mode, custom-suffixed names get a
		/// base built from name and Length - 3. Otherwise the raw name is written and not recorded
		/// in usedColumnNames.
		/// </summary>
		protected internal void WriteColumnName(IOptionBag field, string name) {
			string columnName;
			if (useDisplayNames) {
				columnName = SalesforceCommand.MakeUniqueName(usedColumnNames, field.Gk("label"));
				currentContext.su("columnname", columnName);
				usedColumnNames.Add(columnName.ToLower());
			} else if (stripCustomSuffix) {
				if (SalesforceCommand.IsCustomSuffixed(name)) {
					columnName = SalesforceCommand.MakeUniqueNameWithSuffix(usedColumnNames, ColumnPathHelper.d(name, 0, name.Length - 3), name);
					currentContext.su("columnname", columnName);
					usedColumnNames.Add(columnName.ToLower());
				} else {
					currentContext.su("columnName", name);
					usedColumnNames.Add(name.ToLower());
				}
			} else {
				currentContext.su("columnname", name);
			}
		}
		/// <summary>
		/// Called only for base64 fields whose length is "0". Each table group has a pair of sizes,
		/// and reportBinaryType selects the first value of the pair. For example, Attachment gives
		/// 26214400 with it and 35000000 without.
		/// </summary>
		private string GetBinaryColumnSize() {
			string size;
			if (SafeStringUtil.yA(tableNameLower, "StaticResource") || SafeStringUtil.yA(tableNameLower, "Document") || SafeStringUtil.yA(tableNameLower, "QuoteDocument") || SafeStringUtil.yA(tableNameLower, "MailmergeTemplate") || SafeStringUtil.yA(tableNameLower, "Scontrol")) {
				size = (reportBinaryType ? "5242880" : "7000000");
			} else if (SafeStringUtil.yA(tableNameLower, "ContentVersion")) {
				size = (reportBinaryType ? "52428800" : "70000000");
			} else if (SafeStringUtil.yA(tableNameLower, "Attachment")) {
				size = (reportBinaryType ? "26214400" : "35000000");
			} else {
				size = (reportBinaryType ? "5242800" : "7000000");
			}
			return size;
		}
		/// <summary>
		/// FullPath, FolderPath and Base64Data are always added; ObjectId, FileName and
		/// LightningMode are added only when yW matches attachment. The description embeds
		/// objectName, so attachment yields "attachment#TEMP".
		/// </summary>
		private void WriteUploadPseudoColumns(IExecutionContext executionContext) {
			string description = "Pseudo column which is used to fill a " + objectName + "#TEMP temporary table, which is then used to upload multiple " + objectName + "s using the Upload" + objectName + " stored procedure. See documentation for an example.";
			WritePseudoColumn(executionContext, "FullPath", description);
			WritePseudoColumn(executionContext, "FolderPath", description);
			WritePseudoColumn(executionContext, "Base64Data", description);
			if (SafeStringUtil.yW(objectName, "attachment")) {
				WritePseudoColumn(executionContext, "ObjectId", description);
				WritePseudoColumn(executionContext, "FileName", description);
				WritePseudoColumn(executionContext, "LightningMode", description);
			}
		}
		/// <summary>
		/// Every upload pseudo column has the same shape: a writable, nullable, non-key String of
		/// size 2000. IM is called after each one.
		/// </summary>
		private void WritePseudoColumn(IExecutionContext executionContext, string columnName, string description) {
			executionContext.su("ColumnName", columnName);
			executionContext.su("IsKey", "false");
			executionContext.su("IsNullable", "true");
			executionContext.su("ColumnSize", "2000");
			executionContext.su("NumericScale", "0");
			executionContext.su("DataTypeName", "String");
			executionContext.su("IsPseudoColumn", "true");
			executionContext.su("IsReadOnly", "false");
			executionContext.su("Description", description);
			executionContext.IM();
		}
		/// <summary>
		/// highScaleNumber wins with "8", then a positive scaleOverride, then the field's own
		/// scale. For example, scaleOverride 4 gives "4" unless highScaleNumber is set.
		/// </summary>
		private string GetScale(IOptionBag field) {
			string scale;
			if (SafeStringUtil.yH(field.Gk("highScaleNumber"), false)) {
				scale = "8";
			} else if (scaleOverride > 0) {
				scale = "" + scaleOverride;
			} else {
				scale = field.Gk("scale");
			}
			return scale;
		}
		/// <summary>
		/// For a calculated field under maxFormulaPrecision, the matching ceiling is used,
		/// bypassing precisionOverride. For example, a calculated double with maxDoublePrecision 15
		/// gives "15". Otherwise a positive precisionOverride applies, and then the field's
		/// precision.
		/// </summary>
		private string GetPrecision(IOptionBag field, string dataType) {
			if (maxFormulaPrecision && SafeStringUtil.yH(field.Gk("calculated"), false)) {
				if (maxDoublePrecision != -1 && "double".Equals(dataType)) {
					return "" + maxDoublePrecision;
				}
				if (maxDecimalPrecision != -1 && "decimal".Equals(dataType)) {
					return "" + maxDecimalPrecision;
				}
			}
			string precision;
			if (precisionOverride > 0) {
				precision = "" + precisionOverride;
			} else {
				precision = field.Gk("precision");
			}
			return precision;
		}
		/// <summary>
		/// Entries are separated by ';' and each must have the form TABLE:COLUMN(SIZE). For
		/// example, "Account:Name(100)" stores key "account:name" with value "100". A missing colon
		/// or parenthesis, an empty part, or a negative or unparsable size throws
		/// ConfigurationError.
		/// </summary>
		private void ParseMetadataOverride(string overrideSpec) {
			string[] entries = SafeStringUtil.yD(overrideSpec, true, ';');
			int colonIndex, openIndex, closeIndex;
			string table, column, size;
			int sizeValue;
			// An empty split result leaves metadataOverrides null, so ApplyOverrides only applies
			// the numbersAsDecimals step.
			if (entries == null || entries.Length == 0) {
				return;
			}
			metadataOverrides = new ConnectorTypeMap<string, string>();
			foreach (string entry in entries) {
				colonIndex = entry.IndexOf(':');
				if (colonIndex == -1) {
					throw new ConfigurationError("Salesforce", "Invalid MetadataOverride spec '" + entry + "'. Must be in the form TABLE:COLUMN(SIZE)");
				}
				openIndex = entry.IndexOf('(', colonIndex);
				if (openIndex == -1) {
					throw new ConfigurationError("Salesforce", "Invalid MetadataOverride spec '" + entry + "'. Must be in the form TABLE:COLUMN(SIZE)");
				}
				closeIndex = entry.IndexOf(')', openIndex);
				if (closeIndex == -1) {
					throw new ConfigurationError("Salesforce", "Invalid MetadataOverride spec '" + entry + "'. Must be in the form TABLE:COLUMN(SIZE)");
				}
				table = ColumnPathHelper.d(entry, 0, colonIndex).Trim();
				column = ColumnPathHelper.d(entry, colonIndex + 1, openIndex).Trim();
				size = ColumnPathHelper.d(entry, openIndex + 1, closeIndex).Trim();
				if (SafeStringUtil.Pd(table) || SafeStringUtil.Pd(column) || SafeStringUtil.Pd(size)) {
					throw new ConfigurationError("Salesforce", "Invalid MetadataOverride spec '" + entry + "'. Must have non-empty table, column and size.");
				}
				try {
					sizeValue = SafeStringUtil.yk(size, 0);
				} catch (Exception) {
					// A failed parse is mapped to -1 so that it fails the size check below. The
					// stored value is the trimmed text, not sizeValue.
					sizeValue = -1;
				}
				if (sizeValue < 0) {
					throw new ConfigurationError("Salesforce", "Invalid MetadataOverride spec '" + entry + "'. Must have a size >= 0.");
				}
				metadataOverrides.hA((table + ":" + column).ToLower(), size);
			}
		}
		/// <summary>
		/// First, with numbersAsDecimals set, a double column is turned into a decimal and gets
		/// decimal precision and scale. This happens before the override lookup, so that lookup
		/// sees decimal. The override key is objectName plus the raw field name.
		/// </summary>
		public void ApplyOverrides(IOptionBag field) {
			IOptionBag row = currentContext.IN();
			string internalName, dataType, key, overrideValue, soapType;
			if (numbersAsDecimals && "double".Equals(row.Gk("DataTypeName"))) {
				row.Ts("DataTypeName", "decimal");
				row.Ts("NumericPrecision", GetPrecision(field, "decimal"));
				row.Ts("NumericScale", GetScale(field));
			}
			if (metadataOverrides == null) {
				return;
			}
			internalName = row.Gk("internal");
			dataType = row.Gk("DataTypeName");
			key = (objectName + ":" + internalName).ToLower();
			if (!metadataOverrides.ContainsKey(key)) {
				return;
			}
			overrideValue = metadataOverrides.U(key);
			// A decimal override sets NumericScale. A string override sets ColumnSize, except for
			// tns:ID fields. Other types ignore the override; for example, "Account:Name(100)" on
			// a string Name column gives ColumnSize 100.
			if (SafeStringUtil.yA(dataType, "decimal")) {
				currentContext.su("NumericScale", overrideValue);
			} else if (SafeStringUtil.yA(dataType, "string")) {
				soapType = row.Gk("int_dstype");
				if (!SafeStringUtil.yA(soapType, "tns:ID")) {
					currentContext.su("ColumnSize", overrideValue);
				}
			}
		}
	}
}
