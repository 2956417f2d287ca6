/*
 * Collects what SchemaLoader and its helpers read from a schema. It holds definitions keyed by tag
 * in two tables, code lists keyed by field name, the top-level nodes in the order found, and the
 * standard, release and message type. SchemaTreeBuilder reads it back to build the final tree.
 */
namespace ConnectionProperties
{
    using System.Collections;

    internal sealed class SchemaContext : CertificateItemBase
    {
        private Hashtable segmentDefs = new Hashtable();

        private Hashtable elementDefs = new Hashtable();

        private Hashtable codeLists = new Hashtable();

        private NodeList rootNodes = new NodeList();

        /// <summary>
        /// SchemaLoader stores 0 for X12 and 1 for any other agency; SchemaTreeBuilder turns these
        /// into the names X12 and EFACT.
        /// </summary>
        private int standard;

        private string releaseNumber;

        private string messageType;

        public int GetStandard()
        {
            int value = standard;
            return value;
        }

        public void SetStandard(int value)
        {
            standard = value;
        }

        public string GetReleaseNumber()
        {
            string value = releaseNumber;
            return value;
        }

        public void SetReleaseNumber(string value)
        {
            releaseNumber = value;
        }

        public string GetMessageType()
        {
            string value = messageType;
            return value;
        }

        public void SetMessageType(string value)
        {
            messageType = value;
        }

        public void AddSegmentDef(SchemaNode2 node)
        {
            CollectionUtil.Put(segmentDefs, node.GetTag(), node);
        }

        public SchemaNode2 FindSegmentDef(string tag)
        {
            SchemaNode2 node = (SchemaNode2)CollectionUtil.Get(segmentDefs, tag);
            return node;
        }

        public void AddElementDef(SchemaNode2 node)
        {
            CollectionUtil.Put(elementDefs, node.GetTag(), node);
        }

        public SchemaNode2 FindElementDef(string tag)
        {
            SchemaNode2 node = (SchemaNode2)CollectionUtil.Get(elementDefs, tag);
            return node;
        }

        /// <summary>
        /// FieldParser calls this when a Field element closes.
        /// </summary>
        public void AddCodeList(string name, NodeList codes)
        {
            CollectionUtil.Put(codeLists, name, codes);
        }

        public NodeList FindCodeList(string name)
        {
            NodeList codes = (NodeList)CollectionUtil.Get(codeLists, name);
            return codes;
        }

        /// <summary>
        /// Returns the list itself rather than a copy, so nodes added later are visible through it.
        /// </summary>
        public NodeList GetRootNodes()
        {
            NodeList nodes = rootNodes;
            return nodes;
        }

        public void AddRootNode(SchemaNode2 node)
        {
            rootNodes.Add(node);
        }

        public SchemaContext()
        {
        }
    }
}
