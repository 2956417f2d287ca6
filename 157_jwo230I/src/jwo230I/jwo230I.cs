using System;
using jwo230I;
namespace jwo230I {
using System;
using System.Collections.Generic;
using System.Collections;
    // Workday JSON node.
    //
    internal class DNz {
        private vv root;

        public DNz(vv obj) {
            this.root = obj;
        }

        public vv t() {
            vv node = this.root;
            return node;
        }

        // Set a scalar value at the given path.
        //
        //   buf - The node the path starts from.
        //   path - The path to where the value should be set.
        //   type - The type of the value.
        //   value - Value to set.
        //
        public void b(vv buf, Egx<object> path, int type, string value) {
            // The target is created if missing and forced into a scalar, even if it was a
            // container before.
            vv node = l(buf, path);
            node.a(vD<vv>.i);
            node.O(type);
            node.W(value);
        }

        // Replace the node at the given path with the parsed JSON value.
        //
        //   buf - The node the path starts from.
        //   path - The path to where the value should be set.
        //   json - The JSON text to set; an empty array when empty.
        //
        public void M(vv buf, Egx<object> path, string json) {
            vv source;
            // Empty text is treated as an empty JSON array, so the target ends up as an empty
            // container instead of a parse failure.
            if (Hw.Fe(json)) {
                source = new vv();
                source.a(vD<vv>.j);
                source.O(vD<vv>.s);
            } else {
                source = t(json).t();
            }
            // The target keeps its own name and position but takes the source's kind, and its old
            // value and children are cleared before the source's children are moved in and
            // re-parented.
            vv node = l(buf, path);
            node.a(source.n());
            node.O(vD<vv>.s);
            node.W(null);
            node.I();
            foreach (vv child in source.p()) {
                node.I(child);
                child.n(node);
            }
        }

        // Finds or makes a node at the "path" specified.
        public vv l(vv start, Egx<object> path) {
            vv current = start;
            for (int index = 0; index < path.cE(); index++) {
                string key = (string)path.vw(index);
                vv child = this.S(current, key);
                if (child == null) {
                    if (index == path.cE() - 1) {
                        // Not found, but it is the last one in the path, so create and return
                        child = new vv();
                        child.H(key);
                        child.n(current);
                        current.I(child);
                    } else {
                        child = this.M(key, current);
                    }
                }
                current = child;
            }
            vv result = current;
            return result;
        }

        /// <summary>
        /// The key is optional; a null key gives an unnamed container node, which is still attached
        /// to the parent.
        /// </summary>
        public vv M(string key, vv parent) {
            vv node = new vv();
            if (key != null) {
                node.H(key);
            }
            node.a(vD<vv>.t);
            node.O(vD<vv>.s);
            node.n(parent);
            parent.I(node);
            vv result = node;
            return result;
        }

        // Remove the node from its parent, then remove each parent that is
        // left empty, going up until the stop node is reached.
        //
        public void f(vv node, vv stop) {
            vv parent;
            DfS<vv> children;
            bool removed;
            do {
                parent = node.V();
                children = parent.p();
                removed = false;
                // The loop stops at the first reference match, so only one occurrence of the node
                // is removed.
                for (int index = 0; index < children.H(); index++) {
                    if (children.S(index) == node) {
                        parent.V(index);
                        removed = true;
                        break;
                    }
                }
                if (!removed) {
                    break;
                }
                if (parent.p().H() > 0) {
                    break;
                }
                node = parent;
            } while (stop != null && node != stop);
        }

        // Locate the element whose "id" property has the given value.
        //
        // Workday URLs have a format of /{tableName}/[index]/{property}, so this method will
        // find the element at [index] to work with.
        //
        public vv I(vv buf, string w) {
            DfS<vv> elements = buf.p();
            for (int index = 0; index < elements.H(); index++) {
                vv element = elements.S(index);
                DfS<vv> properties = element.p();
                foreach (vv property in properties) {
                    if ("id".Equals(property.a())) {
                        if (w.Equals(property.H())) {
                            return element;
                        }
                        break;
                    }
                }
            }
            vv result = null;
            return result;
        }

        // Remove all non-matching nodes
        //
        public void g(Egx<object> path) {
            vv current = this.root;
            Dfl<object> iterator = path.I();
            try {
                while (iterator.MoveNext()) {
                    string key = (string)iterator.Current;
                    DfS<vv> children = current.p();
                    vv match = null;
                    int index = 0;
                    while (index < children.H()) {
                        vv child = children.S(index);
                        if (!key.Equals(child.a())) {
                            children.y(index);
                        } else {
                            match = child;
                            index++;
                        }
                    }
                    if (match == null) {
                        break;
                    }
                    current = match;
                }
            } finally {
                IDisposable disposable = iterator as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Walks the path without creating anything and returns null as soon as one step is
        /// missing. An empty path returns the start node itself.
        /// </summary>
        public vv n(vv buf, Egx<object> d) {
            vv current = buf;
            Dfl<object> iterator = d.I();
            try {
                while (iterator.MoveNext()) {
                    vv child = this.S(current, iterator.Current);
                    if (child == null) {
                        vv missing = null;
                        return missing;
                    }
                    current = child;
                }
            } finally {
                IDisposable disposable = iterator as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
            vv result = current;
            return result;
        }

        /// <summary>
        /// A string key matches the first child with that name; any other key is cast to int and
        /// used as a child position. An out-of-range position returns null rather than throwing,
        /// and a non-int, non-string key throws on the cast.
        /// </summary>
        public vv S(vv buf, object d) {
            DfS<vv> children = buf.p();
            if (d is string) {
                foreach (vv child in children) {
                    if (d.Equals(child.a())) {
                        vv found = child;
                        return found;
                    }
                }
            } else {
                int index = (int)d;
                if (index >= 0 && index < children.H()) {
                    vv atIndex = children.S(index);
                    return atIndex;
                }
            }
            vv result = null;
            return result;
        }

        public override string ToString() {
            DDv builder = new DDv();
            this.root.H("", builder, false);
            string text = builder.ToString();
            return text;
        }

        public static DNz J() {
            vv node = new vv();
            node.a(vD<vv>.t);
            node.O(vD<vv>.s);
            DNz result = new DNz(node);
            return result;
        }

        /// <summary>
        /// Parses the text breadth-first: three parallel queues hold each pending node's reader
        /// path, its key and its parent, so they must always be enqueued and dequeued together. The
        /// first entry has no parent and becomes the root.
        /// </summary>
        public static DNz t(string json) {
            fY reader = new fY();
            reader.j(true);
            reader.C(json);
            reader.Y();
            vv rootNode = null;
            Queue<string> paths = new Queue<string>();
            Queue<string> keys = new Queue<string>();
            Queue<vv> parents = new Queue<vv>();
            paths.Enqueue("/json");
            keys.Enqueue(null);
            parents.Enqueue(null);
            while (paths.Count > 0) {
                string path = paths.Dequeue();
                string key = keys.Dequeue();
                vv parent = parents.Dequeue();
                reader.p(path);
                vv node = CreateNode(reader);
                if (parent == null) {
                    rootNode = node;
                } else {
                    node.n(parent);
                    parent.I(node);
                }
                if (key != null) {
                    node.H(key);
                }
                int type = node.n();
                if (type == vD<vv>.j || type == vD<vv>.t) {
                    int count = reader.b();
                    for (int index = 0; index < count; index++) {
                        string childPath;
                        string childKey;
                        if (type == vD<vv>.t) {
                            childKey = reader.T(index);
                            childPath = path + "/" + childKey;
                        } else {
                            childKey = null;
                            // Array children are addressed by 1-based position, so the third
                            // element of "/json/items" is read from "/json/items/[3]".
                            childPath = path + "/[" + (index + 1) + "]";
                        }
                        paths.Enqueue(childPath);
                        keys.Enqueue(childKey);
                        parents.Enqueue(node);
                    }
                }
            }
            DNz result = new DNz(rootNode);
            return result;
        }

        /// <summary>
        /// Splits a reader path into its key segments. A leading "/json" is skipped and empty
        /// segments are dropped, so "/json/a//b/" gives ["a", "b"] and "/json" alone gives an empty
        /// list.
        /// </summary>
        public static Egx<object> O(string path) {
            Egx<object> parts = new Egx<object>();
            DDv segment = new DDv();
            int start = 0;
            if (path.StartsWith("/json")) {
                start += 5;
            }
            for (int index = start; index < path.Length; index++) {
                char c = path[index];
                if (c == '/') {
                    if (segment.b() > 0) {
                        parts.Add(segment.ToString());
                    }
                    segment.Q(0);
                } else {
                    segment.Kh(c);
                }
            }
            if (segment.b() > 0) {
                parts.Add(segment.ToString());
            }
            Egx<object> result = parts;
            return result;
        }

        /// <summary>
        /// Reader kinds 0 and 1 become container nodes, and 2 to 5 become scalars with a value
        /// type. Any other kind is left with the default kind and type.
        /// </summary>
        private static vv CreateNode(fY reader) {
            vv node = new vv();
            int kind = vD<vv>.i;
            int type = vD<vv>.s;
            switch (reader.H()) {
                case 5:
                    type = vD<vv>.y;
                    break;
                case 4:
                    type = vD<vv>.e;
                    break;
                case 2:
                    type = vD<vv>.x;
                    break;
                case 3:
                    type = vD<vv>.alp;
                    break;
                case 1:
                    kind = vD<vv>.j;
                    break;
                case 0:
                    kind = vD<vv>.t;
                    break;
            }
            node.a(kind);
            node.O(type);
            // Values of this type go through Hw.Ir before being stored. Nodes whose type is the
            // default or type 5 keep no value at all.
            if (type == vD<vv>.x) {
                node.W(Hw.Ir(reader.j(), true));
            } else if (!(type == vD<vv>.s || type == vD<vv>.y)) {
                node.W(reader.j());
            }
            vv result = node;
            return result;
        }
    }

    // IRDataReader extension for the columns view.
    //
    // Returns the columns of the tables described by the schema files
    //
    internal class DlI : DNN, bP {
        // Return data for rows.
        //
        public void xw(fbM resultSet) {
            this.jw(resultSet);
            // Collect an array of all the table names we can find for 
            // this connection.
            KN schemas = new KN(this.A, null);
            string tableFilter = resultSet.dT("TableName");
            bool filtered = !Hw.Fe(tableFilter);
            string[] files = W(schemas, tableFilter);
            for (int fileIndex = 0; fileIndex < files.Length; fileIndex++) {
                string file = files[fileIndex];
                // Only files ending in ".rsd" (in any letter case) describe tables. In each file
                // the first item holds the table info and every later item is one column.
                if (!file.ToLower().EndsWith(".rsd")) {
                    continue;
                }
                try {
                    Egx<DIw> items = schemas.J(schemas.t(file));
                    if (items.cE() < 1) {
                        continue;
                    }
                    string title = items.vw(0).Kx("info:title");
                    // The argument order here is the reverse of the one used in the tables view.
                    if (filtered && !Hw.HY(title, tableFilter)) {
                        continue;
                    }
                    // Return each column as a row in our result set
                    for (int q = 1; q < items.cE(); q++) {
                        DIw column = items.vw(q);
                        resultSet.FE("CatalogName", this.A.Ao());
                        resultSet.FE("SchemaName", this.A.AB());
                        resultSet.FE("TableName", title);
                        resultSet.FE("ColumnName", column.Kx("info:name"));
                        resultSet.FE("Description", column.Kx("info:description"));
                        resultSet.FE("IsKey", column.Kx("info:iskey"));
                        resultSet.FE("IsReadOnly", column.Kx("info:isreadonly"));
                        resultSet.FE("DataTypeName", column.Kx("info:datatype"));
                        resultSet.FE("References", column.Kx("info:references"));
                        string size = column.Kx("info:columnsize");
                        // The column size is returned only when the schema gives one, and
                        // validateSizeOnWrite is set to "true" only together with it.
                        if (!Hw.Fe(size)) {
                            resultSet.FE("ColumnSize", column.Kx("info:columnsize"));
                            resultSet.FE("other:validateSizeOnWrite", "true");
                        }
                        // Add any external metadata we were able to pull
                        string[] names = column.KF("other:*");
                        for (int k = 0; k < names.Length; k++) {
                            string name = names[k];
                            resultSet.FE(name, column.Kx(name));
                        }
                        resultSet.jL();
                    }
                } catch (System.Exception) {
                    // Ignore errors on this view only, to allow tools
                    // like DbVisualizer to at least work.
                }
            }
        }

        // Return help text for supported tables.
        //
        public string PB() {
            string help = "";
            return help;
        }
    }

    // IRDataReader extension for the tables view.
    //
    // Returns a list of all Workday tables supported by the schema files
    //
    internal class DlE : DNN, bP {
        // Return data for rows.
        //
        public void xw(fbM resultSet) {
            this.jw(resultSet);
            // Collect an array of all the table names we can find
            // using the cached RSD files.
            KN schemas = new KN(this.A, null);
            string tableFilter = resultSet.dT("TableName");
            bool filtered = !Hw.Fe(tableFilter);
            string[] files = W(schemas, tableFilter);
            for (int q = 0; q < files.Length; q++) {
                string file = files[q];
                string lowerName = file.ToLower();
                // Files whose names start with "sys_" are left out of the table list.
                if (!(lowerName.EndsWith(".rsd") && !lowerName.StartsWith("sys_"))) {
                    continue;
                }
                try {
                    DIw table = schemas.J(schemas.t(file)).vw(0);
                    if (!(!filtered || Hw.HY(tableFilter, table.Kx("info:title")))) {
                        continue;
                    }
                    string methods = table.Kx("info:methods");
                    // A table is reported as a TABLE when its methods include post, merge or
                    // delete, and as a VIEW otherwise.
                    bool writable = methods.Contains("post") || methods.Contains("merge") || methods.Contains("delete");
                    // Return each table as a row in our result set.
                    //
                    // Since Workday does not have the concept of a schema or 
                    // catalog, we will return the ODBC connection values
                    // instead.
                    resultSet.FE("CatalogName", this.A.Ao());
                    resultSet.FE("SchemaName", this.A.AB());
                    resultSet.FE("TableType", writable ? "TABLE" : "VIEW");
                    resultSet.FE("TableName", table.Kx("info:title"));
                    resultSet.FE("Description", table.Kx("info:description"));
                    // Add any external metadata we were able to pull
                    //
                    string[] names = table.KF("other:*");
                    for (int k = 0; k < names.Length; k++) {
                        string name = names[k];
                        // The isinternal metadata is never copied into the result row.
                        if (!Hw.HY(name, "other:isinternal")) {
                            resultSet.FE(name, table.Kx(name));
                        }
                    }
                    resultSet.jL();
                } catch (System.Exception) {
                    // Ignore errors on this view only, to allow tools
                    // like DbVisualizer to at least work.
                }
            }
        }

        // Return help text for supported tables.
        //
        public string PB() {
            string help = "";
            return help;
        }
    }
}
