/*
 * Keeps a case-insensitive map from table name to TableDefinition, holding each table's location:
 * bucket or dataverse, scope, collection, flavor and nested key paths. Tables enter through
 * CreateTablesForPath, which loads each separator-joined prefix of a path, or through
 * RegisterTableInfo and AddTable; the first registration of a name wins and later ones are
 * ignored. Every getter looks the table up by lowercased name and throws a CouchbaseException when
 * it is absent, then builds names from the stored parts with the configurable separators. Key
 * paths are built with the name separator at registration time, so changing it later does not
 * alter them.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Counters {
internal class SchemaRegistry {
  private KeyIndex<string, TableDefinition> tables;
  private string nameSeparator;
  private string periodsSeparator;
  private string dataverseSeparator;
  private bool useDataverse;
  private bool includeDataverse;
  private string[] pathParts;
  private ILogger logger;

  /// <summary>
  /// Defaults: "." for the periods and dataverse separators, "_" for the name separator,
  /// includeDataverse false; pathParts stays null until SetPathParts is called.
  /// </summary>
  public SchemaRegistry(bool dataverseMode, ILogger log) {
    tables = new KeyIndex<string, TableDefinition>();
    useDataverse = dataverseMode;
    this.periodsSeparator = ".";
    nameSeparator = "_";
    this.dataverseSeparator = ".";
    includeDataverse = false;
    this.logger = log;
  }

  public void SetPeriodsSeparator(string separator) {
    this.periodsSeparator = separator;
  }

  public void SetNameSeparator(string separator) {
    nameSeparator = separator;
  }

  public void SetDataverseSeparator(string separator) {
    this.dataverseSeparator = separator;
  }

  public void SetIncludeDataverse(bool include) {
    includeDataverse = include;
  }

  public void SetPathParts(string[] parts) {
    pathParts = parts;
  }

  public string GetNameSeparator() {
    string separator = nameSeparator;
    return separator;
  }

  public string[] GetPathParts() {
    string[] parts = pathParts;
    return parts;
  }

  private bool ContainsTable(string tableName) {
    // Keys are lowercased on both store and lookup, so "Orders" and "orders" name the same table.
    bool found = tables.ContainsKey(tableName.ToLower());
    return found;
  }

  /// <summary>
  /// Already registered tables are skipped, so each name is fetched from EntityResolver.K at most
  /// once.
  /// </summary>
  private void LoadTable(ConnectionSettings2 connection, string tableName) {
    string catalog, schema;
    EntityDefinition table;
    bool flag = !ContainsTable(tableName);
    if (!flag) {
      return;
    };

    catalog = connection.Jz();
    schema = connection.hl();

    table = EntityResolver.K(connection, catalog, schema, tableName, true, true);
    RegisterTableInfo(table);
  }

  public void RegisterFromRequest(ProcedureSession session, string path) {
    this.CreateTablesForPath((ConnectionSettings2)session.fJ("connection"), path);
  }

  /// <summary>
  /// Loads every prefix of the path in turn: for parts p0, p1, p2 from xD it loads p0, then p0 and
  /// p1 joined by nameSeparator, then all three. A failure is logged through Ol with level 2 when a
  /// logger is set; errors whose Mq text contains "A table could not be found" are skipped so the
  /// next prefix is tried, and any other error aborts as a CouchbaseException.
  /// </summary>
  public void CreateTablesForPath(ConnectionSettings2 connection, string path) {
    string[] parts = StringHelper.xD(path, nameSeparator);
    QueryBuilder prefix = new QueryBuilder();

    int i = 0;
    bool flag;

    while (true) {

      if (i >= parts.Length) {
        return;
      };

      flag = i <= 0;
      if (!flag) {
        prefix.Ti(nameSeparator);
      };

      prefix.Ti(parts[i]);

      try {
        LoadTable(connection, prefix.ToString());
      } catch (Exception ex) {
        flag = this.logger == null;
        if (!flag) {
          this.logger.Ol(2, LogCategory.om, ex);
        };

        flag = StringHelper.Mq(ex).Contains("A table could not be found");
        if (!flag) {
          throw new CouchbaseException("Couchbase", StringHelper.Mq(ex), ex);
        };
      }

      i++;
    }
  }

  /// <summary>
  /// Reads the table's properties, falls back to BucketNameKey and FlavorExpressionKey when ji
  /// returns true for bucket or flavor expression, applies the dataverse rules below, then calls
  /// AddTable.
  /// </summary>
  public void RegisterTableInfo(EntityDefinition table) {
    string tableName = table.F();
    string bucket, collection, scope, rawFlavorExpr, rawFlavorValue, flavorExpr, flavorValue, childPath, pathSpec;
    bool isArray;
    string dataverse;

    bool flag = !ContainsTable(tableName);
    if (!flag) {
      return;
    };

    bucket = table.Rn(CouchbaseContext.BucketKey);
    collection = StringHelper.tQ(table.Rn(CouchbaseContext.CollectionKey), "");
    scope = StringHelper.tQ(table.Rn(CouchbaseContext.ScopeKey), "");
    rawFlavorExpr = StringHelper.tQ(table.Rn(CouchbaseContext.FlavorExprKey), "");
    rawFlavorValue = StringHelper.tQ(table.Rn(CouchbaseContext.FlavorValueKey), "");
    // The flavor expression and value are passed through RestRequestBase.TryUnescape before they
    // are stored.
    flavorExpr = RestRequestBase.TryUnescape(rawFlavorExpr);
    flavorValue = RestRequestBase.TryUnescape(rawFlavorValue);
    childPath = StringHelper.tQ(table.Rn(CouchbaseContext.ChildPathKey), "");
    pathSpec = StringHelper.tQ(table.Rn(CouchbaseContext.PathSpecKey), "");
    isArray = StringHelper.tG(table.Rn(CouchbaseContext.IsArrayKey), false);

    flag = !StringHelper.ji(bucket);
    if (!flag) {
      bucket = table.Rn(CouchbaseContext.BucketNameKey);
    };

    flag = !StringHelper.ji(flavorExpr);
    if (!flag) {
      flavorExpr = StringHelper.tQ(table.Rn(CouchbaseContext.FlavorExpressionKey), "");
    };

    dataverse = StringHelper.tQ(table.Rn(CouchbaseContext.DataverseKey), "");

    // In dataverse mode, when ji returns false for the Dataverse property, that value becomes the
    // bucket and the BucketKey value moves to the collection.
    flag = !useDataverse || StringHelper.ji(dataverse);
    if (!flag) {
      bucket = StringHelper.tQ(table.Rn(CouchbaseContext.DataverseKey), "");
      collection = table.Rn(CouchbaseContext.BucketKey);
    };

    // In dataverse mode, a bucket still reported empty by ji is taken from pathParts[0], and a
    // two-element pathParts also sets the scope, e.g. {"d","s"} gives bucket "d" and scope "s".
    flag = !StringHelper.ji(bucket) || !useDataverse || pathParts == (string[])null;
    if (!flag) {
      bucket = pathParts[0];
      flag = !(pathParts.Length == 2);
      if (!flag) {
        scope = pathParts[1];
      }
    };

    // In dataverse mode a collection that ji reports empty defaults to the table name; outside
    // dataverse mode an empty bucket does.
    flag = !useDataverse || !StringHelper.ji(collection);
    if (!flag) {
      collection = tableName;
    }
    else {
      flag = useDataverse || !StringHelper.ji(bucket);
      if (!flag) {
        bucket = tableName;
      }
    };

    AddTable(tableName, bucket, scope, collection, flavorExpr, flavorValue, childPath, pathSpec, isArray);
  }

  /// <summary>
  /// Stores the parts under the lowercased name and ignores duplicates. Fields are filled
  /// crosswise: bucket goes to dataverse, flavorExpr to flavor, flavorValue to name, childPath to
  /// flavorField and isArray to isFlexible, and the getters read them under those field names.
  /// </summary>
  public void AddTable(string tableName, string bucket, string scope, string collection, string flavorExpr, string flavorValue, string childPath, string pathSpec, bool isArray) {
    TableDefinition definition;
    int index;

    bool flag = !ContainsTable(tableName);
    if (!flag) {
      return;
    };

    definition = new TableDefinition();
    definition.key = tableName;
    definition.dataverse = bucket;
    definition.scope = scope;
    definition.collection = collection;
    definition.flavor = flavorExpr;
    definition.name = flavorValue;
    definition.flavorField = childPath;
    definition.pathSpec = pathSpec;
    definition.isFlexible = isArray;

    // A child path is turned into key path markers with nameSeparator; if any marker is null,
    // flavorField (holding the child path) is cleared while keyPaths is kept.
    flag = StringHelper.ji(childPath);
    if (!flag) {
      definition.keyPaths = NestedPathHelper.BuildPathMarkers(childPath, pathSpec, nameSeparator);

      index = 0;

      while (index < definition.keyPaths.Length) {

        flag = definition.keyPaths[index] == (string)null;
        if (flag) {
          definition.flavorField = "";
          break;
        };

        index++;
      }
    };

    tables.g(tableName.ToLower(), definition);
  }

  /// <summary>
  /// Throws instead of returning null, so every public getter below throws for an unregistered
  /// table.
  /// </summary>
  private TableDefinition GetTable(string tableName) {
    string key = tableName.ToLower();
    TableDefinition definition;

    bool flag = !tables.ContainsKey(key);
    if (flag) {
      throw new CouchbaseException("Couchbase", "Table [" + tableName + "] was not found in loaded schemas");
    };

    definition = tables.r(key);
    return definition;
  }

  /// <summary>
  /// Returns the markers up to and including the last array marker found by FindLastArrayMarker, or
  /// null when there are no key paths or no array marker.
  /// </summary>
  public string[] GetParentPath(string tableName) {
    TableDefinition definition = this.GetTable(tableName);
    string[] keyPaths = definition.keyPaths;
    int marker;
    string[] parentPath;

    bool flag = keyPaths == (string[])null;
    if (flag) {
      return (string[])null;
    };

    marker = NestedPathHelper.FindLastArrayMarker(keyPaths);
    flag = marker != -1;
    if (!flag) {
      return (string[])null;
    };

    parentPath = NestedPathHelper.SliceMarkers(keyPaths, 0, marker + 1, false);
    return parentPath;
  }

  /// <summary>
  /// Gives an empty string when there is no parent path, otherwise the first piece that
  /// SplitNestedPath returns.
  /// </summary>
  public string GetTopLevelName(string tableName) {
    string[] parentPath = this.GetParentPath(tableName);

    bool flag = parentPath != (string[])null;
    if (!flag) {
      return "";
    };

    string[] parts = NestedPathHelper.SplitNestedPath(parentPath, nameSeparator);

    string topLevel = parts[0];
    return topLevel;
  }

  /// <summary>
  /// When ji returns false for the top-level name, nameSeparator and that name are appended, e.g.
  /// full name "b" and top level "items" with "_" give "b_items".
  /// </summary>
  public string GetQualifiedName(string tableName) {
    string topLevel = this.GetTopLevelName(tableName);
    string fullName = this.GetFullTableName(tableName);
    string qualifiedName;
    bool flag = !StringHelper.ji(topLevel);
    if (!flag) {
      qualifiedName = fullName;
    }
    else {
      qualifiedName = fullName + nameSeparator + topLevel;
    }

    return qualifiedName;
  }

  /// <summary>
  /// With useDataverse and includeDataverse both true only the collection is used; otherwise
  /// dataverse, scope and collection are joined with dataverseSeparator, skipping parts that ji
  /// reports empty. A non-empty flavor adds periodsSeparator and the stored flavor value, e.g. "b",
  /// "s", "c" with "." and value "v" give "b.s.c.v".
  /// </summary>
  public string GetFullTableName(string tableName) {
    TableDefinition definition = this.GetTable(tableName);
    string name, fullName;

    bool flag = !(useDataverse && includeDataverse);
    if (!flag) {
      name = definition.collection;
    }
    else {
      name = definition.dataverse;
      flag = StringHelper.ji(definition.scope);
      if (!flag) {
        name = name + dataverseSeparator + definition.scope;
      };

      flag = StringHelper.ji(definition.collection);
      if (!flag) {
        name = name + dataverseSeparator + definition.collection;
      }
    };

    flag = !definition.flavor.Equals("");
    if (!flag) {
      fullName = name;
    }
    else {
      fullName = name + periodsSeparator + definition.name;
    }

    return fullName;
  }

  public string GetDataverseName(string tableName) {
    string result = GetTable(tableName).dataverse;
    return result;
  }

  public string GetScopeName(string tableName) {
    string result = GetTable(tableName).scope;
    return result;
  }

  public string GetCollectionName(string tableName) {
    string result = GetTable(tableName).collection;
    return result;
  }

  /// <summary>
  /// Returns the collection when ji reports it non-empty, otherwise the dataverse.
  /// </summary>
  public string GetEffectiveSchema(string tableName) {
    TableDefinition definition = GetTable(tableName);
    string schema;
    bool flag = StringHelper.ji(definition.collection);
    if (flag) {
      schema = definition.dataverse;
    }
    else {
      schema = definition.collection;
    }

    return schema;
  }

  public string GetFlavorName(string tableName) {
    string result = GetTable(tableName).flavor;
    return result;
  }

  public string GetFlavorField(string tableName) {
    string result = GetTable(tableName).flavorField;
    return result;
  }

  /// <summary>
  /// Checks every second entry of keyPaths starting at 0, counts those equal to "a" and adds one;
  /// e.g. {"a","x","o","y","a","z"} checks indexes 0, 2 and 4 and returns 3. A table without key
  /// paths gives 0.
  /// </summary>
  public int CountRootKeys(string tableName) {
    string[] keyPaths = GetTable(tableName).keyPaths;
    int count, index;

    bool flag = keyPaths == (string[])null;
    if (!flag) {
      count = 0;
      index = 0;

      while (index < keyPaths.Length) {

        flag = !keyPaths[index].Equals("a");
        if (!flag) {
          count++;
        };

        index += 2;
      };

      int result = count + 1;
      return result;
    };

    int none = 0;
    return none;
  }

  public string[] GetKeyPaths(string tableName) {
    string[] result = GetTable(tableName).keyPaths;
    return result;
  }

  public bool IsFlexibleSchema(string tableName) {
    bool result = GetTable(tableName).isFlexible;
    return result;
  }
}

/// <summary>
/// Holder filled by SchemaRegistry.AddTable, which stores several arguments under differently named
/// fields.
/// </summary>
internal sealed class TableDefinition {
  internal string key;
  internal string dataverse;
  internal string scope;
  internal string collection;
  internal string flavor;
  internal string name;
  internal string flavorField;
  internal string pathSpec;
  internal string[] keyPaths;
  internal bool isFlexible;
}
}
