/*
 * Lists collections and views for the database whose name is held in collectionName. Servers below
 * major version 3 are read through system.namespaces, and later servers through the
 * listCollections command. Results are kept in the tables and views lists and turned into
 * CollectionInfo arrays. From 4.0 a collection's validator is also fetched and parsed into its
 * remarks and type list. Read failures are logged rather than thrown, which leaves the lists
 * partly or wholly empty.
 */
using System;

namespace ApiScript.Translation {
    internal class StandardCollectionCatalog : CollectionCatalog {
        private ChunkList<string[]> tables = new ChunkList<string[]>();
        private ChunkList<string[]> views = new ChunkList<string[]>();
        public static ChunkList<string> NativeTableTypes;
        public static ChunkList<string> ViewTableTypes;
        /// <summary>
        /// Field set that reads only "name" from namespace rows; its "name" index selects that
        /// value from each cursor row.
        /// </summary>
        private static FieldPathNode NameField;

        static StandardCollectionCatalog() {
            NativeTableTypes = new ChunkList<string>();
            ViewTableTypes = new ChunkList<string>();
            string[] paths = new string[1];
            paths[0] = "name";
            string[] keys = new string[1];
            keys[0] = "name";
            NameField = FieldPathNode.ParsePaths(paths, keys);
            NativeTableTypes.Add("NativeTableType");
            NativeTableTypes.Add("Collection");
            ViewTableTypes.Add("NativeTableType");
            ViewTableTypes.Add("View");
        }

        private void ReadNamespaces(string database, ChunkList<string[]> names) {
            string source = "system.namespaces";
            FindRequest2 request = new FindRequest2(database, source, owner.GetSettings().SlaveOk);
            try {
                BsonWriter writer = new BsonWriter(null);
                writer.BeginDocument();
                writer.EndDocument();
                byte[] query = writer.ToByteArray();
                // The query is an empty document, so no namespace entry is filtered out by the
                // query itself.
                request.Query = query;
                CursorFetcher cursor = new CursorFetcher(owner, request, new PooledCursorFactory(owner.GetSettings(), NameField));
                string namespacePrefix = database + ".";
                while (cursor.MoveNext()) {
                    string name = (string) cursor.GetValue(NameField.GetIndexOf("name"));
                    // Index namespaces (those holding ".$") and names from other databases are
                    // skipped.
                    if (!name.Contains(".$") && name.StartsWith(namespacePrefix)) {
                        string[] entry = new string[1];
                        // The index just past the first dot is passed to StringUtility.A; e.g.
                        // "shop.orders" has its dot at 4, giving 5.
                        entry[0] = StringUtility.A(name, name.IndexOf(".") + 1);
                        names.Add(entry);
                    }
                }
                cursor.Close();
            }
            catch (Exception ex) {
                owner.Log(StringHelper.sY(ex), 0);
            }
        }

        private void ListCollections(string database, ChunkList<string[]> tables, ChunkList<string[]> views) {
            // Servers from 4.0 also return options.validator; the fields map to result indexes 0
            // for name, 1 for type and 2 for validator.
            bool withValidator = owner.GetSettings().MinServerVersion.CompareTo(ServerVersion.Version4_0) >= 0;
            FieldPathNode[] fields = null;
            if (withValidator) {
                string[] paths = new string[] { "name", "type", "options.validator" };
                string[] keys = new string[] { "name", "type", "options.validator" };
                fields = FieldPathNode.ParseNodeArray(paths, keys);
            } else {
                string[] paths = new string[] { "name", "type" };
                string[] keys = new string[] { "name", "type" };
                fields = FieldPathNode.ParseNodeArray(paths, keys);
            }
            try {
                CommandClient client = new CommandClient(owner);
                object[] args = new object[1];
                args[0] = database;
                ResultEnumerator results = client.OpenCursor("listCollections", fields, args);
                while (results.MoveNext()) {
                    string type = (string) results.GetValue(1);
                    // A row whose type SY matches "VIEW" goes to the views list, and every other
                    // type goes to tables.
                    ChunkList<string[]> target = StringHelper.SY("VIEW", type) ? views : tables;
                    // Rows with a validator get a two-element entry; the second element is the
                    // text GetTables later parses.
                    if (withValidator && results.GetValue(2) != null) {
                        string[] entry = new string[2];
                        entry[0] = (string) results.GetValue(0);
                        entry[1] = (string) results.GetValue(2);
                        target.Add(entry);
                    } else {
                        string[] entry = new string[1];
                        entry[0] = (string) results.GetValue(0);
                        target.Add(entry);
                    }
                }
            }
            catch (Exception ex) {
                owner.Log(StringHelper.sY(ex), 0);
            }
        }

        protected internal void ReadCollections(ChunkList<string[]> tables, ChunkList<string[]> views) {
            // Only the major number is compared, so e.g. a 2.6 minimum has major 2 and uses
            // system.namespaces, which never fills views.
            if (owner.GetSettings().MinServerVersion.Major < ServerVersion.Version3_0.Major) {
                this.ReadNamespaces(collectionName, tables);
            } else {
                this.ListCollections(collectionName, tables, views);
            }
        }

        public override CollectionInfo[] GetTables() {
            // The listing is read only while Fx() reports zero, so a database with no collections
            // is queried again on every call.
            if (tables.Fx() == 0) {
                ReadCollections(tables, views);
            }
            if (tables.Fx() == 0) {
                return new CollectionInfo[0];
            }
            // One parser serves every validator: it is created on first use, and later entries
            // call Z() on it first.
            JsonWriter parser = null;
            CollectionInfo[] result = new CollectionInfo[tables.Fx()];
            for (int index = 0; index < tables.Fx(); index++) {
                ChunkList<string> tableTypes = null;
                string[] entry = tables.xp(index);
                string name = entry[0];
                string validator = null;
                if (entry.Length > 1) {
                    validator = entry[1];
                }
                string remarks = null;
                // Only entries whose validator JJ does not treat as blank are parsed; the others
                // keep the shared NativeTableTypes list and null remarks.
                if (!StringHelper.JJ(validator)) {
                    try {
                        if (parser == null) {
                            parser = new JsonWriter();
                            ((JsonWriterBase) parser).r("");
                        } else {
                            parser.Z();
                        }
                        parser.w(validator);
                        var nodes = parser.t();
                        // When parsing yields nodes, the first node's d value becomes the remarks.
                        // The type list becomes a new list filled from NativeTableTypes, plus the
                        // "____$JSONSCHEMA" marker and the raw validator text.
                        if (nodes.w() > 0) {
                            remarks = nodes.w(0).d;
                            tableTypes = new ChunkList<string>();
                            tableTypes.m(NativeTableTypes);
                            tableTypes.Add("____$JSONSCHEMA");
                            tableTypes.Add(validator);
                        }
                    }
                    catch (ServerVersionException ex) {
                        string message = "Validation rule parsing failed on collection: {0}. The detailed JSON info: {1}.";
                        object[] args = new object[2];
                        args[0] = name;
                        args[1] = validator;
                        throw new Exception(ErrorMessages.Format(message, args), ex);
                    }
                }
                result[index] = new CollectionInfo(prefix, collectionName, name, "TABLE", null, remarks, false, tableTypes != null ? tableTypes : NativeTableTypes);
            }
            return result;
        }

        public override CollectionInfo[] GetViews() {
            if (views.Fx() == 0) {
                // tables is passed only while it is empty; otherwise a scratch list takes the
                // table rows, so a second read adds no duplicates to tables.
                ReadCollections(tables.Fx() == 0 ? tables : new ChunkList<string[]>(), views);
            }
            if (views.Fx() == 0) {
                return new CollectionInfo[0];
            }
            CollectionInfo[] result = new CollectionInfo[views.Fx()];
            for (int index = 0; index < views.Fx(); index++) {
                string[] entry = views.xp(index);
                string name = entry[0];
                // Every view gets the shared ViewTableTypes list and no remarks.
                result[index] = new CollectionInfo(prefix, collectionName, name, "VIEW", null, null, false, ViewTableTypes);
            }
            return result;
        }
    }
}
