/*
 * Infers table schemas from streamed JSON. GLC sets up a reader, either gwj for JSONROWS or y for
 * every other format, and passes itself to it. It calls Q, and once Q returns it reads the column
 * arrays, the case map and the type state that PN, Pg and Pt fill, then writes one schema row per
 * column into settings. GLa follows the same ll-then-Q order but gathers distinct repeatelement
 * paths as tables. The file also holds a volatile stop flag, string parsers that throw buq on bad
 * input, and a singleton DbProviderFactory.
 */
using System;

namespace djo220Y
{
  internal class GLC : GLj, IEL, bMb, bMI
  {
    /// <summary>
    /// Built in the constructor and fed every scanned value per column name; WriteColumns later
    /// asks it for each column's type (Q) and size (n).
    /// </summary>
    internal bPM typeInference;
    /// <summary>
    /// When false, ScanRow forces every column to string at the end of each value check.
    /// </summary>
    internal bool rowScanDetection = true;
    internal char pathDelimiter = '.';
    /// <summary>
    /// Rows past this count make ScanRow call F instead of scanning; zero or less means no limit.
    /// ll sets it from RowScanDepth, default 100.
    /// </summary>
    internal int rowScanDepth = 0;
    /// <summary>
    /// Built in ll from excludecolumnpaths; ScanRow drops any row name that one of these matches,
    /// except the parent key column.
    /// </summary>
    internal Ikr<string> excludedColumnPatterns = new Ikr<string>();
    /// <summary>
    /// 0 DOCUMENT, 1 FLATTENEDDOCUMENTS, 2 RELATIONAL; only 2 leads ll to write generated key
    /// columns.
    /// </summary>
    internal int dataModel = 0;
    /// <summary>
    /// 0 JSON, 1 JSONROWS (handled by gwj and the names collected in Pt), 2 LDJSON (passed to y as
    /// "LDJSON").
    /// </summary>
    internal int jsonFormat = 0;
    internal string parentTableName = "";
    internal string keyColumnName = "";
    internal string columnPrefixDelimiter = ":";
    internal LOs repeatElementNames = new LOs();
    /// <summary>
    /// Parallel arrays: columnNames[i] is the reported name and columnIndexes[i] is that column's
    /// position in the row's values. Both stay null until a row is scanned, except for JSONROWS,
    /// where ll fills only columnNames from columnNameCases.
    /// </summary>
    internal string[] columnNames = null;
    internal int[] columnIndexes = null;
    /// <summary>
    /// Maps each column name seen with more than one value to its index in columnNames; only the
    /// first sighting is recorded.
    /// </summary>
    internal OhL<string, int> arrayColumns = new OhL<string, int>();
    internal int rowCount = 0;
    /// <summary>
    /// Keyed by lower-cased name and holding the spelling Pt saw; ScanRow swaps a row name for the
    /// stored spelling when the name equals a key.
    /// </summary>
    internal OhL<string, string> columnNameCases = new OhL<string, string>();

    public GLC()
    {
      bPj options = bPj.S();
      options.H = true;
      this.typeInference = new bPM(options);
    }

    /// <summary>
    /// Always returns an empty string.
    /// </summary>
    public string lr()
    {
      string result = "";
      return result;
    }

    public void ll(OWx settings)
    {
      string typeDetection = bsM.Py(settings.Ca("TypeDetectionScheme"), "rowscan");
      // rowScanDetection comes from comparing TypeDetectionScheme (default "rowscan") with
      // "rowscan" through Pv.
      this.rowScanDetection = bsM.Pv(typeDetection,"rowscan");

      // Upper-casing makes DataModel case-insensitive; any other value throws buq before a reader
      // is created. JSONFormat below is checked the same way.
      string model = bsM.Py(settings.Ca("DataModel"), "DOCUMENT").ToUpper();
      if (model.Equals("DOCUMENT"))
      {
        this.dataModel = 0;
      } else if(model.Equals("FLATTENEDDOCUMENTS"))
      {
        this.dataModel = 1;
      } else if (model.Equals("RELATIONAL"))
      {
        this.dataModel = 2;
      } else
        {
        throw new buq("JSONStreamTableColumnsParser", "Invalid DataModel specified: "+ model);
      }

      string format = bsM.Py(settings.Ca("JSONFormat"), "JSON").ToUpper();
      if (format.Equals("JSON"))
      {
        this.jsonFormat = 0;
      } else if(format.Equals("JSONROWS"))
      {
        this.jsonFormat = 1;
      } else if (format.Equals("LDJSON"))
      {
        this.jsonFormat = 2;
      } else
        {
        throw new buq("JSONStreamTableColumnsParser", "Invalid JSONFormat specified: "+ format);
      }

      LOs resultPaths = new LOs();
      if (!bsM.pK(settings.Ca("resultcodexpath")))
      {
        resultPaths.A(settings.Ca("resultcodexpath"), "resultcodexpath");
      }
      if (!bsM.pK(settings.Ca("resultsuccesscode")))
      {
        resultPaths.A(settings.Ca("resultsuccesscode"), "resultsuccesscode");
      }
      if (!bsM.pK(settings.Ca("")))
      {
        resultPaths.A(settings.Ca(""), "errormsgxpath");
      }

      // Only the first character of pathdelimiter is kept, so "::" yields ':'.
      this.rowScanDepth = bsM.PQ(settings.Ca("RowScanDepth"), 100);
      this.pathDelimiter = bsM.Py(settings.Ca("pathdelimiter"), ".")[0];
      this.parentTableName = settings.Ca("parenttablename");
      this.keyColumnName = bsM.Py(settings.Ca("keycolumnname"), "_id");
      this.columnPrefixDelimiter = bsM.Py(settings.Ca("columnprefixdelimiter"), ":");

      // Set only inside the repeatelement loop; later decides whether a generated key column is
      // written for RELATIONAL output.
      bool hasRepeatElements = false;
      // JSONROWS gets a bMF reader in gwj, configured with column, name, value and row paths;
      // every other format gets a GLk reader in y.
      if (this.jsonFormat == 1)
      {
        this.gwj = new bMF(settings);
        this.gwj.E(this);
        this.gwj.Y(resultPaths);
        this.gwj.o(settings.Ca("columnspath"));
        this.gwj.j(settings.Ca("columnnamepath"));
        this.gwj.D(settings.Ca("rowvaluepath"));
        this.gwj.L(settings.Ca("rowspath"));
        this.gwj.G(bsM.Py(settings.Ca("qualifycolumns"), "none"));
        this.gwj.c(bsM.PQ(settings.Ca("dropprefixcount"), 0));
        this.gwj.Q(bsM.PQ(settings.Ca("flattenrowlimit"), 0));
        this.gwj.X();
      }
      else
      {
        this.y = new GLk(settings);
        this.y.X(this);
        this.y.T(false);
        this.y.Q(this.pathDelimiter);
        this.y.o(bsM.Py(settings.Ca("qualifycolumns"), "none"));

        this.y.V(bsM.PQ(settings.Ca("dropprefixcount"), 0));
        this.y.w(bsM.PQ(settings.Ca("flattenrowlimit"), 0));
        this.y.G(bsM.Pr(settings.Ca("pushrowsfornullrepeat"), true));

        ((GLk) this.y).u(false);
        ((GLk) this.y).m(model);
        ((GLk) this.y).E(bsM.Pr(settings.Ca("pushkeycolumn"), true));
        ((GLk) this.y).h(this.keyColumnName);
        ((GLk) this.y).V(bsM.Py(settings.Ca("prefixcolumns"), "NONE"));
        ((GLk) this.y).S(this.columnPrefixDelimiter);
        ((GLk) this.y).L(this.parentTableName);
        ((GLk) this.y).T(bsM.Py(settings.Ca("parenttablepath"), ""));
        ((GLk) this.y).G(bsM.PQ(settings.Ca("FlattenArrays"), 0));
        ((GLk) this.y).b(bsM.Pr(settings.Ca("FlattenObjects"), true));
        ((GLk) this.y).u(bsM.Py(settings.Ca("tableidentificationoptions"), ""));
        ((GLk) this.y).R(bsM.Py(settings.Ca("roottablename"), "json"));
        ((bMs)(GLk) this.y).o(bsM.Py(settings.Ca("acceptcontenttype"), ""));
        // LDJSON differs from JSON here only by this j call.
        if (this.jsonFormat == 2)
        {
          this.y.j("LDJSON");
        }

        // repeatPaths holds repeatelement entries and then subrepeatelement entries, and is handed
        // to y.PZ after the exclusions are built.
        Ikr<string> repeatPaths = new Ikr<string>();
        for (int i = 0; i < settings.Ur().CU("repeatelement"); i++)
        {
          hasRepeatElements = true;
          repeatPaths.Add(settings.PB("repeatelement", i));
          // With pushrepeatelementname on, a repeat element ending in bMs.dtw records, under its
          // bMs.S form, the next-to-last entry of the array Mr returns for that path and '/'.
          if (bsM.Pr(settings.Ca("pushrepeatelementname"), false) && bsM.Py(settings.PB("repeatelement", i), "").EndsWith(bMs.dtw))
          {
            string repeatPath = bMs.S(settings.PB("repeatelement", i));
            string[] segments = bsM.Mr(repeatPath,'/');
            this.repeatElementNames.A(repeatPath,segments[segments.Length - 2]);
          }
        }
        for (int i = 0; i < settings.Ur().CU("subrepeatelement"); i++)
        {
          repeatPaths.Add(settings.PB("subrepeatelement", i));
        }

        if (this.repeatElementNames.Q() > 0)
        {
          this.y.k(this.repeatElementNames);
        }

        Ikr<string> rootPaths = new Ikr<string>();
        this.excludedColumnPatterns = new Ikr<string>();
        for (int i = 0; i < settings.Ur().CU("excludecolumnpaths"); i++)
        {
          string excludePath = bMs.S(settings.PB("excludecolumnpaths", i));
          string relativePath = excludePath;

          // rootPaths is filled once, on the first exclude path. It takes the repeat elements, or
          // bMs.S("/") when there are none, followed by the subrepeat elements.
          if (rootPaths.KI() == 0)
          {
            for (int j = 0; j < settings.Ur().CU("repeatelement"); j++)
            {
              rootPaths.Add(bMs.S(settings.PB("repeatelement", j)));
            }

            if (rootPaths.KI() == 0)
            {
              rootPaths.Add(bMs.S("/"));
            }

            for (int j = 0; j < settings.Ur().CU("subrepeatelement"); j++)
            {
              rootPaths.Add(bMs.S(settings.PB("subrepeatelement", j)));
            }
          }

          using (LOh<string> roots = rootPaths.L())
          {
            while (roots.MoveNext())
            {
              string root = roots.Current;
              // The first root that prefixes the exclude path wins, so repeat elements are tried
              // before subrepeat ones. An exact match sets relativePath to null; otherwise the
              // tail starting at root.Length + 1 is kept, e.g. from index 5 for root "/a/b" and
              // "/a/b/c". With no match the full path stays.
              if (excludePath.StartsWith(root))
              {
                if (excludePath.Length == root.Length)
                {
                  relativePath = null;
                }
                else
                {
                  relativePath = LOn.V(excludePath, root.Length+1);
                }
                break;
              }
            }
          }

          if (!bsM.pK(relativePath))
          {
            string pattern;
            // The relative path is converted by bMZ.S with pathDelimiter, gets a trailing "." when
            // it ends with bMs.dtw, and then goes through EO with "*" and "%" before being stored.
            pattern = bMZ.S(relativePath, this.pathDelimiter);
            if (pattern.EndsWith(bMs.dtw))
            {
              pattern = pattern + ".";
            }
            pattern = bsM.EO(pattern, "*","%");

            this.excludedColumnPatterns.Add(pattern);
          }
        }

        this.y.PZ(repeatPaths);
      }

      // Q is given the settings and the first uri entry; an exception left in gwk is thrown before
      // any schema row is written.
      this.Q(settings, settings.PB("uri", 0));

      if (this.gwk != null)
      {
        throw this.gwk;
      }

      // For JSONROWS, when no columns were set, the names Pt collected become the columns in the
      // key order of c(), each registered with typeInference.p as "string".
      if (this.jsonFormat == 1 && this.columnNames == null)
      {
        if(this.columnNameCases.G()>0)
        {
          columnNames = new string[this.columnNameCases.G()];
          var index=0;
          var keys=this.columnNameCases.c();
          while (keys.Zd())
          {
            var key =  (string)keys.ZW();
            var name = this.columnNameCases.i(key);
            this.columnNames[index] = name;
            this.typeInference.p(name, "string");
            index++;
          }
        }
      }
      bool pushKeyColumn = bsM.Pr(settings.Ca("pushkeycolumn"), true);
      // Applies only to RELATIONAL, non-JSONROWS output with no columns set and pushkeycolumn on
      // (default true). A string key column keyColumnName is written when repeat elements exist,
      // and parentTableName + keyColumnName when a parent table is named, e.g. "orders" + "_id"
      // gives "orders_id".
      if (this.jsonFormat != 1 && this.dataModel == 2 && this.columnNames == null && pushKeyColumn)
      {
        if (hasRepeatElements)
        {
          settings.Pq("@isschema", "true");
          settings.Pq("TableName", settings.Ca("TableName"));
          settings.Pq("Required", "false");
          settings.Pq("IsReadOnly", "false");
          settings.Pq("Description","This is a generated column, no description is available.");
          settings.Pq("IsKey","true");
          settings.Pq("ColumnName", this.keyColumnName);
          settings.Pq("DataTypeName","string");
          settings.UP();
        }

        if (!bsM.pK(this.parentTableName))
        {
          settings.Pq("@isschema", "true");
          settings.Pq("TableName", settings.Ca("TableName"));
          settings.Pq("Required", "false");
          settings.Pq("IsReadOnly", "false");
          settings.Pq("Description","This is a generated column, no description is available.");
          settings.Pq("IsKey","true");
          settings.Pq("ColumnName", this.parentTableName + this.keyColumnName);
          settings.Pq("DataTypeName","string");
          settings.UP();
        }
      }

      // Writes nothing when columnNames is still null.
      this.WriteColumns(settings);
    }

    public void PN(OWx row)
    {
      this.ScanRow(row);
    }

    /// <summary>
    /// Stores the name read through bMF.dvk under its lower-cased form; names for which pK holds
    /// are skipped.
    /// </summary>
    public void Pt(OWx row)
    {
      string columnName = row.UJ().CC(bMF.dvk);
      if (!bsM.pK(columnName))
      {
        this.columnNameCases.HZ(columnName.ToLower(),columnName);
      }
    }

    public void Pg(OWx row)
    {
      this.ScanRow(row);
    }

    /// <summary>
    /// Handles one row: past the depth limit it only calls F. Otherwise it rebuilds the column
    /// arrays when needed and runs each column's first value through type inference.
    /// </summary>
    private void ScanRow(OWx row)
    {
      this.rowCount++;
      if (this.rowScanDepth > 0 && this.rowCount > this.rowScanDepth)
      {
        this.F();
      }
      else
      {
        LbI values = row.UJ();
        // The arrays are rebuilt when no row has set them or when this row has more names than
        // they hold, so a wider row replaces the column set. Narrower rows reuse the existing
        // arrays and their indexes.
        if (this.columnNames == null || this.columnNames.Length < ((LOs)values.Uq()).Q())
        {
          // With exclusions, the kept names are packed together and columnIndexes points back to
          // each one's row position. Without exclusions both arrays are indexed by the name's row
          // position, so columnIndexes[i] equals i.
          if(excludedColumnPatterns.KI()>0)
          {
            Ikr<string> includedNames = new Ikr<string>();
            LOM names = bsM.Fh((LOs)values.Uq());
            while (names.Zd())
            {
              string name = (string) names.ZW();
              // The parent key column name is never excluded; that name is compared through LOn.n.
              bool isParentKey = LOn.n(name, this.parentTableName + this.keyColumnName);
              using (LOh<string> patterns = excludedColumnPatterns.L())
              {
                while (patterns.MoveNext())
                {
                  string pattern = patterns.Current;

                  if (isParentKey)
                  {
                    break;
                  } else if (bsM.Pv(pattern, name))
                  {
                    name = null;
                    break;
                  }

                  // Each pattern is tested twice: directly with Pv, then with Iv after a "." is
                  // appended (if it isn't already there). A hit on either drops the name.
                  string prefixPattern;
                  if (pattern.EndsWith("."))
                  {
                    prefixPattern = pattern;
                  }else {
                    prefixPattern = pattern+".";
                  }

                  if (bsM.iv(prefixPattern, name))
                  {
                    name = null;
                    break;
                  }
                }
              }

              if (name != null)
              {
                includedNames.Add(name);
              }
            }

            columnNames = new string[includedNames.KI()];
            columnIndexes = new int[includedNames.KI()];

            for (int i = 0; i < includedNames.KI(); i++)
            {
              columnNames[i] = columnNameCases.ContainsKey(includedNames.sr(i)) ? columnNameCases.i(includedNames.sr(i)) : includedNames.sr(i);
              columnIndexes[i] = (int) ((LOs) values.Uq()).w(includedNames.sr(i));
            }
          }else{
            columnNames = new string[((LOs) values.Uq()).Q()];
            columnIndexes = new int[((LOs) values.Uq()).Q()];

            LOM names = bsM.Fh((LOs)values.Uq());
            while (names.Zd())
            {
              var name = (string) names.ZW();
              var index = (int) ((LOs) values.Uq()).w(name);
              columnNames[index] = columnNameCases.ContainsKey(name) ? columnNameCases.i(name) : name;

              columnIndexes[index] = index;
            }
          }


        }

        for (int i = 0; i < columnNames.Length; i++)
        {
          // A column with more than one value is recorded in arrayColumns and passed to
          // typeInference.F with "string".
          if (values.CU(columnIndexes[i])>1)
          {
            if (!arrayColumns.ContainsKey(columnNames[i]))
            {
              arrayColumns.HZ(columnNames[i], i);
            }

            typeInference.F(columnNames[i], "string");
          }

          // Only the column's first value (index 0) takes part in type inference.
          string value = values.ax(columnIndexes[i], 0);
          bool quoted = false;

          // Quotes are checked only when the column is not already typed "string". A value such as
          // "\"42\"" (length 4, quote at each end) is cut with LOn.c and marked quoted.
          if (!bsM.pK(value) && !typeInference.Q(columnNames[i]).Equals("string"))
          {
            int length = value.Length;
            if (length > 1 && value[0] == '"' && value[length - 1] == '"')
            {
              value = LOn.c(value, 1, length - 1);
              quoted = true;
            }
          }

          string detectedType = typeInference.p(columnNames[i], value);
          bool isNativeType = detectedType.Equals("integer") || detectedType.Equals("long") || detectedType.Equals("double") || detectedType.Equals("boolean") || detectedType.Equals("decimal");

          // The column is forced to string when row scan detection is off, or when a quoted value
          // was still detected as integer, long, double, boolean or decimal. For example, "\"42\""
          // detected as integer becomes string, while a bare 42 keeps the detected type.
          if (!(this.rowScanDetection && (!quoted || !isNativeType)))
          {
            typeInference.F(columnNames[i], "string");
          }
        }
      }
    }

    /// <summary>
    /// Writes one schema row per columnNames entry into settings. A first pass over the xPaths
    /// collects ancestor paths, so that columns sitting on such a path are typed string.
    /// </summary>
    private void WriteColumns(OWx settings)
    {
      if (columnNames != null)
      {
        // Sorting is on by default, and sorttablecolumnsordinal is the second argument to iP. Only
        // columnNames is reassigned here.
        if (bsM.Pr(settings.Ca("sorttablecolumns"), true))
        {
          var byOrdinal = bsM.Pr(settings.Ca("sorttablecolumnsordinal"), false);
          this.columnNames = bsM.iP(this.columnNames, byOrdinal);
        }

        bool hasPrefixMap;
        if (this.y == null || ((GLk) this.y).w().G() <= 0)
        {
          hasPrefixMap = false;
        }
        else
        {
          hasPrefixMap = true;
        }

        bool hasKeyMap;
        if (this.y == null || ((GLk) this.y).n().G() <= 0)
        {
          hasKeyMap = false;
        }
        else
        {
          hasKeyMap = true;
        }

        // Both collections under settings.UJ() are cleared before any schema row is added.
        settings.UJ().Uq().Clear();
        settings.UJ().Us().Clear();
        Ikr<string> usedNames = new Ikr<string>();
        OhL<string, string> parentPaths = new OhL<string, string>();

        LLE builder = new LLE();
        if (this.y != null)
        {
          for (int column = 0; column < this.columnNames.Length; column++)
          {
            string xPath;
            // A path ending in "[nameElement]" (13 characters) has that suffix cut off before
            // ToXPath; this happens only when repeat element names were recorded.
            if (this.repeatElementNames.Q() > 0 && bsM.Py(((GLk) this.y).HZ().i(this.columnNames[column]), "").EndsWith("[nameElement]"))
            {
              string path = ((GLk) this.y).HZ().i(this.columnNames[column]);
              xPath = this.ToXPath(LOn.c(path, 0, path.Length - 13));
            }
            else
            {
              xPath = this.ToXPath(((GLk) this.y).HZ().i(this.columnNames[column]));
            }

            builder.n(0);
            int lastSlash;
            lastSlash = xPath.LastIndexOf('/');
            // A path whose last '/' is at index 0, such as "/id", has no ancestor and is skipped.
            // For "/a/b/c" the loop visits indexes 0 to 4 and adds the builder's text as a key at
            // each '/' before appending that character.
            if (lastSlash == 0)
            {
              continue;
            }

            for (int i = 0; i <= lastSlash; i++)
            {
              char ch = xPath[i];
              if (ch == '/')
              {
                parentPaths.HZ(builder.ToString(), "");
              }

              builder.UB(ch);
            }
          }
        }

        for (int column = 0; column < this.columnNames.Length; column++)
        {
          settings.UJ().UW(true);
          settings.UJ().Uf("*");

          string columnName;
          // EO is applied with (" ", "_") and then ("*", pathDelimiter) to form the reported name.
          columnName = bsM.EO(this.columnNames[column], " ", "_");
          columnName = bsM.EO(columnName, "*", "" + this.pathDelimiter);

          settings.Pq("@isschema", "true");
          settings.Pq("TableName", settings.Ca("TableName"));
          settings.Pq("Required", "false");
          settings.Pq("IsReadOnly", "false");
          settings.Pq("Description","This is a generated column, no description is available.");

          bool isKeyOrReference = false;
          string xPath = null;
          if (this.y != null)
          {
            // With a prefix map, the name up to and including the last columnPrefixDelimiter is
            // looked up and replaced, e.g. prefixEnd is 3 for "ns:id" with ":". With no delimiter
            // in the name, prefixEnd is 0.
            if (hasPrefixMap)
            {
              int prefixEnd = columnName.LastIndexOf(this.columnPrefixDelimiter)+1;
              string prefix = LOn.c(columnName,0, prefixEnd);
              if (((GLk) this.y).w().ContainsKey(prefix))
              {
                prefix = ((GLk) this.y).w().i(prefix);
                columnName = prefix + LOn.V(columnName, prefixEnd);
              }
            }

            if (this.repeatElementNames.Q() > 0 && bsM.Py(((GLk) this.y).HZ().i(this.columnNames[column]), "").EndsWith("[nameElement]"))
            {
              string path = ((GLk) this.y).HZ().i(this.columnNames[column]);
              xPath = this.ToXPath(LOn.c(path, 0, path.Length - 13));
              settings.Pq("other:pushElementName", "true");
            }
            else
            {
              xPath = this.ToXPath(((GLk) this.y).HZ().i(this.columnNames[column]));
            }

            // A column in L() is a key; one found in the n() map is a key renamed to the mapped
            // value. Every other column gets IsKey "false".
            if (((GLk) this.y).L().Contains(this.columnNames[column]))
            {
              settings.Pq("IsKey", "true");
              isKeyOrReference = true;
            }
            else if(hasKeyMap && ((GLk) this.y).n().ContainsKey(this.columnNames[column]))
            {
              columnName = ((GLk) this.y).n().i(this.columnNames[column]);
              settings.Pq("IsKey", "true");
              isKeyOrReference = true;
            }
            else
            {
              settings.Pq("IsKey", "false");
            }

            // Columns in V() get a References value. Without a parent table, the target table is
            // the column name minus keyColumnName's length, e.g. "orders_id" with "_id" gives
            // "[orders].[_id]".
            if (((GLk) this.y).V().Contains(this.columnNames[column]))
            {
              if (!bsM.pK(this.parentTableName))
              {
                settings.Pq("References", FormatReference(this.parentTableName, this.keyColumnName));
              }
              else
              {
                settings.Pq("References", FormatReference(this.columnNames[column].Substring(0,this.columnNames[column].Length-this.keyColumnName.Length), this.keyColumnName));
              }

              isKeyOrReference = true;
            }
          }
          else if(gwj!=null)
          {
            // JSONROWS columns use their own name as the xPath.
            xPath = this.columnNames[column];
          }

          // Parent-path columns, like key and reference columns, are typed string at the
          // DataTypeName step whatever inference found.
          bool isParentPath = this.y != null && parentPaths.ContainsKey(xPath);
          settings.Pq("other:xPath", xPath);
          // When X() is true, "~bs~" and "~fs~" in the name become the path delimiter, while
          // ToXPath turns them into "\" and "/" in the xPath.
          if (this.y != null && ((GLk) this.y).X())
          {
            if (columnName.IndexOf("~bs~") >= 0)
            {
              columnName = bsM.EO(columnName,"~bs~",""+this.pathDelimiter);
            }

            if (columnName.IndexOf("~fs~") >= 0)
            {
              columnName= bsM.EO(columnName,"~fs~",""+this.pathDelimiter);
            }
          }
          // usedNames spans every column of this call, so V sees each name already emitted.
          columnName = bsM.V(usedNames, columnName, true);

          settings.Pq("ColumnName", columnName);
          string dataType = isKeyOrReference || isParentPath ? "string" : this.typeInference.Q(this.columnNames[column]);
          string sizeProperty = "NumericPrecision";
          // Currency is reported as decimal. Decimal, boolean, date and datetime get no size;
          // string gets ColumnSize; everything else gets NumericPrecision, valued from
          // typeInference.n.
          if (dataType.Equals("currency"))
          {
            dataType = "decimal";
          }

          if (dataType.Equals("decimal"))
          {
            sizeProperty = null;
          }

          settings.Pq("DataTypeName", dataType);
          if (dataType.Equals("string"))
          {
            sizeProperty="ColumnSize";
          } else if(dataType.Equals("boolean") || dataType.Equals("date") || dataType.Equals("datetime"))
          {
            sizeProperty = null;
          }

          if (sizeProperty != null)
          {
            settings.Pq(sizeProperty,""+this.typeInference.n(this.columnNames[column]));
          }

          settings.UP();
        }

        // includeresourcecolumns (default false) appends a read-only column named by f.
        if (bsM.Pr(settings.Ca("includeresourcecolumns"), false))
        {
          settings.UJ().UW(true);
          settings.UJ().Uf("*");
          settings.Pq("@isschema", "true");
          settings.Pq("ColumnName", GLC.f);
          settings.Pq("TableName", settings.Ca("TableName"));
          settings.Pq("Required", "false");
          settings.Pq("IsReadOnly", "true");
          settings.Pq("Description","The URI of the XML Resource.");
          settings.UP();
        }
      }
    }

    private string FormatReference(string table, string column)
    {
      // E.g. ("orders", "_id") gives "[orders].[_id]".
      string reference= "["+table+"].["+column+"]";
      return reference;
    }

    private string ToXPath(string path)
    {
      string result;
      // Without a '.' and with X() false, the path is returned unchanged. Otherwise each segment
      // from ER gets a "/" in front and is bracketed when it contains '.' or held a replaced
      // token; if ER yields "a" and "b.c", the result is "/a/[b.c]".
      if (path.IndexOf('.') < 0 && this.y != null && !((GLk)this.y).X())
      {
        result = path;
      }
      else
      {
        LLE builder = new LLE();
        string[] segments = bsM.ER(path,true, "/");
        for (int i = 0; i < segments.Length; i++)
        {
          builder.UB("/");
          bool needsBrackets = false;
          if (this.y != null && ((GLk) this.y).X())
          {
            if (segments[i].IndexOf("~bs~") >= 0)
            {
              segments[i] = bsM.EO(segments[i],"~bs~","\\");
              needsBrackets = true;
            }
            if (segments[i].IndexOf("~fs~") >= 0)
            {
              segments[i] = bsM.EO(segments[i],"~fs~","/");
              needsBrackets = true;
            }
          }


          if (segments[i].IndexOf('.') >= 0)
          {
            needsBrackets = true;
          }

          if (needsBrackets)
          {
            builder.UB("[").UB(segments[i]).UB("]");
          }else{
            builder.UB(segments[i]);
          }
        }

        result = builder.ToString();
      }
      return result;
    }
    /// <summary>
    /// Read by WriteColumns as the resource column's name.
    /// </summary>
    public static string f = "_ResourceURI";
  }

  /// <summary>
  /// Collects table paths: PN gathers each row's repeatelement value into tablePaths, and ll then
  /// writes one settings row per path.
  /// </summary>
  internal class GLa : GLj, IEL, bMb
  {
    public string lr()
    {
      string result = "";
      return result;
    }

    /// <summary>
    /// Validates DataModel as GLC does, but reports errors as "JSONStreamTablesParser". The
    /// jsonformat setting (default "JSON") goes straight to the GLx reader.
    /// </summary>
    public void ll(OWx settings)
    {
      this.rowScanDepth = bsM.PQ(settings.Ca("RowScanDepth"), 100);
      string model = bsM.Py(settings.Ca("DataModel"), "DOCUMENT").ToUpper();
      if (model.Equals("DOCUMENT"))
      {
        this.dataModel = 0;
      } else if(model.Equals("FLATTENEDDOCUMENTS"))
      {
        this.dataModel = 1;
      } else if (model.Equals("RELATIONAL"))
      {
        this.dataModel = 2;
      } else
        {
        throw new buq("JSONStreamTablesParser", "Invalid DataModel specified: "+ model);
      }

      this.y = new GLx(settings);
      this.y.X(this);
      ((GLx) this.y).V(bsM.Py(settings.Ca("tableidentificationoptions"), ""));
      this.y.j(bsM.Py(settings.Ca("jsonformat"), "JSON"));

      LOs resultPaths = new LOs();
      if (!bsM.pK(settings.Ca("resultcodexpath")))
      {
        resultPaths.A(settings.Ca("resultcodexpath"), "resultcodexpath");
      }
      if (!bsM.pK(settings.Ca("resultsuccesscode")))
      {
        resultPaths.A(settings.Ca("resultsuccesscode"), "resultsuccesscode");
      }
      if (!bsM.pK(settings.Ca("")))
      {
        resultPaths.A(settings.Ca(""), "errormsgxpath");
      }


      this.y.Y("");

      // As in GLC, an exception left in gwk after Q is thrown before the tables are written.
      this.Q(settings, settings.PB("uri", 0));

      if (this.gwk != null)
      {
        throw this.gwk;
      }

      // When no table paths were gathered, "/json" becomes the only table.
      if (this.tablePaths.KI() == 0)
      {
        this.tablePaths.Add("/json");
      }

      // Each path becomes one settings row whose "repeatelement" value is that path, in discovery
      // order.
      for (int i = 0; i < this.tablePaths.KI(); i++)
      {
        LbI table = settings.UJ();
        table.Uf("*");
        table.aO("repeatelement", this.tablePaths.sr(i));
        settings.UP();
      }
    }

    public void PN(OWx row)
    {
      this.rowCount++;
      if (this.rowScanDepth > 0 && this.rowCount > this.rowScanDepth)
      {
        this.F();
      }
      else
      {
        // Paths already listed are ignored.
        if (!this.tablePaths.Contains(row.UJ().CC("repeatelement")))
        {
          // In DOCUMENT model, a path under a listed table (a known path plus "/") is not added,
          // so "/json/items/tags" is skipped once "/json/items" is listed. The check only looks
          // upward: a child seen before its parent stays, and the parent is added later as well.
          // The other models add every new path.
          if (this.dataModel == 0)
          {
            if (this.tablePaths.KI() == 0)
            {
              this.tablePaths.Add(row.UJ().CC("repeatelement"));
            }else{
              string[] knownTables = this.tablePaths.V(typeof(string));
              bool isNew = true;
              foreach (string known in knownTables)
              {
                if (row.UJ().CC("repeatelement").StartsWith(known + "/"))
                {
                  isNew = false;
                  break;
                }
              }

              if (isNew)
              {
                this.tablePaths.Add(row.UJ().CC("repeatelement"));
              }
            }
          }
          else
          {
            this.tablePaths.Add(row.UJ().CC("repeatelement"));
          }

          // More than 100000 paths makes PN call F and throw buq.
          if (this.tablePaths.KI() > 100000)
          {
            this.F();
            throw new buq("JsonTables", "Too many tables have been identified.  Please ensure your path and DataModel are set correctly based on the file structure.");
          }
        }
      }
    }

    internal int rowScanDepth = 0;
    internal int dataModel = 0;
    /// <summary>
    /// Discovered table paths in order of first sighting; ll adds "/json" when empty.
    /// </summary>
    internal Ikr<string> tablePaths = new Ikr<string>();
    internal int rowCount = 0;
  }

  /// <summary>
  /// Holds a stop flag: p sets it and k reads it. Being volatile, a set made on one thread is seen
  /// by reads on others, and nothing shown clears it.
  /// </summary>
  internal class GLF
  {
    public bool k()
    {
      bool result = this.stopped;
      return result;
    }

    public void p()
    {
      this.stopped = true;
    }

    private volatile bool stopped = false;
  }

  internal class GLW
  {
    /// <summary>
    /// Null gives 0; the text is trimmed before Int32.Parse. Any failure, such as "4.2" or the
    /// out-of-range "3000000000", is rethrown as buq with "rsb:StrFormat" and the raw value.
    /// </summary>
    public static int D(string value)
    {
      int result;
      if (value == null)
      {
        result = 0;
      }
      else
      {
        try
        {
          result = Int32.Parse(value.Trim());
        }
        catch (Exception)
        {
          throw new buq("rsb:StrFormat", "Error parsing integer value ["+value+"]");
        }
      }

      return result;
    }

    /// <summary>
    /// Same as D over the Int64 range: null gives 0, and any parse failure throws buq with the raw
    /// value.
    /// </summary>
    public static long S(string value)
    {
      long result;
      if (value == null)
      {
        result = 0;
      }
      else
      {
        try
        {
          result = Int64.Parse(value.Trim());
        }
        catch (Exception)
        {
          throw new buq("rsb:StrFormat", "Error parsing long value ["+value+"]");
        }
      }

      return result;
    }

    /// <summary>
    /// After trimming, "1", "yes" and "true" give true and "0", "no" and "false" give false; the
    /// words ignore case through ToLower, so " Yes " is true. Null gives false, and anything else
    /// throws buq with the trimmed text.
    /// </summary>
    public static bool h(string value)
    {
      bool result;
      if (value == null)
      {
        result = false;
      }else{
        string trimmed=value.Trim();
        if (trimmed.Equals("1") || trimmed.ToLower().Equals("yes") || trimmed.ToLower().Equals("true"))
        {
          result = true;
        } else if(trimmed.Equals("0") || trimmed.ToLower().Equals("no") || trimmed.ToLower().Equals("false"))
        {
          result = false;
        } else
          {
          throw new buq("rsb:StrFormat", "Error parsing boolean value ["+trimmed+"]");
        }
      }

      return result;
    }
  }

  /// <summary>
  /// DbProviderFactory exposed through the single instance O; each Create method returns a new
  /// object of its type.
  /// </summary>
  internal class GLZ : System.Data.Common.DbProviderFactory
  {
    public static GLZ O = null;
    /// <summary>
    /// Lock object for the check that creates O in the static constructor.
    /// </summary>
    public static System.Object Y = new object();

    /// <summary>
    /// Private, so code outside GLZ reaches the factory only through O.
    /// </summary>
    private GLZ()
    {
    }

    static GLZ()
    {
      if (O == null)
      {
        lock (Y)
        {
          if (O == null)
          {
            O = new GLZ();
          }
        }
      }
    }

    /// <summary>
    /// Always reports false.
    /// </summary>
    public override System.Boolean CanCreateDataSourceEnumerator
    {
      get
      {
        bool result = false;
        return result;
      }
    }

    public override System.Data.Common.DbCommand CreateCommand()
    {
      System.Data.Common.DbCommand result = new GGE();
      return result;
    }

    public override System.Data.Common.DbCommandBuilder CreateCommandBuilder()
    {
      System.Data.Common.DbCommandBuilder result = new GGb();
      return result;
    }

    public override System.Data.Common.DbConnection CreateConnection()
    {
      System.Data.Common.DbConnection result = new GGI();
      return result;
    }

    public override System.Data.Common.DbDataAdapter CreateDataAdapter()
    {
      System.Data.Common.DbDataAdapter result = new GGL();
      return result;
    }

    public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator()
    {
      System.Data.Common.DbDataSourceEnumerator result = new GGr();
      return result;
    }

    public override System.Data.Common.DbParameter CreateParameter()
    {
      System.Data.Common.DbParameter result = new GGP();
      return result;
    }

    public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder()
    {
      System.Data.Common.DbConnectionStringBuilder result = new GGO();
      return result;
    }
  }
}
