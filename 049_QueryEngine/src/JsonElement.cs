namespace QueryEngine {
    using System;

    /// <summary>
    /// One element of a JSON output tree: a name, a raw value, one of the six element kinds below
    /// and an ordered batch of child elements.
    /// </summary>
    internal class JsonElement {
        public static int ElementUnset = 0;
        public static int ElementSingle = 1;
        public static int ElementPair = 2;
        public static int ElementGroup = 3;
        public static int ElementObject = 4;
        public static int ElementList = 5;
        private string name;
        private string value;
        private int kind;
        private CellBatch children;

        /// <summary>
        /// The default element is an unnamed group with an empty child batch.
        /// </summary>
        public JsonElement() : this(null, null, ElementGroup, null) {
        }

        public JsonElement(string name, string value, int kind, CellBatch children) {
            SetName(name);
            SetValue(value);
            SetKind(kind);
            if (children == null) {
                this.children = new CellBatch();
            } else {
                // A named parent is required once children exist, because WriteTo writes child
                // keys under this element's name.
                if (StringUtil.yv(name) && children.u() > 0) {
                    throw new SinkException("JsonElement Error", "You must specify an element name.");
                }
                this.children = children;
            }
        }

        /// <summary>
        /// Gets the name associated with this jsonElement
        /// </summary>
        /// <returns> String containing this nodes name/key value </returns>
        public string GetName() {
            string result = name;
            return result;
        }

        /// <summary>
        /// Sets the String value associated with this JsonElements name. 
        /// </summary>
        /// <param name="name">
        ///             representing the name to be set. </param>
        public void SetName(string name) {
            // During construction children is still null, so an empty name is allowed there; after
            // construction SetName rejects an empty name.
            if (children != null && StringUtil.yv(name)) {
                throw new SinkException("JsonElement Error", "You must specify an element name.");
            }
            // An empty name is stored as "", never null, so GetName().Equals calls in WriteTo do
            // not need a null check.
            if (StringUtil.yv(name)) {
                this.name = "";
            } else {
                this.name = name;
            }
        }

        /// <summary>
        /// Returns the value associated with this json element or null if not set.
        /// </summary>
        /// <returns> String containing this nodes stored value. </returns>
        public string GetValue() {
            string result = value;
            return result;
        }

        /// <summary>
        /// Returns a string representation of this JsonElements value, ensures
        /// that any necessary values are quoted.
        /// </summary>
        /// <returns> String repreentation of this value. </returns>
        public string GetFormattedValue() {
            string result;
            // Unset elements are quoted through StringUtil.yn; an empty string on an unset or
            // group element is written as "" so the output still holds a value.
            if (kind == ElementUnset && !StringUtil.yv(value)) {
                result = StringUtil.yn(value);
            } else if ((kind == ElementUnset || kind == ElementGroup) && "".Equals(value)) {
                result = "\"\"";
            } else {
                result = value;
            }
            return result;
        }

        /// <summary>
        /// Sets the String value to be associated with this JsonElement.
        /// </summary>
        /// <param name="value">
        ///           value to be set. </param>
        public void SetValue(string value) {
            this.value = value;
        }

        /// <summary>
        /// Returns the type of JSON element stored by this object instance.
        /// <p>
        /// The integer value returned from this method can be compared with the
        /// static variables from this JsonElement class.
        /// </p>
        /// </summary>
        /// <returns> int representing one of the JSON element types. </returns>
        public int GetKind() {
            int result = kind;
            return result;
        }

        /// <summary>
        /// Used to set the type of element being maintained by this instance.
        /// </summary>
        /// <param name="kind">
        ///           type value. </param>
        public void SetKind(int kind) {
            // Only kinds 0 to 5, matching ElementUnset through ElementList, are accepted.
            if (kind < 0 || kind > 5) {
                throw new SinkException("JsonElement Error", "Invalid JsonElement type.");
            }
            this.kind = kind;
        }

        /// <summary>
        /// Returns a CArray containing the JsonElements values stored.
        /// </summary>
        /// <returns> CArray containing the child elements. </returns>
        public CellBatch GetChildren() {
            CellBatch result = children;
            return result;
        }

        /// <summary>
        /// Returns the JsonElement value associated at the internal array index
        /// value specified. Obivously, the element kind should be
        /// checked before using this method.
        /// </summary>
        /// <param name="index">
        ///           index into the internal CArray. </param>
        /// <returns> JsonElement containing a single JSON element value. </returns>
        public JsonElement GetChild(int index) {
            JsonElement child = (JsonElement) children.k(index);
            return child;
        }

        /// <summary>
        /// Used to parse an instance of this JsonElementobject into the machine
        /// readable format, as well as appending this element to another StringBuffer
        /// instance.
        /// </summary>
        /// <param name="indent">
        ///           containing an indentation value; provided in prettyprint mode. </param>
        /// <param name="builder">
        ///           instance reference representing a machine readable JsonElement
        ///           object instance. </param>
        /// <param name="prettyPrint">
        ///           value; should the elements be pretty printed with new lines? </param>
        public void WriteTo(string indent, TextBuilder builder, bool prettyPrint) {
            // Writes this element and its children as JSON text. Indentation grows by two spaces
            // per level only when prettyPrint is true.
            bool hasChildren = this.GetChildren().u() > 0;
            string newLine = prettyPrint ? "\r\n" : "";
            // A line break goes before every element except the first in the builder, so the
            // output never starts with an empty line.
            if (builder.k() > 0) {
                builder.NV(newLine);
            }
            // An unnamed leaf is written as a bare value, as in an array entry, and only unset
            // leaves get quotes.
            if (!hasChildren && StringUtil.yv(this.GetName())) {
                builder.NV(indent);
                if (this.GetKind() == ElementUnset) {
                    builder.NV("\"");
                }
                builder.NV(GetValue());
                if (this.GetKind() == ElementUnset) {
                    builder.NV("\"");
                }
            } else {
                // "Row" is a wrapper name: it opens an array when its first child is also a Row,
                // opens an object for ElementObject, and otherwise writes no bracket of its own.
                if (this.GetName().Equals("Row")) {
                    if (hasChildren && GetChild(0).GetName().Equals("Row")) {
                        builder.NV(indent).NV("[");
                    } else if (this.GetKind() == ElementObject) {
                        builder.NV(indent).NV("{");
                    } else if (prettyPrint) {
                        indent = StringUtil2.S(indent, 2);
                        // In pretty mode a bare Row wrapper removes the last two characters
                        // already written and shortens the indent by two, so its children sit at
                        // the parent's level.
                        builder.f(builder.k() - 2);
                    }
                } else {
                    // A key is written only when something is already in the builder, so the
                    // outermost element never gets a "name": prefix.
                    if (builder.k() > 0) {
                        builder.NV(indent).NV("\"");
                        // The EmptyMarker name stands for an empty key and writes "":.
                        if (!this.GetName().Equals(JsonNodeItem.EmptyMarker)) {
                            builder.NV(this.GetName());
                        }
                        builder.NV("\":");
                        if (prettyPrint) {
                            builder.NV(" ");
                        }
                    }
                    // Brackets are skipped when an ElementObject value already starts with "{", so
                    // embedded raw JSON is not wrapped twice.
                    if ((this.GetKind() == ElementList && StringUtil.yv(value)) || (this.GetKind() != ElementObject && hasChildren && GetChild(0).GetName().Equals("Row"))) {
                        builder.NV("[");
                    } else if ((this.GetKind() == ElementObject && (StringUtil.yv(GetValue()) || GetValue().IndexOf('{') != 0)) || hasChildren) {
                        builder.NV("{");
                    }
                }

                if (!hasChildren) {
                    if (value != null) {
                        builder.NV(GetFormattedValue());
                    }
                    if (this.GetKind() == ElementList && StringUtil.yv(value)) {
                        builder.NV("]");
                    } else if (this.GetKind() == ElementObject && (StringUtil.yv(GetValue()) || GetValue().LastIndexOf('}') != GetValue().Length - 1)) {
                        builder.NV("}");
                    }
                } else {
                    for (int index = 0; index < this.GetChildren().u(); index++) {
                        if (index > 0) {
                            builder.NV(",");
                        }
                        if (!prettyPrint) {
                            GetChild(index).WriteTo("", builder, prettyPrint);
                        } else {
                            GetChild(index).WriteTo(indent + "  ", builder, prettyPrint);
                        }
                    }
                    // The closing bracket is chosen by the same tests used for the opening one;
                    // these two blocks must stay in step or the output will be unbalanced.
                    if (this.GetName().Equals("Row")) {
                        if (hasChildren && GetChild(0).GetName().Equals("Row")) {
                            builder.NV(newLine).NV(indent).NV("]");
                        } else if (this.GetKind() == ElementObject) {
                            builder.NV(newLine).NV(indent).NV("}");
                        }
                    } else {
                        if ((this.GetKind() == ElementList && StringUtil.yv(value)) || (this.GetKind() != ElementObject && hasChildren && GetChild(0).GetName().Equals("Row"))) {
                            builder.NV(newLine).NV(indent).NV("]");
                        } else if (this.GetKind() == ElementObject || hasChildren) {
                            builder.NV(newLine).NV(indent).NV("}");
                        }
                    }
                }
            }
        }
    }
}
