using System;
using System.Runtime.InteropServices;
using System.Data;

namespace dxo220r {
  /// <summary>
  /// A caching ODBC connection
  /// </summary>
  /// <summary>
  /// Caches metadata
  /// </summary>
  internal class DDX : iO, LS {
    /// <summary>
    /// The shared cache is keyed by the upper-cased connection key, so connections whose keys
    /// differ only in letter case share one cache. If a cache already exists for this key, it is
    /// touched under the lock when a new connection is built.
    /// </summary>
    public DDX(uB c, iO d) {
      next = d;
      bfr = (LX) c;
      cacheSettings = L(bfr);
      schemaCacheDuration = getSchemaCacheDuration(3600);
      X = getCacheKey();

      lock (caches) {
        if (caches.ContainsKey(X)) {
          DXv cache = caches.T(X);
          cache.T();
        }
      }
    }

    /// <summary>
    /// The first lookup is done without the lock so that the common case stays cheap. It is checked
    /// again under the lock so that two threads racing on a new key create only one cache.
    /// </summary>
    internal DXv p() {
      string key = getCacheKey();
      DXv cache = caches.T(key);
      if (cache != null)
        return cache;
      lock (caches) {
        if (caches.ContainsKey(key)) {
          return caches.T(key);
        }
        cache = new DXv(bfr, schemaCacheDuration);
        caches.T(key, cache);
        return cache;
      }
    }

    /// <summary>
    /// A single-form setting (e.g. "cachemetadataschema") wins over the plural form. The model
    /// default is used when both are empty or when parsing throws. A kind that has no case here is
    /// never cached.
    /// </summary>
    private static bool isMetadataCached(DXA c, LX d) {
      switch (c) {
        case DXA.Databases:
        case DXA.Schemas: {
          string single = d.Pk("cachemetadataschema");
          string plural = d.Pk("cachemetadataschemas");
          bool fallback = d.ul(DAu.SchemaCacheMetadataModel, true);
          try {
            if (!nG.FR(single)) {
              return nG.Fd(single, fallback);
            } else if (!nG.FR(plural)) {
              return nG.Fd(plural, fallback);
            } else {
              return fallback;
            }
          } catch (System.Exception) {
            return fallback;
          }
        }

        case DXA.Tables: {
          string single = d.Pk("cachemetadatatable");
          string plural = d.Pk("cachemetadatatables");
          bool fallback = d.ul(DAu.TableCacheMetadataModel, true);
          try {
            if (!nG.FR(single)) {
              return nG.Fd(single, fallback);
            } else if (!nG.FR(plural)) {
              return nG.Fd(plural, fallback);
            } else {
              return fallback;
            }
          } catch (System.Exception) {
            return fallback;
          }
        }

        case DXA.Columns: {
          return d.uf("cachemetadatatablecolumns", d.ul(DAu.TableColumnCacheMetadataModel, true));
        }

        case DXA.Procedures: {
          return d.uf("cachemetadataprocedures", d.ul(DAu.ProcedureCacheMetadataModel, true));
        }

        case DXA.ProceduresParameters: {
          return d.uf("cachemetadataprocedureparameters", d.ul(DAu.ProcedureParametersCacheMetadataModel, true));
        }

        case DXA.Indexes: {
          string single = d.Pk("cachemetadataindex");
          string plural = d.Pk("cachemetadataindexes");
          bool fallback = d.ul(DAu.IndexCacheMetadataModel, true);
          try {
            if (!nG.FR(single)) {
              return nG.Fd(single, fallback);
            } else if (!nG.FR(plural)) {
              return nG.Fd(plural, fallback);
            } else {
              return fallback;
            }
          } catch (System.Exception) {
            return fallback;
          }
        }
      }
      return false;
    }


    public iO fO() {
      return next;
    }

    public int fm() {
      if (next != null) {
        return next.fm();
      } else {
        return 0;
      }
    }

    public bool fn() {
      if (next != null) {
        return next.fn();
      } else {
        return false;
      }
    }

    /// <summary>
    /// Gets information about the catalogs
    /// </summary>
    /// <returns>Results of getCatalogs(), as an array of DAS instances, each 
    /// corresponding to a single catalog. May be null</returns>
    public DAS[] fk() {
      // Without an underlying connection, an empty array is returned rather than null.
      if (next == null) return new DAS[0];
      DAS[] result;
      // This is double-checked caching. A cache hit returns without locking. Otherwise the
      // per-query lock serialises the fetch, and the cache is read again inside it so that only
      // one thread calls the underlying connection. The write itself happens under a second lock
      // from U.
      if (cacheSettings.G) {
        DXv cache = this.p();
        cache.g();
        result = cache.M();
        if (result != null) return result;
        // The same pattern is used by the schema, table, procedure, column, index and parameter
        // lookups below.
        lock (cache.d(DXA.Databases, null, null, null)) {
          result = cache.M();
          if (result != null) return result;
          if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
          result = next.fk();
          lock (cache.U(DXA.Databases, null, null, null)) {
            cache.M(result);
            cache.F(DXA.Databases, null, null, null, DXq.Full);
          }
        }
      } else {
        if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
        result = next.fk();
      }

      return result;
    }

    /// <summary>
    /// Gets information about the schemas on the connection
    /// </summary>
    /// <param name="c">The catalog to search in</param>
    /// <returns>Results of getSchemas(c), as an array of DqB instances, each
    /// corresponding to a single schema. May be null</returns>
    public DqB[] fI(string c) {
      if (next == null) return new DqB[0];
      DqB[] result;
      if (cacheSettings.m) {
        DXv cache = this.p();
        cache.g();
        result = cache.h(c);
        if (result != null) return result;
        lock (cache.d(DXA.Schemas, c, null, null)) {
          result = cache.h(c);
          if (result != null) return result;
          if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getSchemas({0})", c);
          result = next.fI(c);
          lock (cache.U(DXA.Schemas, c, null, null)) {
            // Catalogs are only marked complete when some schemas came back. With hoisting on, a
            // schema list for one named catalog marks the catalog list only Partial.
            if (result.Length > 0) {
              bool hoist = bfr.ul(DAu.CacheStorageOptimization_Hoist, false);
              cache.i(c, result);
              cache.F(DXA.Databases, null, null, null, (c == null || !hoist) ? DXq.Full : DXq.Partial);
            }
            // The schema query for c is marked Full even when it returned nothing, so an empty
            // answer is cached too.
            cache.F(DXA.Schemas, c, null, null, DXq.Full);
          }
        }
      } else {
        if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getSchemas({0})", c);
        result = next.fI(c);
      }

      return result;
    }

    /// <summary>
    /// Gets information about the tables on the connection
    /// </summary>
    /// <param name="c">The catalog to search in</param>
    /// <param name="d">The schema to search for in the input catalog, or in all catalogs</param>
    /// <param name="e">The value of Table to search for in the input catalog, schema, or all catalogs</param>
    /// <param name="f">An array of table types to search against</param>
    /// <returns>The results of getTables, as an array of DqY instances where each 
    /// instance corresponds to a table. May be null</returns>
    public DqY[] V(string c, string d, string e, string[] f) {
      if (next == null) return new DqY[0];
      DqY[] result;
      if (cacheSettings.f) {
        DXv cache = this.p();
        cache.g();
        result = cache.F(c, d, e, f);
        if (result != null) return result;
        lock (cache.d(DXA.Tables, c, d, e)) {
          result = cache.F(c, d, e, f);
          if (result != null) return result;
          if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getTables({0}, {1}, {2})", c, d, e);
          result = next.V(c, d, e, f);
          lock (cache.U(DXA.Tables, c, d, e)) {
            if (result.Length > 0) {
              cache.F(c, d, result);
              // When "Tables" appears in the SupportStoredProcedures list, every catalog and
              // schema is marked Full. Otherwise each hoist option downgrades its level to
              // Partial.
              if (nG.FW((string[])bfr.PY(DAu.SupportStoredProcedures), "Tables") > -1) {
                cache.F(DXA.Databases, null, null, null, DXq.Full);
                cache.F(DXA.Schemas, null, null, null, DXq.Full);
              } else {
                bool hoistCatalogs = bfr.ul(DAu.CacheStorageOptimization_Hoist, false);
                bool hoistSchemas = bfr.ul(DAu.CacheStorageOptimization_ProcedureMetadata, false);
                cache.F(DXA.Databases, null, null, null, (hoistCatalogs ? DXq.Partial : DXq.Full));
                cache.F(DXA.Schemas, c, null, null, (hoistSchemas ? DXq.Partial : DXq.Full));
              }
            }
            // A query with a table name pattern fills only part of the table list, so it is marked
            // Partial. Only e == null marks it Full.
            cache.F(DXA.Tables, c, d, f, (e == null) ? DXq.Full : DXq.Partial);
          }
        }
      } else {
        if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getTables({0}, {1}, {2})", c, d, e);
        result = next.V(c, d, e, f);
      }

      return result;
    }

    /// <summary>
    /// Gets information about the stored procedures in the connection
    /// </summary>
    /// <param name="c">The catalog to search in. May be null</param>
    /// <param name="d">The schema to search for in the input catalog, or in all catalogs. May be null</param>
    /// <param name="e">The procedure name to search for in the input catalog, schema, or all catalogs</param>
    /// <returns>Results of getProcedures, expressed as an array of Dqn instances, each 
    /// corresponding to a single procedure that meets the input constraints.  May be null</returns>
    public Dqn[] ff(string c, string d, string e) {
      if (next == null) return new Dqn[0];
      Dqn[] result;
      if (cacheSettings.P) {
        DXv cache = this.p();
        cache.g();
        result = cache.d(c, d, e);
        if (result != null) return result;
        lock (cache.d(DXA.Procedures, c, d, e)) {
          result = cache.d(c, d, e);
          if (result != null) return result;
          if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getProcedures({0}, {1}, {2})", c, d, e);
          result = next.ff(c, d, e);
          lock (cache.U(DXA.Procedures, c, d, e)) {
            cache.o(c, d, result);
            // As with tables, a named procedure makes the entry Partial.
            cache.F(DXA.Procedures, c, d, null, (e == null) ? DXq.Full : DXq.Partial);
          }
        }
      } else {
        if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getProcedures({0}, {1}, {2})", c, d, e);
        result = next.ff(c, d, e);
      }

      return result;
    }

    /// <summary>
    /// Gets information about the columns on the connection
    /// </summary>
    /// <param name="c">The catalog to search in. May be null</param>
    /// <param name="d">The schema to search for in the input catalog, or in all catalogs. May be null</param>
    /// <param name="e">The value of Table to search for in the input catalog, schema, or all catalogs</param>
    /// <returns>Results of getColumns, expressed as an array of DAO instances, each 
    /// corresponding to a single column that meets the input constraints.  May be null</returns>
    public DAO[] I(string c, string d, string e) {
      if (next == null) return new DAO[0];
      DAO[] result;
      if (cacheSettings.c) {
        DXv cache = this.p();
        cache.g();
        result = cache.T(c, d, e);
        if (result != null) return result;
        lock (cache.d(DXA.Columns, c, d, e)) {
          result = cache.T(c, d, e);
          if (result != null) return result;
          if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getColumns({0}, {1}, {2})", c, d, e);
          bool groupByTable;
          // When "Columns" appears in the SupportStoredProcedures list, all columns are fetched
          // unfiltered and split per table. Only those matching c, d and e are returned.
          if (nG.FW((string[])bfr.PY(DAu.SupportStoredProcedures), "Columns") > -1) {
            result = next.I(null, null, null);
            groupByTable = true;
          } else {
            result = next.I(c, d, e);
            groupByTable = bfr.ul(DAu.CacheColumnsByTable, false);
          }

          lock (cache.U(DXA.Columns, c, d, e)) {
            if (groupByTable) {
              result = this.cacheColumnsByTable(result, cache, c, d, e);
            } else {
              cache.K(c, d, e, result);
            }
          }
        }
      } else {
        if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getColumns({0}, {1}, {2})", c, d, e);
        result = next.I(c, d, e);
        // Grouping by table can still run with caching off. In that case nothing is stored, and
        // the call only filters and regroups the rows.
        if (bfr.ul(DAu.CacheColumnsByTable, false)) {
          result = this.cacheColumnsByTable(result, null, c, d, e);
        }
      }

      return result;
    }

    /// <summary>
    /// Gets the BestRowIdentifier value of the connection
    /// </summary>
    /// <param name="c">The catalog to search in. May be null</param>
    /// <param name="d">The schema to search for in the input catalog, or in all catalogs. May be null</param>
    /// <param name="e">The value of Table to search for in the input catalog, schema, or all catalogs</param>
    /// <returns>Results of getBestRowIdentifier, expressed as an array of DqD instances, where
    /// each corresponds to a column relevant to unique referencing of the desired table rows. May be null</returns>
    public DqD[] Z(string c, string d, string e) {
      if (next != null) {
        return next.Z(c, d, e);
      } else return null;
    }

    /// <summary>
    /// Gets a record of all columns in the table.
    /// </summary>
    /// <param name="c">The catalog to search in. May be null</param>
    /// <param name="d">The schema to search for in the input catalog, or in all catalogs. May be null</param>
    /// <param name="e">The value of Table to search for in the input catalog, schema, or all catalogs</param>
    /// <param name="f">The scope in which to search for columns: all columns or primary key columns only.</param>
    /// <returns>
    /// A collection of DAk instances, where each instance contains the name, ordinal 
    /// position, and SqlDbType of a column in the desired table.
    /// </returns>
    public DAk[] S(string c, string d, string e, int f) {
      if (next != null) {
        return next.S(c, d, e, f);
      } else return null;
    }

    /// <summary>
    /// Gets information about the indexes in the connection
    /// </summary>
    /// <param name="c">The catalog to search in. May be null</param>
    /// <param name="d">The schema to search for in the input catalog, or in all catalogs. May be null</param>
    /// <param name="e">The value of Table to search for in the input catalog, schema, or all catalogs</param>
    /// <returns>Results of getIndexes, expressed as an array of DAG instances, each 
    /// corresponding to a single index that meets the input constraints.  May be null</returns>
    public DAG[] fx(string c, string d, string e) {
      if (next == null) return new DAG[0];
      DAG[] result;
      if (cacheSettings.k) {
        DXv cache = this.p();
        cache.g();
        result = cache.E(c, d, e);
        if (result != null) return result;
        lock (cache.d(DXA.Indexes, c, d, e)) {
          result = cache.E(c, d, e);
          if (result != null) return result;
          if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getIndexes({0}, {1}, {2})", c, d, e);
          result = next.fx(c, d, e);
          lock (cache.U(DXA.Indexes, c, d, e)) {
            cache.a(c, d, e, result);
          }
        }
      } else {
        if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getIndexes({0}, {1}, {2})", c, d, e);
        result = next.fx(c, d, e);
      }

      return result;
    }

    /// <summary>
    /// Gets information about the parameters to the stored procedures in the 
    /// connection.
    /// </summary>
    /// <param name="c">The catalog to search in. May be null</param>
    /// <param name="d">The schema to search for in the input catalog, or in all catalogs. May be null</param>
    /// <param name="e">The procedure name to search for in the input catalog, schema, or all catalogs</param>
    /// <returns>Results of getProcedureParameters, expressed as an array of Dqi instances, each 
    /// corresponding to a single stored procedure parameter for a stored procedure that meets the input constraints.  May be null</returns>
    public Dqi[] fu(string c, string d, string e) {
      if (next == null) return new Dqi[0];
      Dqi[] result;
      if (cacheSettings.Y) {
        DXv cache = this.p();
        cache.g();
        result = cache.M(c, d, e);
        if (result != null) return result;
        lock (cache.d(DXA.ProceduresParameters, c, d, e)) {
          result = cache.M(c, d, e);
          if (result != null) return result;
          if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", c, d, e);
          result = next.fu(c, d, e);
          lock (cache.U(DXA.ProceduresParameters, c, d, e)) {
            cache.v(c, d, e, result);
          }
        }
      } else {
        if (debug) System.Console.Out.WriteLine("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", c, d, e);
        result = next.fu(c, d, e);
      }

      return result;
    }

    /// <summary>
    /// Prepares a statement for execution with specific parameters.
    /// </summary>
    /// <param name="c">The SQL query/command to prepare for execution</param>
    /// <returns>An object which represents the query to execute</returns>
    public uA fZ(DqT c) {
      if (next != null) {
        return next.fZ(c);
      } else return null;
    }

    /// <summary>
    /// Runs the command from a prepared query object
    /// </summary>
    /// <param name="c">The query to execute</param>
    /// <returns>The result of the next layer, or null when there is none</returns>
    public Dqh ux(uA c) {
      if (next != null) {
        return next.ux(c);
      }

      return null;
    }

    /// <summary>
    /// Runs a prepared query
    /// </summary>
    /// <param name="c">The prepared query</param>
    /// <returns>The result of the next layer, or null when there is none</returns>
    public TG fP(uA c, DqS d, int e) {
      if (next != null) {
        return next.fP(c, d, e);
      }

      return null;
    }

    /// <summary>
    /// Start a transaction on the driver
    /// </summary>
    public void fw() {
      if (next != null) {
        next.fw();
      }
    }

    /// <summary>
    /// Commit any effects from the current transaction
    /// </summary>
    public void fY() {
      if (next != null) {
        next.fY();
      }
    }

    /// <summary>
    /// Rollback any effects from the current transaction
    /// </summary>
    public void fr() {
      if (next != null) {
        next.fr();
      }
    }

    /// <summary>
    /// Closes the connection
    /// </summary>
    public void fA() {
      if (next != null) {
        next.fA();
      }
    }

    /// <summary>
    /// Controls commit behavior
    /// </summary>
    /// <param name="c">If true, each statement is committed immediately after execution</param>
    public void uf(bool c) {
      if (next != null) {
        next.uf(c);
      }
    }

    /// <summary>
    /// Creates a savepoint in a transaction
    /// </summary>
    public void fB() {
      if (next != null) {
        next.fB();
      }
    }

    /// <summary>
    /// Closes the connection
    /// </summary>
    public void fj() {
      if (next != null) {
        next.fj();
      }
    }

    /// <summary>
    /// Cancels a command
    /// </summary>
    public void fq() {
      if (next != null) {
        next.fq();
      }
    }

    /// <summary>
    ///  Sets the query timeout
    /// </summary>
    /// <param name="c">The query timeout value to use</param>
    public void uu(int c) {
      if (next != null) {
        next.uu(c);
      }
    }

    /// <summary>
    ///  Does nothing for this connection
    /// </summary>
    /// <param name="c">The prepared query</param>
    public void uP(uA c) {
    }

    /// <summary>
    /// Clears the underlying cache holding metadata reference by this 
    /// connection
    /// 
    /// </summary>
    public void b() {
      // Removing the entry affects every connection that shares this key.
      lock (caches) {
        string key = getCacheKey();
        if (caches.ContainsKey(key))
          caches.c(key);
      }
    }

    public void h(DXA c, string d, string e, string f) {
      DXv cache = this.p();
      cache.R(c, d, e, f);
    }

    /// <summary>
    /// If a cache exists for X, o is run on it under the lock. Nothing is created when it is
    /// missing.
    /// </summary>
    public void lk() {
      lock (caches) {
        if (caches.ContainsKey(X)) {
          DXv cache = caches.T(X);
          cache.o();
        }
      }
    }


    public static MetadataCacheSettings L(LX c) {
      MetadataCacheSettings settings = new MetadataCacheSettings();
      // Catalogs and schemas share one setting, and so do G and m. Tables set both U and f.
      settings.G = settings.m = isMetadataCached(DXA.Schemas, c);
      settings.U = settings.f = isMetadataCached(DXA.Tables, c);
      settings.c = isMetadataCached(DXA.Columns, c);
      settings.P = isMetadataCached(DXA.Procedures, c);
      settings.Y = isMetadataCached(DXA.ProceduresParameters, c);
      settings.k = isMetadataCached(DXA.Indexes, c);
      // PrimaryKeys has no case in isMetadataCached, so D is always false.
      settings.D = isMetadataCached(DXA.PrimaryKeys, c);
      return settings;
    }

    /// <summary>
    /// The cache may be null. Each table group is stored under the table's own catalog, schema and
    /// name taken from its first column. An empty catalog, schema or table argument matches any
    /// value.
    /// </summary>
    private DAO[] cacheColumnsByTable(DAO[] columns, DXv cache, string catalog, string schema, string table) {
      DCO<DAO> matches = new DCO<DAO>();
      XTu<string, DCO<DAO>> byTable = this.splitByTable(columns);
      foreach (string key in byTable.Keys) {
        DCO<DAO> tableColumns = byTable.tt(key);
        if (cache != null) {
          cache.K(tableColumns.Ge(0).tB(), tableColumns.Ge(0).tj(), tableColumns.Ge(0).tq(), tableColumns.U(typeof(DAO)));
        }

        if ((nG.FR(catalog) || nG.FI(tableColumns.Ge(0).tB(), catalog)) && (nG.FR(schema) || nG.FI(tableColumns.Ge(0).tj(), schema)) && (nG.FR(table) || nG.FI(tableColumns.Ge(0).tq(), table))) {
          matches.X(tableColumns);
        }
      }

      return matches.U(typeof(DAO));
    }

    private string getConnectionKey() {
      string key = bfr.ez();
      return key.ToUpper();
    }


    /// <summary>
    /// The duration defaults to 3600 when the property is empty. A BL thrown while parsing is
    /// logged, and the default is kept.
    /// </summary>
    private int getSchemaCacheDuration(int defaultValue) {
      string value = bfr.Pk("schemacacheduration");
      if (!nG.FR(value)) {
        try {
          return nG.FB(value, defaultValue);
        } catch (BL) {
          bfr.q("The QueryCache property requires a numeric value.", 3, "META", "Cache ");
        }
      }

      return defaultValue;
    }

    /// <summary>
    /// The key is computed once and then kept in X.
    /// </summary>
    private string getCacheKey() {
      if (nG.FR(X)) {
        X = this.getConnectionKey();
      }

      return X;
    }

    /// <summary>
    /// This compares the names right to left against lastTableKey and skips '\0' separators. That
    /// avoids building a new key for each column row of the same table.
    /// </summary>
    private bool differsFromLastTableKey(string catalog, string schema, string table) {
      // A name longer than the stored key counts as a different table.
      int pos = table.Length - 1;
      int keyPos = lastTableKey.Length - 1;
      while (pos >= 0) {
        if (keyPos < 0) {
          return true;
        }
        char ch = lastTableKey[keyPos];
        if (ch == '\0') {
          keyPos--;
        } else if (ch != char.ToUpper(table[pos])) {
          return true;
        } else {
          pos--;
          keyPos--;
        }
      }

      if (nG.FR(schema) && nG.FR(catalog)) {
        if (keyPos > 0 && lastTableKey[keyPos] != '\0') {
          return true;
        } else {
          return false;
        }
      }

      pos = nG.FR(schema) ? -1 : schema.Length - 1;
      while (pos >= 0) {
        if (keyPos < 0) {
          return true;
        }
        char ch = lastTableKey[keyPos];
        if (ch == '\0') {
          keyPos--;
        } else if (ch != char.ToUpper(schema[pos])) {
          return true;
        } else {
          pos--;
          keyPos--;
        }
      }

      if (nG.FR(catalog)) {
        if (keyPos > 0 && lastTableKey[keyPos] != '\0') {
          return true;
        } else {
          return false;
        }
      }

      pos = catalog.Length - 1;
      while (pos >= 0) {
        if (keyPos < 0) {
          return true;
        }
        char ch = lastTableKey[keyPos];
        if (ch == '\0') {
          keyPos--;
        } else if (ch != char.ToUpper(catalog[pos])) {
          return true;
        } else {
          pos--;
          keyPos--;
        }
      }

      if (keyPos > 0 && lastTableKey[keyPos] != '\0') {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Column rows for one table usually arrive together. lastTableKey is reused until a row from
    /// another table appears, so consecutive rows share one key string.
    /// </summary>
    private XTu<string, DCO<DAO>> splitByTable(DAO[] columns) {
      // Group keys are compared ignoring case, using the current culture.
      XTu<string, DCO<DAO>> groups = new XTu<string, DCO<DAO>>(StringComparer.CurrentCultureIgnoreCase);
      foreach (DAO column in columns) {
        if (lastTableKey == null) {
          lastTableKey = DXv.Q(column.tB(), column.tj(), column.tq());
        } else if (this.differsFromLastTableKey(column.tB(), column.tj(), column.tq())) {
          lastTableKey = DXv.Q(column.tB(), column.tj(), column.tq());
        }

        if (groups.ContainsKey(lastTableKey)) {
          groups.tt(lastTableKey).Add(column);
        } else {
          DCO<DAO> list = new DCO<DAO>();
          list.Add(column);
          groups.lB(lastTableKey, list);
        }
      }

      return groups;
    }


    private int schemaCacheDuration;
    private iO next;
    private MetadataCacheSettings cacheSettings;
    protected internal string X;
    protected internal LX bfr;
    private string lastTableKey;

    private static bool debug = false;
    /// <summary>
    /// This cache is shared by all instances in the process, and access is locked on the dictionary
    /// itself.
    /// </summary>
    private static XTO<string, DXv> caches = new XTO<string, DXv>();
  }
}
