/*
 * Builds schema result rows for a Salesforce-backed connector. It covers per-column metadata for
 * an object, formula-field definitions, polymorphic foreign keys, API limit figures, and the time
 * window used to read deleted records. Each retriever gets a SchemaOperation, reads connection
 * properties and template parameters from it, and writes rows by adding keys and then calling
 * AddPreparedRow. ObjectsSchemaRetriever does most of the work: it asks a describe retriever for
 * the object's fields, takes each field through AddSchemaInfo, and maps Salesforce types, sizes,
 * flags and descriptions onto column metadata. When the bulk API option is on, it buffers the
 * fields first.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EvdeFen.ADO.Delta_Sharing_2_2
{
	using EvdeFen.Drda.Common;
	using EvdeFen.Common;
	using EvdeFen.Avro.Schema;

	/// <summary>
	/// Works out the time window for reading deleted records of the connector's object. It emits
	/// one row per deleted record, carrying a DELETEBY key and the record's deletion stamp. It both
	/// starts the request and acts as the handler that receives the rows.
	/// </summary>
	internal class DeletedSectionSchemaRetriever : ISectionSchemaRetriever, ISchemaRetriever, ISchemaInfoHandler {
		                              /// <summary>
		                              /// Initialize must run first, because every later step reads
		                              /// this.connector, this.operation, this.section and
		                              /// this.template. The start and end come from the section and
		                              /// fall back to the rangeOverride handling. Unless
		                              /// rangeOverride is set, they are clamped to the last 28 days
		                              /// before the query is issued.
		                              /// </summary>
		                              public void GetSchema(SchemaOperation so)
		                              {
		                                  Initialize(so);
		                                  string objName = this.connector.GetObjectName();

		                                  // The objectname template parameter is the quoted form
		                                  // of the object name, built with the case-sensitivity
		                                  // flag and the tap.
		                                  this.template.SetTemplateParam("objectname", QuoteObjectName(this.caseSensitive, this.operation.Tap, this.connector.GetObjectName()));

		                                  DateTime? startTime = null;
		                                  var startDateRaw = this.section.GetStartDate();
		                                  var endDateRaw = this.section.GetEndDate();
		                                  // A non-empty rangeOverride switches to a fixed-window
		                                  // mode. It supplies a start when neither bound is given,
		                                  // makes a missing end seven days after the start, and
		                                  // turns off the 28-day clamp below.
		                                  var rangeOverride = this.operation.Tap.GetPropertyValue("");
		                                  // A start date on the section always wins.
		                                  // Convert.ToDateTime throws FormatException for text it
		                                  // cannot parse.
		                                  if (!string.IsNullOrEmpty(startDateRaw))
		                                  {
		                                      startTime = Convert.ToDateTime(startDateRaw);
		                                  }
		                                  else if (string.IsNullOrEmpty(endDateRaw) && !string.IsNullOrEmpty(rangeOverride))
		                                  {
		                                      // With no bounds but rangeOverride set, the start is
		                                      // this constant, and the end set later is seven days
		                                      // after it.
		                                      startDateRaw = "2022-01-22T14:57:34 -04:00";
		                                      startTime = Convert.ToDateTime(startDateRaw);
		                                  }

		                                  DateTime endTime;
		                                  if (!string.IsNullOrEmpty(endDateRaw))
		                                  {
		                                      endTime = Convert.ToDateTime(endDateRaw);
		                                  }
		                                  else if (!string.IsNullOrEmpty(rangeOverride))
		                                  {
		                                      // This reparses startDateRaw rather than reading
		                                      // startTime. When the section had no start,
		                                      // startDateRaw was replaced with the constant above,
		                                      // so the end becomes that constant plus seven days.
		                                      endTime = Convert.ToDateTime(startDateRaw).AddDays(7);
		                                  }
		                                  else
		                                  {
		                                      // With neither an end date nor rangeOverride, the
		                                      // window runs up to the current UTC time.
		                                      endTime = DateTime.UtcNow;
		                                  }

		                                  // When GetDeletedTimestamp is set, it replaces the
		                                  // current time as the reference point for the 28-day
		                                  // limit. Otherwise the current UTC time is used.
		                                  var oldestDateRaw = this.operation.Tap.GetPropertyValue("GetDeletedTimestamp");
		                                  DateTime oldestDate;
		                                  if (string.IsNullOrEmpty(oldestDateRaw))
		                                  {
		                                      oldestDate = DateTime.UtcNow;
		                                  }
		                                  else
		                                  {
		                                      oldestDate = Convert.ToDateTime(oldestDateRaw);
		                                  }

		                                  // oldestDate is the earliest instant the deleted-record
		                                  // query may reach. Example: a reference time 30 days
		                                  // after some day D gives an oldestDate of D plus 2 days.
		                                  oldestDate = oldestDate.AddDays(-28);
		                                  // The clamp applies only without rangeOverride. A window
		                                  // that ends before oldestDate returns with no query and
		                                  // no rows. A missing or too-early start is logged as a
		                                  // warning and moved up to oldestDate. Example: with no
		                                  // dates and an empty GetDeletedTimestamp, end is now and
		                                  // start is now minus 28 days.
		                                  if (string.IsNullOrEmpty(rangeOverride))
		                                  {
		                                      if (endTime < oldestDate)
		                                      {
		                                          return;
		                                      }

		                                      if (startTime == null || startTime < oldestDate)
		                                      {
		                                          // The message shows the start as it was before the
		                                          // change, or <NULL> when none was given.
		                                          this.operation.Tap.LogMessage($"The started SystemModstamp is changed to {(startTime == null ? "<NULL>" : SFUtils.ConvertToISO8601DateTimeString((DateTime)startTime))}, since, the GetDeleted operation can only get deleted data from the last {28} days.", EvdeFenLogLevel.Warning);
		                                          startTime = oldestDate;
		                                      }
		                                  }

		                                  // Enforces a window of at least 60 seconds by pushing
		                                  // the end forward. Example: start 10:00:00 and end
		                                  // 10:00:20 give a difference of 20, so the end becomes
		                                  // 10:01:00. An end before the start also lands 60
		                                  // seconds after it: a difference of -30 adds 90 seconds.
		                                  var diffOfTime = (endTime - (DateTime)startTime).TotalSeconds;
		                                  if (diffOfTime < 60)
		                                  {
		                                      endTime = endTime.AddSeconds(60 - diffOfTime);
		                                  }

		                                  // ContentDocument and ContentVersion are read with a
		                                  // plain SOQL query for rows with IsDeleted=true. The
		                                  // query carries the connector's attributes and goes to
		                                  // an objects schema retriever, so the computed window is
		                                  // not used for these two objects.
		                                  if (SFUtils.AreEqual(objName, "ContentDocument") || SFUtils.AreEqual(objName, "ContentVersion"))
		                                  {
		                                      var queryCmd = RDACommand.BuildCommandWithOnlyOnePK("SELECT Id FROM " + objName + " WHERE IsDeleted=true");
		                                      queryCmd.GetProperty().AddAttributes(this.connector.GetAttributes());
		                                      so.Add("query", queryCmd);
		                                      so.ResponseSchema(new SchemaRetriever.ObjectsSchemaRetriever(), this.template);
		                                  }
		                                  else
		                                  {
		                                      // Other objects pass the window as ISO 8601
		                                      // startdate and enddate template parameters.
		                                      // queryParameters is emptied first. This retriever
		                                      // is passed as the handler argument, which matches
		                                      // its AddSchemaInfo.
		                                      template.SetTemplateParam("startdate", SFUtils.ConvertToISO8601DateTimeString((DateTime)startTime));
		                                      template.SetTemplateParam("enddate", SFUtils.ConvertToISO8601DateTimeString(endTime));
		                                      queryParameters.Clear();
		                                      so.PseudoColumnsResponseSchema(new UpdatedDeletedPseudoColumnsRetriever(), template, this);
		                                  }
		                              }

		                              /// <summary>
		                              /// Returns null, since this retriever supplies no command
		                              /// text of its own.
		                              /// </summary>
		                              public string GetCommandText()
		                              {
		                                  string cmdText = null;
		                                  return cmdText;
		                              }

		                              /// <summary>
		                              /// Writes one result row per reported record: a fixed
		                              /// DELETEBY key naming Id and SystemModStamp, and a
		                              /// systemModStamp taken from the record's deletedDate value.
		                              /// </summary>
		                              public void AddSchemaInfo(XVSchemaInfo row)
		                              {
		                                  this.resultSchema.AddKey("DELETEBY", "Id,SystemModStamp");
		                                  this.resultSchema.AddKey("systemModStamp", row.Get("deletedDate"));

		                                  this.resultSchema.AddPreparedRow();
		                              }
	}

	/// <summary>
	/// Emits the formula definitions of calculated columns, one row with TableName, ColumnName and
	/// Formula per column. It does this either for the single table named on the query or for every
	/// table the connection lists.
	/// </summary>
	internal class GetRelationshipsRetriever : ISchemaRetriever {
		                          public void GetSchema(SchemaOperation so)
		                          {
		                              var cmd = (RDACommand)so.Get("query");
		                              var connection = (SFConnection)so.Get("connection");

		                              // A TableName attribute on the query limits the output to
		                              // that table. Without it, every table key returned by the
		                              // connection's catalog-and-schema query is processed in
		                              // turn.
		                              var tableName = DataTapUtils.GetPropertyValue(cmd.GetInfo().GetAttributes(), "TableName");
		                              if (tableName != null)
		                              {
		                                  ExtractRelationships( connection, so, tableName );
		                              }
		                              else
		                              {
		                                  var systemTables = connection.Query( connection.GetCatalog(), connection.GetSchema(), null );
		                                  foreach ( var table in systemTables.GetKeys() )
		                                  {
		                                      ExtractRelationships( connection, so, table.GetTableName() );
		                                  }
		                              }
		                          }

		                          /// <summary>
		                          /// Formula fields are switched on for the schema load and
		                          /// switched back in finally, so an exception still leaves
		                          /// _skipformulafields at true. ObjectsSchemaRetriever reads a
		                          /// property of that name and skips calculated fields only when
		                          /// both it and skipformulafields are true. The value is set to
		                          /// true afterwards, whatever it held before.
		                          /// </summary>
		                          private static void ExtractRelationships( SFConnection connection, SchemaOperation so, string table )
		                          {
		                              try
		                              {
		                                  connection.SetProperty( "_skipformulafields", "false" );
		                                  var result = SFUtils.LoadTableSchema( so, table );
		                                  ExtractFormulaFieldDefinitions( so, result );
		                              }
		                              finally
		                              {
		                                  connection.SetProperty( "_skipformulafields", "true" );
		                              }
		                          }

		                          /// <summary>
		                          /// A column counts as calculated only when its calculated value
		                          /// parses as true. Missing or unparseable values default to
		                          /// false, and the column is skipped.
		                          /// </summary>
		                          private static void ExtractFormulaFieldDefinitions( SchemaOperation so, BaseSchema schema )
		                          {
		                              var keys = schema.GetKeys();
		                              for ( int i = 0; i < keys.Length; i++ )
		                              {
		                                  BaseRow row = keys[i];
		                                  bool calculated = SFUtils.TryParseBoolean(row.Get( "calculated" ), false);
		                                  if ( calculated)
		                                  {
		                                      so.AddKey("TableName", row.GetTableName());
		                                      so.AddKey("ColumnName", row.GetColumnName());
		                                      so.AddKey("Formula", row.Get("calculatedformula"));
		                                      so.AddPreparedRow();
		                                  }
		                              }
		                          }

		                          public string GetCommandText()
		                          {
		                              string cmdText = null;
		                              return cmdText;
		                          }
	}

	/// <summary>
	/// Reports a single row with the current usage, limit and type of the API limit. The LimitInfo
	/// attribute works as a cache: RetrieveLimitInfo runs with a one-row Account query only when
	/// the attribute is absent. The attribute is then read back as a dictionary.
	/// </summary>
	internal class GetLimitInfoRetriever : ISchemaRetriever {
		                           public void GetSchema(SchemaOperation so)
		                           {
		                               if(SFUtils.GetAttribute(so, "LimitInfo") == null)
		                               {
		                                   SFUtils.RetrieveLimitInfo("SELECT Id FROM Account LIMIT 1", (SFConnection)so.Get("connection"));
		                               }
		                               // The dictionary must hold the keys current, limit and
		                               // type. A missing key makes the indexer throw
		                               // KeyNotFoundException.
		                               Dictionary<string, string> limitInfo = (Dictionary<string, string>)SFUtils.GetAttribute(so, "LimitInfo");
		                               var row = so.GetSchemaInfo();
		                               // The schema info row is reset before filling, so no keys
		                               // from an earlier row carry into this one.
		                               row.Reset(null);
		                               row.AddData( "Current", limitInfo["current"] );
		                               row.AddData( "Limit", limitInfo["limit"] );
		                               row.AddData( "Type", limitInfo["type"] );
		                               so.AddPreparedRow();
		                           }

		                           public string GetCommandText()
		                           {
		                               string cmdText = null;
		                               return cmdText;
		                           }
	}

	/// <summary>
	/// Lists polymorphic lookup columns as foreign keys, one row for each table a column can
	/// reference. It does this for a named object or for every table the tap lists.
	/// </summary>
	internal class GetForeignKeysRetriever : ISectionSchemaRetriever, ISchemaRetriever {
		                            public void GetSchema(SchemaOperation so)
		                            {
		                                Initialize(so);
		                                var objectName = so.GetString( "objectName" );

		                                // With no objectName, every table from the tap is
		                                // processed. Any exception inside this block becomes an
		                                // EvdeFenException reading Failed to retrieve tables!,
		                                // including one raised while sending a table's rows.
		                                if ( string.IsNullOrEmpty( objectName ) )
		                                {
		                                    try {
		                                        var catalogueTables = this.operation.Tap.GetTables( null, null, null );

		                                        foreach ( var table in catalogueTables )
		                                        {
		                                            this.SendRelationshipsInfoForTable( so, table.GetTableName() );
		                                        }
		                                    } catch ( Exception ) {
		                                        throw new EvdeFenException( "", "Failed to retrieve tables!" );
		                                    }
		                                }
		                                else
		                                {
		                                    this.SendRelationshipsInfoForTable( so, objectName );
		                                }
		                            }

		                            /// <summary>
		                            /// Only columns whose IsPolymorphic value parses as true are
		                            /// used; columns with missing values are skipped too. The
		                            /// referenceto list is split on commas, and each referenced
		                            /// table yields its own row pointing at that table's Id column.
		                            /// Example: referenceto User,Group gives two rows for the same
		                            /// column, one with ReferencedTableName User and one with
		                            /// Group.
		                            /// </summary>
		                            private void SendRelationshipsInfoForTable( SchemaOperation so, string tableName)
		                            {
		                                var result = SFUtils.LoadTableSchema(so, tableName);
		                                var keys = result.GetKeys();
		                                for ( int i = 0; i < keys.Length; i++ )
		                                {
		                                    BaseRow row = keys[i];
		                                    bool isPolymorphicFK = SFUtils.TryParseBoolean( row.Get( "IsPolymorphic" ), false);
		                                    if ( isPolymorphicFK == false )
		                                    {
		                                        continue;
		                                    }

		                                    string[] referencedTables = SFUtils.Split( row.Get( "referenceto" ), "," );
		                                    string catalogName = row.GetCatalogName();
		                                    string schemaName = row.GetSchemaName();
		                                    string columnName = row.GetColumnName();
		                                    for ( int j = 0; j < referencedTables.Length; j++ )
		                                    {
		                                        so.AddKey("TableName", tableName);
		                                        so.AddKey("ColumnName", columnName);
		                                        // NameMapping builds both key names from the
		                                        // column's catalog and schema, the referenced table
		                                        // and Id. The foreign key name also receives the
		                                        // whole column row.
		                                        so.AddKey("PrimaryKeyName", NameMapping.GetPrimaryKeyTableName(catalogName, schemaName, referencedTables[j], "Id"));
		                                        so.AddKey("ForeignKeyName", NameMapping.GetForeignKeyTableName( row, catalogName, schemaName, referencedTables[j], "Id" ));
		                                        so.AddKey("ReferencedColumnName", "Id");
		                                        so.AddKey("ReferencedTableName", referencedTables[j]);
		                                        so.AddKey("SalesforceType", row.Get("sf_type"));
		                                        so.AddKey("RelationshipName", row.Get("relationshipName"));
		                                        so.AddPreparedRow();
		                                    }
		                                }
		                            }

		                            public string GetCommandText()
		                            {
		                                string cmdText = null;
		                                return cmdText;
		                            }
	}

	/// <summary>
	/// Turns the fields of one object into column metadata rows. It reads options from connection
	/// properties, fetches the field list through a describe retriever, and maps each field in
	/// AddSchemaInfo. It also appends pseudo columns for SOQL, external ids, document uploads and
	/// polymorphic type fields. The per-instance collections are created once and are not cleared
	/// by GetSchema.
	/// </summary>
	internal class ObjectsSchemaRetriever : ISectionSchemaRetriever, ISchemaRetriever, ISchemaInfoHandler {
		                          /// <summary>
		                          /// The operation that rows are written to. It is kept so
		                          /// AddSchemaInfo and the helpers can write into it outside
		                          /// GetSchema.
		                          /// </summary>
		                          private SchemaOperation resultSchema;
		                          /// <summary>
		                          /// Maps lowercase table:column keys to the size text from
		                          /// metadataoverride. It stays null when that property is empty,
		                          /// which makes SetLogicalColumnSize do nothing.
		                          /// </summary>
		                          private Dictionary<string, string> columnOverrideSizes;
		                          /// <summary>
		                          /// Set only when column descriptions are requested. AddSchemaInfo
		                          /// then takes each column's description from it.
		                          /// </summary>
		                          private LabelsSchemaRetriever labels;
		                          /// <summary>
		                          /// The name used for lookups, override keys and the objectname
		                          /// template parameter. It is the lowercase table name, or the
		                          /// internal name from custom object metadata under simple or
		                          /// case-sensitive naming.
		                          /// </summary>
		                          private string objectName;
		                          /// <summary>
		                          /// True only when skipformulafields is true and
		                          /// _skipformulafields is not false. This is what lets
		                          /// GetRelationshipsRetriever force formula fields back in.
		                          /// </summary>
		                          private Boolean skipFormulaFields;

		                          public string GetCommandText()
		                          {
		                              string cmdText = "";
		                              return cmdText;
		                          }

		                          /// <summary>
		                          /// The steps run in a fixed order. Options are read before the
		                          /// describe call because AddSchemaInfo uses them. The label
		                          /// retriever must exist before the describe so descriptions can
		                          /// be found. Pseudo columns are added after the real columns.
		                          /// </summary>
		                          public void GetSchema(SchemaOperation so)
		                          {
		                              // resultSchema is stored before Initialize so every later
		                              // helper writes into this same operation.
		                              this.resultSchema = so;
		                              this.Initialize(so);

		                              // metadataoverride holds column size overrides. It is parsed
		                              // up front, so a malformed spec throws before any schema is
		                              // fetched.
		                              string objectType = this.operation.Tap.GetPropertyValue("metadataoverride");

		                              if (!string.IsNullOrEmpty(objectType))
		                              {
		                                  ParseColumnSizeOverride(objectType);
		                              }

		                              // tableName comes from the template and may be null; the
		                              // lowercase copy then stays null as well.
		                              this.tableName = this.template.GetTemplateParam("tableName");
		                              this.tableNameLowerCase = this.tableName != null ? this.tableName.ToLower() : this.tableName;

		                              // The operation's ColumnName is handed to the template as
		                              // fieldname, and may be null.
		                              string column = this.operation.GetString("ColumnName");
		                              this.objectName = this.tableNameLowerCase;
		                              this.template.SetTemplateParam("fieldname", column);
		                              // Missing or unparseable properties fall back to the
		                              // defaults given here, so each flag is off unless set. The
		                              // precision and scale overrides default to -1. GetPrecision
		                              // and GetScale use only values above zero, so -1 means not
		                              // set.
		                              this.useBulkApi = SFUtils.TryParseBoolean(this.operation.Tap.GetPropertyValue("usebulkapi"), false);
		                              this.supportNativeDataType = SFUtils.TryParseBoolean(this.operation.Tap.GetPropertyValue("SupportNativeDataType"), false);
		                              this.disableIsdbgeneratedCheck = SFUtils.TryParseBoolean(this.operation.Tap.GetPropertyValue("disableisdbgenerated"), false);
		                              this.skipFormulaFields = SFUtils.TryParseBoolean(this.operation.Tap.GetPropertyValue("skipformulafields"), false) && SFUtils.TryParseBoolean(this.operation.Tap.GetPropertyValue("_skipformulafields"), true);
		                              this.precisionOverride = SFUtils.TryParse(this.operation.Tap.GetPropertyValue("precisionoverride"), -1);
		                              this.scaleOverride = SFUtils.TryParse(this.operation.Tap.GetPropertyValue("scaleoverride"), -1);
		                              this.reportBinaryType = SFUtils.TryParseBoolean(this.operation.Tap.GetPropertyValue("reportbinarytype"), false);
		                              this.alwaysNullable = SFUtils.TryParseBoolean(this.operation.Tap.GetPropertyValue("alwaysnullable"), false);
		                              this.maxFormulaPrecision = SFUtils.TryParseBoolean(this.operation.Tap.GetPropertyValue("maxformulaprecision"), false);

		                              // Under simple or case-sensitive naming, the internal name
		                              // from custom object metadata replaces the lowercase table
		                              // name, when one is recorded.
		                              if (this.simpleNames || this.caseSensitive)
		                              {
		                                  CustomObjectMetaData objectMetadata = SFUtils.GetCustomObjectMetaData(so, this.tableNameLowerCase, true);
		                                  if (objectMetadata != null && objectMetadata.Get("internal") != null)
		                                  {
		                                      this.objectName = objectMetadata.Get("internal");
		                                  }
		                              }

		                              // With maxformulaprecision on, two connection queries supply
		                              // the TypeLength used as precision for calculated double and
		                              // decimal columns. A failing query is ignored and leaves its
		                              // value at -1, and GetPrecision then falls back to the
		                              // override or the field's own precision.
		                              if (this.maxFormulaPrecision)
		                              {
		                                  var connection = this.operation.Tap.GetConnection();
		                                  try {
		                                      var result = connection.ExecuteQuery( 8, null, null, null, false );
		                                      this.maxDoublePValue = result.TypeLength;
		                                  } catch ( Exception ) {
		                                      // Do Nothing
		                                  }
		                                  try {
		                                      var result = connection.ExecuteQuery( 7, null, null, null, false );
		                                      this.maxFloatPValue = result.TypeLength;
		                                  } catch ( Exception ) {
		                                      // Do Nothing
		                                  }
		                              }

		                              // The template gets the possibly replaced objectName, so the
		                              // describe request targets the internal name.
		                              this.template.SetTemplateParam("objectname", this.objectName);

		                              // Column descriptions are looked up only for Columns or
		                              // TablesAndColumns. The labels retriever runs for this one
		                              // object before the describe call, so AddSchemaInfo can use
		                              // it.
		                              bool reportDescription = (SFUtils.AreEqual(this.template.GetTemplateParam("IncludeMetadataDescription"), "Columns") ||
		                                  SFUtils.AreEqual(this.template.GetTemplateParam("IncludeMetadataDescription"), "TablesAndColumns"));
		                              if (reportDescription)
		                              {
		                                  List<string> values = new List<string>();
		                                  values.Add(this.objectName);
		                                  this.labels = new LabelsSchemaRetriever(values);
		                                  this.resultSchema.ResponseSchema(this.labels, this.template);
		                              }

		                              // The describe retriever receives this object as handler,
		                              // together with the current schema rows. Each field reported
		                              // for the object reaches AddSchemaInfo.
		                              this.resultSchema.ResponseSchema(new DescribeObjectsSchemaRetriever(), this.template, this, this.resultSchema.GetSchemaRows());

		                              string pseudoTables = this.operation.Tap.GetPropertyValue("pseudocolumns");
		                              // The two fixed pseudo columns, SOQL and ExternalIdColumn,
		                              // are added only when pseudocolumns is exactly *=*. Any
		                              // other value adds neither.
		                              if (pseudoTables != null && pseudoTables.Equals("*=*"))
		                              {
		                                  this.resultSchema.AddKey("ColumnName", "SOQL");
		                                  this.resultSchema.AddKey("IsKey", "false");
		                                  this.resultSchema.AddKey("IsNullable", "true");
		                                  this.resultSchema.AddKey("ColumnSize", "2000");
		                                  this.resultSchema.AddKey("NumericScale", "0");
		                                  this.resultSchema.AddKey("DataTypeName", "String");
		                                  this.resultSchema.AddKey("IsPseudoColumn", "true");
		                                  this.resultSchema.AddKey("IsReadOnly", "false");
		                                  this.resultSchema.AddKey("Description", "Specifies the SOQL query to execute against the Salesforce servers. If this pseudo column is set from the WHERE clause it will take precedence over the original query.");
		                                  this.resultSchema.SetMetaInfo("SOQL", "SQOL");

		                                  this.resultSchema.AddKey("ColumnName", "ExternalIdColumn");
		                                  this.resultSchema.AddKey("IsKey", "false");
		                                  this.resultSchema.AddKey("IsNullable", "true");
		                                  this.resultSchema.AddKey("ColumnSize", "2000");
		                                  this.resultSchema.AddKey("NumericScale", "0");
		                                  this.resultSchema.AddKey("DataTypeName", "String");
		                                  this.resultSchema.AddKey("IsPseudoColumn", "true");
		                                  this.resultSchema.AddKey("IsReadOnly", "false");
		                                  this.resultSchema.AddKey("Description", "Specifies the external Id column to use if performing an insert. If this value is specified, upsert will be used when the INSERT command is called.");
		                                  this.resultSchema.SetMetaInfo("ExternalIdColumn", "ExternalIdColumn");
		                              }

		                              // Document, attachment and contentdocument objects get the
		                              // upload pseudo columns after their real columns.
		                              if (XUtils.IsEqual(this.objectName, "document") || XUtils.IsEqual(this.objectName, "attachment") || XUtils.IsEqual(this.objectName, "contentdocument"))
		                              {
		                                  this.AddDocumentPseudoColumns();
		                              }

		                              // When the bulk API is on, AddSchemaInfo only buffered
		                              // fields during the describe. The flag is cleared before the
		                              // replay so each call now writes a row instead of buffering
		                              // again. Address and location fields whose names appear as
		                              // another field's compoundFieldName are dropped, leaving
		                              // only their component fields. Example: a field with
		                              // compoundFieldName BillingAddress causes the address-typed
		                              // BillingAddress field to be skipped.
		                              if (this.useBulkApi)
		                              {
		                                  this.useBulkApi = false;
		                                  var enumerator = this.mySchemaList.GetEnumerator();
		                                  try
		                                  {
		                                      while (enumerator.MoveNext())
		                                      {
		                                          XVSchemaInfo schemaInfo = enumerator.Current;
		                                          if (this.compoundFieldMap.ContainsKey(schemaInfo.Get("name")) &&
		                                              ((SFUtils.ValueOrDefault(schemaInfo.Get("type"), "")).Equals("address") || (SFUtils.ValueOrDefault(schemaInfo.Get("type"), "")).Equals("location")))
		                                          {
		                                              continue;
		                                          }

		                                          this.AddSchemaInfo(schemaInfo);
		                                      }
		                                  } finally {
		                                      // The enumerator is disposed in finally, even when
		                                      // AddSchemaInfo throws during the replay.
		                                      if (enumerator != null)
		                                      {
		                                          enumerator.Dispose();
		                                      }
		                                  }
		                              }
		                          }

		                          /// <summary>
		                          /// Handles one described field. In buffering mode it only records
		                          /// the field. Otherwise it resets the current row and fills it
		                          /// with the column's keys, type mapping, size, flags and
		                          /// description, then applies overrides and may add two pseudo
		                          /// rows for polymorphic fields. It returns early for skipped
		                          /// formula fields, and for address or location fields when
		                          /// compound fields are not resolved.
		                          /// </summary>
		                          public virtual void AddSchemaInfo(XVSchemaInfo schemaInfo)
		                          {
		                              if (this.useBulkApi)
		                              {
		                                  if (!SFUtils.IsEmpty(schemaInfo.Get("compoundFieldName")))
		                                  {
		                                      // Records that this field names a compound parent;
		                                      // only the key is used later, during the replay in
		                                      // GetSchema.
		                                      this.compoundFieldMap[schemaInfo.Get("compoundFieldName")] = "";
		                                  }
		                                  this.mySchemaList.Add(schemaInfo);
		                              }
		                              else
		                              {
		                                  // The row is reset before the formula check, so a
		                                  // skipped calculated field leaves an empty row rather
		                                  // than the previous column's keys.
		                                  this.resultSchema.GetSchemaInfo().Reset(null);
		                                  if (this.skipFormulaFields && SFUtils.TryParseBoolean(schemaInfo.Get("calculated"), false))
		                                  {
		                                      return;
		                                  }

		                                  this.resultSchema.AddKey("relationshipnames", schemaInfo.Get("relationshipnames"));
		                                  this.resultSchema.AddKey("childtableRelatedFields", schemaInfo.Get("childtableRelatedFields"));
		                                  this.resultSchema.AddKey("childtables", schemaInfo.Get("childtables"));
		                                  this.resultSchema.AddKey("compoundfieldname", schemaInfo.Get("compoundFieldName"));
		                                  this.resultSchema.AddKey("objectname", schemaInfo.Get("objectname"));
		                                  // Every column carries the tap's catalog and schema, and
		                                  // the table name as given in the template rather than
		                                  // the lowercase or internal name.
		                                  this.resultSchema.AddKey("BaseCatalogName", this.operation.Tap.GetCatalog());
		                                  this.resultSchema.AddKey("BaseSchemaName", this.operation.Tap.GetSchema());

		                                  this.resultSchema.AddKey("TableName", this.tableName);

		                                  string columnName = schemaInfo.Get("name");

		                                  // Only the column named ID is treated as the key, and
		                                  // only while idEnabled is not false; a missing idEnabled
		                                  // counts as true. The key column is also marked indexed
		                                  // and unique.
		                                  bool isKey = XUtils.IsEqual(columnName, "ID") && SFUtils.TryParseBoolean(schemaInfo.Get("idEnabled"), true);
		                                  if (isKey)
		                                  {
		                                      this.resultSchema.AddKey("iskey", "true");
		                                      this.resultSchema.AddKey("isindexed", "true");
		                                      this.resultSchema.AddKey("isunique", "true");
		                                  }
		                                  else
		                                  {
		                                      this.resultSchema.AddKey("iskey", "false");
		                                  }
		                                  this.SetColumnName(schemaInfo, columnName);

		                                  // The referenced tables are joined with commas. A single
		                                  // reference also gets a references value of the form
		                                  // [Table].[Id], while none or several leave it empty.
		                                  // Example: one target Account gives referenceto Account
		                                  // and references [Account].[Id]. Targets User and Group
		                                  // give referenceto User,Group and an empty references.
		                                  var referenceCount = schemaInfo.GetInt32("referenceto");
		                                  var refList = new StringBuilder();
		                                  for (var index = 0; index < referenceCount; index++)
		                                  {
		                                      if (index > 0)
		                                      {
		                                          refList.Append(",");
		                                      }
		                                      refList.Append(schemaInfo.Get("referenceto", index));
		                                  }
		                                  this.resultSchema.AddKey("referenceto", refList.ToString());

		                                  if (refList.Length > 0 && refList.ToString().IndexOf(',') == -1)
		                                  {
		                                      refList = new StringBuilder( "[" + refList + "].[Id]" );
		                                      this.resultSchema.AddKey("references", refList.ToString());
		                                  }
		                                  else
		                                  {
		                                      this.resultSchema.AddKey("references", "");
		                                  }

		                                  var relationshipName = schemaInfo.Get("relationshipname");
		                                  if (relationshipName == null)
		                                  {
		                                      relationshipName = "";
		                                  }
		                                  this.resultSchema.AddKey("namepointing", schemaInfo.Get("namepointing"));
		                                  // The column counts as polymorphic when exactly one of
		                                  // namepointing and polymorphicForeignKey is true. In
		                                  // that case a relationship name pointing at several
		                                  // tables is cleared, except for FolderId, which keeps
		                                  // it.
		                                  var namePointing = SFUtils.TryParseBoolean(schemaInfo.Get("namepointing"), false);
		                                  var polymorphicForeignKey = SFUtils.TryParseBoolean(schemaInfo.Get("polymorphicForeignKey"), false);
		                                  if ((namePointing && (!polymorphicForeignKey)) || ((!namePointing) && polymorphicForeignKey))
		                                  {
		                                      // This is a polymorphic foreign key.  Remove the relationship name so that we don't try to expand other tables scan objects
		                                      // when searching for tables.
		                                      if (!SFUtils.IsEmpty(relationshipName) && ((refList.ToString()).IndexOf(',') > -1))
		                                      {
		                                          if (!columnName.Equals("FolderId"))
		                                          {
		                                              relationshipName = "";
		                                          }
		                                      }
		                                  }
		                                  this.resultSchema.AddKey("relationshipName", relationshipName);
		                                  var soapType = schemaInfo.Get("soaptype");

		                                  // Address and location compound fields are reported only
		                                  // when compound fields are resolved, typed by their
		                                  // lowercase soap type. Otherwise the method returns
		                                  // before any type keys are added. Fields of type
		                                  // complexvalue are tagged with their own name as
		                                  // xmlcompoundfieldname.
		                                  var fieldType = schemaInfo.Get("type");
		                                  if (XUtils.IsEqual(fieldType, "address") || XUtils.IsEqual(fieldType, "location"))
		                                  {
		                                      if (this.resolveCompoundFields)
		                                      {
		                                          this.resultSchema.AddKey("compoundfieldtype", soapType.ToLower());
		                                      }
		                                      else
		                                      {
		                                          return;
		                                      }
		                                  }
		                                  else if (XUtils.IsEqual(fieldType, "complexvalue"))
		                                  {
		                                      this.resultSchema.AddKey("xmlcompoundfieldname", columnName);
		                                  }
		                                  this.resultSchema.AddKey("sf_type", fieldType);
		                                  this.resultSchema.AddKey("int_DSType", soapType);
		                                  this.resultSchema.AddKey("externalId", SFUtils.TryParseBoolean(schemaInfo.Get("externalId"), false).ToString());
		                                  this.resultSchema.AddKey("idLookup", schemaInfo.Get("idLookup"));

		                                  this.resultSchema.AddKey("calculated", SFUtils.TryParseBoolean(schemaInfo.Get("calculated"), false).ToString().ToLower());
		                                  this.resultSchema.AddKey("calculatedformula", schemaInfo.Get("calculatedformula"));

		                                  // The soap type picks DataTypeName. overrideTypeSize
		                                  // marks the string fallback so that a zero length can
		                                  // later become 2000. Base64 binary is typed binary only
		                                  // with reportbinarytype on; otherwise it falls through
		                                  // to string.
		                                  bool overrideTypeSize = false;
		                                  if (XUtils.IsEqual(soapType, "xsd:double"))
		                                  {
		                                      string dataTypeName;
		                                      // Currency doubles are flagged iscurrency and typed
		                                      // decimal, unless CurrencyFieldsAsDouble is true.
		                                      // All other doubles are typed double. The chosen
		                                      // name feeds GetPrecision, which picks a different
		                                      // maximum for each.
		                                      if ("currency".Equals(fieldType))
		                                      {
		                                          this.resultSchema.AddKey("iscurrency", "true");
		                                          if (SFUtils.TryParseBoolean(this.operation.Tap.GetPropertyValue("CurrencyFieldsAsDouble"), false))
		                                          {
		                                              dataTypeName = "double";
		                                          }
		                                          else
		                                          {
		                                              dataTypeName = "decimal";
		                                          }
		                                      }
		                                      else
		                                      {
		                                          dataTypeName = "double";
		                                      }
		                                      this.resultSchema.AddKey("DataTypeName", dataTypeName);
		                                      this.resultSchema.AddKey("NumericPrecision", GetPrecision(schemaInfo, dataTypeName));
		                                      this.resultSchema.AddKey("NumericScale", GetScale(schemaInfo));
		                                  }
		                                  else if (XUtils.IsEqual(soapType, "xsd:boolean"))
		                                  {
		                                      // DBAmpBooleansAsStrings reports booleans as strings
		                                      // of size 5, enough for the text true or false.
		                                      if (SFUtils.TryParseBoolean(this.operation.Tap.GetPropertyValue("DBAmpBooleansAsStrings"), false))
		                                      {
		                                          this.resultSchema.AddKey("DataTypeName", "string");
		                                          this.resultSchema.AddKey("ColumnSize", "5");
		                                      }
		                                      else
		                                      {
		                                          this.resultSchema.AddKey("DataTypeName", "boolean");
		                                      }
		                                  }
		                                  else if (XUtils.IsEqual(soapType, "xsd:int"))
		                                  {
		                                      this.resultSchema.AddKey("DataTypeName", "int");
		                                      this.resultSchema.AddKey("NumericPrecision", schemaInfo.Get("digits"));
		                                      this.resultSchema.AddKey("NumericScale", schemaInfo.Get("scale"));
		                                  }
		                                  else if (XUtils.IsEqual(soapType, "xsd:date"))
		                                  {
		                                      this.resultSchema.AddKey("DataTypeName", "date");
		                                  }
		                                  else if (XUtils.IsEqual(soapType, "xsd:datetime"))
		                                  {
		                                      this.resultSchema.AddKey("DataTypeName", "datetime");
		                                  }
		                                  else if (XUtils.IsEqual(soapType, "xsd:time"))
		                                  {
		                                      this.resultSchema.AddKey("DataTypeName", "time");
		                                      this.resultSchema.AddKey("datatype", "time");
		                                  }
		                                  else if (this.reportBinaryType && XUtils.IsEqual(soapType, "xsd:base64Binary"))
		                                  {
		                                      this.resultSchema.AddKey("DataTypeName", "binary");
		                                  }
		                                  else
		                                  {
		                                      this.resultSchema.AddKey("DataTypeName", "string");
		                                      overrideTypeSize = true;
		                                  }

		                                  // A length paired with a mask type is raised to a
		                                  // minimum: 11 for ssn and sin, 19 for creditCard, 13 for
		                                  // nino. Larger lengths stay. Example: length 9 with mask
		                                  // ssn gives columnsize 11, while length 20 stays 20. A
		                                  // length that does not parse becomes 2000.
		                                  var maskType = schemaInfo.Get("masktype");

		                                  if (!SFUtils.IsEmpty(schemaInfo.Get("length")) && !SFUtils.IsEmpty(maskType))
		                                  {
		                                      var columnSize = SFUtils.TryParse(schemaInfo.Get("length"), 2000);

		                                      if ((maskType.Equals("ssn") || maskType.Equals("sin")) && columnSize < 11)
		                                      {
		                                          columnSize = 11;
		                                      }
		                                      else if (maskType.Equals("creditCard") && columnSize < 19)
		                                      {
		                                          columnSize = 19;
		                                      }
		                                      else if (maskType.Equals("nino") && columnSize < 13)
		                                      {
		                                          columnSize = 13;
		                                      }

		                                      this.resultSchema.AddKey("columnsize", columnSize.ToString());
		                                  }
		                                  else
		                                  {
		                                      // Without a mask, a length of 0 becomes the document
		                                      // size limit for base64 binary fields and 2000 for
		                                      // the string fallback, and otherwise adds nothing. A
		                                      // non-zero or missing length is copied as is, except
		                                      // that picklists always get 255.
		                                      var length = schemaInfo.Get("length");

		                                      if ("0".Equals(length))
		                                      {
		                                          if ("xsd:base64Binary".Equals(soapType))
		                                          {
		                                              this.resultSchema.AddKey("columnsize", GetDocumentMaxFieldSize());
		                                          }
		                                          else if (overrideTypeSize)
		                                          {
		                                              this.resultSchema.AddKey("columnsize", "2000");
		                                          }
		                                      }
		                                      else
		                                      {
		                                          if (XUtils.IsEqual(fieldType, "picklist"))
		                                          {
		                                              this.resultSchema.AddKey("columnsize", "255");
		                                          }
		                                          else
		                                          {
		                                              this.resultSchema.AddKey("columnsize", length);
		                                          }
		                                      }
		                                  }

		                                  // A column is writable when it is updateable or
		                                  // createable. Only when neither holds the text true is
		                                  // it read-only. iscreateable is copied unchanged and may
		                                  // be null.
		                                  var isUpdateable = schemaInfo.Get("updateable");
		                                  var isNullable = schemaInfo.Get("nillable");
		                                  var isCreateable = schemaInfo.Get("createable");
		                                  if (isUpdateable != null && XUtils.IsEqual(isUpdateable, "true"))
		                                  {
		                                      this.resultSchema.AddKey("isreadonly", "false");
		                                  }
		                                  else if (isCreateable != null && XUtils.IsEqual(isCreateable, "true"))
		                                  {
		                                      this.resultSchema.AddKey("isreadonly", "false");
		                                  }
		                                  else
		                                  {
		                                      this.resultSchema.AddKey("isreadonly", "true");
		                                  }
		                                  this.resultSchema.AddKey("iscreateable", isCreateable);

		                                  // defaultedOnCreate gives isdbgenerated. With
		                                  // disableisdbgenerated set, a true value survives only
		                                  // if both updateable and nillable are the text false.
		                                  // Missing values turn it to false.
		                                  var isDbGenerated = SFUtils.TryParseBoolean(schemaInfo.Get("defaultedOnCreate"), false);
		                                  if (isDbGenerated && this.disableIsdbgeneratedCheck)
		                                  {
		                                      isDbGenerated = "false".Equals(isUpdateable) && "false".Equals(isNullable);
		                                  }
		                                  this.resultSchema.AddKey("isdbgenerated", isDbGenerated.ToString());

		                                  // alwaysnullable makes every column except the key
		                                  // nullable. Otherwise LastModifiedDate and
		                                  // LastModifiedById are forced nullable, and the rest
		                                  // follow nillable, where a missing value means not
		                                  // nullable.
		                                  if (this.alwaysNullable)
		                                  {
		                                      isNullable = isKey ? "false" : "true";
		                                  }
		                                  else if (SFUtils.AreEqual(columnName, "lastmodifieddate") || SFUtils.AreEqual(columnName, "lastmodifiedbyid"))
		                                  {
		                                      isNullable = "true";
		                                  }

		                                  if (isNullable != null && XUtils.IsEqual(isNullable, "true"))
		                                  {
		                                      this.resultSchema.AddKey("isnullable", "true");
		                                  }
		                                  else
		                                  {
		                                      this.resultSchema.AddKey("isnullable", "false");
		                                  }

		                                  // The description comes from the first source that
		                                  // applies. It is the plain label when GetLabelOnly is
		                                  // true in any letter case, then the labels retriever
		                                  // when descriptions were requested, then a sentence
		                                  // built around the label.
		                                  var getLabelOnly = this.operation.Tap.GetPropertyValue("GetLabelOnly");
		                                  string columnDescription;
		                                  if (getLabelOnly != null && getLabelOnly.ToLower().Equals("true"))
		                                  {
		                                      columnDescription = schemaInfo.Get("label");
		                                  }
		                                  else if (this.labels != null)
		                                  {
		                                      columnDescription = this.labels.GetColumnDescription(this.objectName, schemaInfo.Get("name"));
		                                  }
		                                  else
		                                  {
		                                      columnDescription = String.Format("Label {0} corresponds to this field.", schemaInfo.Get("label"));
		                                  }

		                                  this.resultSchema.AddKey("description", columnDescription);
		                                  this.resultSchema.AddKey("label", schemaInfo.Get("label"));
		                                  this.resultSchema.AddKey("internal", columnName);
		                                  this.resultSchema.AddKey("isgroupable", schemaInfo.Get("groupable"));
		                                  this.resultSchema.AddKey("filterable", schemaInfo.Get("filterable"));
		                                  this.resultSchema.AddKey("sortable", schemaInfo.Get("sortable"));
		                                  this.resultSchema.AddKey("aggregatable", schemaInfo.Get("aggregatable"));
		                                  // isPolymorphic is taken from namePointing, not from
		                                  // polymorphicForeignKey.
		                                  this.resultSchema.AddKey("isPolymorphic", schemaInfo.Get("namePointing"));

		                                  // Two Site columns are given double with precision 10
		                                  // and scale 2. These keys are added after the general
		                                  // type mapping and before SetLogicalColumnSize reads
		                                  // DataTypeName.
		                                  if (this.tableNameLowerCase.Equals("site"))
		                                  {
		                                      if (columnName.ToLower().Equals("dailybandwidthused") || columnName.ToLower().Equals("dailyrequesttimeused"))
		                                      {
		                                          this.resultSchema.AddKey("DataTypeName", "double");
		                                          this.resultSchema.AddKey("NumericPrecision", "10");
		                                          this.resultSchema.AddKey("NumericScale", "2");
		                                      }
		                                  }

		                                  // Name, unique and auto-number fields are marked
		                                  // indexed; only unique fields are also marked unique.
		                                  if (SFUtils.TryParseBoolean(schemaInfo.Get("nameField"), false) ||
		                                      SFUtils.TryParseBoolean(schemaInfo.Get("unique"), false) ||
		                                      SFUtils.TryParseBoolean(schemaInfo.Get("autoNumber"), false))
		                                  {
		                                      if (SFUtils.TryParseBoolean(schemaInfo.Get("unique"), false))
		                                      {
		                                          this.resultSchema.AddKey("isunique", "true");
		                                      }
		                                      this.resultSchema.AddKey("isindexed", "true");
		                                  }

		                                  // With SupportNativeDataType on, the raw Salesforce
		                                  // field type is also exposed as SystemDataType.
		                                  if (this.supportNativeDataType && !String.IsNullOrEmpty(fieldType))
		                                  {
		                                      this.resultSchema.AddKey("SystemDataType", fieldType);
		                                  }

		                                  // SetLogicalColumnSize runs after the other column keys
		                                  // because it reads internal and DataTypeName back from
		                                  // the row built so far.
		                                  this.SetLogicalColumnSize();
		                                  this.resultSchema.SetMetaInfo(columnName, columnName);

		                                  // Name-pointing fields get two extra pseudo columns,
		                                  // each a nullable, writable string of size 2000. Only
		                                  // the Type row carries polymorphicnamepointing, with the
		                                  // relationship name kept above. Example: OwnerId adds
		                                  // OwnerIdType and OwnerIdExternalFieldName.
		                                  if (namePointing)
		                                  {
		                                      string[] aliasColNames = { columnName + "Type", columnName + "ExternalFieldName" };
		                                      foreach (string aliasColName in aliasColNames)
		                                      {
		                                          // Each pseudo row starts from a reset row, so no
		                                          // keys of the real column leak into it.
		                                          this.resultSchema.GetSchemaInfo().Reset(null);
		                                          this.resultSchema.AddKey("ColumnName", aliasColName);
		                                          this.resultSchema.AddKey("IsKey", "false");
		                                          this.resultSchema.AddKey("IsNullable", "true");
		                                          this.resultSchema.AddKey("ColumnSize", "2000");
		                                          this.resultSchema.AddKey("NumericScale", "0");
		                                          this.resultSchema.AddKey("DataTypeName", "String");
		                                          this.resultSchema.AddKey("IsPseudoColumn", "true");
		                                          this.resultSchema.AddKey("IsReadOnly", "false");
		                                          if (aliasColName.EndsWith("ExternalFieldName"))
		                                          {
		                                              columnDescription = "Specifies the external field name of the '" + columnName + "' polymorphic field to use in an INSERT/UPDATE/UPSERT statement";
		                                          }
		                                          else
		                                          {
		                                              columnDescription = "Specifies the type of the '" + columnName + "' polymorphic field to use in the statement.";
		                                              this.resultSchema.AddKey("polymorphicnamepointing", relationshipName);
		                                          }

		                                          this.resultSchema.AddKey("Description", columnDescription);
		                                          this.resultSchema.AddPreparedRow();
		                                      }
		                                  }
		                              }
		                          }

		                          /// <summary>
		                          /// Chooses the reported column name according to the naming mode.
		                          /// Simple names come from the label, made unique against
		                          /// columnNamesSet. Case-sensitive mode keeps the API name; for
		                          /// names IsReferenceToParentAlias accepts, it builds a unique
		                          /// name from the name minus its last three characters, passing
		                          /// the full name too. Each chosen name is recorded in lowercase,
		                          /// while the default mode records nothing.
		                          /// </summary>
		                          protected internal void SetColumnName(XVSchemaInfo schemaInfo, string columnName)
		                          {
		                              if (this.simpleNames)
		                              {
		                                  var setColumnName = GetUniqueColumnName(this.columnNamesSet, schemaInfo.Get("label"));
		                                  this.resultSchema.AddKey("columnname", setColumnName);
		                                  this.columnNamesSet.Add(setColumnName.ToLower());
		                              }
		                              else if (this.caseSensitive)
		                              {
		                                  if (IsReferenceToParentAlias(columnName))
		                                  {
		                                      var obj = GetUniqueColumnName(this.columnNamesSet, columnName.Substring(0, columnName.Length - 3), columnName);
		                                      this.resultSchema.AddKey("columnname", obj);
		                                      this.columnNamesSet.Add(obj.ToLower());
		                                  }
		                                  else
		                                  {
		                                      this.resultSchema.AddKey("columnName", columnName);
		                                      this.columnNamesSet.Add(columnName.ToLower());
		                                  }
		                              }
		                              else
		                              {
		                                  this.resultSchema.AddKey("columnname", columnName);
		                              }
		                          }

		                          /// <summary>
		                          /// Picks the size reported for base64 fields whose length is 0,
		                          /// chosen by table. Each table group has two figures: the first
		                          /// when reportbinarytype is on and the second otherwise. Tables
		                          /// not listed get the last pair.
		                          /// </summary>
		                          private string GetDocumentMaxFieldSize()
		                          {
		                              string retVal;
		                              if (SFUtils.AreEqual(this.tableNameLowerCase, "StaticResource") ||
		                                  SFUtils.AreEqual(this.tableNameLowerCase, "Document") ||
		                                  SFUtils.AreEqual(this.tableNameLowerCase, "QuoteDocument") ||
		                                  SFUtils.AreEqual(this.tableNameLowerCase, "MailmergeTemplate") ||
		                                  SFUtils.AreEqual(this.tableNameLowerCase, "Scontrol"))
		                              {
		                                  retVal = this.reportBinaryType ? "5242880" : "7000000";
		                              }
		                              else if (SFUtils.AreEqual(this.tableNameLowerCase, "ContentVersion"))
		                              {
		                                  retVal = this.reportBinaryType ? "52428800" : "70000000";
		                              }
		                              else if (SFUtils.AreEqual(this.tableNameLowerCase, "Attachment"))
		                              {
		                                  retVal = this.reportBinaryType ? "26214400" : "35000000";
		                              }
		                              else
		                              {
		                                  retVal = this.reportBinaryType ? "5242800" : "7000000";
		                              }
		                              return retVal;
		                          }

		                          /// <summary>
		                          /// Adds FullPath, FolderPath and Base64Data for every
		                          /// document-like object, plus ObjectId, FileName and
		                          /// LightningMode for attachment. All of them share a description
		                          /// naming the object's #TEMP table and upload stored procedure.
		                          /// </summary>
		                          private void AddDocumentPseudoColumns()
		                          {
		                              //Adding additional pseudo column contains actual binary content to support the stored procedure for their upload in.
		                              var cPseudoColumnDescription = "Pseudo column which is used to fill a " + this.objectName + "#TEMP temporary table, which is then used to upload multiple " + this.objectName + "s using the Upload" + this.objectName + " stored procedure. See documentation for an example.";

		                              AddPseudoColumn(this.resultSchema, "FullPath", cPseudoColumnDescription);
		                              AddPseudoColumn(this.resultSchema, "FolderPath", cPseudoColumnDescription);
		                              AddPseudoColumn(this.resultSchema, "Base64Data", cPseudoColumnDescription);

		                              if (SFUtils.IsSameName(this.objectName, "attachment"))
		                              {
		                                  AddPseudoColumn(this.resultSchema, "ObjectId", cPseudoColumnDescription);
		                                  AddPseudoColumn(this.resultSchema, "FileName", cPseudoColumnDescription);
		                                  AddPseudoColumn(this.resultSchema, "LightningMode", cPseudoColumnDescription);
		                              }
		                          }

		                          /// <summary>
		                          /// Each pseudo column is a nullable, writable, non-key string of
		                          /// size 2000 and scale 0, committed with AddPreparedRow.
		                          /// </summary>
		                          private void AddPseudoColumn(SchemaOperation resultSchema, String columnName, String columnDescription)
		                          {
		                              resultSchema.AddKey("ColumnName", columnName);
		                              resultSchema.AddKey("IsKey", "false");
		                              resultSchema.AddKey("IsNullable", "true");
		                              resultSchema.AddKey("ColumnSize", "2000");
		                              resultSchema.AddKey("NumericScale", "0");
		                              resultSchema.AddKey("DataTypeName", "String");
		                              resultSchema.AddKey("IsPseudoColumn", "true");
		                              resultSchema.AddKey("IsReadOnly", "false");
		                              resultSchema.AddKey("Description", columnDescription);
		                              resultSchema.AddPreparedRow();
		                          }

		                          /// <summary>
		                          /// The first match wins: 8 for high-scale numbers, then a
		                          /// positive scaleoverride, then the field's own scale. Example:
		                          /// scaleoverride 4 gives 4 on a normal field, while a
		                          /// highScaleNumber field still gives 8.
		                          /// </summary>
		                          private string GetScale(XVSchemaInfo schemaInfo)
		                          {
		                              string numericScale;
		                              if ( SFUtils.TryParseBoolean( schemaInfo.Get( "highScaleNumber" ), false ) )
		                              {
		                                  numericScale = "8";
		                              }
		                              else if (this.scaleOverride > 0)
		                              {
		                                  numericScale = this.scaleOverride.ToString();
		                              }
		                              else
		                              {
		                                  numericScale = schemaInfo.Get( "scale" );
		                              }
		                              return numericScale;
		                          }

		                          /// <summary>
		                          /// Precision for double-typed fields. For calculated fields under
		                          /// maxformulaprecision, the queried maximum for the chosen type
		                          /// wins when it was read. Otherwise, and for all other fields, a
		                          /// positive precisionoverride wins over the field's precision.
		                          /// Example: a calculated double with maxDoublePValue 15 reports
		                          /// 15, and a plain field with precisionoverride 18 reports 18.
		                          /// </summary>
		                          private string GetPrecision(XVSchemaInfo schemaInfo, string dataTypeName)
		                          {
		                              string numericPrecision;
		                              if ( maxFormulaPrecision && SFUtils.TryParseBoolean( schemaInfo.Get( "calculated" ), false ) )
		                              {
		                                  if ( maxDoublePValue != -1 && "double".Equals( dataTypeName ) )
		                                  {
		                                      numericPrecision = maxDoublePValue.ToString();
		                                  }
		                                  else if ( maxFloatPValue != -1 && "decimal".Equals( dataTypeName ) )
		                                  {
		                                      numericPrecision = maxFloatPValue.ToString();
		                                  }
		                                  else if ( precisionOverride > 0 )
		                                  {
		                                      numericPrecision = precisionOverride.ToString();
		                                  }
		                                  else
		                                  {
		                                      numericPrecision = schemaInfo.Get( "precision" );
		                                  }
		                              }
		                              else
		                              {
		                                  if (precisionOverride > 0)
		                                  {
		                                      numericPrecision = precisionOverride.ToString();
		                                  }
		                                  else
		                                  {
		                                      numericPrecision = schemaInfo.Get("precision");
		                                  }
		                              }
		                              return numericPrecision;
		                          }

		                          /// <summary>
		                          /// Parses metadataoverride, a ';'-separated list of
		                          /// TABLE:COLUMN(SIZE) entries split by SplitStringQuoted. Each
		                          /// entry needs a colon, an opening parenthesis after it and a
		                          /// closing one after that, with non-empty parts and a size not
		                          /// below zero; otherwise an EvdeFenException is thrown. Example:
		                          /// Account:Name(100) stores the key account:name with size text
		                          /// 100.
		                          /// </summary>
		                          private void ParseColumnSizeOverride(string columnOverrideSpec)
		                          {
		                              string[] overrides = SFUtils.SplitStringQuoted(columnOverrideSpec, true, ';');
		                              if (overrides == null || overrides.Length == 0)
		                              {
		                                  return;
		                              }

		                              this.columnOverrideSizes = new Dictionary<string, string>();
		                              foreach (string entry in overrides)
		                              {
		                                  int colonIndex = entry.IndexOf(':');
		                                  if (colonIndex == -1)
		                                  {
		                                      throw new EvdeFenException("Salesforce",
		                                          "Invalid MetadataOverride spec '" + entry + "'. Must be in the form TABLE:COLUMN(SIZE)");
		                                  }
		                                  int open = entry.IndexOf('(', colonIndex);
		                                  if (open == -1)
		                                  {
		                                      throw new EvdeFenException("Salesforce", "Invalid MetadataOverride spec '" +
		                                          entry + "'. Must be in the form TABLE:COLUMN(SIZE)");
		                                  }
		                                  int close = entry.IndexOf(')', open);
		                                  if (close == -1)
		                                  {
		                                      throw new EvdeFenException("Salesforce", "Invalid MetadataOverride spec '" +
		                                          entry + "'. Must be in the form TABLE:COLUMN(SIZE)");
		                                  }
		                                  string table = entry.Substring(0, colonIndex).Trim();
		                                  string column = entry.Substring(colonIndex + 1, (open - (colonIndex + 1))).Trim();
		                                  string size = entry.Substring(open + 1, (close - (open + 1))).Trim();
		                                  if ((SFUtils.IsEmpty(table)) || (SFUtils.IsEmpty(column)) || (SFUtils.IsEmpty(size)))
		                                  {
		                                      throw new EvdeFenException("Salesforce", "Invalid MetadataOverride spec '" +
		                                          entry + "'. Must have non-empty table, column and size.");
		                                  }
		                                  int colSize;
		                                  try
		                                  {
		                                      colSize = SFUtils.TryParse(size, 0);
		                                  }
		                                  catch (System.Exception)
		                                  {
		                                      colSize = -1;
		                                  }
		                                  if (colSize < 0)
		                                  {
		                                      throw new EvdeFenException("Salesforce", "Invalid MetadataOverride spec '" +
		                                          entry + "'. Must have a size >= 0.");
		                                  }

		                                  // Keys are lowercased so that lookups ignore case, and
		                                  // the size is kept as trimmed text rather than the
		                                  // parsed number. A repeated table:column pair makes
		                                  // Dictionary.Add throw ArgumentException.
		                                  var tableCol = (table + ":" + column).ToLower();
		                                  this.columnOverrideSizes.Add(tableCol, size);
		                              }
		                          }

		                          /// <summary>
		                          /// Applies a metadataoverride entry to the row being built,
		                          /// matched on objectName and the row's internal column name in
		                          /// lowercase. For decimal columns the value sets NumericScale.
		                          /// For string columns it sets ColumnSize, unless the soap type is
		                          /// tns:ID. Because the key uses objectName, the TABLE part must
		                          /// match the internal object name when one replaced the table
		                          /// name.
		                          /// </summary>
		                          public void SetLogicalColumnSize()
		                          {
		                              if (this.columnOverrideSizes == null)
		                              {
		                                  return;
		                              }

		                              var s = resultSchema.GetSchemaInfo();
		                              var column = s.Get("internal");
		                              var type = s.Get("DataTypeName");
		                              var key = this.objectName + ":" + column;
		                              key = key.ToLower();
		                              if (!this.columnOverrideSizes.ContainsKey(key))
		                              {
		                                  return;
		                              }
		                              var sizeOverride = this.columnOverrideSizes[key];
		                              if (SFUtils.AreEqual(type, "decimal"))
		                              {
		                                  resultSchema.AddKey("NumericScale", sizeOverride);
		                              }
		                              else if (SFUtils.AreEqual(type, "string"))
		                              {
		                                  var soapType = s.Get("int_dstype");
		                                  if (SFUtils.AreEqual(soapType, "tns:ID"))
		                                  {
		                                      return;
		                                  }
		                                  else
		                                  {
		                                      resultSchema.AddKey("ColumnSize", sizeOverride);
		                                  }
		                              }
		                          }

		                          /// <summary>
		                          /// Lowercase copy of tableName, compared against fixed names for
		                          /// the Site columns and the document size limits.
		                          /// </summary>
		                          private string tableNameLowerCase = "";
		                          /// <summary>
		                          /// Table name as given in the template, reported as TableName on
		                          /// every column.
		                          /// </summary>
		                          protected internal string tableName = "";
		                          /// <summary>
		                          /// Fields held back during a bulk API describe and replayed at
		                          /// the end of GetSchema.
		                          /// </summary>
		                          private IList<XVSchemaInfo> mySchemaList = new List<XVSchemaInfo>();
		                          /// <summary>
		                          /// Names that some field listed as its compoundFieldName; only
		                          /// the keys matter, and the values are empty strings.
		                          /// </summary>
		                          private Dictionary<string, string> compoundFieldMap = new Dictionary<string, string>();
		                          private Boolean useBulkApi = false;
		                          private int precisionOverride = -1;
		                          private int scaleOverride = -1;
		                          /// <summary>
		                          /// Lowercase names already handed out by SetColumnName, so later
		                          /// columns avoid them. It keeps growing across calls on the same
		                          /// instance.
		                          /// </summary>
		                          private List<string> columnNamesSet = new List<string>();
		                          private Boolean disableIsdbgeneratedCheck = false;
		                          private Boolean reportBinaryType = false;
		                          private Boolean alwaysNullable = false;
		                          private Boolean supportNativeDataType = false;
		                          private Boolean maxFormulaPrecision = false;

		                          /// <summary>
		                          /// Maximum precisions read from the connection under
		                          /// maxformulaprecision; -1 means the value was not read.
		                          /// </summary>
		                          private int maxDoublePValue = -1;
		                          private int maxFloatPValue = -1;
	}
}
