/*
 * Builds the column schema for one JSON table. It parses the source and samples its rows, then
 * writes one schema row per column. ConfigureParser reads the options and sets up either a
 * JsonRowParser (Fallback, for JSONROWS) or a TableBuilder (Receiver, for the other formats).
 * Repeat elements and excluded paths are passed to the builder before ProcessSource runs. While
 * the parse runs, OnRowStart and OnRowEnd call ScanRow, which fixes the column list and feeds each
 * value to ColumnTypes. ColumnNames, ColumnOrdinals and ColumnTypes carry state across rows. After
 * the parse, generated key columns may be written, and then WriteSchema emits each column with its
 * xPath, key flags, reference, data type and size.
 */
using System;
using System.Data.Common;

namespace ProviderMetadata
{
  internal class JsonTableColumnsParser : ReadOperationBase, ActionBase, IParseListener, IColumnMetadataSource
  {
    /// <summary>
    /// Holds per-column type state by column name. ScanRow adds each sampled value to it, and
    /// WriteSchema reads each column's final type and size from it.
    /// </summary>
    internal ColumnTypeMap ColumnTypes;
    /// <summary>
    /// When this is false, ScanRow forces every column to string whatever values it sees.
    /// </summary>
    internal bool RowScanMode = true;
    internal char PathDelimiter = '.';
    internal int RowScanDepth = 0;
    /// <summary>
    /// Holds the excluded column patterns, relative to the repeat-element base paths.
    /// ConfigureParser fills it and ScanRow matches row keys against it.
    /// </summary>
    internal ParamList<string> ExcludedPaths = new ParamList<string>();
    internal int DataModel = 0;
    internal int JsonFormat = 0;
    internal string ParentTableName = "";
    internal string KeyColumnName = "";
    internal string ColumnPrefixDelimiter = ":";
    /// <summary>
    /// Maps a repeat path to the segment just before its last one. It is filled only when
    /// pushrepeatelementname is on.
    /// </summary>
    internal NameValueMap RepeatElementNames = new NameValueMap();
    internal String[] ColumnNames = null; // Tracks columns found in document across complete parse
    internal int[] ColumnOrdinals = null; // Identifies location in respective node vector for each element in ColumnNames
    /// <summary>
    /// Records the first column index whose row entry reports more than one value. Such columns are
    /// forced to string.
    /// </summary>
    internal KeyedMap<string, int> ColumnIndexes = new KeyedMap<string, int>();
    internal int RowCount = 0;
    /// <summary>
    /// Maps a lower-cased column name to its original spelling. ScanRow uses it to restore the
    /// name, and the JSONROWS fallback uses it to build columns when no rows were scanned.
    /// </summary>
    internal KeyedMap<string, string> ColumnAliases = new KeyedMap<string, string>();

    public JsonTableColumnsParser()
    {
      ParserOptions options = ParserOptions.K();
      options.W = true;
      this.ColumnTypes = new ColumnTypeMap(options);
    }

    public String GetDescription()
    {
      String description = "";
      return description;
    }

    /// <summary>
    /// The steps run in a set order: options, then parser setup, ProcessSource, the error check,
    /// the alias fallback, the generated key columns and finally WriteSchema. WriteSchema depends
    /// on the column state the parse leaves behind.
    /// </summary>
    public void ConfigureParser(ActionContext context)
    {
      String typeDetection = StringUtil.fd(context.uO("TypeDetectionScheme"), "rowscan");
      this.RowScanMode = StringUtil.fB(typeDetection, "rowscan");
      String dataModel = StringUtil.fd(context.uO("DataModel"), "DOCUMENT").ToUpper();
      if (dataModel.Equals("DOCUMENT"))
      {
        this.DataModel = 0;
      }
      else if (dataModel.Equals("FLATTENEDDOCUMENTS"))
      {
        this.DataModel = 1;
      }
      else if (dataModel.Equals("RELATIONAL"))
      {
        this.DataModel = 2;
      }
      else
      {
        throw new ConnectorException("JSONStreamTableColumnsParser", "Invalid DataModel specified: " + dataModel);
      }
      // JSON becomes 0, JSONROWS 1 and LDJSON 2. Format 1 uses Fallback, and the others use
      // Receiver, with LDJSON also marked on the receiver.
      String jsonFormat = StringUtil.fd(context.uO("JSONFormat"), "JSON").ToUpper();
      if (jsonFormat.Equals("JSON"))
      {
        this.JsonFormat = 0;
      }
      else if (jsonFormat.Equals("JSONROWS"))
      {
        this.JsonFormat = 1;
      }
      else if (jsonFormat.Equals("LDJSON"))
      {
        this.JsonFormat = 2;
      }
      else
      {
        throw new ConnectorException("JSONStreamTableColumnsParser", "Invalid JSONFormat specified: " + jsonFormat);
      }

      NameValueMap resultOptions = new NameValueMap();
      if (!StringUtil.Jf(context.uO("resultcodexpath")))
      {
        resultOptions.G(context.uO("resultcodexpath"), "resultcodexpath");
      }
      if (!StringUtil.Jf(context.uO("resultsuccesscode")))
      {
        resultOptions.G(context.uO("resultsuccesscode"), "resultsuccesscode");
      }
      if (!StringUtil.Jf(context.uO("errormsgxpath")))
      {
        resultOptions.G(context.uO("errormsgxpath"), "errormsgxpath");
      }

      // A RowScanDepth of zero or less means every row is sampled.
      this.RowScanDepth = StringUtil.fc(context.uO("RowScanDepth"), 100);
      // Only the first character of pathdelimiter is kept.
      this.PathDelimiter = StringUtil.fd(context.uO("pathdelimiter"), ".")[0];
      this.ParentTableName = context.uO("parenttablename");
      // KeyColumnName, together with ParentTableName, names the parent key column. For example,
      // parent "orders" and key "_id" give "orders_id".
      this.KeyColumnName = StringUtil.fd(context.uO("keycolumnname"), "_id");
      this.ColumnPrefixDelimiter = StringUtil.fd(context.uO("columnprefixdelimiter"), ":");

      bool hasRepeatElements = false;
      // The result-code and error-message options collected above are passed only to this JSONROWS
      // parser.
      if (this.JsonFormat == 1)
      {
        this.Fallback = new JsonRowParser(context);
        this.Fallback.o(this);
        this.Fallback.U(resultOptions);
        this.Fallback.T(context.uO("columnspath"));
        this.Fallback.i(context.uO("columnnamepath"));
        this.Fallback.e(context.uO("rowvaluepath"));
        this.Fallback.C(context.uO("rowspath"));
        this.Fallback.z(StringUtil.fd(context.uO("qualifycolumns"), "none"));
        this.Fallback.Mp(StringUtil.fc(context.uO("dropprefixcount"), 0));
        this.Fallback.MM(StringUtil.fc(context.uO("flattenrowlimit"), 0));
        this.Fallback.P();
      }
      else
      {
        this.Receiver = new TableBuilder(context);
        this.Receiver.n(this);
        this.Receiver.l(false);
        this.Receiver.P(this.PathDelimiter);
        this.Receiver.K(StringUtil.fd(context.uO("qualifycolumns"), "none"));
        this.Receiver.C(StringUtil.fc(context.uO("dropprefixcount"), 0));
        this.Receiver.o(StringUtil.fc(context.uO("flattenrowlimit"), 0));
        this.Receiver.Au(StringUtil.fG(context.uO("pushrowsfornullrepeat"), true));
        ((TableBuilder)this.Receiver).U(false);
        ((TableBuilder)this.Receiver).w(dataModel);
        ((TableBuilder)this.Receiver).G(StringUtil.fG(context.uO("pushkeycolumn"), true));
        ((TableBuilder)this.Receiver).B(this.KeyColumnName);
        ((TableBuilder)this.Receiver).h(StringUtil.fd(context.uO("prefixcolumns"), "NONE"));
        ((TableBuilder)this.Receiver).K(this.ColumnPrefixDelimiter);
        ((TableBuilder)this.Receiver).Q(this.ParentTableName);
        ((TableBuilder)this.Receiver).R(StringUtil.fd(context.uO("parenttablepath"), ""));
        ((TableBuilder)this.Receiver).B(StringUtil.fc(context.uO("FlattenArrays"), 0));
        ((TableBuilder)this.Receiver).X(StringUtil.fG(context.uO("FlattenObjects"), true));
        ((TableBuilder)this.Receiver).y(StringUtil.fd(context.uO("tableidentificationoptions"), ""));
        ((TableBuilder)this.Receiver).a(StringUtil.fd(context.uO("roottablename"), "json"));
        ((ElementPaths)(TableBuilder)this.Receiver).Q(StringUtil.fd(context.uO("acceptcontenttype"), ""));

        if (this.JsonFormat == 2)
        {
          this.Receiver.AA("LDJSON");
        }

        // Holds all repeatelement values followed by all subrepeatelement values. The whole list
        // is passed to the receiver once exclusions are built.
        ParamList<string> repeatElements = new ParamList<string>();
        for (int index = 0; index < context.gs().ug("repeatelement"); index++)
        {
          hasRepeatElements = true;
          repeatElements.Add(context.HE("repeatelement", index));
          // hasRepeatElements is set from repeatelement alone, so subrepeat elements never cause
          // the generated key column to be written.
          if (StringUtil.fG(context.uO("pushrepeatelementname"), false)
            && StringUtil.fd(context.HE("repeatelement", index), "").EndsWith(ElementPaths.dmo))
          {
            String repeatPath = ElementPaths.J(context.HE("repeatelement", index));
            String[] segments = StringUtil.ku(repeatPath, '/');
            this.RepeatElementNames.G(repeatPath, segments[segments.Length - 2]);
          }
        }

        for (int index = 0; index < context.gs().ug("subrepeatelement"); index++)
        {
          repeatElements.Add(context.HE("subrepeatelement", index));
        }
        if (this.RepeatElementNames.P() > 0)
        {
          this.Receiver.AV(this.RepeatElementNames);
        }

        // The base paths are built once, on the first exclusion. They are the repeat elements (or
        // "/" if there are none), followed by the subrepeat elements.
        ParamList<string> basePaths = new ParamList<string>();
        this.ExcludedPaths = new ParamList<string>();

        // Each exclusion is made relative to the first base path it starts with. If it equals a
        // base exactly, it becomes null and is dropped. If it matches no base, the full path is
        // kept.
        for (int j = 0; j < context.gs().ug("excludecolumnpaths"); j++)
        {
          String excludePath = ElementPaths.J(context.HE("excludecolumnpaths", j));
          String relativePath = excludePath;
          if (basePaths.Ym() == 0)
          {
            for (int k = 0; k < context.gs().ug("repeatelement"); k++)
            {
              basePaths.Add(ElementPaths.J(context.HE("repeatelement", k)));
            }
            if (basePaths.Ym() == 0)
            {
              basePaths.Add(ElementPaths.J("/"));
            }
            for (int k = 0; k < context.gs().ug("subrepeatelement"); k++)
            {
              basePaths.Add(ElementPaths.J(context.HE("subrepeatelement", k)));
            }
          }
          foreach (String basePath in basePaths)
          {
            if (excludePath.StartsWith(basePath))
            {
              if (excludePath.Length == basePath.Length)
              {
                relativePath = null;
              }
              else
              {
                // The extra 1 skips the separator after the base. For example, base "/json/items"
                // and exclusion "/json/items/meta" give "meta".
                relativePath = excludePath.Substring(basePath.Length + 1);
              }
              break;
            }
          }

          // The relative path is converted into a pattern using the path delimiter. A "." is
          // appended when it ends with ElementPaths.dmo.
          if (!StringUtil.Jf(relativePath))
          {
            String pattern = PathHelper.C(relativePath, this.PathDelimiter);
            if (pattern.EndsWith(ElementPaths.dmo))
            {
              pattern += ".";
            }
            pattern = StringUtil.aD(pattern, "*", "%");
            this.ExcludedPaths.Add(pattern);
          }

        }
        this.Receiver.HZ(repeatElements);

      }

      // ScanRow runs through the row callbacks during this call, so the column state is complete
      // once it returns.
      this.ProcessSource(context, context.HE("uri", 0));

      if (this.Error != null)
      {
        throw this.Error;
      }

      // A JSONROWS source that registered aliases but produced no scanned rows still gets columns:
      // one per alias value, each typed as string, in the alias map's enumeration order.
      if (this.JsonFormat == 1 && this.ColumnNames == null && this.ColumnAliases.C() > 0)
      {
        this.ColumnNames = new string[this.ColumnAliases.C()];
        int index = 0;
        PathEnumerator keys = this.ColumnAliases.J();
        while (keys.Zk())
        {
          string columnName = this.ColumnAliases.Q((string)keys.Zc());
          this.ColumnNames[index] = columnName;
          this.ColumnTypes.G(columnName, "string");
          index++;
        }
      }

      bool pushKeyColumn = StringUtil.fG(context.uO("pushkeycolumn"), true);
      // This applies only to the relational model with no sampled columns. These rows are written
      // directly because WriteSchema returns at once when ColumnNames is null.
      if (this.JsonFormat != 1 && this.DataModel == 2 && this.ColumnNames == null && pushKeyColumn) // Relational Model
      {

        // The table's own key column is added only when repeatelement options were given.
        if (hasRepeatElements)
        {
          // Add columns for key column
          context.HF("@isschema", "true");
          context.HF("TableName", context.uO("TableName"));
          context.HF("Required", "false");
          context.HF("IsReadOnly", "false");
          context.HF("Description", "This is a generated column, no description is available.");
          context.HF("IsKey", "true");
          context.HF("ColumnName", this.KeyColumnName);
          context.HF("DataTypeName", "string");
          context.gH();
        }
        // A parent table adds a key column named ParentTableName followed by KeyColumnName, for
        // example "orders_id".
        if (!StringUtil.Jf(this.ParentTableName))
        {
          context.HF("@isschema", "true");
          context.HF("TableName", context.uO("TableName"));
          context.HF("Required", "false");
          context.HF("IsReadOnly", "false");
          context.HF("Description", "This is a generated column, no description is available.");
          context.HF("IsKey", "true");
          context.HF("ColumnName", this.ParentTableName + this.KeyColumnName);
          context.HF("DataTypeName", "string");
          context.gH();
        }
      }
      this.WriteSchema(context);
    }

    /// <summary>
    /// Both row callbacks go through ScanRow, so each call counts toward RowScanDepth.
    /// </summary>
    public void OnRowStart(ActionContext context)
    {
      this.ScanRow(context);
    }
    /// <summary>
    /// An empty name is ignored. Keys are stored in lower case, so names that differ only in case
    /// share one entry.
    /// </summary>
    public void RegisterColumnAlias(ActionContext context)
    {
      string columnName = context.gN().uu(JsonRowParser.b);
      if (!StringUtil.Jf(columnName))
      {
        this.ColumnAliases.rZ(columnName.ToLower(), columnName);
      }
    }
    public void OnRowEnd(ActionContext context)
    {
      this.ScanRow(context);
    }

    /// <summary>
    /// Fixes the column list from the first row, or from any later row that reports more entries.
    /// It then folds each column's value into ColumnTypes.
    /// </summary>
    private void ScanRow(ActionContext context)
    {
      this.RowCount++;
      // Once the depth is passed, the parse ends and the types gathered so far are final.
      if (this.RowScanDepth > 0 && this.RowCount > this.RowScanDepth)
      {
        this.Finish();
      }
      else
      {
        HttpRequest row = context.gN();
        // Types are kept by name, so rebuilding the list for a wider row keeps what earlier rows
        // detected for the shared columns.
        if (this.ColumnNames == null || this.ColumnNames.Length < ((NameValueMap)row.gF()).P())
        {
          if (this.ExcludedPaths.Ym() > 0)
          {
            ParamList<string> included = new ParamList<string>();
            PathEnumerator keys = StringUtil.YP((NameValueMap)row.gF());
            while (keys.Zk())
            {
              string key = (string)keys.Zc();
              // The key column, ParentTableName plus KeyColumnName, is never excluded. Other keys
              // are tested against each pattern, both as it is and with a trailing "." added.
              bool isKeyColumn = PathUtil.o(key, this.ParentTableName + this.KeyColumnName);
              foreach (string excluded in this.ExcludedPaths)
              {
                if (isKeyColumn)
                {
                  break;
                }
                if (StringUtil.fB(excluded, key))
                {
                  key = null;
                  break;
                }
                string prefix = excluded.EndsWith(".") ? excluded : (excluded + ".");
                if (StringUtil.ri(prefix, key))
                {
                  key = null;
                  break;
                }
              }
              if (key != null)
              {
                included.Add(key);
              }
            }

            // ColumnOrdinals keeps each kept column's position in the row, because exclusions
            // leave gaps between the indexes.
            this.ColumnNames = new string[included.Ym()];
            this.ColumnOrdinals = new int[included.Ym()];

            for (int i = 0; i < included.Ym(); i++)
            {
              this.ColumnNames[i] = this.ColumnAliases.ContainsKey(included.ds(i)) ? this.ColumnAliases.Q(included.ds(i)) : included.ds(i);
              this.ColumnOrdinals[i] = (int)((NameValueMap)row.gF()).a(included.ds(i));
            }
          }
          else
          {
            // With no exclusions, every column sits at its own ordinal, and names that have an
            // alias are replaced by it.
            this.ColumnNames = new string[((NameValueMap)row.gF()).P()];
            this.ColumnOrdinals = new int[((NameValueMap)row.gF()).P()];
            PathEnumerator keys = StringUtil.YP((NameValueMap)row.gF());
            while (keys.Zk())
            {
              String key = (String)keys.Zc();
              int ordinal = (int)((NameValueMap)row.gF()).a(key);
              this.ColumnNames[ordinal] = this.ColumnAliases.ContainsKey(key) ? this.ColumnAliases.Q(key) : key;
              this.ColumnOrdinals[ordinal] = ordinal;
            }
          }
        }

        // The type checks below run for every sampled row, including rows after the column list
        // was fixed.
        for (int index = 0; index < this.ColumnNames.Length; index++)
        {
          // A column whose ordinal gives row.ug above 1 is typed as string and recorded in
          // ColumnIndexes.
          if (row.ug(this.ColumnOrdinals[index]) > 1)
          {
            if (!this.ColumnIndexes.ContainsKey(this.ColumnNames[index]))
            {
              this.ColumnIndexes.rZ(this.ColumnNames[index], index);
            }
            ColumnTypes.f(this.ColumnNames[index], "string");
          }
          String value = row.Oq(this.ColumnOrdinals[index], 0);
          bool wasQuoted = false;
          // For columns not yet typed as string, a value wrapped in double quotes is reduced to
          // its inner text and marked as quoted. Checking length > 1 stops a lone quote character
          // from being taken as a pair.
          if (!StringUtil.Jf(value) && !ColumnTypes.h(this.ColumnNames[index]).Equals("string"))
          {
            int length = value.Length;
            if (length > 1 && value[0] == '"' && value[length - 1] == '"')
            {
              value = PathUtil.J(value, 1, length - 1);
              wasQuoted = true;
            }
          }

          String detectedType = ColumnTypes.G(this.ColumnNames[index], value);

          bool isNumeric = detectedType.Equals("integer") ||
            detectedType.Equals("long") ||
            detectedType.Equals("double") ||
            detectedType.Equals("boolean") ||
            detectedType.Equals("decimal");

          // A quoted number or boolean, such as "42" in quotes, was a string in the source, so its
          // column becomes string. Any scheme other than rowscan forces string for every column.
          if (!this.RowScanMode || (wasQuoted && isNumeric))
          {
            ColumnTypes.f(this.ColumnNames[index], "string");
          }
        }
      }
    }

    /// <summary>
    /// Writes nothing when no columns were found, not even the resource column.
    /// </summary>
    private void WriteSchema(ActionContext context)
    {
      if (this.ColumnNames == null)
      {
        return;
      }
      // Sorting is on by default. sorttablecolumnsordinal chooses how StringUtil.rn orders the
      // names.
      if (StringUtil.fG(context.uO("sorttablecolumns"), true))
      {
        bool sortByOrdinal = StringUtil.fG(context.uO("sorttablecolumnsordinal"), false);
        this.ColumnNames = StringUtil.rn(this.ColumnNames, sortByOrdinal);
      }

      // Both maps are read only from the TableBuilder, so JSONROWS schemas skip prefix and key-map
      // handling.
      bool hasPrefixMap = this.Receiver != null && ((TableBuilder)this.Receiver).M().C() > 0;
      bool hasKeyMap = this.Receiver != null && ((TableBuilder)this.Receiver).w().C() > 0;

      context.gN().gF().Clear();
      context.gN().gd().Clear();
      ParamList<string> usedNames = new ParamList<string>();

      // parentPaths gathers every ancestor of each column's xPath. A column whose xPath is itself
      // an ancestor of another column is later typed as string.
      KeyedMap<string, string> parentPaths = new KeyedMap<string, string>();
      QueryStringBuilder pathBuilder = new QueryStringBuilder();

      if (this.Receiver != null)
      {
        for (int i = 0; i < this.ColumnNames.Length; ++i)
        {
          string path;
          if (this.RepeatElementNames.P() > 0 && StringUtil.fd(this.Receiver.rZ().Q(this.ColumnNames[i]), "").EndsWith("[nameElement]"))
          {
            string rawPath = this.Receiver.rZ().Q(this.ColumnNames[i]);
            // 13 is the length of "[nameElement]", so the marker is cut off before the path is
            // formatted.
            path = this.FormatXPath(rawPath.Substring(0, rawPath.Length - 13));
          }
          else
          {
            path = this.FormatXPath(this.Receiver.rZ().Q(this.ColumnNames[i]));
          }
          pathBuilder.h(0);
          // A path like "/a" has no ancestor and is skipped. For "/a/b/c", lastSlash is 4, and the
          // loop records "", "/a" and "/a/b".
          int lastSlash = path.LastIndexOf('/');
          if (lastSlash == 0)
          {
            continue;
          }
          for (int position = 0; position <= lastSlash; position++)
          {
            char ch = path[position];
            if (ch == '/')
            {
              parentPaths.rZ(pathBuilder.ToString(), "");
            }
            pathBuilder.gE(ch);
          }
        }
      }

      // The schema rows are written in the order of the sorted ColumnNames. Lookups use the raw
      // name, while the ColumnName written out may be changed.
      for (int i = 0; i < this.ColumnNames.Length; ++i)
      {
        context.gN().gc(true);
        context.gN().gp("*");

        String columnName = StringUtil.aD(this.ColumnNames[i], " ", "_");
        columnName = StringUtil.aD(columnName, "*", PathDelimiter + "");

        context.HF("@isschema", "true");
        context.HF("TableName", context.uO("TableName"));
        context.HF("Required", "false");
        context.HF("IsReadOnly", "false");
        context.HF("Description", "This is a generated column, no description is available.");

        bool isKey = false;
        string xPath = null;
        if (this.Receiver != null)
        {
          
          // The text up to and including the last prefix delimiter is looked up. For "a:b:name"
          // with ":", prefixEnd is 4, and a mapped "a:b:" is swapped for its mapped value.
          if (hasPrefixMap)
          {
            int prefixEnd = columnName.LastIndexOf(this.ColumnPrefixDelimiter) + 1;
            String prefix = PathUtil.J(columnName, 0, prefixEnd);
            if (((TableBuilder)this.Receiver).M().ContainsKey(prefix))
            {
              prefix = ((TableBuilder)this.Receiver).M().Q(prefix);
              columnName = prefix + PathUtil.B(columnName, prefixEnd);
            }
          }
          if (RepeatElementNames.P() > 0 && StringUtil.fd(this.Receiver.rZ().Q(this.ColumnNames[i]), "").EndsWith("[nameElement]"))
          {
            string rawPath = this.Receiver.rZ().Q(this.ColumnNames[i]);
            xPath = this.FormatXPath(rawPath.Substring(0, rawPath.Length - 13));
            context.HF("other:pushElementName", "true");
          }
          else
          {
            xPath = this.FormatXPath(this.Receiver.rZ().Q(this.ColumnNames[i]));
          }
          // Names in the builder's key list are marked as keys. Names in the key map are marked
          // too, and are also renamed to the mapped name.
          if (((TableBuilder)this.Receiver).i().Contains(this.ColumnNames[i]))
          {
            context.HF("IsKey", "true");
            isKey = true;
          }
          else if (hasKeyMap && ((TableBuilder)this.Receiver).w().ContainsKey(this.ColumnNames[i]))
          {
            columnName = ((TableBuilder)this.Receiver).w().Q(this.ColumnNames[i]);
            context.HF("IsKey", "true");
            isKey = true;
          }
          else
          {
            context.HF("IsKey", "false");
          }
          // Reference columns point to ParentTableName's key when a parent is set. Otherwise the
          // table name is the column name with KeyColumnName cut from its end, so "orders_id" with
          // "_id" gives [orders].[_id].
          if (((TableBuilder)this.Receiver).R().Contains(this.ColumnNames[i]))
          {
            if (!StringUtil.Jf(this.ParentTableName))
            {
              context.HF("References", this.FormatReference(this.ParentTableName, this.KeyColumnName));
            }
            else
            {
              context.HF("References", this.FormatReference(this.ColumnNames[i].Substring(0, this.ColumnNames[i].Length - this.KeyColumnName.Length), this.KeyColumnName));
            }
            isKey = true;
          }
        }
        else if (this.Fallback != null)
        {
          // For JSONROWS, the xPath is the column name as it stands.
          xPath = this.ColumnNames[i];
        }

        bool hasParentPath = this.Receiver != null && parentPaths.ContainsKey(xPath);

        context.HF("other:xPath", xPath);
        if (this.Receiver != null && ((TableBuilder)this.Receiver).Q())
        {
          if (columnName.IndexOf("~bs~") >= 0)
          {
            columnName = StringUtil.aD(columnName, "~bs~", PathDelimiter + "");
          }
          if (columnName.IndexOf("~fs~") >= 0)
          {
            columnName = StringUtil.aD(columnName, "~fs~", PathDelimiter + "");
          }
        }
        columnName = StringUtil.M(usedNames, columnName, true);
        context.HF("ColumnName", columnName);

        // Keys, references and ancestor paths are always typed as string. Currency is reported as
        // decimal.
        string dataType = (isKey || hasParentPath) ? "string" : this.ColumnTypes.h(this.ColumnNames[i]);

        String sizeProperty = "NumericPrecision";

        // The size property depends on the type: decimal, boolean, date and datetime get none,
        // string gets ColumnSize, and any other type gets NumericPrecision. The value comes from
        // ColumnTypes.l.
        if (dataType.Equals("currency"))
        {
          dataType = "decimal";
        }
        if (dataType.Equals("decimal"))
        {
          sizeProperty = null;
        }

        context.HF("DataTypeName", dataType);

        if (dataType.Equals("string"))
        {
          sizeProperty = "ColumnSize";
        }
        else if (dataType.Equals("boolean") || dataType.Equals("date") || dataType.Equals("datetime"))
        {
          sizeProperty = null;
        }

        if (sizeProperty != null)
        {
          context.HF(sizeProperty, this.ColumnTypes.l(this.ColumnNames[i]) + "");
        }

        context.gH();
      }

      // When includeresourcecolumns is on, a read-only _ResourceURI column is added after all the
      // data columns.
      if (StringUtil.fG(context.uO("includeresourcecolumns"), false))
      {
        context.gN().gc(true);
        context.gN().gp("*");
        context.HF("@isschema", "true");
        context.HF("ColumnName", JsonTableColumnsParser.ResourceUriColumnName);
        context.HF("TableName", context.uO("TableName"));
        context.HF("Required", "false");
        context.HF("IsReadOnly", "true");
        context.HF("Description", "The URI of the XML Resource.");
        context.gH();
      }

      return;
    }

    /// <summary>
    /// For example, ("orders", "_id") gives "[orders].[_id]".
    /// </summary>
    private String FormatReference(string tableName, string columnName)
    {
      String reference = "[" + tableName + "].[" + columnName + "]";
      return reference;
    }

    /// <summary>
    /// A path with no "." is returned unchanged when the builder's Q() is false. Otherwise each
    /// segment is rebuilt after a "/", and segments containing ".", "~bs~" or "~fs~" are wrapped in
    /// brackets. For example, the segments "a" and "b.c" give "/a/[b.c]".
    /// </summary>
    private String FormatXPath(string path)
    {
      if (path.IndexOf('.') < 0 && this.Receiver != null && !((TableBuilder)this.Receiver).Q())
      {
        return path;
      }
      QueryStringBuilder builder = new QueryStringBuilder();
      String[] segments = StringUtil.aV(path, true, "/");
      for (int j = 0; j < segments.Length; j++)
      {
        builder.gE("/");
        bool needsBrackets = false;
        if (this.Receiver != null && ((TableBuilder)this.Receiver).Q())
        {
          if (segments[j].IndexOf("~bs~") >= 0)
          {
            segments[j] = StringUtil.aD(segments[j], "~bs~", "\\");
            needsBrackets = true;
          }
          if (segments[j].IndexOf("~fs~") >= 0)
          {
            segments[j] = StringUtil.aD(segments[j], "~fs~", "/");
            needsBrackets = true;
          }
        }
        if (segments[j].IndexOf('.') >= 0)
        {
          needsBrackets = true;
        }
        if (needsBrackets)
        {
          builder.gE("[").gE(segments[j]).gE("]");
        }
        else
        {
          builder.gE(segments[j]);
        }
      }
      return builder.ToString();
    }

    public static String ResourceUriColumnName = "_ResourceURI";
  }
}
