/*
 * Prepares XML provider requests: it reads the connection, query and parameters from an
 * RSBContext, works out a table name and repeat-element XPaths, and turns each column's XPath into
 * paired map attributes on an RSBItem. The request then either runs once through context.Call or
 * starts an RSBIterator that is stored in the context's state store and pushed one page at a time
 * by H. Instance state is shared between calls: y(RSBContext) fills J, dti, dtj and U, and K fills
 * dtk. C reads J, U and dtk, so y and K should run before C. i(Vuf) writes URI and description
 * pairs into the ErrorInfo table held in dtg.
 */
using System;
using MelmeTro;
using System.Data.SqlTypes;

namespace dwo240f {
internal class VLT {
  /// <summary>
  /// Query object read from the context under "query" by y(RSBContext). C passes it to VEE.n and to
  /// a new VEk.
  /// </summary>
  protected internal gZr dti;
  protected internal DJu dtj;
  protected internal MelmeTro.RSBIterator s;
  /// <summary>
  /// URI list built by K. C passes it to VEE.n and to the Vuf operation, so it is null until K has
  /// run.
  /// </summary>
  protected internal gEA<string> dtk;
  /// <summary>
  /// Created on first use by i or C, only when D is set, and reused after that.
  /// </summary>
  protected internal VEk dtl;
  /// <summary>
  /// Must run before C and before any call that uses J or U. C writes row-column mappings into U
  /// and sizes iterators through J. The separator O starts as "," and is replaced here through
  /// LA.LU with the item's "uriseparator" attribute.
  /// </summary>
  protected internal void y(MelmeTro.RSBContext context) {
    dth = context;
    J = (fk) context.GetObject("connection");
    dti = (gZr) context.GetObject("query");
    dtj = (DJu) context.GetObject("parameters");
    U = context.CreateItem();
    LA.bP(context.GetInputItem(), U, false);
    VLC.F(context, U);
    O = LA.LU(U.GetAttr("uriseparator"), O);
  }

  protected internal static void Q(gEA<string> paths, string dataModel) {
    H(paths.t(typeof (string)), dataModel);
  }

  /// <summary>
  /// Rejects nested XPaths, but only for the DOCUMENT data model (dte) and only when there are at
  /// least two paths. Each path is compared with a tracked previous path, and the method throws
  /// when the longer of the two starts with the shorter. For example, "/a/b" followed by "/a/b/c"
  /// throws. Equal-length paths are skipped without being compared.
  /// </summary>
  protected internal static void H(string[] paths, string dataModel) {
    if (!dataModel.ToUpper().Equals(dte) || paths.Length <= 1) return;
    string previous = "";
    for (int index = 0; index < paths.Length; index++) {
      if (index == 0) {
        previous = paths[index];
        continue;
      }
      int previousLength = previous.Length;
      int currentLength = paths[index].Length;
      if (previousLength == currentLength) continue;
      if (previousLength < currentLength) {
        if (paths[index].StartsWith(previous)) {
          throw new MelmeTro.RSBException("XMLProviderOpsCore", "Nested XPaths cannot be specified when using the Document Data Model.");
        }

        continue;
      }

      if (previous.StartsWith(paths[index])) {
        throw new MelmeTro.RSBException("XMLProviderOpsCore", "Nested XPaths cannot be specified when using the Document Data Model.");
      }

      // The tracked path moves forward only when the current path is shorter than it and not a
      // prefix of it.
      previous = paths[index];
    }
  }

  /// <summary>
  /// Returns "metadatadiscoveryuri", falling back to the first "uri" attribute when the discovery
  /// URI fails the LA.Gh test and at least one uri value exists.
  /// </summary>
  protected internal static string w(MelmeTro.RSBItem item) {
    string uri = item.GetAttr("metadatadiscoveryuri");
    if (LA.Gh(uri) && item.GetAttrCount("uri") > 0) {
      uri = item.GetAttr("uri", 0);
    }

    return uri;
  }

  /// <summary>
  /// Works out the table name. When roottablename fails the LA.Gh test and the URI is a local path
  /// rather than http or https, the name comes from the URI's last path segment. Backslashes are
  /// treated as "/" first, and the segment's text before its last dot is taken through JqD.Q.
  /// </summary>
  protected internal static string c(MelmeTro.RSBItem item, string uri) {
    if (LA.Gh(uri)) {
      uri = w(item);
    }

    string tableName = item.GetAttr("roottablename");
    if (!LA.Gh(uri) && !uri.ToLower().StartsWith("http://") && !uri.ToLower().StartsWith("https://") && LA.Gh(tableName)) {
      string[] segments = LA.Nr(uri.Replace("\\", "/"), '/');
      if (segments.Length > 0) {
        string fileName = segments[segments.Length - 1];
        int dot = fileName.LastIndexOf('.');
        if (dot >= 0) {
          tableName = JqD.Q(fileName, 0, dot);
        } else {
          tableName = fileName;
        }
      }
    }

    // The derived name is passed through LA.LU together with "XMLData".
    string result = LA.LU(tableName, "XMLData");
    return result;
  }

  /// <summary>
  /// Rewrites the item's repeatelement attributes. The source is either the existing repeatelement
  /// values or the ";"-separated xpaths string. It returns the path that matched tableName, or ""
  /// when no path matched. In vertical mode, verticalPath goes through LA.ot with "." and "/", and
  /// only paths ending in "/" + tableName get it appended.
  /// </summary>
  protected internal static string v(MelmeTro.RSBItem item, string xpaths, string tableName, string verticalPath, string dataModel) {
    string matchedPath = "";
    bool isRelational = dataModel.ToUpper().Equals(dtf);
    bool isVertical = false;
    if (!LA.Gh(verticalPath)) {
      isVertical = true;
      verticalPath = LA.ot(verticalPath, ".", "/");
    }

    // Existing repeatelement values take priority. In that case the xpaths argument is ignored.
    int count = item.GetAttrCount("repeatelement");
    if (count > 0) {
      gEA<string> paths = new gEA<string>();
      int index;
      for (index = 0; index < count; index++) {
        // A position above 0 means the value holds several ";"-separated paths. The split reads
        // the repeatelement value at index.
        if (LA.LU(item.GetAttr("repeatelement", index), "").IndexOf(dtd) > 0) {
          string[] parts = LA.oj(item.GetAttr("repeatelement", index), true, dtd);
          int partIndex;
          for (partIndex = 0; partIndex < parts.Length; partIndex++) {
            string part = parts[partIndex];
            if (isVertical) {
              if (part.EndsWith("/" + tableName)) {
                matchedPath = part;
                paths.Add(part + (!part.EndsWith("/") ? "/" : "") + verticalPath);
              }
            } else {
              paths.Add(part);
            }
          }

          continue;
        }

        string repeatElement = item.GetAttr("repeatelement", index);
        if (isVertical) {
          // For a single repeatelement value, a name joined by "." also counts as a match. Split
          // ";" parts only match on "/".
          if (repeatElement.EndsWith("." + tableName) || repeatElement.EndsWith("/" + tableName)) {
            matchedPath = repeatElement;
            paths.Add(repeatElement + (!repeatElement.EndsWith("/") ? "/" : "") + verticalPath);
          }
        } else {
          paths.Add(repeatElement);
        }
      }

      // The rebuilt list is checked for nesting before the old attributes are cleared and the new
      // ones written from index 0.
      Q(paths, dataModel);
      item.ClearAttrs("repeatelement");
      for (index = 0; index < paths.Lq(); index++) {
        item.SetAttr("repeatelement", paths.EN(index), index);
      }

      paths.Clear();
    } else if (!LA.Gh(xpaths)) {
      string[] xpathList = LA.oj(xpaths, true, dtd);
      H(xpathList, dataModel);
      string verticalRoot = "";
      // The vertical root comes from the first candidate ending in "/" + tableName. If a "/"
      // candidate comes first, the root is "/" + tableName + "/" + verticalPath instead.
      if (isVertical) {
        string[] candidates = xpathList;
        int candidateIndex;
        for (candidateIndex = 0; candidateIndex < candidates.Length; candidateIndex++) {
          string candidate = candidates[candidateIndex];
          if (candidate.EndsWith("/" + tableName)) {
            matchedPath = candidate;
            verticalRoot = candidate + (!candidate.EndsWith("/") ? "/" : "") + verticalPath;
            break;
          }

          if (candidate.Equals("/")) {
            verticalRoot = "/" + tableName + "/" + verticalPath;
            break;
          }
        }
      }

      int setCount = 0;
      string[] allPaths = xpathList;
      int pathIndex;
      for (pathIndex = 0; pathIndex < allPaths.Length; pathIndex++) {
        string current = allPaths[pathIndex];
        string path = current;
        // In vertical mode, a path other than the matched one is dropped if the model is
        // RELATIONAL or the path lies outside the vertical root. A one-character path is the
        // exception and becomes "/" + tableName + "/" + verticalPath. For example, with xpaths
        // "/r/items;/r/items/item", table "item" and vertical path "d", only "/r/items/item/d" is
        // kept.
        if (isVertical) {
          if (current.Equals(matchedPath)) {
            path = path + (!current.EndsWith("/") ? "/" : "") + verticalPath;
          } else if (isRelational || !path.StartsWith(verticalRoot)) {
            if (path.Length == 1) {
              path = "/" + tableName + "/" + verticalPath;
            } else {
              path = null;
            }
          }
        }

        if (path != null) {
          item.SetAttr("repeatelement", path, setCount);
          setCount++;
        }
      }

      // The error is raised when nothing was written and verticalPath does not pass the LA.Gh
      // test.
      if (setCount == 0 && !LA.Gh(verticalPath)) {
        throw new MelmeTro.RSBException("XMLGet", "Invalid vertical table specified for the provided XPaths.  The vertical table must start with the last element in the XPath.");
      }
    }

    string result = matchedPath;
    return result;
  }

  /// <summary>
  /// Copies RepeatElement values into lowercase "repeatelement" attributes. Relative column XPaths
  /// then resolve against the first repeat element, which is given a trailing "/".
  /// </summary>
  protected internal void i(MelmeTro.RSBContext context, VMD columns, MelmeTro.RSBItem item, MelmeTro.RSBCallback callback, bool useIterator) {
    for (int index = 0; index < item.GetAttrCount("RepeatElement"); index++) {
      string element = LA.LU(item.GetAttr("RepeatElement", index), "");
      if (!LA.Gh(element)) {
        item.SetAttr("repeatelement", element, index);
      }
    }

    string repeatElement = LA.LU(item.GetAttr("RepeatElement", 0), "");
    if (!repeatElement.EndsWith("/")) {
      repeatElement += "/";
    }

    // Every SubRepeatElement index gets a 1-based "subrepeatelement#N" attribute, even when its
    // value fails the LA.Gh test.
    for (int index = 0; index < item.GetAttrCount("SubRepeatElement"); index++) {
      string subElement = LA.LU(item.GetAttr("SubRepeatElement", index), "");
      if (!LA.Gh(subElement)) {
        if (subElement.LastIndexOf("/") == subElement.Length - 1) {
          subElement = JqD.Q(subElement, 0, subElement.Length - 1);
        }
      }

      item.SetAttr("subrepeatelement#" + (index + 1), subElement);
    }

    JAC aggregates = new JAC();
    int columnCount = columns.y();
    for (int col = 0; col < columnCount; col++) {
      string xpath = LA.LU(columns.a(col, "other:xPath"), "");
      string columnName = columns.o(col);
      // A leading "{name}" is replaced by the item attribute of that name, and a bare "{name}"
      // also gets "/" and the column name appended. An XPath starting with "@" is joined to the
      // repeat element cut through JqD.Q. Other relative paths are appended to the repeat element.
      // For example, with repeat element "/root/item/", a column "price" that has no XPath maps to
      // "/root/item/price".
      if (xpath.Length > 0) {
        int openBrace = xpath.IndexOf('{');
        int closeBrace = xpath.IndexOf('}');
        if (openBrace == 0 && openBrace < closeBrace) {
          string attrName = JqD.Q(xpath, openBrace + 1, closeBrace);
          string attrValue = item.GetAttr(attrName);
          if (!LA.Gh(attrValue)) {
            if (closeBrace != xpath.Length - 1) {
              xpath = attrValue + JqD.H(xpath, closeBrace + 1);
            } else {
              xpath = attrValue;
              if (!xpath.EndsWith("/")) {
                xpath += "/";
              }

              xpath += columnName;
            }
          }
        } else if (xpath[0] == '@') {
          xpath = JqD.Q(repeatElement, 0, repeatElement.Length - 1) + xpath;
        } else if (xpath[0] != '/') {
          xpath = repeatElement + xpath;
        }
      } else {
        xpath = repeatElement + columnName;
      }

      string valueFormat = LA.LU(columns.a(col, "other:valueformat"), "").ToLower();
      if (valueFormat.Equals("delimited")) {
        item.SetAttr("delimitedpath#", xpath);
        item.SetAttr("delimitedname#", columnName);
      } else if (valueFormat.Equals("aggregate")) {
        // Aggregate paths are cut before a '[' found after position 0, and each distinct path is
        // written only once, under the first column that uses it.
        string aggregatePath = xpath;
        if (aggregatePath.IndexOf('[') > 0) {
          aggregatePath = JqD.Q(aggregatePath, 0, aggregatePath.IndexOf('['));
        }

        if (!aggregates.ContainsKey(aggregatePath)) {
          aggregates.j(aggregatePath, "");
          item.SetAttr("aggregatepath#", aggregatePath);
          item.SetAttr("aggregatename#", columnName);
        }
      } else {
        item.SetAttr("elementmappath#", xpath);
        item.SetAttr("elementmapname#", columnName);
      }
    }

    if (columns.x() != null) {
      VEE.v(context, columns.x(), item);
      if (D) {
        if (dtl == null) {
          dtl = new VEk(item, context);
        }

        dtl.p(item, context);
      }
    }

    // The iterator's queue holds five times the page size read through JD. The iterator is saved
    // in the state store under "iteratorid" so that later requests can find it, and H then pushes
    // the first page.
    if (useIterator) {
      fk connection = (fk) context.GetObject("connection");
      MelmeTro.RSBIterator iterator = context.Iterate(new VMZ(), item);
      iterator.SetOverflowPolicy(1);
      iterator.SetTimeout(connection.JD("timeout", 60));
      iterator.SetQueueSize(connection.JD("pagesize", 1000) * 5);
      gEL stateStore = (gEL) context.GetObject("statestore");
      VMg state = new VMg();
      state.a = iterator;
      stateStore.VT(item.GetAttr("iteratorid"), state);
      H(context, item, iterator, stateStore);
    } else {
      context.Call(new VMZ(), item, callback);
    }
  }

  /// <summary>
  /// Works like i, with three differences. The repeat element is joined with "/" only when it lacks
  /// one. Aggregate paths keep any '[' part. Mappings are gathered into columnPaths first, keyed by
  /// lowercase column name.
  /// </summary>
  public void C(MelmeTro.RSBContext context, JAM<string> columnNames, VMD columns, MelmeTro.RSBItem item, MelmeTro.RSBCallback callback, bool useIterator) {
    bool isXmlTable = LA.LU(item.GetAttr("xmlformat"), "XML").ToUpper().Equals("XMLTABLE");
    for (int index = 0; index < item.GetAttrCount("RepeatElement"); index++) {
      string element = LA.LU(item.GetAttr("RepeatElement", index), "");
      if (!LA.Gh(element)) {
        item.SetAttr("repeatelement", element, index);
      }
    }

    string repeatElement = LA.LU(item.GetAttr("RepeatElement", 0), "");
    bool needsSeparator = false;
    if (!repeatElement.EndsWith("/")) {
      needsSeparator = true;
    }

    int columnCount = columns.y();
    DPL<string, string> columnPaths = new DPL<string, string>();
    JAC aggregates = new JAC();
    for (int col = 0; col < columnCount; col++) {
      string xpath = LA.LU(columns.a(col, "other:xPath"), "");
      string columnName = columns.o(col);
      string valueFormat = LA.LU(columns.a(col, "other:valueformat"), "").ToLower();
      // Column type code 7 marks a currency column, and its name is recorded on the item.
      bool isCurrency = columns.b(col) == 7;
      if (isCurrency) {
        item.SetAttr("currencyname#", columnName);
      }

      // In XMLTABLE format, a column with an empty XPath uses its own name as the path.
      if (isXmlTable) {
        if (LA.Gh(xpath)) {
          xpath = columnName;
        }
      }

      if (xpath.Length > 0) {
        int openBrace = xpath.IndexOf('{');
        int closeBrace = xpath.IndexOf('}');
        if (openBrace == 0 && openBrace < closeBrace) {
          string attrName = JqD.Q(xpath, openBrace + 1, closeBrace);
          string attrValue = item.GetAttr(attrName);
          if (!LA.Gh(attrValue)) {
            if (closeBrace != xpath.Length - 1) {
              xpath = attrValue + JqD.H(xpath, closeBrace + 1);
            } else {
              xpath = attrValue;
              if (!xpath.EndsWith("/")) {
                xpath += "/";
              }

              xpath += columnName;
            }
          }
        } else if (!xpath.StartsWith("/")) {
          xpath = repeatElement + (needsSeparator ? "/" : "") + xpath;
        }
      } else {
        xpath = repeatElement + (needsSeparator ? "/" : "") + columnName;
      }

      if (valueFormat.Equals("aggregate")) {
        if (!aggregates.ContainsKey(xpath)) {
          aggregates.j(xpath, "");
          item.SetAttr("aggregatepath#", xpath);
          item.SetAttr("aggregatename#", columnName);
        }
      } else {
        columnPaths.e(columnName.ToLower(), xpath);
      }

      // Requested names of the form "column.part.part" get their own path. Each part after the
      // first is added to the column's XPath either as "[part]" or as "/part", depending on LA.je.
      foreach (string name in columnNames) {
        if (name.StartsWith(columnName + ".") && !columnPaths.ContainsKey(name)) {
          string path = xpath;
          string[] parts = LA.oj(name, true, ".");
          for (int partIndex = 1; partIndex < parts.Length; partIndex++) {
            if (!LA.je(parts[partIndex])) {
              path = path + "[" + parts[partIndex] + "]";
            } else {
              path = path + "/" + parts[partIndex];
            }
          }

          columnPaths.e(name.ToLower(), path);
        }
      }
    }

    JAN keys = columnPaths.w();
    while (keys.Tq()) {
      string key = (string) keys.TA();
      // For XMLTABLE the pairs go on U, the item made in y(RSBContext), rather than on the request
      // item.
      if (!isXmlTable) {
        item.SetAttr("elementmappath#", columnPaths.S(key));
        item.SetAttr("elementmapname#", key);
      } else {
        U.SetAttr("rowcolumnmapname#", columnPaths.S(key));
        U.SetAttr("rowcolumnmapalias#", key);
      }
    }

    if (columns.x() != null) {
      VEE.n(dti, columns.x(), item, dtk);
      if (D) {
        if (dtl == null) {
          dtl = new VEk(item, dti);
        }

        if (isXmlTable) {
          dtl.Q(item, context, isXmlTable, U);
        } else {
          dtl.Q(item, context, isXmlTable);
        }
      }
    }

    // The operation carries dtk from K. In iterator mode it is also stored with the iterator
    // state.
    Vuf operation = new Vuf();
    operation.n(dtk);
    if (useIterator) {
      MelmeTro.RSBIterator iterator = context.Iterate(operation, item);
      iterator.SetOverflowPolicy(1);
      iterator.SetTimeout(J.JD("timeout", 60));
      iterator.SetQueueSize(J.JD("pagesize", 1000) * 5);
      gEL stateStore = (gEL) context.GetObject("statestore");
      VMg state = new VMg();
      state.a = iterator;
      state.D = operation;
      stateStore.VT(item.GetAttr("iteratorid"), state);
      H(context, item, iterator, stateStore);
    } else {
      context.Call(operation, item, callback);
    }
  }

  /// <summary>
  /// Settings, when given, fill the three path attributes. Otherwise, if columnnamepath still fails
  /// the LA.Gh test, the ";"-separated "xpath" attribute is read. The prefixes "name:", "value:"
  /// and "row:" are 5, 6 and 4 characters long, and those lengths are passed to JqD.H. An
  /// unprefixed entry sets rowspath.
  /// </summary>
  public static void p(MelmeTro.RSBItem item, DJf settings) {
    if (settings != null) {
      item.SetAttr("columnnamepath", settings.ML("columnnamepath"));
      item.SetAttr("columnvaluepath", settings.ML("columnvaluepath"));
      item.SetAttr("rowspath", settings.ML("rowspath"));
    }

    if (LA.Gh(item.GetAttr("columnnamepath"))) {
      string[] xpaths = LA.NS(item.GetAttr("xpath"), dtd);
      foreach (string xpath in xpaths) {
        if (xpath.StartsWith("name:")) {
          item.SetAttr("columnnamepath", JqD.H(xpath, 5));
        } else if (xpath.StartsWith("value:")) {
          item.SetAttr("columnvaluepath", JqD.H(xpath, 6));
        } else if (xpath.StartsWith("row:")) {
          item.SetAttr("rowspath", JqD.H(xpath, 4));
        } else {
          item.SetAttr("rowspath", xpath);
        }
      }
    }
  }

  public static void t(MelmeTro.RSBContext context, MelmeTro.RSBItem item, MelmeTro.RSBIterator iterator) {
    H(context, item, iterator, (gEL) null);
  }

  /// <summary>
  /// Pushes at most one page, with the limit taken from LA.LQ on the "pagesize" attribute and 1000.
  /// For example, a pagesize of 50 stops after 50 pushes even when more rows remain. On an
  /// RSBException, the iterator's entry is removed from the state store, when one was given, before
  /// the exception is rethrown.
  /// </summary>
  public static void H(MelmeTro.RSBContext context, MelmeTro.RSBItem item, MelmeTro.RSBIterator iterator, gEL stateStore) {
    int count = 0;
    try {
      while (iterator.HasNext() && count < LA.LQ(item.GetAttr("pagesize"), 1000)) {
        count++;
        iterator.Push(context);
      }
    } catch (MelmeTro.RSBException) {
      string iteratorId = item.GetAttr("iteratorid");
      if (stateStore != null && !LA.Gh(iteratorId)) {
        stateStore.qX(iteratorId);
      }

      throw;
    }
  }

  /// <summary>
  /// Calls e on the connection's Og object with the ErrorInfo table, and keeps only the message of
  /// any failure.
  /// </summary>
  public void y() {
    try {
      J.Og().e(dtg);
    } catch (Exception ex) {
      throw new MelmeTro.RSBException("", ex.Message);
    }
  }

  /// <summary>
  /// y() runs first on the same table. Only when the operation has URIs is the two-column table
  /// (URI, Description) defined again and filled with one row per index, pairing i() and j()
  /// entries by position.
  /// </summary>
  public void i(Vuf operation) {
    try {
      y();
      if (operation == null || operation.i() == null || operation.i().Lq() == 0) {
        return;
      }

      IX cache = J.Og();
      DDW[] tableColumns = new DDW[2];
      tableColumns[0] = new DDW("URI", 16, 2000);
      tableColumns[1] = new DDW("Description", 16, 2000);
      cache.Q(dtg, tableColumns);
      for (int index = 0; index < operation.i().Lq(); index++) {
        JAL row = new JAL();
        row.Add(operation.i().EN(index));
        row.Add(operation.j().EN(index));
        cache.v(dtg, row);
      }
    } catch (Exception ex) {
      throw new MelmeTro.RSBException("", ex.Message);
    }
  }

  /// <summary>
  /// Builds dtk from the item using the separator O and '*' from dtc. When the list is not empty,
  /// its first entry replaces uri index 0. The return value comes from VVI.l.
  /// </summary>
  public bool K(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
    dtk = VVI.x(context, item, O, dtc);
    bool result = VVI.l(item, dtk, O, dtc);
    if (dtk.Lq() > 0) {
      item.SetAttr("uri", dtk.EN(0), 0);
    }

    return result;
  }

  /// <summary>
  /// Default separator, replaced in y(RSBContext) from the "uriseparator" attribute.
  /// </summary>
  protected internal string O = ",";
  protected internal char dtc = '*';
  /// <summary>
  /// Separator for lists of XPaths and repeat elements.
  /// </summary>
  protected internal static string dtd = ";";
  protected internal static string dte = "DOCUMENT";
  protected internal static string B = "FLATTENEDDOCUMENTS";
  protected internal static string dtf = "RELATIONAL";
  /// <summary>
  /// Handle for the ErrorInfo table that y() and i(Vuf) write to.
  /// </summary>
  protected internal static DsJ dtg = DsJ.i("ErrorInfo").v();
  protected internal JAL r = new JAL();
  protected internal MelmeTro.RSBContext dth = null;
  protected internal MelmeTro.RSBItem U = null;
  protected internal fk J = null;
  /// <summary>
  /// Gates the creation and use of dtl in i and C.
  /// </summary>
  protected internal bool D = false;
}
}
