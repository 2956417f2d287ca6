using System;
using System.Collections.Generic;
using MelmeTro;
using Nlo;

#pragma warning disable
namespace dwo230R
{
  /// <summary>
  /// Cache the metadata in memory.
  /// </summary>
  internal sealed class BGZ : BlW, BlR, Bls
  {
    /// <summary>The current connection.</summary>
    protected internal sG bsl;

    /// <summary>Duration of cache, in seconds.</summary>
    private int duration;

    /// <summary>The qualified name of the table the last grouped column belongs to.</summary>
    private string qualifiedName;

    /// <summary>The MetadataStorage ID for current connection.</summary>
    protected internal string n;

    /// <summary>The runtime log.</summary>
    private dT runtimeLog;

    /// <summary>All metadata storages, indexed by connection ID.</summary>
    private static Nmy<string, BTN> storages = new Nmy<string, BTN>();
    private static readonly object storagesLock = new object();

    /// <summary>Initialize an instance of LocalMemoryStorage class.</summary>
    public BGZ(cQ simpleConnection) : base(simpleConnection)
    {
      // The connection is kept as the narrower type so that later calls can read connection
      // options such as the cache flags and the schema cache duration.
      this.bsl = (sG)(object)simpleConnection;
      // With no "schemacacheduration" option set, entries last 3600 seconds (one hour).
      this.duration = GetCacheDuration(3600);
      // Resolving the ID once here lets every later call reuse it. GetStorageId only rebuilds it
      // while the field is still blank.
      this.n = GetStorageId();
      this.runtimeLog = ((cN)simpleConnection).Of();
    }

    /// <summary>Activiate current storage.</summary>
    public override void VZ()
    {
      // The activate, deactivate and ROOT-reset paths all lock on storagesLock, so they
      // do not race with Y() creating a store for the same ID.
      lock (storagesLock)
      {
        // If this connection has no store yet, there is nothing to activate. A store is only
        // created lazily by Y().
        if (storages.ContainsKey(this.n))
        {
          var storage = storages.b(this.n);
          storage.C();
        }
      }
    }

    /// <summary>Deactiviate current storage.</summary>
    public override void il()
    {
      lock (storagesLock)
      {
        // If this connection has no store, deactivation does nothing, and Y() does not create one
        // here.
        if (storages.ContainsKey(this.n))
        {
          var storage = storages.b(this.n);
          storage.o();
        }
      }
    }

    /// <summary>Retrieve the duration after storage expire.</summary>
    /// <returns>The duration after metadata storage expire.</returns>
    public override long ij() => BTF.Y;

    /// <summary>Delete a specified object from metadata storage.</summary>
    /// <param name="catalog">The specified catalog name of the table, can be NULL.</param>
    /// <param name="schema">The specified schema name of the table, can be NULL.</param>
    /// <param name="table">The specified table name of the table.</param>
    /// <param name="type">Name of object type, ROOT, CATALOG, SCHEMA, TABLE, VIEW or PROCEDURE.</param>
    /// <param name="name">The name of specified object, NULL for COLUMNS, INDEXES, PRIMARYKEYS, IMPORTED_FOREIGNKEYS or EXPORTED_FOREIGNKEYS.</param>
    public override void K(string catalog, string schema, string table, string type, string name)
    {
      // The arguments are passed as table, name, catalog, schema, so the placeholders print the
      // table as the container and the object type as the name.
      this.Log(2, "Clear cached object container: {0}, type: {1}, object: {2}.{3}.", table, name, catalog, schema);

      // The store is fetched before the type is checked, so even a ROOT reset first makes sure a
      // store exists for this connection.
      var storage = Y();
      // ROOT swaps the whole store for the one returned by I(), under the lock. Other types only
      // invalidate single entries in the existing store.
      if (type.Equals("ROOT"))
      {
        lock (storagesLock)
        {
          if (storages.ContainsKey(this.n))
          {
            var newStorage = storages.b(this.n);
            // The store is replaced rather than cleared in place, so anyone holding the previous
            // instance keeps its old contents.
            storages.rB(this.n, newStorage.I(this.bsl, this.duration));
          }
        }
      }
      else if (type.Equals("CATALOG") || type.Equals("SCHEMA"))
      {
        // Catalog and schema listings are both recorded under the Root entry, so either request
        // drops that entry and then calls g() on the whole store.
        storage.p(BTl.Root, null, null, null);
        storage.g();
      }
      else if (jNR.J(type, "TABLE"))
      {
        // The name picks which per-table metadata entry to drop. A name outside the listed ones,
        // other than "*", changes nothing.
        if (name.Equals("COLUMNS"))
        {
          storage.p(BTl.Columns, catalog, schema, table);
        }
        else if (name.Equals("INDEXES"))
        {
          storage.p(BTl.Indexes, catalog, schema, table);
        }
        else if (name.Equals("PRIMARYKEYS"))
        {
          storage.p(BTl.PrimaryKeys, catalog, schema, table);
        }
        else if (name.Equals("IMPORTED_FOREIGNKEYS"))
        {
          storage.p(BTl.ImportedForeignKeys, catalog, schema, table);
        }
        else if (name.Equals("EXPORTED_FOREIGNKEYS"))
        {
          storage.p(BTl.ExportedForeignKeys, catalog, schema, table);
        }
        else if (name.Equals("*"))
        {
          // "*" drops all five per-table entries for the one table. Other tables stay cached.
          storage.p(BTl.Columns, catalog, schema, table);
          storage.p(BTl.Indexes, catalog, schema, table);
          storage.p(BTl.PrimaryKeys, catalog, schema, table);
          storage.p(BTl.ImportedForeignKeys, catalog, schema, table);
          storage.p(BTl.ExportedForeignKeys, catalog, schema, table);
        }
      }
      else if (jNR.J(type, "PROCEDURE"))
      {
        // For procedures, the table argument carries the procedure name, and only its parameter
        // entry is dropped.
        storage.p(BTl.Parameters, catalog, schema, table);
      }
    }

    /// <summary>Discard all cached objects.</summary>
    public override void Vx()
    {
      // Replacing the dictionary, rather than clearing it, discards every connection's store at
      // once. Each instance gets a fresh store lazily the next time it calls Y().
      lock (storagesLock)
      {
        storages = new Nmy<string, BTN>();
      }
      this.Log(2, "MemoryMetadataStorage {0}", "Reset cached objects.");
    }

    /// <summary>Retrieve the cached catalog list from metadata storage.</summary>
    /// <returns>An array of <see cref="BZB" /> containing catalog metadata.</returns>
    public override BZB[] Vt()
    {
      var storage = Y();

      // A Root entry that is missing or expired raises BTe "Expired" instead of returning stale
      // data. The caller must catch it and reload from the data source.
      if (!storage.S(BTl.Root, null, null, null))
      {
        throw new BTe("Expired", "Catalogs");
      }

      var catalogs = storage.W();
      // A null result is logged as a failed lookup and is still returned to the caller as null.
      if (catalogs != null)
      {
        this.Log(3, "Retrieved cached catalogs, count: {0}.", KK.aM(catalogs.Length));
      }
      else
      {
        this.Log(3, "Retrieved cached catalogs failed.");
      }
      return catalogs;
    }

    /// <summary>Store the cached catalog list into metadata storage.</summary>
    /// <param name="catalogs">The catalog list, which associated with current connection.</param>
    public override void Vl(BZB[] catalogs)
    {
      var storage = Y();
      // The data is stored first and only then marked valid under Root, so a concurrent reader can
      // never see the mark without the data.
      storage.S(catalogs);
      storage.F(BTl.Root, null, null, null, BTB.ShouldCache);
      this.Log(3, "Cached catalogs, count: {0}.", KK.aM(catalogs.Length));
    }

    /// <summary>Retrieve the cached schema list from metadata storage.</summary>
    /// <param name="catalog">The specified catalog while retrieving schemas, or NULL for all catalogs.</param>
    /// <returns>An array of <see cref="NlN" /> containing schema metadata.</returns>
    public override NlN[] GZ(string catalog)
    {
      var storage = Y();

      if (!storage.S(BTl.Root, null, null, null))
      {
        throw new BTe("Expired", "Schemas");
      }

      var schemas = storage.F(catalog);
      if (schemas != null)
      {
        this.Log(3, "Retrieved cached schemas for '{0}', cached count: {1}.", catalog, KK.aM(schemas.Length));
      }
      else
      {
        this.Log(3, "Retrieved cached schemas for '{0}' failed.", catalog);
      }
      return schemas;
    }

    /// <summary>Store the retrieved schema list to metadata storage.</summary>
    /// <param name="catalog">The specified catalog while retrieving schemas, or NULL for all catalogs.</param>
    /// <param name="schemas">The received schema list, which associated with current connection and specified catalog.</param>
    public override void Or(string catalog, NlN[] schemas)
    {
      var storage = Y();

      // An empty schema list leaves the Root mark untouched, so the catalog listing is not marked
      // complete from an empty answer.
      if (schemas.Length > 0)
      {
        var schemaCacheOptimized = this.bsl.ey(BZK.SchemaCacheOptimized, false);
        storage.R(catalog, schemas);
        // Root is marked CacheOnly only when the schemas were fetched for one named catalog and
        // the optimized schema cache is on, because then the result is partial. All other cases
        // mark it ShouldCache.
        storage.F(BTl.Root, null, null, null, catalog == null || !schemaCacheOptimized ? BTB.ShouldCache : BTB.CacheOnly);
      }

      // The catalog entry is marked even when no schemas came back, so an empty catalog is
      // remembered as empty.
      storage.F(BTl.Catalog, catalog, null, null, BTB.ShouldCache);
      this.Log(3, "Cached schemas for '{0}', count: {1}.", catalog, KK.aM(schemas.Length));
    }

    /// <summary>Retrieve a list of cached table metadata from metadata storage.</summary>
    /// <param name="catalog">The specified catalog name of the table.</param>
    /// <param name="schema">The specified schema name of the table.</param>
    /// <param name="table">The specified table, NULL for all tables.</param>
    /// <param name="types">The specified table types, or NULL for all types.</param>
    /// <returns>An array of <see cref="Nly" /> containing table metadata.</returns>
    public override Nly[] jq(string catalog, string schema, string table, string[] types)
    {
      var storage = Y();

      if (!storage.S(BTl.Root, null, null, null))
      {
        throw new BTe("Expired", "Tables");
      }

      var tables = storage.A(catalog, schema, table, types);
      if (tables != null)
      {
        this.Log(3, "Retrieved cached tables for '{0}.{1}.{2}', results count: {3}.", catalog, schema, table, KK.aM(tables.Length));
      }
      else
      {
        this.Log(3, "Retrieved cached tables for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return tables;
    }

    /// <summary>Store the retrieved table list to metadata storage.</summary>
    /// <param name="catalog">The specified catalog name of the tables.</param>
    /// <param name="schema">The specified schema name of the tables, can be NULL if the provider doesn't support.</param>
    /// <param name="table">The specified table while retrieving tables, NULL for all tables.</param>
    /// <param name="types">The specified table types, or NULL for all types.</param>
    /// <param name="tables">The received table list, which associated with current connection and specified catalog.</param>
    public override void P(string catalog, string schema, string table, string[] types, Nly[] tables)
    {
      var storage = Y();

      if (tables.Length > 0)
      {
        storage.X(catalog, schema, tables);

        // When the edition cache options list "Tables", the Root entry and the all-catalog entry
        // are always marked ShouldCache, whichever optimization flags are set.
        if (KK.aE((string[])this.bsl.OK(BZK.EditionCacheOptions), "Tables") > -1)
        {
          storage.F(BTl.Root, null, null, null, BTB.ShouldCache);
          storage.F(BTl.Catalog, null, null, null, BTB.ShouldCache);
        }
        else
        {
          var schemaCacheOptimized = this.bsl.ey(BZK.SchemaCacheOptimized, false);
          var tableColumnsCacheOptimized = this.bsl.ey(BZK.TableColumnsCacheOptimized, false);

          // With the optimized schema cache on, a table load only marks Root as CacheOnly, because
          // it does not prove the schema list is complete.
          storage.F(BTl.Root, null, null, null, schemaCacheOptimized ? BTB.CacheOnly : BTB.ShouldCache);
          storage.F(BTl.Catalog, catalog, null, null, tableColumnsCacheOptimized ? BTB.CacheOnly : BTB.ShouldCache);
          // Every schema entry is marked ShouldCache only for an unfiltered load: no table name,
          // no type filter, and no optimized narrowing by catalog or schema.
          if (!((schemaCacheOptimized && catalog != null) || (tableColumnsCacheOptimized && schema != null) || table != null || types != null))
          {
            storage.C(BTl.Schema, BTB.ShouldCache);
          }
        }
      }
      // A listing filtered to one table name is partial, so its schema entry is marked CacheOnly.
      // A listing for all tables is marked ShouldCache. This runs even when no tables came back.
      storage.F(BTl.Schema, catalog, schema, types, table == null ? BTB.ShouldCache : BTB.CacheOnly);
      this.Log(3, "Cached tables for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, KK.aM(tables.Length));
    }

    /// <summary>Cache specified table.</summary>
    /// <param name="table">The specified table to cache.</param>
    public override void Vj(Nly table)
    {
      var storage = Y();
      var catalog = table.o();
      var schema = table.E();
      // A single table is added without touching the Root or Catalog marks. It is then recorded
      // only as CacheOnly under its schema, filtered to its own type.
      storage.X(catalog, schema, new Nly[] { table });
      storage.F(BTl.Schema, catalog, schema, new string[] { table.W() }, BTB.CacheOnly);
      this.Log(3, "Cached specified table '{0}.{1}.{2}'.", table.o(), table.E(), table.I());
    }

    /// <summary>Retrieve the cached procedure list from metadata storage.</summary>
    /// <param name="catalog">The specified catalog name of the procedures.</param>
    /// <param name="schema">The specified schema name of the procedures, can be NULL if the provider doesn't support.</param>
    /// <param name="procedure">The specified procedure, or NULL for all procedures.</param>
    /// <returns>An array of <see cref="NlQ" /> containing procedure metadata.</returns>
    public override NlQ[] ee(string catalog, string schema, string procedure)
    {
      var storage = Y();

      if (!storage.S(BTl.Root, null, null, null))
      {
        throw new BTe("Expired", "Procedures");
      }

      var procedures = storage.L(catalog, schema, procedure);
      if (procedures != null)
      {
        this.Log(3, "Retrieved cached procedures for '{0}.{1}.{2}, result count: {3}.'", catalog, schema, procedure, KK.aM(procedures.Length));
      }
      else
      {
        this.Log(3, "Retrieved cached procedures for '{0}.{1}.{2}' failed.", catalog, schema, procedure);
      }
      return procedures;
    }

    /// <summary>Store the retrieved procedure list to metadata storage.</summary>
    /// <param name="catalog">The specified catalog name of the procedures.</param>
    /// <param name="schema">The specified schema name of the procedures, can be NULL if the provider doesn't support.</param>
    /// <param name="procedure">The specified procedure while retrieving procedures, NULL for all procedures.</param>
    /// <param name="procedures">The received procedure list, which associated with current connection and specified catalog.</param>
    public override void jw(string catalog, string schema, string procedure, NlQ[] procedures)
    {
      var storage = Y();
      storage.Y(catalog, schema, procedures);
      // As with tables, a load for one named procedure is partial and is marked CacheOnly.
      storage.F(BTl.Procedure, catalog, schema, null, procedure == null ? BTB.ShouldCache : BTB.CacheOnly);
      this.Log(3, "Cached procedures for '{0}.{1}.{2}', count: {3}.", catalog, schema, procedure, KK.aM(procedures.Length));
    }

    /// <summary>Retrieve a list of cached column metadata from metadata storage.</summary>
    /// <param name="catalog">The specified catalog name of the columns.</param>
    /// <param name="schema">The specified schema name of the columns.</param>
    /// <param name="table">The specified table name of the columns.</param>
    /// <returns>An array of <see cref="BZN" /> containing column metadata.</returns>
    public override BZN[] eO(string catalog, string schema, string table)
    {
      var storage = Y();

      // Unlike the listing lookups, the per-table lookups check the expiry of their own entry
      // rather than Root.
      if (!storage.S(BTl.Columns, catalog, schema, table))
      {
        throw new BTe("Expired", "Columns");
      }

      var columns = storage.M(catalog, schema, table);
      if (columns != null)
      {
        this.Log(3, "Retrieved cached columns for '{0}.{1}.{2}', result count: {3}.", catalog, schema, table, KK.aM(columns.Length));
      }
      else
      {
        this.Log(3, "Retrieved cached columns for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return columns;
    }

    /// <summary>Store the retrieved column list to metadata storage.</summary>
    /// <param name="catalog">The specified catalog name of the columns.</param>
    /// <param name="schema">The specified schema name of the columns.</param>
    /// <param name="table">The specified table name of the columns.</param>
    /// <param name="columns">The received column list, which associated with current connection.</param>
    public override void jm(string catalog, string schema, string table, BZN[] columns)
    {
      var storage = Y();
      // When the edition cache options list "Columns", partitioning is forced on. Otherwise the
      // SenseTableColumnPartitioning option decides, and it defaults to off.
      var senseColumnPartitioning = KK.aE((string[])this.bsl.OK(BZK.EditionCacheOptions), "Columns") > -1
        ? true
        : this.bsl.ey(BZK.SenseTableColumnPartitioning, false);
      if (senseColumnPartitioning)
      {
        // When partitioned, the columns are grouped and stored under their own tables, even if the
        // batch holds columns of several tables. The returned matching subset is not used here.
        this.CachePartitionedColumns(columns, storage, catalog, schema, table);
      }
      else
      {
        storage.M(catalog, schema, table, columns);
      }
      this.Log(3, "Cached columns for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, KK.aM(columns.Length));
    }

    /// <summary>Cache specified columns and sense column partition list.</summary>
    /// <param name="table">The table the columns belong to.</param>
    /// <param name="columns">The columns to cache.</param>
    public override void OG(Bsy table, BZN[] columns)
    {
      // This follows the same rule as jm. The only difference is that the names come from the
      // table object.
      var storage = Y();
      var senseColumnPartitioning = KK.aE((string[])this.bsl.OK(BZK.EditionCacheOptions), "Columns") > -1
        ? true
        : this.bsl.ey(BZK.SenseTableColumnPartitioning, false);
      var catalog = table.R();
      var schema = table.E();
      var tableName = table.D();
      if (senseColumnPartitioning)
      {
        this.CachePartitionedColumns(columns, storage, catalog, schema, tableName);
      }
      else
      {
        storage.M(catalog, schema, tableName, columns);
      }
      this.Log(3, "Cached specified columns for '{0}.{1}.{2}', count: {3}.", catalog, schema, tableName, KK.aM(columns.Length));
    }

    /// <summary>Retrieve a list of cached procedure parameter list from metadata storage.</summary>
    /// <param name="catalog">The specified catalog name of the procedure.</param>
    /// <param name="schema">The specified schema name of the procedure.</param>
    /// <param name="procedure">The specified procedure name.</param>
    /// <returns>An array of <see cref="NlG" /> containing procedure parameter metadata.</returns>
    public override NlG[] ea(string catalog, string schema, string procedure)
    {
      var storage = Y();

      if (!storage.S(BTl.Parameters, catalog, schema, procedure))
      {
        // Note that a parameter miss reports the object type "Procedures", not "Parameters".
        throw new BTe("Expired", "Procedures");
      }

      var parameters = storage.A(catalog, schema, procedure);
      if (parameters != null)
      {
        this.Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, procedure, KK.aM(parameters.Length));
      }
      else
      {
        this.Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.", catalog, schema, procedure);
      }
      return parameters;
    }

    /// <summary>Store the procedure parameter list to metadata storage.</summary>
    /// <param name="catalog">The specified catalog name of the procedure.</param>
    /// <param name="schema">The specified schema name of the procedure.</param>
    /// <param name="procedure">The specified procedure name.</param>
    /// <param name="parameters">The procedure parameter list associated with current connection and specified procedure.</param>
    public override void jP(string catalog, string schema, string procedure, NlG[] parameters)
    {
      var storage = Y();
      storage.L(catalog, schema, procedure, parameters);
      this.Log(3, "Cached SpParameter for '{0}.{1}.{2}', count: {3}.", catalog, schema, procedure, KK.aM(parameters.Length));
    }

    /// <summary>Retrieve a list of cached index list from metadata storage.</summary>
    /// <param name="catalog">The specified catalog name of the indexes.</param>
    /// <param name="schema">The specified schema name of the indexes.</param>
    /// <param name="table">The specified table name of the indexes.</param>
    /// <returns>An array of <see cref="BZU" /> containing index metadata.</returns>
    public override BZU[] er(string catalog, string schema, string table)
    {
      var storage = Y();

      if (!storage.S(BTl.Indexes, catalog, schema, table))
      {
        throw new BTe("Expired", "Indexes");
      }

      var indexes = storage.J(catalog, schema, table);
      if (indexes != null)
      {
        this.Log(3, "Retrieved cached indexes for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, KK.aM(indexes.Length));
      }
      else
      {
        this.Log(3, "Retrieved cached indexes for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return indexes;
    }

    /// <summary>Retrieve a list of cached primary key list from metadata storage.</summary>
    /// <param name="catalog">The specified catalog name of the primary table.</param>
    /// <param name="schema">The specified schema name of the primary table.</param>
    /// <param name="table">The specified primary table name.</param>
    /// <returns>An array of <see cref="BZv" /> containing primary key metadata.</returns>
    public override BZv[] eG(string catalog, string schema, string table)
    {
      var storage = Y();

      if (!storage.S(BTl.PrimaryKeys, catalog, schema, table))
      {
        throw new BTe("Expired", "PrimaryKeys");
      }

      var primaryKeys = storage.U(catalog, schema, table);
      if (primaryKeys != null)
      {
        this.Log(3, "Retrieved cached primary keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, KK.aM(primaryKeys.Length));
      }
      else
      {
        this.Log(3, "Retrieved cached primary keys for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return primaryKeys;
    }

    /// <summary>Store the primary key list to local memory storage.</summary>
    /// <param name="catalog">The specified catalog name of the primary table.</param>
    /// <param name="schema">The specified schema name of the primary table.</param>
    /// <param name="table">The specified primary table name.</param>
    /// <param name="primaryKeys">The primary key list associated with current connection and specified primary table.</param>
    public override void jK(string catalog, string schema, string table, BZv[] primaryKeys)
    {
      var storage = Y();
      storage.o(catalog, schema, table, primaryKeys);
      this.Log(3, "Cached primary keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, KK.aM(primaryKeys.Length));
    }

    /// <summary>Retrieve a list of cached foreign key list from metadata storage.</summary>
    /// <param name="catalog">The specified catalog name of the foreign table.</param>
    /// <param name="schema">The specified schema name of the foreign table.</param>
    /// <param name="table">The specified foreign table name.</param>
    /// <param name="type">The specified type of the foreign keys, 1 for imported foreign keys, otherwise exported foreign keys.</param>
    /// <returns>An array of <see cref="BZh" /> containing foreign key metadata.</returns>
    public override BZh[] jh(string catalog, string schema, string table, int type)
    {
      var storage = Y();
      // Any type other than 1 means exported foreign keys. Both the expiry check and the lookup
      // use the same mapped kind.
      var bType = type == 1 ? BTl.ImportedForeignKeys : BTl.ExportedForeignKeys;

      if (!storage.S(bType, catalog, schema, table))
      {
        throw new BTe("Expired", "ForeignKeys");
      }

      var foreignKeys = storage.H(catalog, schema, table, bType);
      if (foreignKeys != null)
      {
        this.Log(3, "Retrieved cached foreign keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, KK.aM(foreignKeys.Length));
      }
      else
      {
        this.Log(3, "Retrieved cached foreign keys for '{0}.{1}.{2}' failed.", catalog, schema, table);
      }
      return foreignKeys;
    }

    /// <summary>Store the index list to local memory storage.</summary>
    /// <param name="catalog">The specified catalog name of the indexes.</param>
    /// <param name="schema">The specified schema name of the indexes.</param>
    /// <param name="table">The specified table name of the indexes.</param>
    /// <param name="indexes">The index list associated with current connection and specified table.</param>
    public override void jB(string catalog, string schema, string table, BZU[] indexes)
    {
      var storage = Y();
      storage.Q(catalog, schema, table, indexes);
      this.Log(3, "Cached indexes for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, KK.aM(indexes.Length));
    }

    /// <summary>Store the foreign key list to local memory storage.</summary>
    /// <param name="catalog">The specified catalog name of the foreign table.</param>
    /// <param name="schema">The specified schema name of the foreign table.</param>
    /// <param name="table">The specified foreign table name.</param>
    /// <param name="type">The specified type of the foreign keys, 1 for imported foreign keys, otherwise exported foreign keys.</param>
    /// <param name="foreignKeys">The foreign key list associated with current connection and specified foreign table.</param>
    public override void B(string catalog, string schema, string table, int type, BZh[] foreignKeys)
    {
      var storage = Y();
      storage.U(catalog, schema, table, type, foreignKeys);
      this.Log(3, "Cached foreign keys for '{0}.{1}.{2}', count: {3}.", catalog, schema, table, KK.aM(foreignKeys.Length));
    }

    /// <summary>Retrive the count of cached catalogs, schemas, tables and columns.</summary>
    /// <param name="objectType">The object type to retrieve, catalog, schema, table, column, procedure, index, primarykey, foreignkey, exportedforeignkey.</param>
    /// <param name="catalog">The catalog, can be NULL.</param>
    /// <param name="schema">The schema, can be NULL.</param>
    /// <param name="table">The table,  can be NULL.</param>
    /// <returns>Count of <paramref name="objectType" /> specified catalog, schema and table or NULL, or NULL if not cached.</returns>
    public override Object ju(string objectType, string catalog, string schema, string table)
    {
      var storage = Y();

      // The requested object type maps to the entry one level above it. For example, "CATALOG"
      // counts what is recorded under Root and "TABLE" counts what is recorded under Schema. An
      // unrecognized type returns null.
      if ("ROOT".Equals(objectType))
        return storage.C(BTl.Table, catalog, schema, table);
      else if ("CATALOG".Equals(objectType))
        return storage.C(BTl.Root, catalog, schema, table);
      else if ("SCHEMA".Equals(objectType))
        return storage.C(BTl.Catalog, catalog, schema, table);
      else if ("TABLE".Equals(objectType))
        return storage.C(BTl.Schema, catalog, schema, table);
      else if ("VIEW".Equals(objectType))
        return storage.C(BTl.View, catalog, schema, table);
      else if ("PROCEDURE".Equals(objectType))
        return storage.C(BTl.Procedure, catalog, schema, table);
      else if ("COLUMNS".Equals(objectType))
        return storage.C(BTl.Columns, catalog, schema, table);
      else if ("INDEXES".Equals(objectType))
        return storage.C(BTl.Indexes, catalog, schema, table);
      else if ("PARAMETERS".Equals(objectType))
        return storage.C(BTl.Parameters, catalog, schema, table);
      else if ("PRIMARYKEYS".Equals(objectType))
        return storage.C(BTl.PrimaryKeys, catalog, schema, table);
      else if ("IMPORTED_FOREIGNKEYS".Equals(objectType))
        return storage.C(BTl.ImportedForeignKeys, catalog, schema, table);
      else if ("EXPORTED_FOREIGNKEYS".Equals(objectType))
        return storage.C(BTl.ExportedForeignKeys, catalog, schema, table);
      return null;
    }

    /// <summary>Retrieve cached object from memory.</summary>
    /// <param name="objectType">The object type to retrieve, CATALOG, SCHEMA, TABLE, COLUMNS, INDEXES, PARAMETERS, PROCEDURE, PRIMARYKEYS, FOREIGNKEYS, EXPORTEDFOREIGNKEYS.</param>
    /// <param name="catalog">The specified catalog, can be NULL.</param>
    /// <param name="schema">The specified schema, can be NULL.</param>
    /// <param name="table">The specified table, can be NULL.</param>
    /// <returns>Designated object by <paramref name="objectType" />, <paramref name="catalog" />, <paramref name="schema" /> and <paramref name="table" />, or NULL if not cached.</returns>
    public override Object js(string objectType, string catalog, string schema, string table)
    {
      var storage = Y();

      // This uses the same one-level-up mapping as ju. "ROOT" is not accepted here and returns
      // null.
      if ("CATALOG".Equals(objectType))
        return storage.I(BTl.Root, catalog, schema, table);
      else if ("SCHEMA".Equals(objectType))
        return storage.I(BTl.Catalog, catalog, schema, table);
      else if ("TABLE".Equals(objectType))
        return storage.I(BTl.Schema, catalog, schema, table);
      else if ("VIEW".Equals(objectType))
        return storage.I(BTl.View, catalog, schema, table);
      else if ("PROCEDURE".Equals(objectType))
        return storage.I(BTl.Procedure, catalog, schema, table);
      else if ("COLUMNS".Equals(objectType))
        return storage.I(BTl.Columns, catalog, schema, table);
      else if ("INDEXES".Equals(objectType))
        return storage.I(BTl.Indexes, catalog, schema, table);
      else if ("PARAMETERS".Equals(objectType))
        return storage.I(BTl.Parameters, catalog, schema, table);
      else if ("PRIMARYKEYS".Equals(objectType))
        return storage.I(BTl.PrimaryKeys, catalog, schema, table);
      else if ("IMPORTED_FOREIGNKEYS".Equals(objectType))
        return storage.I(BTl.ImportedForeignKeys, catalog, schema, table);
      else if ("EXPORTED_FOREIGNKEYS".Equals(objectType))
        return storage.I(BTl.ExportedForeignKeys, catalog, schema, table);
      return null;
    }

    /// <summary>Retrieve the cache duration, in seconds.</summary>
    /// <param name="defaultDuration">Default cache duration, in seconds.</param>
    /// <returns>The cache duration, in seconds.</returns>
    private int GetCacheDuration(int defaultDuration)
    {
      // If the value is blank, the default is used. If it is not numeric, either Rs falls back to
      // the default or an RSBException is logged, and the default is returned below.
      var cacheDuration = this.bsl.OP("schemacacheduration");
      try
      {
        return KK.aG(cacheDuration) ? defaultDuration : KK.Rs(cacheDuration, defaultDuration);
      }
      catch (MelmeTro.RSBException)
      {
        // The error is only logged, so a bad value never stops the connection from being built.
        this.bsl.jr(3, yN.Bw, "The QueryCache property requires a numeric value.");
      }
      return defaultDuration;
    }

    /// <summary>Retrieve the in-memory metadata storage.</summary>
    /// <returns>Instance of <see cref="BTN" /> for current connection.</returns>
    internal BTN Y()
    {
      // The first read is made without the lock, so repeated lookups do not contend. The lock is
      // taken only when no store was found.
      var storageId = GetStorageId();
      var storage = storages.b(storageId);
      if (storage != null)
        return storage;
      lock (storagesLock)
      {
        // The key is checked again under the lock, so two threads missing together still share a
        // single store.
        if (storages.ContainsKey(storageId))
          return storages.b(storageId);
        storage = new BTN(this.bsl, this.duration);
        storages.rB(storageId, storage);
        return storage;
      }
    }

    /// <summary>Retrieve the unique ID of current connection, for cached metadata storage.</summary>
    /// <returns>The unique ID of current connection, for cached metadata storage.</returns>
    private string GetStorageId()
    {
      // The ID is built on first use and then kept for the life of this instance, even if the
      // connection changes afterwards.
      if (KK.aG(this.n))
      {
        this.n = BuildStorageId();
      }
      return this.n;
    }

    /// <summary>Aggregate the unique ID of current connection, for cached metadata storage.</summary>
    /// <returns>The aggregated unique ID of current connection, for cached metadata storage.</returns>
    private string BuildStorageId()
    {
      var connection = this.bsl.fY();
      // Upper-casing means that connection strings differing only in letter case share one store.
      return connection.ToUpper();
    }

    /// <summary>Sort and associate columns with catalog, schema and table name, for optimized cache.</summary>
    /// <param name="columns">The columns of the specified table.</param>
    /// <param name="storage">The storage to cache the grouped columns in, can be NULL.</param>
    /// <param name="catalog">The specified catalog name of the columns.</param>
    /// <param name="schema">The specified schema name of the columns.</param>
    /// <param name="table">The specified table name of the columns.</param>
    private BZN[] CachePartitionedColumns(BZN[] columns, BTN storage, String catalog, String schema, String table)
    {
      var matchedColumns = new BmU<BZN>();
      // This breaks a possibly mixed batch into one group per table, so each table's columns can
      // be stored under their own key.
      var columnGroups = cacheColumns(columns);
      foreach (var qualifiedTableName in columnGroups.Keys)
      {
        var tableColumns = columnGroups.wK(qualifiedTableName);
        // With a null storage, the method only filters and stores nothing.
        if (storage != null)
        {
          // Each group is stored under the catalog, schema and table of its first column. All
          // columns in a group share that table.
          storage.M(tableColumns.iu(0).S(), tableColumns.iu(0).F(), tableColumns.iu(0).o(), tableColumns.o(typeof(BZN)));
        }
        var matched = true;
        // A blank catalog, schema or table argument matches any value. Otherwise the names are
        // compared with KK.Rd, and any mismatch excludes that group.
        if (!KK.aG(catalog) && !KK.Rd(tableColumns.iu(0).S(), catalog) || !KK.aG(schema) && !KK.Rd(tableColumns.iu(0).F(), schema) || !KK.aG(table) && !KK.Rd(tableColumns.iu(0).o(), table))
        {
          matched = false;
        }
        if (matched)
        {
          matchedColumns.R((ICollection<BZN>)tableColumns);
        }
      }
      return matchedColumns.o(typeof(BZN));
    }

    /// <summary>Group columns by qualified table name.</summary>
    /// <param name="columns">The columns of the specified table.</param>
    /// <returns>The columns mapped by qualified table name.</returns>
    private NmF<string, BmU<BZN>> cacheColumns(BZN[] columns)
    {
      // Group keys are compared without regard to case, so columns whose table names differ only
      // in case fall into one group.
      var groups = new NmF<string, BmU<BZN>>(StringComparer.CurrentCultureIgnoreCase);
      foreach (var column in columns)
      {
        // The qualified name is kept in a field across calls. A run of columns from the same table
        // reuses it, and the name is only rebuilt when the table changes.
        if (this.qualifiedName == null)
        {
          this.qualifiedName = BTN.b(column.S(), column.F(), column.o());
        }
        else if (this.IsDifferentTable(column.S(), column.F(), column.o()))
        {
          this.qualifiedName = BTN.b(column.S(), column.F(), column.o());
        }
        // If the same table reappears later in the batch, its columns join the existing group
        // instead of starting a new one.
        if (groups.ContainsKey(this.qualifiedName))
        {
          groups.wK(this.qualifiedName).Add(column);
        }
        else
        {
          var tableColumns = new BmU<BZN>();
          tableColumns.Add(column);
          groups.rs(this.qualifiedName, tableColumns);
        }
      }
      return groups;
    }

    /// <summary>Determine whether catalog, schema and table differ from the last qualified table name.</summary>
    /// <param name="catalog">The specified catalog.</param>
    /// <param name="schema">The specified schema.</param>
    /// <param name="table">The specified table.</param>
    /// <returns>TRUE if any of catalog, schema and table differs, or FALSE.</returns>
    private bool IsDifferentTable(string catalog, string schema, string table)
    {
      // The walk goes backwards over the last qualified name, table part first, then schema, then
      // catalog. '\0' characters are skipped as separators, and each name character is compared in
      // upper case. This means the stored name must hold upper-case letters to match.
      var iter = table.Length - 1;
      var q = this.qualifiedName.Length - 1;
      // A name longer than the stored one counts as a different table.
      while (iter >= 0)
      {
        if (q < 0)
          return true;
        char c = this.qualifiedName[q];
        if (c == '\0')
        {
          q--;
        }
        else if (c != char.ToUpper(table[iter]))
        {
          return true;
        }
        else
        {
          iter--;
          q--;
        }
      }
      if (KK.aG(schema) && KK.aG(catalog))
      {
        // When the schema and catalog are blank, any non-separator character left beyond
        // position 0 means the previous name had more parts, so the table counts as different.
        return q > 0 && this.qualifiedName[q] != '\0' ? true : false;
      }
      iter = KK.aG(schema) ? -1 : schema.Length - 1;
      while (iter >= 0)
      {
        if (q < 0)
          return true;
        char c = this.qualifiedName[q];
        if (c == '\0')
        {
          q--;
        }
        else if (c != char.ToUpper(schema[iter]))
        {
          return true;
        }
        else
        {
          iter--;
          q--;
        }
      }
      if (KK.aG(catalog))
      {
        // The same rule applies when the catalog is blank. Leftover qualified-name characters mean
        // a different table.
        return q > 0 && this.qualifiedName[q] != '\0' ? true : false;
      }
      iter = catalog.Length - 1;
      while (iter >= 0)
      {
        if (q < 0)
          return true;
        char c = this.qualifiedName[q];
        if (c == '\0')
        {
          q--;
        }
        else if (c != char.ToUpper(catalog[iter]))
        {
          return true;
        }
        else
        {
          iter--;
          q--;
        }
      }
      // After all three parts have matched, leftover characters still count as a difference.
      return q > 0 && this.qualifiedName[q] != '\0' ? true : false;
    }

    /// <summary>Write a message to the runtime log.</summary>
    private void Log(int level, string message, params object[] args)
    {
      // When the connection supplies no runtime log, logging is skipped silently.
      if (this.runtimeLog != null)
        this.runtimeLog.q(level, (yB)yN.BV.C(this.bsl.X()), message, args);
    }
  }
}
