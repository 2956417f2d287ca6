/*
 * Builds schema rows for views from the service's describe metadata, read through a JSON stream
 * whose matches come back to GetSchemaCallback. GetSchema first lists resources, keeping those
 * whose names contain _c when custom objects are included, plus any named in ChildTables. The
 * listingResources flag then flips, so later callbacks describe single tables. Child collections
 * found in a table's metadata are queued in childViews, and their filter and expand paths are
 * gathered in filterableNodes, FilterTreeNode, aggregateColumns and ExpandPaths. The queued child
 * rows are written at the end of each callback. Each AddView sets values on the shared schema
 * context and commits them with Add.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace EvdeFen.OracleHCM {
  internal class RestDataProvider : DataProvider, ISchemaProvider {
    /// <summary>
    /// Maps a resource name to a comma-separated list of dotted view names; the first entry becomes
    /// a top-level view and the rest become child views.
    /// </summary>
    protected internal PropertyMap ChildTables;

    private Context schema;

    private Setting connectionSettings;
    private string schemaName;

    private string currentTable;

    private string canonicalHref;

    // Get metadata for views using /describe resource
    public virtual void GetSchema(Setting settings, Statement statement, Request request) {
      // Without a request context, no rows are produced.
      if (!DriverUtility.IsNotNull(request.GetContext()))
        return;
      schema = request.GetContext();
      schemaName = schema.GetValue("SchemaName");
      // SetApiVersion and GetApiVersion do nothing here, so ApiVersion stays list unless a
      // subclass changes it, giving describe?metadataMode=list&include=all.
      SetApiVersion(schemaName);

      GetApiVersion();
      connectionSettings = settings;

      useSimpleNames = settings.GetBool("usesimplenames", false);
      includeCustomObjects = settings.GetBool("includeCustomObjects", false);

      JsonStream stream = RestConnection.EnumerateHrefHttpStream(schema, this, "/json/Resources/", false);
      // This first request runs while listingResources is true, so its callbacks only fill
      // resources.
      RestConnection.EnumerateResponse(settings, stream, RestConnection.describe + "?metadataMode=" + ApiVersion + "&include=all", true);
      stream.Close();

      listingResources = false;

      includeCustomObjects = settings.GetBool("includeCustomObjects", false);
      bool includeCustomChildObjects = settings.GetBool("includeCustomChildObjects", false);
      string[] tables = StringUtility.GetKeys(resources);
      tables = StringUtility.RemoveEmptyElements(tables);
      foreach (string table in tables) {
        // && binds tighter than ||, so a table is described by a live request when
        // includeCustomChildObjects is set, or when its name contains _c and custom objects are
        // included; other tables come from ChildTables.
        if (includeCustomChildObjects || StringUtility.Contains(table, "_c", false) && includeCustomObjects) {
          currentTable = table;
          PropertyMap annotationsNode = new PropertyMap();
          annotationsNode.Put("/json/Resources/" + currentTable + "/annotations/description", "tabledescription");
          // Two paths are matched. Item links supply the canonical link for the table's own view,
          // and discrColumnType entries under children supply child views. The mapping makes the
          // table's annotation description readable as tabledescription.
          stream = RestConnection.EnumerateJsonHttpStream(schema, this, "/json/Resources/" + currentTable + "/item/links/;/json/Resources/" + currentTable + "/children/", false, annotationsNode);
          RestConnection.EnumerateResponse(settings, stream, currentTable + "/" + RestConnection.describe, true);
          stream.Close();
          continue;
        }
        // Example: the entry parent,parent.child adds Parent as a top-level view, then Parentchild
        // as a child of parent.
        string[] children = StringUtility.Split((string)ChildTables.Get(table), ",");
        for (int index = 0; index < children.Length; index++) {
          // Index 0 is the resource itself, so it is written without parent columns.
          if (index != 0)
            childRequest = true;

          AddView(children[index]);

          childRequest = false;
        }
      }
    }

    public virtual void SetApiVersion(string schemaName) {
    }

    public virtual void GetApiVersion() {
    }

    /// <summary>
    /// Called by the JSON stream for each matched node; listingResources decides whether the node
    /// lists resources or describes currentTable.
    /// </summary>
    public void GetSchemaCallback(Context context) {
      JsonNode node = context.GetNode();

      if (listingResources) {
        // The first dotted segment of each href key is the resource name, and the value found at
        // that key is stored as the resource's href.
        string[] hrefs = StringUtility.RemoveEmptyElements(node.Matches("*.href"));
        foreach (string href in hrefs) {
          string name = StringUtility.Split(href, ".")[0];

          if (StringUtility.Contains(name, "_c", false) && includeCustomObjects || ChildTables.ContainsKey(name)) {
            resources.Put(name, node.GetValue(href));
          }
        }
      } else {
        // A node carrying discrColumnType paths describes child collections; otherwise only a
        // canonical link produces a row.
        string[] discriminators = StringUtility.RemoveEmptyElements(RelMatches(node, "discrColumnType"));
        if (discriminators.Length > 0) {
          PopulateTableArray(node);
        } else {
          if (String.Equals(node.GetValue("rel"), "canonical")) {
            canonicalHref = node.GetValue("href");
            // Falls back to the table name when no annotation description was mapped.
            string tableDescription = String.IsNullOrEmpty(node.GetValue("tabledescription")) ? currentTable : node.GetValue("tabledescription");
            AddView(currentTable, canonicalHref, "/json/Resources/" + currentTable, tableDescription);
          }
        }
      }

      // Resets the schema context's node, then writes one child row per queued childViews entry,
      // whose value holds href, metadata path and description separated by semicolons.
      schema.GetNode().Remove("*");
      schema.GetNode().SetValues(new PropertyMap());
      MapEnumerator views = childViews.Keys();
      while (views.MoveNext()) {
        childRequest = true;
        string view = (string)views.Current();
        string[] parts = StringUtility.Split(childViews.Get(view), ";");
        AddView(view, parts[0], "/json/Resources/" + currentTable + "/children/" + parts[1], parts[2]);
      }
      // Both are reset so later callbacks neither mark rows as children nor write the same child
      // views again.
      childRequest = false;
      childViews.Clear();
    }

    /// <summary>
    /// Turns each discrColumnType path into a queued child view. The segment before it names the
    /// child, and the even-indexed segments form the view name suffix. The canonical link under
    /// that child supplies the href.
    /// </summary>
    private void PopulateTableArray(JsonNode node) {
      string[] paths = StringUtility.RemoveEmptyElements(RelMatches(node, "discrColumnType"));
      string[] links = StringUtility.RemoveEmptyElements(node.Matches("*.item.links.*.rel"));
      foreach (string path in paths) {
        string[] segments = StringUtility.Split(path, ".");
        string child = segments[segments.Length - 2];
        // GetDRPath joins with slashes and the replace turns them into dots, so
        // a.b.discrColumnType reads a.b.annotations.description.
        segments[segments.Length - 1] = "annotations/description";
        string descriptionPath = StringUtility.Replace(GetDRPath(segments), "/", ".");
        string intermediatePath = GetIntermediatePaths(path, segments, paths);
        // Without an annotation, the description is the table name plus the suffix.
        string description = String.IsNullOrEmpty(node.GetValue(descriptionPath)) ? currentTable + intermediatePath : node.GetValue(descriptionPath);
        // The stored metadata path ends in attributes instead, so a.b.discrColumnType is stored as
        // a/b/attributes.
        segments[segments.Length - 1] = "attributes";
        foreach (string link in links) {
          // Only links whose value is canonical and whose path starts with the child name are
          // used.
          if (!String.Equals(node.GetValue(link), "canonical") || !StringUtility.StartsWith(link, child, false))
            continue;

          // Paths deeper than six segments give an empty suffix, so they queue nothing.
          if (!String.IsNullOrEmpty(intermediatePath)) {
            // GetEndpoint turns the rel link path into its sibling href path, and the value there
            // is the view's URL.
            childViews.Set(currentTable + intermediatePath, node.GetValue(GetEndpoint(link)) + ";" + GetDRPath(segments) + ";" + description);
            // Filter data gathered by SetFilterTreeNode is moved into per-view maps keyed by the
            // lower-cased view name, then cleared for the next path.
            if (filterableNodes.Count > 0) {
              string nodes = StringUtility.Join(filterableNodes);
              aggregateColumns.Put(StringUtility.ToLower(currentTable + intermediatePath), nodes);
              filterableNodes.Clear();
              ExpandPaths.Put(StringUtility.ToLower(currentTable + intermediatePath), FilterTreeNode.ToString());
              FilterTreeNode.Clear();
            }
          }
        }
      }
    }

    /// <summary>
    /// Writes one row for a view found in described metadata; childRequest adds the parent columns.
    /// </summary>
    private void AddView(string tableName, string href, string xPath, string description) {
      // Only the first character is upper-cased, so emails becomes Emails.
      string name = StringUtility.ToUpper(StringFunctions.Substring(tableName, 0, 1)) + StringFunctions.Substring(tableName, 1);
      if (useSimpleNames)
        name = StringUtility.ToSimpleName(name);

      schema.SetValue("TableName", name);
      schema.SetValue("BaseCatalogName", connectionSettings.GetCatalogName());
      schema.SetValue("BaseSchemaName", schemaName);
      schema.SetValue("TableType", "VIEW");
      // While child views are queued, the base table comes from the parent's canonical href;
      // GetFilterName drops the last URL segment.
      schema.SetValue(RestConnection.BaseTableName, childViews.Size() > 0 ? GetFilterName(canonicalHref) : GetFilterName(href));
      // Lists the view's items path and, for children, each nested items path, separated by
      // semicolons.
      schema.SetValue(RestConnection.ChildPath, "/json/items/;" + GetXNameUrl(xPath));
      schema.SetValue(RestConnection.MetadataFixXPath, xPath);
      schema.SetValue("Description", description);
      schema.SetValue(RestConnection.ActualTableName, tableName);

      if (childRequest) {
        schema.SetValue(RestConnection.ParentTableName, currentTable);
        // Stores the queued href;path;description value for this view name.
        schema.SetValue(RestConnection.ChildHref, childViews.Get(tableName));
        schema.SetValue(RestConnection.ParentXPath, "/json/Resources/" + currentTable);
        schema.SetValue(RestConnection.ChildApiName, GetMetadataUrl(xPath));
        // Both lookups use the lower-cased view name as key.
        if (aggregateColumns.ContainsKey(StringUtility.ToLower(name)))
          schema.SetValue(RestConnection.AggregateColumns, (string)aggregateColumns.Get(StringUtility.ToLower(name)));

        if (ExpandPaths.ContainsKey(StringUtility.ToLower(name)))
          schema.SetValue(RestConnection.Expand, (string)ExpandPaths.Get(StringUtility.ToLower(name)));
      }

      // Commits the values set above as one schema row.
      schema.Add();
    }

    /// <summary>
    /// Writes a row for a dotted ChildTables entry, so parent.child gives the name Parentchild, the
    /// base table parent and the metadata path /json/Resources/parent/children/child/.
    /// </summary>
    private void AddView(string tableName) {
      string[] array = StringUtility.Split(tableName, ".");
      string xPath = GetParentTableNames(tableName);
      string name = StringUtility.ToUpper(StringFunctions.Substring(tableName, 0, 1)) + StringUtility.Replace(StringFunctions.Substring(tableName, 1), ".", "");
      // The name is made unique against names already issued, then recorded in Tables.
      name = StringUtility.MakeUnique(Tables, name, true);
      Tables.Add(name);

      if (useSimpleNames)
        name = StringUtility.ToSimpleName(name);

      schema.SetValue("TableName", name);
      schema.SetValue("BaseCatalogName", connectionSettings.GetCatalogName());
      schema.SetValue("BaseSchemaName", schemaName);
      schema.SetValue("TableType", "VIEW");
      schema.SetValue(RestConnection.BaseTableName, array[0]);
      schema.SetValue(RestConnection.ChildPath, "/json/items/;" + GetXNameUrl(xPath));
      schema.SetValue(RestConnection.MetadataFixXPath, xPath);
      schema.SetValue(RestConnection.ActualTableName, tableName);
      // The description uses the name as it was before uniqueness and simple naming were applied.
      schema.SetValue("Description", StringUtility.ToUpper(StringFunctions.Substring(tableName, 0, 1)) + StringUtility.Replace(StringFunctions.Substring(tableName, 1), ".", ""));

      if (childRequest) {
        schema.SetValue(RestConnection.ParentTableName, array[0]);
        schema.SetValue(RestConnection.ParentXPath, "/json/Resources/" + array[0]);
        schema.SetValue(RestConnection.ChildApiName, GetMetadataUrl(xPath));
        // When expand paths exist for this view, their last segments become the aggregate column
        // list, so a.c.e.g yields g.
        if (ExpandPaths.ContainsKey(StringUtility.ToLower(name))) {
          schema.SetValue(RestConnection.Expand, (string)ExpandPaths.Get(StringUtility.ToLower(name)));
          SetParentColumnName(StringUtility.ToLower(name));
          schema.SetValue(RestConnection.AggregateColumns, StringUtility.Join(filterableNodes));
          filterableNodes.Clear();
        }
      }

      schema.Add();
    }

    /// <summary>
    /// Adds the last dotted segment of each comma-separated expand path under key to
    /// filterableNodes.
    /// </summary>
    private void SetParentColumnName(string key) {
      if (ExpandPaths.ContainsKey(key)) {
        string[] paths = StringUtility.Split((string)ExpandPaths.Get(key), ",");
        foreach (string path in paths) {
          string[] segments = StringUtility.Split(path, ".");
          filterableNodes.Add(segments[segments.Length - 1]);
        }
      }
    }

    /// <summary>
    /// Converts a dotted name into a describe path, so parent.child.sub gives
    /// /json/Resources/parent/children/child/children/sub/.
    /// </summary>
    private string GetParentTableNames(string href) {
      StringBuilder parentTable = new StringBuilder();
      string[] array = StringUtility.Split(href, ".");
      parentTable.Append("/json/Resources/");
      for (int indx = 0; indx < array.Length; indx++) {
        if (indx != 0)
          parentTable.Append("/children/");

        parentTable.Append(array[indx]);
      }
      parentTable.Append("/");

      return parentTable.ToString();
    }

    /// <summary>
    /// Builds one items path per children segment, each naming all child levels so far:
    /// /json/Resources/p/children/c1/children/c2/ gives
    /// /json/items/c1/items/;/json/items/c1/items/c2/items/, and a path with no children gives an
    /// empty string.
    /// </summary>
    private string GetXNameUrl(string href) {
      StringBuilder name = new StringBuilder();
      string[] array = StringUtility.Split(href, "/");
      for (int indx = 0; indx < array.Length; indx++) {
        if (String.Equals(array[indx], "children")) {
          name.Append("/json/items/");
          for (int k = 0; k <= indx; k++) {
            if (String.Equals(array[k], "children")) {
              name.Append(array[k + 1]);
              name.Append("/items/");
            }
          }
          name.Append(";");
        }
      }
      // Removes the trailing semicolon, and does nothing when no path was built.
      if (name.Length > 0)
        name.Length--;

      return name.ToString();
    }

    /// <summary>
    /// Drops the last slash-separated segment: a/b/c gives a/b, and a/b/ also gives a/b.
    /// </summary>
    private string GetFilterName(string href) {
      string[] array = StringUtility.Split(href, "/");
      StringBuilder filterName = new StringBuilder();
      for (int indx = 0; indx < array.Length - 1; indx++) {
        filterName.Append(array[indx]);
        if (indx !=array.Length - 2)
          filterName.Append("/");
      }

      return filterName.ToString();
    }

    /// <summary>
    /// Replaces the last dotted segment with href, so x.links.0.rel gives x.links.0.href.
    /// </summary>
    private string GetEndpoint(string rel) {
      string[] array = StringUtility.Split(rel, ".");
      array[array.Length - 1] = "href";

      StringBuilder path = new StringBuilder();
      for (int indx = 0; indx < array.Length; indx++) {
        path.Append(array[indx]);
        if (indx != array.Length - 1)
          path.Append(".");
      }

      return path.ToString();
    }

    /// <summary>
    /// Returns every path of the node that ends in relMatch, compared ordinally.
    /// </summary>
    private string[] RelMatches(JsonNode parent, string relMatch) {
      string[] paths = parent.GetPaths();
      List<string> matches = new List<string>();
      for (int i = 0; i < paths.Length; i++) {
        if (paths[i].EndsWith(relMatch, StringComparison.Ordinal))
          matches.Add(paths[i]);
      }

      return StringUtility.ToArray(matches);
    }

    private string GetDRPath(string[] segments) {
      StringBuilder path = new StringBuilder();
      for (int i = 0; i < segments.Length; i++) {
        if (i != 0)
          path.Append("/");

        path.Append(segments[i]);
      }

      return path.ToString();
    }

    /// <summary>
    /// Concatenates the even-indexed segments, so a.b.c.discrColumnType gives the suffix ac.
    /// </summary>
    private string GetIntermediatePaths(string path, string[] segments, string[] paths) {
      StringBuilder splitPath = new StringBuilder();
      for (int i = 0; i < segments.Length; i++) {
        if (i % 2 == 0)
          splitPath.Append(segments[i]);
      }

      // At exactly six segments, deeper discrColumnType paths under this one feed the filter tree;
      // beyond six, no suffix is returned.
      if (segments.Length == 6)
        SetFilterTreeNode(path, paths);

      return segments.Length > 6 ? "" : splitPath.ToString();
    }

    /// <summary>
    /// Records eight-segment paths under path: under a.b.c.d.e.discrColumnType, the path
    /// a.b.c.d.e.f.g.discrColumnType appends a.c.e.g to FilterTreeNode, with commas between
    /// entries, and adds g once to filterableNodes.
    /// </summary>
    private void SetFilterTreeNode(string path, string[] paths) {
      path = StringUtility.Replace(path, "discrColumnType", "");
      foreach (string candidate in paths) {
        if (StringUtility.StartsWith(candidate, path, true)) {
          string[] segments = StringUtility.Split(candidate, ".");
          if (segments.Length == 8) {
            if (FilterTreeNode.Length > 0)
              FilterTreeNode.Append(",");

            for (int i = 0; i < segments.Length; i++) {
              if (i % 2 == 0)
                FilterTreeNode.Append(segments[i]).Append(".");
            }

            if (!filterableNodes.Contains(segments[6]))
              filterableNodes.Add(segments[6]);

            // Removes the dot left after the last appended segment.
            FilterTreeNode.Length--;
          }
        }
      }
    }

    /// <summary>
    /// Joins the segment after each children segment with dots, so
    /// /json/Resources/p/children/c1/children/c2/ gives c1.c2.
    /// </summary>
    private string GetMetadataUrl(string href) {
      string[] array = StringUtility.Split(href, "/");
      StringBuilder metadataUrl = new StringBuilder();
      for (int indx = 0; indx < array.Length; indx++) {
        if (String.Equals(array[indx], "children")) {
          metadataUrl.Append(array[indx + 1]);
          metadataUrl.Append(".");
        }
      }
      metadataUrl.Length--;

      return metadataUrl.ToString();
    }

    /// <summary>
    /// Maps a lower-cased view name to comma-separated dotted expand paths.
    /// </summary>
    protected internal PropertyMap ExpandPaths = new PropertyMap();
    /// <summary>
    /// Names already issued by AddView(string), used to keep each name unique.
    /// </summary>
    protected internal List<string> Tables = new List<string>();
    /// <summary>
    /// Resource name to href, filled while resources are listed.
    /// </summary>
    private PropertyMap resources = new PropertyMap();
    /// <summary>
    /// True only during the first describe request in GetSchema.
    /// </summary>
    private bool listingResources = true;
    private bool useSimpleNames = false;
    /// <summary>
    /// Makes AddView write parent columns; it is set for each child and reset afterwards.
    /// </summary>
    private bool childRequest = false;
    private bool includeCustomObjects = false;
    /// <summary>
    /// Child views found in the current callback, mapping a name to href;path;description; they are
    /// written and cleared at the callback's end.
    /// </summary>
    private TupleList<string, string> childViews = new TupleList<string, string>();
    private List<string> filterableNodes = new List<string>();
    private PropertyMap aggregateColumns = new PropertyMap();
    private StringBuilder FilterTreeNode = new StringBuilder();
    /// <summary>
    /// Sent as metadataMode in the resource listing request.
    /// </summary>
    protected internal string ApiVersion = "list";
  }
}
