/*
 * Extends the standard catalog by sampling the documents of every collection and reporting
 * qualifying array fields as extra tables. GetTables reads the collection names and walks each
 * sampled document with CollectArrays, which records each nested path in a map from table name to
 * a marked value. The result lists the collections first and then the nested tables. A "__" prefix
 * on a map value chooses between the two type lists built in the static constructor.
 */
using System;

namespace ApiScript.Translation {
    internal sealed class RelationalCollectionCatalog : StandardCollectionCatalog {
        private ChunkList<string[]> collections = new ChunkList<string[]>();
        private ISampleSource sampleSource;
        private static ChunkList<string> relationalArrayTypes;
        private static ChunkList<string> arrayObjectTypes;
        /// <summary>
        /// Buffer for building nested table names, shared by every CollectArrays call on this
        /// instance, so concurrent calls on one catalog would write into the same buffer.
        /// </summary>
        private PathBuilder pathBuilder = new PathBuilder();

        static RelationalCollectionCatalog() {
            relationalArrayTypes = new ChunkList<string>();
            arrayObjectTypes = new ChunkList<string>();
            relationalArrayTypes.Add("NativeTableType");
            relationalArrayTypes.Add("____RELATIONAL_DATAMODEL_ARRAY");
            arrayObjectTypes.Add("NativeTableType");
            arrayObjectTypes.Add("ArrayObject");
        }

        public override CollectionInfo[] GetTables() {
            if (collections.Fx() == 0) {
                // Views go into a scratch list; only table names are sampled here.
                ReadCollections(collections, new ChunkList<string[]>());
            }
            ColumnMap<string, string> nestedTables = new ColumnMap<string, string>();
            ObjectPool<string> path = new ObjectPool<string>();
            for (int index = 0; index < collections.Fx(); index++) {
                string name = collections.xp(index)[0];
                ISampleSource source = null;
                if (sampleSource != null) {
                    source = sampleSource;
                } else {
                    ConnectionSettings settings = owner.GetSettings();
                    if (settings.UseFindApi || settings.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0) {
                        source = new CollectionCursor(owner, collectionName, name);
                    } else {
                        source = new FindCommandCursor(owner, collectionName, name);
                    }
                }
                // A failure while sampling one collection is logged and the loop moves on, so that
                // collection's nested tables are missing while the others still report. The
                // finally block keeps path.r() paired with the path.y() call even after an
                // exception.
                try {
                    path.y(name);
                    CollectNestedTables(nestedTables, source, path);
                }
                catch (Exception ex) {
                    owner.Log(StringHelper.sY(ex), 0);
                }
                finally {
                    path.r();
                }
            }
            CollectionHandle result = new CollectionHandle();
            for (int index = 0; index < collections.Fx(); index++) {
                string[] entry = collections.xp(index);
                // Every listed collection becomes a TABLE with the native types, whether or not
                // its sampling succeeded.
                result.G(new CollectionInfo(prefix, collectionName, entry[0], "TABLE", null, null, false, StandardCollectionCatalog.NativeTableTypes));
            }
            KeyEnumerator keys = StringHelper.ks<string, string>(nestedTables);
            while (keys.Vk()) {
                string key = (string) keys.VS();
                string value = nestedTables.U(key);
                // Values marked "__" get the array-object types; the rest get the types carrying
                // the relational-array marker.
                if (value.StartsWith("__")) {
                    result.G(new CollectionInfo(prefix, collectionName, key, "TABLE", null, null, false, arrayObjectTypes));
                } else {
                    result.G(new CollectionInfo(prefix, collectionName, key, "TABLE", null, null, false, relationalArrayTypes));
                }
            }
            return result.y();
        }

        private void CollectNestedTables(ColumnMap<string, string> nestedTables, ISampleSource source, ObjectPool<string> path) {
            while (source.HasNextDocument()) {
                BsonNode document = source.GetNextDocument();
                CollectArrays(document, nestedTables, path);
            }
        }

        /// <summary>
        /// A type-3 node counts at once. A type-4 node counts when a type-3 node is reached through
        /// its chain of type-4 descendants, e.g. a type-4 node whose type-4 child holds a type-3
        /// node.
        /// </summary>
        private static bool ContainsDocument(BsonNode node) {
            if (node.Type == 3) {
                return true;
            }
            if (node.Type != 4) {
                return false;
            }
            for (int index = 0; index < node.ChildCount(); index++) {
                if (ContainsDocument(node.GetChildAt(index))) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when an array lies above the node; only array-object tables can read such a path.
        /// </summary>
        private static bool IsInsideArray(BsonNode node) {
            for (BsonNode parent = node.Parent; parent != null; parent = parent.Parent) {
                if (parent.Type == 4) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks direct children only: any type-3 or type-4 child makes the result false, and a
        /// node with no children gives true.
        /// </summary>
        private static bool HasOnlyScalars(BsonNode node) {
            for (int index = 0; index < node.ChildCount(); index++) {
                BsonNode child = node.GetChildAt(index);
                if (child.Type == 4 || child.Type == 3) {
                    return false;
                }
            }
            return true;
        }

        private void CollectArrays(BsonNode node, ColumnMap<string, string> nestedTables, ObjectPool<string> path) {
            if (node.Type == 4) {
                if (node.ChildCount() == 0) {
                    return;
                }
                // An array is skipped when a direct child is type 4 but ContainsDocument finds no
                // type-3 node below it; arrays of scalars only, or arrays holding a type-3 node,
                // go on.
                if (!(ContainsDocument(node) || HasOnlyScalars(node))) {
                    return;
                }
                // pathBuilder receives each path segment passed through EscapePathSegment, with
                // PeriodsSeparator between segments, and finally the escaped node name. For
                // example, with separator "_", path [orders] and field items, the result is
                // "orders_items", provided the escapes leave those names unchanged.
                this.pathBuilder.t(0);
                for (int index = 0; index < path.i(); index++) {
                    string segment = path.w(index);
                    if (this.pathBuilder.c() > 0) {
                        this.pathBuilder.MN(owner.GetSettings().PeriodsSeparator);
                    }
                    this.pathBuilder.MN(CollectionSchemaBase.EscapePathSegment(segment, owner.GetSettings().PeriodsSeparator));
                }
                if (this.pathBuilder.c() > 0) {
                    this.pathBuilder.MN(owner.GetSettings().PeriodsSeparator);
                }
                this.pathBuilder.MN(CollectionSchemaBase.EscapePathSegment(node.Name, owner.GetSettings().PeriodsSeparator));
                string tableName = this.pathBuilder.ToString();
                // The first classification of a name wins, and later documents with the same path
                // never change it. The value carries a "__" prefix when the node holds a type-3
                // node or sits below a type-4 node.
                if (!nestedTables.ContainsKey(tableName)) {
                    nestedTables.j(tableName, (ContainsDocument(node) || IsInsideArray(node) ? "__" : "") + tableName);
                }
                for (int index = 0; index < node.ChildCount(); index++) {
                    // A TypeDetector.K() of -1 scans every element; any other value stops at that
                    // index, e.g. 2 visits elements 0 and 1 only.
                    if (!(owner.GetSettings().TypeDetector.K() == -1 || index < owner.GetSettings().TypeDetector.K())) {
                        break;
                    }
                    BsonNode element = node.GetChildAt(index);
                    this.CollectChildArrays(node, element, nestedTables, path);
                }
            } else {
                int childCount = node.ChildCount();
                if (childCount == 0) {
                    return;
                }
                // A named non-array node adds its name to path around the recursion into its
                // children; an unnamed node adds no segment.
                if (node.Name != null) {
                    path.y(node.Name);
                }
                for (int index = 0; index < childCount; index++) {
                    CollectArrays(node.GetChildAt(index), nestedTables, path);
                }
                if (node.Name != null) {
                    path.r();
                }
            }
        }

        /// <summary>
        /// Descends only into type-3 and type-4 children of an element, under the array's name, so
        /// the element itself adds no segment; e.g. path [orders], array items and child array tags
        /// give orders, items, tags.
        /// </summary>
        private void CollectChildArrays(BsonNode array, BsonNode element, ColumnMap<string, string> nestedTables, ObjectPool<string> path) {
            for (int index = 0; index < element.ChildCount(); index++) {
                BsonNode child = element.GetChildAt(index);
                if (child.Type == 4 || child.Type == 3) {
                    path.y(array.Name);
                    CollectArrays(child, nestedTables, path);
                    path.r();
                }
            }
        }
    }
}
