/*
 * Runs a DynamoDB read for one table and writes its rows. Execute builds the request in S: which
 * attributes to fetch, taken either from the DynamoDBSelect settings or from column metadata
 * gathered through QueryBuilder; a key condition or filter expression; expression attribute values
 * and names; and, on a later page, an ExclusiveStartKey taken from the rows@next token. WriteRows
 * then writes schema rows from the first result entry and one data row for each later entry, each
 * carrying a next-page token of the form offset|key. The limit, offset and keyColumns fields link
 * the two methods.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml.Xsl;
using System.Security;
namespace Records {
  class SelectCommand :BatchOperationBase,IQueryHandler,IResultSink {
    public void Execute (ExecutionContext context) {
      O(context);
      disableTypeDetection = EncodingHelper.J(E.GetAttr("disableTypeDetection"),disableTypeDetection);
      tableName = M(context.ST("table"));
      // FilterCommand stays in use when DynamoDBWhere is not set.
      IQueryHandler command= (IQueryHandler)new FilterCommand();
      // Maps a lower-cased XPath to its output column name; WriteRows uses it to choose and name
      // result columns.
      KeyValueStore<String,String> columnsByXPath= (KeyValueStore<String,String>)new KeyValueStore<String,String>();
      String projection = C.GetAttr("DynamoDBSelect");
      if (!EncodingHelper.eV(projection)) {
        projection = "  \"ProjectionExpression\": " + EncodingHelper.fS(projection);
        S.SetAttr("ProjectionExpression",projection);
        String[] columnNames = EncodingHelper.Ao(C.GetAttr("DynamoDBSelectColumns"),',');
        String[] xPaths = EncodingHelper.Ao(C.GetAttr("DynamoDBSelectXPathList"),',');
        // Both settings are split on commas and must pair up one to one. A comma inside a column
        // name would break that pairing, so the mismatch is rejected.
        if (columnNames.Length != xPaths.Length) {
          throw new ConfigurationException ("The comma character is not currently supported in the column name.");
        }
        Int32 index = 0;
        while (index < xPaths.Length) {
          columnsByXPath.U(xPaths[index].ToLower(),columnNames[index]);
          // Each column adds one ColumnTypesToPush#/ColumnXPathsToPush# pair; the type is UNKNOWN
          // because no metadata was read on this branch.
          S.SetAttr("ColumnTypesToPush#","UNKNOWN");
          S.SetAttr("ColumnXPathsToPush#",xPaths[index].ToLower());
          index++;
        }
      } else {
        keyColumns = (ItemList<String>)new ItemList<String>();
        S.SetAttr("query:table",context.ST("table"));
        S.SetAttr("connectionobject",E.GetAttr("connectionobject"));
        rows.Clear();
        // Column metadata arrives in rows through AddRow; rows is cleared again before the read
        // itself.
        context.df(new QueryBuilder(),S,(IResultSink)this);
        Int32 index = 0;
        while (index < rows.M()) {
          ColumnMetadata column = (ColumnMetadata)rows.X(index);
          // Columns with no XPath, or whose XPath is already a key in columnsByXPath, are skipped.
          if (EncodingHelper.eV(column.GetAttr(DescribeTableColumns.XPathAttr)) || columnsByXPath.ContainsKey((Object)column.GetAttr(DescribeTableColumns.XPathAttr))) {
            index++;
            continue;
          }
          columnsByXPath.U(column.GetAttr(DescribeTableColumns.XPathAttr).ToLower(),column.GetAttr("ColumnName"));
          S.SetAttr("ColumnTypesToPush#",column.GetAttr(DescribeTableColumns.InternalTypeAttr));
          S.SetAttr("ColumnXPathsToPush#",column.GetAttr(DescribeTableColumns.XPathAttr).ToLower());
          // Key columns are recorded so WriteRows can mark them as non-nullable keys. On the
          // DynamoDBSelect branch, keyColumns stays null and WriteRows loads it later.
          if (!EncodingHelper.eV(column.GetAttr("IsKey")) && EncodingHelper.J(column.GetAttr("IsKey"),false)) {
            keyColumns.Add((Object)column.GetAttr("ColumnName"));
          }
          index++;
        }
      }
      String where = C.GetAttr("DynamoDBWhere");
      if (!EncodingHelper.eV(where)) {
        Boolean filterOnlyKeys = EncodingHelper.J(C.GetAttr("DynamoDBFilterOnlyKeys"),false);
        // DynamoDBFilterOnlyKeys switches to KeyConditionCommand with a KeyConditionExpression;
        // otherwise the text becomes a FilterExpression.
        if (filterOnlyKeys) {
          command = (IQueryHandler)new KeyConditionCommand();
          where = "  \"KeyConditionExpression\": " + EncodingHelper.fS(where);
          S.SetAttr("KeyConditionExpression",where);
        } else {
          command = (IQueryHandler)new FilterCommand();
          where = "  \"FilterExpression\": " + EncodingHelper.fS(where);
          S.SetAttr("FilterExpression",where);
        }
      }
      String attributeValues = C.GetAttr("DynamoDBExpressionAttributeValues");
      if (!EncodingHelper.eV(attributeValues)) {
        // The setting is wrapped in braces as given, so it must be JSON members without outer
        // braces: ":v": {"S": "x"} becomes "ExpressionAttributeValues": {  ":v": {"S": "x"}  }.
        attributeValues = "  \"ExpressionAttributeValues\": {  " + attributeValues + "  }";
        S.SetAttr("ExpressionAttributeValues",attributeValues);
      }
      String attributeNames = C.GetAttr("DynamoDBExpressionAttributeNames");
      if (!EncodingHelper.eV(attributeNames)) {
        attributeNames = "  \"ExpressionAttributeNames\": {  " + attributeNames + "  }";
        S.SetAttr("ExpressionAttributeNames",attributeNames);
      }
      if (!EncodingHelper.eV(C.GetAttr("Limit"))) {
        // limit stays -1 unless Limit is set; the checks below treat values under 1 as no limit.
        limit = EncodingHelper.eY(C.GetAttr("Limit"));
      }
      Boolean writeSchema = true;
      // A rows@next token reverses the offset|key form built in WriteRows. For
      // "20|{"id":{"S":"a"}}", the part before the first | gives offset 20 and the text from the
      // first { becomes the ExclusiveStartKey. No schema rows are written for such a page.
      if (!EncodingHelper.eV(S.GetAttr("rows@next"))) {
        writeSchema = false;
        String nextToken = S.GetAttr("rows@next");
        offset = EncodingHelper.eY(TextUtil.A(nextToken,0,nextToken.IndexOf("|")));
        nextToken = TextUtil.U(nextToken,nextToken.IndexOf("{"));
        nextToken = "  \"ExclusiveStartKey\": " + nextToken;
        S.SetAttr("ExclusiveStartKey",nextToken);
      }
      S.SetAttr("SeparatorCharacter",SettingsParser.P (E.GetAttr("SeparatorCharacter")));
      S.SetAttr("TableName",tableName);
      rows.Clear();
      // remaining is the limit minus the rows already returned, so limit 50 with offset 20 gives
      // 30. It is sent as Limit only when the command is not FilterCommand.
      if (limit > 0) {
        remaining = limit;
        if (offset > 0) {
          remaining = limit - offset;
        }
        if (limit > 0) {
          if (!(command is FilterCommand)) {
            S.SetAttr("Limit",String.Concat((Object)remaining));
          }
          dx((IQueryHandler)command,S,(IResultSink)this);
          WriteRows(context,columnsByXPath,writeSchema);
        }
      } else {
        dx((IQueryHandler)command,S,(IResultSink)this);
        WriteRows(context,columnsByXPath,writeSchema);
      }
    }
    /// <summary>
    /// Entry 0 of rows supplies the XPath and DataType lists used for the schema; data rows start
    /// at entry 1.
    /// </summary>
    private void WriteRows (ExecutionContext context,KeyValueStore<String,String> columnsByXPath,Boolean writeSchema) {
      if (rows.M() > 0) {
        // keyColumns is null only after the DynamoDBSelect branch, and it is then loaded from
        // column metadata here once results exist.
        if (keyColumns == (ItemList<String>)null) {
          keyColumns = (ItemList<String>)new ItemList<String>();
          S.SetAttr("query:table",context.ST("table"));
          S.SetAttr("connectionobject",E.GetAttr("connectionobject"));
          ColumnMetadata[] columns = context.ip(new QueryBuilder(),S);
          foreach (ColumnMetadata column in columns) {
            if (!EncodingHelper.eV(column.GetAttr("IsKey")) && EncodingHelper.J(column.GetAttr("IsKey"),false)) {
              keyColumns.Add((Object)column.GetAttr("ColumnName"));
            }
          }
        }
        // Schema rows are written only on the first page; XPaths with no mapped column name are
        // left out.
        if (writeSchema) {
          ColumnMetadata first = (ColumnMetadata)rows.X(0);
          Int32 count = first.GetAttrCount("XPath");
          f.SW().UseVectorItem((Boolean)false);
          for (Int32 index = 0; index < count; index++) {
            String columnName = columnsByXPath.E(first.GetAttr("XPath",index));
            if (EncodingHelper.eV(columnName)) {
              continue;
            }
            f.@if("@isschema",(Object)"true");
            f.@if("ColumnName",columnName);
            s(context,first.GetAttr("DataType",index));
            f.@if("TableName",tableName);
            f.@if("IsHidden",(Object)"false");
            f.@if("IsDBGenerated",(Object)"false");
            f.@if("IsOwnedByDB",(Object)"false");
            if (keyColumns.Contains((Object)columnName)) {
              f.@if("IsNullable",(Object)"false");
              f.@if("IsKey",(Object)"true");
            } else {
              f.@if("IsNullable",(Object)"true");
              f.@if("IsKey",(Object)"false");
            }
            f.Si();
          }
        }
      }
      f.SW().UseVectorItem((Boolean)true);
      for (Int32 index = 1; index < rows.M(); index++) {
        ColumnMetadata row = (ColumnMetadata)rows.X(index);
        // The key index is built from the first data row and reused for all later rows. Each
        // mapped XPath becomes the lower-cased column name at its source position, so later rows
        // must share that layout.
        if (index == 1) {
          ColumnMap keyIndex = (ColumnMap)new ColumnMap();
          ColumnMap sourceIndex = (ColumnMap)(object)row.GetKeyIndex();
          KeyEnumerator keys = EncodingHelper.je(sourceIndex);
          while (keys.Sa()) {
            String key = (String)keys.So();
            if (columnsByXPath.ContainsKey((Object)key)) {
              Int32 position = (Int32)sourceIndex.M(key);
              keyIndex.O(columnsByXPath.E(key).ToLower(),(Object)position);
            }
          }
          // The next-page token goes in an extra last column after the row's own columns.
          keyIndex.O("rows@next",(Object)sourceIndex.n());
          f.SW().SetKeyIndex(keyIndex);
        }
        ValueCollection values = (ValueCollection)(object)row.GetValues();
        String nextToken = (String)null;
        // A token is attached only if the row has LastEvaluatedKey and there is either no limit or
        // a limit above offset plus index. With offset 20 and index 5, the token is "25|" followed
        // by the key.
        if (row.GetKeyIndex().ContainsKey((Object)((String)"LastEvaluatedKey"))) {
          if (limit < 1 || limit > offset + index) {
            Int32 tokenIndex = (Int32)((ColumnMap)(object)row.GetKeyIndex()).M("LastEvaluatedKey");
            if (values.X(tokenIndex) != (Object)null && !EncodingHelper.eV((String)values.X(tokenIndex))) {
              nextToken = String.Concat((Object)(offset + index),"|",values.X(tokenIndex));
            }
          }
        }
        Int32 nextIndex = (Int32)((ColumnMap)(object)f.SW().GetKeyIndex()).M("rows@next");
        // The token slot lies past the row's own values, so the list is first grown to reach it.
        while (values.M() <= nextIndex) {
          values.Add((Object)null);
        }
        values.F(nextIndex,nextToken);
        f.SW().SetValues(values);
        // A row is written unless a limit is set and offset plus index exceeds it. With limit 10
        // and offset 0, entries 1 to 10 are written (entry 10 without a token) and later entries
        // are dropped.
        if (!(limit >= 1 && limit < offset + index)) {
          context.Si();
        }
      }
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
      rows.Add((Object)row);
    }
    /// <summary>
    /// -1 means no limit; offset is the count carried in from a rows@next token.
    /// </summary>
    private Int32 limit;
    private Int32 remaining;
    private Int32 offset;
    private ValueCollection rows;
    private ItemList<String> keyColumns;
    private String tableName;
    private Boolean disableTypeDetection;
    public SelectCommand () {
      limit = -1;
      remaining = -1;
      offset = (Int32)0;
      rows = (ValueCollection)new ValueCollection();
      keyColumns = null;
      tableName = "";
      disableTypeDetection = (Boolean)false;
    }
  }
}
