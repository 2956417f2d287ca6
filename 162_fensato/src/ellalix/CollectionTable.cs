/*
 * Represents a table whose extended properties mark it as a collection, recording its collection
 * kind and exposing its source name and array paths from those properties. Array paths are read on
 * first request and then cached.
 */
using System;

namespace ellalix
{
    internal sealed class CollectionTable
        : CqlTable
    {
        private readonly TableInfo tableInfo;

        private object[] arrayPaths = null;
        public CollectionTable(TableInfo table, CollectionKind collectionKind)
            : base(table.GetSchema(), table.GetName())
        {
            kind = collectionKind;
            tableInfo = table;
        }

        public CollectionTable(TableInfo table)
            : this(table, CollectionKind.Array)
        {
        }

        public override string GetSourceName() {
            return tableInfo.GetExtendedProperty("____SOURCE_COLLECTION_NAME");
        }

        /// <summary>
        /// Returns the path stored under the first matching property key, in the order
        /// GetExtendedPropertyNames yields them; with no such keys the array is empty and indexing
        /// it throws IndexOutOfRangeException.
        /// </summary>
        public string GetFirstArrayPath() {
            if (this.arrayPaths == null) {
              LoadArrayPaths();
            }
              return ((string)this.arrayPaths[0]);
        }

        private void LoadArrayPaths() {
          var  pathKeys = new ValueList<string>();
          foreach (var key in tableInfo.GetExtendedPropertyNames())
          {
            if (key.StartsWith("____RELATIONAL_DATAMODEL_PATH_OF_ARRAY__#")) {
              pathKeys.Add(key);
            }
          }

          this.arrayPaths = new object[pathKeys.GetCount()];
          for (int pathIndex = 0; pathIndex < pathKeys.GetCount(); pathIndex++) {
            this.arrayPaths[pathIndex] = tableInfo.GetExtendedProperty(pathKeys.GetItem(pathIndex));
          }
        }
    }
}
