using System;

namespace dgp230B
{
    /// <summary>
    /// Lists collections and views as jPX descriptors for one catalog and schema. vHW.k returns vHj
    /// for the data model "Relational" and vHP for any other value. The catalog, connection and
    /// schema must be set through G, f and L before YN or YH run, since those read P, K and c. vHP
    /// fetches names once per instance through m, which picks listCollections or the legacy
    /// system.namespaces read by server version. vHj then walks documents from each collection and
    /// reports every qualifying array path as an extra table.
    /// </summary>
    internal abstract class vHW
    {
        /// <summary>
        /// Schema, also used as the database name when loading collections.
        /// </summary>
        protected internal string K;
        protected internal vHR c;
        /// <summary>
        /// Catalog name used until G is called.
        /// </summary>
        protected internal string P = "EvdeFen";

        protected vHW()
        {
        }

        public abstract jPX[] YN();

        public abstract jPX[] YH();

        public void G(string catalog)
        {
            P = catalog;
        }

        public void f(vHR connection)
        {
            this.c = connection;
        }

        public void L(string schema)
        {
            K = schema;
        }

        public static vHW k(string dataModel)
        {
            vHW provider;
            if (Ga.uQ("Relational", dataModel))
            {
                provider = new vHj();
            }
            else
            {
                provider = new vHP();
            }
            return provider;
        }
    }

    internal class vHP : vHW
    {

        /// <summary>
        /// Table types for collections (Q) and for views (e). These are static and shared, and YN
        /// hands out Q itself when a collection has no validator.
        /// </summary>
        public static Psk<string> Q;
        public static Psk<string> e;
        /// <summary>
        /// Column layout for the legacy read: a single "name" column.
        /// </summary>
        private static vNy namespaceColumns;
        private Psk<string[]> collections = new Psk<string[]>();
        private Psk<string[]> views = new Psk<string[]>();

        public vHP()
        {
        }

        static vHP()
        {
            namespaceColumns = vNy.Tj(new string[] { "name" }, new string[] { "name" });
            // The Metadata type names
            vHP.Q = new Psk<string>();
            vHP.Q.Add("NativeTableType");
            vHP.Q.Add("Collection");
            vHP.e = new Psk<string>();
            vHP.e.Add("NativeTableType");
            vHP.e.Add("View");
        }

        /// <summary>
        /// Older servers: reads names from "system.namespaces", skips index entries and
        /// strips the leading database name.
        /// </summary>
        private void LoadLegacyCollections(string database, Psk<string[]> tables)
        {
            // The request body is written with nothing between L and S. Names containing ".$" are
            // skipped, as are names not starting with the database name and a dot. For
            // "shop.orders", vkW.b is given index 5, just past the first dot.
            string collection = "system.namespaces";
            vNL request = new vNL(database, collection, this.c.U().dss);

            try
            {
                var writer = new vsH(null);
                writer.L();
                writer.S();

                byte[] buffer = writer.J();
                request.T = buffer;
                vNT reader = new vNT(this.c, request, new vNQ(this.c.U(), vHP.namespaceColumns));
                string prefix = database + ".";

                while (reader.YC())
                {
                    string text = (string)reader.gH(vHP.namespaceColumns.E("name"));
                    if (text.Contains(".$") == false)
                    {
                        if (text.StartsWith(prefix))
                        {
                            tables.Add(new string[] { vkW.b(text, text.IndexOf(".") + 1) });
                        }
                    }
                }

                reader.Yj();
            }
            catch (Exception ex)
            {
                // Failures are reported through c.TH and swallowed, so tables keeps whatever was
                // added before the error.
                this.c.TH(Ga.Ld(ex), 0);
            }
        }

        private void LoadCollections(string database, Psk<string[]> tables, Psk<string[]> viewList)
        {
            // On servers at or past vTZ.D, "options.validator" is read as a third column and
            // stored as the entry's second element when present.
            bool flag = ((this.c.U().k.m(vTZ.D) < 0) ? 0 : 1) != 0;
            vNy[] array = null;
            if (flag)
            {
                array = vNy.TT(new[] { "name", "type", "options.validator" }, new[] { "name", "type", "options.validator" });
            }
            else
            {
                array = vNy.TT(new[] { "name", "type" }, new[] { "name", "type" });
            }
            try
            {
                vLL reader = new vLc(this.c).h("listCollections", array, new Object[] { database });

                while (reader.YC())
                {
                    // Column 1 holds the type. Entries matching "VIEW" by Ga.uQ go to viewList and
                    // all others go to tables.
                    string text = (string)reader.gH(1);
                    /*
                     * Mongodb 3.4 collection type: "collection"
                     * Mongodb 3.6 api collection type: UNDOCUMENTED, "view"
                     */
                    if (Ga.uQ("VIEW", text))
                    {
                        if (flag && reader.gH(2) != null)
                        {
                            viewList.Add(new string[] { (string)reader.gH(0), (string)reader.gH(2) });
                        }
                        else
                        {
                            viewList.Add(new string[] { (string)reader.gH(0) });
                        }
                    }
                    else
                    {
                        if (flag && reader.gH(2) != null)
                        {
                            tables.Add(new string[] { (string)reader.gH(0), (string)reader.gH(2) });
                        }
                        else
                        {
                            tables.Add(new string[] { (string)reader.gH(0) });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.c.TH(Ga.Ld(ex), 0);
            }
        }

        /// <summary>
        /// Only the listCollections path fills viewList. The legacy path yields collections only.
        /// </summary>
        protected internal void m(Psk<string[]> tables, Psk<string[]> viewList)
        {
            // support 3.0&3.2 mode.
            if (c.U().k.k >= vTZ.X.k)
            {
                LoadCollections(K, tables, viewList);
            }
            else
            {
                LoadLegacyCollections(K, tables);
            }
        }

        /// <summary>
        /// Names are loaded only while collections is empty, so a schema with no collections is
        /// queried again on every call.
        /// </summary>
        public override jPX[] YN()
        {
            if (this.collections.Ar() == 0)
            {
                m(this.collections, this.views);
            }

            jPX[] array;
            if (this.collections.Ar() == 0)
            {
                array = new jPX[0];
            }
            else
            {
                IZ schemaParser = null;
                jPX[] tables = new jPX[this.collections.Ar()];
                for (int i = 0; i < this.collections.Ar(); i++)
                {
                    Psk<string> tableTypes = null;
                    string[] entry = this.collections.xg(i);
                    string collectionName = entry[0];

                    string validator = null;
                    if (entry.Length > 1)
                    {
                        validator = entry[1];
                    }

                    string description = null;
                    if (!Ga.UG(validator))
                    {
                        try
                        {
                            // One parser is created with k("") and reset with Z for each later
                            // validator. A validator that parses to at least one result gives the
                            // description from the first result's E and extends Q with
                            // "____$JSONSCHEMA" and the validator text.
                            if (schemaParser == null)
                            {
                                schemaParser = new IZ();
                                ((IF)schemaParser).k("");
                            }
                            else
                            {
                                schemaParser.Z();
                            }
                            ((IF)schemaParser).c(validator);
                            vvD<IQ> parsed = schemaParser.y();

                            if (parsed.gH() > 0)
                            {
                                description = parsed.a(0).E;
                                tableTypes = new Psk<string>();
                                tableTypes.f(vHP.Q);
                                tableTypes.Add("____$JSONSCHEMA");
                                tableTypes.Add(validator);
                            }
                        }
                        catch (yR ex)
                        {
                            // Unlike load failures, a validator parse error stops the listing and
                            // names both the collection and the validator.
                            string reason = "Validation rule parsing failed on collection: {0}. The detailed JSON info: {1}.";
                            object[] args = new object[] { collectionName, validator };
                            throw new Exception(vTO.o(reason, args), ex);
                        }
                    }

                    tables[i] = new jPX(this.P, this.K, collectionName, "TABLE", null, description, false, tableTypes ?? vHP.Q);
                }

                array = tables;
            }

            return array;
        }

        public override jPX[] YH()
        {
            if (this.views.Ar() == 0)
            {
                // When collections is already filled, a throwaway list takes the collection names
                // so they are not added twice.
                m(this.collections.Ar() == 0 ? this.collections : new Psk<string[]>(), this.views);
            }

            jPX[] array;
            if (this.views.Ar() == 0)
            {
                array = new jPX[0];
            }
            else
            {
                var result = new jPX[this.views.Ar()];
                for (int i = 0; i < this.views.Ar(); i++)
                {
                    var entry = this.views.xg(i);
                    string text = entry[0];
                    string text2 = null;
                    // Views carry no description and always use the e types.
                    result[i] = new jPX(this.P, this.K, text, "VIEW", null, text2, false, vHP.e);
                }
                array = result;
            }

            return array;
        }
    }


    /// <summary>
    /// Relational listing: each collection becomes a table, and each array path found in its
    /// documents becomes one more table.
    /// </summary>
    internal sealed class vHj : vHP
    {
        private const int BsonDocument = 3;
        private const int BsonArray = 4;

        private static Psk<string> relationalArrayTypes;
        private static Psk<string> arrayObjectTypes;
        /// <summary>
        /// Collection names kept apart from the base list. Views loaded alongside them are
        /// discarded.
        /// </summary>
        private Psk<string[]> collectionNames = new Psk<string[]>();
        /// <summary>
        /// When set, this one reader is used for every collection. Otherwise a reader is chosen per
        /// collection from the configuration.
        /// </summary>
        private vHu documentReader;
        private vkk pathBuilder = new vkk();

        static vHj()
        {
            relationalArrayTypes = new Psk<string>();
            arrayObjectTypes = new Psk<string>();
            relationalArrayTypes.Add("NativeTableType");
            relationalArrayTypes.Add("____RELATIONAL_DATAMODEL_ARRAY");
            arrayObjectTypes.Add("NativeTableType");
            arrayObjectTypes.Add("ArrayObject");
        }

        public override jPX[] YN()
        {
            jsG<string, string> handleArrays = new jsG<string, string>();
            if (this.collectionNames.Ar() == 0)
            {
                m(this.collectionNames, new Psk<string[]>());
            }

            vvQ<string> path = new vvQ<string>();
            for (int i = 0; i < this.collectionNames.Ar(); i++)
            {
                var entry = this.collectionNames.xg(i);
                string text = entry[0];
                vHu reader = null;

                if (this.documentReader != null)
                {
                    reader = this.documentReader;
                }
                else
                {
                    vTL config = this.c.U();
                    // vRF is used when config.dtd is set or the server is at or past vTZ.Y,
                    // otherwise vTe.
                    if (config.dtd || config.k.m(vTZ.Y) >= 0)
                    {
                        reader = new vRF(this.c, this.K, text);
                    }
                    else
                    {
                        reader = new vTe(this.c, this.K, text);
                    }
                }

                try
                {
                    // The collection name heads the path and is popped in finally, so a failing
                    // collection does not leak into the next. Its error is reported and the loop
                    // goes on.
                    path.k(text);
                    CollectArrayTables(handleArrays, reader, path);
                }
                catch (Exception ex)
                {
                    c.TH(Ga.Ld(ex), 0);
                }
                finally
                {
                    path.k();
                }
            }

            // Plain collections are listed first, then the array tables in handleArrays order.
            PsG tables = new PsG();
            for (int i = 0; i < collectionNames.Ar(); i++)
            {
                string[] entry = this.collectionNames.xg(i);
                tables.i(new jPX(this.P, this.K, entry[0], "TABLE", null, null, false, vHP.Q));
            }

            vvO iterator = Ga.Lw(handleArrays);

            while (iterator.gC())
            {
                string tableName = (string)iterator.gH();
                string marker = handleArrays.X(tableName);
                // Visit stores "__" followed by the path, which selects the arrayObjectTypes list.
                if (marker.StartsWith("__"))
                {
                    tables.i(new jPX(this.P, this.K, tableName, "TABLE", null, null, false, vHj.arrayObjectTypes));
                }
                else
                {
                    tables.i(new jPX(this.P, this.K, tableName, "TABLE", null, null, false, vHj.relationalArrayTypes));
                }
            }

            jPX[] array = tables.k();
            return array;
        }

        private void CollectArrayTables(jsG<string, string> arrays, vHu reader, vvQ<string> path)
        {
            while (reader.Yd())
            {
                var document = reader.YI();
                Visit(document, arrays, path);
            }
        }

        /// <summary>
        /// True for a document, or for an array holding a document at any depth of nested arrays.
        /// For example, [[{}]] is true and [1,[2]] is false.
        /// </summary>
        private static bool ContainsDocument(vsD value)
        {
            bool r;
            if (value.dpo == BsonDocument)
            {
                r = true;
            }
            else if (value.dpo != BsonArray)
            {
                r = false;
            }
            else
            {
                r = false;
                for (int i = 0; i < value.v(); i++)
                {
                    if (ContainsDocument(value.v(i)))
                    {
                        r = true;
                        break;
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// True when no child is an array or document, including when there are no children.
        /// </summary>
        private static bool HasOnlyScalars(vsD value)
        {
            for (int i = 0; i < value.v(); i++)
            {
                vsD child = value.v(i);
                if (child.dpo == BsonArray || child.dpo == BsonDocument)
                {
                    return false;
                }
            }
            return true;
        }

        private void Visit(vsD value, jsG<string, string> arrays, vvQ<string> path)
        {
            if (value.dpo == BsonArray)
            {

                if (value.v() == 0)
                {
                    return;
                }

                // Empty arrays are skipped, and so are arrays with nested arrays but no documents.
                // For example, [1,[2]] is skipped while [1,2] and [{}] are recorded.
                if (ContainsDocument(value) == false && HasOnlyScalars(value) == false)
                {
                    return;
                }

                // pathBuilder is a shared field, reset here and read into text before any
                // recursion reuses it. Segments pass through vMv.L and are joined with the
                // configured separator N, and the array's own name comes last.
                this.pathBuilder.D(0);
                for (int i = 0; i < path.c(); i++)
                {
                    string segment = path.c(i);

                    if (this.pathBuilder.f() > 0)
                    {
                        this.pathBuilder.PV(this.c.U().N);
                    }

                    this.pathBuilder.PV(vMv.L(segment, this.c.U().N));
                }

                if (this.pathBuilder.f() > 0)
                {
                    this.pathBuilder.PV(this.c.U().N);
                }

                this.pathBuilder.PV(vMv.L(value.dpm, this.c.U().N));
                string text = this.pathBuilder.ToString();

                // Only the first sighting of a path is stored, so the same array seen in many
                // documents yields one table.
                if (arrays.ContainsKey(text) == false)
                {
                    arrays.J(text, "__" + text);
                }

                for (int i = 0; i < value.v(); i++)
                {
                    // dta.k() caps how many elements are scanned per array, and -1 means no cap.
                    // With a cap of 2 on five elements, only indices 0 and 1 are visited.
                    if (this.c.U().dta.k() != -1 && i >= this.c.U().dta.k())
                    {
                        break;
                    }

                    vsD item = value.v(i);
                    this.VisitNested(value, item, arrays, path);
                }
            }
            else
            {
                // Documents with no children are skipped. A named document pushes its name for the
                // duration of its children, and a null dpm adds no segment.
                int count = value.v();
                if (count == 0)
                {
                    return;
                }

                if (value.dpm != null)
                {
                    path.k(value.dpm);
                }
                for (int i = 0; i < count; i++)
                {
                    vsD child = value.v(i);
                    Visit(child, arrays, path);
                }
                if (value.dpm != null)
                {
                    path.k();
                }
            }
        }

        /// <summary>
        /// Only array or document children of each array element are visited, with the parent
        /// array's name pushed so that nested paths include it.
        /// </summary>
        private void VisitNested(vsD parent, vsD item, jsG<string, string> arrays, vvQ<string> path)
        {
            for (int i = 0; i < item.v(); i++)
            {
                vsD child = item.v(i);
                if (child.dpo == BsonArray || child.dpo == BsonDocument)
                {
                    path.k(parent.dpm);
                    Visit(child, arrays, path);
                    path.k();
                }
            }
        }
    }

}
