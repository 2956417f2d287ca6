/*
 * Builds and runs an item update for one table. Execute first loads the table's column metadata
 * through QueryBuilder into columns. It then adds UpdateExpression and ConditionExpression
 * fragments from the _query settings, and expression attribute values and names from C. Next it
 * adds a key_name#, key_valuetype# and key_value# entry for each key column that has a value in S,
 * and finally runs UpdateItemCommand.
 */
using System;
using System.Threading;
using System.Xml.Xsl;
using System.Security;
namespace Records {
  class UpdateCommand :BatchOperationBase,IQueryHandler,IResultSink {
    public void Execute (ExecutionContext context) {
      O(context);
      LanguageService language = (LanguageService)context.SB ("language.service");
      ColumnMetadata connection = language.SS ("_connection");
      ColumnMetadata query = language.SS ((String)"_query");
      tableName = M(context.ST("table"));
      S.SetAttr("query:table",context.ST("table"));
      S.SetAttr("connectionobject",connection.GetAttr("connectionobject"));
      columns.Clear();
      context.df(new QueryBuilder(),S,(IResultSink)this);
      // DynamoDBUpdate and DynamoDBUpdateFilter are read from the _query settings, while the
      // attribute values and names below are read from C.
      String update = query.GetAttr("DynamoDBUpdate");
      if (!EncodingHelper.eV(update)) {
        update = "  \"UpdateExpression\":  " + EncodingHelper.fS(update);
        S.SetAttr("updateexpression",update);
      }
      String condition = query.GetAttr("DynamoDBUpdateFilter");
      if (!EncodingHelper.eV(condition)) {
        condition = "  \"ConditionExpression\": " + EncodingHelper.fS(condition);
        S.SetAttr("ConditionExpression",condition);
      }
      String attributeValues = C.GetAttr("DynamoDBExpressionAttributeValues");
      // As in SelectCommand, the setting is placed inside braces as given, so it must be JSON
      // members without outer braces.
      if (!EncodingHelper.eV(attributeValues)) {
        attributeValues = "  \"ExpressionAttributeValues\": {  " + attributeValues + "  }";
        S.SetAttr("ExpressionAttributeValues",attributeValues);
      }
      String attributeNames = C.GetAttr("DynamoDBExpressionAttributeNames");
      if (!EncodingHelper.eV(attributeNames)) {
        attributeNames = "  \"ExpressionAttributeNames\": {  " + attributeNames + "  }";
        S.SetAttr("ExpressionAttributeNames",attributeNames);
      }
      Int32 index = 0;
      while (index < columns.M()) {
        ColumnMetadata column = (ColumnMetadata)columns.X(index);
        String internalName = column.GetAttr(DescribeTableColumns.InternalNameAttr);
        String internalType = column.GetAttr(DescribeTableColumns.InternalTypeAttr);
        Boolean isKey = EncodingHelper.J(column.GetAttr("IsKey"),false);
        String columnName = column.GetAttr("ColumnName");
        // A column with an internal name keeps its stored internal type. A key column without one
        // takes its type from SystemDataType: int, integer or double give N, boolean gives B, and
        // anything else gives S. For example, "Integer" is lower-cased to "integer" and gives N.
        // The column name then serves as the attribute name.
        if (!EncodingHelper.eV(internalName)) {
          internalNames.O(internalName + "_" + internalType,columnName);
        } else if (isKey) {
          String systemType = column.GetAttr("SystemDataType").ToLower();
          if (systemType.Equals("int") || systemType.Equals("integer") || systemType.Equals("double") || systemType.Equals("double")) {
            internalType = "N";
          } else if (systemType.Equals("boolean")) {
            internalType = "B";
          } else {
            internalType = "S";
          }
          internalName = columnName;
        }
        // Only key columns that have a value in S are added to the key list; values of non-key
        // columns are not added here.
        if (S.GetAttr(columnName) != null && isKey) {
          S.SetAttr("key_name#",internalName);
          S.SetAttr("key_valuetype#",internalType);
          S.SetAttr("key_value#",S.GetAttr(columnName));
        }
        index++;
      }
      S.SetAttr("tablename",tableName);
      // columns is cleared so rows arriving from UpdateItemCommand through AddRow do not mix with
      // the metadata rows.
      columns.Clear();
      dx((IQueryHandler)new UpdateItemCommand(),S,(IResultSink)this);
      U();
    }
    public String GetInfo () {
      SqlTextBuilder info = new SqlTextBuilder ();
      info.NQ ("<rsb:info \u0009\u0009\u0009desc='Executes a stored procedure.'>");
      info.NQ ("<input name='*'              \u0009desc='Inputs may vary for various operations.' />");
      info.NQ ("<output name='tablename'          \u0009desc='Displayed table name.' />");
      info.NQ ("<output name='internaltablename'  \u0009desc='Internal table name.' />");
      info.NQ ("<output name='basetemplate'       \u0009desc='Base template for the table.' />");
      info.NQ ("</rsb:info>");
      return info.ToString();
    }
    public void AddRow (ColumnMetadata row) {
      columns.Add((Object)row);
    }
    /// <summary>
    /// Receives, through AddRow, both the metadata rows and the rows from UpdateItemCommand.
    /// </summary>
    private ValueCollection columns;
    private ColumnMap internalNames;
    private String tableName;
    public UpdateCommand () {
      columns = (ValueCollection)new ValueCollection();
      internalNames = (ColumnMap)new ColumnMap();
      tableName = "";
    }
  }
}
