/*
 * Caches two of the base reader's schema lookups per connection, keyed by catalog, schema and
 * table as built by SchemaCache2.BuildKey. The first request for a key queries the connection
 * through the base class and stores the result, and later requests for that key are served from
 * the cache. The other lookups of the base reader are not overridden, so they reach the connection
 * on every call.
 */
using System.Linq;

namespace DataProvider
{
    internal sealed class CachingSchemaReader : SchemaReader3
    {
        /// <summary>
        /// Primary rows are stored wrapped in a ColumnInfoCollection, so a cache hit returns them
        /// through its ToArray.
        /// </summary>
        private readonly ConnectionProperties<string, ColumnInfoCollection> rowCache;
        private readonly ConnectionProperties<string, ColumnInfo2[]> parameterCache;
		public CachingSchemaReader(ConnectionContext connection) : base(connection) {
			rowCache = new ConnectionProperties<string, ColumnInfoCollection>();
			parameterCache = new ConnectionProperties<string, ColumnInfo2[]>();
		}

		public override ConnectionSettings5[] GetPrimaryRows(string catalog, string schema, string tableName) {
			string key = SchemaCache2.BuildKey(catalog, schema, tableName);
			ConnectionSettings5[] retObject;
			if (rowCache.ContainsKey(key)) {
				retObject = rowCache.j(key).ToArray();
			} else {
				retObject = base.GetPrimaryRows(catalog, schema, tableName);
				rowCache.I(key, new ColumnInfoCollection(retObject));
			}
			return retObject;
		}
		public override ColumnInfo2[] GetQuaternaryRows(string catalog, string schema, string tableName) {
			string key = SchemaCache2.BuildKey(catalog, schema, tableName);
			ColumnInfo2[] retObject;
			// Parameter rows are stored as the array the base call returned, with no wrapper.
			if (parameterCache.ContainsKey(key)) {
				retObject = parameterCache.j(key);
			} else {
				retObject = base.GetQuaternaryRows(catalog, schema, tableName);
				parameterCache.I(key, retObject);
			}
			return retObject;
		}
    }
}
