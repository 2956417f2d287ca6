/*
 * Generates an .rsd schema for a stored query. Execute calls EK twice on the same parameters,
 * first listing the query's variants and then reading its fields. CollectRecord tells the two
 * apart by currentOperation: it appends variant names to a comma-separated string for the first
 * and builds ColumnDefinition entries for the second. Execute then writes output fields as
 * read-only attrs and the rest as inputs, checks the requested Variant against the collected list,
 * adds Workspace, Variant and paging inputs, and writes the file under Location.
 */
using System;
using System.Data;
namespace SapConnector {
internal class QuerySchemaWriter : IRfcFunction, IRecordSink {
  private ITableConnection connection;
  public string GetDescription()
  {
    TextBuilder builder;
    string description;
    builder = new TextBuilder();
    builder.VJ("<rsb:info                     \tdesc='Creates the schema for the tables at the location specified by the Location connection string property.'>");
    builder.VJ("<input name='TableName'        desc='The name of the table. If empty, the query is used.'/>");
    builder.VJ("<input name='Query'           \tdesc='The name of the query to create the schemas for.' required='true'/>");
    builder.VJ("<input name='UserGroup'        desc='The user group the group is associated with.' required='true' />");
    builder.VJ("<input name='QueryDescription' desc='An optional description of the table.'/>");
    builder.VJ("<input name='Variant'          desc='The default variant to use when calling the query.'/>");
    builder.VJ("<input name='Workspace'        desc='The workspace for the query.' default='Global' values='Global,Local'/>");
    builder.VJ("<output name='Result' \t\t\t    desc='Returns Success or Failure.'/>");
    builder.VJ("<output name='SchemaFile' \t\t  desc='The generated schema file.'/>");
    builder.VJ("<output name='Columns' \t\t    desc='The number of columns found.'/>");
    builder.VJ("</rsb:info>");
    description = builder.ToString();
    return description;
  }
  public void Execute(ITableConnection connection)
  {
    ColumnInfo2 parameters;
    string queryName, tableName, userGroup, location, description, schemaName, fileName;
    TextBuilder schema;
    bool inputsStarted;
    int index;
    QuerySchemaWriter.ColumnDefinition column;
    string sizeAttribute, otherAttribute, scaleAttribute, variant;
    bool skip;
    this.connection = connection;
    parameters = connection.GetParameters();
    CommonHelpers.CopyItems(connection.GetTableList(), parameters, false);
    ConnectionSettingsReader.CopyConnectionProperties(connection, parameters);
    queryName = connection.GetFieldType("query");
    // An empty TableName falls back to the query name, which then names the schema file and its
    // title.
    tableName = connection.GetFieldType("tablename");
    skip = !CommonHelpers.IsNullOrEmpty(tableName);
    if (!skip) {
      tableName = queryName;
    }
    userGroup = connection.GetFieldType("usergroup");
    // A query name containing '*' is rejected before any EK call.
    skip = queryName.IndexOf("*") <= -1;
    if (!skip) {
      throw MessageCatalog.CreateException("Create Query Schema", "The query cannot contain a '*' when creating a schema for the query.", new object[0]);
    }
    location = ConnectionSettingsReader.GetLocation(connection);
    skip = !CommonHelpers.IsNullOrEmpty(location);
    if (!skip) {
      throw MessageCatalog.CreateException("Create Query Schema", "The Location connection property must be specified. The Location is the folder where schema files are created.", new object[0]);
    }
    // currentOperation must be set before each EK call because CollectRecord uses it to decide
    // whether a record is a variant or a field.
    this.currentOperation = "sapListQueries";
    ((IExecutionHost) connection).EK(new QueryListHandler(), parameters, this);
    this.currentOperation = "sapGetQueryInfo";
    ((IExecutionHost) connection).EK(new QueryInfoHandler(), parameters, this);
    description = this.connection.GetFieldType("QueryDescription");
    // A null or empty QueryDescription is replaced by a sentence naming the query.
    skip = description != null && !description.Equals("");
    if (!skip) {
      description = "The SAP query " + queryName + ".";
    }
    schemaName = CommonHelpers.ToSimpleSlug(tableName);
    skip = !schemaName.StartsWith("_");
    if (!skip) {
      schemaName = StringSlicer.x(schemaName, 1);
    }
    fileName = schemaName + ".rsd";
    skip = location.EndsWith(FileHandle.d());
    if (!skip) {
      location += FileHandle.d();
    }
    location += fileName;
    schema = new TextBuilder();
    schema.VJ("");
    schema.VJ("  <rsb:info title=\"" + schemaName + "\" description=\"" + CommonHelpers.EscapeXml(description) + ".\">\n\n");
    schema.VJ("    <!--You may add to or remove from the columns below.-->\n");
    inputsStarted = false;
    index = 0;
    while (index < columns.w()) {
      column = ((QuerySchemaWriter.ColumnDefinition) columns.s(index));
      sizeAttribute = "";
      otherAttribute = "";
      // A zero or negative length gives no columnsize, and an empty input index gives no other
      // attribute.
      skip = column.length <= 0;
      if (!skip) {
        sizeAttribute = " columnsize='" + column.length + "'";
      }
      skip = CommonHelpers.IsNullOrEmpty(column.inputIndex);
      if (!skip) {
        otherAttribute = " other='" + column.inputIndex + "'";
      }
      // Fields of class "output" become read-only attrs, with a scale only for the double type.
      // Every other class becomes an input element, and one blank line is written before the first
      // input.
      skip = !column.fieldClass.Equals("output");
      if (!skip) {
        scaleAttribute = "";
        skip = !column.GetXmlType().Equals("double");
        if (!skip) {
          scaleAttribute = " scale='" + column.decimals + "'";
        }
        schema.VJ("    <attr name='" + column.fieldName + "' xs:type='" + column.GetXmlType() + "'" + sizeAttribute + scaleAttribute + otherAttribute + " description='" + CommonHelpers.EscapeXml(column.description.Equals("") ? column.fieldName : column.description) + "' readonly='true'/>\n");
      } else {
        skip = inputsStarted;
        if (!skip) {
          schema.VJ("\n");
          inputsStarted = true;
        }
        schema.VJ("    <input name='" + column.fieldName + "' xs:type='" + column.GetXmlType() + "'" + sizeAttribute + otherAttribute + " description='" + CommonHelpers.EscapeXml(column.description.Equals("") ? column.fieldName : column.description) + "' readonly='true'/>\n");
      }
      index++;
    }
    // variant and the collected variants are both XML-escaped, so the membership tests below
    // compare escaped text.
    variant = "";
    skip = CommonHelpers.IsNullOrEmpty(connection.GetFieldType("variant"));
    if (!skip) {
      variant = CommonHelpers.EscapeXml(connection.GetFieldType("variant"));
    }
    // A Variant input is rejected when the query has no variants, and also when the collected list
    // does not contain it; an empty Variant input skips both checks.
    skip = CommonHelpers.IsNullOrEmpty(variant) || !(CommonHelpers.IsNullOrEmpty(variants));
    if (!skip) {
      throw MessageCatalog.CreateException("Create Query Schema", "A variant cannot not be specified for this query. There are no variants available for the query.", new object[0]);
    }
    skip = CommonHelpers.IsNullOrEmpty(variant) || variants.Contains(variant);
    if (!skip) {
      // The error message shows the variant list with XML entities unescaped.
      throw MessageCatalog.CreateException("Create Query Schema", "The specified variant is not available for this query. The available variants are the following: {0}.", new object[] { CommonHelpers.UnescapeXmlEntities(variants) });
    }
    schema.VJ("    <input name='Workspace' xs:type='string' description='The workspace to use when executing the query.' values='Global,Local' default='" + CommonHelpers.EscapeXml(connection.GetFieldType("Workspace")) + "'/>\n");
    // The Variant input offers the collected list as its values and defaults to the requested
    // variant when one was given.
    schema.VJ("    <input name='Variant' xs:type='string' description='The variant for the query.' values='" + variants + "'" + (!CommonHelpers.IsNullOrEmpty(variant) ? " default='" + CommonHelpers.EscapeXml(connection.GetFieldType("variant")) + "'" : "") + "/>\n");
    schema.VJ("    <input name='rows@next' xs:type='string' description='This is a system column used to page through the results in SAP.'/>\n");
    schema.VJ("  </rsb:info>\n\n");
    schema.VJ("  <rsb:set attr=\"usergroup\" value=\"" + CommonHelpers.EscapeXml(userGroup) + "\"/>");
    schema.VJ("  \n\n");
    schema.VJ("<rsb:script method='GET'>\n");
    schema.VJ("  <rsb:set attr=\"queryname\" value=\"" + CommonHelpers.EscapeXml(queryName) + "\"/>\n");
    schema.VJ("  <rsb:call op='sapadoExecuteQuery' out='outi'>\n");
    schema.VJ("    <rsb:push item='outi'/>\n");
    schema.VJ("  </rsb:call>\n");
    schema.VJ("\n</rsb:script>\n\n\n");
    schema.VJ("</rsb:script>");
    // The file is written to the full path under Location, which is also reported as schemafile.
    CommonHelpers.WriteFileText(this.connection, schema.ToString(), location, false);
    this.connection.SetFieldValue("result", "success");
    this.connection.SetFieldValue("schemafile", location);
    this.connection.SetParameter(("Schema: " + tableName) + ".rsd", "The schema " + location + " was created.");
  }
  public void CollectRecord(ColumnInfo2 record)
  {
    QuerySchemaWriter.ColumnDefinition column;
    bool skip;
    // For variant records, the first sets the list and later ones are prefixed with a comma, so
    // records V1 and V2 give "V1,V2".
    skip = !this.currentOperation.Equals("sapListQueries");
    if (!skip) {
      skip = variants.Length <= 0;
      if (!skip) {
        variants += "," + CommonHelpers.EscapeXml(record.Vi("Variant"));
      } else {
        variants = CommonHelpers.EscapeXml(record.Vi("Variant"));
      }
    } else {
      column = new QuerySchemaWriter.ColumnDefinition();
      column.description = record.Vi("FieldDescription");
      column.fieldClass = record.Vi("FieldClass");
      column.inputIndex = record.Vi("FieldInputIndex");
      // The column name prefers FieldApiName and otherwise uses FieldName, both passed through
      // ToSimpleSlug. decimals and length stay 0 when their values are empty.
      column.fieldName = (!CommonHelpers.IsNullOrEmpty(record.Vi("FieldApiName"))) ? CommonHelpers.ToSimpleSlug(record.Vi("FieldApiName")) : CommonHelpers.ToSimpleSlug(record.Vi("FieldName"));
      column.SetFieldType(record.Vi("FieldType"));
      skip = CommonHelpers.IsNullOrEmpty(record.Vi("FieldDecimals"));
      if (!skip) {
        column.decimals = CommonHelpers.ParseInteger(record.Vi("FieldDecimals"));
      }
      skip = CommonHelpers.IsNullOrEmpty(record.Vi("FieldLength"));
      if (!skip) {
        column.length = CommonHelpers.ParseInteger(record.Vi("FieldLength"));
      }
      columns.Add(column);
    }
  }
  /// <summary>
  /// Query fields are kept in the order collected, which is the order they are written.
  /// </summary>
  private ColumnIndex columns = new ColumnIndex();
  private string variants = "";
  private string currentOperation = "";
  /// <summary>
  /// Holds one query field from the field lookup; xmlType is set only through SetFieldType.
  /// </summary>
  internal sealed class ColumnDefinition {
    private string xmlType = "";
    public string description = "";
    public string fieldName = "";
    public string fieldClass = "";
    public string inputIndex = "";
    public int length = 0;
    public int decimals = 0;
    public string GetXmlType()
    {
      string result;
      result = xmlType;
      return result;
    }
    public void SetFieldType(string fieldType)
    {
      xmlType = MapXmlType(fieldType);
    }
    /// <summary>
    /// Maps the field type case-insensitively: date, time and integer keep their names,
    /// packeddecimal and float become double, and anything else becomes string. So "PackedDecimal"
    /// gives double and "char" gives string.
    /// </summary>
    private string MapXmlType(string fieldType)
    {
      string mapped;
      mapped = "";
      fieldType = fieldType.ToLower();
      string result;
      bool skip;
      skip = !(fieldType.Equals("date"));
      if (!skip) {
        mapped = "date";
      } else {
        skip = !(fieldType.Equals("time"));
        if (!skip) {
          mapped = "time";
        } else {
          skip = !(fieldType.Equals("integer"));
          if (!skip) {
            mapped = "integer";
          } else {
            skip = !(fieldType.Equals("packeddecimal") || fieldType.Equals("float"));
            if (!skip) {
              mapped = "double";
            } else {
              mapped = "string";
            }
          }
        }
      }
      result = mapped;
      return result;
    }
  }
}
}
