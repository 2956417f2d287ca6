/*
 * Builds a JSON tree from pairs of a slash-separated path and a value, then serializes it. Each
 * AddNode call splits the path into steps and walks the JsonElement nodes, starting from the roots
 * list and creating nodes it does not find; the value is stored at the last step. The cursor
 * current holds the node reached within one call and is reset to null afterwards, so every call
 * starts again from the roots. A bracket index such as Item[2] selects the nth same-named sibling
 * or extends a repeat, and repeats turn nodes into arrays of unnamed values or of Row elements.
 * encodeValues and rowMode affect later AddNode calls, while includeNames is read only by
 * ToString.
 */
using System;
using System.Collections;

namespace SapConnector {
  
internal class XPathJsonBuilder {

        /// <summary>
        /// Top-level elements in insertion order. A root is matched by name alone, so every path
        /// whose first step has the same name shares one root.
        /// </summary>
        private ColumnIndex roots; //indexed

        /// <summary>
        /// Node reached so far in the running AddNode walk. It is null between calls, which makes
        /// the first non-empty step of each path a root lookup.
        /// </summary>
        private JsonElement current;

        /// <summary>
        /// When true, non-empty string values are JSON-escaped by EncodeValue before they are
        /// stored.
        /// </summary>
        protected internal bool encodeValues = false;
        /// <summary>
        /// When true, the values seen so far decide whether a node is an object or an array, and
        /// repeats are grouped into Row elements.
        /// </summary>
        protected internal bool rowMode = false;
        /// <summary>
        /// Passed to WriteTo for every root when ToString serializes the tree.
        /// </summary>
        protected internal bool includeNames = true;

        public XPathJsonBuilder() {
            roots = new ColumnIndex();
        }

        public void SetEncodeValues(bool value) {
            encodeValues = value;
        }

        public void SetRowMode(bool value) {
            rowMode = value;
        }

        public void SetIncludeNames(bool value) {
            includeNames = value;
        }

        public void AddElement(string xpath, string value) {
            this.AddTypedElement(xpath, value, JsonElement.TypeString);
        }

        /// <summary>
        /// Delegates with wrapValue true, so a new array leaf outside row mode holds its value as
        /// an unnamed child.
        /// </summary>
        public void AddTypedElement(string xpath, string value, int type) {
            AddNode(xpath, value, type, true);
        }

        /// <summary>
        /// wrapValue only matters outside row mode when a new array leaf is created. An
        /// RfcException raised during the walk leaves as a ConnectorException.
        /// </summary>
        public void AddNode(string xpath, string value, int type, bool wrapValue) {
            try {
                string[] elements = CommonHelpers.SplitByCharFiltered(xpath, false, '/');
                string nodeValue = value; //value

                // Only non-empty values are prepared: strings go through EncodeValue and object
                // text is trimmed. Other types, and empty or null values, are kept as given.
                if (!CommonHelpers.IsNullOrEmpty(nodeValue)) {
                    if (type == JsonElement.TypeString) {
                        nodeValue = EncodeValue(value);
                    } else if (type == JsonElement.TypeObject) {
                        nodeValue = nodeValue.Trim();
                    }
                }

                for (int index = 0; index < elements.Length; index++) {
                    string element = elements[index]; //element

                    // Empty steps from leading or doubled slashes are skipped, but isLast is still
                    // measured against the full array, so a trailing empty step leaves no step
                    // marked last.
                    if (element.Equals("")) {
                        continue;
                    }

                    bool isLast = index == elements.Length - 1; //The last node
                    string name = StripPredicate(element); //node
                    int predicate = 0; //predicate


                    // The index is parsed only when '[' comes after the first character. A step
                    // without one keeps index 0, meaning the first occurrence.
                    if (element.IndexOf('[') > 0) {
                        predicate = ParseIndex(element);
                    }

                    if (current == null) { //root node                 
                        foreach (JsonElement root in this.roots) {
                            if (root.GetElementName().Equals(name)) {
                                current = root;
                                break;
                            }
                        }
                        if (current == null) { //doesn't exist
                            current = new JsonElement(name, "");
                            if (isLast) { //last node
                                // A new root that is also the last step and has an array value
                                // gets that value as an unnamed child, so it serializes as a
                                // one-element array.
                                if (type == JsonElement.TypeArray && nodeValue != null) {
                                    JsonElement child = new JsonElement("", nodeValue);
                                    current.AddChild(child);
                                } else {
                                    current.SetValue(nodeValue);
                                }
                                current.SetElementType(type);
                            } else {
                                // These comparisons rely on the numeric order of the type
                                // constants: TypeString and anything below it count as not yet
                                // decided. elements[index + 1] exists here because this step is
                                // not the last one. A following Row step makes the new root an
                                // array, any other step makes it an object.
                                if (rowMode && type <= JsonElement.TypeString) { //We don't know.  Perhaps it is a one-element array so it could be Array. Lookahead to check.
                                    if(StripPredicate(elements[index + 1]).Equals("Row")) {
                                        current.SetElementType(JsonElement.TypeArray);
                                    }
                                    else {
                                        current.SetElementType(JsonElement.TypeObject);
                                    }
                                }
                            }
                            roots.Add(current);
                        } else {
                            //exists
                            if (type == JsonElement.TypeArray && predicate > 0) {
                                JsonElement child = new JsonElement("", nodeValue);
                                if (current.GetChildren().w() > 0 && current.GetChild(0).GetElementName().Equals("Row")) {
                                    JsonElement row = new JsonElement("Row", "", JsonElement.TypeArray);
                                    row.AddChild(child);
                                    current.AddChild(row);
                                }
                                else {
                                    current.AddChild(child);
                                }
                            }
                            else {
                                // A root that is the last step only has its type raised to a type
                                // above TypeString; its value is not changed.
                                if (isLast && type > JsonElement.TypeString) {
                                    current.SetElementType(type);
                                }
                            }
                        }
                    } else { //Not the root

                        bool found = false; //found

                        int matchIndex = -1; //index
                        int lastMatch = -1; //last matching node, could be 0

                        // The scan stops once matchIndex reaches the index. With index 0, the
                        // first same-named child moves matchIndex from -1 to 0 and ends the scan.
                        // Item[2] needs a third Item sibling, and if fewer exist matchIndex ends
                        // below the index. lastMatch keeps the position of the last name match
                        // that was seen.
                        for (int position = 0; position < current.GetChildren().w() && matchIndex < predicate; position++) {
                            if (current.GetChild(position).GetElementName().Equals(name)) {
                                found = true;
                                lastMatch = position;

                                // At the last step, for an array value whose name is not Row, or
                                // in row mode when the match is already an array, matchIndex
                                // becomes the match's own child count minus 1. The index is then
                                // compared with the entries inside that array, not with siblings.
                                // Example: a match with 3 children gives matchIndex 2, so index 3
                                // falls through to the append branches.
                                if (isLast && !((type != JsonElement.TypeArray || name.Equals("Row")) && (!rowMode || !(current.GetChild(position).GetElementType() == JsonElement.TypeArray)))) {
                                    matchIndex = current.GetChild(position).GetChildren().w() - 1; //last one
                                } else {
                                    matchIndex++; //next one
                                }
                            }
                        }

                        if (rowMode) { //Let the Value determine the schema as we go

                            if (!found) {
                                // Steps before the last carry an empty value until later calls
                                // fill them. A Row parent that gains a named child becomes an
                                // object.
                                JsonElement child = new JsonElement(name, !isLast ? "" : nodeValue, type);
                                if (current.GetElementName().Equals("Row")) {
                                    current.SetElementType(JsonElement.TypeObject);
                                }
                               
                                current.AddChild(child);
                                current = child;
                            } else {
                                // An exact match becomes the cursor, and at the last step its
                                // value is overwritten.
                                if (matchIndex == predicate) {
                                    if (isLast) {
                                        current = current.GetChild(lastMatch);
                                        current.SetValue(nodeValue);
                                    } else {
                                        current = current.GetChild(lastMatch);
                                    }
                                } else if (lastMatch >= 0 && lastMatch < current.GetChildren().w()) {
                                        JsonElement existing = current.GetChild(lastMatch);
                                        if (isLast) {
                                            // A scalar that repeats is turned into an array of its
                                            // old and new values. Example: Name holding x, then
                                            // Name[1] set to y, gives an array with the unnamed
                                            // children x and y.
                                            if (existing.GetChildren().w() == 0 && existing.GetElementType() != JsonElement.TypeArray) { //It was wrong - convert to Array incorrectly built originally for processing consistency                                             
                                                JsonElement firstValue = new JsonElement("", existing.GetValue(), existing.GetElementType());
                                                existing.SetValue("");
                                                existing.SetElementType(JsonElement.TypeArray);
                                                existing.AddChild(firstValue);
                                            }
                                            // When the array already holds Row elements, a bare
                                            // value is not added beside them.
                                            if (existing.GetChildren().w() == 0 || !existing.GetChild(0).GetElementName().Equals("Row")) {
                                                JsonElement child = new JsonElement("", nodeValue, type);
                                                existing.AddChild(child);
                                            }
                                        } else {
                                            // A repeated Row step adds a new Row sibling, an
                                            // object or the given type if that is higher, and
                                            // continues inside it.
                                            if (name.Equals("Row")) {
                                                JsonElement child = new JsonElement("Row", "", type < JsonElement.TypeObject ? JsonElement.TypeObject : type);
                                                if (isLast) {
                                                    child.AddChild(new JsonElement("", nodeValue, type));
                                                }
                                                current.AddChild(child);
                                                current = child;
                                            } else { //Last-in wins here

                                                // The first repeat of a plain container moves its
                                                // current children into a Row object and makes the
                                                // container an array. A second, empty Row is then
                                                // added for the new repeat, and the walk continues
                                                // in that second Row.
                                                if (!existing.GetChild(0).GetElementName().Equals("Row")) {
                                                    JsonElement row = new JsonElement("Row", JsonElement.TypeObject, new ColumnIndex((ICollection)existing.GetChildren()));
                                                    existing.ClearChildren(); 
                                                    existing.SetElementType(JsonElement.TypeArray);

                                                    existing.AddChild(row);
                                                    row = new JsonElement("Row", "", JsonElement.TypeObject);
                                                    existing.AddChild(row);
                                                    current = row;
                                                } else { //We have the smarts to know we are in the Row array Name, or the Row of an array

                                                    // If the container already holds Rows, an index
                                                    // equal to the number of Rows opens a new Row. Any
                                                    // other index continues in the last Row.
                                                    if (predicate == existing.GetChildren().w()) {
                                                        JsonElement row = new JsonElement("Row", "", JsonElement.TypeArray);
                                                        existing.AddChild(row);
                                                        current = row;
                                                    } else {
                                                        current = existing.GetChild(existing.GetChildren().w() - 1);
                                                    }
                                                }                                               
                                            }
                                        }
                                } else {
                                    throw new RfcException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
                                }
                            }
                        }
                        else { //!rowMode

                            if (!found) {
                                JsonElement child;
                                // A new array leaf makes its parent an object. With wrapValue set
                                // or an empty value, the array holds the value as an unnamed
                                // child; otherwise the value sits directly on the named array
                                // element.
                                if (isLast && type == JsonElement.TypeArray && nodeValue != null) {
                                   current.SetElementType(JsonElement.TypeObject);
                                   if (wrapValue || CommonHelpers.IsNullOrEmpty(nodeValue)) {
                                        child = new JsonElement(name, "", type);
                                        JsonElement firstValue = new JsonElement("", nodeValue);
                                        child.AddChild(firstValue);
                                   } else {
                                        child = new JsonElement(name, nodeValue, type);
                                   }
                                }
                                else {
                                    // Adding the first Row under a parent turns every non-Row
                                    // sibling into a Row array holding a copy of its former name,
                                    // value and type, so all children of the parent end up as
                                    // Rows. A parent typed as object then becomes an array.
                                    if (name.Equals("Row")) {
                                        for (int childIndex = 0; childIndex < current.GetChildren().w(); childIndex++) {
                                            if (!current.GetChild(childIndex).GetElementName().Equals("Row")) {
                                                JsonElement sibling = current.GetChild(childIndex);
                                                JsonElement copy = new JsonElement(sibling.GetElementName(), sibling.GetValue(), sibling.GetElementType());
                                                sibling.SetElementName("Row");
                                                sibling.SetValue("");
                                                sibling.SetElementType(JsonElement.TypeArray);
                                                sibling.AddChild(copy);
                                            }
                                        }
                                        if(current.GetElementType()==JsonElement.TypeObject) { //Could be undefined if a child wth the same name reverts it to undefined
                                            current.SetElementType(JsonElement.TypeArray);
                                        }
                                        child = new JsonElement(name, !isLast ? "" : nodeValue, type < JsonElement.TypeObject ? JsonElement.TypeObject : type);
                                    } else {
                                        // Intermediate steps become object containers, and a Row
                                        // parent that gains a named child becomes an object.
                                        if (!isLast) {
                                            if (current.GetElementName().Equals("Row")) {
                                                current.SetElementType(JsonElement.TypeObject);
                                            }
                                            child = new JsonElement(name, "", JsonElement.TypeObject);
                                        }
                                        else {
                                            if (type == JsonElement.TypeArray) {
                                                current.SetElementType(JsonElement.TypeObject);
                                            }
                                            child = new JsonElement(name, nodeValue, type);
                                        }
                                    }
                                }
                                // The new child becomes the cursor for the next step.
                                current.AddChild(child);
                                current = child;

                            } else {
                                if (matchIndex == predicate) { //found the match
                                    if (isLast) {
                                        current = current.GetChild(lastMatch);
                                        current.SetValue(nodeValue);
                                    }
                                    else {
                                        current = current.GetChild(lastMatch);
                                    }
                                }
                                else if (matchIndex == predicate - 1) {
                                    JsonElement existing = current.GetChild(lastMatch); //last one
                                    // A repeated Row becomes a new Row sibling, which gets a value
                                    // child only at the last step.
                                    if (name.Equals("Row")) { //new one
                                        JsonElement child = new JsonElement("Row", "", type < JsonElement.TypeObject ? JsonElement.TypeObject : type);
                                        if (isLast) {
                                            child.AddChild(new JsonElement("", nodeValue, type));
                                        }
                                        current.AddChild(child);
                                        current = child;
                                    }
                                    else if (isLast && type == JsonElement.TypeArray) { //Value is Array
                                        JsonElement child = current.GetChild(lastMatch);
                                        if(child.GetChildren().w() > 0 && child.GetChild(0).GetElementName().Equals("Row") ) {
                                            child = new JsonElement("Row", "", JsonElement.TypeArray);
                                            child.AddChild(new JsonElement("", nodeValue));
                                        }
                                        else {
                                            child = new JsonElement("", nodeValue);
                                        }
                                        current.GetChild(lastMatch).AddChild(child);
                                    }
                                    else if (isLast && existing.GetChildren().w() == 0 && existing.GetElementType() != JsonElement.TypeArray) { //Value is Array.  Driven by value.
                                        JsonElement firstValue = new JsonElement("", existing.GetValue(), existing.GetElementType());
                                        existing.SetValue("");
                                        existing.SetElementType(JsonElement.TypeArray);
                                        existing.AddChild(firstValue);
                                        JsonElement child = new JsonElement("", nodeValue, type);
                                        existing.AddChild(child);
                                    }
                                    else {
                                        // Other repeats become a new same-named sibling, which the
                                        // walk continues into.
                                        JsonElement child = new JsonElement(name, nodeValue, type);
                                        current.AddChild(child);
                                        current = child;
                                    }
                                }
                                else {
                                    // The index skips more than one occurrence. At the last step
                                    // the last match only gets the type and no value is stored; at
                                    // other steps the call fails.
                                    if (isLast) {//Array is required so make it so
                                        current = current.GetChild(lastMatch);
                                        current.SetElementType(type);
                                    }
                                    else {
                                        throw new RfcException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
                                    }                                   
                                }                                                               
                            }
                        }
                    }
                }
                current = null;
            } catch (RfcException ex) {
                // RfcException from ParseIndex or from a skipped index is rewrapped with a
                // prefixed message. Any other exception passes through unchanged, and the finally
                // block still resets the cursor.
                throw new ConnectorException("Error adding XPath: " + ex.c());
            } finally {
                current = null;
            }
        }

        /// <summary>
        /// Parses the text between the first '[' and the first ']' as an integer, or uses "0" when
        /// either bracket is missing. Item[2] gives 2, and Item[x] raises RfcException.
        /// </summary>
        private int ParseIndex(string element) {
            int open = element.IndexOf('[');
            int close = element.IndexOf(']');
            string index = "0";
            if (open >= 0 && close >= 0) {
                index = StringSlicer.p(element, open + 1, close);
            }
            int result;
            try {
                result = CommonHelpers.ParseInteger(index);
            } catch(Exception) {
                throw new RfcException("JsonWriter Error","Illegal XPath, predicate only supports indicies. XPath="+element);
            }
            return result;
        }

        /// <summary>
        /// null stays null. Other values are escaped only when encodeValues is set.
        /// </summary>
        private string EncodeValue(string value) {
            string result;

            if (value == null) {
                result = value;
            } else if (encodeValues) {
                result = CommonHelpers.EscapeJson(value);
            } else {
                result = value;
            }

            return result;
        }

        /// <summary>
        /// Returns the text before the first '[': Item[2] gives Item, and a step without a bracket
        /// is returned unchanged.
        /// </summary>
        private string StripPredicate(string element) {
            int open = element.IndexOf('[');
            string name;
            if (open >= 0) {
                name = StringSlicer.p(element, 0, open);
            } else {
                name = element;
            }
            return name;
        }

        /// <summary>
        /// Serializes every root in insertion order. Output that is exactly [] or {} is returned as
        /// an empty string.
        /// </summary>
        public override string ToString() {
            TextBuilder builder = new TextBuilder();
         
            for (int index = 0; index < this.roots.w(); index++) {
                ((JsonElement)this.roots.g(index)).WriteTo("", builder, includeNames);
            }
            string result;
            if (builder.ToString().Equals("[]") || builder.ToString().Equals("{}")) {
                result = "";
            }
            else {
                result = builder.ToString();
            }
            return result;
        }
    }
}
