/*
 * Holds one node of a parsed schema: occurrence limits, repeat count, ordinal, usage, a text
 * value, identifiers and an optional child list. SchemaLoader sets these while reading Segment and
 * Group elements, and EdiConverter reads them back, using GetPath to tell nodes with children from
 * leaves and ResolveName and ResolveCode to pick each output element's name.
 */
using System.Net.Sockets;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Design;

namespace DataProvider
{
    internal sealed class SchemaNode : BaseComponent
    {
        private string segmentId;
        public string GetSegmentId()
        {
            string value = segmentId;
            return value;
        }
        public void SetSegmentId(string value)
        {
            segmentId = value;
        }
        private string referenceName;
        public string GetReferenceName()
        {
            string value = referenceName;
            return value;
        }
        public void SetReferenceName(string value)
        {
            referenceName = value;
        }
        private string label;
        public string GetIsDirectory()
        {
            string value = label;
            return value;
        }
        public void SetLabel(string value)
        {
            label = value;
        }
        /// <summary>
        /// Occurrence limits and repeats default to 1, so a node without these attributes occurs
        /// exactly once; SchemaLoader stores -1 in maxOccurs for "unbounded".
        /// </summary>
        private int minOccurs = 1;
        public int GetMinOccurs()
        {
            int value = minOccurs;
            return value;
        }
        public void SetMinOccurs(int value)
        {
            minOccurs = value;
        }
        private int maxOccurs = 1;
        public int GetMaxOccurs()
        {
            int value = maxOccurs;
            return value;
        }
        public void SetMaxOccurs(int value)
        {
            maxOccurs = value;
        }
        private int ordinal = 0;
        public int GetOrdinal()
        {
            int value = ordinal;
            return value;
        }
        public void SetOrdinal(int value)
        {
            ordinal = value;
        }
        private int usage = 1;
        public int GetUsage()
        {
            int value = usage;
            return value;
        }
        public void SetUsage(int value)
        {
            usage = value;
        }
        private string dataValue;
        public string IsEnabled()
        {
            string value = dataValue;
            return value;
        }
        public void SetValue(string value)
        {
            dataValue = value;
        }
        private int repeats = 1;
        public int GetRepeats()
        {
            int value = repeats;
            return value;
        }
        public void SetRepeats(int value)
        {
            repeats = value;
        }
        /// <summary>
        /// Created on the first AddChild, so GetChildren returns null for a node that never had a
        /// child.
        /// </summary>
        private ItemList children;
        public ItemList GetChildren()
        {
            ItemList value = children;
            return value;
        }
        private string path;
        public string GetPath3()
        {
            string value = path;
            return value;
        }
        public void SetPath(string value)
        {
            this.path = value;
        }
        public void AddChild(SchemaNode child)
        {
            if (children == null)
            {
                children = new ItemList();
            }
            children.Add(child);
        }
        /// <summary>
        /// True only when the child list exists and is not empty.
        /// </summary>
        public bool GetPath()
        {
            bool value = children != null && children.Count > 0;
            return value;
        }
        /// <summary>
        /// A node with children takes its first child's name, recursively, so a loop opened by an
        /// LS segment resolves to "LS"; a leaf uses its segment id and falls back to its reference
        /// name.
        /// </summary>
        public string ResolveName()
        {
            string value;
            if (this.GetPath())
            {
                value = ((SchemaNode)children[0]).ResolveName();
            }
            else if (GetSegmentId() != null)
            {
                value = GetSegmentId();
            }
            else
            {
                value = GetReferenceName();
            }
            return value;
        }
        /// <summary>
        /// Prefers the label, then the reference name, then the segment id, so a leaf with both an
        /// id and a reference gets its reference here but its id from ResolveName.
        /// </summary>
        public string ResolveCode()
        {
            string value;
            if (GetIsDirectory() != null)
            {
                value = GetIsDirectory();
            }
            else if (GetReferenceName() != null)
            {
                value = GetReferenceName();
            }
            else
            {
                value = GetSegmentId();
            }
            return value;
        }
        /// <summary>
        /// Shows the reference name unless StringHelper.yC returns true for it, then the segment id
        /// on the same test, and otherwise the base text.
        /// </summary>
        public override string ToString()
        {
            string value;
            if (StringHelper.yC(GetReferenceName()) == false)
            {
                value = GetReferenceName();
            }
            else if (StringHelper.yC(GetSegmentId()) == false)
            {
                value = GetSegmentId();
            }
            else
            {
                value = base.ToString();
            }
            return value;
        }
    }
}
