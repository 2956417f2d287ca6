/*
 * Builds a one-table schema for a feed whose body arrives as character chunks in either XML/Atom
 * or JSON. yK picks the format from the content type. aO routes each chunk to the matching parser,
 * and both parsers are created in the constructor with this instance as their handler. fl turns
 * the first record of a batch into column definitions. KI must run after the last chunk: it
 * rethrows any error aO captured, fills in missing entity set and table names, resolves JSON
 * column types from the values sniffed in fl, and appends the resulting table to the schema that
 * KU returns.
 */
namespace belmelia
{
    using System;
    using System.Resources;

    using belmelia;

    internal class QzA : QGF, QGx, Az, AG
    {
        private readonly IH xmlParser;
        private readonly belmelia.Qzd jsonParser;
        /// <summary>
        /// Filled from the EntitySet field of XML records in fl; otherwise KI derives it from
        /// feedUrl.
        /// </summary>
        private string entitySet;
        /// <summary>
        /// Set from the first category term in XML records; otherwise KI falls back to entitySet.
        /// </summary>
        private string tableName;
        private string feedUrl;
        private string potentialXpath;
        private bool isJson;
        private bool isXml;
        /// <summary>
        /// Holds the first failure seen by aO. Once it is set, later chunks are ignored and KI
        /// rethrows it.
        /// </summary>
        private Exception parseError;
        private readonly QGc schema;
        private readonly QOK<QzJ> columns;
        private readonly vJd<string, QzJ> columnsByName;
        /// <summary>
        /// Created only in yK for JSON content. fl feeds it field values, and KI reads back a type
        /// for each column.
        /// </summary>
        private Tp typeSniffer;
        private bool sortColumns;

        public QzA(QQU settings)
            : base()
        {
            this.entitySet = null;
            this.tableName = null;
            this.feedUrl = null;
            this.potentialXpath = null;
            this.isJson = false;
            this.isXml = false;
            this.parseError = null;
            this.schema = new QGc();
            this.columns = new QOK<QzJ>();
            this.columnsByName = new vJd<string, QzJ>();
            this.typeSniffer = null;
            this.sortColumns = false;
            base.N = settings;
            this.xmlParser = belmelia.QzA.CreateXmlParser(settings, this);
            this.jsonParser = belmelia.QzA.CreateJsonParser(settings, this);
            // Sorting stays off, and columns keep record order, unless rH.Le reports the
            // sortFeedURLColumns setting as set. In that case DF receives the setting together
            // with the current false.
            bool noSortSetting = rH.Le(base.N.OO("sortFeedURLColumns"));
            if (!noSortSetting)
            {
                this.sortColumns = rH.DF(base.N.OO("sortFeedURLColumns"), this.sortColumns);
            }
        }

        public void yl(string value)
        {
            // Both parsers receive the value, so it applies whichever format yK selects.
            this.xmlParser.so(value);
            this.jsonParser.Hv(value);
        }

        public void yx(string value)
        {
            this.ve(value);
        }

        public void yB(bool value)
        {
        }

        public void ym(QI value)
        {
        }

        public void yO(string url)
        {
            // Read only in KI, to derive the entity set when no feed title supplied one.
            this.feedUrl = url;
        }

        public void yK(string contentType)
        {
            // The JSON test lowercases first, so "Application/JSON" matches. It is checked before
            // XML, and it also creates the type sniffer that fl and KI rely on.
            bool notJson = rH.Le(contentType) || !contentType.ToLower().Contains("json");
            if (!notJson)
            {
                this.isJson = true;
                this.typeSniffer = new Tp();
            }
            else
            {
                // This test is case-sensitive. "application/atom+xml" selects XML, while
                // "text/html" selects neither and is kept in dyo for the error aO raises.
                bool notXml = rH.Le(contentType) || (!contentType.Contains("xml") && !contentType.Contains("atom"));
                if (!notXml)
                {
                    this.isXml = true;
                }
                else
                {
                    base.dyo = contentType;
                }
            }
        }

        public override QGc KU()
        {
            QGc result = this.schema;
            return result;
        }

        public void yy(string value)
        {
        }

        public void aO(char[] buffer, int start, int length)
        {
            // Failures are stored rather than thrown. Whether they come from an exception or an
            // unknown format, the caller learns of them only when KI runs.
            if (this.parseError == null)
            {
                try
                {
                    if (this.isJson)
                    {
                        if (this.jsonParser != null)
                        {
                            this.jsonParser.k(buffer, start, length);
                        }
                    }
                    else if (this.isXml)
                    {
                        this.xmlParser.G(buffer, start, length);
                    }
                    else
                    {
                        // Reached when yK matched neither format; the stored content type is
                        // placed in the message.
                        this.parseError = dY.k("500", "Invalid markup. Expected xml or json, but instead found [{0}].", new object[] { base.dyo });
                    }
                }
                catch (Exception exception)
                {
                    this.parseError = exception;
                }
            }
        }

        public void KI()
        {
            if (this.parseError != null)
            {
                // An OW is rethrown unchanged. Any other exception is wrapped in an OW with an
                // empty code and the text rH.sF gives for it.
                if (this.parseError is OW)
                {
                    throw (OW) this.parseError;
                }
                throw new OW("", rH.sF(this.parseError));
            }
            // A name taken from the feed title in fl wins over one derived from the URL.
            if (this.entitySet == null && this.feedUrl != null)
            {
                this.entitySet = belmelia.Qzl.e(this.feedUrl);
            }
            if (this.tableName == null)
            {
                // If neither title, category term nor URL supplied a name, both names stay null.
                this.tableName = this.entitySet;
            }
            if (this.isJson)
            {
                // typeSniffer is non-null here, because yK creates it whenever it sets isJson.
                // Each sniffed type goes through Hdl.e and then ToEdmType.
                foreach (QzJ column in this.columns)
                {
                    int dataType = Hdl.e(this.typeSniffer.t(column.L));
                    column.v = belmelia.QzA.ToEdmType(dataType);
                }
                // Holds the path text collected by the JSON parser, or null when it collected
                // none. It is stored on the entity as feedpotentialxpath.
                this.potentialXpath = this.jsonParser.F();
            }
            // The table gets one column set keyed by table name and one entity keyed by entity set
            // name. Each call appends one more table to the schema.
            QzW table = new QzW();
            QGW columnSet = new QGW();
            columnSet.m = this.tableName;
            columnSet.dxq = this.columns;
            columnSet.dxs = this.columnsByName;
            QGN entity = new QGN();
            entity.U = this.entitySet;
            entity.X = this.tableName;
            if (this.potentialXpath != null)
            {
                entity.N.k("feedpotentialxpath", this.potentialXpath);
            }
            entity.c = columnSet;
            table.B.k(this.tableName, columnSet);
            table.D.k(this.entitySet, entity);
            QOK<QGN> entities = new QOK<QGN>();
            entities.Add(entity);
            table.ead = entities;
            this.schema.dyl.Add(table);
        }

        public void Ka()
        {
        }

        public void fy(QQU settings)
        {
        }

        /// <summary>
        /// Only the first record of the batch is read. It is copied into an anonymous row, and its
        /// field names become columns, so later batches add only names not yet in columnsByName.
        /// </summary>
        public void fl(HBv<QdM> records)
        {
            QQp row = new QQp("anonymous", true, false);
            row.gg(((QdW) records.gm(0)).F(), true);
            QdM record = new QdW(row);
            QON pendingColumns = new QON();
            QON pendingKeys = new QON();
            string[] names = record.mP();
            for (int index = 0; index < names.Length; index++)
            {
                string name = names[index];
                // Skipped names are "_", names containing "@" (such as name@type attributes), the
                // EntitySet and CategoryTerm fields the XML parser maps in, and names already
                // known. A name is also skipped when BU finds fields matching name + "_*".
                bool skip = rH.Dm(name, "_") || name.Contains("@") || rH.Dm(name, "EntitySet") || rH.Dm(name, "CategoryTerm") || this.columnsByName.ContainsKey(name);
                if (skip || record.BU(name + "_*").Length != 0)
                {
                    continue;
                }
                QzJ column = new QzJ();
                column.L = name;
                if (this.isXml)
                {
                    // The type comes from the name@type attribute and defaults to Edm.String. For
                    // example, a field Price whose Price@type is "Edm.Decimal" becomes an
                    // Edm.Decimal column.
                    column.v = rH.Do(record.BI(name + "@type"), "Edm.String");
                }
                else if (this.isJson)
                {
                    column.N = true;
                    // The value reaches the sniffer only when Ba reports 1; the final type is
                    // chosen in KI.
                    if (record.Ba(name) == 1)
                    {
                        this.typeSniffer.A(name, record.BI(name));
                    }
                }
                // With sorting on, columns wait in pendingColumns with a key from BP and are
                // appended in the order rH.k returns. columnsByName is still updated at once, so
                // repeats are skipped.
                if (this.sortColumns)
                {
                    pendingColumns.Add(column);
                    pendingKeys.Add(record.BP(name));
                }
                else
                {
                    this.columns.Add(column);
                }
                this.columnsByName.k(name, column);
            }
            if (this.sortColumns && pendingColumns.F() > 0)
            {
                foreach (object sortedColumn in rH.k(pendingColumns, pendingKeys))
                {
                    this.columns.Add((QzJ) sortedColumn);
                }
            }
            if (this.isXml)
            {
                // Only the first CategoryTerm and EntitySet values are read, and each name is set
                // at most once across batches.
                string categoryTerm = record.gK("CategoryTerm", 0);
                if (this.tableName == null && !rH.Le(categoryTerm))
                {
                    if (categoryTerm.Contains("."))
                    {
                        // For a qualified term such as "NS.Orders", the part after the last dot
                        // is used.
                        this.tableName = categoryTerm.Substring(categoryTerm.LastIndexOf('.') + 1);
                    }
                    else
                    {
                        this.tableName = categoryTerm;
                    }
                }
                if (this.entitySet == null && !rH.Le(record.gK("EntitySet", 0)))
                {
                    this.entitySet = record.gK("EntitySet", 0);
                }
            }
        }

        /// <summary>
        /// Rows come from /feed/entry/content/properties. The feed title and entry category term
        /// are mapped into each record as EntitySet and CategoryTerm, which fl uses for naming and
        /// excludes from columns. CollectionFormat defaults to "xml".
        /// </summary>
        private static IH CreateXmlParser(QQU settings, belmelia.Az handler)
        {
            IH parser = new IH(settings);
            parser.s(true);
            parser.sP(handler);
            parser.sJ(1);
            parser.q(false);
            parser.Z((!rH.Le(settings.OO("CollectionFormat"))) ? settings.OO("CollectionFormat") : "xml");
            QOF mappings = new QOF();
            mappings.F("/feed/title", "EntitySet");
            mappings.F("/feed/entry/category@term", "CategoryTerm");
            parser.D(mappings, "/feed/entry/content/properties", true);
            return parser;
        }

        private static Qzd CreateJsonParser(QQU settings, belmelia.AG handler)
        {
            belmelia.Qzd parser = new belmelia.Qzd(settings);
            parser.r(true);
            parser.HQ(handler);
            parser.HA(1);
            parser.Hr(false);
            parser.e(false);
            parser.Hd(3);
            parser.HT((!rH.Le(settings.OO("CollectionFormat"))) ? settings.OO("CollectionFormat") : "json");
            // List-views mode in Qzd is switched on only when the request's _op value matches
            // odataadoListViews.
            parser.X(rH.Dm(settings.mI().BI("_op"), "odataadoListViews"));
            HBv<string> paths = new HBv<string>();
            paths.Add("/json/value");
            // /json/value is always a row path. FeedPotentialXpath is added as a second path
            // unless it is empty or equal to /json/value.
            string potentialXpath = settings.OO("FeedPotentialXpath");
            bool skip = rH.Le(potentialXpath) || rH.Dm(potentialXpath, "/json/value");
            if (!skip)
            {
                paths.Add(potentialXpath);
            }
            parser.i(null, paths, true);
            return parser;
        }

        /// <summary>
        /// Maps the code from Hdl.e to an Edm type name. For example, 11 gives Edm.Int32, 15 and 8
        /// both give Edm.Double, and any unlisted code gives Edm.String.
        /// </summary>
        private static string ToEdmType(int dataType)
        {
            string edmType;
            if (dataType == 11)
            {
                edmType = "Edm.Int32";
            }
            else if (dataType == 12)
            {
                edmType = "Edm.Int64";
            }
            else if (dataType == 10)
            {
                edmType = "Edm.Int16";
            }
            else if (dataType == 3)
            {
                edmType = "Edm.Boolean";
            }
            else if (dataType == 15 || dataType == 8)
            {
                edmType = "Edm.Double";
            }
            else if (dataType == 7)
            {
                edmType = "Edm.Decimal";
            }
            else if (dataType == 17)
            {
                edmType = "Edm.Time";
            }
            else if (dataType == 6)
            {
                edmType = "Edm.DateTime";
            }
            else if (dataType == 5)
            {
                edmType = "Edm.Date";
            }
            else if (dataType == 1)
            {
                edmType = "Edm.Binary";
            }
            else
            {
                edmType = "Edm.String";
            }
            return edmType;
        }
    }
}
