/*
 * Builds an update record by merging caller values into the current GP record. LoadColumns fills
 * columns with metadata through YO, and a KNv fetch returns the current record, whose result
 * children are read into a list of element strings. For sales lines FindLine picks out the target
 * line's children, MergeRecord merges into them, and BuildLines puts the merged line back into
 * a:Lines. MergeRecord swaps elements for numbered placeholders {0}, {1}… and collects matching
 * values from the caller's record, which KbK.lf then fills in. The result is wrapped with KwX.j
 * and sent with KNH.
 */
namespace dpp150Q {
    using System;

    class Kwg : KwX, li, NQ {
        private KgX columns = new KgX();

        public string qW() {
            string result = "";
            return result;
        }
        public void Ym(Kaf context) {
            I(context);
            // Must run before MergeRecord, because ColumnIndex searches the columns it fills.
            LoadColumns();
            bool isSalesLines = KbK.ll(X.GetAttr("issaleslines"), false);
            string updateMap = R.GetAttr("update_map");
            string lineId = "";
            string gpObject = context.XY("gpobject");
            string record;
            if (isSalesLines) {
                lineId = R.GetAttr("update_lineid");
                record = R.GetAttr("update_linerecord");
                X.SetAttr("id", R.GetAttr("update_lineskey"));
            }
            else {
                record = R.GetAttr("update_record");
                X.SetAttr("id", R.GetAttr("update_id"));
                // When the object has a subkey, update_subid is required and is passed as subid.
                if (!KbK.lB(context.XY("subkey"))) {
                    string subId = R.GetAttr("update_subid");
                    if (KbK.lB(subId)) {
                        throw new KUm("The column " + context.XY("subkey") + " must be specified.");
                    }

                    X.SetAttr("subid", subId);
                }
            }

            X.SetAttr("responseonly", "true");
            // Only the gp:response of the first result is used, so this fetch must return at least
            // one row.
            KjK[] results = ((Kam)(object)context).jP(new KNv(), X);
            string response = ((KjK)results[0]).GetAttr("gp:response");
            KgK<string> elements = new KgK<string>();
            KgK<string> lineElements = new KgK<string>();

            la parser = new la();
            parser.a(true);
            parser.r(response);
            // For gpObject "Customer" the path is
            // "/GetCustomerByKeyResponse/GetCustomerByKeyResult/". The loop reads each child
            // through parser.L and resets the position to this path, so the next index counts from
            // the result element again.
            string resultPath = "/Get" + gpObject + "ByKeyResponse/Get" + gpObject + "ByKeyResult/";
            parser.I(resultPath);
            for (int index = 0; index < parser.M(); index++) {
                parser.I(resultPath + parser.w(index));
                elements.Add(parser.L());
                parser.I(resultPath);
            }

            // A one-slot array lets FindLine hand back the 1-based index of the matched line; -1
            // means no match.
            int[] lineIndex = new int[] { -1 };
            if (isSalesLines) {
                FindLine(parser, resultPath, lineId, lineIndex, lineElements);
                // Fails when no line matched or the matched line had no children.
                if (lineElements.N() == 0 || -1 == lineIndex[0]) {
                    throw new KUm("The line item to update, " + lineId + ", could not be found.");
                }
            }

            Kwm mapper = new Kwm(context);
            // Column names come from the attribute names of the first mapped row, cut at the first
            // "_". For example, "Address_City" and "Address_Line1" both give "Address", which is
            // added only once.
            mapper.K(null, new KgU<string>(), true);
            mapper.t(updateMap);
            KgU<KjK> mapped = mapper.x();
            KgK<string> mappedColumns = new KgK<string>();
            if (mapped.y() > 0) {
                string[] attributes = mapped.K(0).ListAttrs();
                foreach (string attribute in attributes) {
                    string column = Kgw.t(attribute, "_")[0];
                    if (!mappedColumns.Contains(column)) {
                        mappedColumns.Add(column);
                    }
                }
            }

            KgK<string> values = new KgK<string>();
            string merged;
            if (isSalesLines) {
                // The merged line has its placeholders filled first. BuildLines leaves "{0}" where
                // the target line stood, and the second lf call puts the finished line there.
                string line = MergeRecord(lineElements, mappedColumns, record, values);
                line = KbK.lf(line, ((string[])values.ToArray(typeof(string))));
                string lines = BuildLines(parser, resultPath, elements, lineIndex[0]);
                string[] lineArgs = new string[] { line };
                merged = KbK.lf(lines, lineArgs);
            }
            else {
                merged = MergeRecord(elements, mappedColumns, record, values);
                merged = KbK.lf(merged, ((string[])values.ToArray(typeof(string))));
            }

            if (KbK.lB(context.XY("createobject"))) {
                X.SetAttr("record", String.Format(KwX.j, gpObject, merged));
            }
            else {
                X.SetAttr("record", String.Format(KwX.j, context.XY("createobject"), merged));
            }

            context.BS(new KNH(), X, this);
        }

        private void FindLine(la parser, string resultPath, string lineId, int[] lineIndex, KgK<string> lineElements) {
            // Starts as "a:" + m and is shortened with Kgw.r to Length - 1 only when it ends in
            // "Lines".
            string lineElement = "a:" + m;
            if (lineElement.EndsWith("Lines")) {
                lineElement = Kgw.r(lineElement, 0, lineElement.Length - 1);
            }

            parser.I(resultPath + "a:Lines/");
            for (int i = 0; i < parser.M(); i++) {
                // Line elements are addressed by 1-based position. The search stops at the first
                // line whose LineSequenceNumber passes Kgw.o against lineId and is not empty.
                parser.I(resultPath + "a:Lines/" + lineElement + "[" + (i + 1) + "]/a:Key/a:LineSequenceNumber/");
                string sequence = parser.s();
                parser.I(resultPath + "a:Lines/");
                if (!KbK.lB(sequence) && Kgw.o(sequence, lineId)) {
                    string linePath = resultPath + "a:Lines/" + lineElement + "[" + (i + 1) + "]/";
                    parser.I(linePath);
                    // Stores the 1-based index and collects the matched line's child contents into
                    // lineElements.
                    lineIndex[0] = i + 1;
                    for (int child = 0; child < parser.M(); child++) {
                        parser.I(linePath + parser.w(child) + "/");
                        lineElements.L(parser.L());
                        parser.I(linePath);
                    }

                    return;
                }
            }
        }
        private string BuildLines(la parser, string resultPath, KgK<string> elements, int lineIndex) {
            string lineElement = "a:" + m;
            if (lineElement.EndsWith("Lines")) {
                lineElement = Kgw.r(lineElement, 0, lineElement.Length - 1);
            }

            Kgz lines = new Kgz();
            parser.I(resultPath + "a:Lines/");
            for (int i = 0; i < parser.M(); i++) {
                // The target line is replaced by an empty wrapper holding "{0}", and every other
                // line keeps its current content.
                parser.I(resultPath + "a:Lines/" + parser.w(i) + "[" + (i + 1) + "]/");
                if (i + 1 == lineIndex) {
                    lines.SA("<" + lineElement + ">{0}</" + lineElement + ">");
                }
                else {
                    lines.SA(parser.L());
                }
                parser.I(resultPath + "a:Lines/");
            }

            Kgz result = new Kgz();
            foreach (string element in elements) {
                if (!KbK.lB(element)) {
                    // The child whose text starts with "<a:Lines" (case-insensitive) is swapped
                    // for the rebuilt block, and empty children are dropped.
                    if (element.ToLower().StartsWith("<a:Lines".ToLower())) {
                        result.SA("<a:Lines>" + lines.ToString() + "</a:Lines>");
                    }
                    else {
                        result.SA(element);
                    }
                }
            }

            return result.ToString();
        }
        private void LoadColumns() {
            KjK query = d.UP();
            // The results of this metadata query arrive through YO into columns.
            query.SetAttr("connectionobject", KNz.p(d));
            query.SetAttr("query:table", m);
            d.BS(new lU(), query, this);
        }
        /// <summary>
        /// Mapped columns that already have an element are replaced at that element's position when
        /// the caller's record holds a value for them. A missing column that is writable in the
        /// metadata is inserted after the last element whose column comes earlier in metadata
        /// order, or appended when there is none. Placeholder numbers rise by one per value, so {n}
        /// always pairs with the nth item in values.
        /// </summary>
        private string MergeRecord(KgK<string> elements, KgK<string> mappedColumns, string record, KgK<string> values) {
            Kgz result = new Kgz();
            Kgt<string, string> placeholders = new Kgt<string, string>();
            int placeholderIndex = -1;
            foreach (string column in mappedColumns) {
                bool found = false;
                foreach (string element in elements) {
                    if (element.ToLower().StartsWith("<a:" + column.ToLower())) {
                        found = true;
                        // ExtractElement returns the whole element with its tags, so a placeholder
                        // is later filled with a complete element, not bare text.
                        string value = ExtractElement("a:" + column.ToLower(), record);
                        if (!KbK.lB(value)) {
                            int position = elements.IndexOf((object)element);
                            string placeholder = "{" + ++placeholderIndex + "}";
                            placeholders.a(placeholder, column);
                            elements.c(placeholder, position);
                            values.L(value);
                        }

                        break;
                    }
                }

                if (!found) {
                    int columnIndex = ColumnIndex(column);
                    string previous = null;
                    if (columnIndex >= 0) {
                        foreach (string element in elements) {
                            string name;
                            // Placeholders are mapped back to their column through the
                            // placeholders table. Plain elements give their tag name, so
                            // "<a:Name>…" yields "a:Name", and ColumnIndex strips the "a:".
                            if (element.StartsWith("{")) {
                                name = placeholders.g(Kgw.r(element, 0, element.IndexOf("}") + 1));
                            }
                            else {
                                name = Kgw.r(element, 1, element.IndexOf(">"));
                            }

                            int index = ColumnIndex(name);
                            // previous ends as the last element in list order whose metadata index
                            // is lower than the column's.
                            if (index != -1 && columnIndex > index) {
                                previous = element;
                            }
                        }

                        string value = ExtractElement("a:" + column.ToLower(), record);
                        if (!KbK.lB(value)) {
                            string placeholder = "{" + ++placeholderIndex + "}";
                            placeholders.a(placeholder, column);
                            if (KbK.lB(previous)) {
                                elements.L(placeholder);
                                values.L(value);
                            }
                            else {
                                int position = elements.IndexOf((object)previous) + 1;
                                elements.I(placeholder, position);
                                values.L(value);
                            }
                        }
                    }
                }
            }

            foreach (string element in elements) {
                result.SA(element);
            }

            return result.ToString();
        }
        /// <summary>
        /// Compares the lower-cased gpitem, or columnname when gpitem is empty, with the name by
        /// Kgw.o or as a prefix followed by "_". So "address" also matches "address_city". A
        /// read-only column gives -1, which keeps it from being inserted.
        /// </summary>
        private int ColumnIndex(string name) {
            if (KbK.lB(name)) {
                return -1;
            }

            if (name.StartsWith("a:")) {
                name = name.Replace("a:", "");
            }

            name = name.ToLower();
            for (int index = 0; index < columns.g(); index++) {
                KjK column = (KjK)columns.H(index);
                string gpItem = column.GetAttr("other:gpitem");
                if (KbK.lB(gpItem)) {
                    gpItem = column.GetAttr("columnname");
                }

                gpItem = gpItem.ToLower();
                if (Kgw.o(gpItem, name) || gpItem.StartsWith(name + "_")) {
                    if (KbK.ll(column.GetAttr("isreadonly"), false)) {
                        return -1;
                    }

                    return index;
                }
            }

            return -1;
        }
        /// <summary>
        /// Searches case-insensitively but cuts from the original xml, so the caller's casing is
        /// kept. For "a:name" in "&lt;a:Name&gt;Bob&lt;/a:Name&gt;", start is 0, end is 11, and 11
        /// + 6 + 3 = 20 takes the whole element; the 3 covers "&lt;/" and "&gt;".
        /// </summary>
        private string ExtractElement(string element, string xml) {
            string result;
            if (!element.StartsWith("a:")) {
                element = "a:" + element;
            }

            element = element.ToLower();
            string lowerXml = xml.ToLower();
            if (lowerXml.IndexOf(element) != -1) {
                int start = lowerXml.IndexOf("<" + element);
                int end = lowerXml.IndexOf("</" + element + ">");
                if (start != -1 && end != -1) {
                    result = Kgw.r(xml, start, end + element.Length + 3);
                }
                else {
                    result = "";
                }
            }
            else {
                result = "";
            }

            return result;
        }
        /// <summary>
        /// Collects the column metadata rows that LoadColumns requests.
        /// </summary>
        public void YO(KjK row) {
            columns.Add(row);
        }
    }
}
