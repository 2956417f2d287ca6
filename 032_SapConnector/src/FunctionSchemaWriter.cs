/*
 * Generates a schema file that describes one remote function's parameters, so the function can
 * later be called through a generated script. Execute first fetches the function's interface, and
 * ParseFunctionInterface sorts those records into import scalars, import structures, scalar
 * exports and table-typed parameters, all held in instance fields. It then asks for field metadata
 * of every dictionary type those parameters use. ParseFieldInfo fans each returned field out to
 * the parameters sharing that type, filling tableInputFields and outputFields. SortFields orders
 * both lists, and Execute writes the header, input, output and script sections, then reports the
 * file path and column count.
 */
using System;
using System.Data;
namespace SapConnector {
internal class FunctionSchemaWriter : SapValueConverter, IRfcFunction, IRecordSink {
  private static string[] DataTypeNames = new string[] { "ACCP", "CHAR", "CLNT", "CUKY", "CURR", "DATS", "DEC", "FLTP", "DF34_RAW", "DF34_SCL", "DF34_DEC", "DF16_RAW", "DF16_SCL", "DF16_SCL", "DF16_DEC", "INT1", "INT2", "INT4", "LANG", "LCHR", "LRAW", "NUMC", "PREC", "QUAN", "RAW", "RAWSTRING", "STRING", "SSTRING", "TIMS", "UNIT", "VARC" };
  private static string[] AbapTypeCodes = new string[] { "C", "N", "D", "T", "X", "I", "P", "F", "b", "s", "g", "y", "u", "v", "h", "l" };
  private ITableConnection connection;
  public string GetDescription()
  {
    TextBuilder builder;
    string description;
    builder = new TextBuilder();
    builder.VJ("<rsb:info                     \tdesc='Creates the schema for the tables specified at location.'>");
    builder.VJ("<input name='Function'         desc='The name of the function to create the schemas for.' required='true' />");
    builder.VJ("<input name='FunctionDescription' desc='An optional description of the function.'/>");
    builder.VJ("<input name='ReturnTables'     desc='A comma separated list of tables that should be returned.' default='*'/>");
    builder.VJ("<input name='SchemaType'       desc='The type of schema to generate.' default='View' values='View,Stored Procedure'/>");
    builder.VJ("<output name='Result' \t\t\t    desc='Success or Failure.'/>");
    builder.VJ("<output name='SchemaFile' \t\t  desc='The generated schema file.'/>");
    builder.VJ("<output name='Columns' \t\t    desc='The number of columns found.'/>");
    builder.VJ("</rsb:info>");
    description = builder.ToString();
    return description;
  }
  public void Execute(ITableConnection connection)
  {
    ColumnInfo2 parameters;
    string functionName, location;
    string[] requestedTables;
    int index;
    ColumnIndex tables, tableFields;
    KeyEnumerator keys;
    string key, tableName;
    SapValueConverter.FieldDescriptor field;
    string description, schemaName, fileName;
    TextBuilder schema;
    int inputCount;
    string otherAttributes, sizeAttributes;
    bool skip;
    // The connection is kept in a field because the ReturnTables, SchemaType and
    // FunctionDescription inputs are read from it after both remote calls.
    this.connection = connection;
    parameters = connection.GetParameters();
    CommonHelpers.CopyItems(connection.GetTableList(), parameters, false);
    ConnectionSettingsReader.CopyConnectionProperties(connection, parameters);
    // Inputs are read through GetFieldType; "function" holds the name of the function whose
    // interface is described.
    functionName = connection.GetFieldType("function");
    // The same parameters object carries the connection properties and the interface lookup's
    // arguments, and it is reused for the field-metadata call further down.
    parameters.mC("Function", "RFC_GET_FUNCTION_INTERFACE");
    parameters.mC("param:FUNCNAME", functionName);
    parameters.mC("param:NONE_UNICODE_LENGTH", "X");
    this.outputFields = new ColumnIndex();
    location = ConnectionSettingsReader.GetLocation(connection);
    // The Location check comes before either EK call, so a missing folder fails the operation
    // before any records are collected.
    skip = !CommonHelpers.IsNullOrEmpty(location);
    if (!skip) {
      throw MessageCatalog.CreateException("Create Function Schema", "The Location connection property must be specified. The Location is the folder where schema files are created.", new object[0]);
    }
    // records is cleared before each EK call so each parse step sees only the records collected
    // for its own call; this object is passed as the IRecordSink, whose CollectRecord fills the
    // list.
    this.records.Clear();
    ((IExecutionHost) connection).EK(new CallFunctionOperation(), parameters, this);
    // ReturnTables is split on commas, trimmed and upper-cased into returnTableFilter, and an
    // empty filter means no restriction. A "*" anywhere clears whatever was gathered and stops the
    // loop, so "items,*" also yields an empty filter, while "items, return" yields ITEMS and
    // RETURN. The filter must be built before ParseFunctionInterface, which consults it.
    skip = CommonHelpers.IsNullOrEmpty(this.connection.GetFieldType("returntables"));
    if (!skip) {
      requestedTables = CommonHelpers.SplitAndTrim(this.connection.GetFieldType("returntables"), ",");
      index = 0;
      while (index < requestedTables.Length) {
        skip = !requestedTables[index].Equals("*");
        if (!skip) {
          returnTableFilter.Clear();
          break;
        }
        returnTableFilter.Add(requestedTables[index].ToUpper());
        index++;
      }
    }
    ParseFunctionInterface(this.records);
    tables = new ColumnIndex();
    // Each dictionary type named by an import scalar (its TABNAME, stored in Alias) is requested
    // once; the tables set keeps duplicates out when several imports share a type.
    keys = importParameters.k();
    while (keys.Cr()) {
      key = ((string) keys.CS());
      field = ((SapValueConverter.FieldDescriptor) importParameters.H(key));
      skip = tables.Contains(field.Alias);
      if (!skip) {
        parameters.mC("Tables#", field.Alias);
        tables.Add(field.Alias);
      }
    }
    // Import structure types are requested under the same names that key structureParameters, so
    // ParseFieldInfo can map the returned fields back to those parameters.
    keys = structureParameters.k();
    while (keys.Cr()) {
      tableName = ((string) keys.CS());
      skip = tables.Contains(tableName);
      if (!skip) {
        parameters.mC("Tables#", tableName);
        tables.Add(tableName);
      }
    }
    // A table type is requested once at least one parameter of that type passes the return-table
    // filter; with an empty filter the first parameter qualifies and the inner loop stops.
    // Example: with filter RETURN and type T used by parameters ITEMS and RETURN, T is requested
    // when RETURN is reached.
    keys = tableParameters.k();
    while (keys.Cr()) {
      tableName = ((string) keys.CS());
      tableFields = ((ColumnIndex) tableParameters.H(tableName));
      index = 0;
      while (index < tableFields.w()) {
        field = ((SapValueConverter.FieldDescriptor) tableFields.s(index));
        skip = tables.Contains(tableName) || ((returnTableFilter.w() != 0) && !(returnTableFilter.Contains(field.FieldName)));
        if (!skip) {
          parameters.mC("Tables#", tableName);
          tables.Add(tableName);
          break;
        }
        index++;
      }
    }
    // The second call returns field metadata for every type gathered above, and ParseFieldInfo
    // turns it into the input and output field lists.
    this.records.Clear();
    ((IExecutionHost) connection).EK(new FieldInfoHandler(), parameters, this);
    ParseFieldInfo(this.records);
    // SchemaType defaults to "View", and any non-empty value replaces it. Later tests compare
    // against "View" exactly, so every other value takes the non-View branches: an .rsb file and
    // plain input and output elements.
    skip = CommonHelpers.IsNullOrEmpty(connection.GetFieldType("schematype"));
    if (!skip) {
      this.schemaType = connection.GetFieldType("schematype");
    }
    // Sorting happens after schemaType is final because SortFields builds its keys from it.
    this.outputFields = SortFields(this.outputFields);
    this.tableInputFields = SortFields(this.tableInputFields);
    description = this.connection.GetFieldType("FunctionDescription");
    // A null or empty FunctionDescription falls back to a generated sentence; the header adds a
    // trailing period in either case.
    skip = description != null && !description.Equals("");
    if (!skip) {
      description = "The SAP table for function " + functionName;
    }
    skip = location.EndsWith(FileHandle.d());
    if (!skip) {
      location += FileHandle.d();
    }
    schemaName = CommonHelpers.ToSimpleSlug(functionName);
    skip = !schemaName.StartsWith("_");
    if (!skip) {
      schemaName = StringSlicer.x(schemaName, 1);
    }
    // View schemas get the .rsd extension and every other schema type gets .rsb; schemaName is
    // also the title in the header.
    fileName = schemaName + (this.schemaType.Equals("View") ? ".rsd" : ".rsb");
    location += fileName;
    schema = new TextBuilder();
    schema.VJ("");
    schema.VJ("  <rsb:info title=\"" + schemaName + "\" description=\"" + CommonHelpers.EscapeXml(description) + ".\">\r\n\r\n");
    // The ID column is written for every schema and is counted in the reported column total.
    schema.VJ("    <attr name='ID' xs:type='integer' columnsize='10' description='The index of the row.' readonly='true'/>\r\n");
    keys = importParameters.k();
    // inputCount makes the Inputs comment appear once, before the first import, and it is added to
    // the reported column count.
    inputCount = 0;
    while (keys.Cr()) {
      skip = !(inputCount == 0);
      if (!skip) {
        schema.VJ("\r\n    <!-- Inputs -->\r\n");
      }
      key = ((string) keys.CS());
      field = ((SapValueConverter.FieldDescriptor) importParameters.H(key));
      // otherAttributes starts by closing the previous attribute's quote and ends inside an open
      // one. The closing quote comes from the fragment written after it, so the fragment order
      // must be kept.
      otherAttributes = "' other:datatype='" + field.DataElement + "' other:abaptype='" + field.TypeCode;
      // In View mode each import becomes a writable attr named INPUT_ plus the parameter name and
      // sized by its internal length; otherwise it becomes a plain input element. In both cases
      // the description falls back to the name when it is empty.
      skip = !(this.schemaType.Equals("View"));
      if (!skip) {
        schema.VJ("    <attr name='INPUT_" + field.FieldName + "' xs:type='string' columnsize='" + field.Size + "' description='" + CommonHelpers.EscapeXml(CommonHelpers.IsNullOrEmpty(field.Description) ? field.FieldName : field.Description) + otherAttributes + "' readonly='false'/>\r\n");
      } else {
        schema.VJ("    <input name='" + field.FieldName + "' description='" + CommonHelpers.EscapeXml(CommonHelpers.IsNullOrEmpty(field.Description) ? field.FieldName : field.Description) + "'/>\r\n");
      }
      inputCount++;
    }
    index = 0;
    while (index < this.tableInputFields.w()) {
      skip = !(inputCount == 0);
      if (!skip) {
        schema.VJ("\r\n    <!-- Inputs -->\r\n");
      }
      field = ((SapValueConverter.FieldDescriptor) this.tableInputFields.s(index));
      sizeAttributes = "";
      // Fields with type code C or N take Position (filled from LENG) as column size instead of
      // the internal length in Size. Other string types use Size, and int, double or decimal types
      // get Size plus a scale from GetPrecision. Any other type gets no size attributes.
      skip = !(field.TypeCode.Equals("C") || field.TypeCode.Equals("N"));
      if (!skip) {
        sizeAttributes = "' columnsize='" + field.Position;
      } else {
        skip = !(field.GetDataType() == "string");
        if (!skip) {
          sizeAttributes = "' columnsize='" + field.Size;
        } else {
          skip = !("int".Equals(field.GetDataType()) || "double".Equals(field.GetDataType()) || "decimal".Equals(field.GetDataType()));
          if (!skip) {
            sizeAttributes = "' columnsize='" + field.Size + "' scale='" + field.GetPrecision();
          } else {
            sizeAttributes = "";
          }
        }
      }
      otherAttributes = "' other:datatype='" + field.DataElement + "' other:abaptype='" + field.TypeCode + "' other:fieldname='" + field.FieldName + "' other:tablename='" + field.TableName;
      skip = !(this.schemaType.Equals("View"));
      if (!skip) {
        // View attribute names combine the owning parameter and the field, so parameter HEADER
        // with field NAME gives INPUT_HEADER_NAME#, matching the key SortFields used. A field
        // without a TableName keeps its own name.
        schema.VJ("    <attr name='INPUT_" + (!CommonHelpers.IsNullOrEmpty(field.TableName) ? field.TableName + "_" + field.FieldName : field.FieldName) + "#' xs:type='string' description='" + CommonHelpers.EscapeXml(CommonHelpers.IsNullOrEmpty(field.Description) ? field.FieldName : field.Description) + "' readonly='false" + sizeAttributes + otherAttributes + "'/>\r\n");
      } else {
        schema.VJ("    <output name='" + field.FieldName + "' description='" + CommonHelpers.EscapeXml(CommonHelpers.IsNullOrEmpty(field.Description) ? field.FieldName : field.Description) + "' readonly='true'/>\r\n");
      }
      index++;
    }
    // The Outputs comment is written only when at least one output field exists.
    skip = this.outputFields.w() <= 0;
    if (!skip) {
      schema.VJ("\r\n    <!-- Outputs -->\r\n");
    }
    index = 0;
    // Output fields follow the same size rules as table inputs, but they are read-only and carry
    // no INPUT_ prefix, so table ITEMS with field QTY yields ITEMS_QTY.
    while (index < this.outputFields.w()) {
      field = ((SapValueConverter.FieldDescriptor) this.outputFields.s(index));
      sizeAttributes = "";
      skip = !(field.TypeCode.Equals("C") || field.TypeCode.Equals("N"));
      if (!skip) {
        sizeAttributes = "' columnsize='" + field.Position;
      } else {
        skip = !(field.GetDataType() == "string");
        if (!skip) {
          sizeAttributes = "' columnsize='" + field.Size;
        } else {
          skip = !("int".Equals(field.GetDataType()) || "double".Equals(field.GetDataType()) || "decimal".Equals(field.GetDataType()));
          if (!skip) {
            sizeAttributes = "' columnsize='" + field.Size + "' scale='" + field.GetPrecision();
          } else {
            sizeAttributes = "";
          }
        }
      }
      otherAttributes = "' other:datatype='" + field.DataElement + "' other:abaptype='" + field.TypeCode + "' other:fieldname='" + field.FieldName + "' other:tablename='" + field.TableName;
      skip = !(this.schemaType.Equals("View"));
      if (!skip) {
        schema.VJ("    <attr name='" + (!CommonHelpers.IsNullOrEmpty(field.TableName) ? field.TableName + "_" + field.FieldName : field.FieldName) + "' xs:type='string' description='" + CommonHelpers.EscapeXml(CommonHelpers.IsNullOrEmpty(field.Description) ? field.FieldName : field.Description) + "' readonly='true" + sizeAttributes + otherAttributes + "'/>\r\n");
      } else {
        schema.VJ("    <output name='" + field.FieldName + "' description='" + CommonHelpers.EscapeXml(CommonHelpers.IsNullOrEmpty(field.Description) ? field.FieldName : field.Description) + "' readonly='true'/>\r\n");
      }
      index++;
    }
    schema.VJ("  </rsb:info>\r\n\r\n\r\n\r\n");
    schema.VJ("<rsb:script method='GET'>\r\n");
    schema.VJ("  <rsb:set attr='function' value='" + CommonHelpers.EscapeXml(functionName) + "'/>\r\n");
    // The script repeats the function, the return tables (defaulting to "*") and the schema type,
    // so running the schema later reproduces the same selection.
    schema.VJ("  <rsb:set attr='returntables' value='" + (CommonHelpers.IsNullOrEmpty(this.connection.GetFieldType("returntables")) ? "*" : CommonHelpers.EscapeXml(this.connection.GetFieldType("returntables"))) + "'/>\r\n");
    schema.VJ("  <rsb:set attr='schematype' value='" + this.schemaType + "'/>\r\n");
    schema.VJ("  <rsb:call op='sapadoExecuteFunction'>\r\n");
    schema.VJ("    <rsb:push/>\r\n");
    schema.VJ("  </rsb:call>\r\n");
    schema.VJ("</rsb:script>\r\n\r\n\r\n");
    schema.VJ("</rsb:script>");
    CommonHelpers.WriteFileText(this.connection, schema.ToString(), fileName, false);
    // result, schemafile (the full path under Location) and columns are the operation's outputs.
    this.connection.SetFieldValue("result", "success");
    this.connection.SetFieldValue("schemafile", location);
    // columns counts outputs, imports and the ID column: 5 outputs and 3 imports report 9.
    this.connection.SetFieldValue("columns", ((this.outputFields.w() + inputCount) + 1).ToString());
    this.connection.SetParameter(("Schema: " + functionName) + (this.schemaType.Equals("View") ? ".rsd" : ".rsb"), "The schema " + location + " was created.");
  }
  public void CollectRecord(ColumnInfo2 record)
  {
    // Records are kept in arrival order; the two parse methods read them after each call returns.
    this.records.Add(record);
  }
  /// <summary>
  /// Turns interface records into parameter descriptors. Each record is a Name/Value list, and
  /// recognised names fill a fresh FieldDescriptor: PARAMETER to FieldName, FIELDNAME to Label,
  /// TABNAME to Alias, EXID to TypeCode, DECIMALS to RawLength, INTLENGTH to Size and PARAMTEXT to
  /// Description. PARAMCLASS decides where the descriptor goes. Unknown names are ignored, and a
  /// later duplicate name overwrites an earlier one.
  /// </summary>
  private void ParseFunctionInterface(ColumnIndex interfaceRecords)
  {
    int recordIndex;
    recordIndex = 0;
    while (recordIndex < interfaceRecords.w()) {
      ColumnInfo2 record;
      SapValueConverter.FieldDescriptor field;
      string paramClass;
      int valueIndex;
      bool skip;
      ColumnIndex parameterFields;
      record = ((ColumnInfo2) interfaceRecords.s(recordIndex));
      field = new SapValueConverter.FieldDescriptor();
      paramClass = "";
      valueIndex = 0;
      while (valueIndex < record.Vb("Name")) {
        string name;
        name = record.mL("Name", valueIndex);
        skip = !(name.Equals("PARAMCLASS"));
        if (!skip) {
          paramClass = record.mL("Value", valueIndex);
        }
        skip = !(name.Equals("PARAMETER"));
        if (!skip) {
          field.FieldName = record.mL("Value", valueIndex);
        }
        skip = !(name.Equals("FIELDNAME"));
        if (!skip) {
          field.Label = record.mL("Value", valueIndex);
        }
        skip = !(name.Equals("TABNAME"));
        if (!skip) {
          field.Alias = record.mL("Value", valueIndex);
        }
        skip = !(name.Equals("EXID"));
        if (!skip) {
          field.TypeCode = record.mL("Value", valueIndex);
        }
        skip = !(name.Equals("DECIMALS"));
        if (!skip) {
          field.RawLength = record.mL("Value", valueIndex);
        }
        skip = !(name.Equals("INTLENGTH"));
        if (!skip) {
          field.Size = CommonHelpers.ParseInteger(record.mL("Value", valueIndex));
        }
        skip = !(name.Equals("PARAMTEXT"));
        if (!skip) {
          field.Description = record.mL("Value", valueIndex);
        }
        valueIndex++;
      }
      // For class I, an import with a FIELDNAME is a scalar keyed by that FIELDNAME. One without a
      // FIELDNAME and with type code u is grouped under its type name in structureParameters.
      // Other imports are dropped.
      skip = !(paramClass.Equals("I"));
      if (!skip) {
        skip = CommonHelpers.IsNullOrEmpty(field.Label);
        if (!skip) {
          importParameters.u(field.Label, field);
        } else {
          skip = !(field.TypeCode.Equals("u"));
          if (!skip) {
            parameterFields = new ColumnIndex();
            skip = !(structureParameters.ContainsKey(field.Alias));
            if (!skip) {
              parameterFields = ((ColumnIndex) structureParameters.H(field.Alias));
            } else {
              structureParameters.u(field.Alias, parameterFields);
            }
            parameterFields.Add(field);
          }
        }
      } else {
        // Class E parameters whose type code is not v, u or h become output fields directly. E
        // parameters with those three codes, and all T parameters, fall through to the table check
        // below.
        skip = !(paramClass.Equals("E")) || (field.TypeCode.Equals("v") || field.TypeCode.Equals("u") || field.TypeCode.Equals("h"));
        if (!skip) {
          this.outputFields.Add(field);
        } else {
          skip = !(paramClass.Equals("T") || paramClass.Equals("E"));
          if (!skip) {
            // Only type codes u, v and h are kept. A parameter named in returnTableFilter is
            // always kept. With an empty filter it is kept unless schemaType is neither "View" nor
            // "Stored Procedure", or schemaType is "View" and the name is RETURN. Example: in View
            // with no filter, parameter ITEMS of type h is kept, and RETURN is dropped unless it
            // is listed.
            skip = ((field.FieldName.Equals("RETURN") || !this.schemaType.Equals("View")) && !this.schemaType.Equals("Stored Procedure") || returnTableFilter.w() != 0) && !returnTableFilter.Contains(field.FieldName) || !field.TypeCode.Equals("u") && !field.TypeCode.Equals("v") && !field.TypeCode.Equals("h");
            if (!skip) {
              parameterFields = new ColumnIndex();
              // Kept parameters are grouped by type name so one set of field metadata can be
              // fanned out to every parameter sharing the type.
              skip = !(tableParameters.ContainsKey(field.Alias));
              if (!skip) {
                parameterFields = ((ColumnIndex) tableParameters.H(field.Alias));
              } else {
                tableParameters.u(field.Alias, parameterFields);
              }
              parameterFields.Add(field);
            }
          }
        }
      }
      recordIndex++;
    }
  }
  /// <summary>
  /// Applies field metadata records. Each record becomes a descriptor: FIELDNAME sanitized through
  /// SanitizeIdentifier, INTLEN to Size, LENG to Position, INTTYPE to TypeCode, DATATYPE to
  /// DataElement, FIELDTEXT to Description, DECIMALS to RawLength and TABNAME to Alias. The
  /// descriptor is then merged into an import scalar, copied to structure inputs, or copied to
  /// table outputs.
  /// </summary>
  private void ParseFieldInfo(ColumnIndex fieldRecords)
  {
    int recordIndex;
    recordIndex = 0;
    while (recordIndex < fieldRecords.w()) {
      ColumnInfo2 record;
      SapValueConverter.FieldDescriptor field;
      int valueIndex;
      string rawName, fieldName;
      bool matchesInput, skip;
      SapValueConverter.FieldDescriptor existing;
      ColumnIndex parameterFields;
      int parameterIndex;
      SapValueConverter.FieldDescriptor parameter, copy;
      record = ((ColumnInfo2) fieldRecords.s(recordIndex));
      field = new SapValueConverter.FieldDescriptor();
      valueIndex = 0;
      while (valueIndex < record.Vb("Name")) {
        skip = !("FIELDNAME".Equals(record.mL("Name", valueIndex)));
        if (!skip) {
          rawName = record.mL("Value", valueIndex);
          fieldName = SapValueConverter.SanitizeIdentifier(rawName);
          field.FieldName = fieldName;
        }
        skip = !("INTLEN".Equals(record.mL("Name", valueIndex)));
        if (!skip) {
          field.Size = CommonHelpers.ParseInteger(record.mL("Value", valueIndex));
        }
        skip = !("LENG".Equals(record.mL("Name", valueIndex)));
        if (!skip) {
          field.Position = CommonHelpers.ParseInteger(record.mL("Value", valueIndex));
        }
        skip = !("INTTYPE".Equals(record.mL("Name", valueIndex)));
        if (!skip) {
          field.TypeCode = record.mL("Value", valueIndex);
        }
        skip = !("DATATYPE".Equals(record.mL("Name", valueIndex)));
        if (!skip) {
          field.DataElement = record.mL("Value", valueIndex);
        }
        skip = !("FIELDTEXT".Equals(record.mL("Name", valueIndex)));
        if (!skip) {
          field.Description = record.mL("Value", valueIndex);
        }
        skip = !("DECIMALS".Equals(record.mL("Name", valueIndex)));
        if (!skip) {
          field.RawLength = record.mL("Value", valueIndex);
        }
        skip = !("TABNAME".Equals(record.mL("Name", valueIndex)));
        if (!skip) {
          field.Alias = record.mL("Value", valueIndex);
        }
        valueIndex++;
      }
      matchesInput = false;
      // An import scalar is updated only when the field name matches its key and the field's type
      // name equals the record's Tables value. The type code taken from the interface is left
      // unchanged.
      skip = !(importParameters.ContainsKey(field.FieldName));
      if (!skip) {
        existing = ((SapValueConverter.FieldDescriptor) importParameters.H(field.FieldName));
        skip = !(field.Alias.Equals(record.Vi("Tables")));
        if (!skip) {
          matchesInput = true;
        }
      }
      skip = !(matchesInput);
      if (!skip) {
        existing = ((SapValueConverter.FieldDescriptor) importParameters.H(field.FieldName));
        existing.Size = field.Size;
        existing.Position = field.Position;
        existing.Description = field.Description;
        existing.DataElement = field.DataElement;
        existing.RawLength = field.RawLength;
      }
      // Each structure field is copied once per import structure parameter of that type, with
      // TableName set to the parameter name: a type shared by parameters A and B gives A_F and B_F
      // for field F. Fields without a name are skipped.
      skip = CommonHelpers.IsNullOrEmpty(field.FieldName) || !(structureParameters.ContainsKey(field.Alias));
      if (!skip) {
        parameterFields = ((ColumnIndex) structureParameters.H(field.Alias));
        parameterIndex = 0;
        while (parameterIndex < parameterFields.w()) {
          parameter = ((SapValueConverter.FieldDescriptor) parameterFields.g(parameterIndex));
          copy = new SapValueConverter.FieldDescriptor();
          field.CopyTo(copy);
          copy.TableName = parameter.FieldName;
          this.tableInputFields.Add(copy);
          parameterIndex++;
        }
      }
      // Table types get the same fan-out, producing read-only output columns instead of inputs.
      skip = CommonHelpers.IsNullOrEmpty(field.FieldName) || !(tableParameters.ContainsKey(field.Alias));
      if (!skip) {
        parameterFields = ((ColumnIndex) tableParameters.H(field.Alias));
        parameterIndex = 0;
        while (parameterIndex < parameterFields.w()) {
          parameter = ((SapValueConverter.FieldDescriptor) parameterFields.g(parameterIndex));
          copy = new SapValueConverter.FieldDescriptor();
          field.CopyTo(copy);
          copy.TableName = parameter.FieldName;
          this.outputFields.Add(copy);
          parameterIndex++;
        }
      }
      recordIndex++;
    }
  }
  /// <summary>
  /// An insertion sort that returns a new list. Each field goes before the first already placed
  /// field whose key compares greater, so the result is ascending by string CompareTo and equal
  /// keys keep their input order. In View mode the key is TableName_FieldName, matching the
  /// attribute name; otherwise it is FieldName. Example: B_X then A_Y gives A_Y, B_X. The cost
  /// grows with the square of the count.
  /// </summary>
  private ColumnIndex SortFields(ColumnIndex fields)
  {
    ColumnIndex sorted;
    int fieldIndex;
    sorted = new ColumnIndex();
    fieldIndex = 0;
    while (fieldIndex < fields.w()) {
      SapValueConverter.FieldDescriptor field;
      bool inserted, skip;
      int sortedIndex;
      field = ((SapValueConverter.FieldDescriptor) fields.s(fieldIndex));
      inserted = false;
      sortedIndex = 0;
      while (sortedIndex < sorted.w()) {
        SapValueConverter.FieldDescriptor current;
        string fieldKey, currentKey;
        current = ((SapValueConverter.FieldDescriptor) sorted.s(sortedIndex));
        fieldKey = field.FieldName;
        currentKey = current.FieldName;
        skip = !(this.schemaType.Equals("View"));
        if (!skip) {
          fieldKey = !CommonHelpers.IsNullOrEmpty(field.TableName) ? ((field.TableName + "_") + field.FieldName) : (field.FieldName);
          currentKey = !CommonHelpers.IsNullOrEmpty(current.TableName) ? ((current.TableName + "_") + current.FieldName) : (current.FieldName);
        }
        skip = 0 <= fieldKey.CompareTo(currentKey);
        if (!skip) {
          sorted.q(field, sortedIndex);
          inserted = true;
          break;
        }
        sortedIndex++;
      }
      skip = inserted;
      if (!skip) {
        sorted.Add(field);
      }
      fieldIndex++;
    }
    return sorted;
  }
  /// <summary>
  /// Fields of import structures, one copy per structure parameter, written as INPUT_ columns.
  /// </summary>
  private ColumnIndex tableInputFields = new ColumnIndex();
  /// <summary>
  /// Scalar exports plus one copy of each table field per table parameter, written as output
  /// columns.
  /// </summary>
  private ColumnIndex outputFields = new ColumnIndex();
  /// <summary>
  /// Maps a table type name to the table or export parameters of that type.
  /// </summary>
  private NameIndex tableParameters = new NameIndex();
  /// <summary>
  /// Import scalars keyed by their FIELDNAME value from the interface.
  /// </summary>
  private NameIndex importParameters = new NameIndex();
  /// <summary>
  /// Maps an import structure type name to the parameters of that type.
  /// </summary>
  private NameIndex structureParameters = new NameIndex();
  /// <summary>
  /// Upper-cased ReturnTables names; an empty list lets every table parameter qualify.
  /// </summary>
  private ColumnIndex returnTableFilter = new ColumnIndex();
  private ColumnIndex records = new ColumnIndex();
  /// <summary>
  /// The schema type defaults to "View" and is replaced by a non-empty SchemaType input.
  /// </summary>
  private string schemaType = "View";
}
}
