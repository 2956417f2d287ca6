/*
 * Concrete node for the generic JsonNode tree. Its constructors default the label and text to null
 * and the value type to TypeEmpty, and CopyNode deep-copies a node; the base constructor also
 * applies CopyNode to each node of a source list.
 */
namespace QueryEngine {
    internal class JsonNodeItem : JsonNode<JsonNodeItem> {
        public static string EmptyMarker = "~empty~";

        public JsonNodeItem() : this(TypeRoot, null, null, TypeEmpty) {
        }

        public JsonNodeItem(int nodeType) : this(nodeType, null, null, TypeEmpty) {
        }

        public JsonNodeItem(int nodeType, string label) : this(nodeType, label, null, TypeEmpty) {
        }

        public JsonNodeItem(int nodeType, string label, string text) : this(nodeType, label, text, TypeEmpty) {
        }

        public JsonNodeItem(int nodeType, string label, string text, int valueType) : this(nodeType, label, text, valueType, null) {
        }

        public JsonNodeItem(int nodeType, string label, string text, int valueType, ValueList<JsonNodeItem> source) : base(nodeType, label, text, valueType, source) {
        }

        /// <summary>
        /// Children are copied by recursing into CopyNode, so the whole subtree is duplicated; the
        /// copy's parent stays unset and its QuoteChar is the constructor's double quote.
        /// </summary>
        public override JsonNodeItem CopyNode(JsonNodeItem original) {
            JsonNodeItem copy = new JsonNodeItem(original.GetNodeType(), original.GetLabel(), original.GetText(), original.GetValueType());
            for (int index = 0; index < original.GetChildNodes().k(); index++) {
                copy.AddChildNode(CopyNode((JsonNodeItem) original.GetChildNode(index)));
            }
            JsonNodeItem result = copy;
            return result;
        }
    }
}
