/*
 * Converts parsed JSON into rows of column values and hands them to items made by a context. The
 * setup overloads of q build the parser dbv and normalize the repeat and column paths. Iz, Im and
 * If then handle each opening, text and closing, while daj (with indexes), dak (with [i]) and dal
 * (for wildcards) track the position and the dam, dan and dao stacks keep marks for PopPath. A
 * matched repeat path sets dav, AddValue and SetValue give each column a fixed slot in dad, and
 * EndRow moves finished rows into dae. M() or Y() then turn dae into items, and ThrowIfFailed
 * rethrows errors that callbacks stored in dbx.
 */
namespace ralvetro {
    using System;
    using System.Collections;
    
    /// <summary>
    /// An instance carries parsing state from one call to the next, so one instance works through
    /// one document at a time. q has to run before M(data) or D, because q is what creates dbv, and
    /// those methods call it.
    /// </summary>
    internal class UDf : Uwc, UDU {
        /// <summary>
        /// These are the format names that b accepts, compared after lower-casing. FormatXml and
        /// FormatJson are the values b stores in rawFormat, which decides which writer WriteRaw
        /// uses for a raw column.
        /// </summary>
        public static string czi = "xml";
        public static string y = "json";
        private static int FormatXml = 0;
        private static int FormatJson = 1;
        public static string g = "pusheachentry";
        public static string Q = "pushasdelimited";  
        public static string m = "pushwithindex";
        /// <summary>
        /// The numeric push modes that pushMode holds. PushAsDelimited changes when If stores
        /// array-item text and lets StoreSharedValue replace the earlier list. PushWithIndex
        /// appends the separator and the array index to both the column name and the order value.
        /// </summary>
        private static int PushEachEntry = 0;
        private static int PushAsDelimited = 1;
        private static int PushWithIndex = 2;
        /// <summary>
        /// Null accepts any input. Otherwise M(data) rejects the input unless this text contains
        /// "json".
        /// </summary>
        private string contentType = null;
        /// <summary>
        /// Passed to the parser in q as a "Charset=" option string.
        /// </summary>
        private string charset = "utf-8";
        private int pushMode = PushEachEntry;
        /// <summary>
        /// Maps normalized paths to column names. It is built in q with trailing indexes kept and
        /// is looked up first by the indexed path (daj), then with a "[n]" suffix, then by the
        /// generic path.
        /// </summary>
        private mXh columnMappings;
        /// <summary>
        /// Looked up by the generic path (dak) in If and BuildColumnIndexes. It is consulted only
        /// when columnMappings has no entry for the indexed path.
        /// </summary>
        private mXh extraColumnMappings;
        /// <summary>
        /// Holds values mapped to columns but found outside any repeat element, keyed by column
        /// name. ApplySharedValues copies each of them into every row in dae.
        /// </summary>
        private wez<string, mXX<string>> sharedValues = new wez<string, mXX<string>> ();
        /// <summary>
        /// Normalized paths whose element starts a row. Iz tests them against both dak and, when T
        /// is set, daj.
        /// </summary>
        private mXc repeatPaths = new mXc ();
        /// <summary>
        /// Nested repeat paths. Rows for these are collected in dag and daf and merged into the
        /// enclosing row by EndRow.
        /// </summary>
        private mXc innerRepeatPaths = new mXc ();
        private mXc wildcardRepeatPaths = new mXc ();
        /// <summary>
        /// Joins successive text pieces in dah, and successive merged values in dax, day and daz.
        /// </summary>
        private string delimiter = ",";
        private int rawFormat = FormatJson;
        private bool rawJsonOption = true;
        /// <summary>
        /// Read through n(). When true, EmitRows and Y give items the whole row list plus the index
        /// map, UnV.Qi is skipped for names, and mappings can be lower-cased.
        /// </summary>
        private bool useRawRows = false;
        /// <summary>
        /// Copied from the generateNames argument of q. It enables the generatedNames fallback in
        /// If and in BuildColumnIndexes.
        /// </summary>
        private bool generateColumnNames = true;
        private mXh mergedColumnMappings;
        /// <summary>
        /// Paths whose whole subtree is captured as text by xmlWriter or jsonWriter instead of
        /// being split into columns. Iz can add entries at run time when rawDepth is set.
        /// </summary>
        private mXh rawColumnMappings;
        /// <summary>
        /// das is the generic path of the repeat element in progress, dat that of the inner repeat
        /// in progress, and dau the wildcard path that started the current repeat.
        /// </summary>
        protected internal string das;
        protected internal string dat;
        protected internal string dau;
        /// <summary>
        /// When true, the indexed builder daj is kept up to date next to dak, and lookups and
        /// generated names use it. When false, only dak is pushed and popped.
        /// </summary>
        protected internal bool T = true;
        /// <summary>
        /// Replaces each '/' and, unless keepBrackets is set, each '[' when CurrentColumnName turns
        /// a path into a name.
        /// </summary>
        private char separator = '_';
        /// <summary>
        /// When set, BuildColumnIndexes puts this text and a ':' before any name that has no ':'
        /// yet.
        /// </summary>
        private string namePrefix = null;
        /// <summary>
        /// When set, CurrentColumnName drops leading "[n]" segments, and the generated name is
        /// keyed by the generic path.
        /// </summary>
        private bool skipArrayIndexes = false;
        /// <summary>
        /// When set, a "}" that closes right after a "[" adds a null value for the current column.
        /// </summary>
        private bool emitEmptyObjects = false;
        /// <summary>
        /// When set, SetValue turns a column into a list padded to the array position of its parent
        /// object, so values from separate array items line up.
        /// </summary>
        private bool alignArrays = false;
        /// <summary>
        /// When set, the first time each array opens Iz records its generated column name in
        /// arrayPaths together with the value of dav at that moment.
        /// </summary>
        private bool trackArrayPaths = false;
        /// <summary>
        /// When set, every stored value is followed by a "json:repeatElementOrder" entry that holds
        /// its column name.
        /// </summary>
        private bool includeOrder = true;
        /// <summary>
        /// When set, EndRow writes repeatName into the column named by repeatNameColumn before a
        /// row is added.
        /// </summary>
        private bool includeRepeatName = false;
        private string repeatNameColumn = "json:repeatElementName";
        /// <summary>
        /// -1 turns this off. Otherwise, when repeatDepth reaches rawDepth + 1, Iz registers the
        /// element at dak as a raw column and starts capturing it.
        /// </summary>
        private int rawDepth = -1;
        /// <summary>
        /// -1 turns this off. Otherwise arrayLimitLevel records the array being watched, and If
        /// throws away text once that array's counter reaches this value.
        /// </summary>
        private int maxArrayIndex = -1;
        /// <summary>
        /// Lower-cases mapped names and mapping values, but only in raw-rows mode.
        /// </summary>
        private bool lowerCaseMappings = true;
        /// <summary>
        /// A positive value makes Iz call EmitRows each time dae holds this many rows. EmitRows
        /// then clears dae, so memory stays bounded.
        /// </summary>
        private int batchSize = -1;
        /// <summary>
        /// When true, '[' and ']' stay in generated names. When false, '[' becomes the separator
        /// and ']' is dropped, so "a[1]" yields "a_1".
        /// </summary>
        private bool keepBrackets = false;
        /// <summary>
        /// When false while inner repeats exist, EndRow adds no outer row on its own; outer values
        /// then appear only merged into inner rows.
        /// </summary>
        private bool keepOuterRows = true;
        /// <summary>
        /// When true, SetValue ignores a second value for a slot that already holds a single value,
        /// instead of turning the slot into a list.
        /// </summary>
        private bool keepFirstValue = false;
        /// <summary>
        /// When true, q leaves the StringProcessingOptions parser option unset, and Im passes text
        /// through without UnV.CO.
        /// </summary>
        private bool keepEscapes = false;
        /// <summary>
        /// Maps each column key to its slot in every row list. A new key gets the current count as
        /// its index, so slots are numbered in the order columns first appear.
        /// </summary>
        protected internal mXh dad = new mXh ();
        /// <summary>
        /// dae holds finished rows, daf inner rows waiting for their outer row to close, w the
        /// outer row being filled, and dag the inner row being filled.
        /// </summary>
        protected internal wzz dae = new wzz ();
        protected internal wzz daf = new wzz ();
        protected internal wzz w = new wzz ();
        protected internal wzz dag = new wzz ();
        /// <summary>
        /// Text of the value in progress. Im appends to it, putting the delimiter before each piece
        /// after the first, and SetValue and If clear it.
        /// </summary>
        protected internal mXR dah = new mXR (); 
        /// <summary>
        /// True while no text has been recorded for the current value. Closings then store null
        /// instead of the empty buffer.
        /// </summary>
        protected internal bool dai = true;
        /// <summary>
        /// daj is the position with real array indexes, dak the same position with "[i]" in place
        /// of indexes (used for mapping and repeat checks), and dal the wildcard-relative position.
        /// </summary>
        protected internal mXR daj = new mXR (1024); 
        protected internal mXR dak = new mXR (1024); 
        protected internal mXR dal = new mXR (1024); 
        /// <summary>
        /// Stacks of builder marks, one entry per nesting step, for daj, dak and dal. PopPath
        /// passes the top entries back to the builders' R; stackDepth points at the top, and -1
        /// means empty.
        /// </summary>
        protected internal int[] dam = new int [64];
        protected internal int[] dan = new int [64];
        protected internal int[] dao = new int [64];
        private int stackDepth = -1;
        /// <summary>
        /// Filled by S with the normalized merged paths whose original key held "[0]" after its
        /// first character. If uses it to decide when a generic path counts as merged.
        /// </summary>
        private mXh mergedSourcePaths = new mXh ();
        /// <summary>
        /// The path of the most recently opened or restored named element. It is kept up to date
        /// only when merged columns exist.
        /// </summary>
        private string currentPath = "";
        /// <summary>
        /// dav is set while inside a repeat element and daw while inside an inner repeat. EndRow
        /// clears them when the element closes.
        /// </summary>
        protected internal bool dav = false;
        protected internal bool daw = false;
        /// <summary>
        /// Merged values joined by the delimiter and keyed by column. dax collects values found
        /// outside a repeat and goes into every row, day collects values inside a repeat and is
        /// added when it closes, and daz does the same for inner repeats.
        /// </summary>
        internal wez<string, mXR> dax = new wez<string, mXR> ();
        internal wez<string, mXR> day = new wez<string, mXR> ();
        internal wez<string, mXR> daz = new wez<string, mXR> ();
        /// <summary>
        /// capturingRaw is set while a raw column is being written. rawStartLevel is the first
        /// parser level included in the paths that WriteRaw builds.
        /// </summary>
        private bool capturingRaw = false;
        private int rawStartLevel = 0;
        /// <summary>
        /// These describe the previous closing. lastElement is its parent token, lastLevel its
        /// level, lastEndToken the closing name and lastIndex the array value at "]". The checks in
        /// If and WriteRaw use them to spot a repeated key at the same level.
        /// </summary>
        private string lastElement = "~";
        private string lastEndToken = "~";
        private int lastLevel = -1;
        private int lastIndex = -1;
        /// <summary>
        /// Array indexes below this value are skipped when Iz pushes an index for a plain array
        /// item. n() also keeps every "[0]" when it is 0.
        /// </summary>
        private int arrayBase = 1;
        private wez<string, bool> arrayPaths = new wez<string, bool> ();
        private UDz xmlWriter;
        private UDB jsonWriter;
        /// <summary>
        /// Created by q only when names are generated. It maps a path (with a separator and index
        /// added under PushWithIndex) to the name produced by CurrentColumnName.
        /// </summary>
        private mXh generatedNames = null;
        /// <summary>
        /// Nesting depth inside the current repeat: 0 at the repeat element itself, -1 outside any
        /// repeat. rawDepth is measured against it.
        /// </summary>
        private int repeatDepth = -1;
        private string repeatName = "";
        /// <summary>
        /// Parser level of the array whose counter is checked against maxArrayIndex, or -1 when no
        /// limit is active.
        /// </summary>
        private int arrayLimitLevel = -1;
        /// <summary>
        /// Cached non-empty checks, set at the end of q. Mappings and inner paths therefore have to
        /// be in place before q runs.
        /// </summary>
        private bool hasInnerRepeats = false;
        private bool hasWildcardRepeats = false;
        private bool hasColumnMappings = false;
        private bool hasExtraMappings = false;
        private bool hasRawColumns = false;
        private bool hasMergedColumns = false;
        /// <summary>
        /// Keeps ApplySharedValues from copying shared values into the same rows twice. EmitRows
        /// resets it when it clears a batch.
        /// </summary>
        private bool sharedValuesApplied = false;
        /// <summary>
        /// Final name-to-index map built by BuildColumnIndexes. It is reset only in q, so its
        /// entries carry over across batches.
        /// </summary>
        private mXh columnIndexes = new mXh ();
        /// <summary>
        /// When set, it receives daj on every Iz and daj with the current text on every If.
        /// </summary>
        private UVB listener = null;
        /// <summary>
        /// Scratch builders for n(path). Both are reset before n returns.
        /// </summary>
        private mXR pathBuffer = new mXR (1024); 
        private mXR segmentBuffer = new mXR (1024); 
        /// <summary>
        /// Items collected for the handler in batch mode, or built by Y. Y returns this list
        /// unchanged while it is non-empty.
        /// </summary>
        internal fQU<wjj> dcb = null;
        internal mXR dcc = new mXR ();
        /// <summary>
        /// Indexes of slots in the current row that were set to null. A later value for one of them
        /// becomes the list [null, value] so the earlier entry is kept. yc is true while this list
        /// is non-empty.
        /// </summary>
        internal mXX<int> dcd = new mXX<int> ();
        internal bool yc = false;
        internal mXR dce = new mXR ();
        /// <summary>
        /// dbu is the context that creates items, dbv the parser built in q, dbw the optional
        /// handler for finished items, and dbx the first error caught in a callback.
        /// </summary>
        protected internal wgo dbu;
        internal UwI dbv;
        protected internal UVg dbw;
        protected internal System.Exception dbx;
        /// <summary>
        /// Refuses a null context, because EmitRows and Y create every item through it.
        /// </summary>
        public UDf (wgo context) {
            bool hasContext = !(context == null);
            if (!hasContext) {
                throw new Ucw ("JsonBase", "The context must be specified for JsonBase to create items.");
            }
            dbu = context;
        }
        /// <summary>
        /// Parses a whole document with one repeat path, no column mappings and generated names.
        /// </summary>
        public void M(string data, string repeatPath) {
            i (data, (mXh)null, repeatPath, true);
        }
        public void i(string data, mXh columns, string repeatPath, bool generateNames) {
            fQU<string> paths = new fQU<string> ();
            paths.Add (repeatPath);
            q (data, columns, paths, generateNames);
        }
        /// <summary>
        /// Runs the full sequence. Setup creates dbv and clears state, M(data) parses, and M()
        /// stores the last open row and emits every row; swapping the order would call dbv before
        /// it exists.
        /// </summary>
        public void q(string data, mXh columns, fQU<string> paths, bool generateNames) {
            q (columns, paths, generateNames);
            M (data);
            M ();
        }
        /// <summary>
        /// An empty repeatPath adds no path, so q falls back to "/json".
        /// </summary>
        public void G(mXh columns, string repeatPath, bool generateNames) {
            fQU<string> paths = new fQU<string>();
            bool empty = repeatPath.Length <= 0;
            if (!empty) {
                paths.Add (repeatPath);
            }
            q (columns, paths, generateNames);
        }
        /// <summary>
        /// Builds a new parser with this object as handler and resets per-document state.
        /// innerRepeatPaths, rawColumnMappings and mergedColumnMappings are not reset here, so R, U
        /// and S have to be called before this; the has* flags computed at the end read them.
        /// </summary>
        public void q(mXh columns, fQU<string> paths, bool generateNames) {
            dbv = new UwI ((Uwc)this);
            dbv.U (false);
            dbv.X ("CacheContent=False");
            dbv.X ("TrackNameStackIndexes=True");
            dbv.X ("FireEndElementBeforeStackUpdate=True");
            dbv.X ("Charset=" + this.charset);
            // Trailing indexes are kept (true) so that a key such as "a[0]" can still match the
            // "[n]" lookups in If.
            generateColumnNames = generateNames;
            string path, normalized;
            bool flag = !generateNames;
            if (!flag) {
                generatedNames = new mXh ();
            }
            columnMappings = M (columns, true, (mXh)null, useRawRows && lowerCaseMappings);
            repeatPaths = new mXc ();
            this.wildcardRepeatPaths = new mXc ();
            // With no paths, the root "/json" becomes the single repeat element.
            flag = ! (paths.gc () == 0);
            if (!flag) {
                repeatPaths.Add ((object)"/json");
            } else {
                mXI<string> enumerator = paths.U ();
                try {
                    while (enumerator.MoveNext ()) {
                        path = enumerator.get_Current();
                        normalized = this.L (path);
                        flag = !normalized.EndsWith ("/*");
                        if (!flag) {
                            this.wildcardRepeatPaths.Add ((object)normalized);
                        } else {
                            repeatPaths.Add ((object)normalized);
                        }
                    }
                }
                finally {
                    flag = enumerator == null;
                    if (!flag) {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }
            // Clears rows, pending inner rows, batch items, shared and merged values, and column
            // slots, so nothing from a previous document carries over.
            dae.Clear ();
            daf.Clear ();
            dcb = null;
            sharedValues.Clear ();
            dax.Clear ();
            dad = new mXh ();
            columnIndexes = new mXh ();
            sharedValuesApplied = false;
            dbv.X ("FireEventsOnBrackets=True");
            hasInnerRepeats = innerRepeatPaths.Y () > 0;
            hasWildcardRepeats = this.wildcardRepeatPaths.Y () > 0;
            hasColumnMappings = columnMappings != null && columnMappings.e () > 0; 
            hasExtraMappings = extraColumnMappings != null && extraColumnMappings.e () > 0; 
            hasRawColumns = rawColumnMappings != null && rawColumnMappings.e () > 0;
            hasMergedColumns = mergedColumnMappings != null && mergedColumnMappings.e () > 0;
            // The StringProcessingOptions=3 option is set unless raw JSON capture is active or
            // keepEscapes is on. Im applies UnV.CO itself in the raw JSON case.
            flag = hasRawColumns && rawFormat != FormatXml || keepEscapes;
            if (!flag) {
                dbv.X ("StringProcessingOptions=3");
            }
        }
        public void M (string data) {
            // A failure stored during an earlier callback is rethrown before any new input is
            // processed.
            ThrowIfFailed ();
            dbv.F (data);
            // The content type is checked after dbv.F(data) but before dbv.X() runs.
            bool valid = contentType == null || contentType.Contains ("json");
            object[] args;
            if (!valid) {
                string code = "500";
                string message = "Invalid JSON markup. Expected json, but instead found [{0}].";
                args = new object[1];
                args[0] = contentType;
                throw UDT.M (code, message, args);
            }           
            try {
                dbv.X ();
            }
            catch (System.Exception ex) {
                // An error whose text contains "Invalid JSON" becomes a 500 error with a
                // parse-failure message. Any other error is wrapped in Ucw with code "500".
                valid = !UnV.wA (ex).Contains ("Invalid JSON");
                if (!valid) {
                    string code = "500";
                    string message = "{0} Expected json, but could not parse the response.";
                    args = new object[1];
                    args[0] = UnV.wA (ex);
                    throw UDT.M (code, message, args);
                }
                throw new Ucw ("500", UnV.wA (ex));
            }
        }
        /// <summary>
        /// Chunked input. It uses the same error mapping as M(data), but there is no content-type
        /// check.
        /// </summary>
        public void D(char[] buffer, int offset, int count) {
            ThrowIfFailed ();
            try {
                dbv.U (buffer, offset, count);
            }
            catch (System.Exception ex) {
                bool valid = !UnV.wA (ex).Contains ("Invalid JSON");
                if (!valid) {
                    string code = "500";
                    string message = "{0} Expected json, but could not parse the response.";
                    object[] args = new object[1];
                    args[0] = UnV.wA (ex);
                    throw UDT.M (code, message, args);
                }
                throw new Ucw ("500", UnV.wA (ex));
            }
        }
        /// <summary>
        /// End of input. Values left in w, for example when no repeat element closed after them,
        /// are copied into one last row before EmitRows runs.
        /// </summary>
        public void M () {
            ThrowIfFailed ();
            wzz row;
            bool empty = w.U () <= 0;
            if (!empty) {
                row = new wzz ();
                row.e ((System.Collections.ICollection)w);
                dae.Add ((object)row);
                w.Clear ();
            }

            this.EmitRows ();
        }
        /// <summary>
        /// Sets raw-rows mode. It must precede q, U, S and e, because they read it when deciding
        /// whether to lower-case mapping values.
        /// </summary>
        public void J(bool value) {
            useRawRows = value;
        }
        public bool n() {
            bool result = useRawRows;
            return result;
        }
        public void K(string value) {
            contentType = value;
        }
        public void C(UVB value) {
            listener = value;
        }
        public void t(bool value) {
            T = value;
        }
        /// <summary>
        /// Adds one inner repeat path after normalization. Like q(paths) below, it must run before
        /// q, which computes hasInnerRepeats.
        /// </summary>
        public void R(string path) {
            innerRepeatPaths.Add ((object)this.L (path));
        }
        public void q(fQU<string> paths) {
            string path;
            mXI<string> enumerator = paths.U();
            try {
                while (enumerator.MoveNext()) {
                    path = enumerator.get_Current();
                    innerRepeatPaths.Add ((object)this.L (path));
                }
            }
            finally {
                bool isNull = enumerator == null;
                if (!isNull) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
        }
        public string L(string path) {
            string result = this.n (path, false);
            return result;
        }
        /// <summary>
        /// Normalizes a user path to the form Iz builds. The steps are: JSONPath conversion,
        /// bracket cleanup, the "/json" prefix, dropping "[0]" and splitting "][" into "]/[".
        /// </summary>
        public string n(string path, bool keepTrailingIndex) {
            bool inBracket;
            int index, start, found, lastSlash;
            string result;
            bool flag = path.Length > 0;
            if (!flag) {
                result = "";
            } else {
                try {
                    // L(path, true) turns a "$"-style path into slash form. Any exception it
                    // throws is ignored, and the path then continues unchanged.
                    path = L (path, true);
                } catch (System.Exception) {}
                inBracket = false;
                for (index = 0; index < path.Length; index++) {
                    // '[' starts a bracket segment. Its text goes to segmentBuffer until ']'
                    // decides how to emit it.
                    flag = !(path[index] == '[');
                    if (!flag) {
                        inBracket = true;
                        segmentBuffer.R (0); 
                    } else {
                        flag = !(path[index] == ']');
                        if (!flag) {
                            inBracket = false;
                            // A segment closed by a quote (such as ['name']) is emitted without
                            // brackets. Unquoted segments keep brackets when UnV.yt is true or the
                            // text is "i" in any case, and otherwise lose them.
                            flag = !(path[index - 1] == '\'');
                            if (!flag) {
                                pathBuffer.fV (segmentBuffer.ToString()); 
                            } else {
                                flag = !UnV.yt (segmentBuffer.ToString()) && !segmentBuffer.ToString().ToLower().Equals ("i");
                                if (!flag) {
                                    pathBuffer.fV ("[").fV (segmentBuffer.ToString()).fV ("]"); 
                                } else {
                                    pathBuffer.fV (segmentBuffer.ToString()); 
                                }
                            }
                            segmentBuffer.R (0); 
                        } else {
                            flag = !inBracket;
                            if (!flag) {
                                // Inside brackets, a quote right after '[' or right before ']' is
                                // dropped. Any other character goes into the segment.
                                flag = path[index] != '\'' || path[index - 1] != '[' && !(path[index + 1] == ']');
                                if (!flag) {
                                } else {
                                    segmentBuffer.fV(path[index]); 
                                }
                            } else {
                                // Outside brackets, '\' and '.' become '/', and a '/' that follows
                                // another '/' is skipped.
                                flag = path[index] != '\\' && !(path[index] == '.');
                                if (!flag) {
                                    pathBuffer.fV ("/"); 
                                } else {
                                    flag = index <= 0 || path[index] != '/' || !(path[index - 1] == '/');
                                    if (!flag) {
                                        continue;
                                    }
                                    pathBuffer.fV(path[index]); 
                                }
                            }
                        }
                    }
                }
                path = pathBuffer.ToString(); 
                flag = path.StartsWith ("/");
                if (!flag) {
                    path = "/" + path;
                }
                string lowerPath = path.ToLower ();
                // The check runs on the lower-cased text, so "/items" becomes "/json/items" while
                // "/JSON/items" is left alone.
                flag = lowerPath == "/json" || lowerPath.StartsWith ("/json/") || lowerPath.StartsWith ("/json[");
                if (!flag) {
                    path = "/json" + path;
                }
                flag = !path.EndsWith ("/");
                if (!flag) {
                    path = mXS.D (path, 0, path.Length - 1);
                }
                start = 0;
                found = path.IndexOf ("[0]");
                pathBuffer.R (0); 
                // Each "[0]" after the first character is dropped unless one of these holds: it
                // ends the path with keepTrailingIndex set; another '[' comes within its next two
                // characters; a ']' is among the two characters before it; or arrayBase is 0.
                while (found > 0) {
                    pathBuffer.fV (mXS.D (path, start, found));
                    flag = (!keepTrailingIndex || path.Length != found + 3) && (found + 4 >= path.Length || path[found + 3] != '[' && path[found + 4] != '[')
                        && (found < 2 || path[found - 1] != ']' && path[found - 2] != ']') && arrayBase != 0;
                    if (!flag) {
                        pathBuffer.fV ("[0]");
                    }
                    start = found + 3;
                    found = path.IndexOf ("[0]", start);
                    flag = found >= 0;
                    if (!flag) {
                        pathBuffer.fV (mXS.M (path, start));
                    }
                }
                flag = pathBuffer.G () > 0;
                if (!flag) {
                }
                else {
                    path = pathBuffer.ToString(); 
                }
                pathBuffer.R (0); 
                lastSlash = path.LastIndexOf ('/');
                // In the text up to the last slash, adjacent index groups are split ("][" becomes
                // "]/["). This matches the "/[i]" segment Iz pushes for an array nested in an
                // array.
                pathBuffer.fV (mXS.D (path, 0, lastSlash).Replace ("][", "]/["));
                pathBuffer.fV (mXS.M (path, lastSlash));
                path = pathBuffer.ToString(); 
                pathBuffer.R (0); 
                segmentBuffer.R (0); 
                result = path;
            }
            return result;
        }
        public mXh e(mXh columns) {
            mXh result = M (columns, false, (mXh)null, useRawRows && lowerCaseMappings);
            return result;
        }
        /// <summary>
        /// Returns a new map from normalized paths to names. A null input gives an empty map.
        /// keepTrailingIndex is passed on to n, and values are lower-cased when lowerCase is set.
        /// </summary>
        public mXh M(mXh columns, bool keepTrailingIndex, mXh indexedPaths, bool lowerCase) {
            int capacity, i;
            mXh map;
            mXw keys;
            string key, value, normalized;
            mXh result;
            bool flag = !(columns == null);
            if (!flag) {
                result = new mXh (1);
            } else {
                // The capacity is the first dca entry larger than twice the column count. For
                // example, 10 columns give 20, and 23 is chosen; beyond 200 it stays at twice the
                // count.
                capacity = columns.e () * 2;
                for (i = 0; i < dca.Length; i++) {
                    flag = dca[i] <= capacity;
                    if (!flag) {
                        capacity = dca[i];
                        break;
                    }
                }
                map = new mXh (capacity);
                keys = columns.C ();
                while (keys.El()) {
                    key = (string)keys.Ey ();
                    value = (string)columns.K (key);
                    normalized = this.n (key, keepTrailingIndex);
                    map.M (normalized, lowerCase ? value.ToLower() : value);
                    // When indexedPaths is given, keys that contain "[0]" after their first
                    // character are recorded as normalized path to original key.
                    flag = indexedPaths == null || !(key.IndexOf ("[0]") > 0);
                    if (!flag) {
                        indexedPaths.M (normalized, key);
                    }
                }
                result = map;
            }
            return result;
        }
        public void a(UVg handler) {
            dbw = handler;
        }
        /// <summary>
        /// Sets the raw columns. Keys are normalized without trailing indexes, and the call must
        /// come before q so that hasRawColumns is computed.
        /// </summary>
        public void U(mXh columns) {
            rawColumnMappings = this.e (columns);
        }
        /// <summary>
        /// Sets the merged columns and fills mergedSourcePaths from keys that contain "[0]". It
        /// must precede q.
        /// </summary>
        public void S(mXh columns) {
            mergedColumnMappings = M (columns, false, mergedSourcePaths, useRawRows && lowerCaseMappings);
        }
        /// <summary>
        /// "json" and "xml" in any case select the raw writer. Any other text leaves rawFormat
        /// unchanged.
        /// </summary>
        public void b(string format) {
            format = format.ToLower();
            bool differs = !format.Equals (y);
            if (!differs) {
                rawFormat = FormatJson;
            } else {
                differs = !format.Equals (czi);
                if (!differs) {
                    rawFormat = FormatXml;
                }
            }
        }
        public void Z(bool value) {
            includeOrder = value;
        }
        /// <summary>
        /// Ucw errors are rethrown as they are, and others are wrapped with a parsing message. dbx
        /// is not cleared here, so each later call throws again.
        /// </summary>
        private void ThrowIfFailed() {
            bool ok = dbx == null;
            if (!ok) {
                ok = !(dbx is Ucw);
                if (!ok) {
                    throw (Ucw)dbx;
                }

                throw new Ucw ("JSON parsing error.", UnV.wA (dbx));
            }
        }
        /// <summary>
        /// Resolves a final name for each column slot in dad and records it in columnIndexes.
        /// </summary>
        private mXh BuildColumnIndexes() {
            mXh lockTarget = null;
            mXh result;
            mXw keys = dad.C();
            while (keys.El()) {
                string path = (string)keys.Ey ();
                int index = (int)dad.K (path);
                string name;
                bool lockTaken;
                // Name priority: columnMappings, extraColumnMappings, rawColumnMappings,
                // mergedColumnMappings, generatedNames, and finally the key itself. Keys that are
                // already names fall through to the last case.
                bool flag = !hasColumnMappings || !columnMappings.ContainsKey ((object)path);
                if (!flag) {
                    name = (string)columnMappings.K (path);
                } else {
                    flag = !hasExtraMappings || !extraColumnMappings.ContainsKey ((object)path);
                    if (!flag) {
                        name = (string)extraColumnMappings.K (path);
                    } else {
                        flag = !hasRawColumns || !rawColumnMappings.ContainsKey ((object)path);
                        if (!flag) {
                            name = (string)rawColumnMappings.K (path);
                        } else {
                            flag = !hasMergedColumns || !mergedColumnMappings.ContainsKey ((object)path);
                            if (!flag) {
                                name = (string)mergedColumnMappings.K (path);
                            } else {
                                flag = !generateColumnNames || !generatedNames.ContainsKey ((object)path);
                                if (!flag) {
                                    name = (string)generatedNames.K (path);
                                } else {
                                    name = path;
                                }
                            }
                        }
                    }
                }
                flag = this.n();
                if (!flag) {
                    name = UnV.Qi (name);
                }
                // No prefix is added when namePrefix is empty or when the name already contains
                // ':'.
                flag = UnV.QF (this.namePrefix) || !(name.IndexOf (':') < 0);
                if (!flag) {
                    name = this.namePrefix + ":" + name;
                }
                flag = !lowerCaseMappings || !this.n();
                if (!flag) {
                    name = name.ToLower();
                }
                lockTaken = false;
                try {
                    System.Threading.Monitor.Enter ((object)(lockTarget = columnIndexes), ref lockTaken);
                    // A name already taken by another slot gets one "dupe:" prefix. With "id" at
                    // slots 0, 3 and 5, slot 0 keeps "id" and slot 3 gets "dupe:id". Slot 5 also
                    // becomes "dupe:id", which is taken, so slot 5 gets no entry.
                    while (!name.StartsWith ("dupe:") && columnIndexes.ContainsKey ((object)name) && !(index == (int)columnIndexes.K (name))) {
                        name = "dupe:" + name;
                    }
                    flag = columnIndexes.ContainsKey ((object)name);
                    if (!flag) {
                        columnIndexes.M (name, (object)index);
                    }
                }
                finally {
                    flag = !lockTaken;
                    if (!flag) {
                        System.Threading.Monitor.Exit ((object)lockTarget);
                    }
                }
            }
            result = columnIndexes;
            return result;
        }
        /// <summary>
        /// Copies shared values, and merged outside values when merged columns exist, into every
        /// row in dae once. Several values for one key go through SetValue one after another, so
        /// they become a list unless keepFirstValue is set.
        /// </summary>
        private void ApplySharedValues() {
            int row;
            mXw keys;
            string key;
            bool skip = !sharedValuesApplied;
            if (!skip) {
                return;
            }
            for (row = 0; row < dae.U(); row++) {
                keys = sharedValues.p();
                while (keys.El()) {
                    key = (string)keys.Ey ();
                    foreach (string value in sharedValues.F (key)) {
                        this.SetValue ((wzz)dae.X (row), key, value);
                    }
                }
                skip = !hasMergedColumns;
                if (!skip) {
                    keys = dax.p();
                    while (keys.El()) {
                        key = (string)keys.Ey ();
                        this.SetValue ((wzz)dae.X (row), key, dax.F (key).ToString());
                    }
                }
            }
            sharedValuesApplied = true;
        }
        /// <summary>
        /// Turns each row in dae into an item and passes it on. With no handler, dbu.rj() is
        /// called. With a handler, dbw.dB is called per row, or in batch mode the items go into dcb
        /// and are handed over together.
        /// </summary>
        private void EmitRows() {
            bool batched = dbw != null && this.batchSize > 0 ? true : false;
            int row;
            wjj item, values;
            mXw keys;
            wzz rowValues;
            int count;
            string key;
            int index;
            bool flag;
            // Shared values and the index map have to be ready before any row is read, because
            // each item is filled from these slots.
            ApplySharedValues();
            mXh indexes = BuildColumnIndexes();
            if (batched) {
                dcb = new fQU<wjj>();
            }
            for (row = 0; row < dae.U(); row++) {
                if (batched) {
                    item = dbu.rd();
                } else {
                    item = dbu.rP();
                }
                flag = !this.n();
                if (!flag) {
                    item.mz (true);
                    item.fy ((wzz)dae.X (row));
                    item.fc (indexes);
                } else {
                    item.mr ("*");
                    values = dbu.rd();
                    keys = indexes.C();
                    rowValues = (wzz)dae.X (row);
                    count = rowValues.U();
                    while (keys.El()) {
                        key = (string)keys.Ey ();
                        index = (int)indexes.K (key);
                        flag = index < count;
                        if (!flag) {
                        } else {
                            // A slot holding a list, which comes from repeated values, goes
                            // through Aj. A single value, possibly null, goes through AI.
                            flag = !(rowValues.X (index) is wzz);
                            if (!flag) {
                                values.Aj (key, (wzz)rowValues.X (index));
                            } else {
                                values.AI (key, (string)rowValues.X (index));
                            }
                        }
                    }
                    item.mE (values);
                }
                flag = !(dbw == null);
                if (!flag) {
                    dbu.rj();
                } else {
                    flag = batched;
                    if (!flag) {
                        dbw.dB (dbu);
                    } else {
                        dcb.Add (item);
                    }
                }
            }
            flag = !batched;
            if (!flag) {
                dbw.@do (dcb);
            }
            // In batch mode the emitted rows are dropped and sharedValuesApplied is reset, so the
            // next batch gets the shared values again. Otherwise dae keeps its rows for U and Y.
            flag = this.batchSize <= 0;
            if (!flag) {
                dae.Clear ();
                sharedValuesApplied = false;
            }
        }
        /// <summary>
        /// Returns items without calling any handler. A non-empty dcb, from batching or an earlier
        /// call, is returned as it is; otherwise items are built from dae after storing the open
        /// row w.
        /// </summary>
        public fQU<wjj> Y() {
            wzz pending;
            mXh indexes;
            int row;
            wjj item;
            mXw keys;
            wzz rowValues;
            int count;
            string key;
            int index;
            fQU<wjj> result;
            bool flag;
            flag = dcb == null || !(dcb.gc () > 0);
            if (!flag) {
                result = dcb;
            } else {
                ThrowIfFailed();
                flag = w.U () <= 0;
                if (!flag) {
                    pending = new wzz ();
                    pending.e ((System.Collections.ICollection)w);
                    dae.Add ((object)pending);
                    w.Clear ();
                }
                ApplySharedValues();
                indexes = BuildColumnIndexes();
                dcb = new fQU<wjj> ();
                for (row = 0; row < dae.U(); row++) {
                    item = dbu.rd();
                    flag = !this.n();
                    if (!flag) {
                        item.mz (true);
                        item.fy ((wzz)dae.X (row));
                        item.fc (indexes);
                    } else {
                        keys = indexes.C();
                        rowValues = (wzz)dae.X (row);
                        count = rowValues.U();
                        while (keys.El()) {
                            key = (string)keys.Ey ();
                            index = (int)indexes.K (key);
                            flag = index < count;
                            if (!flag) {
                            } else {
                                flag = !(rowValues.X (index) is wzz);
                                if (!flag) {
                                    item.Aj (key, (wzz)rowValues.X (index));
                                } else {
                                    item.AI (key, (string)rowValues.X (index));
                                }
                            }
                        }
                    }
                    dcb.Add (item);
                }
                result = dcb;
            }
            return result;
        }
        public int U() {
            int count = dae.U();
            return count;
        }
        /// <summary>
        /// Derives a column name from the current position relative to the repeat element, then
        /// maps the separator characters. It returns a name built from "/" when no part is
        /// available; for example "/" alone becomes the single separator that Iz tests for.
        /// </summary>
        private string CurrentColumnName() {
            string name = "/";
            string path;
            int baseSlash, lastSlash;
            char[] chars;
            int length, i;
            char ch;
            string result;
            // Inside an inner repeat, the name comes from dak past das's length plus one. That
            // happens only when dak is at least as long as dat.
            bool flag = !daw;
            if (!flag) {
                flag = dat.Length > dak.G ();
                if (!flag) {
                    name = mXS.O (dak, das.Length + 1);
                }
            } else {
                flag = !dav;
                if (!flag) {
                    // Inside a repeat, the text after das's last slash is taken and then cut past
                    // its first '/', which removes the repeat element's own name. This is skipped
                    // when the path's last slash is not beyond das's or when the path ends in '/'.
                    path = T ? daj.ToString() : dak.ToString();
                    baseSlash = das.LastIndexOf ('/');
                    lastSlash = path.LastIndexOf ('/');
                    flag = lastSlash <= baseSlash || lastSlash == path.Length - 1;
                    if (!flag) {
                        name = mXS.M (path, baseSlash + 1);
                        name = mXS.M (name, name.IndexOf ('/') + 1);
                        flag = !skipArrayIndexes;
                        if (!flag) {
                            // With skipArrayIndexes set, leading "[n]" segments and the slash
                            // after each are removed.
                            while (name.IndexOf ('[') == 0) {
                                name = mXS.M (name, name.IndexOf (']') + 1);
                                flag = !(name.IndexOf ('/') == 0);
                                if (!flag) {
                                    name = mXS.M (name, 1);
                                }
                            }
                        }
                    }
                }
            }
            chars = new char[name.Length];
            length = 0;
            for (i = 0; i < name.Length; i++) {
                ch = name[i];
                flag = ch != '/' && !(ch == '\\');
                if (!flag) {
                    // A '/' or '\' directly after a '\' replaces that backslash, so "a\/b" keeps a
                    // literal '/'. Otherwise '/' becomes the separator and '\' stays.
                    flag = length != 0 && chars[length - 1] == '\\';
                    if (!flag) {
                        chars[length] = ch == '\\' ? '\\' : separator;
                        length++;
                    } else {
                        length--;
                        chars[length] = ch;
                        length++;
                    }
                } else {
                    // "items/[2]/name" becomes "items__2_name", because '[' maps to the separator
                    // and ']' is dropped. With keepBrackets set, both brackets are copied.
                    flag = ch != '[' || keepBrackets;
                    if (!flag) {
                        chars[length] = separator;
                        length++;
                    } else {
                        flag = ch == ']' && !keepBrackets;
                        if (!flag) {
                            chars[length] = ch;
                            length++;
                        }
                    }
                }
            }
            result = new string (chars, 0, length);
            return result;
        }
        /// <summary>
        /// Text handler. It appends the text for the current value to dah, or to the raw capture,
        /// and stores any exception in dbx so parsing can finish.
        /// </summary>
        public void Im(string text) {
            string value;
            bool flag = dbx == null;
            if (!flag) {
                return;
            }

            try {
                value = "";
                // The first branch covers normal text and raw XML capture. Raw JSON capture takes
                // the second branch, where text is kept exactly as given and dai is left
                // unchanged.
                flag = capturingRaw && !(rawFormat == FormatXml);
                if (!flag) {
                    // When dbv.h() returns 5, nothing is appended and dai is set, so the closing
                    // stores null.
                    flag = !(dbv.h() == 5);
                    if (!flag) {
                        value = null;
                        dai = true;
                    } else {
                        // UnV.CO is applied only when raw JSON columns exist and keepEscapes is
                        // off. That is the case where q left StringProcessingOptions unset.
                        flag = hasRawColumns && rawFormat != FormatXml && !keepEscapes;
                        if (!flag) {
                            value = text;
                        } else {
                            value = UnV.CO (text, true);
                        }
                        dai = false;
                    }
                } else {
                    flag = !(rawFormat == FormatJson);
                    if (!flag) {
                        value = text;
                    } 
                }
                // The delimiter goes before each later piece, so two pieces "a" and "b" give "a,b"
                // with the default delimiter.
                flag = dah.G() <= 0;
                if (!flag) {
                    dah.fV (delimiter);
                }
                flag = value == null;
                if (!flag) {
                    dah.fV (value);
                }
            } catch(System.Exception ex) {
                dbx = ex;
            }
        }
        /// <summary>
        /// Opening handler. It extends the three path builders, starts repeat, inner-repeat and raw
        /// capture as paths match, and flushes pending text before a nested container. Any
        /// exception is stored in dbx.
        /// </summary>
        public void Iz(string name) {
            string wildcardPath;
            int level, arrayIndex;
            string columnName;
            int i;
            bool flag = dbx == null;
            if (!flag) {
                return;
            }

            try {
                // The batch check comes before the new element is entered, so a full batch goes
                // out while still inside a repeat and before any new row is started.
                flag = !dav || this.batchSize <= 0 || !(dae.U() == this.batchSize);
                if (!flag) {
                    this.EmitRows();
                }
                wildcardPath = "";
                // The stacks are grown when stackDepth reaches the last slot, so the increment
                // below always has room.
                flag = !(stackDepth == dam.Length - 1);
                if (!flag) {
                    GrowStack ();
                }
                level = dbv.U() - 1;
                // This branch handles an element whose parent is an array. Index segments are
                // pushed only when T is set; otherwise dak gains nothing here.
                flag = !this.IsInArray (level);
                if (!flag) {
                    arrayIndex = dbv.D (level - 1);
                    flag = !T;
                    if (!flag) {
                        flag = !name.Equals ("[");
                        // An array inside an array pushes marks and appends the index. Deeper
                        // nesting puts a '/' before the segment so that levels stay separated.
                        if (!flag) {
                            stackDepth++;
                            dam[stackDepth] = daj.G();
                            dan[stackDepth] = dak.G();
                            flag = !hasWildcardRepeats;
                            if (!flag) {
                                dao[stackDepth] = dal.G();
                            }
                            flag = !this.IsInNestedArray (level);
                            if (!flag) {
                                daj.fV ("/");
                                dak.fV ("/");
                                flag = !hasWildcardRepeats;
                                if (!flag) {
                                    dal.fV ("/");
                                }
                            }
                            daj.fV ("[").fV (arrayIndex).fV ("]");
                            dak.fV ("[i]");
                            flag = !hasWildcardRepeats;
                            if (!flag) {
                                dal.fV ("[i]");
                            }
                        } else {
                            // A non-array item of a nested array gets its own "/[n]" and "/[i]"
                            // segment.
                            flag = !this.IsInNestedArray (level);
                            if (!flag) {
                                stackDepth++;
                                dam[stackDepth] = daj.G();
                                daj.fV ("/").fV ("[").fV (arrayIndex).fV ("]");
                                dan[stackDepth] = dak.G();
                                dak.fV ("/[i]");
                                flag = !hasWildcardRepeats;
                                if (!flag) {
                                    dao[stackDepth] = dal.G();
                                    dal.fV ("/[i]");
                                }
                            } else {
                                // A plain array item pushes only when its index is at least
                                // arrayBase and daj is not the repeat path itself. If's pop at the
                                // "]" case mirrors this test so that push and pop stay paired.
                                flag = arrayIndex < arrayBase || daj.ToString().Equals (das);
                                if (!flag) {
                                    stackDepth++;
                                    dam[stackDepth] = daj.G();
                                    // At the inner repeat path the index is not appended, but a
                                    // mark is still pushed so that the later pop balances.
                                    flag = daj.ToString().Equals (dat);
                                    if (!flag) {
                                        daj.fV ("[").fV (arrayIndex).fV ("]");
                                    }
                                    dan[stackDepth] = dak.G();
                                    flag = !hasWildcardRepeats;
                                    if (!flag) {
                                        dao[stackDepth] = dal.G();
                                    }
                                }
                            }
                        }
                    }
                    flag = !dav || !name.Equals ("[");
                    if (!flag) {
                        repeatDepth++;
                    }
                    // When a limit is set and a repeat is active below its own path, the parent
                    // array's level is watched. A new array whose own counter is still under the
                    // limit moves the watch to this level.
                    flag = maxArrayIndex < 0 || !dav || das.Equals (dak.ToString());
                    if (!flag) {
                        arrayLimitLevel = level - 1;
                        flag = dbv.D (arrayLimitLevel) >= maxArrayIndex || !name.Equals ("[");
                        if (!flag) {
                            arrayLimitLevel = level;
                        }
                    }
                } else {
                    flag = name.Equals ("{") || name.Equals ("[");
                    if (!flag) {
                        flag = !hasWildcardRepeats;
                        if (!flag) {
                            wildcardPath = (T ? daj : dak) + "/*";
                        }
                        stackDepth++;
                        dan[stackDepth] = dak.G();
                        dak.fV ("/").fV (name);
                        flag = !T;
                        if (!flag) {
                            dam[stackDepth] = daj.G();
                            daj.fV ("/").fV (name);
                        }
                        flag = !hasWildcardRepeats;
                        if (!flag) {
                            dao[stackDepth] = dal.G();
                            dal.fV ("/").fV (name);
                        }
                        flag = !hasMergedColumns;
                        if (!flag) {
                            currentPath = T ? daj.ToString() : dak.ToString();
                        }
                    } else {
                        flag = !name.Equals ("[");
                        if (!flag) {
                            flag = maxArrayIndex < 0 || !dav;
                            if (!flag) {
                                // An array opening outside an array starts watching itself, unless
                                // a watched array has already reached the limit or dak is the
                                // repeat path.
                                flag = arrayLimitLevel >= 0 && dbv.D (arrayLimitLevel) >= maxArrayIndex || das.Equals (dak.ToString());
                                if (!flag) {
                                    arrayLimitLevel = level;
                                }
                            }
                            flag = !trackArrayPaths;
                            if (!flag) {
                                columnName = CurrentColumnName();
                                // The name is recorded once per name. The lone-separator name,
                                // which is what "/" maps to, is skipped.
                                flag = arrayPaths.ContainsKey ((object)columnName) || columnName.Length == 1 && columnName[0] == separator;
                                if (!flag) {
                                    arrayPaths.K (columnName, dav);
                                }
                            }
                        }
                        // Inside a repeat, each container opened at or below the repeat path adds
                        // one level of repeatDepth.
                        flag = !dav;
                        if (!flag) {
                            flag = dak.G() < das.Length;
                            if (!flag) {
                                repeatDepth++;
                            }
                        }
                    }
                }

                flag = dav;
                if (!flag) {
                    // Outside a repeat, a wildcard match starts one at this element. dal restarts
                    // from the wildcard path, and dao copies dam so that later pops cut dal at
                    // matching points.
                    flag = !hasWildcardRepeats || !this.wildcardRepeatPaths.Contains ((object)wildcardPath);
                    if (!flag) {
                        dau = wildcardPath;
                        dal.R (0); 
                        dao = new int[dam.Length];
                        for (i = 0; i <= stackDepth; i++) {
                            dao[i] = dam[i];
                        }
                        dal.fV (wildcardPath);
                        das = dak.ToString();
                        dav = true;
                        repeatName = name;
                        repeatDepth = 0;
                    } else {
                        // A repeat starts when dak, or daj when T is set, is a repeat path. With T
                        // set, daj is reset to dak and dam copies dan, because both builders now
                        // hold the same text and must be cut at the same marks.
                        flag = !repeatPaths.Contains ((object)dak.ToString()) && (!T || !repeatPaths.Contains ((object)daj.ToString()));
                        if (!flag) {
                            dav = true;
                            // An array bracket has no name of its own, so the repeat name is taken
                            // from daj.
                            repeatName = name.Equals ("[") ? CurrentArrayName() : name;
                            repeatDepth = 0;
                            das = dak.ToString();
                            flag = !T;
                            if (!flag) {
                                daj.R (0); 
                                daj.fV (dak);
                                dam = new int[dan.Length];
                                for (i = 0; i <= stackDepth; i++) {
                                    dam[i] = dan[i];
                                }
                            }
                        }
                    }
                }
                flag = !hasInnerRepeats || !innerRepeatPaths.Contains ((object)dak.ToString());
                if (!flag) {
                    daw = true;
                    dat = dak.ToString();
                }
                // Automatic raw capture: the element at depth rawDepth + 1 is registered as a raw
                // column under dak, named by CurrentColumnName, unless it is already registered.
                // The StringProcessingOptions=0 option is passed to the parser.
                flag = rawDepth < 0 || repeatDepth != rawDepth + 1 || capturingRaw; 
                if (!flag) {
                    flag = !(rawColumnMappings == null);
                    if (!flag) {
                        rawColumnMappings = new mXh ();
                    }
                    flag = rawColumnMappings.ContainsKey ((object)dak.ToString());
                    if (!flag) {
                        hasRawColumns = true;
                        dbv.X ("StringProcessingOptions=0");
                        rawColumnMappings.M (dak.ToString(), CurrentColumnName());
                    }
                }
                flag = !hasRawColumns || capturingRaw || !dav;
                if(!flag) {
                    // Capture starts inside a repeat when dak or dal is a raw column. For an
                    // automatic column, the start level is one lower so that the path includes the
                    // element itself.
                    flag = !rawColumnMappings.ContainsKey ((object)dak.ToString()) && !rawColumnMappings.ContainsKey ((object)dal.ToString());
                    if (!flag) {
                        capturingRaw = true;
                        rawStartLevel = level;
                        flag = !(repeatDepth == rawDepth + 1);
                        if (!flag) {
                            rawStartLevel--;
                        }
                        flag = !(rawFormat == FormatXml);
                        if (!flag) {
                            // Each writer is created once and then reset for later captures, with
                            // its options applied again.
                            flag = !(xmlWriter == null);
                            if(!flag) {
                                xmlWriter = new UDz();
                            } else {
                                xmlWriter.Y();
                            }
                            xmlWriter.h (false);
                            xmlWriter.n (true);
                        } else {
                            flag = !(rawFormat == FormatJson);
                            if (!flag) {
                                flag = !(jsonWriter == null);
                                if (!flag) {
                                    jsonWriter = new UDB();
                                } else {
                                    jsonWriter.U();
                                }
                                jsonWriter.F (true);
                                jsonWriter.n (rawJsonOption);
                            }
                        }
                    }
                }
                flag = listener == null;
                if (!flag) {
                    listener.dV (daj);
                }
                // When a container opens while dah still holds text, such as delimited array
                // items, the text is stored first. A trailing separator-and-index part of the name
                // is cut when daj ends in ']'.
                flag = dah.G() <= 0 || !name.Equals ("{") && !name.Equals ("[");
                if (!flag) {
                    columnName = CurrentColumnName();
                    flag = !T || !(daj.C (daj.G() - 1) == ']');
                    if (!flag) {
                        columnName = mXS.D (columnName, 0, columnName.LastIndexOf (separator));
                    }
                    AddValue (columnName, dah.ToString());
                }
                dai = true;
            } catch (System.Exception ex) {
                dbx = ex;
            }
        }
        /// <summary>
        /// Text of daj between the last '/' and the '['. Iz uses it as the repeat name when a
        /// repeat starts at an array bracket.
        /// </summary>
        private string CurrentArrayName() {
            string name = mXS.U (daj, daj.S ("/") + 1, daj.S ("["));
            return name;
        }
        /// <summary>
        /// Closing handler. It stores values, ends rows through EndRow, finishes raw capture and
        /// pops the path. Containers ("]", "}", and the root "json") and named or array-item values
        /// follow separate branches.
        /// </summary>
        public void If(string name) {
            int level;
            bool limited;
            string columnName;
            System.Exception error;
            string token;
            bool isArrayItem;
            string genericPath, indexedPath, orderValue, column, generatedName;
            int arrayPosition;
           
            bool flag = dbx == null;
            if (!flag) {
                return;
            }

            flag = listener == null;
            if (!flag) {
                listener.Td (daj, dah.ToString());
            }
                 
            level = dbv.U () - 1;
            limited = false;
            // Once the watched array's counter reaches maxArrayIndex, the text is discarded and
            // the closing counts as limited. The "]" at the watched level ends the limit.
            flag = arrayLimitLevel < 0;
            if (!flag) {
                flag = dbv.D (arrayLimitLevel) < maxArrayIndex;
                if (!flag) {
                    limited = true;
                    dah.R (0); 
                    dai = true;
                }
                flag = ! name.Equals("]") || !(level == arrayLimitLevel);
                if(!flag) {
                    arrayLimitLevel = -1;
                }
            }
            
            flag = !name.Equals ("]") && !name.Equals ("}") && !name.Equals ("json");
            if (!flag) {
                // Inside an array, an empty object ("}" right after "[") can add a null value. A
                // Ucw raised by that store is ignored.
                flag = !this.IsInArray (level);
                if (!flag) {
                    try {
                        flag = !emitEmptyObjects || limited || !name.Equals ("}") || !lastElement.Equals ("[");
                        if (!flag) {
                            columnName = CurrentColumnName();
                            AddValue (columnName, (string)null);
                            flag = !includeOrder;
                            if (!flag) {
                                AddValue ("json:repeatElementOrder", columnName);
                            }
                        }
                    } catch (Ucw) {}
                    
                    // Closing a container in a nested array finishes raw output and pops what Iz
                    // pushed for it.
                    flag = !T || !this.IsInNestedArray (level);
                    if (!flag) {
                        flag = !capturingRaw;
                        if (!flag) {
                            try {
                                WriteRaw ((string)null, false);
                            }
                            catch (System.Exception ex) {
                                error = ex;
                                dbx = error;
                            }  
                        }
                        PopPath();
                    } else {
                        flag = ! name.Equals ("]");
                        if (!flag) {
                            // With PushAsDelimited, a "]" whose previous closing was an
                            // empty-named array item stores all the joined item text as one value.
                            flag = pushMode != PushAsDelimited || !UnV.QF (lastEndToken);
                            if (!flag) {
                                try {
                                    AddValue (CurrentColumnName(), dah.ToString());
                                } catch (System.Exception ex) {
                                    error = ex;
                                    dbx = error;
                                }
                            }
                            
                            flag = !capturingRaw || !T;
                            if (!flag) {
                                try {
                                    WriteRaw ((string)null, false);
                                } catch (System.Exception ex) {
                                    error = ex;
                                    dbx = error;
                                }
                            }
                        }
                        // Rows are not ended while raw capture is running; the raw value has to be
                        // finished first.
                        flag = capturingRaw;
                        if (!flag) {
                            try {
                                flag = !EndRow (name);
                                if (!flag) {
                                    dai = true;
                                }
                            } catch (System.Exception ex) {
                                error = ex;
                                dbx = error;
                            }
                        }
                        // Pops on "]", or on an item whose index is at least arrayBase outside the
                        // repeat path. This matches the pushes made by Iz.
                        flag = !T || !name.Equals ("]") && (dbv.D (level - 1) < arrayBase || daj.ToString().Equals (das));
                        if (!flag) {
                            PopPath();
                        }
                    }
                } else {
                    // Closing at level 0 ends the document. The raw output is finished, the last
                    // row ended, any remaining batch emitted and the root path popped.
                    flag = !(level == 0);
                    if (!flag) {
                        try {
                            flag = !capturingRaw;
                            if (!flag) {
                                try {
                                    WriteRaw ((string)null, false);
                                }
                                catch (System.Exception ex) {
                                    error = ex;
                                    dbx = error;
                                }
                            }
                            flag = !EndRow (name);
                            if (!flag) {
                                dai = true;
                            }
                            flag = this.batchSize <= 0;
                            if (!flag) {
                                this.EmitRows ();
                            }
                            PopPath();
                        } catch (System.Exception ex) {
                            error = ex;
                            dbx = error;
                        }
                    }
                }
                // repeatDepth drops by one unless the position is above the repeat element or a
                // "}" is closing inside an array. Outside any repeat it goes back to -1.
                flag = !dav;
                if (!flag) {
                    flag = dak.G() < das.Length || name.Equals ("}") && this.IsInArray (level);
                    if (!flag) {
                        repeatDepth--;
                    }
                } else {
                    repeatDepth = -1;
                }
                // lastElement becomes the parent token, and lastIndex becomes the array counter at
                // "]" and -1 otherwise. Later closings use these to detect repeats of the same
                // key.
                lastElement = level > 0 ? dbv.e (level - 1) : "";
                lastLevel = level - 1;
                lastEndToken = name;
                flag = !name.Equals ("]");
                if (!flag) {
                    lastIndex = dbv.D (level);
                } else {
                    lastIndex = -1;
                }
            } else {
                // When UnV.QF(name) holds, the token is read from the parser at this level, and a
                // "[" there marks the value as an array item.
                token = UnV.QF (name) ? dbv.e (level) : name;
                isArrayItem = UnV.QF (name) && token.Equals ("[");
                genericPath = dak.ToString();
                indexedPath = T ? daj.ToString() : genericPath;
                orderValue = "";
                // A limited closing stores nothing. It only pops and records its position.
                flag = !limited;
                if (!flag) {
                    flag = isArrayItem;
                    if (!flag) {
                        PopPath();
                        lastElement = token;
                        lastLevel = level;
                    } else {
                        lastElement = level > 0 ? dbv.e (level - 1) : "";
                        lastLevel = level - 1;
                    }
                    lastEndToken = name;
                } else {
                    try {
                        column = null;
                        // The priority chain that picks a column begins here. Each match that goes
                        // through StoreSharedValue stores the text itself when outside a repeat
                        // and then leaves column null, so nothing is stored twice.
                        flag = ! hasColumnMappings || !columnMappings.ContainsKey ((object)indexedPath);
                        if (!flag) {
                            flag = pushMode == PushAsDelimited && UnV.QF(name);
                            if (!flag) {
                                column = StoreSharedValue (columnMappings, indexedPath, isArrayItem);
                                flag = !includeOrder;
                                if (!flag) {
                                    orderValue = (string)columnMappings.K (indexedPath);
                                }
                            }
                        } else {
                            flag = ! hasExtraMappings || !extraColumnMappings.ContainsKey ((object)genericPath);
                            if (!flag) {
                                // A key closing again at the same level as the previous closing
                                // skips this mapping.
                                flag = lastLevel == level && lastElement.Equals (name);
                                if (!flag) {
                                    column = StoreSharedValue (extraColumnMappings, genericPath, isArrayItem);
                                    flag = !includeOrder;
                                    if (!flag) {
                                        orderValue = (string)extraColumnMappings.K (genericPath);    
                                    }
                                }
                            } else {
                                bool skipMerged;
                                if (hasMergedColumns) {
                                    // Merged handling applies when currentPath is mapped, when the
                                    // generic path is mapped without being a "[0]" source path, or
                                    // when a wildcard repeat's dal is mapped.
                                    skipMerged = (!mergedColumnMappings.ContainsKey((object)currentPath) && ! (mergedColumnMappings.ContainsKey((object)genericPath) && !mergedSourcePaths.ContainsKey((object)genericPath))) && (UnV.QF(dau) || !mergedColumnMappings.ContainsKey((object)dal.ToString()));
                                } else {
                                    skipMerged = true;
                                }
                                flag = skipMerged;
                                if (!flag) {
                                    flag = lastLevel == level && lastElement.Equals (name) && (pushMode != PushAsDelimited || !lastEndToken.Equals ("]"));
                                    if (!flag) {
                                        column = currentPath;
                                        flag = UnV.QF (dau) || !mergedColumnMappings.ContainsKey ((object)dal.ToString());
                                        if (!flag) {
                                            column = (string)mergedColumnMappings.K (dal.ToString());
                                        } else {
                                            flag = ! UnV.QF ((string)mergedColumnMappings.K (currentPath));
                                            if (!flag) {
                                                column = genericPath;
                                            }
                                        }
                                        
                                        // Merged text is joined into daz inside an inner repeat,
                                        // into day inside a repeat and into dax outside. EndRow or
                                        // ApplySharedValues adds it later, so column is set back
                                        // to null.
                                        flag = isArrayItem && pushMode == PushAsDelimited;
                                        if (!flag) {
                                            flag = ! daw;
                                            if (!flag) {
                                                flag = !daz.ContainsKey ((object)column);
                                                if (!flag) {
                                                    daz.F (column).fV (delimiter).fV (dah.ToString());
                                                } else {
                                                    daz.K (column, new mXR (dah.ToString()));
                                                }
                                            } else {
                                                flag = !dav;
                                                if (!flag) {
                                                    flag = ! day.ContainsKey ((object)column);
                                                    if (!flag) {
                                                        day.F (column).fV (delimiter).fV (dah.ToString());
                                                    } else {
                                                        day.K (column, new mXR (dah.ToString()));
                                                    }
                                                } else {
                                                    flag = !dax.ContainsKey ((object)column);
                                                    if (!flag) {
                                                        dax.F (column).fV (delimiter).fV (dah.ToString());
                                                    } else {
                                                        dax.K (column, new mXR (dah.ToString()));
                                                    }
                                                }
                                            }
                                        }
                                        column = null;         
                                    }
                                } else {
                                    // An array item can be mapped by its path plus "[n]", using
                                    // the indexed path first and then the generic path.
                                    flag = !isArrayItem || !hasColumnMappings || !columnMappings.ContainsKey (indexedPath + "[" + dbv.D (level) + "]");
                                    if (!flag) {
                                        column = StoreSharedValue (columnMappings, indexedPath + "[" + dbv.D (level) + "]", isArrayItem);
                                        flag = !includeOrder;
                                        if (!flag) {
                                            orderValue = (string)columnMappings.K (indexedPath + "[" + dbv.D (level) + "]");
                                        }
                                    } else {
                                        flag = !isArrayItem || !hasColumnMappings || !columnMappings.ContainsKey (genericPath + "[" + dbv.D (level) + "]");
                                        if (!flag) {
                                            column = StoreSharedValue (columnMappings, genericPath + "[" + dbv.D (level) + "]", isArrayItem) ;
                                            flag = !includeOrder;
                                            if (!flag) {
                                                orderValue = (string)columnMappings.K (genericPath + "[" + dbv.D (level) + "]");
                                            }
                                        } else {
                                            flag = !daw || !hasColumnMappings || !columnMappings.ContainsKey ((object)genericPath);
                                            if (!flag) {
                                                column = genericPath;         
                                                flag = !includeOrder;
                                                if (!flag) {
                                                    orderValue = (string)columnMappings.K (genericPath);
                                                }
                                            } else {
                                                flag = ! dav || !hasColumnMappings || UnV.QF (dau) || !columnMappings.ContainsKey ((object)dal.ToString());
                                                if (!flag) {
                                                    column = dal.ToString();   
                                                    flag = !includeOrder;
                                                    if (!flag) {
                                                        orderValue = (string)columnMappings.K (dal.ToString());
                                                    }
                                                } else {                                        
                                                    // Names are generated only inside a repeat, outside
                                                    // raw capture, and not right after a "}" unless that
                                                    // "}" closed an array item.
                                                    flag = ! generateColumnNames || !dav || capturingRaw || lastEndToken.Equals ("}") && !lastElement.Equals ("[");
                                                    if (!flag) {
                                                        // With a single repeat path the name is stored in
                                                        // generatedNames and the path stays the slot key.
                                                        // With several repeat paths, the generated name
                                                        // itself is used as the key.
                                                        flag = !(repeatPaths.Y() == 1);
                                                        if (!flag) {
                                                            flag = !T || skipArrayIndexes;
                                                            if (!flag) {
                                                                column = indexedPath;
                                                            } else {
                                                                column = genericPath;
                                                            }
                                                            flag = generatedNames.ContainsKey ((object)column) && (!isArrayItem || !(pushMode == PushWithIndex));
                                                            if (!flag) {
                                                                generatedName = "";
                                                                generatedName = CurrentColumnName();
                                                                // For a named value inside an array item at a
                                                                // position above 0, the trailing separator and
                                                                // position are cut. For example "tags_2" at position
                                                                // 2 becomes "tags", so all items share one column.
                                                                flag = token.Equals ("[");
                                                                if (!flag) {
                                                                    arrayPosition = dbv.D (level - 1);
                                                                    flag = arrayPosition <= 0;
                                                                    if (!flag) {
                                                                        dcc.R (0); 
                                                                        dcc.fV (separator).fV (arrayPosition);
                                                                        generatedName = mXS.D (generatedName, 0, generatedName.Length - dcc.G());
                                                                    }
                                                                }
                                                                
                                                                flag = this.n();
                                                                if (!flag) {
                                                                    generatedName = UnV.Qi (generatedName);
                                                                }
                                                                
                                                                // Under PushWithIndex, array items are keyed with
                                                                // the separator and index added on both sides, which
                                                                // gives one column per position.
                                                                flag = !isArrayItem || !( pushMode == PushWithIndex);
                                                                if (!flag) {
                                                                    generatedNames.M (string.Concat ((object)column, (object)separator, (object)dbv.D (level)), string.Concat ((object)generatedName, (object)separator, (object)dbv.D (level)));
                                                                } else {
                                                                    generatedNames.M (column, generatedName);
                                                                }
                                                            }
                                                            
                                                            flag = !includeOrder;
                                                            if (!flag) {
                                                                orderValue = CurrentColumnName();
                                                                flag = this.n();
                                                                if (!flag) {
                                                                    orderValue = UnV.Qi (orderValue);
                                                                }
                                                            }
                                                            
                                                        } else {
                                                            column = CurrentColumnName();
                                                            flag = token.Equals ("[");
                                                            if (!flag) {
                                                                arrayPosition = dbv.D (level - 1);
                                                                flag = arrayPosition <= 0;
                                                                if (!flag) {
                                                                    dcc.R (0);
                                                                    dcc.fV (separator).fV (arrayPosition);
                                                                    column = mXS.D (column, 0, column.Length - dcc.G());
                                                                }
                                                            }
                                                            
                                                            flag = this.n();
                                                            if (!flag) {
                                                                column = UnV.Qi (column);
                                                            }
                                                            flag = !includeOrder;
                                                            if (!flag) {
                                                                orderValue = column;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }  
                            }
                        }
                            
                        // While capturing raw output, text goes to the writer instead of to a
                        // column.
                        flag = !capturingRaw;
                        if (!flag) {
                            WriteRaw (name, isArrayItem);
                        } else {
                            flag = UnV.QF (column);
                            if (!flag) {
                                // With PushAsDelimited, array items are not stored here; their
                                // text stays in dah and is joined. A named value is skipped when
                                // the same key just closed with "]", or when it is the empty inner
                                // repeat element itself.
                                flag= !(pushMode == PushAsDelimited);
                                if (!flag) {
                                    flag= UnV.QF (name);
                                    if (!flag) {
                                        flag = dai && lastLevel == level && lastElement.Equals (name) && lastEndToken.Equals ("]");
                                        if (!flag) {
                                            flag = !daw || !dai || !genericPath.Equals (dat) || !genericPath.EndsWith (name);
                                            if (!flag) {
                                            } else {
                                                AddValue (column, dai ? null : dah.ToString());
                                                flag = !includeOrder;
                                                if (!flag) {
                                                    AddValue ("json:repeatElementOrder", orderValue);
                                                }
                                            }
                                        }
                                    }
                                } else {
                                    // In the other modes, the same key closing again at the same
                                    // level is skipped unless it is an array item or its token
                                    // differs from lastEndToken.
                                    flag = !isArrayItem || !(pushMode == PushWithIndex);
                                    if (!flag) {
                                        column = column + separator + dbv.D (level);
                                        flag = !includeOrder;
                                        if (!flag) {
                                            orderValue = orderValue + separator + dbv.D (level);
                                        }
                                    }
                                    
                                    flag = !isArrayItem && lastLevel == level && lastElement.Equals (name) && !token.Equals (lastEndToken);
                                    if (!flag) {
                                        flag = ! (dai && daw && genericPath.Equals (dat) && genericPath.EndsWith (name));
                                        if (!flag) {
                                        } else {
                                            AddValue (column, dai ? null : dah.ToString());
                                            flag = !includeOrder;
                                            if (!flag) {
                                                AddValue ("json:repeatElementOrder", orderValue);
                                            }
                                        }
                                    } 
                                }
                            }
                        }
                            
                        // A named element (not an array item) may be the repeat or inner repeat
                        // element, so EndRow is given the chance to close it.
                        flag = !token.Equals (name);
                        if (!flag) {
                            EndRow (name);
                        }
                    } catch (System.Exception ex) {
                        error = ex;
                        dbx = error;
                    }
                        
                    // The text buffer survives only for empty-named array items outside raw
                    // capture when the mode is not PushEachEntry; that is how items collect into
                    // one delimited value.
                    flag = name.Equals ("") && !capturingRaw && !(pushMode == PushEachEntry);
                    if (!flag) {
                        dah.R (0); 
                        dai = true;
                    }    
                    // Named elements pop the segment Iz pushed for them, while array items do not.
                    flag = isArrayItem;
                    if (!flag) {
                        PopPath();
                        lastElement = token;
                        lastLevel = level;
                    } else {
                        lastElement = level > 0 ? dbv.e (level - 1) : "";
                        lastLevel = level - 1;
                    }
                    lastEndToken = name;
                }
            }
        }
        /// <summary>
        /// Outside a repeat, the text goes into sharedValues under the mapped name and null is
        /// returned. Inside a repeat, the path is returned so the caller stores it in the row.
        /// </summary>
        private string StoreSharedValue(mXh mappings, string path, bool isArrayItem) {
            string key, result;
            bool flag = dav;
            if (!flag) {
                key = (string) mappings.K (path);
                flag = sharedValues.ContainsKey ((object)key);
                if (!flag) {
                    sharedValues.K (key, new mXX<string>());
                } else {
                    // Under PushAsDelimited, dah already holds every item joined, so the earlier
                    // list is replaced rather than added to.
                    flag = !isArrayItem || !(pushMode == PushAsDelimited);
                    if (!flag) {
                        sharedValues.F (key).Clear();
                    }
                }
                sharedValues.F (key).Add ((object)dah.ToString());
                result = null;
            } else {
                result = path;
            }
            return result;
        }
        /// <summary>
        /// True when the token one level up is "[". Levels below 1 have no parent, so they give
        /// false.
        /// </summary>
        private bool IsInArray(int level) {
            bool result;
            bool flag = level >= 1;
            if (!flag) {
                result = false;
            } else {
                flag = !dbv.e (level - 1).Equals ("[");
                if (!flag) {
                    result = true;
                } else {
                    result = false;
                }
            }
            return result;
        }
        private bool IsInNestedArray(int level) {
            bool result;
            bool flag = level >= 2;
            if (!flag) {
                result = false;
            } else {
                flag = !dbv.e (level - 2).Equals ("[");
                if (!flag) {
                    result = true;
                } else {
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Values go to the inner row dag while inside an inner repeat, and to the outer row w
        /// otherwise.
        /// </summary>
        private void AddValue(string column, string value) {
            bool flag = !daw;
            if (!flag) {
                this.SetValue (dag, column, value);
            } else {
                this.SetValue (w, column, value);
            }
        }
        /// <summary>
        /// Stores a value in its column slot. Repeats in the same row become a list, or are dropped
        /// when keepFirstValue is set. The text buffer is reset afterwards.
        /// </summary>
        private void SetValue(wzz row, string column, string value) {
            object slot = dad.K (column);
            int index;
            object existing;
            bool matches;
            string name;
            int parentLevel, count;
            wzz list, existingList;
            int pendingIndex;
            bool flag = !(slot == null);
            if (!flag) {
                // A new column gets the next slot number, and the row is extended so that the slot
                // exists.
                index = dad.e ();
                dad.M (column, (object)index);
            } else {
                index = (int)slot;
            }
            flag = index < row.U();
            if (!flag) {
                row.C (index + 1);
            }
            existing = row.X (index);
            flag = !alignArrays;
            if (!flag) {
                matches = true;
                name = column;
                flag = !generateColumnNames || !(column[0] == '/');
                if (!flag) {
                    name = CurrentColumnName();
                }
                flag = !daw;
                if (!flag) {
                    // The padding below is skipped for a direct child of the repeat element, or of
                    // the inner repeat element, because such a value is not inside an array.
                    flag = !dak.ToString().Equals (dat + "/" + mXS.M (name, name.IndexOf (separator) + 1));
                    if (!flag) {
                        matches = false;
                    }
                } else {
                    flag = !dak.ToString().Equals (das + "/" + name);
                    if (!flag) {
                        matches = false;
                    }
                }
                flag = !matches;
                if (!flag) {
                    parentLevel = dbv.U() - 2;
                    // When the parent is an object inside an array, the slot becomes a list padded
                    // to that array's counter, and an earlier single value is kept as its first
                    // entry.
                    flag = parentLevel < 0 || !dbv.e (parentLevel).Equals ("{") || !this.IsInArray (parentLevel);
                    if (!flag) {
                        count = dbv.D (parentLevel - 1);
                        flag = !(existing == null);
                        if (!flag) {
                            flag = count <= 0;
                            if (!flag) {
                                list = new wzz ();
                                list.C (count);
                                row.U ((object)list, index);
                                existing = list;
                            }
                        } else {
                            flag = !(existing is wzz);
                            if (!flag) {
                                existingList = (wzz)existing;
                                flag = count <= existingList.U();
                                if (!flag) {
                                    existingList.C (count);
                                }
                            } else {
                                list = new wzz ();
                                list.Add ((object)(string)existing);
                                flag = count <= list.U();
                                if (!flag) {
                                    list.C (count);
                                }
                                row.U ((object)list, index);
                                existing = list;
                            }
                        }
                    }
                }
            }
            
            flag = !(existing == null);
            if (!flag) {
                // A slot that earlier got null (recorded in dcd) becomes [null, value] when a
                // value arrives, so the first entry is kept. The index then leaves dcd.
                pendingIndex = yc ? dcd.IndexOf ((object)index) : -1;
                flag = pendingIndex < 0;
                if (!flag) {
                    list = new wzz ();
                    list.Add ((object)null);
                    list.Add ((object)value);
                    row.U ((object)list, index);
                    dcd.t (pendingIndex);
                    flag = !(dcd.M() == 0);
                    if (!flag) {
                        yc = false;
                    }
                } else {
                    row.U ((object)value, index);
                    // A null value is recorded so that a later value for the same slot is kept
                    // next to it rather than replacing it.
                    flag = !(value == null);
                    if (!flag) {
                        dcd.Add ((object)index);
                        yc = true;
                    }
                }
            } else {
                flag = !(existing is wzz);
                if (!flag) {
                    ((wzz)existing).Add ((object)value);
                } else {
                    // Without keepFirstValue, "a" then "b" gives [a, b]. With it, "a" stays, and
                    // dah and dai are left as they are for the caller.
                    flag = !keepFirstValue;
                    if (!flag) {
                        return;
                    }                
                    list = new wzz ();
                    list.Add ((object)(string)existing);
                    list.Add ((object)value);
                    row.U ((object)list, index);
                }
            }
            dah.R(0);
            dai = true;
        }
        /// <summary>
        /// Closes a repeat or inner repeat element. It returns true when dak equals das or dat, and
        /// false otherwise or when no repeat is active.
        /// </summary>
        private bool EndRow(string name) {
            string path;
            mXw keys;
            string key;
            int i;
            wzz merged, pending;
            int count, j;
            object existing;
            wzz list;
            bool result;
            bool flag = dav;
            if (!flag) {
                result = false;
            } else {
                path = dak.ToString();
                flag = !path.Equals (das);
                if (!flag) {
                    // Merged values collected inside this repeat are stored before the row is
                    // finished.
                    flag = !hasMergedColumns;
                    if (!flag) {
                        keys = day.p();
                        while (keys.El()) {
                            key = (string)keys.Ey ();
                            AddValue (key, day.F (key).ToString());
                        }
                        day.Clear();
                    }
                    // The repeat ends only when the element named by the closing ends the path. An
                    // empty name, as for an array item, keeps the repeat open.
                    flag = !path.EndsWith (name) || UnV.QF (name);
                    if (!flag) {
                        dav = false;
                    }
                    // With inner rows pending, one row is added per inner row: a copy of the outer
                    // row in which inner values fill empty slots and are joined to filled ones.
                    // Outer [1, null] with inner [null, x] gives [1, x].
                    flag = daf.U() <= 0;
                    if (!flag) {
                        w.C (dad.e ());
                        flag = !includeRepeatName;
                        if (!flag) {
                            AddValue (repeatNameColumn, repeatName);
                        }
                        for (i = 0; i < daf.U(); i++) {
                            merged = new wzz ();
                            pending = (wzz)daf.X (i);
                            merged.e ((System.Collections.ICollection)w);
                            count = pending.U();
                            flag = count <= w.U();
                            if (!flag) {
                                merged.C (count);
                            }
                            for (j = 0; j < count; j++) {
                                flag = !(merged.X (j) == null);
                                if (!flag) {
                                    merged.U (pending.X (j), j); 
                                } else {
                                    flag = pending.X (j) == null;
                                    if (!flag) {
                                        existing = merged.X (j);
                                        flag = !(existing is wzz);
                                        if (!flag) {
                                            // The outer list is copied first, so the next inner
                                            // row does not see this row's values.
                                            list = new wzz ();
                                            list.e ((System.Collections.ICollection)(wzz)existing);
                                            merged.U ((object)list, j);
                                            existing = list;
                                            flag = !(pending.X (j) is wzz);
                                            if (!flag) {
                                                ((wzz)existing).e ((System.Collections.ICollection)(wzz)pending.X (j));
                                            } else {
                                                ((wzz)existing).Add ((object)(string)pending.X (j));
                                            }
                                        } else {
                                            list = new wzz ();
                                            list.Add ((object)(string)existing);
                                            flag = !(pending.X (j) is wzz);
                                            if (!flag) {
                                                list.e ((System.Collections.ICollection)(wzz)pending.X (j));
                                            } else {
                                                list.Add ((object)(string)pending.X (j));
                                            }
                                            merged.U ((object)list, j);
                                        }
                                    }
                                }
                            }
                            dae.Add ((object)merged);
                        }
                        daf = new wzz ();
                    } else {
                        flag = !this.keepOuterRows && hasInnerRepeats;
                        if (!flag) {
                            flag = !dav && w.U() <= 0 && !name.Equals ("]") || !UnV.QF (dau) && (das + "/*").Equals (dau);
                            if (!flag) {
                                w.C (dad.e ());
                                flag = !includeRepeatName;
                                if (!flag) {
                                    AddValue (repeatNameColumn, repeatName);
                                }
                                dae.Add ((object)w);
                            }
                        }
                    }
                    // A fresh row and a cleared null list are needed because the finished row
                    // object is now held in dae.
                    w = new wzz ();
                    dcd.Clear();
                    yc = false;
                    result = true;
                } else {
                    // Closing the inner repeat adds its merged values, clears daw when the name
                    // matches, and queues dag in daf for the outer EndRow.
                    flag = ! path.Equals (dat);
                    if (!flag) {
                        flag = !hasMergedColumns;
                        if (!flag) {
                            keys = daz.p();
                            while (keys.El()) {
                                key = (string)keys.Ey ();
                                AddValue (key, daz.F (key).ToString());
                            }
                            daz.Clear();
                        }
                        flag = !path.EndsWith (name);
                        if (!flag) {
                            daw = false;
                            dat = "";
                        }
                        flag = !daw && !(dag.U() > 0);
                        if (!flag) {
                            daf.Add ((object)dag);
                            dag = new wzz ();
                            dcd.Clear();
                            yc = false;
                        }
                        result = true;
                    } else {
                        result = false;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Adds the current text to the raw writer under a path built from the parser levels, then
        /// finishes the capture when the raw column's own element closes.
        /// </summary>
        private void WriteRaw(string name, bool isArrayItem) {
            int level = dbv.U() - 1;
            int i;
            string genericPath, wildcardPath, raw;
            // Nothing is written for a container closing (null name) or for the same key closing
            // again at the same level after an array.
            bool flag = name == null || lastLevel == level && lastElement.Equals (name) && !(lastIndex < 0);
            if (!flag) {
                dce.R (0);
                // Object levels add nothing, array levels add "/Row" (except at the current level
                // when the parent is not an array), and named levels add "/name". UDh.w is used
                // when the name fails UnV.QF, and any counter above 0 adds "[n]".
                for (i = rawStartLevel; i <= level; i++) {
                    flag = !dbv.e (i).Equals ("{");
                    if (!flag) {
                    } else {
                        flag = !dbv.e (i).Equals ("[");
                        if (!flag) {
                            flag = i == level && !dbv.e(i - 1).Equals ("[");
                            if (!flag) {
                                dce.fV ("/Row");
                            }
                        } else {
                            dce.fV("/");
                            flag = !UnV.QF (dbv.e (i));
                            if (!flag) {
                                dce.fV (UDh.w);
                            } else {
                                dce.fV (dbv.e (i));
                            }
                        }
                        flag = dbv.D (i) <= 0;
                        if (!flag) { 
                            dce.fV ("[").fV (dbv.D (i)).fV ("]");
                        }                     
                    }
                }
                flag = !(rawFormat == FormatXml);
                if (!flag) {
                    xmlWriter.U (dce.ToString(), dah.ToString());
                } else {
                    flag = !(rawFormat == FormatJson);
                    if (!flag) {
                        // An array item gets a "[0]" suffix unless the path already ends in ']'. A
                        // key that closed right after "]" or "}" writes null when no text was
                        // captured, except at the top path.
                        flag = !isArrayItem;
                        if (!flag) {
                            flag = dce.ToString().EndsWith ("]");
                            if (!flag) {
                                dce.fV ("[0]"); 
                            }
                            jsonWriter.p (dce.ToString(), dah.ToString());
                        } else {
                            flag = ! lastEndToken.Equals ("]") || ! lastElement.Equals (name);
                            if (!flag) {
                                flag = dai && !(dce.ToString().IndexOf ('/', 1) > 0);
                                if (!flag) {
                                    jsonWriter.p (dce.ToString() + "[0]", dai ? null : dah.ToString());
                                }
                            } else {
                                flag = ! lastEndToken.Equals ("}") || ! lastElement.Equals (name);
                                if (!flag) {
                                    flag = dai && !(dce.ToString().IndexOf ('/', 1) > 0);
                                    if (!flag) {
                                        jsonWriter.p (dce.ToString(), dai ? null : dah.ToString());
                                    }
                                } else {
                                    jsonWriter.p (dce.ToString(), dah.ToString());
                                }
                            }
                            
                        }
                    }
                }
            }
            genericPath = dak.ToString();
            wildcardPath = dal.ToString();
            
            // The capture ends only inside a repeat, for a named closing whose dak or dal is a raw
            // column. The writer's text is stored, with "null" turned into a null value, and the
            // writer is reset for the next capture.
            flag = ! dav ? true : isArrayItem;
            if (!flag) {
                flag = !(rawFormat == FormatXml);
                if (!flag) {
                    flag = !rawColumnMappings.ContainsKey ((object)genericPath);
                    if (!flag) {
                        raw = xmlWriter.ToString();
                        xmlWriter.Y();
                        AddValue (genericPath, raw.Equals ("null") ? null : raw);
                        capturingRaw = false;
                    } else {
                        flag = !rawColumnMappings.ContainsKey ((object)wildcardPath);
                        if (!flag) {
                            raw = xmlWriter.ToString();
                            xmlWriter.Y();
                            AddValue (wildcardPath, raw.Equals ("null") ? null : raw);
                            capturingRaw = false;
                        }
                    }
                } else {
                    flag = !(rawFormat == FormatJson);
                    if (!flag) {
                        flag = !rawColumnMappings.ContainsKey ((object)genericPath);
                        if (!flag) {
                            raw = jsonWriter.ToString();
                            jsonWriter.U();
                            AddValue (genericPath, raw.Equals ("null") ? null : raw);
                            capturingRaw = false; 
                        } else {
                            flag = !rawColumnMappings.ContainsKey ((object)wildcardPath);
                            if (!flag) {
                                raw = jsonWriter.ToString();
                                jsonWriter.U();
                                AddValue (wildcardPath, raw.Equals ("null") ? null : raw);
                                capturingRaw = false;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns each builder to the marks saved by the matching Iz push. It must be paired with
        /// exactly one push, because stackDepth drops by one.
        /// </summary>
        private void PopPath() {
            dak.R (dan[stackDepth]);
            bool flag = !T;
            if (!flag) {
                daj.R (dam[stackDepth]);
            }
            flag = !hasWildcardRepeats;
            if (!flag) {
                dal.R (dao[stackDepth]);
            }
            stackDepth--;
            flag = !hasMergedColumns;
            if (!flag) {
                currentPath = T ? daj.ToString() : dak.ToString();
            }
        }
        /// <summary>
        /// Doubles all three stacks together and keeps the entries 0 to stackDepth, so their
        /// indexes stay aligned.
        /// </summary>
        private void GrowStack() {
            int size = dam.Length * 2;
            int[] newPositions = new int [size];
            int[] newPlainPositions = new int [size];
            int[] newWildcardPositions = new int [size];
            int i = 0;
            for (; i <= stackDepth; i++) {
                newPositions[i] = dam[i];
                newPlainPositions[i] = dan[i];
                newWildcardPositions[i] = dao[i];
            }
            dam = newPositions;
            dan = newPlainPositions;
            dao = newWildcardPositions;
        }
        public static string wy(string path) {
            string result = L (path, false);
            return result;
        }
        /// <summary>
        /// Converts a path that starts with "$" to slash form and returns others unchanged. With
        /// bracketed false, "$.store['book'].price" gives "/store/book/price"; with it true, it
        /// gives "/store[book]/price".
        /// </summary>
        public static string L(string path, bool bracketed) {
            mXR builder;
            bool inQuotes;
            char previous;
            int i;
            string result;
            bool flag = !(path.IndexOf ('$') == 0);
            if (!flag) {
                path = mXS.M (path, 1);
                builder = new mXR ("/");
                inQuotes = false;
                previous = '/';
                for (i = 0; i < path.Length; i++) {
                    // A dot inside quotes stays as a dot. Outside quotes it becomes one '/', and
                    // no second '/' is added after an existing one, so ".." gives a single slash.
                    flag = !(path[i] == '.');
                    if (!flag) {
                        flag = !inQuotes;
                        if (!flag) {
                            builder.fV (".");
                        } else {
                            flag = builder.C (builder.G() - 1) == '/';
                            if (!flag) {
                                builder.fV ("/");
                            }
                        }
                    } else {
                        flag = !(path[i] == '[');
                        if (!flag) {
                            // Only a quoted index such as ['x'] is treated differently. With
                            // bracketed set it keeps its '[' (after a '/' when a ']' comes first);
                            // otherwise it becomes a path step.
                            flag = path[i + 1] == '\'';
                            if (!flag) {
                                builder.fV ("[");
                            }
                            else {
                                flag = !bracketed;
                                if (!flag) {
                                    flag = i <= 1 || !(path[i - 1] == ']');
                                    if (!flag) {
                                        builder.fV ("/");
                                    }
                                    builder.fV ("[");
                                } else {
                                    flag = builder.C (builder.G() - 1) == '/';
                                    if (!flag) {
                                        builder.fV ("/");
                                    }
                                }
                            }
                        } else {
                            // Quotes only switch inQuotes and are never copied.
                            flag = !(path[i] == '\'');
                            if (!flag) {
                                flag = !inQuotes;
                                if (!flag) {
                                    inQuotes = false; 
                                } else {
                                    inQuotes = true; 
                                }
                            } else {
                                flag = !(path[i] == ']');
                                if (!flag) {
                                    flag = previous == '\'' && !bracketed;
                                    if (!flag) {
                                        builder.fV (']'); 
                                    }
                                } else {
                                    builder.fV(path[i]); 
                                }
                            }
                        }
                    }
                    previous = path[i];
                }
                result = builder.ToString();
            } else {
                result = path;
            }
            return result;
        }
        /// <summary>
        /// No action is taken for these callbacks.
        /// </summary>
        public void lx(int index, string value) {}
        public void Ir(string value) {}
        public void IE(string value) {}
        public void Iw() {}
        public void Ix() {}
        /// <summary>
        /// Both forward their chunk to D, so each gets D's error mapping.
        /// </summary>
        public void dQ(char[] buffer) {
            this.D (buffer, 0, buffer.Length);
        }
        public void lT(char[] buffer, int offset, int count) {
            this.D (buffer, offset, count);
        }
        public void IE() {}
        /// <summary>
        /// Ends the input the same way as M(), storing the open row and emitting rows.
        /// </summary>
        public void Iz() {
            M ();
        }   
        /// <summary>
        /// Ascending capacities for the maps built in M(columns, ...). It picks the first entry
        /// above twice the column count.
        /// </summary>
        internal static int[] dca = new int[] {11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401};
    }
}
