/*
 * Answers column and table lookups from a MetadataCache when a table name is given, and asks the
 * inner layer otherwise. When no inner layer exists, it returns empty arrays.
 */
using System;
using System.Linq;

namespace QueryEngine {
  internal class FilteredMetadataProvider : ForwardingBase {
    private MetadataCache cache;
    private bool passTableName;
    private ISessionContext context;

    public FilteredMetadataProvider(ISessionContext sessionContext, IExecutionSource source, MetadataCache metadataCache) : base(sessionContext, source) {
      context = sessionContext;
      cache = metadataCache;
      // Read once per instance from the shared option map, with false as the default, so later
      // option changes do not affect an existing provider.
      passTableName = OperationRegistry.OptionMap.GetBool(ConnectionOption.PushTableNameToIndexQuery, false);
    }

    public override IColumnInfo[] GetProcedures(string catalog, string schema, string table, string column) {
      if (!StringUtil.IsNullOrEmpty(table)) {
        // Catalog and schema are completed from the session context before the cache lookup, and
        // they stay completed for the inner call below.
        catalog = StringUtil.Coalesce(catalog, ((IResultSource)context).GetCatalogName());
        schema = StringUtil.Coalesce(schema, ((IResultSource)context).GetSchemaName());
        IColumnInfo[] cached = cache.GetColumns(catalog, schema, table);
        if (cached != null) {
          return cached;
        }
      }

      IColumnInfo[] columns;
      if (innerLayer != null) {
        columns = innerLayer.GetProcedures(catalog, schema, table, column);
      } else {
        columns = new IColumnInfo[0];
      }

      return columns;
    }

    public override ITableEntry[] GetIndexes(string catalog, string schema, string table, string[] tableTypes) {
      if (!StringUtil.IsNullOrEmpty(table)) {
        catalog = StringUtil.Coalesce(catalog, ((IResultSource)context).GetCatalogName());
        schema = StringUtil.Coalesce(schema, ((IResultSource)context).GetSchemaName());
        ITableEntry cached = cache.GetTable(catalog, schema, table);
        if (cached != null) {
          // A cached table is returned only if no type filter is given or the filter contains its
          // type; otherwise the inner layer is asked.
          if (tableTypes == null || StringUtil.Contains(tableTypes, cached.GetTableType())) {
            ITableEntry[] single = new ITableEntry[1];
            single[0] = cached;
            return single;
          }
        }
      }

      ITableEntry[] entries;
      if (innerLayer != null) {
        // Unless PushTableNameToIndexQuery was set, table is passed as null, so the inner layer
        // receives no table name to narrow its result.
        entries = innerLayer.GetIndexes(catalog, schema, passTableName ? table : null, tableTypes);
      } else {
        entries = new ITableEntry[0];
      }

      return entries;
    }
  }
}
