/*
 * Lists the connector's tables, emitting one output row per table with its resource, metadata
 * paths and child properties. Execute first sends a describe request over all resources. While
 * _listingResources is true, ProcessResult only records the hrefs of predefined resources and, if
 * enabled, of custom resources ending in _c. Each recorded resource is then either described on
 * its own or expanded from the comma-separated paths in PredefinedTables by AddPredefinedTable.
 * Describing a resource makes ProcessResult emit the resource table plus child tables found
 * through discriminator keys. Discriminator columns gathered in shared buffers are stored per
 * lowercased table name and attached when that child table is emitted.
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
  internal class OracleHCMSetupMetadataGenBase : CSVProviderGenBase, IScriptHandler {

    /// <summary>
    /// Has no initializer here, so it must be assigned, for example in an InitializeTables
    /// override, before the first ProcessResult runs.
    /// </summary>
    protected internal PropertyMap PredefinedTables;
    private RequestState _request;
    private DataSource _connection;
    private string _schema;
    private string _resourceName;
    private string _canonicalHref;
    /// <summary>
    /// Lowercased table name mapped to a comma list of dotted discriminator paths such as
    /// "p0.p2.p4.col".
    /// </summary>
    protected internal PropertyMap DiscriminatorPaths = new PropertyMap();
    /// <summary>
    /// Names already emitted by AddPredefinedTable, used to make each new name unique.
    /// </summary>
    protected internal List<string> TableNames = new List<string>();
    private PropertyMap _resources = new PropertyMap();
    /// <summary>
    /// Switches ProcessResult between recording resources and emitting tables; it is cleared after
    /// the first read.
    /// </summary>
    private bool _listingResources = true;
    private bool _useSimpleNames = false;
    private bool _isChild = false;
    private bool _includeCustomObjects = false;
    /// <summary>
    /// Pending child tables, name mapped to "href;metadata path;description". ProcessResult emits
    /// them and clears the map at its end.
    /// </summary>
    private OrderedMap<string, string> _children = new OrderedMap<string, string>();
    /// <summary>
    /// _extraColumns and _discriminatorBuffer are scratch buffers filled by
    /// CollectDiscriminatorColumns and emptied once a child table takes them.
    /// </summary>
    private List<string> _extraColumns = new List<string>();
    private PropertyMap _extraColumnsByTable = new PropertyMap();
    private StringBuilder _discriminatorBuffer = new StringBuilder();
    /// <summary>
    /// Sent as the metadataMode query value of the first describe request.
    /// </summary>
    protected internal string MetadataMode = "list";

    /* Core Methods */
    public virtual void Execute(DataSource dataSource, ParentContext parent, EntityRoot root) {
      if (MetadataHelper.ShouldProcess(root.GetRequest())) {
        _request = root.GetRequest();
        _schema = _request.GetInput("SchemaName");
        // Both hooks are empty here and run before the first request, so overrides can prepare the
        // schema and PredefinedTables.
        InitializeSchema(_schema);
        InitializeTables();
        _connection = dataSource;
        _useSimpleNames = dataSource.GetOption("usesimplenames", false);
        _includeCustomObjects = dataSource.GetOption("includeCustomObjects", false);
        JsonReader reader = ConnectorHelper.CreateReader(_request, this, "/json/Resources/", false);
        ConnectorHelper.SendRequest(dataSource, reader, ConnectorHelper.DescribePath + "?metadataMode=" + MetadataMode + "&include=all", true);
        reader.Read();
        // From here on, ProcessResult emits tables instead of recording resources.
        _listingResources = false;
        _includeCustomObjects = dataSource.GetOption("includeCustomObjects", false);
        bool includeCustomChildObjects = dataSource.GetOption("includeCustomChildObjects", false);
        string[] resources = Utils.Sort(Utils.GetKeys(_resources));
        for (int r = 0; r < resources.Length; r++) {
          string resource = resources[r];
          // With includeCustomChildObjects every recorded resource is described on its own,
          // including predefined ones. Otherwise only custom _c resources are, and only when
          // custom objects are included.
          if (includeCustomChildObjects || (Utils.EndsWith(resource, "_c", false) && _includeCustomObjects)) {
            _resourceName = resource;
            PropertyMap mapping = new PropertyMap();
            mapping.Put("/json/Resources/" + _resourceName + "/annotations/description", "tabledescription");
            // Maps the resource's description to the key "tabledescription" and reads both the
            // item links and the children of that resource.
            reader = ConnectorHelper.CreateMappedReader(_request, this, "/json/Resources/" + _resourceName + "/item/links/;/json/Resources/" + _resourceName + "/children/", false, mapping);
            ConnectorHelper.SendRequest(dataSource, reader, _resourceName + "/" + ConnectorHelper.DescribePath, true);
            reader.Read();
          } else {
            // The first path is the root table and each later path is a child. For example,
            // "a,a.b" emits A and then child AB. _isChild is reset after every path.
            string[] paths = Utils.Split((string)PredefinedTables.Get(resource), ",");
            for (int q = 0; q < paths.Length; q++) {
              if (q != 0) {
                _isChild = true;
              }
              AddPredefinedTable(paths[q]);
              _isChild = false;
            }
          }
        }
      }
    }

    public virtual void InitializeSchema(string schema) {
    }

    public virtual void InitializeTables() {
    }

    /* Request/Response Methods */
    public void ProcessResult(RequestState request) {
      Item item = request.GetItem();
      if (_listingResources) {
        // The resource name is the part of the key before the first dot.
        string[] hrefs = Utils.Sort(item.GetKeys("*.href"));
        for (int i = 0; i < hrefs.Length; i++) {
          string resource = Utils.Split(hrefs[i], ".")[0];
          if ((Utils.EndsWith(resource, "_c", false) && _includeCustomObjects) || PredefinedTables.ContainsKey(resource)) {
            _resources.Put(resource, item.GetValue(hrefs[i]));
          }
        }
      } else {
        // Discriminator keys take precedence; only without them does a canonical link emit the
        // resource's own table.
        string[] discriminators = Utils.Sort(FindKeys(item, "discrColumnType"));
        if (discriminators.Length > 0) {
          ProcessDiscriminators(item);
        } else if (Utils.EqualsIgnoreCase(item.GetValue("rel"), "canonical")) {
          _canonicalHref = item.GetValue("href");
          // An empty description falls back to the resource name.
          string description = Utils.IsNullOrEmpty(item.GetValue("tabledescription")) ? _resourceName : item.GetValue("tabledescription");
          AddTable(_resourceName, _canonicalHref, "/json/Resources/" + _resourceName, description);
        }
      }
      _request.GetItem().RemoveAttributes("*");
      _request.GetItem().SetAttributes(new PropertyMap());
      // Emits the child tables that ProcessDiscriminators queued for this item, after the item has
      // been emptied, with _isChild set so AddTable writes the parent properties.
      KeyIterator children = _children.Keys();
      while (children.HasNext()) {
        _isChild = true;
        string child = (string)children.Next();
        string[] info = Utils.Split(_children.Get(child), ";");
        AddTable(child, info[0], "/json/Resources/" + _resourceName + "/children/" + info[1], info[2]);
      }
      _isChild = false;
      _children.Clear();
    }

    /* Helper Methods */
    private void ProcessDiscriminators(Item item) {
      string[] discriminators = Utils.Sort(FindKeys(item, "discrColumnType"));
      string[] rels = Utils.Sort(item.GetKeys("*.item.links.*.rel"));
      for (int d = 0; d < discriminators.Length; d++) {
        string discriminator = discriminators[d];
        // For key "p0.p1.p2.p3.p4.discrColumnType", childName is "p4" and the description key
        // becomes "p0.p1.p2.p3.p4.annotations.description".
        string[] parts = Utils.Split(discriminator, ".");
        string childName = parts[parts.Length - 2];
        parts[parts.Length - 1] = "annotations/description";
        string descriptionKey = Utils.Replace(JoinPath(parts), "/", ".");
        // The suffix is built after the last part was replaced, which only matters for parts
        // longer than six. For six parts the suffix is "p0p2p4", so the child table is named
        // _resourceName plus "p0p2p4".
        string suffix = GetDiscriminatorSuffix(discriminator, parts, discriminators);
        string description = Utils.IsNullOrEmpty(item.GetValue(descriptionKey)) ? _resourceName + suffix : item.GetValue(descriptionKey);
        // The stored metadata path becomes "p0/p1/p2/p3/p4/attributes".
        parts[parts.Length - 1] = "attributes";
        for (int r = 0; r < rels.Length; r++) {
          string rel = rels[r];
          // A canonical link whose key contains childName supplies the child's href, read from the
          // sibling key ending in "href".
          if (Utils.EqualsIgnoreCase(item.GetValue(rel), "canonical") && Utils.Contains(rel, childName, false)) {
            if (!Utils.IsNullOrEmpty(suffix)) {
              _children.Put(_resourceName + suffix, item.GetValue(GetHrefKey(rel)) + ";" + JoinPath(parts) + ";" + description);
              // The gathered columns and paths go to the first matching child only, because both
              // buffers are reset here.
              if (_extraColumns.Count > 0) {
                string columns = Utils.Join(_extraColumns);
                _extraColumnsByTable.Put(Utils.ToLower(_resourceName + suffix), columns);
                _extraColumns.Clear();
                DiscriminatorPaths.Put(Utils.ToLower(_resourceName + suffix), _discriminatorBuffer.ToString());
                _discriminatorBuffer.Length = 0;
              }
            }
          }
        }
      }
    }

    private void AddTable(string name, string href, string metadataPath, string description) {
      string tableName = Utils.ToUpper(StringHelper.Substring(name, 0, 1)) + StringHelper.Substring(name, 1);
      if (_useSimpleNames) {
        tableName = Utils.GetSimpleName(tableName);
      }
      _request.SetOutput("TableName", tableName);
      _request.SetOutput("BaseCatalogName", _connection.GetCatalogName());
      _request.SetOutput("BaseSchemaName", _schema);
      _request.SetOutput("TableType", "VIEW");
      // Child tables emitted while _children is still filled use the parent's canonical href. The
      // last segment of the href is always dropped.
      _request.SetOutput(ConnectorHelper.ResourceUrl, _children.Size() > 0 ? TrimLastSegment(_canonicalHref) : TrimLastSegment(href));
      // Always lists the top-level items path first, followed by one path per child level.
      _request.SetOutput(ConnectorHelper.ItemsXPath, "/json/items/;" + BuildItemsXPath(metadataPath));
      _request.SetOutput(ConnectorHelper.MetadataPath, metadataPath);
      _request.SetOutput("Description", description);
      _request.SetOutput(ConnectorHelper.ResourceName, name);
      if (_isChild) {
        _request.SetOutput(ConnectorHelper.ParentResource, _resourceName);
        _request.SetOutput(ConnectorHelper.ChildInfo, _children.Get(name));
        _request.SetOutput(ConnectorHelper.ParentMetadataPath, "/json/Resources/" + _resourceName);
        _request.SetOutput(ConnectorHelper.ChildPath, GetChildPath(metadataPath));
        // Extra columns and discriminator paths are looked up by the lowercased table name,
        // matching how ProcessDiscriminators stored them.
        if (_extraColumnsByTable.ContainsKey(Utils.ToLower(tableName))) {
          _request.SetOutput(ConnectorHelper.ExtraColumns, (string)_extraColumnsByTable.Get(Utils.ToLower(tableName)));
        }
        if (DiscriminatorPaths.ContainsKey(Utils.ToLower(tableName))) {
          _request.SetOutput(ConnectorHelper.DiscriminatorColumns, (string)DiscriminatorPaths.Get(Utils.ToLower(tableName)));
        }
      }
      _request.PushOutput();
    }

    private void AddPredefinedTable(string path) {
      string[] parts = Utils.Split(path, ".");
      string metadataPath = BuildMetadataPath(path);
      // "a.b" gives the metadata path "/json/Resources/a/children/b/" and the name "AB". A clash
      // with an earlier name is resolved by GetUniqueName before the name is recorded.
      string tableName = Utils.ToUpper(StringHelper.Substring(path, 0, 1)) + Utils.Replace(StringHelper.Substring(path, 1), ".", "");
      tableName = Utils.GetUniqueName(TableNames, tableName, true);
      TableNames.Add(tableName);
      if (_useSimpleNames) {
        tableName = Utils.GetSimpleName(tableName);
      }
      _request.SetOutput("TableName", tableName);
      _request.SetOutput("BaseCatalogName", _connection.GetCatalogName());
      _request.SetOutput("BaseSchemaName", _schema);
      _request.SetOutput("TableType", "VIEW");
      // The resource URL is the root segment of the path, which is also the parent for child
      // tables.
      _request.SetOutput(ConnectorHelper.ResourceUrl, parts[0]);
      _request.SetOutput(ConnectorHelper.ItemsXPath, "/json/items/;" + BuildItemsXPath(metadataPath));
      _request.SetOutput(ConnectorHelper.MetadataPath, metadataPath);
      _request.SetOutput(ConnectorHelper.ResourceName, path);
      _request.SetOutput("Description", Utils.ToUpper(StringHelper.Substring(path, 0, 1)) + Utils.Replace(StringHelper.Substring(path, 1), ".", ""));
      if (_isChild) {
        _request.SetOutput(ConnectorHelper.ParentResource, parts[0]);
        _request.SetOutput(ConnectorHelper.ParentMetadataPath, "/json/Resources/" + parts[0]);
        _request.SetOutput(ConnectorHelper.ChildPath, GetChildPath(metadataPath));
        if (DiscriminatorPaths.ContainsKey(Utils.ToLower(tableName))) {
          _request.SetOutput(ConnectorHelper.DiscriminatorColumns, (string)DiscriminatorPaths.Get(Utils.ToLower(tableName)));
          // Extra columns are taken from the stored discriminator paths, then cleared so the next
          // table starts empty.
          LoadExtraColumns(Utils.ToLower(tableName));
          _request.SetOutput(ConnectorHelper.ExtraColumns, Utils.Join(_extraColumns));
          _extraColumns.Clear();
        }
      }
      _request.PushOutput();
    }

    private void LoadExtraColumns(string tableName) {
      if (DiscriminatorPaths.ContainsKey(tableName)) {
        // Each dotted path contributes its last segment, so "p0.p2.p4.col" adds "col".
        string[] paths = Utils.Split((string)DiscriminatorPaths.Get(tableName), ",");
        for (int i = 0; i < paths.Length; i++) {
          string[] parts = Utils.Split(paths[i], ".");
          _extraColumns.Add(parts[parts.Length - 1]);
        }
      }
    }

    /// <summary>
    /// "a.b.c" gives "/json/Resources/a/children/b/children/c/".
    /// </summary>
    private string BuildMetadataPath(string path) {
      string[] parts = Utils.Split(path, ".");
      StringBuilder sb = new StringBuilder();
      sb.Append("/json/Resources/");
      for (int i = 0; i < parts.Length; i++) {
        if (i != 0) {
          sb.Append("/children/");
        }
        sb.Append(parts[i]);
      }
      sb.Append("/");
      return sb.ToString();
    }

    /// <summary>
    /// For each "children" segment it writes one items path covering every child level up to that
    /// one. For example, ".../a/children/b/children/c/" gives
    /// "/json/items/b/items/;/json/items/b/items/c/items/". With no children the result is "".
    /// </summary>
    private string BuildItemsXPath(string metadataPath) {
      StringBuilder sb = new StringBuilder();
      string[] parts = Utils.Split(metadataPath, "/");
      for (int i = 0; i < parts.Length; i++) {
        if (Utils.EqualsIgnoreCase(parts[i], "children")) {
          sb.Append("/json/items/");
          for (int j = 0; j <= i; j++) {
            if (Utils.EqualsIgnoreCase(parts[j], "children")) {
              sb.Append(parts[j + 1]);
              sb.Append("/items/");
            }
          }
          sb.Append(";");
        }
      }
      if (sb.Length > 0) {
        sb.Remove(sb.Length - 1, 1);
      }
      return sb.ToString();
    }

    /// <summary>
    /// Drops the last "/" segment, so "a/b/c" gives "a/b"; a single segment gives "".
    /// </summary>
    private string TrimLastSegment(string href) {
      string[] parts = Utils.Split(href, "/");
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < parts.Length - 1; i++) {
        sb.Append(parts[i]);
        if (i != parts.Length - 2) {
          sb.Append("/");
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// "x.item.links.3.rel" gives "x.item.links.3.href".
    /// </summary>
    private string GetHrefKey(string relKey) {
      string[] parts = Utils.Split(relKey, ".");
      parts[parts.Length - 1] = "href";
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < parts.Length; i++) {
        sb.Append(parts[i]);
        if (i != parts.Length - 1) {
          sb.Append(".");
        }
      }
      return sb.ToString();
    }

    private string[] FindKeys(Item item, string value) {
      string[] keys = item.GetAllKeys();
      List<string> found = new List<string>();
      for (int i = 0; i < keys.Length; i++) {
        if (Utils.Contains(keys[i], value, false)) {
          found.Add(keys[i]);
        }
      }
      return found.ToArray();
    }

    private string JoinPath(string[] parts) {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < parts.Length; i++) {
        if (i != 0) {
          sb.Append("/");
        }
        sb.Append(parts[i]);
      }
      return sb.ToString();
    }

    /// <summary>
    /// Keeps the parts at even indexes. Only six-part keys collect discriminator columns, and keys
    /// with more parts return "", so no child table is queued for them.
    /// </summary>
    private string GetDiscriminatorSuffix(string key, string[] parts, string[] keys) {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < parts.Length; i++) {
        if (i % 2 == 0) {
          sb.Append(parts[i]);
        }
      }
      if (parts.Length == 6) {
        CollectDiscriminatorColumns(key, keys);
      }
      return parts.Length > 6 ? "" : sb.ToString();
    }

    private void CollectDiscriminatorColumns(string key, string[] keys) {
      // Stripping the marker leaves the dotted prefix of the discriminator, for example
      // "p0.p1.p2.p3.p4."
      key = Utils.Replace(key, "discrColumnType", "");
      for (int k = 0; k < keys.Length; k++) {
        string candidate = keys[k];
        if (Utils.Contains(candidate, key, true)) {
          string[] parts = Utils.Split(candidate, ".");
          // Only eight-part keys under that prefix count. For example, "p0.p1.p2.p3.p4.q5.col.q7"
          // appends "p0.p2.p4.col" to the buffer and adds "col" once to _extraColumns.
          if (parts.Length == 8) {
            if (_discriminatorBuffer.Length > 0) {
              _discriminatorBuffer.Append(",");
            }
            for (int i = 0; i < parts.Length; i++) {
              if (i % 2 == 0) {
                _discriminatorBuffer.Append(parts[i]).Append(".");
              }
            }
            if (!_extraColumns.Contains(parts[6])) {
              _extraColumns.Add(parts[6]);
            }
            // Removes the trailing dot left by the loop above.
            _discriminatorBuffer.Remove(_discriminatorBuffer.Length - 1, 1);
          }
        }
      }
    }

    /// <summary>
    /// Joins the segment after each "children" with dots, so ".../a/children/b/children/c/" gives
    /// "b.c"; a root path gives "".
    /// </summary>
    private string GetChildPath(string metadataPath) {
      string[] parts = Utils.Split(metadataPath, "/");
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < parts.Length; i++) {
        if (Utils.EqualsIgnoreCase(parts[i], "children")) {
          sb.Append(parts[i + 1]);
          sb.Append(".");
        }
      }
      if (sb.Length > 0) {
        sb.Remove(sb.Length - 1, 1);
      }
      return sb.ToString();
    }
  }
}
