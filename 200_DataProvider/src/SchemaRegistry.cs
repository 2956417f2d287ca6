/*
 * Shared store that the schema loaders fill and EdiConverter reads: segment and group definitions
 * keyed by segment id, code lists keyed by field name, root nodes in insertion order, and the
 * syntax, version and message type taken from the schema's Meta element. Every table access goes
 * through SystemUtils.SyncSet and SyncGet.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Design;

namespace DataProvider
{
    internal sealed class SchemaRegistry : BaseComponent
    {
        private Hashtable segments = new Hashtable();
        private Hashtable groups = new Hashtable();
        private Hashtable fieldLists = new Hashtable();
        /// <summary>
        /// ApplyMeta sets 0 when the schema's agency is X12 and 1 for any other agency; it is read
        /// back through IsEnabled.
        /// </summary>
        private int syntax;
        private string version;
        public int IsEnabled()
        {
            int value = syntax;
            return value;
        }
        public void SetSyntax(int value)
        {
            syntax = value;
        }
        public string GetVersion()
        {
            String value = version;
            return value;
        }
        public void SetVersion(String value)
        {
            version = value;
        }
        private string messageType;
        public string GetMessageType()
        {
            String value = messageType;
            return value;
        }
        public void SetMessageType(String value)
        {
            messageType = value;
        }
        /// <summary>
        /// Keyed by the node's segment id, so the id must be set before the node is added; AddGroup
        /// follows the same rule.
        /// </summary>
        public void AddSegment(SchemaNode node)
        {
            SystemUtils.SyncSet(segments, node.GetSegmentId(), node);
        }
        public SchemaNode FindSegment(String id)
        {
            var node = (SchemaNode)SystemUtils.SyncGet(segments, id);
            return node;
        }
        public void AddGroup(SchemaNode node)
        {
            SystemUtils.SyncSet(groups, node.GetSegmentId(), node);
        }
        public SchemaNode FindGroup(String id)
        {
            var node = (SchemaNode)SystemUtils.SyncGet(groups, id);
            return node;
        }
        public void AddFieldList(String name, ItemList list)
        {
            SystemUtils.SyncSet(fieldLists, name, list);
        }
        public ItemList FindFieldList(String name)
        {
            var list = (ItemList)SystemUtils.SyncGet(fieldLists, name);
            return list;
        }
        private ItemList rootNodes = new ItemList();
        public ItemList GetRootNodes()
        {
            ItemList list = rootNodes;
            return list;
        }
        public void AddRootNode(SchemaNode node)
        {
            rootNodes.Add(node);
        }
    }
}
