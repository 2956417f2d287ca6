/*
 * Turns an OData response in XML or JSON into rows of prefixed columns, which are handed to base.n
 * once parsing ends. t picks the format from the content type and drives either X, whose callbacks
 * are n, k and Sq, or a, whose callbacks are Vl, Sz and Sq. These callbacks share path, value and
 * the entry, properties, collection and inline state fields. Values reach the current row through
 * WriteValue and WriteColumn, CollectRow keeps each finished entry, and expanded links are rebuilt
 * as text in inlineBuffer. Failures in the callbacks are stored in error instead of thrown, which
 * also stops further writes, and t raises them as a wyo after parsing.
 */
namespace cx160H {
    using cx.wBC;

    internal class wIV : wIh, al, CT {
        /// <summary>
        /// Built from the expand setting in t, only on the JSON path, and compared
        /// case-insensitively by IsExpanded.
        /// </summary>
        private string[] expandNames;
        internal aw X = new aw();
        internal CI a = new CI();
        private string format = "";
        /// <summary>
        /// Holds the text gathered for the current element or JSON value. Inside a collection it
        /// keeps growing across items instead of being cleared.
        /// </summary>
        private string value = "";
        /// <summary>
        /// Holds the path of the element or JSON container that holds the entries. Entry starts and
        /// properties are recognised relative to it.
        /// </summary>
        private string entryPath = "";
        private string path = "";
        /// <summary>
        /// Holds the path under which property names are read, and ColumnName takes column names
        /// from the part of path beyond it.
        /// </summary>
        private string propertiesPath = "";
        private string edmType = "";
        private string inlineName = "";
        /// <summary>
        /// Holds the null attribute of the most recent start tag. WriteValue skips the value when
        /// this reads "true" in any letter case.
        /// </summary>
        private string nullAttribute = "";
        private string lastName = "";
        /// <summary>
        /// Holds key text that WriteValue builds in the form tableHref(name=value,...). The closing
        /// ')' is added just before the row is collected.
        /// </summary>
        private string keyId = "";
        private string tableHref = "";
        private string errorMessage = "";
        /// <summary>
        /// Holds the path of the open collection property. While it is set, start tags do not clear
        /// value, so the items accumulate.
        /// </summary>
        private string collectionPath = "";
        private wUZ inlineBuffer = new wUZ();
        private System.Exception error = null;
        private bool inProperties = false;
        /// <summary>
        /// XML sets this when an entry closes, and JSON sets it when a property is written. The
        /// next entry start, or the end of t, then stores the row.
        /// </summary>
        private bool rowPending = false;
        private bool inInline = false;
        private bool afterName = false;
        /// <summary>
        /// -1 means no count was seen. t writes odata:count only when this is zero or more.
        /// </summary>
        private int count = -1;
        /// <summary>
        /// Works as a stack of names whose JSON objects were opened inside inline capture, and Sz
        /// pops it when one of them ends.
        /// </summary>
        private wSo<string> openNames = new wSo<string>();
        private wSo<string> keyNames = new wSo<string>();
        private wSo<string> keyTypes = new wSo<string>();
        /// <summary>
        /// Lists the property names that SetType saw typed as "#Collection(...)".
        /// </summary>
        private wSo<string> collectionColumns = new wSo<string>();
        public bool cit = false;
        public bool R = false;
        /// <summary>
        /// Sets the collection output style: "json" builds [a,b] arrays, and anything else builds
        /// d:/m:element markup. A value set by the caller is kept; otherwise t sets it to match the
        /// input format.
        /// </summary>
        public string ciu = "";
        private wSo<wfo> rows = new wSo<wfo>();
        private wfo row = null;
        /// <summary>
        /// -1 outside properties, 0 for a direct child of the properties element, and one more for
        /// each nesting level below that.
        /// </summary>
        private int depth = -1;
        /// <summary>
        /// Holds the names from the properties child down to the current element, joined by '_',
        /// such as Address_City.
        /// </summary>
        private string nestedName = "";

        public wIV(wya x) {
            // base.n must be assigned before Bf is called on it for the first row.
            base.n = x;
            row = base.n.Bf();
        }

        //*
        //*  Parse and process the XML or JSON response.
        //* 
        public void t(string input, string contentType) {
            // A trailing '/' matters because WriteValue places '(' directly after tableHref when
            // it builds keyId.
            tableHref = base.n.Bq("tablehref");
            if (!wml.IK(tableHref) && tableHref.EndsWith("/")) {
                tableHref = wUo.F(tableHref, 0, tableHref.Length - 1);
            }
            // A content type containing "json" in any letter case selects JSON. Everything else,
            // including a value that wml.IK accepts, is read as XML.
            if (!wml.IK(contentType) && contentType.ToLower().Contains("json")) {
                format = "JSON";
            } else {
                format = "XML";
            }
            if (format.ToUpper().Equals("XML")) {
                if (ciu.Equals("")) {
                    ciu = "xml";
                }
                X.VB(this);
                X.Vf(false);
                X.VO(false);
                X.VW(input);
                // The last entry has no following entry start to trigger CollectRow, so a pending
                // row is stored once parsing ends.
                if (rowPending) {
                    CollectRow();
                }
                // Text gathered from error message elements takes priority. Failing that, a wyo is
                // rethrown unchanged, and any other exception is wrapped with code 500.
                if (error != null) {
                    if (!wml.IK(errorMessage)) {
                        throw new wyo("500", errorMessage);
                    }
                    if (error is wyo) {
                        throw error;
                    }
                    throw new wyo("500", wml.FU(error));
                }
            } else {
                if (ciu.Equals("")) {
                    ciu = "json";
                }
                if (!wml.IK(base.n.Bq("keynames"))) {
                    // keynames and keytypes are split on ',' and paired by position. When their
                    // counts differ, no key is tracked and keyId stays empty.
                    string[] names = wml.ov(base.n.Bq("keynames"), ',');
                    string[] types = wml.ov(base.n.Bq("keytypes"), ',');
                    if (names.Length == types.Length) {
                        for (int index = 0; index < names.Length; index++) {
                            keyNames.Add(names[index]);
                            keyTypes.Add(types[index]);
                        }
                    }
                }
                if (!wml.IK(base.n.Bq("expand"))) {
                    string expand = base.n.Bq("expand");
                    // Each pass rebuilds expand from head and rest around the first '('. When no
                    // ')' follows, or ')' is the last character, rest stays empty. The loop stops
                    // once no '(' is found beyond index 0.
                    while (expand.IndexOf('(') > 0) {
                        int open = expand.IndexOf('(');
                        string head = wUo.F(expand, 0, open);
                        string rest = "";
                        int close = expand.IndexOf(')', open);
                        if (close > -1 && close < expand.Length - 1) {
                            rest = wUo.F(expand, close + 1, expand.Length);
                        }
                        expand = head + rest;
                    }
                    expandNames = wml.ov(expand, ',');
                } else {
                    expandNames = new string[0];
                }
                // a.t is given this instance before a.g gets the input, in the same order used
                // with X in the XML branch.
                a.t(this);
                a.L(false);
                a.g(input);
                if (rowPending) {
                    // As in Vl, the key text is closed with ')' and written as entry:id before the
                    // row is stored.
                    if (!wml.IK(keyId)) {
                        keyId += ")";
                        WriteColumn("entry", "id", keyId);
                        keyId = "";
                    }
                    CollectRow();
                }
                if (error != null) {
                    if (!wml.IK(errorMessage)) {
                        throw new wyo("500", errorMessage);
                    }
                    if (error is wyo) {
                        throw error;
                    }
                    throw new wyo("500", wml.FU(error));
                }
            }
            // Rows are copied out only after parsing, so a count that appears after the entries
            // still reaches every row. Each row is copied into base.n.BV() through fR before BA is
            // called.
            for (int index = 0; index < rows.BM(); index++) {
                wfo output = base.n.BV();
                output.fR(rows.i(index));
                if (count >= 0) {
                    output.SS("odata:count", count.ToString());
                }
                base.n.BA();
            }
        }

        public void VP(string text) {
        }

        public void Vx(string text) {
        }

        public void lJ(int number, string text) {
        }

        public void lU(string text, string[] values) {
        }

        public void Vd(string text) {
        }

        public void VS(string text) {
        }

        public void VV(string text) {
        }

        public void lW(string first, string second) {
        }

        public void lq(string first, string second) {
        }

        //*
        //* Register start element
        //* 
        public void n(string uri, string localName, string name, bool empty) {
            // The properties element is appended before inProperties is set, so its first child
            // gets depth 0 and a nestedName equal to its own name. Deeper children raise depth and
            // add "_name" to nestedName.
            if (inProperties) {
                path = path + "/" + StripPrefix(name);
                depth++;
                if (depth > 0) {
                    nestedName = nestedName + "_" + StripPrefix(name);
                } else {
                    nestedName = StripPrefix(name);
                }
            } else {
                path = path + "/" + StripPrefix(name);
            }
            //* Check for inline errors.
            if ((path.Equals("/error/message") || path.Equals("/error/innererror/message") || path.Equals("/entry/content/properties/error/message") || path.Equals("/entry/content/properties/error/innererror/message")) && error == null) {
                // Setting error here stops normal value collection and switches Sq to gathering
                // message text into errorMessage.
                error = new System.Exception();
            }
            //* 
            //* Reset the value unless inside a collection.
            //* 
            if (collectionPath.Equals("")) {
                // Outside a collection, every start tag clears value. Inside one, value keeps the
                // collection text built so far.
                value = "";
            }
            if (path.Equals("/feed/link") && X.VI("rel").Equals("next") && !wml.IK(X.VI("href"))) {
                WriteColumn("meta", "nextpage", wml.IQ(X.VI("href")));
            } else if (path.Equals("/feed/entry") || path.Equals("/entry") || path.Equals("/inline/feed/entry") || path.Equals("/inline/entry")) {
                // Reaching the next entry stores the previous one, which k marked pending when it
                // closed.
                entryPath = path;
                if (rowPending) {
                    CollectRow();
                    rowPending = false;
                }
                // The etag attribute of the entry start tag becomes entry:entry@etag.
                WriteColumn("entry", "entry@etag", X.VI("etag"));
            }
            if (!wml.IK(entryPath)) {
                //* 
                //* Check for single link in feed.
                //* 
                if (path.Equals(entryPath + "/link")) {
                    // The link title names the column that later receives the inline content,
                    // namely Inline plus the title.
                    inlineName = X.VI("title");
                } else if (path.Equals(entryPath + "/link/inline")) {
                    inInline = true;
                }
                // From the inline element onward, each start tag is copied with its attributes
                // into inlineBuffer, and k adds the matching end tags.
                if (inInline) {
                    AppendInline(name);
                }
                // propertiesPath is set only while it is empty, and the XML path never clears it,
                // so later entries are matched against the first properties path found.
                if (propertiesPath.Equals("") && (path.Equals(entryPath + "/content/properties") || path.Equals(entryPath + "/properties"))) {
                    propertiesPath = path;
                }
                if (path.Equals(propertiesPath)) {
                    inProperties = true;
                } else if (inProperties && !name.Equals("m:properties")) {
                    // A type attribute can also register the property as a collection through
                    // SetType. Without one, the property is treated as Edm.String.
                    if (!wml.IK(X.VI("type"))) {
                        SetType(name, X.VI("type"));
                    } else {
                        edmType = "Edm.String";
                    }
                }
                // The collection text is started here, either with "[" for json style or with an
                // opening d: element that carries the collection type, e.g. <d:Tags
                // m:type="#Collection(Edm.String)">.
                if (collectionColumns.Contains(name)) {
                    collectionPath = path;
                    if (ciu.Equals("json")) {
                        value += "[";
                    } else {
                        value = value + "<d:" + StripPrefix(name) + " m:type=\"#Collection(" + edmType + ")\">\r\n";
                    }
                }
            }
            // The attribute is read on every start tag, so only the latest element's null flag is
            // kept.
            nullAttribute = X.VI("null");
        }

        //*
        //* Register end element
        //* 
        public void k(string uri, string localName, string name, bool empty) {
            // Closing a collection writes the whole collection under its own name. Other
            // properties are written under nestedName, which still names this element because k
            // trims it only further down.
            if (inProperties && !name.Equals("m:properties")) {
                if (!wml.IK(collectionPath) && path.Equals(collectionPath)) {
                    collectionPath = "";
                    WriteValue(name);
                } else if (!X(X) && collectionPath.Equals("")) {
                    WriteValue(nestedName);
                }
            }
            // path is cut back after the value is written, so the tests below see the parent's
            // path.
            path = wUo.F(path, 0, path.LastIndexOf('/'));
            //* Catch id of inline entry, check to see if it ends or not.
            if (path.Equals("/feed/entry") || path.Equals("/entry") || path.Equals("/inline/feed/entry") || path.Equals("/inline/entry")) {
                // A direct child of an entry, such as its id, becomes an entry: column holding the
                // text it gathered.
                WriteColumn("entry", name, value);
            } else if (wUo.Y(name, "m:count")) {
                //* Get count if element is m:count.
                count = int.Parse(value);
            } else if ((path.Equals("/feed") || path.Equals("") || path.Equals("/inline/feed") || path.Equals("/inline")) && name.Equals("entry")) {
                //* Check to see if an entry ends.
                rowPending = true;
            }
            // After a nested child closes, nestedName drops its last '_' part, and at depth 0 it
            // is cleared. Closing m:properties ends the section and resets depth to -1.
            if (inProperties) {
                if (depth > 0) {
                    nestedName = wUo.F(nestedName, 0, nestedName.LastIndexOf('_'));
                } else {
                    nestedName = "";
                }
                depth--;
                if (name.Equals("m:properties")) {
                    inProperties = false;
                    depth = -1;
                }
            }
            if (inInline) {
                // Every end tag seen while inline is mirrored into inlineBuffer. At m:inline the
                // buffer is written as column odata:Inline plus the link title and then emptied.
                inlineBuffer.fJ("</" + name + ">");
                if (name.Equals("m:inline")) {
                    WriteColumn("", "Inline" + StripPrefix(inlineName), inlineBuffer.ToString());
                    inlineName = "";
                    inlineBuffer.a(0);
                    inInline = false;
                }
            }
        }

        public void ly(int number, string text) {
        }

        public void lS(string first, int number, string second) {
        }

        public void lM(int number, string text) {
        }

        public void lI(string first, string second) {
        }

        public void lT(string text, bool[] flags) {
        }

        public void f(string first, string second, string third, string fourth, string fifth, bool flag) {
        }

        public void lV(string first, int number, string second) {
        }

        //*
        //* Handle the JSON value
        //* 
        public void Vl(string name) {
            // A '/' inside a JSON name is replaced by '_' so it cannot be read as an extra path
            // step. As the tests below show, paths here begin at /json.
            if (name.IndexOf('/') == -1) {
                path = path + "/" + name;
            } else {
                path = path + "/" + name.Replace('/', '_');
            }
            // Setting error stops normal collection, and Sq then gathers message text into
            // errorMessage.
            if ((path.Equals("/json/odata.error") || path.Equals("/json/error")) && error == null) {
                error = new System.Exception();
            }
            // value is kept while inside a collection column so that its items keep accumulating.
            string column = ColumnName();
            if (!collectionColumns.Contains(column)) {
                value = "";
            }
            // The entries are held in d/results, d or value.
            if (path.Equals("/json/d/results") || path.Equals("/json/d") || path.Equals("/json/value")) {
                entryPath = path;
            } else if ((cit || R) && path.Equals("/json") && entryPath.Length < path.Length) {
                entryPath = "/";
                propertiesPath = "/json";
            } else if (!entryPath.Equals("") && path.LastIndexOf('/') == entryPath.Length) {
                if ((cit || R) && path.StartsWith(entryPath)) {
                    propertiesPath = entryPath;
                } else {
                    propertiesPath = path;
                }
                // The start of the next array item stores the previous entry if a property was
                // written for it, closing keyId first.
                if (rowPending && name.Equals("")) {
                    if (!wml.IK(keyId)) {
                        keyId += ")";
                        WriteColumn("entry", "id", keyId);
                        keyId = "";
                    }
                    CollectRow();
                    rowPending = false;
                }
            } else if (collectionColumns.Contains(name) && collectionPath.Equals("")) {
                collectionPath = path;
                if (ciu.Equals("json")) {
                    value += "[";
                } else {
                    value = value + "<d:" + name + " m:type=\"#Collection(" + edmType + ")\">\r\n";
                }
            } else if (path.Equals(propertiesPath + "/" + name) && !wml.IK(name)) {
                if (IsExpanded(name)) {
                    inlineBuffer.fJ("");
                    inInline = true;
                    inlineName = name;
                }
            } else if (inInline) {
                // An unnamed value, which is an array item, opens an object. A name arriving right
                // after another name means lastName held an object, so a brace is opened and
                // lastName is pushed for Sz to close.
                if (name.Equals("")) {
                    inlineBuffer.fJ("{\r\n");
                    afterName = false;
                } else if (!wml.IK(lastName) && afterName) {
                    inlineBuffer.fJ("{\r\n\"" + name + "\": ");
                    openNames.g(lastName, openNames.BM());
                    lastName = name;
                } else {
                    // When the buffer holds exactly the "d" array opener, the name "results" turns
                    // it into a d object that contains a results array. Any other name resets the
                    // buffer with a(0) before writing; 12 is the character count of that opener.
                    if (name.Equals("results") && inlineBuffer.ToString().Equals("{\r\n\"d\" : [\r\n")) {
                        inlineBuffer.a(0);
                        inlineBuffer.fJ("{\r\n\"d\" : { \"results\": [\r\n");
                    } else {
                        if (inlineBuffer.t() == 12 && inlineBuffer.ToString().Equals("{\r\n\"d\" : [\r\n")) {
                            inlineBuffer.a(0);
                            inlineBuffer.fJ("");
                        }
                        inlineBuffer.fJ("\"" + name + "\": ");
                    }
                    lastName = name;
                    afterName = true;
                }
            }
        }

        //*
        //*  Handle the JSON string.
        //* 
        public void Sz(string name) {
            // Sz runs when a JSON value ends. afterName is cleared so that the next name is not
            // read as nested under this one.
            afterName = false;
            string column = ColumnName();
            // Collection text is left as it was built, and any other value passes through
            // StripQuotes.
            if (!wml.IK(value) && !collectionColumns.Contains(column)) {
                value = StripQuotes(value);
            }
            if (path.Equals("/json/d/__next") || path.Equals("/json/odata.nextLink") || path.Equals("/json/@odata.nextLink")) {
                // A next link that does not start with http, in any letter case, is prefixed with
                // cie.
                if (!value.ToLower().StartsWith("http")) {
                    value = cie + value;
                }
                WriteColumn("meta", "nextpage", value);
            } else if (path.Equals("/json/d/__count") || path.Equals("/json/@odata.count")) {
                // int.Parse throws on text that is not an integer, and this method does not catch
                // it.
                count = int.Parse(value);
            }
            if (path.Equals(propertiesPath + "/__metadata/uri") || path.Equals(propertiesPath + "/__metadata/id") || path.Equals(propertiesPath + "/@odata.id")) {
                // The id is written only when HasId finds no entry:id.
                if (!HasId()) {
                    WriteColumn("entry", "id", value);
                }
            } else if (path.Equals(propertiesPath + "/__metadata/etag") || path.Equals("/json/d/@odata.etag") || path.Equals(propertiesPath + "/@odata.etag")) {
                WriteColumn("entry", "entry@etag", value);
            } else if (!propertiesPath.Equals("") && !name.Equals("") && wUo.F(path, 0, path.LastIndexOf('/')).StartsWith(propertiesPath)) {
                if (!wml.IK(value) && !value.Equals("null") && !value.Equals("[]") && !name.EndsWith("@odata.type")) {
                    WriteCurrentValue();
                    rowPending = true;
                }
            }
            if (inInline) {
                if (inlineBuffer.t() == inlineBuffer.b(",") + 1) {
                    inlineBuffer.a(inlineBuffer.t() - 1);
                    inlineBuffer.fJ("\r\n");
                }
                // An unnamed item closes its object with "},", and a name matching the top of
                // openNames pops it. The expanded property itself gets a closing suffix chosen by
                // how the buffer starts, so each of the three openers is balanced before the text
                // is written as odata:Inline plus its name.
                if (name.Equals("")) {
                    inlineBuffer.fJ("},");
                } else if (openNames.BM() > 0 && name.Equals(openNames.BJ())) {
                    openNames.K(openNames.BM() - 1);
                    inlineBuffer.fJ("},");
                } else if (name.Equals(inlineName) && path.Equals(propertiesPath + "/" + name)) {
                    if (inlineBuffer.ToString().StartsWith("{\r\n\"d\" : { \"results\": [\r\n")) {
                        inlineBuffer.fJ("]\r\n}");
                        inlineBuffer.fJ("\r\n}");
                    } else if (inlineBuffer.ToString().StartsWith("{\r\n\"d\" : [\r\n")) {
                        inlineBuffer.fJ("]\r\n}");
                    } else {
                        inlineBuffer.fJ("}\r\n}");
                    }
                    WriteColumn("", "Inline" + inlineName, inlineBuffer.ToString());
                    inlineName = "";
                    inlineBuffer.a(0);
                    inInline = false;
                } else {
                    inlineBuffer.fJ(",");
                }
            }
            // Leaving a collection, or ending a value whose name matches its column, clears value
            // and collectionPath. path then drops the last step that Vl added.
            if ((!collectionColumns.Contains(column) && path.Equals(collectionPath)) || name.Equals(column)) {
                value = "";
                collectionPath = "";
            }
            path = wUo.F(path, 0, path.LastIndexOf('/'));
        }

        //*
        //*  Process all bytes that are read.
        //* 
        public void Sq(byte[] data) {
            try {
                if (error == null) {
                    // Inline text goes to inlineBuffer unchanged. Otherwise, where the text lands
                    // depends on the format and on whether the current column is a collection.
                    if (inInline) {
                        inlineBuffer.fJ(wml.oG(data, cid));
                    } else if (value != null) {
                        if (format.Equals("JSON")) {
                            string column = ColumnName();
                            if (collectionColumns.Contains(column)) {
                                string text = wml.oG(data, cid);
                                // In json style, "null" items are dropped and every item after the
                                // first gets a leading comma: "[" plus "a" gives "[a", then "b"
                                // gives "[a,b", and WriteValue adds "]".
                                if (!text.Equals("null")) {
                                    if (ciu.Equals("json")) {
                                        if (value.Length > 1) {
                                            value += ",";
                                        }
                                        value += text;
                                    } else {
                                        // In XML style each item becomes an m:element line, and
                                        // /Date(...)/ text is converted first.
                                        text = base.h(wml.Ie(text));
                                        if (text.StartsWith("/Date(") && text.EndsWith(")/")) {
                                            text = ConvertDate(text);
                                        }
                                        value = value + "  <m:element>" + wml.Il(text) + "</m:element>\r\n";
                                    }
                                }
                            } else {
                                string text = base.h(wml.Ie(wml.oG(data, cid)));
                                // /Date(...)/ values pass through ConvertDate. An @odata.type
                                // value goes to SetType, so the matching property gets its type or
                                // is registered as a collection.
                                if (text.StartsWith("/Date(") && text.EndsWith(")/")) {
                                    text = ConvertDate(text);
                                }
                                value += text;
                                if (column.EndsWith("@odata.type")) {
                                    SetType(column, text);
                                }
                            }
                        } else if (!wml.IK(collectionPath)) {
                            string column = ColumnName();
                            // In XML, collection items are taken only when the column for the
                            // current path ends in _element.
                            if (column.EndsWith("_element")) {
                                if (ciu.Equals("json")) {
                                    string text = wml.IQ(wml.oG(data, cid));
                                    if (value.Length > 1) {
                                        value += ",";
                                    }
                                    value += wml.Ia(text);
                                } else {
                                    value = value + "  <m:element>" + wml.oG(data, cid) + "</m:element>\r\n";
                                }
                            }
                        } else {
                            value += wml.IQ(wml.oG(data, cid));
                        }
                    }
                } else if ((path.Equals("/json/odata.error/message/value") || path.Equals("/json/odata.error/innererror/value") || path.Equals("/json/error/message") || path.Equals("/json/error/innererror/value") || path.Equals("/json/odata.error/innererror/message") || path.Equals("/error/message") || path.Equals("/error/innererror/message") || path.Equals("/entry/content/properties/error/message") || path.Equals("/entry/content/properties/error/innererror/message")) && !wml.IK(wml.oG(data, cid))) {
                    // Once error is set, text arriving at any of the known error message paths is
                    // appended to errorMessage, one line per piece, so t reports both the message
                    // and the inner message.
                    if (format.Equals("JSON")) {
                        errorMessage = errorMessage + StripQuotes(wml.Ie(wml.oG(data, cid))) + "\r\n";
                        error = new System.Exception();
                    } else {
                        errorMessage = errorMessage + wml.IQ(wml.oG(data, cid)) + "\r\n";
                        error = new System.Exception();
                    }
                }
            } catch (System.Exception ex) {
                // A failure clears the partial value and is kept for t to raise.
                value = "";
                error = ex;
            }
        }

        //*
        //* Write column value.
        //* 
        private void WriteColumn(string prefix, string name, string columnValue) {
            try {
                if (error == null) {
                    name = StripPrefix(name);
                    name = wml.IY(name);
                    // An empty prefix becomes odata, so inline columns read odata:Inline..., and
                    // every key has the form prefix:name#.
                    if (wml.IK(prefix)) {
                        prefix = "odata";
                    }
                    row.SS(prefix + ":" + name + "#", columnValue);
                }
            } catch (System.Exception ex) {
                error = ex;
            }
        }

        //*
        //* Check for id property
        //* 
        private bool HasId() {
            bool found = false;
            try {
                // Any exception from the lookup counts as no id.
                if (base.n.BV().fC("entry:id") > 0) {
                    found = true;
                }
            } catch (System.Exception) {
            }
            return found;
        }

        //* 
        //* Collect rows
        //* 
        private void CollectRow() {
            try {
                if (error == null) {
                    // A fresh row from base.n.Bf replaces the stored one, so each collected entry
                    // keeps its own object.
                    rows.Add(row);
                    row = base.n.Bf();
                }
            } catch (System.Exception ex) {
                error = ex;
            }
        }

        //*
        //* Write the current value.
        //* 
        private void WriteCurrentValue() {
            WriteValue("");
        }

        //*
        //* Write a property value and build the key id.
        //* 
        private void WriteValue(string name) {
            // Nothing is written when the last start tag carried null="true" or wml.IK accepts
            // value. value is cleared at the end in every case.
            if (!nullAttribute.ToLower().Equals("true") && !wml.IK(value)) {
                if (name.Equals("")) {
                    name = ColumnName();
                }
                string columnValue = value;
                // A collection is closed here. An empty one, meaning "[]" in json style or XML
                // without any m:element, is written as null.
                if (collectionColumns.Contains(name)) {
                    if (ciu.Equals("json")) {
                        columnValue += "]";
                        if (columnValue.Equals("[]")) {
                            columnValue = null;
                        }
                    } else {
                        columnValue += "</d:" + StripPrefix(name) + ">";
                        if (columnValue.IndexOf("<m:element>") == -1) {
                            columnValue = null;
                        }
                    }
                } else if (edmType.Equals("Edm.DateTime") || edmType.Equals("Edm.DateTimeOffset")) {
                    try {
                        columnValue = w(value);
                    } catch (System.Exception) {
                        error = new wyo("datetime", "Unable to determine the DateTime value of " + name + ". The value returned was: " + value);
                    }
                }
                WriteColumn("properties", name, columnValue);
                // edmType is cleared so that one property's type does not carry over to the next.
                edmType = "";
                // Key values take a literal form by key type: Edm.Int64 gets the suffix l, and
                // Edm.Guid becomes guid'...'. Types not listed, such as Edm.Int32, stay unchanged.
                // The parts join as tableHref(K1=v1,K2=v2, with wml.Im applied to each name and
                // value.
                if (keyNames.Contains(name)) {
                    string keyType = keyTypes.i(keyNames.IndexOf(name));
                    if (keyType.Equals("Edm.Int64")) {
                        value = wml.Im(value) + "l";
                    } else if (keyType.Equals("Edm.Decimal")) {
                        value = wml.Im(value) + "m";
                    } else if (keyType.Equals("Edm.Double")) {
                        value = wml.Im(value) + "d";
                    } else if (keyType.Equals("Edm.Single") || keyType.Equals("Edm.Float")) {
                        value = wml.Im(value) + "f";
                    } else if (keyType.Equals("Edm.Binary")) {
                        value = "X'" + wml.Im(value) + "'";
                    } else if (keyType.Equals("Edm.Guid")) {
                        value = "guid'" + wml.Im(value) + "'";
                    } else if (keyType.Equals("Edm.DateTime")) {
                        value = "datetime'" + wml.Im(value) + "'";
                    } else if (keyType.Equals("Edm.Time")) {
                        value = "time'" + wml.Im(value) + "'";
                    } else if (keyType.Equals("Edm.DateTimeOffset")) {
                        value = "datetimeoffset'" + wml.Im(value) + "'";
                    } else if (keyType.StartsWith("Edm.Geography")) {
                        value = "geography'" + wml.Im(value) + "'";
                    } else if (keyType.Equals("Edm.String")) {
                        value = "'" + wml.Im(value) + "'";
                    }
                    if (keyId.Equals("")) {
                        keyId = tableHref + "(" + wml.Im(name) + "=" + value;
                    } else {
                        keyId = keyId + "," + wml.Im(name) + "=" + value;
                    }
                }
            }
            value = "";
        }

        //* 
        //* Handle inline.
        //* 
        private void AppendInline(string name) {
            // Writes "<name" followed by one name="value" pair for each of the X.X() entries read
            // through VG and Vn, then ">".
            inlineBuffer.fJ("<" + name);
            for (int index = 0; index < X.X(); index++) {
                inlineBuffer.fJ(" " + X.VG(index) + "=\"" + X.Vn(index) + "\"");
            }
            inlineBuffer.fJ(">");
        }

        //*
        //* Eliminate the xmlns from tag name.
        //*
        private string StripPrefix(string name) {
            string result;
            // Takes the last ':', unlike StripPrefix in wIy, which takes the first.
            if (name.IndexOf(':') != -1) {
                result = wUo.i(name, name.LastIndexOf(':') + 1);
            } else {
                result = name;
            }
            return result;
        }

        //*
        //* Eliminate quotes
        //* 
        private string StripQuotes(string text) {
            string result;
            if (text.IndexOf('"') == 0 && text.IndexOf('"') == text.Length - 1) {
                result = wUo.F(text, 1, text.Length - 1);
            } else {
                result = text;
            }
            return result;
        }

        //*
        //* Check whether the name is one of the expanded links.
        //* 
        private bool IsExpanded(string name) {
            name = name.ToLower();
            for (int index = 0; index < expandNames.Length; index++) {
                if (expandNames[index].ToLower().Equals(name)) {
                    return true;
                }
            }
            return false;
        }

        //*
        //* Convert date 
        //* 
        private string ConvertDate(string text) {
            string result = wGT.Mi(text).MM("");
            return result;
        }

        //*
        //*  Handle odata type.
        //* 
        private void SetType(string name, string type) {
            if (type.IndexOf("#Collection(") == 0) {
                type = wUo.F(type, 12, type.Length - 1);
                if (name.IndexOf('@') > 0) {
                    name = wUo.F(name, 0, name.IndexOf('@'));
                }
                if (!collectionColumns.Contains(name)) {
                    collectionColumns.Add(name);
                }
            }
            if (type.IndexOf('.') == -1) {
                type = "Edm." + type;
            }
            edmType = type;
        }

        //*
        //*  Get the column name.
        //* 
        private string ColumnName() {
            string name = "";
            // The name is taken from the part of path beyond propertiesPath, with "/" and "_"
            // passed to wml.N. The loop runs only while the first '_' is also the last character,
            // as in Tags_ but not A_B_.
            if (path.StartsWith(propertiesPath) && path.Length > propertiesPath.Length) {
                name = wml.N(wUo.i(path, propertiesPath.Length + 1), "/", "_");
                while (name.IndexOf('_') == name.Length - 1) {
                    name = wUo.F(name, 0, name.Length - 1);
                }
            }
            return name;
        }
    }
}
