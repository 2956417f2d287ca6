/*
 * Builds a JSON document as a tree of JsonNode values and renders it as text. BeginObject and
 * AddValue create a node, attach it under the current node and make it the current node. EndObject
 * and EndScope step back to the parent, or mark the writer closed when the current node has no
 * parent. AddProperty attaches a child without moving to it. ToString serializes from the current
 * node and turns an empty top-level container into a result chosen by the NullMode.
 */
using System;

namespace QueryRewriting {

    internal sealed class JsonWriter
    {
        private string sRestServiceName = "";
        private int state = StateRoot;
        /// <summary>
        /// The current node, which new children attach to. It is null until the first BeginObject
        /// or AddValue, so Finish, EndObject, EndScope, AddProperty and ToString throw before then.
        /// </summary>
        private JsonNode logicObject = null;
        /// <summary>
        /// True before anything is written, and true again once an end call reaches a node with no
        /// parent.
        /// </summary>
        private bool isClosed = true;
        private bool isTableSchemaReturned = true;
        private NullMode m_RestServiceResultStructure = NullMode.SKIP_ALL;
        private bool wrapArrayResponseInJSONEnvelope = true;

        public JsonWriter(string _restServiceName, bool _isTableSchemaReturned, NullMode _restServiceResultStructure, bool _wrapArrayResponseInJSONEnvelope)
        { 
            sRestServiceName = _restServiceName;
            isTableSchemaReturned = _isTableSchemaReturned;
            m_RestServiceResultStructure = _restServiceResultStructure;
            wrapArrayResponseInJSONEnvelope = _wrapArrayResponseInJSONEnvelope; 
        }

        public string GetName() {
            return sRestServiceName; 
        }

        public bool IsClosed() {
            return isClosed;
        }

        public override string ToString() {
            // An empty top-level container is returned according to the configured mode.
            TextBuilder sb = new TextBuilder();
            logicObject.toStringHelper("", sb, this.isTableSchemaReturned);
            String sReturn;
            // For example, "{}" yields "" under SKIP_ALL, null under LEGACY and "{}" under any
            // other mode.
            if (this.isEmptyContainer(sb))
            {
                switch (m_RestServiceResultStructure)
                {
                    case NullMode.SKIP_ALL: sReturn = ""; break;
                    case NullMode.LEGACY: sReturn = null; break;
                    case NullMode.NO_ENVELOPE:
                    default:
                        sReturn = sb.ToString();
                        break;
                }
            }
            else
                sReturn = sb.ToString();
            return sReturn;
        }

        private bool isEmptyContainer(TextBuilder sb)
        {
            // This compares the exact text, so "[ ]" with a space has length 3 and counts as
            // non-empty.
            return sb.Length() == 2 && // Shortest legal top-level array we have "[]" and shortest legal top-level object is "{}".
                (sb.charAt(0) == '[' && sb.charAt(1) == ']' || sb.charAt(0) == '{' && sb.charAt(1) == '}');
        }

        public void Finish()
        { 
            logicObject.finish();
        }

        public void BeginObject(String sColumnName) {
            if (logicObject == null) {
                logicObject = new JsonNode(NodeKind.Object, sColumnName);
                state = StateRoot;
            } else {
                JsonNode _logicObject = new JsonNode(NodeKind.Object, sColumnName);
                _logicObject.setParent(logicObject);
                this.logicObject.addChild(_logicObject);
                logicObject = _logicObject;
            }
            isClosed = false;
        }

        public void EndObject() {
            // At the root, the current node is kept so that ToString still renders the whole tree.
            if (logicObject.getParent() != null) {
                logicObject = logicObject.getParent();
            } else {
                isClosed = true;
            }   
        }

        public void AddValue(String sColumnName, bool bValue) {
            if (logicObject == null) {
                // A value written before any object becomes the root node itself.
                logicObject = new JsonNode(NodeKind.Key, sColumnName, (string)null, NodeKind.Bool, (ItemList<JsonNode>)null, bValue);
                state = StateNone;
            } else {
                // This marks a value added directly under a parentless object.
                if (logicObject.getParent() == null && logicObject.getValueType() == NodeKind.Object) {
                    state = StateLeaf;
                }
                JsonNode _logicColumn = new JsonNode(NodeKind.Key, sColumnName, (string)null, NodeKind.Bool, (ItemList<JsonNode>)null, bValue);
                _logicColumn.setParent(logicObject);
                logicObject.addChild(_logicColumn);
                // The value node becomes current, so a matching EndScope is needed before its
                // siblings are added.
                logicObject = _logicColumn;
            }
            isClosed = false;
        }

        public void EndScope() {
            if (logicObject.getParent() != null) {
                logicObject = logicObject.getParent();
            } else {
                isClosed = true;
            }   
        }

        public void AddProperty(String sKey, String sValue) {
            JsonNode _logicColumn = new JsonNode(NodeKind.Property, sKey, sValue);
            // The current node is not moved, so no end call should follow a property.
            logicObject.addChild(_logicColumn);
        }

        public static int StateNone = 0;
        public static int StateRoot = 1;
        public static int StateLeaf = 2;
    }
}
