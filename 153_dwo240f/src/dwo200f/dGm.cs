/*
 * Detects the tables and columns of JSON data and browses cloud folders for CSV files. dGm reads
 * its inputs and configures a row parser: jp for JSONROWS, or dGG for other formats. It then runs
 * Xy, which delivers rows to aj and aX; both feed ProcessRow, which infers a type for each column.
 * WriteColumns then pushes one schema item per column. dGW runs a dGl parser over the same kind of
 * data and collects repeat-element paths as table names. dGN keeps a message catalog for numbered
 * errors, and dGi tracks a current folder path over a dlc storage object with a back-navigation
 * history.
 */
using System;

using MelmeTro;

namespace dwo200f {
  /// <summary>
  /// Parser that detects the columns of JSON tables.
  /// </summary>
  internal class dGm : dGk, RSBOperation, dB, dx {

    /// <summary>
    /// Numeric codes that Exec assigns after upper-casing the DataModel and JSONFormat inputs; any
    /// other input text throws an RSBException.
    /// </summary>
    private const int DataModelDocument = 0;
    private const int DataModelFlattenedDocuments = 1;
    private const int DataModelRelational = 2;
    private const int FormatJson = 0;
    private const int FormatJsonRows = 1;
    private const int FormatLdJson = 2;

    /// <summary>
    /// Set from TypeDetectionScheme; when false, ProcessRow passes every scanned column to
    /// columnTypes.A with "string".
    /// </summary>
    internal bool rowScan = true;
    internal char pathDelimiter = '.';
    /// <summary>
    /// Number of rows ProcessRow scans before it calls A() instead; 0 or less means every row is
    /// scanned.
    /// </summary>
    internal int rowScanDepth = 0;
    /// <summary>
    /// Exclusion patterns, stored relative to their repeat element, with '*' turned into '%';
    /// filled in Exec and read only in ProcessRow.
    /// </summary>
    internal pjk<string> excludedPaths = new pjk<string>();
    internal int dataModel = 0;
    internal int jsonFormat = 0;
    /// <summary>
    /// Column name emitted by WriteColumns when includeresourcecolumns is true.
    /// </summary>
    public static string Y = "_ResourceURI";
    internal string parentTableName = "";
    internal string keyColumnName = "";
    internal string prefixDelimiter = ":";
    internal qyj elementNamePaths = new qyj();
    internal Hj columnTypes = new Hj(Ha.r());
    /// <summary>
    /// Parallel to columnIndexes: columnNames[i] is the reported name and columnIndexes[i] is the
    /// position of its value in the output item's key index.
    /// </summary>
    internal string[] columnNames = null;
    internal int[] columnIndexes = null;
    /// <summary>
    /// Maps a column name to the first column slot where a row held more than one value.
    /// </summary>
    internal qpy<string, int> arrayColumns = new qpy<string, int>();
    internal int rowCount = 0;
    /// <summary>
    /// Keyed by the lower-cased resource URI, with the original spelling as the value; ProcessRow
    /// uses it to restore the casing of matching column keys.
    /// </summary>
    internal qpy<string, string> resourceUris = new qpy<string, string>();

    
    public string Info() {
      String result = "";
      return result; 
    }

    public void Exec(RSBContext context) {
      // The scan scheme decides rowScan; DataModel and JSONFormat are upper-cased so they match
      // case-insensitively before being mapped to the constants.
      string t = Hv.om(context.GetInput("TypeDetectionScheme"), "rowscan");

      this.rowScan = Hv.of(t, "rowscan");
      string u = Hv.om(context.GetInput("DataModel"), "DOCUMENT").ToUpper();

      if (u.Equals("DOCUMENT")) {
        this.dataModel = DataModelDocument;
      } else if (u.Equals("FLATTENEDDOCUMENTS")) {
        this.dataModel = DataModelFlattenedDocuments;
      } else if (u.Equals("RELATIONAL")) {
        this.dataModel = DataModelRelational;
      } else {
        throw new RSBException("JSONStreamTableColumnsParser", "Invalid DataModel specified: " + u);
      }

      string v = Hv.om(context.GetInput("JSONFormat"), "JSON").ToUpper();
      if (v.Equals("JSON")) {
        jsonFormat = FormatJson;
      } else if (v.Equals("JSONROWS")) {
        jsonFormat = FormatJsonRows;
      } else if (v.Equals("LDJSON")) {
        jsonFormat = FormatLdJson;
      } else { 
        throw new RSBException("JSONStreamTableColumnsParser", "Invalid JSONFormat specified: " + v);
      }

      qyj errorCustomizations = new qyj();
      if (!Hv.xz(context.GetInput("resultcodexpath"))) {
        errorCustomizations.q(context.GetInput("resultcodexpath"), "resultcodexpath");
      }
      if (!Hv.xz(context.GetInput("resultsuccesscode"))) {
        errorCustomizations.q(context.GetInput("resultsuccesscode"), "resultsuccesscode");
      }
      if (!Hv.xz(context.GetInput("errormsgxpath"))) {
        errorCustomizations.q(context.GetInput("errormsgxpath"), "errormsgxpath");
      }

      this.rowScanDepth = Hv.oH(context.GetInput("RowScanDepth"), 100);
      // Only the first character of the pathdelimiter input is kept, so a value like "::" acts as
      // ':'.
      this.pathDelimiter = Hv.om(context.GetInput("pathdelimiter"), ".")[0];
      this.parentTableName = context.GetInput("parenttablename");
      this.keyColumnName = Hv.om(context.GetInput("keycolumnname"), "_id");
      this.prefixDelimiter = Hv.om(context.GetInput("columnprefixdelimiter"), ":");

      // JSONROWS is handled by a jp parser stored in e; every other format uses a dGG stored in K.
      // WriteColumns and ToXPath check which one is set to decide how paths are produced.
      if (jsonFormat == FormatJsonRows) {
        jp jgc = new jp(context);
        e = jgc;
        jgc.x(this);
        jgc.G(errorCustomizations);
        jgc.b(context.GetInput("columnspath"));
        jgc.T(context.GetInput("columnnamepath"));
        jgc.r(context.GetInput("rowvaluepath"));
        jgc.p(context.GetInput("rowspath"));
        jgc.E(Hv.om(context.GetInput("qualifycolumns"), "none"));
        jgc.J();
      } else {

        dGG js = new dGG(context);
        K = js;
        K.N(this);
        K.D(false);
        K.s(this.pathDelimiter);
        K.U(Hv.om(context.GetInput("qualifycolumns"), "none"));
        js.q(false);
        js.v(u);
        js.c(Hv.ol(context.GetInput("pushkeycolumn"), true));
        js.x(this.keyColumnName);
        js.E(Hv.om(context.GetInput("prefixcolumns"), "NONE"));
        js.D(this.prefixDelimiter);
        js.L(this.parentTableName);
        js.Y(Hv.om(context.GetInput("parenttablepath"), ""));
        js.f(Hv.oH(context.GetInput("FlattenArrays"), 0));
        js.p(Hv.ol(context.GetInput("FlattenObjects"), true));
        js.i(Hv.om(context.GetInput("tableidentificationoptions"), ""));
        js.J(Hv.om(context.GetInput("roottablename"), "json"));
        ((dN)js).Y(Hv.om(context.GetInput("acceptcontenttype"), ""));
        if (jsonFormat == FormatLdJson) {
          K.J("LDJSON");
        }

        pjk<string> columnPaths = new pjk<string>();
        for (int i = 0; i < context.GetInputItem().GetAttrCount("repeatelement"); i++) {
          columnPaths.Add(context.GetInput("repeatelement", i));

          // With pushrepeatelementname on, a repeat element ending in dN.T records the segment
          // before its last '/' piece as the element name for that path.
          if (Hv.ol(context.GetInput("pushrepeatelementname"), false) && Hv.om(context.GetInput("repeatelement", i), "").EndsWith(dN.T)) {
            string path = dN.b(context.GetInput("repeatelement", i));
            string[] split = Hv.Dl(path, '/');
            elementNamePaths.q(path, split[split.Length - 2]);
          }
        }

        for (int i = 0; i < context.GetInputItem().GetAttrCount("subrepeatelement"); i++) {
          columnPaths.Add(context.GetInput("subrepeatelement", i));
        }

        // The name map is passed to the parser only when at least one entry was recorded.
        if (elementNamePaths.E() > 0) {
          K.q(elementNamePaths);
        }

        pjk<string> excludes = new pjk<string>();
        this.excludedPaths = new pjk<string>();
        for (int i = 0; i < context.GetInputItem().GetAttrCount("excludecolumnpaths"); i++) {
          string path = dN.b(context.GetInput("excludecolumnpaths", i));
          string exclude = path;

          // The prefix list is built once, on the first excluded path: all repeat elements, or
          // dN.b("/") when there are none, followed by all sub-repeat elements.
          if (excludes.dP() == 0) {
            for (int i1 = 0; i1 < context.GetInputItem().GetAttrCount("repeatelement"); i1++) {
              excludes.Add(dN.b(context.GetInput("repeatelement", i1)));
            }
            if (excludes.dP() == 0) {
              excludes.Add(dN.b("/"));
            }

            for (int i1 = 0; i1 < context.GetInputItem().GetAttrCount("subrepeatelement"); i1++) {
              excludes.Add(dN.b(context.GetInput("subrepeatelement", i1)));
            }
          }

          // Only the first prefix that starts the path is used. An exact match leaves nothing to
          // exclude; otherwise the prefix and one separator character are cut off, so
          // "/json/items/meta" under prefix "/json/items" becomes "meta".
          using (qyH<string> prefixes = excludes.b()) {
            while (prefixes.MoveNext()) {
              string prefix = prefixes.Current;
              if (path.StartsWith(prefix)) {
                if (path.Length == prefix.Length) {
                  exclude = null;
                }
                else {
                  exclude = path.Substring(prefix.Length + 1);
                }
                break;
              }
            }
          }

          // The relative path is converted with ja.O, gets a trailing '.' when it ends in dN.T,
          // and has '*' replaced by '%' before it is stored.
          if (!Hv.xz(exclude)) {
            string excludePath = ja.O(exclude, pathDelimiter);
            if (excludePath.EndsWith(dN.T)) {
              excludePath += ".";
            }
            excludePath = Hv.iF(excludePath, "*", "%");

            this.excludedPaths.Add(excludePath);
          }
        }

        K.aM(columnPaths);
      }

      // Parsing runs here, and rows reach aj, aX and an through it. An exception captured in X
      // during the run is rethrown afterwards, so no schema is written for a failed parse.
      Xy(context, context.GetInput("uri", 0));

      if (X != null) {
        throw X;
      }

      // In JSONROWS mode, when no row produced columns but resource URIs were seen, each recorded
      // original URI becomes a string column, in the order resourceUris.x() yields them.
      if (jsonFormat == FormatJsonRows && columnNames == null && resourceUris.c() > 0) {
        columnNames = new string[resourceUris.c()];
        int index = 0;
        qoZ uris = resourceUris.x();
        while (uris.Pn()) {
          string c = resourceUris.D((string)uris.Py());
          columnNames[index] = c;
          columnTypes.T(c, "string");
          index++;
        }
      }

      WriteColumns(context);
    }

    public void aj(RSBContext context) {
      ProcessRow(context);
    }

    public void an(RSBContext context) {
      // Resource URIs are stored lower-cased as the key, so later lookups by column key find them
      // regardless of case.
      string resourceUri = context.GetOutputItem().GetAttr(jp.akd);
      if (!Hv.xz(resourceUri)) {
        resourceUris.b(resourceUri.ToLower(), resourceUri);
      }
    }

    public void aX(RSBContext context) {
        ProcessRow(context);
    }

    /// <summary>
    /// Counts every row, including those past the scan depth. With a depth of 100, row 101 and
    /// every later row call A() instead of being typed.
    /// </summary>
    private void ProcessRow(RSBContext context) {
      this.rowCount++;
      if (this.rowScanDepth > 0 && this.rowCount > this.rowScanDepth) {
        A();
      }
      else {
        RSBItem outputItem = context.GetOutputItem();

        // The column list is rebuilt only when none exists yet or the current row has more keys
        // than the list, so columns first seen in later rows are still picked up.
        if (this.columnNames == null || this.columnNames.Length < ((qyj)(object)outputItem.GetKeyIndex()).E()) {
          if (excludedPaths.dP() > 0) {
            pjk<string> columns = new pjk<string>();
            qoZ keys = Hv.aT((qyj)(object)outputItem.GetKeyIndex());
            while (keys.Pn()) {
              string path = (string)keys.Py();

              // Any path containing parentTableName followed by keyColumnName escapes every
              // exclude pattern.
              bool parent = path.IndexOf(parentTableName + keyColumnName) >= 0;

              string newpath = path;
              using (qyH<string> excludes = excludedPaths.b()) {
                while (excludes.MoveNext()) {
                  string exclude = excludes.Current;
                  if (parent) {
                    break;
                  }
                  else if (Hv.of(exclude, path)) {
                    newpath = null;
                    break;
                  }
                  else {
                        string dot = exclude.EndsWith(".") ? exclude : exclude + ".";
                    if (Hv.Am(dot, path)) {
                          newpath = null;
                          break;
                    }
                  }
                }
              }
              if (newpath != null) {
                columns.Add(newpath);
              }
            }
            // Surviving columns keep their own key-index positions in columnIndexes, so after
            // filtering the name order and value positions can differ.
            this.columnNames = new string[columns.dP()];
            this.columnIndexes = new int[columns.dP()];
            for (int i = 0; i < columns.dP(); i++) {
              this.columnNames[i] = resourceUris.ContainsKey(columns.XM(i)) ? resourceUris.D(columns.XM(i)) : columns.XM(i);
              this.columnIndexes[i] = (int)((qyj)(object)outputItem.GetKeyIndex()).b(columns.XM(i));
            }
          }
          else {
            // Without excludes, every key is kept and its slot equals its key-index position.
            this.columnNames = new string[((qyj)(object)outputItem.GetKeyIndex()).E()];
            this.columnIndexes = new int[((qyj)(object)outputItem.GetKeyIndex()).E()];
            qoZ keys = Hv.aT((qyj)(object)outputItem.GetKeyIndex());
            while (keys.Pn()) {
              string key = (string)keys.Py();
              int index = (int)((qyj)(object)outputItem.GetKeyIndex()).b(key);
              this.columnNames[index] = resourceUris.ContainsKey(key) ? resourceUris.D(key) : key;
              this.columnIndexes[index] = index;
            }
          }
        }

        for (int index = 0; index < this.columnNames.Length; ++index) {
          // A column with more than one value in any row is recorded as an array column and handed
          // to columnTypes.A with "string".
          if (outputItem.GetAttrCount(this.columnIndexes[index]) > 1) {
            if (!this.arrayColumns.ContainsKey(this.columnNames[index])) {
              this.arrayColumns.b(this.columnNames[index], index);
            }
            this.columnTypes.A(this.columnNames[index], "string");
          }

          string colVal = outputItem.GetAttr(this.columnIndexes[index], 0);
          bool quoted = false;
          // Surrounding double quotes are stripped only from non-empty values of columns not
          // already typed "string"; the value "\"42\"" becomes 42 and is flagged as quoted.
          if (!Hv.xz(colVal) && !this.columnTypes.p(this.columnNames[index]).Equals("string")) {
            int cv = colVal.Length;
            if (cv > 1 && colVal[0] == '"' && colVal[cv - 1] == '"') {
              colVal = colVal.Substring(1, cv - 2);
              quoted = true;
            }
          }

          // columnTypes.T receives the column name and the unquoted value and returns the type it
          // now holds for that column.
          string type = this.columnTypes.T(this.columnNames[index], colVal);
          bool nonstring = type.Equals("integer") || type.Equals("long") || type.Equals("double") || type.Equals("boolean");

          // The column is handed to columnTypes.A with "string" when row scanning is off, or when
          // a quoted value was typed integer, long, double or boolean, so "42" in quotes does not
          // make the column numeric.
          if (!(this.rowScan && (!quoted || !nonstring))) {
            this.columnTypes.A(this.columnNames[index], "string");
          }
        }
      }
    }
    
    // Write generated columns for the current table.
    private void WriteColumns(RSBContext context) {
      // If no row was scanned and Exec found no resource URIs, columnNames is still null and no
      // schema items are pushed.
      if (this.columnNames == null) {
        return;
      }

      // Sorting is on unless sorttablecolumns says otherwise; the sorttablecolumnsordinal flag is
      // passed to Hv.DW.
      if (Hv.ol(context.GetInput("sorttablecolumns"), true)) {
        bool sortColumnsIgnoreCase = Hv.ol(context.GetInput("sorttablecolumnsordinal"), false);
        this.columnNames = Hv.DW(this.columnNames, sortColumnsIgnoreCase);
      }

      // Both flags are true only when a dGG parser exists and its corresponding map is non-empty.
      bool prefixcolumns = K != null && ((dGG)(object)K).A().c() > 0;
      bool pushresources = K != null && ((dGG)(object)K).i().c() > 0;

      // The key index and values left by the last scanned row are cleared, so schema items start
      // from an empty output item.
      context.GetOutputItem().GetKeyIndex().Clear();
      context.GetOutputItem().GetValues().Clear();
      for (int i = 0; i < this.columnNames.Length; i++) {
        context.GetOutputItem().UseVectorItem(true);
        context.GetOutputItem().ClearAttrs("*");
        // Spaces become '_' and '*' becomes the path delimiter in the reported name, but lookups
        // below still use the original columnNames entry.
        string value = Hv.iF(this.columnNames[i], " ", "_");
        value = Hv.iF(value, "*", "" + pathDelimiter);
        context.SetOutput("@isschema", "true");
        context.SetOutput("TableName", context.GetInput("TableName"));
        context.SetOutput("Required", "false");
        context.SetOutput("IsReadOnly", "false");
        context.SetOutput("Description", "This is a generated column, no description is available.");

        bool pushedColumn = false;
        string path = null;
        if (K != null) {
          if (prefixcolumns) {
            // The text up to and including the last prefixDelimiter is looked up and, if mapped,
            // replaced. With ':' as the delimiter, "ns:name" looks up "ns:"; a name with no ':'
            // looks up "".
            int index = value.LastIndexOf(prefixDelimiter) + 1;
            string p = value.Substring(0, index);
            if (((dGG)(object)K).A().ContainsKey(p)) {
              p = ((dGG)(object)K).A().D(p);
              value = p + value.Substring(index);
            }
          }

          // A parser path ending in "[nameElement]" loses that suffix before it is turned into an
          // XPath, and the column is flagged to push the element name.
          if (this.elementNamePaths.E() > 0 && Hv.om(K.g().D(this.columnNames[i]), "").EndsWith("[nameElement]")) {
            string wholePath = K.g().D(this.columnNames[i]);
            string key = wholePath.Substring(0, wholePath.Length - "[nameElement]".Length);
            path = ToXPath(key);
            context.SetOutput("other:pushElementName", "true");
          }
          else {
            path = ToXPath(K.g().D(this.columnNames[i]));
          }

          // Columns in dGG's p() set are keys. Otherwise a column found in the pushed-resource map
          // takes the mapped name and is also a key.
          if (((dGG)(object)K).p().Contains(this.columnNames[i])) {
            context.SetOutput("IsKey", "true");
            pushedColumn = true;
          }
          else {
            if (pushresources && ((dGG)(object)K).i().ContainsKey(this.columnNames[i])) {
              value = ((dGG)(object)K).i().D(this.columnNames[i]);
              context.SetOutput("IsKey", "true");
              pushedColumn = true;
            }
            else {
              context.SetOutput("IsKey", "false");
            }
          }

          // Columns in dGG's r() set reference the parent table's key. Without a parent table
          // name, the table is the column name minus the key column suffix: "orders_id" with "_id"
          // gives "[orders].[_id]".
          if (((dGG)(object)K).r().Contains(this.columnNames[i])) {
            if (!Hv.xz(this.parentTableName)) {
              context.SetOutput("References", FormatReference(this.parentTableName, this.keyColumnName));
            } 
            else {
              context.SetOutput("References", FormatReference(this.columnNames[i].Substring(0, this.columnNames[i].Length - this.keyColumnName.Length), this.keyColumnName));
            }
            pushedColumn = true;
          }
        }
        else if (e != null) {
          // With the JSONROWS parser, the column name itself is reported as its path.
          path = this.columnNames[i];
        }

        context.SetOutput("other:xPath", path);

        // When dGG.E() is true, the "~bs~" and "~fs~" markers in the reported name become the path
        // delimiter, whereas ToXPath restores them to "\" and "/".
        if (K != null && ((dGG)(object)K).E()) {
          if (value.IndexOf("~bs~") >= 0) {
            value = Hv.iF(value, "~bs~", "" + pathDelimiter);
          }
          if (value.IndexOf("~fs~") >= 0) {
            value = Hv.iF(value, "~fs~", "" + pathDelimiter);
          }
        }

        context.SetOutput("ColumnName", value);

        // Key and reference columns are always reported as strings, whatever type was inferred for
        // them.
        string type = (pushedColumn ? "string" : this.columnTypes.p(this.columnNames[i]));
        // NumericPrecision is the size attribute by default. Strings use ColumnSize, and decimal
        // (currency included), boolean, date and datetime get no size; the size comes from
        // columnTypes.v.
        string pti = "NumericPrecision";
        if (type.Equals("currency")) {
          type = "decimal";
        }
        if (type.Equals("decimal")) {
          pti = null;
        }
        context.SetOutput("DataTypeName", type);
        if (type.Equals("string")) {
          pti = "ColumnSize";
        } else if (type.Equals("boolean") || type.Equals("date") || type.Equals("datetime")) {
          pti = null;
        }
        
        if (pti != null) {
          context.SetOutput(pti, "" + this.columnTypes.v(this.columnNames[i]));
        }
        
        context.PushItem();
      }

      // The optional resource column is pushed after all detected columns and is the only one
      // marked read-only.
      if (Hv.ol(context.GetInput("includeresourcecolumns"), false)) {
        context.GetOutputItem().UseVectorItem(true);
        context.GetOutputItem().ClearAttrs("*");
        context.SetOutput("@isschema", "true");
        context.SetOutput("ColumnName", Y);
        context.SetOutput("TableName", context.GetInput("TableName"));
        context.SetOutput("Required", "false");
        context.SetOutput("IsReadOnly", "true");
        context.SetOutput("Description", "The URI of the XML Resource.");
        context.PushItem();
      
      }
    }
    
    private string FormatReference(string table, string column) {
      string result = "[" + table + "].[" + column + "]";
      return result;
    }

    /// <summary>
    /// Paths without '.' are returned unchanged when a dGG parser with E() false is set; with no
    /// dGG parser the path is always rebuilt.
    /// </summary>
    private string ToXPath(string xp) {
      if (xp.IndexOf('.') < 0 && K != null && !((dGG)(object)K).E())
        return xp;

      qyl hd = new qyl();
      string[] ddb = Hv.FV(xp, true, "/");
      // Each piece from Hv.FV is prefixed with "/", and a piece containing '.' or a restored
      // escape is wrapped in brackets, so a piece "b.c" becomes "/[b.c]".
      for (int i = 0; i < ddb.Length; ++i) {
        hd.CZ("/");
        bool escape = false;
        if (K != null && ((dGG)(object)K).E()) {
          if (ddb[i].IndexOf("~bs~") >= 0) {
            ddb[i] = Hv.iF(ddb[i], "~bs~", "\\");
            escape = true;
          }
          if (ddb[i].IndexOf("~fs~") >= 0) {
            ddb[i] = Hv.iF(ddb[i], "~fs~", "/");
            escape = true;
          }
        }
        if (ddb[i].IndexOf('.') >= 0) {
          escape = true;
        }
        if (escape) {
          hd.CZ("[").CZ(ddb[i]).CZ("]");
        }
        else {
          hd.CZ(ddb[i]);
        }
      }
      return hd.ToString();
    }
  }

  
  /// <summary>
  /// Describes the table structure of a JSON document. Each table's columns are parsed from the document.
  /// </summary>
  internal class dGW : dGk, RSBOperation, dB {

    private const int DataModelDocument = 0;
    private const int DataModelFlattenedDocuments = 1;
    private const int DataModelRelational = 2;

    /// <summary>
    /// Same row limit as in dGm: once rowCount passes it, aj calls A() and records no more tables.
    /// </summary>
    internal int rowScanDepth = 0;
    internal int dataModel = 0;
    /// <summary>
    /// Repeat-element paths found so far, in discovery order; each becomes one output item.
    /// </summary>
    internal pjk<string> tables = new pjk<string>();
    internal int rowCount = 0;

    public string Info() {
      String result = "";
      return result; 
    }



    public void Exec(RSBContext context) {
      this.rowScanDepth = Hv.oH(context.GetInput("RowScanDepth"), 100);

      string u = Hv.om(context.GetInput("DataModel"), "DOCUMENT").ToUpper();
      if (u.Equals("DOCUMENT")) {
        this.dataModel = DataModelDocument;
      } else if (u.Equals("FLATTENEDDOCUMENTS")) {
        this.dataModel = DataModelFlattenedDocuments;
      } else if (u.Equals("RELATIONAL")) {
        this.dataModel = DataModelRelational;
      } else {
        throw new RSBException("JSONStreamTablesParser", "Invalid DataModel specified: " + u);
      }

      // A dGl parser is created and configured with the table identification options and the
      // jsonformat input, which defaults to JSON.
      K = new dGl(context);
      K.N(this);
      ((dGl)(object)K).v(Hv.om(context.GetInput("tableidentificationoptions"), ""));
      K.J(Hv.om(context.GetInput("jsonformat"), "JSON"));

      qyj errorCustomizations = new qyj();
      if (!Hv.xz(context.GetInput("resultcodexpath"))) {
        errorCustomizations.q(context.GetInput("resultcodexpath"), "resultcodexpath");
      }
      if (!Hv.xz(context.GetInput("resultsuccesscode"))) {
        errorCustomizations.q(context.GetInput("resultsuccesscode"), "resultsuccesscode");
      }
      if (!Hv.xz(context.GetInput("errormsgxpath"))) {
        errorCustomizations.q(context.GetInput("errormsgxpath"), "errormsgxpath");
      }
      K.b("");

      Xy(context, context.GetInput("uri", 0));

      if (X != null) {
        throw X;
      }

      // When no table was found, "/json" is reported as the single table.
      if (this.tables.dP() == 0) {
        this.tables.Add("/json");
      }
      for (int i = 0; i < this.tables.dP(); ++i) {
        RSBItem outputItem = context.GetOutputItem();
        outputItem.ClearAttrs("*");
        outputItem.SetAttr("repeatelement", this.tables.XM(i));

        context.PushItem();
      }
    }

    public void aj(RSBContext context) {
      this.rowCount++;
      if (this.rowScanDepth > 0 && this.rowCount > this.rowScanDepth) {
        A();
      }
      else {
        // Paths already recorded are skipped, so each table is pushed once.
        if (!this.tables.Contains(context.GetOutputItem().GetAttr("repeatelement"))) {
          // In the document model only top-level tables are kept. A path that starts with an
          // already known table followed by "/" is treated as its child.
          if (this.dataModel == DataModelDocument) { // document
            if (this.tables.dP() == 0) {
              this.tables.Add(context.GetOutputItem().GetAttr("repeatelement"));
            }
            else {
              // Only top level tables
              string[] keys = this.tables.E(typeof(string));
              // isChild stays true only when no recorded table followed by "/" starts the new
              // path. With "/json/a" recorded, "/json/a/b" is skipped and "/json/c" is added.
              bool isChild = true;
              foreach (string key in keys) {
                if (context.GetOutputItem().GetAttr("repeatelement").StartsWith(key + "/")) {
                  isChild = false;
                  break;
                }
              }
              if (isChild) {
                this.tables.Add(context.GetOutputItem().GetAttr("repeatelement"));
              }
            }
          } else {
            // The flattened and relational models keep nested paths as separate tables.
            this.tables.Add(context.GetOutputItem().GetAttr("repeatelement"));
          }
          // Past 100000 tables, A() is called and the operation fails with an error asking the
          // user to check the path and DataModel.
          if (this.tables.dP() > 100000) {
            A();
            throw new RSBException("JsonTables", "Too many tables have been identified.  Please ensure your path and DataModel are set correctly based on the file structure.");
          }
        }
      }
    }
  }
  

  /// <summary>
  /// Has only a parameterless constructor and a private static map from string to Type.
  /// </summary>
  internal class dGE {
    public dGE() {
    }
    private static qpy<string, Type> types = new qpy<string, Type>();
  }


  
  /// <summary>
  /// Manages error messages thrown by the JSON parsing infrastructure to include
  /// a message number.
  /// </summary>
  internal class dGN : d {
    /// <summary>
    /// Maps a message text to a replacement; every entry added in the constructor maps to "".
    /// </summary>
    private qpy<string, string> messages = null;

    /// <summary>
    /// Builds a numbered RSBException through Hc.N, passing the shared instance M as the message
    /// source.
    /// </summary>
    public static RSBException O(string arg1, string arg2, params Object[] args) {
      RSBException e = Hc.N(M, arg1, arg2, args);
      return e;
    }
    protected internal dGN() {
      this.messages = new qpy<string, string>();
      this.messages.b("Column '{0}' is required.", "");
      this.messages.b("Operator '{0}' not supported.", "");
      this.messages.b("The IncludeFile property supports glob patterns. For example, if you want to specify the .csv file, you need to set the property as '*.csv' to avoid errors in future versions.", "");
    }

    /// <summary>
    /// A value is replaced only when the placeholder equals Hc.t and the catalog holds a non-empty
    /// entry for it. Since the constructor stores only "", those three texts come back unchanged.
    /// </summary>
    public string l(string placeholder, string value) {
      string result = value;
      if (placeholder.Equals(Hc.t)) {
        string placeholderValue = this.messages.D(value);
        if (!Hv.xz(placeholderValue)) {
          result = placeholderValue;
        }
      }

      return result;
    }

    public static dGN M = new dGN();
  }


  /// <summary>
  /// Browses folders in cloud storage and lists the CSV files they hold.
  /// </summary>
  internal class dGi : dGt {

    private static Type selfType = typeof(dGi);

    /// <summary>
    /// Created lazily in Initialize from basePath and properties; every navigation call goes
    /// through it.
    /// </summary>
    private dlc storage;
    protected internal string rootDirectory;
    protected internal string basePath;
    protected internal RSBItem properties;
    /// <summary>
    /// Folder path relative to rootDirectory, which may use '/' or '\' as separator; Initialize
    /// resets it to "".
    /// </summary>
    protected internal string currentPath;
    /// <summary>
    /// Set by KK and by the parameterless FM; only KK calls Initialize, so after FM() the storage
    /// is rebuilt on the next KK.
    /// </summary>
    protected internal bool needsInit;

    /// <summary>
    /// Stack of previous currentPath values that Fe restores from.
    /// </summary>
    internal qWZ history;
    protected internal RSBContext context;

    public dGi() {
    }

    /// <summary>
    /// A null storage from dlB.W raises numbered error 300. Transfer-only events and redirects are
    /// switched on, and the root directory is read from the storage.
    /// </summary>
    private void Initialize() {
      if (this.needsInit) {
        this.storage = dlB.W(this.basePath, this.properties);
        if (this.storage == null) {
          throw dGN.O("300", "Unable to initialize ECloudStorage.");
        }
        this.storage.FR("AllowTransferEventOnly=true");
        this.storage.FR("FollowRedirects=1");
        this.currentPath = "";
        this.history = new qWZ();
        this.needsInit = false;
        this.rootDirectory = this.storage.FZ();
      }
    }

    /// <summary>
    /// Entering fails for an empty name or when the last segment of currentPath contains '.'.
    /// Otherwise the old path is saved, the name is joined with '/' ("data" plus "sales" gives
    /// "data/sales") and D enters it; on failure Fe goes back.
    /// </summary>
    public bool FM(string file) {
      if (Hv.xz(file)) {
        return false;
      }

      int index = A();
      if (index != -1 && qyo.D(this.currentPath, index).Contains(".")) {
        return false;
      }

      this.history.b(this.currentPath);
      if (!this.currentPath.EndsWith("/") && !this.currentPath.EndsWith("\\")) {
        this.currentPath += "/";
      }
      this.currentPath += file;

      bool result = D();
      if (!result) {
        Fe();
      }
      return result;
    }

    protected internal virtual bool D() {
      // currentPath is split at its last separator: the part up to and including it is appended to
      // rootDirectory, and the part after it is the folder name. Any exception from the storage
      // turns into false.
      string dir = qyo.b(this.currentPath, 0, A() + 1);
      string folderName = qyo.D(this.currentPath, A() + 1);
      try {
        this.storage.FI(this.rootDirectory + dir);
        this.storage.FF(folderName);
        return true;
      }
      catch (Exception) {
        return false;
      }
    }

    /// <summary>
    /// If currentPath contains any '\', the position of the last '\' is used even when a '/' comes
    /// after it; otherwise the last '/'; -1 when there is neither.
    /// </summary>
    protected internal int A() {
      return (this.currentPath.LastIndexOf("\\") == -1) ? this.currentPath.LastIndexOf("/") : this.currentPath.LastIndexOf("\\");
    }

    /// <summary>
    /// The previous path is restored only when history.U() is false, and D re-enters whatever path
    /// is then current.
    /// </summary>
    public virtual void Fe() {
      if (!this.history.U()) {
        this.currentPath = (string)this.history.v();
      }
      D();
    }

    /// <summary>
    /// Stores the base path, properties and context, then initializes immediately.
    /// </summary>
    public virtual void KK(RSBContext context, bool isWriting, string path, RSBItem props) {
      this.basePath = path;
      this.properties = props;
      this.needsInit = true;

      this.context = context;

      Initialize();
    }

    public virtual void FM() {
      this.storage.Fg();
      this.needsInit = true;
    }

    public virtual void FV() {
      ListFiles(true);
    }

    private void ListFiles(bool setCurrentDir) {
      // Listing needs all storage events, so transfer-only mode is off during the scan and turned
      // back on at the end. The directory and file name are saved so they can be restored
      // afterwards.
      this.storage.FR("AllowTransferEventOnly=false");
      string dir = this.storage.FZ();
      string fileName = this.storage.FR();
      this.storage.Il(this.currentPath);

      this.storage.FI(this.storage.FZ() + "/" + this.currentPath);
      this.storage.FF("");
      this.storage.FH(false);
      bool onlyCsv = true;

      // Every entry ending in ".csv", in any casing, is passed to storage.Il; any other entry only
      // clears onlyCsv.
      for (int i = 0; i < this.storage.FS(); i++) {
        string file = this.storage.Fw(i);
        // only allow csv
        if (file.ToLower().EndsWith(".csv")) {
          this.storage.Il(file);
        }
        else if (onlyCsv) {
          onlyCsv = false;
        }
      }

      // Only FV asks for restoring. The saved directory and file are set back, and when every
      // entry was CSV the current path, ending in '/', is passed to storage.FZ.
      if (setCurrentDir) {
        this.storage.FI(dir);
        this.storage.FF(fileName);
        if (onlyCsv) {
          string p = this.currentPath;
          if (!p.EndsWith("/")) { 
            p += "/";
          }
          this.storage.FZ(p);
        }
      }
      // Make sure only transfer events are on after listing
      this.storage.FR("AllowTransferEventOnly=true");
    }

    /// <summary>
    /// Same listing as FV, but it leaves the storage directory at the listed folder.
    /// </summary>
    public virtual void FC() {
      ListFiles(false);
    }

    public virtual void FV(string file) {
    }

    public virtual void FC(string file) {
    }

    /// <summary>
    /// Joins basePath and currentPath without doubling the separator: the first character of
    /// currentPath is skipped when basePath already ends in '/' or '\'.
    /// </summary>
    public string Ft() {
      return this.basePath + ((this.basePath.EndsWith("/") || this.basePath.EndsWith("\\")) ? qyo.D(this.currentPath, 1) : qyo.D(this.currentPath, 0));
    }
  }

}
