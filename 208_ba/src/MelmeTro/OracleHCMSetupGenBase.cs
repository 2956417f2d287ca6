/*
 * Builds the column list for one connector table from a describe request, sent to the table's own
 * resource or, for a child table, to its parent resource. Execute reads the table's stored
 * properties, sets the shared fields and starts the read. ProcessResult walks the response level
 * by level and adds parent-key columns, the table's own attribute columns and extra discriminator
 * columns through AddOptional. Finder names and types gathered in _finderParameters are shared by
 * both steps: a real attribute removes its entry, and entries still left when the read ends become
 * pseudo columns. The gathered Columns are then pushed as the output.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;


namespace MelmeTro {
  /*
   *
   * Code for the {{OracleHCM}} Connector.
   *
   */
  internal class OracleHCMSetupGenBase : CSVProviderGenBase, IScriptHandler {

    private DataSource _connection;
    private TableInfo _table;
    /// <summary>
    /// True when the table has a parent resource; for such tables AddOptional makes only finder
    /// parameters queryable or gives them operators.
    /// </summary>
    private bool _isChild;
    protected internal List<ColumnInfo> Columns = new List<ColumnInfo>();
    private bool _useSimpleNames = false;
    /// <summary>
    /// Finder parameter name mapped to its type name. It is filled only at level 0 of the describe
    /// response and read by AddOptional to flag finder columns.
    /// </summary>
    private PropertyMap _finderParameters = new PropertyMap();

    /* Core Methods */
    public void Execute(DataSource dataSource, ParentContext parent, EntityRoot root) {
      RequestState request = root.GetRequest();
      _connection = dataSource;
      string resource = request.GetInput("TableName");
      // A SchemaName input takes precedence over the connection's schema, and the resource name is
      // then taken from the table's stored properties rather than from the TableName input.
      _table = MetadataHelper.GetTableInfo(dataSource, dataSource.GetCatalogName(), Utils.Coalesce(request.GetInput("SchemaName"), dataSource.GetSchemaName()), resource, true, true);
      resource = _table.GetProperty(ConnectorHelper.ResourceName);
      string parentResource = Utils.Coalesce(_table.GetProperty(ConnectorHelper.ParentResource), "");
      _isChild = !Utils.IsNullOrEmpty(_table.GetProperty(ConnectorHelper.ParentResource));
      _useSimpleNames = dataSource.GetOption("usesimplenames", false);
      // A child table uses its parent's metadata path, because its attributes are read from nested
      // levels of the parent's describe document.
      string metadataPath = Utils.IsNullOrEmpty(_table.GetProperty(ConnectorHelper.ParentMetadataPath)) ? _table.GetProperty(ConnectorHelper.MetadataPath) : _table.GetProperty(ConnectorHelper.ParentMetadataPath);
      JsonReader reader = ConnectorHelper.CreateReader(request, this, metadataPath, true);
      // This must match the metadata path chosen above: the parent resource is described for a
      // child table, and the table's own resource otherwise.
      if (Utils.IsNullOrEmpty(parentResource)) {
        ConnectorHelper.SendRequest(dataSource, reader, resource + "/" + ConnectorHelper.DescribePath, true);
      } else {
        ConnectorHelper.SendRequest(dataSource, reader, parentResource + "/" + ConnectorHelper.DescribePath, true);
      }
      reader.Read();
      // Entries that matched a real attribute were removed in ProcessResult, so only finders with
      // no matching column remain here. Each becomes a queryable pseudo column typed with the
      // finder's type string, and AddOptional limits it to the = operator.
      if (_finderParameters.Size() > 0) {
        string[] names = Utils.GetKeys(_finderParameters);
        for (int i = 0; i < names.Length; i++) {
          string name = names[i];
          AddOptional(name, false, (string)_finderParameters.Get(name), name, name, true, "=", false, true);
        }
      }
      // The item left over from the describe response is emptied and given a new attribute map
      // before the collected Columns are pushed.
      request.GetItem().RemoveAttributes("*");
      request.GetItem().SetAttributes(new PropertyMap());
      ColumnOutput.Push(Columns, request);
    }

    /* Request/Response Methods */
    public void ProcessResult(RequestState request) {
      Item item = request.GetItem();
      // The href becomes a list of dotted prefixes, one per ancestor level and then the table's
      // own level. For example, segments from index 4 of "emps/children/names/x" give the prefixes
      // "emps" and "emps.children.names". An empty prefix stands for the top of the item.
      string[] paths = Utils.Split(GetHREFForEntitySchema(_table.GetProperty("other:metadataxpath")), ";");
      bool finderAdded = false;
      for (int level = 0; level < paths.Length; level++) {
        string prefix = paths[level];
        if (!Utils.EqualsIgnoreCase(prefix, "")) {
          prefix += ".";
        }
        // Keys such as "emps.collection.finders.2.name"; the second-to-last segment is the
        // finder's index.
        string[] finders = item.GetKeys(prefix + "collection.finders.*.name");
        for (int i = 0; i < finders.Length; i++) {
          // A finder is handled if its key has no "attribute" segment, if it is on the last level,
          // or if this is level 0 of a child table.
          if (!Utils.Contains(finders[i], "attribute", false) || level == paths.Length - 1 || (_isChild && level == 0)) {
            // A PrimaryKey finder on an ancestor level becomes parent-reference columns, named
            // owner plus attribute. For example, owner "emps" with attribute "PersonId" gives
            // "empsPersonId", which AddOptional capitalizes to "EmpsPersonId".
            if (!Utils.Contains(finders[i], "attribute", false) && Utils.EqualsIgnoreCase(item.GetValue(finders[i]), "PrimaryKey") && level != paths.Length - 1) {
              string[] parts = Utils.Split(finders[i], ".");
              string finderPrefix = prefix + "collection.finders." + parts[parts.Length - 2] + ".";
              string[] attributes = item.GetKeys(finderPrefix + "attributes.*.name");
              for (int m = 0; m < attributes.Length; m++) {
                string description = Utils.Coalesce(item.GetValue(finderPrefix + "attributes." + m + ".annotations.description"), "");
                string[] prefixParts = Utils.Split(prefix, ".");
                // At the top level the owner is the stored parent resource; otherwise it is the
                // second-to-last piece of the dotted prefix.
                string owner = Utils.EqualsIgnoreCase(prefix, "") ? _table.GetProperty(ConnectorHelper.ParentResource) : prefixParts[prefixParts.Length - 2];
                string attributeName = item.GetValue(finderPrefix + "attributes." + m + ".name");
                AddOptional(owner + attributeName, true, GetTypeForEntitiesSchema(item, m, finderPrefix), attributeName, description, true, "=,<>,<,>,<=,>=,Like,IS,IS_NOT", true, false);
              }
            }
            // Only level 0 feeds _finderParameters. The pseudo parameter "finder" is added once,
            // and each attribute finder is stored as its value mapped to the value of the sibling
            // key with "name" replaced by "type".
            if (level == 0) {
              if (!finderAdded) {
                _finderParameters.Put("finder", "String");
                finderAdded = true;
              }
              if (Utils.Contains(finders[i], "attribute", false)) {
                _finderParameters.Put(item.GetValue(finders[i]), item.GetValue(Utils.Replace(finders[i], "name", "type")));
              }
            }
          }
        }
      }

      // The last prefix is the table's own level, where its keys and attributes are found.
      string lastPrefix = paths[paths.Length - 1];
      if (!Utils.EqualsIgnoreCase(lastPrefix, "")) {
        lastPrefix += ".";
      }
      // With no PrimaryKey finder, keyNames stays [""] and no column becomes a key, because empty
      // names are skipped below. If there are several PrimaryKey finders, the last one wins.
      string[] keyNames = new string[] { "" };
      string[] lastFinders = item.GetKeys(lastPrefix + "collection.finders.*.name");
      for (int f = 0; f < lastFinders.Length; f++) {
        if (Utils.EqualsIgnoreCase(item.GetValue(lastFinders[f]), "PrimaryKey")) {
          string[] parts = Utils.Split(lastFinders[f], ".");
          string[] attributes = item.GetKeys(lastPrefix + "collection.finders." + parts[parts.Length - 2] + ".attributes.*.name");
          keyNames = new string[attributes.Length];
          for (int i = 0; i < attributes.Length; i++) {
            keyNames[i] = item.GetValue(attributes[i]);
          }
        }
      }

      // Only the number of attribute names is used here; entries are read by index from 0 to count
      // minus 1.
      string[] names = Utils.Sort(item.GetKeys(lastPrefix + "attributes.*.name"));
      for (int i = 0; i < names.Length; i++) {
        string description = Utils.Coalesce(item.GetValue(lastPrefix + "attributes." + i + ".annotations.description"), "");
        bool queryable = Utils.ParseBool(item.GetValue(lastPrefix + "attributes." + i + ".queryable"), false);
        string name = item.GetValue(lastPrefix + "attributes." + i + ".name");
        if (!Utils.IsNullOrEmpty(name)) {
          // Attributes that are not queryable get no operators at all.
          AddOptional(name, Utils.ArrayContains(keyNames, name, true), GetTypeForEntitiesSchema(item, i, lastPrefix), name, description, queryable, queryable ? "=,<>,<,>,<=,>=,Like,IS,IS_NOT" : "", false, false);
          // Removing the entry stops Execute from adding a duplicate pseudo column. This column's
          // IsFinderParameter flag was already set to true by the AddOptional call above.
          if (_finderParameters.ContainsKey(name)) {
            _finderParameters.Remove(name);
          }
        }
      }

      string[] childPath = Utils.Split(Utils.Coalesce(_table.GetProperty(ConnectorHelper.ChildPath), ""), ".");
      // ChildPath holds child names joined by dots, for example "b.c.d". Only such three-segment
      // paths get the stored extra columns, added as non-queryable String columns.
      if (childPath.Length == 3) {
        string[] extraColumns = Utils.Split(_table.GetProperty(ConnectorHelper.ExtraColumns), ",");
        for (int i = 0; i < extraColumns.Length; i++) {
          string column = extraColumns[i];
          AddOptional(column, false, "String", column, column, false, "", false, false);
        }
      }
    }

    /* Helper Methods */
    private void AddOptional(string Name, bool IsKey, string Type, string SourceName
      , string Description, bool Queryable, string Values, bool IsParentReference, bool IsPseudo) {
      // Every column is stamped with the connection's catalog and the table's schema and table.
      ColumnInfo.Builder op = new ColumnInfo.Builder();
      op.SetCatalog(_connection.GetCatalogName());
      op.SetSchema(_table.GetSchema());
      op.SetTable(_table.GetTable());
      // The first letter is upper-cased, so "personId" becomes "PersonId"; simple-name mapping is
      // applied after that.
      string CName = Utils.ToUpper(StringHelper.Substring(Name, 0, 1)) + StringHelper.Substring(Name, 1);
      if (_useSimpleNames)
        CName = Utils.GetSimpleName(CName);
      op.SetColumnName(CName);
      op.SetIsKey(IsKey);
      // An empty description falls back to the capitalized name without simple-name mapping.
      if (Utils.EqualsIgnoreCase(Description, ""))
        op.SetDescription(Utils.ToUpper(StringHelper.Substring(Name, 0, 1)) + StringHelper.Substring(Name, 1));
      else
        op.SetDescription(Description);

      op.SetDataType(Type);
      op.SetSourceName(SourceName);

      // For child tables, a column that is not a finder parameter is never marked queryable and
      // gets no operators.
      if (Queryable && !(_isChild && !_finderParameters.ContainsKey(Name)))
        op.SetProperty(ConnectorHelper.Queryable, "true");

      if (!Utils.IsNullOrEmpty(Values) && !(_isChild && !_finderParameters.ContainsKey(Name))) {
        // A column named Finder (in any case) and pseudo columns are restricted to =.
        if(Utils.EqualsIgnoreCase(Name, "Finder") || IsPseudo)
          op.SetProperty(ConnectorHelper.Operators, "=");
        else
          op.SetProperty(ConnectorHelper.Operators, Values);
      }
      op.SetProperty(ConnectorHelper.IsParentReference, IsParentReference.ToString());
      op.SetIsPseudo(IsPseudo);
      // Evaluated at call time, so a parameter removed later from _finderParameters still keeps
      // the flag true here.
      op.SetProperty(ConnectorHelper.IsFinderParameter, _finderParameters.ContainsKey(Name).ToString());
      Columns.Add(op.Build());
    }

    /// <summary>
    /// Maps schema types. An "integer" whose precision is missing or unparsable defaults to 11 and
    /// becomes "long"; "18" also gives "long", while "9" stays "integer". "number" becomes
    /// "double", and every other type passes through unchanged.
    /// </summary>
    private string GetTypeForEntitiesSchema(Item item, int index, string prefix) {
      string type = item.GetValue(prefix + "attributes." + index + ".type");
      string precision = item.GetValue(prefix + "attributes." + index + ".precision");
      string rowType = type;
      if (string.Equals(type, "integer", StringComparison.OrdinalIgnoreCase)){
        if (Utils.ParseInt(precision, 11) > 10){
          rowType = "long";
        }
      }else if (string.Equals(type, "number", StringComparison.OrdinalIgnoreCase)){
        rowType = "double";
      }else{
        rowType = type;
      }
      return rowType;
    }
    /// <summary>
    /// Skips the first four "/" segments. For each "children" segment it adds the segments before
    /// it, dot-joined, followed by ";". It then adds every remaining segment except the last, each
    /// followed by ".", drops the final character and lower-cases the result. If fewer than six
    /// segments exist, the result is "".
    /// </summary>
    private string GetHREFForEntitySchema(string href) {
      string[] pieces = Utils.Split(href, "/");
      StringBuilder sb = new StringBuilder();
      for(int i = 4; i < pieces.Length; i++) {
        if(Utils.EqualsIgnoreCase(pieces[i],"children")) {
          for(int j = 4;j < i;j++) {
            sb.Append(pieces[j]);
            if(j != i - 1) {
              sb.Append(".");
            }
          }
          sb.Append(";");
        }
      }
      for(int i = 4; i < pieces.Length - 1; i++) {
        sb.Append(pieces[i]);
        if(i != pieces.Length - 1) {
          sb.Append(".");
        }
      }
      if (sb.Length > 0)
      {
        sb.Remove(sb.Length - 1, 1);
      }
      return Utils.ToLower(sb.ToString());
    }
  }
}
