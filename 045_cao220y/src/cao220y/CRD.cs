/*
 * Builds a one-table schema from an OData-style response body, reading it as JSON or as an
 * XML/Atom feed depending on the content type. The content type set through ae picks the parser,
 * and Iy then streams character chunks to it. The parser calls Xp back with rows, from which
 * column names and types are gathered. lt then rethrows any error kept during parsing, works out
 * the table and entity set names, and adds the finished table to the schema returned by lm.
 */
using System;

namespace cao220y {
    internal class CRD : CjG, Cjv, tpu, tpE {

        private readonly thx xmlParser;
        private readonly tpk jsonParser;
        private string entitySetName = null;
        private string tableName = null;
        private string requestUrl = null;
        private bool isJson = false;
        private bool isXml = false;
        private Exception error = null;
        private readonly Cjy schema = new Cjy();
        private readonly szi<CRR> columns = new szi<CRR>();
        private readonly sxa<string, CRR> columnsByName = new sxa<string, CRR>();
        private tfv typeDetector = null;

        /// <summary>
        /// Both parsers are built up front and both get this object as their callback, because the
        /// content type is not known until ae runs.
        /// </summary>
        public CRD(sns connection) {
            X = connection;
            xmlParser = CreateXmlParser(connection, this);
            jsonParser = CreateJsonParser(connection, this);
        }

        /// <summary>
        /// The format is not fixed yet, so the value goes to both parsers.
        /// </summary>
        public void @as(string value) {
            xmlParser.g(value);
            jsonParser.N(value);
        }

        public void aQ(string value) {
            Z(value);
        }

        public void ad(bool value) {
        }

        public void aX(tCR value) {
        }

        public void aI(string url) {
            requestUrl = url;
        }

        public void ae(string contentType) {
            // Only the JSON check ignores case. Any other content type, null included, is kept in
            // B for the error message that Iy builds.
            if (!tEv.Un(contentType) && contentType.ToLower().Contains("json")) {
                isJson = true;
                typeDetector = new tfv();
            } else if (!tEv.Un(contentType) && (contentType.Contains("xml") || contentType.Contains("atom"))) {
                isXml = true;
            } else {
                B = contentType;
            }
        }

        public override Cjy lm() {
            return schema;
        }

        public void ap(string value) {
        }

        /// <summary>
        /// Needs ae to run first, or the first chunk records the invalid-markup error. Errors are
        /// stored, not thrown; once one is set, later chunks are dropped and lt throws it.
        /// </summary>
        public void Iy(char[] buffer, int offset, int count) {
            if (error != null) {
                return;
            }
            try {
                if (isJson) {
                    if (jsonParser != null) {
                        jsonParser.Y(buffer, offset, count);
                    }
                } else if (isXml) {
                    xmlParser.C(buffer, offset, count);
                } else {
                    error = thm.M("500", "Invalid markup. Expected xml or json, but instead found [{0}].", new object[] { B });
                }
            } catch (Exception ex) {
                error = ex;
            }
        }

        public void lt() {
            if (error != null) {
                tmi tableError = error as tmi;
                if (tableError != null) {
                    throw tableError;
                }
                // Errors of any other type are wrapped in a tmi that carries the text of the
                // original error.
                throw new tmi("", tEv.tM(error));
            }
            // For XML the feed title may have set the name already in Xp; otherwise the last URL
            // segment is used, so "…/Orders?$top=5" gives "Orders?$top=5" and then "Orders".
            if (entitySetName == null && requestUrl != null) {
                entitySetName = Clm.F(requestUrl, requestUrl.LastIndexOf('/') + 1);
                if (entitySetName.Contains("?")) {
                    entitySetName = Clm.R(entitySetName, 0, entitySetName.IndexOf("?"));
                }
            }
            if (tableName == null) {
                tableName = entitySetName;
            }
            if (isJson) {
                // JSON types are settled only here, after Xp has given the detector its sample
                // values; columns left unmatched become Edm.String.
                foreach (CRR column in columns) {
                    int dataType = Dms.o(typeDetector.B(column.b));
                    column.A = ToEdmType(dataType);
                }
            }
            CRf result = new CRf();
            CjR table = new CjR();
            table.W = tableName;
            table.m = columns;
            table.y = columnsByName;
            CjO entitySet = new CjO();
            entitySet.W = entitySetName;
            entitySet.V = tableName;
            entitySet.C = table;
            result.B.W(tableName, table);
            result.g.W(entitySetName, entitySet);
            szi<CjO> entitySets = new szi<CjO>();
            entitySets.Add(entitySet);
            result.i = entitySets;
            schema.d.Add(result);
        }

        public void lU() {
        }

        public void XX(sns connection) {
        }

        public void Xp(Dji<sQO> rows) {
            // Only the first row of each batch is read, and it is rebuilt as a document so its
            // field names can be listed.
            sGl document = new sGl("anonymous", true, false);
            document.sb(((sQa)rows.Hl(0)).A(), true);
            sQO row = new sQa(document);
            foreach (string name in row.ad()) {
                // Parser metadata, the EntitySet and CategoryTerm pseudo-fields, and names already
                // held are skipped, so later batches never add a column twice.
                bool skip = tEv.Ay(name, "_") || name.Contains("@") || tEv.Ay(name, "EntitySet") || tEv.Ay(name, "CategoryTerm") || columnsByName.ContainsKey(name);
                if (!skip && row.Un(name + "_*").Length == 0) {
                    CRR column = new CRR();
                    column.b = name;
                    if (isXml) {
                        // An XML column takes the type from its "@type" attribute, or Edm.String
                        // when there is none.
                        column.A = tEv.AD(row.UK(name + "@type"), "Edm.String");
                    } else if (isJson) {
                        column.fjk = true;
                        // Only a field with exactly one value gives a sample to the type detector.
                        if (row.Uy(name) == 1) {
                            typeDetector.D(name, row.UK(name));
                        }
                    }
                    columns.Add(column);
                    columnsByName.W(name, column);
                }
            }
            if (isXml) {
                string categoryTerm = row.sz("CategoryTerm", 0);
                if (tableName == null && !tEv.Un(categoryTerm)) {
                    if (categoryTerm.Contains(".")) {
                        // A namespaced term such as "Ns.Customers" gives "Customers"; only the
                        // last dot part is read.
                        tableName = categoryTerm.Substring(categoryTerm.LastIndexOf('.') + 1);
                    } else {
                        tableName = categoryTerm;
                    }
                }
                if (entitySetName == null && !tEv.Un(row.sz("EntitySet", 0))) {
                    entitySetName = row.sz("EntitySet", 0);
                }
            }
        }

        private static thx CreateXmlParser(sns connection, tpu handler) {
            thx parser = new thx(connection);
            parser.Y(true);
            parser.u(handler);
            parser.W(1);
            parser.q(false);
            // Uses the connection's CollectionFormat setting when it has one, else "xml".
            parser.k(!tEv.Un(connection.UV("CollectionFormat")) ? connection.UV("CollectionFormat") : "xml");
            szW paths = new szW();
            // Maps the feed title and each entry's category term to the pseudo-fields that Xp
            // reads for the names.
            paths.S("/feed/title", "EntitySet");
            paths.S("/feed/entry/category@term", "CategoryTerm");
            // Each row comes from an entry's properties element.
            parser.v(paths, "/feed/entry/content/properties", true);
            return parser;
        }

        private static tpk CreateJsonParser(sns connection, tpE handler) {
            tpk parser = new tpk(connection);
            parser.x(true);
            parser.o(handler);
            parser.BI(1);
            parser.Bq(false);
            parser.k(false);
            parser.BB(3);
            parser.Bj(!tEv.Un(connection.UV("CollectionFormat")) ? connection.UV("CollectionFormat") : "json");
            // Each row comes from an element of the top-level "value" array.
            parser.P((szW)null, "/json/value", true);
            return parser;
        }

        private static string ToEdmType(int dataType) {
            switch (dataType) {
                case 11:
                    return "Edm.Int32";
                case 12:
                    return "Edm.Int64";
                case 10:
                    return "Edm.Int16";
                case 3:
                    return "Edm.Boolean";
                case 15:
                case 8:
                    return "Edm.Double";
                case 7:
                    return "Edm.Decimal";
                case 17:
                    return "Edm.Time";
                case 6:
                    return "Edm.DateTime";
                case 5:
                    return "Edm.Date";
                case 1:
                    return "Edm.Binary";
                default:
                    return "Edm.String";
            }
        }
    }
}
