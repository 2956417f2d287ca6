namespace QueryEngine {
    using System;

    /// <summary>
    /// Generic typed node tree; TNode is the concrete subclass, so CopyNode can build child copies
    /// of the right type.
    /// </summary>
    internal abstract class JsonNode<TNode> {
        public static int ValueObject = NodeTypeCodes.ObjectKind;
        public static int TypeRoot = NodeTypeCodes.ObjectRoot;
        public static int TypeArray = NodeTypeCodes.ArrayRoot;
        public static int TypeNull = NodeTypeCodes.NullRoot;
        public static int ValueNumber = NodeTypeCodes.PrimitiveKind;
        public static int ValueText = NodeTypeCodes.TextKind;
        public static int TypeReference = NodeTypeCodes.ValueRoot;
        public static int ValueBoolean = NodeTypeCodes.ArrayKind;
        public static int ValueNull = NodeTypeCodes.NullKind;
        public static int TypeEmpty = NodeTypeCodes.EmptyKind;
        public static int TypeLiteral = NodeTypeCodes.LiteralKind;
        private int nodeType;
        private string label;
        private string text;
        private int valueType;
        private ValueList<TNode> childNodes;
        private TNode parent;
        /// <summary>
        /// Quote character used by WriteValue; defaults to a double quote and can be changed with
        /// SetQuoteChar.
        /// </summary>
        protected internal char QuoteChar;

        public JsonNode() : this(TypeRoot, null, null, TypeEmpty) {
        }

        public JsonNode(int nodeType, string label, string text, int valueType) : this(nodeType, label, text, valueType, null) {
        }

        public JsonNode(int nodeType, string label, string text, int valueType, ValueList<TNode> source) {
            this.QuoteChar = '\"';
            SetNodeType(nodeType);
            SetLabel(label);
            SetText(text);
            SetValueType(valueType);
            // When a source list is given, every child is deep-copied through CopyNode, so the new
            // node shares no child objects with the source list.
            if (source != null) {
                childNodes = new ValueList<TNode>(source.k());
                for (int index = 0; index < source.k(); index++) {
                    TNode copy = CopyNode((TNode) source.h(index));
                    childNodes.Add(copy);
                }
            } else {
                this.childNodes = new ValueList<TNode>();
            }
        }

        /// <summary>
        /// Returns the underlying CArray instance.
        /// </summary>
        /// <returns> CArray underlying element(s). </returns>
        public ValueList<TNode> GetChildNodes() {
            ValueList<TNode> result = childNodes;
            return result;
        }

        /// <summary>
        /// Returns the object stored at the index value provided.
        /// </summary>
        /// <param name="index">
        ///             into Ctype array being maintained. </param>
        /// <returns> object stored at the index provided. </returns>
        public TNode GetChildNode(int index) {
            TNode result = childNodes.h(index);
            return result;
        }

        /// <summary>
        /// Adds a generic object to the CArray of elements.
        /// </summary>
        /// <param name="node">
        ///           to be added to the internal CArray. </param>
        public void AddChildNode(TNode node) {
            GetChildNodes().Add(node);
        }

        /// <summary>
        /// Clears the CArray instance of any element objects.
        /// </summary>
        public void ClearChildNodes() {
            GetChildNodes().Clear();
        }

        /// <summary>
        /// Used to set an "object" value associated with this Ctype instance.
        /// </summary>
        /// <param name="node">
        ///           reference; maintaining an "object" reference. </param>
        public void SetParent(TNode node) {
            parent = node;
        }

        /// <summary>
        /// Returns an "object" value if maintained by this Ctype instance.
        /// </summary>
        /// <returns> Object if managed by this Ctype instance. </returns>
        public TNode GetParent() {
            TNode result = parent;
            return result;
        }

        /// <summary>
        /// Returns the int representing the type of node that is maintained by this
        /// Ctype instance.
        /// </summary>
        /// <returns> int type representing object type. </returns>
        public int GetNodeType() {
            int result = nodeType;
            return result;
        }

        /// <summary>
        /// Used to set the node type managed by this Ctype instance.
        /// </summary>
        /// <param name="type">
        ///           representing the node type. </param>
        public void SetNodeType(int type) {
            // Accepts 0 to 6 except 5, or 100 to 102; for example 5 and 103 throw. The same rule
            // is used for value types in SetValueType.
            if (!((type < 0 || type > ValueText || type == ValueNumber) && (type < TypeRoot || !(type < TypeNull)))) {
                nodeType = type;
            } else {
                throw new SinkException("JsonElement Error", "Invalid JsonElement node type.");
            }
        }

        /// <summary>
        /// Returns the String name associated with this vtype.
        /// </summary>
        /// <returns> String name. </returns>
        public string GetLabel() {
            string result = label;
            return result;
        }

        /// <summary>
        /// Pass in the String name to use when building this Ctype instance.
        /// </summary>
        /// <param name="name">
        ///           of element. </param>
        public void SetLabel(string name) {
            if (StringUtil.yv(name)) {
                label = "";
            } else {
                label = name;
            }
        }

        /// <summary>
        /// Gets the String value for this Ctype instance.
        /// </summary>
        /// <returns> String value. </returns>
        public string GetText() {
            string result = this.text;
            return result;
        }

        /// <summary>
        /// Allows for the machine safe writing of a Json String to a StringBuffer.
        /// </summary>
        /// <param name="builder">
        ///           to use when machine safely writing this elements value. </param>
        public void WriteValue(TextBuilder builder) {
            // A null text is always written as the literal null, whatever the value type.
            if (valueType == ValueNull || this.text == null) {
                builder.NV("null");
            } else if (valueType == TypeLiteral && !StringUtil.yv(this.text)) {
                builder.NV(QuoteChar);
                StringUtil.Fx(this.text, false, builder);
                builder.NV(QuoteChar);
            } else if ((valueType == TypeLiteral || nodeType == TypeRoot) && "".Equals(this.text)) {
                builder.NV(QuoteChar).NV(QuoteChar);
            } else if (valueType == ValueBoolean) {
                // Boolean text is lowercased, so "True" is written as true.
                builder.NV(this.text.ToLower());
            } else {
                // Anything else, such as numbers, is written unquoted and unescaped.
                builder.NV(this.text);
            }
        }

        /// <summary>
        /// Sets the String value associated with this Ctype instance.
        /// </summary>
        /// <param name="value">
        ///           value; to set internally. </param>
        public void SetText(string value) {
            this.text = value;
        }

        /// <summary>
        /// Returns the type of value being maintained by this Ctype instance.
        /// <p>
        /// Compare this value to the some static variables maintained by this class
        /// to get the type of internal value.
        /// </p>
        /// </summary>
        /// <returns> int representing the value type. </returns>
        public int GetValueType() {
            int result = valueType;
            return result;
        }

        /// <summary>
        /// Used to set the type of value being stored by this Ctype instance.
        /// </summary>
        /// <param name="type">
        ///           representing the type of value being maintained internally. </param>
        public void SetValueType(int type) {
            if (!((type < 0 || type > ValueText || type == ValueNumber) && (type < TypeRoot || !(type < TypeNull)))) {
                valueType = type;
            } else {
                throw new SinkException("JsonElement Error", "Invalid JsonElement value type.");
            }
        }

        public void SetQuoteChar(char quote) {
            this.QuoteChar = quote;
        }

        /// <summary>
        /// Used to return a new instance of this object with contents copied from
        /// the original instance reference provided.
        /// </summary>
        /// <param name="original">
        ///           original instance of the CType to clone. </param>
        /// <returns> Ctype cloned instance of the original. </returns>
        public abstract TNode CopyNode(TNode original);
    }
}
