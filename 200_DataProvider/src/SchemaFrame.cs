/*
 * Pairs a SchemaNode with the container key it was opened under and a label, and forwards each add
 * or set call into one collection or map on that node. JsonSchemaHandler keeps these frames and
 * compares Key and Label with its current key and member name to decide where a finished node
 * belongs.
 */
using System;

namespace DataProvider
{
    internal sealed class SchemaFrame
    {
        internal string Key;

        internal string Label;

        internal SchemaNode Node;

        internal SchemaFrame(string a, SchemaNode c)
        {
            Key = a;
            Node = c;

            // Label is the node's f, or the key a when f equals "", so a node without f has Label
            // equal to Key, which AttachNode tests for ~empty~ paths.
            Label = c.f.Equals("") ? a : c.f;

            return;
        }

        public void AddPrefixNode(SchemaNode a)
        {
            Node.agx.Add(a);
        }

        public void AddAlternateNode(SchemaNode a)
        {
            Node.agy.Add(a);
        }

        public void SetNamedNode(string a, SchemaNode c)
        {
            Node.a.I(a, c);
        }

        public void AddFollowingNode(SchemaNode a)
        {
            Node.g.Add(a);
        }

        public void AddTrailingNode(SchemaNode a)
        {
            Node.aha.Add(a);
        }

        public void AddBranchNode(SchemaNode a)
        {
            Node.v.Add(a);
        }

        public void AddLeafNode(SchemaNode a)
        {
            Node.A.Add(a);
        }

        public void AddSiblingNode(SchemaNode a)
        {
            Node.b.Add(a);
        }

        public void AddSubNode(SchemaNode a)
        {
            Node.agz.Add(a);
        }

        public void SetPropertyMap(KeyValueMap<string, ItemList<string>> a)
        {
            Node.I = a;
        }

        public void SetMetaValue(string a, string c)
        {
            Node.m.I(a, c);
        }

        public void SetOptionValue(string a, string c)
        {
            Node.H.I(a, c);
        }

        public string GetKey()
        {
            string a = Key;

            return a;
        }

        public SchemaNode GetNode()
        {
            SchemaNode a = Node;

            return a;
        }
    }
}
