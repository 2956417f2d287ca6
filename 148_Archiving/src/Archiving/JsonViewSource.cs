/*
 * View source backed by a views file. View names and queries are loaded lazily from the file.
 * Create, alter and drop rewrite the whole file and then discard the loaded state, so the next
 * access reloads it. GetInstance shares one instance through the connection's translator cache.
 * Without a file path the source is empty and is not static.
 */
using System;

namespace Archiving {
  internal sealed class JsonViewSource : ViewSourceBase, CachedStatement {
    private string viewsFile;
    private bool isStatic;

    /// <summary>
    /// Reuses the instance stored under "JSONViewsInstance" in the translator cache. When an
    /// instance already exists, the viewsFile argument is ignored.
    /// </summary>
    public static JsonViewSource GetInstance(EvdeFenConnection connection, string viewsFile) {
      CacheBase cache = connection.GetTranslator();
      JsonViewSource instance = (JsonViewSource)cache.Get("JSONViewsInstance");
      if (instance != null) {
        return instance;
      }
      instance = new JsonViewSource(connection, viewsFile);
      cache.Put("JSONViewsInstance", instance);
      return instance;
    }

    public JsonViewSource(EvdeFenConnection connection, string viewsFile)
      : base(connection) {
      this.viewsFile = viewsFile;
      if (StringUtil.HasText(viewsFile)) {
        isStatic = true;
      } else {
        isStatic = false;
      }
    }

    public override bool IsStatic() {
      return isStatic;
    }

    /// <summary>
    /// Loads only while ViewNames is null, which is on first use or after ClearCache. A failure to
    /// open is raised as an invalid-configuration error. Names and queries are read pairwise, so
    /// index i in both arrays refers to the same view. Duplicate names are rejected by
    /// ValidateViewNames. With no file, both arrays are empty and every lookup misses.
    /// </summary>
    protected internal override void EnsureLoaded() {
      if (ViewNames == null) {
        if (StringUtil.HasText(viewsFile)) {
          ViewFileReader reader = new ViewFileReader(viewsFile, Context.GetTracer());
          try {
            reader.Open();
          } catch (Exception ex) {
            throw ExceptionFactory.CreateWrappedError(new ErrorReport(ErrorCode.InvalidConfiguration, 0, StringUtil.GetExceptionMessage(ex)), ex);
          }
          ItemList2<string> names = new ItemList2<string>();
          ItemList2<string> queries = new ItemList2<string>();
          while (reader.Read()) {
            names.Add(reader.GetName());
            queries.Add(reader.GetQuery());
          }
          ViewNames = names.ToTypedArray(typeof(string));
          ViewQueries = queries.ToTypedArray(typeof(string));
          ValidateViewNames();
        } else {
          ViewNames = new string[0];
          ViewQueries = new string[0];
        }
      }
    }

    /// <summary>
    /// Checks existence first: create requires the view to be absent, while alter and drop require
    /// it to be present. The file is then rewritten from the loaded arrays. The matched entry is
    /// replaced for alter or skipped for drop, all other entries are copied, and create appends the
    /// new view at the end. The query is turned into SQL text before the writer opens; for drop,
    /// the query is null and the text stays null.
    /// </summary>
    protected internal override bool ExecuteViewCommand(int action, string viewName, QueryBlock query) {
      EnsureLoaded();
      int num = FindView(viewName);
      if (action == ViewSourceBase.CreateAction) {
        if (num != -1) {
          object[] array = new object[1];
          array[0] = viewName;
          throw ErrorFactory3.CreateError(ErrorCode.InvalidOperation, "CREATE LOCAL VIEW failed. The local view already exists. View: {0}", array);
        }
      } else if (action == ViewSourceBase.AlterAction) {
        if (num == -1) {
          object[] array2 = new object[1];
          array2[0] = viewName;
          throw ErrorFactory3.CreateError(ErrorCode.InvalidOperation, "ALTER LOCAL VIEW failed. The local view does not exist. View: {0}", array2);
        }
      } else if (action == ViewSourceBase.DropAction && num == -1) {
        object[] array3 = new object[1];
        array3[0] = viewName;
        throw ErrorFactory3.CreateError(ErrorCode.InvalidOperation, "DROP LOCAL VIEW failed. The local view does not exist. View: {0}", array3);
      }
      ViewFileWriter writer = null;
      try {
        string text = null;
        if (query != null) {
          DriverProvider provider = DriverProvider.GetInstance();
          text = provider.ToSql(query);
        }
        writer = new ViewFileWriter(viewsFile, Context.GetTracer());
        writer.Open();
        for (int i = 0; i < ViewNames.Length; i++) {
          if (num == i) {
            if (action == ViewSourceBase.AlterAction) {
              writer.WriteView(ViewNames[i], text);
              continue;
            }
            if (action == ViewSourceBase.DropAction) {
              continue;
            }
          }
          writer.WriteView(ViewNames[i], ViewQueries[i]);
        }
        if (action == ViewSourceBase.CreateAction) {
          writer.WriteView(viewName, text);
        }
      } finally {
        // The writer is closed even when writing fails. ClearCache is reached only on success, so
        // a failed write leaves the previously loaded arrays in place.
        writer?.Close();
      }
      // Forces the next EnsureLoaded to re-read the file. It also discards the column cache, whose
      // indexes could no longer match the views.
      ClearCache();
      return true;
    }

    /// <summary>
    /// Returns the index of the first loaded name accepted by StringUtil.ContainsItem. Returns -1
    /// when nothing is loaded or nothing matches.
    /// </summary>
    private int FindView(string viewName) {
      if (ViewNames != null) {
        for (int i = 0; i < ViewNames.Length; i++) {
          if (StringUtil.ContainsItem(viewName, ViewNames[i])) {
            return i;
          }
        }
      }
      return -1;
    }

    private void ClearCache() {
      ViewNames = null;
      ViewQueries = null;
      ViewCache = null;
    }
  }
}
