/*
 * Adds one table for each array path found in documents to the collection tables. cc loads
 * collectionNames when it is null or empty and reads every document of each collection through an
 * lmh reader. CollectArrayPaths records a dotted key for each non-empty array. Collection tables
 * come first, followed by one table per key, which gets the array-of-array properties when its
 * value starts with __. The path stack has to be pushed and popped in pairs around recursion so
 * that sibling keys do not pick up stale segments.
 */
namespace dgp220H {
    internal sealed class lvZ : lvK {
        private static Xma<string> ArrayTableProperties;
        private static Xma<string> ArrayOfArrayTableProperties;
        private Xma<string> collectionNames;
        private lmh documentSource;
        static lvZ() {
            ArrayTableProperties = new Xma<string>();
            ArrayOfArrayTableProperties = new Xma<string>();
            ArrayTableProperties.Add("____INTERNAL_TYPE");
            ArrayTableProperties.Add("____RELATIONAL_DATAMODEL_ARRAY");
            ArrayOfArrayTableProperties.Add("____INTERNAL_TYPE");
            ArrayOfArrayTableProperties.Add("____RELATIONAL_DATAMODEL_ARRAY_OF_ARRAY");
        }
        public override XcD[] cc() {
            avv<string, string> arrayPaths = new avv<string, string>();
            if (this.collectionNames == null || this.collectionNames.bc() == 0) {
                this.collectionNames = this.a();
            }
            aPP<string> path = new aPP<string>();
            for (int i = 0; i < this.collectionNames.bc(); i++) {
                string collection = this.collectionNames.Ay(i);
                lmh reader;
                // When documentSource is set, it serves every collection instead of a new lNh per
                // collection.
                if (documentSource != null) {
                    reader = documentSource;
                } else {
                    reader = new lNh(((lvP)this).a, p, collection);
                }
                // The collection name is pushed before scanning and popped in finally. A failing
                // collection is logged at level 0 and the loop continues with the next one.
                try {
                    try {
                        path.D(collection);
                        this.ScanDocuments(arrayPaths, reader, path);
                    } catch (System.Exception ex) {
                        ((lvP)this).a.Al(yh.FM(ex), 0);
                    }
                } finally {
                    path.w();
                }
            }
            Xmy tables = new Xmy();
            aPO<string> names = this.collectionNames.n();
            try {
                while (names.MoveNext()) {
                    string name = names.Current;
                    tables.n(new XcD(H, p, name, "TABLE", null, null, false, lvK.s));
                }
            } finally {
                if (names != null) {
                    ((System.IDisposable)names).Dispose();
                }
            }
            // The value stored for each key decides which property list its table receives.
            aPh keys = yh.FR<string, string>(arrayPaths);
            while (keys.Wr()) {
                string key = (string)keys.WH();
                string value = arrayPaths.v(key);
                if (value.StartsWith("__")) {
                    tables.n(new XcD(H, p, key, "TABLE", null, null, false, ArrayOfArrayTableProperties));
                } else {
                    tables.n(new XcD(H, p, key, "TABLE", null, null, false, ArrayTableProperties));
                }
            }
            return tables.B();
        }
        private void ScanDocuments(avv<string, string> arrayPaths, lmh reader, aPP<string> path) {
            while (reader.HF()) {
                lrw document = reader.Hu();
                CollectArrayPaths(document, arrayPaths, path);
            }
        }
        /// <summary>
        /// A non-empty node with E == 4 forms a key from the path segments and then node.h, with
        /// settings.x between parts. For example, segments orders and lines with h tags and x "."
        /// give orders.lines.tags. A key already present keeps its first value. The value gets the
        /// __ prefix when node.D.D is non-null with E == 4. Only the first item is searched for
        /// nested arrays, and node.h is pushed around each such recursion.
        /// </summary>
        private void CollectArrayPaths(lrw node, avv<string, string> arrayPaths, aPP<string> path) {
            if (node.E == 4) {
                if (node.w() == 0) {
                    return;
                }
                pathBuilder.B(0);
                for (int i = 0; i < path.T(); i++) {
                    string part = path.n(i);
                    if (pathBuilder.Wt() > 0) {
                        pathBuilder.ys(((lvP)this).a.j().x);
                    }
                    pathBuilder.ys(part);
                }
                if (pathBuilder.Wt() > 0) {
                    pathBuilder.ys(((lvP)this).a.j().x);
                }
                pathBuilder.ys(node.h);
                string key = pathBuilder.ToString();
                if (!arrayPaths.ContainsKey(key)) {
                    if (node.D.D != null && node.D.D.E == 4) {
                        arrayPaths.Y(key, "__" + key);
                    } else {
                        arrayPaths.Y(key, key);
                    }
                }
                lrw firstItem = node.R(0);
                for (int i = 0; i < firstItem.w(); i++) {
                    lrw child = firstItem.R(i);
                    if (child.E == 4) {
                        path.D(node.h);
                        CollectArrayPaths(child, arrayPaths, path);
                        path.w();
                    }
                }
            } else {
                // Other nodes with children push a non-null h so that descendants include it in
                // their keys, then recurse and pop it again.
                int count = node.w();
                if (count == 0) {
                    return;
                }
                if (node.h != null) {
                    path.D(node.h);
                }
                for (int i = 0; i < count; i++) {
                    CollectArrayPaths(node.R(i), arrayPaths, path);
                }
                if (node.h != null) {
                    path.w();
                }
            }
        }
        /// <summary>
        /// Shared by every call. Each array reads its key out before recursing, and the next array
        /// starts the builder over with B(0).
        /// </summary>
        private aKj pathBuilder = new aKj();
        public lvZ() {
        }
    }
}
