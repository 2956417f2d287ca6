/*
 * Produces schema rows describing the columns of one Salesforce object table. Initialize turns
 * connection properties into flags and parses the metadata override spec. Run then either hands
 * report tables to a report column handler, or runs the object describe with this instance as
 * listener and afterwards adds pseudo columns. AddColumnMetadata maps one field's describe
 * attributes onto schema columns: type name, precision, scale, size, key, read-only and nullable
 * flags, and description. After that it applies numeric and override adjustments. When the bulk
 * API flag is set, fields are collected first and replayed at the end of Run.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;
using System.Data.Common;

namespace SalesforceConnector {
	internal class TableColumnMapper : SalesforceDataLoader, IOperation, IBulkResultListener {
	/// <summary>
	/// Lower-cased in Initialize for comparisons, while originalTableName keeps the spelling as
	/// requested and is what the TableName column reports.
	/// </summary>
	private string tableName = "";
	protected internal string originalTableName = "";

	private IStatementContext statement;
	private LookupMap<string, string> metadataOverrides;
	private MetadataObjectLoader metadataLoader;
	private string objectName;
	private bool skipFormulaFields;
	/// <summary>
	/// Field records held back while useBulkApi is set, and replayed at the end of Run.
	/// </summary>
	private ObjectList<IResultRow> deferredFields = new ObjectList<IResultRow>();
	/// <summary>
	/// Lower-cased names that other fields list as their compoundFieldName, used during replay to
	/// drop those compound parent fields.
	/// </summary>
	private PropertyCollection compoundFieldNames = new PropertyCollection();
	private bool useBulkApi = false;
	private bool exactPicklistLength = false;
	/// <summary>
	/// A value of -1 means no override; GetPrecision and GetScale only use values above zero.
	/// </summary>
	private int precisionOverride = -1;
	private int scaleOverride = -1;
	private ObjectList<string> usedColumnNames = new ObjectList<string>();
	private bool disableIsDbGenerated = false;
	private bool reportBinaryType = false;
	private bool alwaysNullable = false;
	private bool supportNativeDataType = false;
	private bool numbersAsDecimals = false;
	private bool maxFormulaPrecision = false;
	/// <summary>
	/// Stays at -1 unless maxFormulaPrecision is set and the type lookup in Initialize succeeds.
	/// </summary>
	private int maxDoublePrecision = -1;
	private int maxDecimalPrecision = -1;
	public string GetSourceName() {
		string sourceName = "";
		return sourceName;
    }

	protected internal override void Initialize(IStatementContext context) {
		statement = context;
		// base.Initialize runs before any connectionInfo or requestSettings property is read
		// below.
		base.Initialize(context);
		string overrides = connectionInfo.wP("metadataoverride");
		if (!DataUtils.sg(overrides)) {
			ParseMetadataOverride(overrides);
        }
		this.originalTableName = this.tableName = requestSettings.RP("tableName");
		// A null tableName setting stays null here.
		this.tableName = this.tableName != null ? this.tableName.ToLower() : this.tableName;
		string columnName = context.Dx("ColumnName");
		objectName = this.tableName;
		requestSettings.FZ("fieldname", columnName);
		useBulkApi = DataUtils.Ar(connectionInfo.wP("usebulkapi"), false);
		supportNativeDataType = DataUtils.Ar(connectionInfo.wP("SupportNativeDataType"), false);
		disableIsDbGenerated = DataUtils.Ar(connectionInfo.wP("disableisdbgenerated"), false);
		// Both properties are consulted: skipformulafields is read with false as its default and
		// _skipformulafields with true, so setting the latter to false cancels the former.
		skipFormulaFields = DataUtils.Ar(connectionInfo.wP("skipformulafields"), false) && DataUtils.Ar(connectionInfo.wP("_skipformulafields"), true);
		precisionOverride = DataUtils.Ae(connectionInfo.wP("precisionoverride"), -1);
		scaleOverride = DataUtils.Ae(connectionInfo.wP("scaleoverride"), -1);
		reportBinaryType = DataUtils.Ar(connectionInfo.wP("reportbinarytype"), false);
		alwaysNullable = DataUtils.Ar(connectionInfo.wP("alwaysnullable"), false);
		maxFormulaPrecision = DataUtils.Ar(connectionInfo.wP("maxformulaprecision"), false);
		numbersAsDecimals = DataUtils.Ar(connectionInfo.wP("DBAmpNumbersAsDecimals"), false);
		exactPicklistLength = DataUtils.Ar(connectionInfo.wP("ReportExactPicklistLength"), false);
		objectName = SalesforceDataLoader.ResolveObjectName(useDisplayOrStrippedNames, connectionInfo, this.tableName);
		if (maxFormulaPrecision) {
			var typeInfo = connectionInfo.Pl();
			try {
				// The result for code 8 fills maxDoublePrecision and the result for code 7 fills
				// maxDecimalPrecision. A lookup that throws leaves its limit at -1, which
				// GetPrecision treats as unset.
				var info = typeInfo.A(8, null, null, null, false);
				maxDoublePrecision = info.f;
			} catch (Exception) {
			}

			try {
				var info = typeInfo.A(7, null, null, null, false);
				maxDecimalPrecision = info.f;
			} catch (Exception) {
			}

		}
		requestSettings.FZ("objectname", objectName);
	}
	public virtual void Run(IStatementContext context) {
		Initialize(context);
		//
		// Populate the metadata for the table.
		//
        if (ReportHelper.IsReportEnabled(connectionInfo, this.tableName)) {
			context.FK(new DescribeColumnsHandler(), requestSettings);
			return;
        }

		bool isDesc = DataUtils.AM(requestSettings.RP("IncludeMetadataDescription"), "Columns") || DataUtils.AM(requestSettings.RP("IncludeMetadataDescription"), "TablesAndColumns");
        if (isDesc) {
			ObjectList<string> oTL = new ObjectList<string>();
			oTL.Add(this.objectName);
			// metadataLoader has to be set before the describe, because AddColumnMetadata only
			// uses it for descriptions when it is non-null.
			this.metadataLoader = new MetadataObjectLoader(oTL);
			context.FK(this.metadataLoader, requestSettings);
        }
		context.jY(new DescribeObjectOperation(), requestSettings, this, context.xN());
		//
		// Now add the psuedo columns.
		//
		AddPseudoColumn(context, "SOQL", "Specifies the SOQL query to execute against the Salesforce servers. If this pseudo column is set from the WHERE clause it will take precedence over the original query.");
		AddPseudoColumn(context, "ExternalIdColumn", "Specifies the external Id column to use if performing an insert. If this value is specified, upsert will be used when the INSERT command is called.");
		AddPseudoColumn(context, "FilterScope", "Optional scope to limit the records returned from queries. This property can take one of these values: Delegated, Everything, Mine, MineAndMyGroups, My_Territory, My_Team_Territory, or Team.");

        // The upload pseudo columns are added only for the document, attachment and
        // contentdocument objects.
        if (StringHelper.A(this.objectName, "document") || StringHelper.A(this.objectName, "attachment") || StringHelper.A(this.objectName, "contentdocument")) {
			AddUploadColumns(context);
        }
		if (useBulkApi) {
			// The flag is cleared before the replay so that AddColumnMetadata writes each field
			// instead of deferring it again.
			useBulkApi = false;
			IFieldEnumerator<IResultRow> m = this.deferredFields.A();
            try {
				while (m.MoveNext()) {
					IResultRow field = m.Current;
                    // A field is skipped when another field lists it as its compoundFieldName and
                    // its own type is address or location. For example, an address-typed
                    // BillingAddress named by BillingStreet is dropped, while BillingStreet is
                    // written.
                    if (!(compoundFieldNames.ContainsKey(field.RP("name").ToLower()) && (DataUtils.AL(field.RP("type"), "").Equals("address") || DataUtils.AL(field.RP("type"), "").Equals("location")))) {
						this.AddColumnMetadata(field);
                    }
                }
            } finally {
                if (m != null) {
					((IDisposable)m).Dispose();
                }
            }
        }
	}
	public virtual void AddColumnMetadata(IResultRow field) {
		// In bulk mode every field is only recorded here, and its compound parent name is noted,
		// so the later replay can leave the parents out.
		if (useBulkApi) {
			if (!DataUtils.sg(field.RP("compoundFieldName"))) {
				compoundFieldNames.B(field.RP("compoundFieldName").ToLower(), "");
            }
			this.deferredFields.Add(field);
			return;
		}
        statement.xo().RF(null);
        // Calculated (formula) fields produce no row at all when skipFormulaFields is set.
        if (skipFormulaFields && DataUtils.Ar(field.RP("calculated"), false)) {
			return;
        }
        statement.Fj("relationshipnames", field.RP("relationshipnames"));
        statement.Fj("childtableRelatedFields", field.RP("childtableRelatedFields"));
        statement.Fj("childtables", field.RP("childtables"));
        statement.Fj("compoundfieldname", field.RP("compoundFieldName"));
        statement.Fj("objectname", field.RP("objectname"));
        statement.Fj("BaseCatalogName", connectionInfo.KZ());
        statement.Fj("BaseSchemaName", connectionInfo.wS());
        statement.Fj("TableName", this.originalTableName);
		string fieldName = field.RP("name");
		// The key flags depend on the field being named ID; idEnabled is read with true as its
		// default, so only an explicit false turns them off.
		bool isId = StringHelper.A(fieldName, "ID") && DataUtils.Ar(field.RP("idEnabled"), true);
        if (isId) {
			statement.Fj("iskey", "true");
			statement.Fj("isindexed", "true");
			statement.Fj("isunique", "true");
        } else {
			statement.Fj("iskey", "false");
        }
		AddColumnName(field, fieldName);
		int referenceCount = field.Ra("referenceto");
		SqlBuilder references = new SqlBuilder();
		// Joins all reference targets with commas, for example "User,Group".
		for (int i = 0; i < referenceCount; i++) {
            if (i > 0) {
				references.Rb(",");
            }
			references.Rb(field.Fb("referenceto", i));
        }
        statement.Fj("referenceto", references.ToString());
        // Only a single target yields a references value such as "[Account].[Id]". No target or
        // several targets leave references empty.
        if (references.X() > 0 && references.t(",") == -1) {
			references = new SqlBuilder("[" + references + "].[Id]");
			statement.Fj("references", references.ToString());
        } else {
			statement.Fj("references", "");
        }
		string relationshipName = field.RP("relationshipname");
        if (relationshipName == null) {
			relationshipName = "";
        }
        statement.Fj("custom", field.RP("custom"));
        statement.Fj("namepointing", field.RP("namepointing"));
		bool namePointing = DataUtils.Ar(field.RP("namepointing"), false);
		bool polymorphicKey = DataUtils.Ar(field.RP("polymorphicForeignKey"), false);
        // When exactly one of namepointing and polymorphicForeignKey is true, a relationship name
        // exists and the field points at several targets, the relationship name is cleared.
        // FolderId keeps its relationship name.
        if (((namePointing && !polymorphicKey) || (!namePointing && polymorphicKey)) && !DataUtils.sg(relationshipName) && references.ToString().IndexOf(',') > -1) {
            if (!fieldName.Equals("FolderId")) {
				relationshipName = "";
            }
        }
        statement.Fj("relationshipName", relationshipName);
		string soapType = field.RP("soaptype");
		string fieldType = field.RP("type");
        if (StringHelper.A(fieldType, "address") || StringHelper.A(fieldType, "location")) {
            if (aggregateCompoundFields) {
                statement.Fj("compoundfieldtype", soapType.ToLower());
            } else {
				// Without aggregateCompoundFields an address or location field returns here, after
				// its relationship columns were set but before its type columns and the FE call.
				return;
            }
        } else if (StringHelper.A(fieldType, "complexvalue")) {
			statement.Fj("xmlcompoundfieldname", fieldName);
        }
        statement.Fj("sf_type", fieldType);
        statement.Fj("int_DSType", soapType);
        statement.Fj("idLookup", field.RP("idLookup"));
        statement.Fj("defaultedOnCreate", DataUtils.AL(field.RP("defaultedOnCreate"), "false"));
        statement.Fj("inlineHelpText", field.RP("inlineHelpText"));
        statement.Fj("externalId", "" + DataUtils.Ar(field.RP("externalId"), false));
        statement.Fj("IsAutoIncrement", "" + DataUtils.Ar(field.RP("autonumber"), false));
        statement.Fj("calculated", ("" + DataUtils.Ar(field.RP("calculated"), false)).ToLower());
        statement.Fj("calculatedformula", field.RP("calculatedformula"));
		bool isString = false;
        if (StringHelper.A(soapType, "xsd:double")) {
            string dataType;
            // Currency doubles become decimal unless CurrencyFieldsAsDouble is set, and either way
            // they are flagged iscurrency.
            if ("currency".Equals(fieldType)) {
                statement.Fj("iscurrency", "true");
                if (DataUtils.Ar(connectionInfo.wP("CurrencyFieldsAsDouble"), false)) {
					dataType = "double";
				} else {
					dataType = "decimal";
				}
            } else {
                dataType = "double";
            }
            statement.Fj("DataTypeName", dataType);
            statement.Fj("NumericPrecision", GetPrecision(field, dataType));
            statement.Fj("NumericScale", GetScale(field));
        } else if (StringHelper.A(soapType, "xsd:boolean")) {
            if (DataUtils.Ar(connectionInfo.wP("DBAmpBooleansAsStrings"), false)) {
                statement.Fj("DataTypeName", "string");
                // Size 5 holds the longer of the two strings, "false".
                statement.Fj("ColumnSize", "5");
            } else {
                statement.Fj("DataTypeName", "boolean");
            }
        } else if (StringHelper.A(soapType, "xsd:int")) {
            statement.Fj("DataTypeName", "int");
            statement.Fj("NumericPrecision", field.RP("digits"));
            statement.Fj("NumericScale", field.RP("scale"));
        } else if (StringHelper.A(soapType, "xsd:date")) {
            statement.Fj("DataTypeName", "date");
        } else if (StringHelper.A(soapType, "xsd:datetime")) {
            statement.Fj("DataTypeName", "datetime");
        } else if (StringHelper.A(soapType, "xsd:time")) {
            statement.Fj("DataTypeName", "time");
            statement.Fj("datatype", "time");
        } else if (reportBinaryType && StringHelper.A(soapType, "xsd:base64Binary")) {
            statement.Fj("DataTypeName", "binary");
        } else {
            statement.Fj("DataTypeName", "string");
            // isString is what makes a zero length default to 2000 further down.
            isString = true;
        }
		string maskType = field.RP("masktype");
        if (!DataUtils.sg(field.RP("length")) && !DataUtils.sg(maskType)) {
			// Masked fields get a minimum size: ssn or sin 11, creditCard 19, nino 13. For
			// example, masktype ssn with length 9 writes columnsize 11, while length 20 keeps 20.
			int length = DataUtils.Ae(field.RP("length"), 2000);
            if ((maskType.Equals("ssn") || maskType.Equals("sin")) && length < 11) {
				length = 11;
            } else if (maskType.Equals("creditCard") && length < 19) {
				length = 19;
            } else if (maskType.Equals("nino") && length < 13) {
				length = 13;
            }
            statement.Fj("columnsize", "" + length);
        } else {
			string lengthText = field.RP("length");
            // A length of "0" means binary fields get their per-table size and string fields get
            // 2000; other types get no columnsize.
            if ("0".Equals(lengthText)) {
                if ("xsd:base64Binary".Equals(soapType)) {
                    statement.Fj("columnsize", GetBinaryColumnSize());
                } else if (isString) {
                    statement.Fj("columnsize", "2000");
                }
            } else if (StringHelper.A(fieldType, "picklist")) {
                // Picklists report 255 unless ReportExactPicklistLength asks for the described
                // length.
                if (exactPicklistLength) {
                    statement.Fj("columnsize", lengthText);
                } else {
                    statement.Fj("columnsize", "" + 255);
                }
            } else {
                statement.Fj("columnsize", lengthText);
            }
        }
		string updateable = field.RP("updateable");
		string nillable = field.RP("nillable");
		string createable = field.RP("createable");
        // A field is read-only only when neither updateable nor createable is "true".
        if (updateable != null && StringHelper.A(updateable, "true")) {
            statement.Fj("isreadonly", "false");
        } else if (createable != null && StringHelper.A(createable, "true")) {
            statement.Fj("isreadonly", "false");
        } else {
            statement.Fj("isreadonly", "true");
        }
        statement.Fj("iscreateable", createable);
        statement.Fj("isupdateable", updateable);
		bool dbGenerated = DataUtils.Ar(field.RP("defaultedOnCreate"), false);
        // With disableisdbgenerated set, a defaultedOnCreate field still counts as generated only
        // if it is neither updateable nor nillable.
        if (dbGenerated && disableIsDbGenerated) {
			dbGenerated = "false".Equals(updateable) && "false".Equals(nillable);
        }
        statement.Fj("isdbgenerated", "" + dbGenerated);
        // alwaysNullable makes every column nullable except the ID key. Otherwise the two
        // last-modified fields are forced nullable whatever the describe says.
        if (alwaysNullable) {
            if (isId) {
				nillable = "false";
            } else {
				nillable = "true";
            }
        } else if (DataUtils.AM(fieldName, "lastmodifieddate") || DataUtils.AM(fieldName, "lastmodifiedbyid")) {
			nillable = "true";
        }
        if (nillable != null && StringHelper.A(nillable, "true")) {
            statement.Fj("isnullable", "true");
        } else {
            statement.Fj("isnullable", "false");
        }
		string description;
		string labelOnly = connectionInfo.wP("GetLabelOnly");
        // Description precedence: the plain label when GetLabelOnly is true, then the loader's
        // text when descriptions were requested, otherwise a sentence built from the label.
        if (labelOnly != null && labelOnly.ToLower().Equals("true")) {
            description = field.RP("label");
        } else if (this.metadataLoader != null) {
            description = this.metadataLoader.GetColumnDescription(objectName, field.RP("name"));
        } else {
            description = MessageResources.FormatMessage("Label {0} corresponds to this field.", new object[] { field.RP("label") });
        }
        statement.Fj("description", description);
        statement.Fj("label", field.RP("label"));
        statement.Fj("internal", fieldName);
        statement.Fj("isgroupable", field.RP("groupable"));
        statement.Fj("other:filterable", field.RP("filterable"));
        statement.Fj("sortable", field.RP("sortable"));
        statement.Fj("other:aggregate", field.RP("aggregatable"));
        statement.Fj("caseSensitive", isId ? "true" : field.RP("caseSensitive"));
        statement.Fj("isPolymorphic", field.RP("namePointing"));
        // On the site table these two fields are given double with precision 10 and scale 2,
        // overriding what the type mapping above set.
        if (this.tableName.Equals("site")) {
            if (fieldName.ToLower().Equals("dailybandwidthused") || fieldName.ToLower().Equals("dailyrequesttimeused")) {
                statement.Fj("DataTypeName", "double");
                statement.Fj("NumericPrecision", "10");
                statement.Fj("NumericScale", "2");
            }
        }
        // Name, unique and autonumber fields are all marked indexed, but only unique fields are
        // marked isunique.
        if (DataUtils.Ar(field.RP("nameField"), false) || DataUtils.Ar(field.RP("unique"), false) || DataUtils.Ar(field.RP("autoNumber"), false)) {
            if (DataUtils.Ar(field.RP("unique"), false)) {
                statement.Fj("isunique", "true");
            }
            statement.Fj("isindexed", "true");
        }
        if (supportNativeDataType && !DataUtils.sg(fieldType)) {
            statement.Fj("SystemDataType", fieldType);
        }
        // This has to follow all the type columns, because ApplyNumericOverrides reads
        // DataTypeName, internal and int_dstype back from the current row.
        ApplyNumericOverrides(field);
        statement.FE(fieldName, fieldName);
        // Name-pointing fields get two extra pseudo column rows. A field WhoId yields WhoIdType,
        // which carries the relationship name as polymorphicnamepointing, and
        // WhoIdExternalFieldName.
        if (namePointing) {
			string[] pseudoNames = { fieldName + "Type", fieldName + "ExternalFieldName"};
            for (int n = 0; n < pseudoNames.Length; n++) {
				string pseudoName = pseudoNames[n];
				statement.xo().RF(null);
				statement.Fj("ColumnName", pseudoName);
				statement.Fj("IsKey", "false");
				statement.Fj("IsNullable", "true");
				statement.Fj("ColumnSize", "2000");
				statement.Fj("NumericScale", "0");
				statement.Fj("DataTypeName", "String");
				statement.Fj("IsPseudoColumn", "true");
				statement.Fj("IsReadOnly", "false");
                if (pseudoName.EndsWith("ExternalFieldName")) {
					description = "Specifies the external field name of the '" + fieldName + "' polymorphic field to use in an INSERT/UPDATE/UPSERT statement";
                } else {
                    description = "Specifies the type of the '" + fieldName + "' polymorphic field to use in the statement.";
                    statement.Fj("polymorphicnamepointing", relationshipName);
                }
                statement.Fj("Description", description);
                statement.xI();
            }
        }
	}

	/// <summary>
	/// With display names, the label is made unique against the names already used. With
	/// stripCustomSuffix, a suffixed name loses its last three characters and is made unique the
	/// same way. Otherwise the API name is used as is. Only the first two modes record lower-cased
	/// names in usedColumnNames.
	/// </summary>
	protected internal void AddColumnName(IResultRow field, string pFieldName) {
		if (useDisplayNames) {
			string cn = SalesforceDataLoader.MakeUniqueName(this.usedColumnNames, field.RP("label"));
			statement.Fj("columnname", cn);
			this.usedColumnNames.Add(cn.ToLower());
		} else if (stripCustomSuffix) {
			if (SalesforceDataLoader.HasCustomSuffix(pFieldName)) {
				string cn = SalesforceDataLoader.MakeUniqueNameWithSuffix(this.usedColumnNames, StringHelper.J(pFieldName, 0, pFieldName.Length - 3), pFieldName);
				statement.Fj("columnname", cn);
				this.usedColumnNames.Add(cn.ToLower());
			} else {
				statement.Fj("columnName", pFieldName);
				this.usedColumnNames.Add(pFieldName.ToLower());
			}
		} else {
			statement.Fj("columnname", pFieldName);
        }
	}

    /// <summary>
    /// Each table group has two sizes, and the first is chosen when reportBinaryType is set. Tables
    /// not listed use the last pair.
    /// </summary>
    private string GetBinaryColumnSize() {
        string retval;
        if (DataUtils.AM(this.tableName, "StaticResource") || DataUtils.AM(this.tableName, "Document")
            || DataUtils.AM(this.tableName, "QuoteDocument") || DataUtils.AM(this.tableName, "MailmergeTemplate")
            || DataUtils.AM(this.tableName, "Scontrol")) {
			retval = reportBinaryType ? "" + 5242880 : "" + 7000000;
        } else if (DataUtils.AM(this.tableName, "ContentVersion")) {
			retval = reportBinaryType ? "" + 52428800 : "" + 70000000;
        } else if (DataUtils.AM(this.tableName, "Attachment")) {
			retval = reportBinaryType ? "" + 26214400 : "" + 35000000;
        } else {
			retval = reportBinaryType ? "" + 5242800 : "" + 7000000;
		}
		return retval;
	}

	/// <summary>
	/// Document, attachment and contentdocument objects get FullPath, FolderPath and Base64Data.
	/// Attachments also get ObjectId, FileName and LightningMode, all with the same description.
	/// </summary>
	private void AddUploadColumns(IStatementContext context) {
		string f = "Pseudo column which is used to fill a " + objectName
				+ "#TEMP temporary table, which is then used to upload multiple " + objectName + "s using the Upload" + objectName
				+ " stored procedure. See documentation for an example.";
        AddPseudoColumn(context, "FullPath", f);
        AddPseudoColumn(context, "FolderPath", f);
        AddPseudoColumn(context, "Base64Data", f);
        if (DataUtils.Ak(objectName, "attachment")) {
            AddPseudoColumn(context, "ObjectId", f);
            AddPseudoColumn(context, "FileName", f);
            AddPseudoColumn(context, "LightningMode", f);
        }
	}

	/// <summary>
	/// Each pseudo column is a nullable, writable, non-key string of size 2000 with scale 0, and is
	/// finished with its own xI call.
	/// </summary>
	private void AddPseudoColumn(IStatementContext context, string colName, string desc) {
		context.Fj("ColumnName", colName);
		context.Fj("IsKey", "false");
		context.Fj("IsNullable", "true");
		context.Fj("ColumnSize", "2000");
		context.Fj("NumericScale", "0");
		context.Fj("DataTypeName", "String");
		context.Fj("IsPseudoColumn", "true");
		context.Fj("IsReadOnly", "false");
		context.Fj("Description", desc);
		context.xI();
	}

	/// <summary>
	/// Precedence is a highScaleNumber field giving scale 8, then a scaleOverride above zero, then
	/// the field's own scale; an override of 0 is ignored.
	/// </summary>
	protected internal string GetScale(IResultRow field) {
        if (DataUtils.Ar(field.RP("highScaleNumber"), false)) {
			return "8";
		} else if (scaleOverride > 0) {
			return "" + scaleOverride;
		} else {
			return field.RP("scale");
        }
    }

	protected internal string GetPrecision(IResultRow field, string dataType) {
        // && binds tighter than ||, so the condition is (maxFormulaPrecision and calculated) or
        // currency. Because the limits are only set when maxFormulaPrecision is on, a currency
        // decimal with maxDecimalPrecision 38 returns "38", and otherwise falls through to
        // precisionOverride or the field's precision.
        if (maxFormulaPrecision && DataUtils.Ar(field.RP("calculated"), false) || DataUtils.AM(field.RP("type"), "currency")) {
            if (maxDoublePrecision != -1 && "double".Equals(dataType)) return "" + maxDoublePrecision;
            if (maxDecimalPrecision != -1 && "decimal".Equals(dataType)) return "" + maxDecimalPrecision;
        }
        if (precisionOverride > 0) {
            return "" + precisionOverride;
        } else {
            return field.RP("precision");
        }
    }

	/// <summary>
	/// Reads ';'-separated TABLE:COLUMN(SIZE) entries into a map keyed by lower-cased
	/// "table:column", holding the size text. For example, "Account:Name(100);Lead:Score(4)" gives
	/// account:name→"100" and lead:score→"4". The first malformed entry throws SoapFaultException.
	/// </summary>
	private void ParseMetadataOverride(string spec) {
		string[] entries = DataUtils.FY(spec, true, ';');
        if (entries == null || entries.Length == 0) {
			return;
        }
        metadataOverrides = new LookupMap<string, string>();
		int n = 0;
		while (n < entries.Length) {
			string entry = entries[n];
			int colon = entry.IndexOf(':');
			if (colon == -1) {
				throw new SoapFaultException("Salesforce", "Invalid MetadataOverride spec '" + entry + "'. Must be in the form TABLE:COLUMN(SIZE)");
            }
			// The '(' is searched only after the colon, and the ')' only after the '(', so the
			// parts always come out in order.
			int open = entry.IndexOf('(', colon);
			if (open == -1) {
				throw new SoapFaultException("Salesforce", "Invalid MetadataOverride spec '" + entry + "'. Must be in the form TABLE:COLUMN(SIZE)");
            }
			int close = entry.IndexOf(')', open);
			if (close == -1) {
				throw new SoapFaultException("Salesforce", "Invalid MetadataOverride spec '" + entry + "'. Must be in the form TABLE:COLUMN(SIZE)");
            }
			string table = StringHelper.J(entry, 0, colon).Trim();
			string column = StringHelper.J(entry, colon + 1, open).Trim();
			string size = StringHelper.J(entry, open + 1, close).Trim();
			if (DataUtils.sg(table) || DataUtils.sg(column) || DataUtils.sg(size)) {
				throw new SoapFaultException("Salesforce", "Invalid MetadataOverride spec '" + entry + "'. Must have non-empty table, column and size.");
            }
			int sizeValue;
			try {
				sizeValue = DataUtils.Ae(size, 0);
			} catch (Exception) {
				// A size that fails to parse is set to -1 so that it fails the check below.
				sizeValue = -1;
			}

			if (sizeValue < 0) {
				throw new SoapFaultException("Salesforce", "Invalid MetadataOverride spec '" + entry + "'. Must have a size >= 0.");
            }
			string key = (table + ":" + column).ToLower();
			metadataOverrides.aS(key, size);
            n++;
        }
    }

	public void ApplyNumericOverrides(IResultRow field) {
		IResultRow row = statement.xo();
        // With DBAmpNumbersAsDecimals set, double columns are rewritten as decimal, and precision
        // and scale are recomputed for decimal.
        if (numbersAsDecimals) {
            if ("double".Equals(row.RP("DataTypeName"))) {
                row.FZ("DataTypeName", "decimal");
                row.FZ("NumericPrecision", GetPrecision(field, "decimal"));
                row.FZ("NumericScale", GetScale(field));
            }
        }

        if (metadataOverrides == null) {
			return;
        }
		string internalName = row.RP("internal");
		string dataType = row.RP("DataTypeName");
		// The key uses objectName, so the TABLE part of an override entry has to match the
		// resolved object name, ignoring case.
		string key = (objectName + ":" + internalName).ToLower();
		if (!metadataOverrides.ContainsKey(key)) {
			return;
        }
		string size = metadataOverrides.t(key);
		// For decimal columns the override sets the scale, and for string columns the size.
		// ID-typed strings and every other type are left unchanged.
		if (DataUtils.AM(dataType, "decimal")) {
			statement.Fj("NumericScale", size);
		} else if (DataUtils.AM(dataType, "string")) {
			string soapType = row.RP("int_dstype");
			if (DataUtils.AM(soapType, "tns:ID")) {
				return;
            }
            statement.Fj("ColumnSize", size);
        }
	}
}
}
