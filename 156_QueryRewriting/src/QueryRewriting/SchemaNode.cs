/*
 * Builds a tree of schema nodes, each with a name, description, kind code, occurrence bounds,
 * recursion flag and sequence number. AddChild links a child to its parent, and the typed
 * accessors cast a child by index to SegmentDefinition, DefinitionItem or LoopDefinition without
 * looking at its kind. The Report methods turn a missing node or a wrong occurrence count into
 * TransformRecord calls on an IRecordTransformer. ToXml and AddChildrenXml let subclasses
 * serialize themselves together with their children.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    /// Similar to EDINodeSegment, but used to create a hierarchy that
    /// reflects the real hierarchy of an EDI document (e.g. contains
    /// multiple loop indicators with multiple segments, some of which
    /// can repeat, and others which do not).
    /// </summary>
    internal class SchemaNode : Asn1Base
    {
        private SchemaNode parent;
        /// <summary>
        /// Both bounds default to 1; IsOptional is true for a minimum of 0 or below, and a maximum
        /// of 0 or below switches off the upper check in ReportOccurrenceError.
        /// </summary>
        private int minOccurs;
        private int maxOccurs;
        /// <summary>
        /// Kind 2 is what IsLoopAt and both Report methods treat as a loop, and kind 3 is what
        /// IsSegmentAt tests for; the constructor sets 1, which selects code 30 in ReportMissing.
        /// </summary>
        private int kind;
        private bool recursive;
        private int sequence;

        private IList<SchemaNode> children = new List<SchemaNode>();

        private string name = "";

        private string description = "";

        public SchemaNode()
        {
            kind = 1;
            this.parent = null;
            minOccurs = 1;
            maxOccurs = 1;
            this.recursive = false;
            this.sequence = -1;
        }

        public void Initialize(int d)
        {
            // Clears the children and restores every default, so a node reused after Initialize
            // keeps no earlier parent, name or bounds.
            children.Clear();
            this.name = "";
            this.description = "";
            this.parent = null;
            this.minOccurs = 1;
            this.maxOccurs = 1;
            this.recursive = false;
            this.sequence = -1;
            this.kind = d;
        }

        public int GetKind()
        {
            return this.kind;
        }

        public virtual string GetTag()
        {
            string tag = "";
            return tag;
        }

        public string GetName()
        {
            return this.name;
        }

        public void SetName(string d)
        {
            this.name = d;
        }

        public int GetMinOccurs()
        {
            return this.minOccurs;
        }

        public void SetMinOccurs(int d)
        {
            this.minOccurs = d;
        }

        public int GetMaxOccurs()
        {
            return this.maxOccurs;
        }

        public void SetMaxOccurs(int d)
        {
            this.maxOccurs = d;
        }

        public bool IsOptional()
        {
            return this.GetMinOccurs() <= 0;
        }

        public bool IsRecursive()
        {
            return this.recursive;
        }

        public void SetRecursive(bool d)
        {
            this.recursive = d;
        }

        public int GetSequence()
        {
            return this.sequence;
        }

        public void SetSequence(int d)
        {
            this.sequence = d;
        }

        public string GetDescription()
        {
            return this.description;
        }

        public void SetDescription(string d)
        {
            this.description = d;
        }

        public SchemaNode GetParent()
        {
            return this.parent;
        }

        protected internal void SetParent(SchemaNode d)
        {
            this.parent = d;
        }

        public int GetChildCount()
        {
            return children.Count;
        }

        public void AddChild(SchemaNode d)
        {
            // The parent link is set before the add; a node added twice appears twice, and its
            // parent is the node it was last added to.
            d.SetParent(this);
            children.Add(d);
        }

        public SchemaNode GetChild(int d)
        {
            // Out-of-range indices throw from the List indexer; the null checks in IsLoopAt and
            // IsSegmentAt only catch null entries.
            SchemaNode s = children[d];
            return s;
        }

        public SegmentDefinition GetSegmentAt(int d)
        {
            return (SegmentDefinition) GetChild(d);
        }

        public DefinitionItem GetCompositeAt(int d)
        {
            return (DefinitionItem)GetChild(d);
        }

        public LoopDefinition GetElementAt(int d)
        {
            return (LoopDefinition)GetChild(d);
        }

        public bool IsLoopAt(int d)
        {
            SchemaNode s = GetChild(d);
            return ((s != null) && (s.GetKind() == 2));
        }

        public bool IsSegmentAt(int d)
        {
            SchemaNode s = GetChild(d);
            return ((s != null) && (s.GetKind() == 3));
        }

      public void ReportMissing(IRecordTransformer d, int g, string h, int o, int r)
        {
            if (d == null)
            {
                return;
            }
            // Example: a kind 2 node named N1 whose tag is N1 gives "The loop N1 with tag N1 is
            // required, but was not found."; a non-empty h is appended to that text.
            string diagMsg = "The " + ((this.GetKind() == 2) ? "loop" : "segment") + " " + this.GetName() + " with tag " + this.GetTag() + " is required, but was not found.";
            if (!EdiStringHelper.p(h))
            {
                diagMsg = diagMsg + "(Error processing segment: " + h + ")";
            }
            // Only kind 1 uses record code 30 with "3"; every other kind, loops included, uses 31
            // with "I7". g, h, o and r are passed straight through.
            if (this.GetKind() == 1)
            {
                d.TransformRecord(30, diagMsg, g, h, "000", "3", "", 0, o, r);
            }
            else
            {
                d.TransformRecord(31, diagMsg, g, h, "000", "I7", "", 0, o, r);
            }
        }

        public void ReportOccurrenceError(IRecordTransformer d, int g, int h, string o, int r, int s)
        {
            if (d == null)
            {
                return;
            }
            string diagMsg = ((this.GetKind() == 2) ? "Loop" : "Segment") + " " + this.GetName();
            // g is the occurrence count. The upper check fires only at exactly the maximum plus
            // one: with a maximum of 3, a count of 4 is reported and 5 is not. The minimum is
            // checked only when the upper branch did not match.
            if ((this.GetMaxOccurs() > 0) && (g == (this.GetMaxOccurs() + 1)))
            {
                diagMsg = diagMsg + " has more occurrences that allowed by schema (" + this.GetMaxOccurs() + ")";
                d.TransformRecord(32, diagMsg, h, o, "000", (this.GetKind() == 2) ? ("4") : ("5"), "", 0, r, s);
            }
            else if (g < this.GetMinOccurs())
            {
                diagMsg = diagMsg + " has fewer occurrences that allowed by schema (" + this.GetMinOccurs() + ")";
                d.TransformRecord(33, diagMsg, h, o, "000", (this.GetKind() == 2) ? ("I7") : ("I8"), "", 0, r, s);
            }
        }

      public override String ToString()
        {
            return GetTag() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "]";
        }

        public virtual XmlElement ToXml()
        {
            XmlElement k6 = null;
            return k6;
        }

        protected internal void AddChildrenXml(XmlElement d)
        {
            // Each child's ToXml result goes to X in child order, including the null that the base
            // ToXml returns for nodes that do not override it.
            for (int i = 0; i < GetChildCount(); i++)
            {
                d.X(GetChild(i).ToXml());
            }
        }
    }
}
