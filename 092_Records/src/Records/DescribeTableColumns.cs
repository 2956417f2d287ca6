/*
 * Produces the column list for one table. Execute first runs DescribeTableCommand and takes the
 * hash and range key names and every attribute definition from the first collected row, storing
 * the definitions as name_type strings in keyColumns. It then runs ListColumnsCommand with a scan
 * limit and passes its rows to BuildColumns. BuildColumns writes key-defined attributes first and
 * every other discovered column after them, each group sorted, and gives every column a display
 * name that is unique regardless of case. Both commands deliver rows through AddRow into the
 * shared rows list, which is cleared before each command so their results never mix.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using System.Threading;
using System.Xml.Xsl;
using System.Security;
namespace Records {
  class DescribeTableColumns :BatchOperationBase,IQueryHandler,IResultSink {
    public void Execute (ExecutionContext context) {
      O(context);
      LanguageService language = (LanguageService)context.SB ("language.service");
      ColumnMetadata connection = language.SS ("_connection");
      tableName = context.ST("tablename");
      internalTableName = base.M(tableName);
      S.SetAttr("tablename",internalTableName);
      rows.Clear();
      dx((IQueryHandler)new DescribeTableCommand(),S,(IResultSink)this);
      // Only the first collected row is used as the table description.
      ColumnMetadata description = (ColumnMetadata)rows.J(0);
      Int32 index = 0;
      while (index < description.GetAttrCount("keyschema_attributename")) {
        String attributeName = description.GetAttr("keyschema_attributename",index);
        String keyType = description.GetAttr("keyschema_keytype",index);
        // Key types other than HASH and RANGE are ignored; if neither is found, hashKey and
        // rangeKey stay empty and no column is later tagged HASH or RANGE.
        if (keyType.Equals("HASH")) {
          hashKey = attributeName;
        } else if (keyType.Equals("RANGE")) {
          rangeKey = attributeName;
        }
        index++;
      }
      index = 0;
      while (index < description.GetAttrCount("attributedefinitions_attributename")) {
        // Entries take the form name_type, so attribute id of type S becomes "id_S". BuildColumns
        // splits them at the last underscore and matches discovered columns against the same form.
        keyColumns.Add((Object)(description.GetAttr("attributedefinitions_attributename",index) + "_" + description.GetAttr("attributedefinitions_attributetype",index)));
        index++;
      }
      // The column scan depth is 50 unless RowScanDepth holds a positive number: RowScanDepth 200
      // gives 200, while 0 or -5 keep 50.
      Int32 limit = 50;
      if (!EncodingHelper.eV(connection.GetAttr("RowScanDepth"))) {
        Int32 depth = EncodingHelper.eY(connection.GetAttr("RowScanDepth"));
        if (depth > 0) {
          limit = depth;
        }
      }
      S.SetAttr("limit",String.Concat((Object)limit));
      S.SetAttr("SeparatorCharacter",SettingsParser.P (connection.GetAttr("SeparatorCharacter")));
      // rows is emptied again so that BuildColumns sees only ListColumnsCommand output and not the
      // description row.
      rows.Clear();
      dx((IQueryHandler)new ListColumnsCommand(),S,(IResultSink)this);
      BuildColumns(context);
    }
    /// <summary>
    /// Depends on rows holding ListColumnsCommand output and on keyColumns, hashKey and rangeKey
    /// set by Execute, so it must run after both commands.
    /// </summary>
    public void BuildColumns (ExecutionContext context) {
      LanguageService language = (LanguageService)context.SB ("language.service");
      ColumnMetadata connection = language.SS ("_connection");
      Boolean useSimpleNames = EncodingHelper.J(connection.GetAttr("UseSimpleNames"),false);
      KeyValueStore<String,KeyColumnInfo> columnInfos= (KeyValueStore<String,KeyColumnInfo>)new KeyValueStore<String,KeyColumnInfo>();
      ItemList<String> columnNames= (ItemList<String>)new ItemList<String>();
      ValueCollection usedNames= (ValueCollection)new ValueCollection();
      Int32 rowIndex = 0;
      while (rowIndex < rows.M()) {
        ColumnMetadata row = (ColumnMetadata)rows.J(rowIndex);
        String name = row.GetAttr("amz:columnname");
        String type = row.GetAttr("amz:type");
        // Columns whose name_type pair matches an attribute definition are left to the key loop
        // below. When a name reappears with another type, the smallest DynamoTypeMapper.n rank is
        // kept: ranks 3 and then 1 leave 1.
        if (!keyColumns.Contains((Object)(name + "_" + type))) {
          if (!columnNames.Contains((Object)name)) {
            KeyColumnInfo info = new KeyColumnInfo();
            info.ColumnName = name;
            info.XPath = row.GetAttr("amz:xpath");
            info.TypeRank = DynamoTypeMapper.n(type);
            columnInfos.U(name,info);
            columnNames.Add((Object)name);
          } else {
            Int32 rank = DynamoTypeMapper.n(type);
            KeyColumnInfo existing = columnInfos.E(name);
            if (rank < existing.TypeRank) {
              existing.TypeRank = rank;
              columnInfos.U(name,existing);
            }
          }
        }
        rowIndex++;
      }
      // keyColumns is sorted on the full name_type string, not on the name alone.
      keyColumns = SortNames(keyColumns);
      columnNames = SortNames(columnNames);
      Int32 index = 0;
      while (index < keyColumns.r()) {
        String keyColumn = keyColumns.Nx(index);
        // Both index expressions reduce to the position of the last underscore, so "user_id_S"
        // splits at 7 into name "user_id" and type "S". This keeps underscores inside attribute
        // names intact.
        String name = TextUtil.A(keyColumn,0,keyColumn.Length - (keyColumn.Length - keyColumn.LastIndexOf('_')));
        String type = TextUtil.U(keyColumn,keyColumn.Length - (keyColumn.Length - keyColumn.LastIndexOf('_') - 1));
        String internalName = name;
        if (useSimpleNames) {
          name = EncodingHelper.fk(name);
        }
        // usedNames collects lower-cased names across both loops, so a regular column differing
        // from a key column only in case gets a numeric suffix.
        name = UniqueName(usedNames,name);
        usedNames.Add((Object)name.ToLower());
        context.@if("ColumnName",name);
        context.@if(XPathAttr,internalName);
        context.@if("TableName",tableName);
        context.@if(InternalNameAttr,internalName);
        context.@if("IsNullable","false");
        context.@if("IsKey","true");
        context.@if("Description","The primary key column " + name + ".");
        // Attributes that are defined but are neither the hash nor the range key are written as
        // Secondary. IsNullable, IsKey and Description are set again here with non-key values.
        if (internalName.Equals(hashKey)) {
          context.@if(KeyTypeAttr,"HASH");
        } else if (internalName.Equals(rangeKey)) {
          context.@if(KeyTypeAttr,"RANGE");
        } else {
          context.@if(KeyTypeAttr,"Secondary");
          context.@if("IsNullable","true");
          context.@if("IsKey","false");
          context.@if("Description","The secondary index " + name + ".");
        }
        s(context,type);
        context.@if(InternalTypeAttr,type);
        context.@if("IsReadOnly","false");
        context.Si();
        index++;
      }
      index = 0;
      while (index < columnNames.r()) {
        String name = columnNames.Nx(index);
        KeyColumnInfo info = columnInfos.E(name);
        // The reported type is derived from the rank that was kept, so it follows the smallest
        // rank seen for that name.
        String type = DynamoTypeMapper.l(info.TypeRank);
        String internalName = name;
        if (useSimpleNames) {
          name = EncodingHelper.fk(name);
        }
        name = UniqueName(usedNames,name);
        usedNames.Add((Object)name.ToLower());
        context.@if(XPathAttr,info.XPath);
        context.@if("ColumnName",name);
        context.@if("TableName",tableName);
        context.@if(InternalNameAttr,internalName);
        context.@if("IsKey","false");
        context.@if("IsDBGenerated","false");
        s(context,type);
        context.@if(InternalTypeAttr,type);
        context.@if("IsNullable","true");
        context.@if("IsReadOnly","false");
        context.@if("Description","The column " + name + ".");
        context.Si();
        index++;
      }
    }
    /// <summary>
    /// Returns name unchanged unless its lower-case form is already in usedNames; otherwise it
    /// tries suffixes 2, 3 and upward. With "id" and "id2" used, "Id" becomes "Id3". The result is
    /// not added to usedNames; callers do that.
    /// </summary>
    String UniqueName (ValueCollection usedNames,String name) {
      if (usedNames.Contains((Object)name.ToLower())) {
        for (Int32 suffix = (Int32)2; true; suffix++) {
          if (!usedNames.Contains((Object)(name.ToLower() + suffix))) {
            return name + suffix;
          }
        }
      }
      return name;
    }
    /// <summary>
    /// Insertion sort into a new list using String.CompareTo. A name goes before the first entry it
    /// is strictly less than, so equal entries keep their input order and duplicates stay. Runs in
    /// quadratic time.
    /// </summary>
    ItemList<String> SortNames (ItemList<String> names) {
      ItemList<String> sorted= (ItemList<String>)new ItemList<String>();
      Int32 index = 0;
      while (index < names.r()) {
        String name = names.Nx(index);
        Boolean inserted = (Boolean)false;
        Int32 position = 0;
        while (position < sorted.r()) {
          String existing = sorted.Nx(position);
          if (name.CompareTo(existing) < 0) {
            sorted.K(name,position);
            inserted = (Boolean)true;
            break;
          }
          position++;
        }
        if (!inserted) {
          sorted.Add((Object)name);
        }
        index++;
      }
      return (ItemList<String>)sorted;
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
    /// Shared buffer filled by AddRow; what it holds depends on which command ran last.
    /// </summary>
    private ValueCollection rows;
    private ItemList<String> keyColumns;
    private String hashKey;
    private String rangeKey;
    private String internalTableName;
    private String tableName;
    /// <summary>
    /// These attribute names are shared with SelectCommand and UpdateCommand, which read internal
    /// name, type and XPath back from the column metadata.
    /// </summary>
    public static String InternalNameAttr = "other:internalname";
    public static String InternalTypeAttr = "other:internaltype";
    public static String XPathAttr = "other:xpath";
    public static String KeyTypeAttr = "other:keytype";
    public DescribeTableColumns () {
      rows = new ValueCollection();
      keyColumns = new ItemList<String>();
      hashKey = "";
      rangeKey = "";
      internalTableName = "";
      tableName = "";
    }
  }
}
