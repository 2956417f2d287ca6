/*
 * Holds per-query state for an XML data provider and shared helpers that turn request parameters
 * into XPath mappings before rows are read. Initialize has to run first, because
 * MapXmlTableColumns, DropTable and WriteResultRows read the Connection, Query and Schema it
 * stores. The static helpers ValidateNestedPaths, ResolveTableName, ApplyRepeatPath and
 * ApplyColumnPaths rewrite entries of an IRequestParameters object in place, mainly the
 * repeatelement list. The two column-mapping methods resolve each schema column's XPath against
 * the first repeat element and record path/name pairs as parameters. They then either run a get
 * operation directly, or store a handle in a state store and read one page through ReadPages.
 */
using System;
using System.Xml.XPath;

namespace XmlDataProvider {
/// <summary>
/// A utility class containing methods needed across multiple libraries for performing basic XML operations.
/// </summary>
internal class XmlProviderOps
{
    /// <summary>
    /// The stores XPath Delimiter.
    /// </summary>
    protected internal string Delimiter = ",";

    /// <summary>
    /// The stores XPath Exclude Element Symbol.
    /// </summary>
    protected internal char WildCard = '*';

    /// <summary>
    /// The stores XPath Element Mapping Delimiter.
    /// </summary>
    protected internal static string PathSeparator = ";";

    /// <summary>
    /// The stores DataModel Document.
    /// </summary>
    protected internal static string DocumentMode = "DOCUMENT";

    /// <summary>
    /// The stores DataModel FlattenedDocuments.
    /// </summary>
    protected internal static string FlattenedMode = "FLATTENEDDOCUMENTS";

    /// <summary>
    /// The stores DataModel Relational.
    /// </summary>
    protected internal static string RelationalMode = "RELATIONAL";

    /// <summary>
    /// The error info table name.
    /// </summary>
    protected internal static ErrorCode ErrorInfo = new ErrorCode("ErrorInfo");

    /// <summary>
    /// XML XPath Columns
    /// </summary>
    protected internal ItemList Items = new ItemList();

    /// <summary>
    /// Execution context
    /// </summary>
    protected internal IExecutionContext Context = null;

    /// <summary>
    /// Schema Object
    /// </summary>
    protected internal IRequestParameters Schema = null;

    /// <summary>
    /// Connection Properties
    /// </summary>
    protected internal ConnectionSettings Connection = null;

    /// <summary>
    /// Bool flag if the XPath to Name Mapping is from the Config Dialog
    /// </summary>
    protected internal bool UseBuilder = false;

    /// <summary>
    /// The query being executed.
    /// </summary>
    protected internal QueryDef Query;

    /// <summary>
    /// The provider parameters.
    /// </summary>
    protected internal ProviderParameters Parameters;

    /// <summary>
    /// The row reader.
    /// </summary>
    protected internal ProviderHandle Reader;

    /// <summary>
    /// The result builder.
    /// </summary>
    protected internal ResultBuilder Builder;

    /// <summary>
    /// Method to pass-in the execution context objects.
    /// </summary>
    /// <param name="context">Incoming Object</param>
    protected internal void Initialize(IExecutionContext context) {
      // The context is stored first. The casts that follow are explicit, so a value of a different
      // type under "connection", "query" or "parameters" throws InvalidCastException, while a null
      // value passes through.
      this.Context = context;
      this.Connection = (ConnectionSettings) context.Yb("connection");

      Query = (QueryDef)context.Yb("query");

      Parameters = (ProviderParameters)context.Yb("parameters");

      // Schema is assigned before the calls below receive it, so the data-model call, the property
      // call and the Delimiter update all see this same schema object; Delimiter is then set from
      // bt with its current value, "," by default, as the second argument.
      this.Schema = context.Cr();

      // Set the data model.
      StringHelper.xF(context.Cg(), this.Schema, false);

      // Commonly used/validated properties.
      ProviderHelper.K(context, this.Schema);

      //-- Set values based on values present.
      this.Delimiter = StringHelper.bt(this.Schema.YY("uriseparator"), this.Delimiter);
    }

    /// <summary>
    /// Validates the given paths against the data model.
    /// </summary>
    protected internal static void ValidateList(ItemList2<string> paths, string dataModel) {
      // Passes the result of O, which has to fit the string[] parameter of ValidateNestedPaths, on
      // to the nested-path check with the data model unchanged.
      XmlProviderOps.ValidateNestedPaths(paths.O(typeof(string)), dataModel);
    }

    /// <summary>
    /// Validates that no nested paths are given when using the document data model.
    /// </summary>
    protected internal static void ValidateNestedPaths(string[] paths, string dataModel) {
      // Only the document model with two or more paths is checked; any other model, or a single
      // path, returns at once. ToUpper on a null dataModel throws NullReferenceException.
      if (!(dataModel.ToUpper().Equals(DocumentMode) && paths.Length > 1)) {
        // validation - in case of nested xpaths such as /Row and /Row/Field1 the former 
        // will never be parsed because the latter would have already been fetched
        return;
      }

      // shortest tracks the shortest path seen so far, and each later path is compared with it
      // alone rather than with every other path. For ["/Row/Field1", "/Row"], shortest starts as
      // "/Row/Field1", then "/Row" is shorter and a prefix of it, so the exception is thrown.
      string shortest = "";
      for (int i = 0; i < paths.Length; i++) {
        if (i == 0) {
          shortest = paths[i];
          continue;
        }

        int shortestLength = shortest.Length;
        int pathLength = paths[i].Length;
        // Paths whose length equals the current shortest are skipped, so duplicate paths never
        // throw. The prefix test works on characters, so "/Row" followed by "/Rows" also counts as
        // nested.
        if (shortestLength != pathLength) {
          if (shortestLength < pathLength) {
            if (paths[i].StartsWith(shortest)) {
              throw new ProviderException("XMLProviderOpsCore", "Nested XPaths cannot be specified when using the Document Data Model.");
            }
          }
          else {
            // A shorter path that is a prefix of shortest throws; otherwise it becomes the new
            // shortest, and later paths are compared against it.
            if (shortest.StartsWith(paths[i])) {
              throw new ProviderException("XMLProviderOpsCore", "Nested XPaths cannot be specified when using the Document Data Model.");
            }
            shortest = paths[i];
          }
        }
      }
    }

    /// <summary>
    /// Returns the metadata discovery URI, or else the first URI.
    /// </summary>
    protected internal static string ResolveMetadataUri(IRequestParameters parameters) {
      // Falls back to the first "uri" entry, at index 0, only when LJ reports true for
      // metadatadiscoveryuri and at least one uri entry exists; otherwise the discovery value is
      // returned as read.
      var uri = parameters.YY("metadatadiscoveryuri");
      if (StringHelper.LJ(uri) && parameters.YC("uri") > 0) {
        uri = parameters.sN("uri", 0);
      }

      return uri;
    }

    /// <summary>
    /// Method to get Roottablename value.
    /// </summary>
    protected internal static string ResolveTableName(IRequestParameters parameters, string uri) {
      // A uri flagged by LJ is replaced by ResolveMetadataUri, so a caller can pass an empty value
      // and still get a name from the parameters.
      if (StringHelper.LJ(uri)) uri = XmlProviderOps.ResolveMetadataUri(parameters);
      string tableName = parameters.YY("roottablename");
      if (!StringHelper.LJ(uri) && !uri.ToLower().StartsWith("http://") && !uri.ToLower().StartsWith("https://") 
        && StringHelper.LJ(tableName)) {
        // Backslashes become slashes so Windows paths split the same way as URL-style paths. For
        // "C:\data\orders.xml" the last segment is "orders.xml", whose last dot is at index 6, so
        // P receives 0 and 6.
        var segments = StringHelper.gL(uri.Replace("\\", "/"), '/');
        if (segments.Length > 0) {
          var fileName = segments[segments.Length - 1];
          int extensionIndex = fileName.LastIndexOf('.');
          // strip the file extension
          if (extensionIndex >= 0) {
            tableName = PathComparer.P(fileName, 0, extensionIndex);
          }
          else {
            // A file name with no dot is used whole as the table name.
            tableName = fileName;
          }
        }
      }
      // The result goes through bt with "XMLData" as its second argument.
      return StringHelper.bt(tableName, "XMLData");
    }

    /// <summary>
    /// Method to set current primary xpath.
    /// </summary>
    protected internal static string ApplyRepeatPath(IRequestParameters parameters, string xpath, string tableName, string subPath, string dataModel) {
      // primaryPath stays "" unless some path ends in "/" plus tableName. It is the return value,
      // and when several entries match, the last one assigned wins.
      string primaryPath = "";
      bool isRelational = dataModel.ToUpper().Equals(RelationalMode);
      bool hasSubPath = false;
      // A sub path counts as present only when LJ reports false for it, and only then is it passed
      // through lR with "." and "/".
      if (!StringHelper.LJ(subPath)) {
        hasSubPath = true;
        subPath = StringHelper.lR(subPath, ".", "/");
      }

      // Existing repeatelement entries are rebuilt in place. Without any, the entries are derived
      // from the xpath argument instead.
      int count = parameters.YC("repeatelement");
      if (count > 0) {
        ItemList2<string> paths = new ItemList2<string>();
        for (int i = 0; i < count; i++)
        {
          // An entry is split on ";" only when the separator appears after index 0, so a leading
          // ";" alone does not trigger the split.
          if (StringHelper.bt(parameters.sN("repeatelement", i), "").IndexOf(XmlProviderOps.PathSeparator) > 0)
          {
            // This branch splits entry i on ";".
            string[] parts = StringHelper.lT(parameters.sN("repeatelement", i), true, XmlProviderOps.PathSeparator);
            for (int n = 0; n < parts.Length; n++)
            {
              string path = parts[n];
              if (hasSubPath)
              {
                // With a sub path, only parts ending in "/" plus tableName are kept, each extended
                // by a slash and the sub path. For part "/Orders/Order", tableName "Order" and sub
                // path "Items/Item", this gives "/Orders/Order/Items/Item", and "/Orders/Order"
                // becomes primaryPath.
                if (path.EndsWith("/" + tableName))
                {
                  primaryPath = path;
                  paths.Add(path + (!path.EndsWith("/") ? "/" : "") + subPath);
                }
              }
              else
              {
                // Without a sub path every split part is kept unchanged.
                paths.Add(path);
              }
            }
          }
          else
          {
            string element = parameters.sN("repeatelement", i);
            if (hasSubPath)
            {
              // Unsplit entries also match when the table name follows a "." rather than a "/".
              if (element.EndsWith("." + tableName) || element.EndsWith("/" + tableName))
              {
                primaryPath = element;
                paths.Add(element + (!element.EndsWith("/") ? "/" : "") + subPath);
              }
            }
            else
            {
              paths.Add(element);
            }
          }
        }

        // replace the repeat elements with the newly built paths.
        XmlProviderOps.ValidateList(paths, dataModel);
        // Validation runs before the old entries are touched, so a nested-path error leaves the
        // original repeatelement values in place. CD is then called on the key, and the new list
        // is written back with gY at indexes 0 upward.
        parameters.CD("repeatelement");

        for (int i = 0; i < paths.Ue(); i++) {
          parameters.gY("repeatelement", paths.fg(i), i);
        }
        // The temporary list is cleared once its values have been copied into the parameters.
        paths.Clear();
      }
      else {
        // With no repeat elements, an xpath not flagged by LJ is split on ";" and checked for
        // nesting before any entry is written.
        if (!StringHelper.LJ(xpath)) {
          string[] parts = StringHelper.lT(xpath, true, XmlProviderOps.PathSeparator);
          XmlProviderOps.ValidateNestedPaths(parts, dataModel);
          string subTreePath = "";
          // The loop looks for the repeating element: the first part ending in "/" plus tableName
          // becomes primary, while a bare "/" stands for a whole subtree. For "/" with tableName
          // "Row" and sub path "Field", subTreePath becomes "/Row/Field".
          if (hasSubPath) {
            //try to get the right element out of the repeating hierarchy
            //for a subtree a Row column will come in with a value of "/" and the last element/ancestor of that 
            //document should be the repeating element
            for (int n = 0; n < parts.Length; n++) {
              string path = parts[n];
              if (path.EndsWith("/" + tableName)) {
                primaryPath = path;
                subTreePath = path + (!path.EndsWith("/") ? "/" : "") + subPath;
                break;
              }
              else if (path.Equals("/")) {
                subTreePath = "/" + tableName + "/" + subPath;
                break;
              }
            }
          }
          // index counts only the written entries, so dropped parts leave no gaps in the
          // repeatelement indexes.
          int index = 0;
          foreach (string path in parts)
          {
            string value = path;
            if (hasSubPath)
            {
              // The primary path gets the sub path appended, in the same way as in the
              // repeat-element branch.
              if (path.Equals(primaryPath))
              {
                value = value + (!path.EndsWith("/") ? "/" : "") + subPath;
              }
              else
              {
                // In the relational model, or when a part is not under subTreePath, a
                // one-character part such as "/" becomes "/" + tableName + "/" + subPath and any
                // longer part is dropped. When no subtree was found, subTreePath is "" and every
                // part passes the StartsWith test.
                if (isRelational || !value.StartsWith(subTreePath)) {
                  if (value.Length == 1) {
                    value = "/" + tableName + "/" + subPath;
                  }
                  else {
                    value = null;
                  }
                }
              }
            }

            if (value != null)
            {
              parameters.gY("repeatelement", value, index);
              index++;
            }
          }

          // Throws when nothing was written, and subPath after the lR call is not flagged by LJ.
          if (index == 0 && !StringHelper.LJ(subPath)) {
            throw new ProviderException("XMLGet", "Invalid vertical table specified for the provided XPaths.  The vertical " +
              "table must start with the last element in the XPath.");
          }
        }
      }

      // Returns "" when no part matched the table name.
      return primaryPath;
    }

    /// <summary>
    /// Method to map dataschema properties to the column collection.
    /// </summary>
    protected internal void MapSchemaColumns(IExecutionContext context, object schema, IRequestParameters parameters, ColumnMap columnMap, bool paged) {
      // The schema must be a SchemaDefinition or an IRequestParameters array; anything else,
      // including null, throws.
      SchemaDefinition schemaDef = null;
      IRequestParameters[] columns = null;
      if (schema is SchemaDefinition)
      {
        schemaDef = (SchemaDefinition)schema;
      }
      else if (schema is IRequestParameters[])
      {
        columns = (IRequestParameters[])schema;
      }
      else
      {
        throw new ProviderException("XMLProviderOps", "Invalid Schema Object Specified.");
      }

      // Copies each RepeatElement value not flagged by LJ to the lower-case "repeatelement" key at
      // the same index.
      for (int i = 0; i < parameters.YC("RepeatElement"); i++) {
        string repeat = StringHelper.bt(parameters.sN("RepeatElement", i), "");
        if (!StringHelper.LJ(repeat)) {
          parameters.gY("repeatelement", repeat, i);
        }
      }
      // basePath is the first repeat element with a trailing slash ensured, so "/Orders/Order"
      // becomes "/Orders/Order/".
      string basePath = StringHelper.bt(parameters.sN("RepeatElement", 0), "");
      if (!basePath.EndsWith("/")) basePath += "/";

      // A single trailing slash is cut from each sub-repeat value, which is then stored under a
      // 1-based key such as "subrepeatelement#1".
      for (int i = 0; i < parameters.YC("SubRepeatElement"); i++) {
        string subRepeat = StringHelper.bt(parameters.sN("SubRepeatElement", i), "");
        if (!StringHelper.LJ(subRepeat)) {
          if (subRepeat.LastIndexOf("/") == subRepeat.Length - 1) {
            subRepeat = PathComparer.P(subRepeat, 0, subRepeat.Length - 1);
          }
        }
        parameters.sh("subrepeatelement#" + (i + 1), subRepeat);
      }

      // Records aggregate paths already written, so each distinct aggregate key adds only one
      // path/name pair.
      SeenSet iAggregateDict = new SeenSet();

      int columnCount;
      if (schemaDef != null) {
        columnCount = schemaDef.E();
      }
      else {
        columnCount = columns.Length;
      }
      // Each column's name comes from the schema definition, or from columnname with info:name as
      // fallback when columnname is null.
      for (int i = 0; i < columnCount; i++) {
        string xpath = schemaDef != null ? StringHelper.bt(schemaDef.gi(i, "other:xPath"), "") : 
          StringHelper.bt(columns[i].YY("other:xPath"), "");
        string columnName = "";
        if (schemaDef != null) {
          columnName = schemaDef.B(i);
        }
        else {
          columnName = columns[i].YY("columnname");
          if (columnName == null) {
            columnName = columns[i].YY("info:name");
          }
        }

        if (xpath.Length > 0) {
          // A leading "{name}" block is replaced by the value of that parameter when LJ does not
          // flag the value; otherwise the xpath is left as written. A block that ends the xpath
          // gets a slash and the column name added, so "{rootpath}" with rootpath "/Data" and
          // column "Id" becomes "/Data/Id".
          int iStartBlock = xpath.IndexOf('{');
          int iEndBlock = xpath.IndexOf('}');
          if (iStartBlock == 0 && iStartBlock < iEndBlock) {
            string propertyName = PathComparer.P(xpath, iStartBlock + 1, iEndBlock);
            string propertyValue = parameters.YY(propertyName);
            if (!StringHelper.LJ(propertyValue)) {
              if (iEndBlock != xpath.Length - 1) {
                xpath = propertyValue + PathComparer.P(xpath, iEndBlock + 1);
              }
              else {
                xpath = propertyValue;
                if (!xpath.EndsWith("/"))
                  xpath += "/";

                xpath += columnName;
              }
            }
          }
          else if (xpath[0] == '@') {
            // Attribute paths beginning with "@" pass through P with the base path and its length
            // minus one, the position of the slash ensured above, before the attribute text is
            // appended.
            xpath = PathComparer.P(basePath, 0, basePath.Length - 1) + xpath;
          }
          else if (xpath[0] != '/') {
            // Relative paths are placed under basePath, and paths starting with "/" are kept as
            // absolute.
            xpath = basePath + xpath;
          }
        }
        else {
          // A column without an xpath maps to basePath plus its name, such as
          // "/Orders/Order/Total".
          xpath = basePath + columnName;
        }

        string valueFormat = "";
        if (schemaDef != null) {
          valueFormat = StringHelper.bt(schemaDef.gi(i, "other:valueformat"), "").ToLower();
        }
        else {
          valueFormat = StringHelper.bt(columns[i].YY("other:valueformat"), "").ToLower();
        }
        // valueformat picks the parameter group for the pair: delimited, aggregate, or the element
        // map for every other value, including an empty one.
        if (valueFormat.Equals("delimited")) {
          parameters.sh("delimitedpath#", xpath);
          parameters.sh("delimitedname#", columnName);
        }
        else if (valueFormat.Equals("aggregate")) {
          string aggregatePath = xpath;
          // For an aggregate, P receives the path and the index of its first "[" when that is past
          // position 0; the result is the key checked against iAggregateDict.
          if (aggregatePath.IndexOf('[') > 0) {
            aggregatePath = PathComparer.P(aggregatePath, 0, aggregatePath.IndexOf('['));
          }
          if (!iAggregateDict.ContainsKey(aggregatePath)) {
            iAggregateDict.G(aggregatePath, "");
            parameters.sh("aggregatepath#", aggregatePath);
            parameters.sh("aggregatename#", columnName);
          }
        }
        else {
          parameters.sh("elementmappath#", xpath);
          parameters.sh("elementmapname#", columnName);
        }
      }

      // Only a SchemaDefinition reaches XmlTableHelper and the builder. The builder is created
      // once and reused on later calls to the same instance.
      if (schemaDef != null) {
        XmlTableHelper.F(context, schemaDef, parameters);
        if (this.UseBuilder) {
          if (this.Builder == null)
            this.Builder = new ResultBuilder(parameters, context);

          this.Builder.V(parameters, context);
        }
      }

      // Paged reads take the connection from the context. Cs, Ci and CJ receive 1, the timeout
      // setting and five times the page size (60 and 1000 are passed to lb with the keys, giving
      // 5000 for a 1000 page size). The handle is saved under iteratorid before ReadPages reads
      // the first batch.
      if (paged) {
        ConnectionSettings connection = (ConnectionSettings)context.Yb("connection");
        ProviderHandle handle = context.JY(new XmlGetOperation2(), parameters);
        handle.Cs(1);
        handle.Ci(connection.lb("timeout", 60));
        handle.CJ(connection.lb("pagesize", 1000) * 5);
        IStateStore store = (IStateStore)context.Yb("statestore");
        SessionHolder holder = new SessionHolder();
        holder.Handle = handle;
        store.or(parameters.YY("iteratorid"), holder);
        XmlProviderOps.ReadPages(context, parameters, handle, store);
      } else {
        // Unpaged reads hand the operation, parameters and columnMap to gU in one call.
        context.gU(new XmlGetOperation2(), parameters, columnMap);
      }
    }

    /// <summary>
    /// Method to Initialize with data and set dataschema properties to the column collection.
    /// </summary>
    public void MapXmlTableColumns(IExecutionContext context, ObservableList<string> requestedColumns, object schema, IRequestParameters parameters, ColumnMap columnMap, bool paged) {
      // XMLTABLE format is chosen when xmlformat, passed through bt with "XML" as the second
      // argument and upper-cased, equals "XMLTABLE".
      bool isXmlTable = StringHelper.bt(parameters.YY("xmlformat"), "XML").ToUpper().Equals("XMLTABLE");

      SchemaDefinition schemaDef = null;
      IRequestParameters[] columns = null;
      if (schema is SchemaDefinition) {
        schemaDef = (SchemaDefinition)schema;
      }
      else if (schema is IRequestParameters[]) {
        columns = (IRequestParameters[])schema;
      }
      else {
        throw new ProviderException("XMLProviderOps", "Invalid Schema Object Specified.");
      }

      for (int i = 0; i < parameters.YC("RepeatElement"); i++) {
        string repeat = StringHelper.bt(parameters.sN("RepeatElement", i), "");
        if (!StringHelper.LJ(repeat)) {
          parameters.gY("repeatelement", repeat, i);
        }
      }
      string basePath = StringHelper.bt(parameters.sN("RepeatElement", 0), "");
      // Unlike MapSchemaColumns, basePath is left unchanged and the slash is added only when a
      // column path is joined to it.
      bool appendSlash = false;
      if (!basePath.EndsWith("/")) {
        appendSlash = true;
      }

      int columnCount;
      if (schemaDef != null) {
        columnCount = schemaDef.E();
      }
      else {
        columnCount = columns.Length;
      }
      // columnPaths collects lower-cased column names, plus any requested sub-column names, mapped
      // to their resolved paths. It is written out only after all columns are processed.
      var columnPaths = new CountingMap<string, string>();
      SeenSet aggregates = new SeenSet();
      for (int i = 0; i < columnCount; i++) {
        string xpath = schemaDef != null ? StringHelper.bt(schemaDef.gi(i, "other:xPath"), "") :
          StringHelper.bt(columns[i].YY("other:xPath"), "");
        string columnName = "";
        string valueFormat = "";
        if (schemaDef != null) {
          columnName = schemaDef.B(i);
          valueFormat = StringHelper.bt(schemaDef.gi(i, "other:valueformat"), "").ToLower();
        }
        else {
          columnName = columns[i].YY("columnname");
          if (columnName == null) {
            columnName = columns[i].YY("info:name");
          }
          valueFormat = StringHelper.bt(columns[i].YY("other:valueformat"), "").ToLower();
        }

        bool isCurrency = false;
        if (schemaDef != null) {
          // A type value of 7 from the schema, or from SqlTypeLookup for the column's datatypename
          // (with "varchar" as bt's second argument), marks the column for a currencyname# entry.
          isCurrency = schemaDef.F(columnName) == 7;
        }
        else {
          string dataType = columns[i].YY("datatypename");
          int dataTypeVal = SqlTypeLookup.c(StringHelper.bt(dataType, "varchar"));
          isCurrency = dataTypeVal == 7;
        }

        if (isCurrency) {
          parameters.sh("currencyname#", columnName);
        }

        if (isXmlTable) {
          // In XMLTABLE format a column without an xpath uses its own name, which the relative
          // branch below places under basePath.
          if (StringHelper.LJ(xpath)) {
            xpath = columnName;
          }
        }

        if (xpath.Length > 0) {
          int iStartBlock = xpath.IndexOf('{');
          int iEndBlock = xpath.IndexOf('}');
          if (iStartBlock == 0 && iStartBlock < iEndBlock) {
            string propertyName = PathComparer.P(xpath, iStartBlock + 1, iEndBlock);
            string propertyValue = parameters.YY(propertyName);
            if (!StringHelper.LJ(propertyValue)) {
              if (iEndBlock != xpath.Length - 1) {
                xpath = propertyValue + PathComparer.P(xpath, iEndBlock + 1);
              }
              else {
                xpath = propertyValue;
                if (!xpath.EndsWith("/"))
                  xpath += "/";

                xpath += columnName;
              }
            }
          }
          else if (!xpath.StartsWith("/")) {
            // "@" paths get no special handling here and are joined under basePath like any other
            // relative path.
            xpath = basePath + (appendSlash ? "/" : "") + xpath;
          }
        }
        else {
          xpath = basePath + (appendSlash ? "/" : "") + columnName;
        }

        if (valueFormat.Equals("aggregate")) {
          // Aggregates are deduplicated on the full xpath, with no "[" trimming. They skip
          // columnPaths, so they never reach the element or row mapping.
          if (!aggregates.ContainsKey(xpath)) {
            aggregates.G(xpath, "");
            parameters.sh("aggregatepath#", xpath);
            parameters.sh("aggregatename#", columnName);
          }
        }
        else {
          columnPaths.rD(columnName.ToLower(), xpath);
        }

        foreach (string requested in requestedColumns) {
          // A requested name such as "Address.Line.2" for column "Address" gets its own path: each
          // later part becomes "/part", or "[part]" when sx returns true for it, so "/R/Address"
          // can become "/R/Address/Line[2]".
          if (requested.StartsWith(columnName + ".") && !columnPaths.ContainsKey(requested)) {
            string path = xpath;
            var parts = StringHelper.lT(requested, true, ".");
            for (int k = 1; k < parts.Length; k++) {
              if (StringHelper.sx(parts[k])) {
                path += "[" + parts[k] + "]";
              }
              else {
                path += "/" + parts[k];
              }
            }
            columnPaths.rD(requested.ToLower(), path);
          }
        }
      }

      // In XMLTABLE format the pairs are written to this.Schema, with the path under
      // rowcolumnmapname# and the name as alias; otherwise they go to the parameters' element-map
      // keys.
      KeyEnumerator keys = columnPaths.B();
      while (keys.Zp()) {
        string name = (string)keys.ZQ();
        if (isXmlTable) {
          this.Schema.sh("rowcolumnmapname#", columnPaths.T(name));
          this.Schema.sh("rowcolumnmapalias#", name);
        }
        else {
          parameters.sh("elementmappath#", columnPaths.T(name));
          parameters.sh("elementmapname#", name);
        }
      }

      if (schemaDef != null) {
        // Uses Query as set by Initialize. Only XMLTABLE format passes Schema to the builder.
        XmlTableHelper.K(Query, schemaDef, parameters);
        if (this.UseBuilder) {
          if (this.Builder == null)
            this.Builder = new ResultBuilder(parameters, Query);

          if (isXmlTable)
            this.Builder.V(parameters, context, isXmlTable, Schema);
          else
            this.Builder.V(parameters, context, isXmlTable);
        }
      }

      // Unlike MapSchemaColumns, this path reads the instance Connection, so Initialize must have
      // run. It also stores the operation as the holder's Session alongside the handle.
      if (paged) {
        XmlGetOperation operation = new XmlGetOperation();
        ProviderHandle handle = context.JY(operation, parameters);
        handle.Cs(1);
        handle.Ci(Connection.lb("timeout", 60));
        handle.CJ(Connection.lb("pagesize", 1000) * 5);
        IStateStore store = (IStateStore)context.Yb("statestore");
        SessionHolder holder = new SessionHolder();
        holder.Handle = handle;
        holder.Session = operation;
        store.or(parameters.YY("iteratorid"), holder);
        XmlProviderOps.ReadPages(context, parameters, handle, store);
      } else {
        context.gU(new XmlGetOperation(), parameters, columnMap);
      }
    }

    /// <summary>
    /// Method to update the relational name/value xpath values into regular column values (required for most XPath
    /// helper methods to function as expected).
    /// </summary>
    public static void ApplyColumnPaths(IRequestParameters parameters, ColumnPathSpec spec) {
      // Values from spec are copied first; a null spec leaves the existing parameters in place.
      if (spec != null) {
        parameters.sh("columnnamepath", spec.Ug("columnnamepath"));
        parameters.sh("columnvaluepath", spec.Ug("columnvaluepath"));
        parameters.sh("rowspath", spec.Ug("rowspath"));
      }

      // Parsing the xpath only happens when columnnamepath is still flagged by LJ. Entries are
      // split on ";" and routed by prefix, with P given the prefix length (5, 6 or 4). Unprefixed
      // entries set rowspath, and later entries overwrite earlier ones.
      if (StringHelper.LJ(parameters.YY("columnnamepath"))) {
        string[] entries = StringHelper.gF(parameters.YY("xpath"), PathSeparator);
        foreach (var entry in entries)
        {
          if (entry.StartsWith("name:"))
          {
            parameters.sh("columnnamepath", PathComparer.P(entry, 5));
          }
          else if (entry.StartsWith("value:"))
          {
            parameters.sh("columnvaluepath", PathComparer.P(entry, 6));
          }
          else if (entry.StartsWith("row:"))
          {
            parameters.sh("rowspath", PathComparer.P(entry, 4));
          }
          else
          {
            parameters.sh("rowspath", entry);
          }
        }
      }
    }

    /// <summary>
    /// Method to Iterate over the columns/rows.
    /// </summary>
    public static void ReadAllRows(IExecutionContext context, IRequestParameters parameters, ProviderHandle handle) {
      // Passes no state store, so a failure here calls bJ on nothing before rethrowing.
      XmlProviderOps.ReadPages(context, parameters, handle, null);
    }

    /// <summary>
    /// Method to iterate specified base objects schema pagesize or till no more rows are present.
    /// </summary>
    public static void ReadPages(IExecutionContext context, IRequestParameters parameters, ProviderHandle handle, IStateStore store) {
      int count = 0;
      try {
        // Stops when CU returns false or when the count reaches the pagesize value from bE (1000
        // is the second argument). The limit is re-read on every loop test, and Cv is called once
        // per counted step.
        while (handle.CU() && count < StringHelper.bE(parameters.YY("pagesize"), 1000)) {
          count++;
          handle.Cv(context);
        }
      }
      catch (ProviderException) {
        // Only ProviderException triggers bJ with the iterator id, and only when a store and an id
        // not flagged by LJ are present. The bare throw keeps the original stack trace, and other
        // exception types pass through without bJ.
        string iteratorId = parameters.YY("iteratorid");
        if (store != null && !StringHelper.LJ(iteratorId)) {
          store.bJ(iteratorId);
        }
        throw;
      }
    }
    /// <summary>
    /// method to drop the table of previously saved errors
    /// </summary>
    public void DropTable() {
      // Uses the Connection set by Initialize. Any exception, including a NullReferenceException
      // from a null Connection, becomes a ProviderException that carries only the message and no
      // inner exception.
      ConnectionSettings settings = this.Connection;
      try {
        settings.tg().d(ErrorInfo);
      } catch (Exception ex) {
        throw new ProviderException("", ex.Message);
      }
    }

    /// <summary>
    /// method to save the failed URIs and their error messages into the error table
    /// </summary>
    /// <param name="operation"></param>
    public void WriteResultRows(XmlGetOperation operation) {
      // The error table is dropped first, so results from an earlier run are gone even when
      // nothing failed this time. A ProviderException from DropTable is caught below and wrapped
      // again.
      ConnectionSettings settings = this.Connection;
      try {
        this.DropTable();

        // Returns after the drop when there is no operation or its failed-URI list is null or
        // empty.
        if (operation == null || operation.GetFailedUris() == null || operation.GetFailedUris().Ue() == 0) {
          return;
        }
        TableWriter writer = settings.tg();
        // Creates the ErrorInfo table with two columns, URI and Description, each defined with the
        // same 16 and 2000 arguments.
        writer.u(ErrorInfo, new [] {
          new ColumnDefinition("URI", 16, 2000),
          new ColumnDefinition("Description", 16, 2000)
        });

        // Pairs the i-th failed URI with the i-th error message, so both lists must line up by
        // index.
        for (int i = 0; i < operation.GetFailedUris().Ue(); i++) {
          ItemList row = new ItemList();
          row.Add(operation.GetFailedUris().fg(i));
          row.Add(operation.GetErrorMessages().fg(i));
          writer.V(ErrorInfo, row);
        }
      } catch (Exception ex) {
        throw new ProviderException("", ex.Message);
      }
    }
  }
}
