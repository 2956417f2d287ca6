/*
 * Locates, loads and reads a schema.ini description for one text table. The constructor derives
 * schemaPath from the file or table argument, adding "schema.ini" to a folder, and leaves it empty
 * for folder, wildcard or compressed sources. W(ctx, data) must run first: it records in the
 * shared cache, under "SCHEMA:" plus the path, whether the schema exists, and downloads a remote
 * one into a temporary file. W() then parses the cached schema once, applies the global
 * "schema.ini" section and then the section matching the table, and works out the delimiter or
 * fixed-length mode. It also turns each ColN entry into a column item through b, and the accessors
 * expose the outcome.
 */
using System;
using System.IO;
using MelmeTro;

namespace dwo230R {

    internal class QKQ {
        /// <summary>
        /// These are setting defaults. W() passes each one to the KK call that reads the matching
        /// key, first from the "schema.ini" section and then from the table section, so the later
        /// section is applied on top of the earlier one.
        /// </summary>
        private bool colNameHeader = false;
        
        /// <summary>
        /// W() parses this only when a table section is found; "delimited(,)" would yield a comma,
        /// which is the same as the delimiter field's own default.
        /// </summary>
        private string formatSpec = "delimited(,)";

        private int maxScanRows = -1;

        private string charset = "UTF-8";

        private string delimiter = ",";

        /// <summary>
        /// Only a FixedLength format sets this, and the delimiter is then left as it was.
        /// </summary>
        private bool fixedLength = false;

        private string tableName;

        private KI schema;

        /// <summary>
        /// Holds the schema section chosen for the table; it stays null when no section matches,
        /// which makes W() return false.
        /// </summary>
        private string section;

        /// <summary>
        /// Stays empty unless one of the constructor's location cases applies; W(ctx, data) tests
        /// it with KK.aG before any cache lookup.
        /// </summary>
        private string schemaPath = "";

        /// <summary>
        /// Holds the temporary copy of a downloaded schema. It is stored in the cache entry, and
        /// W() calls T() on it once it has been parsed; W(ctx, data) does the same when the
        /// download fails.
        /// </summary>
        private jBZ tempFile = null;

        /// <summary>
        /// The has* flags record whether ColNameHeader, Format or CharacterSet appeared, as judged
        /// by KK.aG, in either section. The table section is OR-ed in, so it never clears a flag
        /// set by the global section.
        /// </summary>
        private bool hasColNameHeader  = false;

        private bool hasFormat = false;

        private bool hasCharacterSet = false;

        /// <summary>
        /// Holds the column items that b builds from the table section's ColN keys, in the order
        /// schema.W lists those keys.
        /// </summary>
        private readonly  BmU<RSBItem> columns;

        /// <summary>
        /// True when the source is classified as anything other than LOCALFILE; the schema is then
        /// fetched through a processor instead of being read from disk.
        /// </summary>
        private bool downloadSchema = false;

        /// <summary>
        /// A comma-separated list of extension patterns, from allowed or "CSV,TXT,TAB" via KK.Rx. A
        /// section name must match one of them before it is compared with the table name.
        /// </summary>
        private readonly  string extensions;
        
        /// <summary>
        /// Shared cache. Entries keyed by "SCHEMA:" plus the path let several readers of the same
        /// schema share one existence check and one parsed KI.
        /// </summary>
        private readonly BQx cache;

        private readonly  sG connection;
        
        /// <summary>
        /// When set, W() uses the "AggregatedFiles" section instead of searching by table name.
        /// </summary>
        private readonly bool aggregated;

        public sealed class fC : WI {
    
            public readonly int x;
            public KI W;
            public jBZ I;

            public fC(int status) {
                this.x = status;
            }


            public fC(int status, KI schema, jBZ file) {
                this.x = status;
                this.W = schema;
                this.I = file;
            }

            public void rx() {}

        }


        /// <summary>
        /// tableName comes from uri when one is given, otherwise from KK.E(table). If KK.E throws
        /// IOException, the position just past the last '/' (or past the last '\' when there is no
        /// '/') is passed to jNR.C; for "in/t.csv" that position is 3.
        /// </summary>
        public QKQ(string table, string file, string uri, BQx cache, sG conx, bool ns, string allowed) {
            connection = conx;
            aggregated = ns;
            extensions = KK.Rx(allowed, "CSV,TXT,TAB");


            if (uri == null) {
                try {
                 tableName = KK.E(table);
                }
                catch (System.IO.IOException) {
                 tableName = jNR.C(table, (table.Contains("/") ? table.LastIndexOf("/") : table.LastIndexOf("\\")) + 1);
                }
            }
            else {
                tableName = uri;
            }
            
            columns = new BmU<RSBItem>();
            
            this.cache = cache;
            jve fs = jvv.C(KK.Rx(file, table), null);
            // Despite its name, isFolder is true only when the source is none of FOLDER, WILDCARD
            // and COMPRESSEDFILE. For those three cases schemaPath stays empty and no schema is
            // looked for.
            bool isFolder = fs != jve.FOLDER && fs != jve.WILDCARD && fs != jve.COMPRESSEDFILE;
            if (isFolder) {
                downloadSchema = (fs != jve.LOCALFILE);
                // With a file argument the path is taken from the file. When KK.aG(KK.RR(file)) is
                // false, file itself is the schema path. Otherwise a remote location gets a
                // trailing "/" and "schema.ini", so "data/dir" becomes "data/dir/schema.ini", and
                // a local one is joined with "schema.ini" by KK.U.
                if (!KK.aG(file)) {
                    if (!KK.aG(KK.RR(file))) {
                        schemaPath = file;
                    } else if (downloadSchema) {
                        if (!file.EndsWith("/"))
                            file += "/";
                        schemaPath = file + "schema.ini";
                    } else {
                        schemaPath = KK.U(file, "schema.ini");
                    }

                } else {
                    // Without a file argument, a remote table ending in "/" is used as the folder.
                    // Otherwise the folder from jZa.v(table) is joined with the rest of the table
                    // path, a trailing "/" is forced, and "schema.ini" is appended.
                    if (downloadSchema) {
                        if (table.EndsWith("/")) {
                            schemaPath = table + "schema.ini";
                        } else {
                            string folder = jZa.v(table);
                            // The length check keeps jNR.C from being given a start beyond the
                            // table's length; a longer folder string yields "" instead.
                            string exst = folder.Length <= table.Length ? jNR.C(table, folder.Length) : "";
                            string fileSchema = folder + KK.Bo(KK.Rx(KK.Rx(exst), ""), jBZ.N(), "/");

                            if (!fileSchema.EndsWith("/")) {
                                fileSchema += "/";
                            }
                         
                            schemaPath = fileSchema + "schema.ini";
                        }
                    } else {
                        // For a local table, the table itself is the folder when KK.Rn(table)
                        // holds; otherwise KK.Rx(table) supplies the folder.
                        string folder = KK.Rn(table) ? table : KK.Rx(table);
                        schemaPath = KK.U(folder, "schema.ini");
                    }
                }
            }
        }

        /// <summary>
        /// Parses one ColN entry into a column item. The key gives the ordinal N-1, so "Col3"
        /// yields 2. The value is split on spaces into groups: group 0 is the column name, group 1
        /// the type, and later groups alternate between attribute name and value. For example,
        /// "Amount Text Width 10" gives name Amount, type Text and width "10". Only the name may be
        /// quoted, which lets it contain spaces, and width is the only attribute used.
        /// </summary>
        public static RSBItem b(sG conx, string k, string expr) {

            int pos = -1;
           
            if (!k.ToLower().StartsWith("col")) {
                throw new RSBException("300", "Cannot parse attribute.");
            }

            try {
                pos = int.Parse(jNR.C(k, 3));
                --pos;
            }
            catch (System.Exception) {}

            // Both a failed parse and a key such as "Col0" leave pos at -1, so both are rejected
            // here.
            if (pos == -1) {
                throw new RSBException("300", "Column index should start from 1 and be a valid integer.");
            }
            
            var col = new jNx();
            var type = new jNx();
            int qm = 0;
            var value = new jNx();
            var name = new jNx();
            var attsValues = new jNy();
            // td is the index of the current space-separated group. From group 2 on, qm flips
            // between 0 and 1 on each space, steering characters to the attribute name or the
            // value.
            int td = 0;
            bool startString = false;
            bool backslash = false;
            bool endString = false;
            // The added trailing space closes the last group, so a final attribute pair such as
            // "Width 10" is still stored.
            if (!expr.EndsWith(" ")) {
                expr += " ";
            }

            foreach (char ch in expr.ToCharArray()) {
                
                switch (ch) {
                    case ' ':
                        // From group 2 on, each space flips qm. When neither name nor value has
                        // U() of zero, it stores the pair under the lower-cased name and resets
                        // both.
                        if (td >= 2) {
                            if (qm != 0) {
                                qm = 0;
                            }
                            else {
                                qm = 1;
                            }

                            if (name.U() != 0 && value.U() != 0) {
                                attsValues.W(name.ToString().ToLower(), value.ToString());
                                name.C(0);
                                value.C(0);
                            }
                        }

                        // Outside a quoted name every space starts a new group. Inside the quotes,
                        // where td is still 0, the space goes into the name. The first space after
                        // the closing quote, which has already advanced td, is consumed without
                        // advancing it again.
                        if (!startString || (td != 0 && !endString)) {
                            ++td;
                        } else {
                            endString = false;
                            if (td == 0) {
                                processChar(col, type, name, value, td, endString, ch, qm);
                            }
                        }

                        break;

                    // A backslash is only remembered, never stored. It stops the next quote from
                    // opening a quoted name, and the next ordinary character clears it.
                    case '\\':
                        {
                            if (!backslash) {
                                backslash = true;
                            }
                        }
                        break;
                    case '"':
                        // A quote opens the name only at the very start of group 0. A later quote
                        // while the name is open closes it and moves to group 1; any other quote
                        // is kept as text.
                        if (!backslash && td == 0 && col.U()==0) {
                            startString = true;
                        }
                        else if (startString && td == 0) {
                            endString = true;
                            td++;                        
                        }
                        else {
                            processChar(col, type, name, value, td, endString, ch, qm);
                        }
                        break;

                    default:
                        backslash = false;
                        processChar(col, type, name, value, td, endString, ch, qm);
                        break;
                }
               
            }
            // A type with U() of zero becomes Char, and a type matching "Currency" under KK.Rd
            // becomes decimal.
            if (type.U() == 0)
                type.Kw("Char");
            if (KK.Rd(type.ToString(), "Currency")) {
                type = new jNx("decimal");
            }
            
            var itm = BIZ.g();
            itm.SetAttr("Ordinal", pos + "");
            itm.SetAttr("ColumnName", col.ToString());
            itm.SetAttr("IsKey", "false");
            itm.SetAttr("DataTypeName", type.ToString());
            itm.SetAttr("Description", "generated column.");
            
            // BdO.iO turns the type name into a numeric code, and that code chooses which
            // attributes the width fills.
            int dt = BdO.iO(type.ToString());

            if (attsValues.ContainsKey("width")) {
               
                var w = attsValues.S("width").ToString();
                // A negative width throws inside the try and is caught there as well. As a result,
                // both a negative and an unparsable width surface with the general width message.
                try {
                    if (int.Parse(w) < 0) {
                        throw new RSBException("300", "Invalid numeric value specified for variable: [width]. Value must be 0 or higher.");
                    }
                }
                catch (System.Exception) {
                    throw new RSBException("300", "Invalid numeric value specified for variable: [width].");    
                }
                
                // ddd is the descriptor for code dt; its C value supplies NumericScale for the
                // codes that take one.
                RG z = new RT(conx);
                BFN ddd = null;
                try {
                    ddd = z.Q(dt, -1, -1, -1);
                }
                catch (System.Exception f) {
                    throw new RSBException("DataTypeDescriptor", KK.BG(f), (System.Exception) f);
                }
                
                // For these codes the width is stored as NumericPrecision. Code 7 also takes
                // NumericScale, and every other code stores the width as ColumnSize, with
                // NumericScale as well for 17 and 6.
                if (dt == 11 || dt == 10 || dt == 2 || dt == 12 || dt == 15 || dt == 8) {
                    itm.SetAttr("NumericPrecision", "" + w);
                } else if (dt == 7) {
                    {
                        itm.SetAttr("NumericPrecision", "" + w);
                        itm.SetAttr("NumericScale", "" + ddd.C);
                    }
                } else {
                    {
                        itm.SetAttr("ColumnSize", "" + w);
                        if (dt == 17 || dt == 6) {
                            itm.SetAttr("NumericScale", "" + ddd.C);
                        }
                    }
                }
            }
            
            return itm;
        }

        
        /// <summary>
        /// Routes one character by group: group 0 goes to col, group 1 to type, and later groups to
        /// name when q is 0 and to value otherwise. A character arriving right after a closing
        /// quote is rejected, so "Name"x fails on x.
        /// </summary>
        private static void processChar(jNx col, jNx type, jNx name, jNx value, int groupIndex, bool endString, char ch, int q) {
            if (endString) {
                throw new RSBException("300", "Expected end of string, found: [" + ch + "].");                                
            }

            switch (groupIndex) {
                case 0:
                    col.Kw(ch);
                    break;
                case 1:
                    type.Kw(ch);
                    break;
                default:
                    if (q == 0) {
                        name.Kw(ch);
                    } else {
                        value.Kw(ch);
                    }
                    break;
            }
        }


        /// <summary>
        /// Returns whether a schema is available and caches the answer, so later calls for the same
        /// path skip the check, including negative ones. A local schema is tested with KK.Ra. A
        /// remote one is downloaded into tempFile through a processor built from a new item, which
        /// KK.BU fills from data, with URI set to schemaPath; any failure is cached as status 2.
        /// </summary>
        public bool W(RSBContext ctx, RSBItem data) {
            if (KK.aG(schemaPath)) {
                return false;
            }
            
            fC sd = (fC) cache.Vs("SCHEMA:" + schemaPath);
            if (sd != null) { 
                if (sd.x==1) { 
                    return true;
                }
                if (sd.x==2) {
                    return false;
                }
            }
            
            if (downloadSchema) {
                var dr = ctx.CreateItem();
                KK.BU(data, dr, false);
                dr.SetAttr("URI", schemaPath);
                jvx gen = new jvx(ctx, dr);
                jOR ddil = null;
                jOa jx = null; 
                try {
                    Wa.z((cQ) connection, "diskio", "SchemaDefinition");
                    tempFile = jBZ.R("schema", ".ini.tmp");
                    jx = new jOm((System.IO.Stream) new jjl(tempFile));
                    gen.U(jx);
                    ddil = jvO.b().N(gen);
                    ddil.sB(new jvR(gen.k(), gen.E()));
                    // The cache entry carries the temporary file but no parsed schema yet; W()
                    // parses it later.
                    cache.Oc("SCHEMA:" + schemaPath, new fC(1, null, tempFile));
                    return true;
                } catch (Exception) {
                    if (tempFile != null) {
                        tempFile.T();
                    }
                    cache.Oc("SCHEMA:" + schemaPath, new fC(2));
                    return false;
                } finally {
                    if (jx != null) {
                        try {
                            jx.rx();
                        } catch(Exception) {}
                    }
                    if (ddil != null) {
                        ddil.rx();
                    }
                }

            } else {
                bool exists = KK.Ra(schemaPath);
                cache.Oc("SCHEMA:" + schemaPath, new fC(exists ? 1 : 2));
                return exists; 
            }
        }
        
        /// <summary>
        /// Must follow W(ctx, data) because it reads only the cached entry; with no entry and no
        /// earlier load, schema stays null and the call throws. The first call for a path parses
        /// the schema into the shared entry, from the temporary file for a download, and then calls
        /// T() on that file. Later calls reuse the parsed schema. Returns true when a table section
        /// was found and applied.
        /// </summary>
        public bool W() {
            fC sd = (fC) cache.Vs("SCHEMA:" + schemaPath);
            
            if (sd != null) {
                if (sd.W == null) {
                    if (downloadSchema) {
                        try {
                            sd.W = KI.o(new jNZ(sd.I));
                            sd.I.T();
                        }
                        catch (System.IO.FileNotFoundException) {
                            throw new RSBException("SchemaIni", KK.Ch("Cannot load schema file, the path: [{0}] does not exists.", schemaPath));
                        }
                    } else {
                        sd.W = KI.E(schemaPath);
                    }
                }
                schema = sd.W;        
            }

            if (schema == null) {
                throw new RSBException("SchemaIni", KK.Ch("Cannot load schema file, the path: [{0}] does not exists.", schemaPath));
            }
            
                // A section literally named "schema.ini" supplies settings for every table. It is
                // read first so that the table section can override it.
                if (schema.W("schema.ini")) {
                    hasColNameHeader = !KK.aG(schema.U("schema.ini", "ColNameHeader"));
                    hasCharacterSet = !KK.aG(schema.U("schema.ini", "CharacterSet"));
                    hasFormat = !KK.aG(schema.U("schema.ini", "Format"));

                    colNameHeader = KK.Rk(schema.U("schema.ini", "ColNameHeader"), colNameHeader);
                    formatSpec = KK.Rx(schema.U("schema.ini", "Format"), formatSpec);
                    maxScanRows = KK.Rs(schema.U("schema.ini", "MaxScanRows"), maxScanRows);
                    charset = KK.Rx(schema.U("schema.ini", "CharacterSet"), charset);
                }
            


            if (aggregated) {
                section = "AggregatedFiles";
            }
            else {
            // The first section whose name passes the extension filter and matches the table name,
            // either directly or through KK.Rq, is chosen. An IOException from KK.Rq skips that
            // section.
            var keys = schema.M();
            foreach (string sect in keys) {
                if (KK.aG(sect))
                    continue;

                if(!MatchesExtension(sect, extensions))
                    continue;

                try {
                    var id = KK.Rq(sect);
                    if (MatchesName(sect, tableName) || MatchesName(id, tableName)) { 
                        section = sect; 
                        break;
                    }
                }
                catch (System.IO.IOException) {}
            }
            }

            bool r = section != null && schema.W(section);

            if (r) {
                
                // Table-section values are read with the results from the global section passed in
                // as the current values.
                hasColNameHeader = !KK.aG(schema.U(section, "ColNameHeader")) || hasColNameHeader;
                hasCharacterSet = !KK.aG(schema.U(section, "CharacterSet")) || hasCharacterSet;
                hasFormat = !KK.aG(schema.U(section, "Format")) || hasFormat;

                colNameHeader = KK.Rk(schema.U(section, "ColNameHeader"), colNameHeader);
                formatSpec = KK.Rx(schema.U(section, "Format"), formatSpec);
                maxScanRows = KK.Rs(schema.U(section, "MaxScanRows"), maxScanRows);
                charset = KK.Rx(schema.U(section, "CharacterSet"), charset);
                charset = Ka.g(charset);

                // The format name is compared in lower case. CSVDelimited gives ",", TabDelimited
                // gives a tab, FixedLength sets fixedLength, and Delimited(x) takes x; any other
                // value throws.
                var format = formatSpec.ToLower();
                if (format.Equals("csvdelimited")) {
                    {
                        delimiter = ",";
                    }
                }
                else if (format.Equals("tabdelimited")) {
                    {
                        delimiter = "\t";
                    }
                } else if (format.Equals("fixedlength")) {
                    {
                        this.fixedLength = true;
                    }
                } else if (format.StartsWith("delimited")) {
                    {
                        // Delimited needs a "(" before the last ")". The positions just after the
                        // first "(" and at the last ")" are passed to jNR.L (10 and 11 for
                        // "Delimited(;)"), and an empty result is rejected.
                        if (!formatSpec.Contains("(") || !formatSpec.Contains(")") || formatSpec.IndexOf("(") > formatSpec.LastIndexOf(")"))
                            throw new RSBException("SchemaIni", KK.Ch("Invalid {0} specified in: [{1}] at section [{2}]", "format", schemaPath, section));
                            
                        string d = jNR.L(formatSpec, formatSpec.IndexOf("(") + 1, formatSpec.LastIndexOf(")"));
                        if  (d.Length < 1) {
                            throw new RSBException("SchemaIni", KK.Ch("Invalid {0} specified in: [{1}] at section [{2}]", "format", schemaPath, section));
                        }
                        delimiter = d;
                        
                        
                    }
                } else {
                        throw new RSBException("SchemaIni", KK.Ch("Invalid {0} specified in: [{1}] at section [{2}]", "format", schemaPath, section));
                }

                // Every key matching Col* except ColNameHeader becomes a column; its ordinal comes
                // from the number in the key, not from its position in the list.
                foreach (string che in schema.W(section, "Col*")) {
                    if (!KK.Rd(che, "ColNameHeader")) {
                        columns.Add(b(connection, che, schema.U(section, che)));    
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// These accessors report the settings W() has applied; before W() runs they return the
        /// field defaults.
        /// </summary>
        public bool g() {
            return hasColNameHeader;
        }

        public bool C() {
            return hasCharacterSet;
        }

        public bool o() {
            return colNameHeader;
        }

        public int p() {
            return maxScanRows;
        }

        public string I() {
            return charset;
        }

        public string N() {
            return delimiter;
        }

        public BmU<RSBItem> M() {
            return columns;
        }

        public bool v() {
            return fixedLength;
        }

        /// <summary>
        /// Tells whether a section name passes the extension list. Each entry is passed to KK.BE as
        /// written and then again in normalized form: ".csv" and "csv" both become "*.csv", while
        /// an entry starting with "*" is kept as it is. A null list matches nothing.
        /// </summary>
        private static bool MatchesExtension(string entry, string list) {
            if (list == null) {
                return false;
            }
            
            string[] kdws = KK.mV(list, true, ",");
            foreach (string exts in kdws) {
                // NOEXT matches only names with no '.'; other names go on to the entries after it.
                if (KK.Rd(exts, "NOEXT")) {
                    if (entry.IndexOf('.') == -1) {
                        return true;
                    }
                    continue;
                }
                
                if (KK.BE(exts, entry)) {
                    return true;
                }
                
                string l = exts;
                {
                    if (l != null && l.Length > 0) {
                        char x = l[0];
                        if (x == '.') {
                            l = "*" + l;
                        }
                        else if (x != '*') {
                            l = "*." + l;
                        }
                    }
                }
                
                if (KK.BE(l, entry)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches when KK.Rd accepts the table name and the entry, or when KK.BE accepts the entry
        /// in the same pattern position MatchesExtension uses.
        /// </summary>
        private static bool MatchesName(string entry, string uri) {
            return KK.Rd(uri, entry) || KK.BE(entry, uri);
        }
    }
}
