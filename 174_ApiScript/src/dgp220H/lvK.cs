/*
 * Lists a database's collections as table descriptors. a compares settings.q.b with lbe.G.b: older
 * servers read names from system.namespaces, and newer ones run the lND list command over
 * cursor.firstBatch and cursor.nextBatch. Both paths log any exception at level 0 and return the
 * names gathered so far. cc wraps each name in a TABLE XcD carrying the shared property list s.
 */
namespace dgp220H {
    internal class lvK : lvP {
        public static Xma<string> s;
        private static lqO NameColumn;
        /// <summary>
        /// s is public and static, so lvZ attaches the same list to its collection tables.
        /// </summary>
        static lvK() {
            s = new Xma<string>();
            NameColumn = lqO.I("name", "name");
            s.Add("____INTERNAL_TYPE");
            s.Add("____SOURCE_COLLECTION");
        }
        private Xma<string> ListCollectionsFromNamespaces(string database) {
            string namespacesCollection = "system.namespaces";
            lhw query = new lhw(database, namespacesCollection, base.a.j().dkd);
            Xma<string> names = new Xma<string>();
            try {
                // The query body is a writer opened and closed with nothing written in between.
                lrb writer = new lrb(null);
                writer.h();
                writer.n();
                query.e = writer.T();
                lhj reader = new lhj(base.a, query, new lhm(base.a.j(), NameColumn));
                string prefix = database + ".";
                while (reader.cH()) {
                    string name = (string)reader.Wb(NameColumn.h("name"));
                    // Entries holding ".$" name an index, not a collection, and names
                    // from other databases lack the prefix, so both are skipped.
                    if (!name.Contains(".$") && name.StartsWith(prefix)) {
                        // Passes the index just past the first dot to aKX.T; for shop.orders that
                        // index is 5.
                        names.Add(aKX.T(name, name.IndexOf(".") + 1));
                    }
                }
                reader.ct();
            } catch (System.Exception ex) {
                base.a.Al(yh.FM(ex), 0);
            }
            return names;
        }
        private Xma<string> ListCollectionsByCommand(string database) {
            Xma<string> names = new Xma<string>();
            lhw query = new lhw(database, lND.E, base.a.j().dkd);
            if (base.a.j().q.v(lbe.M) >= 0) {
                query.e = lND.h(base.a.j().q.b, database, base.a.j().V);
            } else {
                query.e = lND.T(base.a.j().q.b);
            }
            query.L = -1;
            try {
                // statusColumns has four entries, so Length - 1 is 3, the position of cursor.id.
                // The four blank leading item columns put name at 4 and type at 5, which matches
                // the Wb(4) and Wb(5) reads below. Positions 1 and 2 hold code and errmsg.
                lqO[] statusColumns = lqO.h("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
                lqO firstBatch = lqO.I("cursor.firstBatch", "cursor.firstBatch");
                lqO nextBatch = lqO.I("cursor.nextBatch", "cursor.nextBatch");
                lqO[] itemColumns = lqO.h(",,,,name,type", ",,,,name,type");
                lhv firstHandler = new lhb(base.a.j(), firstBatch, itemColumns, statusColumns);
                lhv nextHandler = new lhb(base.a.j(), nextBatch, itemColumns, statusColumns);
                lmX cursor = new lmy(base.a, query, firstHandler, nextHandler, statusColumns.Length - 1);
                while (cursor.cH()) {
                    // A row whose column 0 fails lrZ.K is logged as an error and not added.
                    // Otherwise only entries whose type is not VIEW are kept.
                    if (!lrZ.K(cursor, 0)) {
                        string format = "Error code: [{0}] - \"{1}\".";
                        object[] args = new object[2];
                        args[0] = cursor.Wb(1);
                        args[1] = cursor.Wb(2);
                        base.a.Al(lNg.I(format, args), 0);
                    } else {
                        string type = (string)cursor.Wb(5);
                        if (!yh.oC("VIEW", type)) {
                            names.Add((string)cursor.Wb(4));
                        }
                    }
                }
            } catch (System.Exception ex) {
                base.a.Al(yh.FM(ex), 0);
            }
            return names;
        }
        protected internal Xma<string> a() {
            if (base.a.j().q.b < lbe.G.b) {
                return ListCollectionsFromNamespaces(p);
            }
            return ListCollectionsByCommand(p);
        }
        public override XcD[] cc() {
            Xma<string> names = this.a();
            if (names == null) {
                return new XcD[0];
            }
            XcD[] tables = new XcD[names.bc()];
            for (int i = 0; i < names.bc(); i++) {
                string name = names.Ay(i);
                tables[i] = new XcD(H, p, name, "TABLE", null, null, false, s);
            }
            return tables;
        }
        public lvK() {
        }
    }
}
