/*
 * Models a schema as a tree of nodes with a name, tag text, occurrence bounds and a level; the
 * checks here treat level 1 as a segment, 2 as a loop and 3 as a group. AddChild adds children and
 * sets the parent link, and children are read back by index, with typed casts where needed. Nodes
 * report missing or out-of-range occurrences to an ErrorSink and build XML through BuildElement,
 * which LoopGroup overrides to emit a loop element holding its children's elements.
 */
using System.Collections.Generic;
using System.Xml;
using Compression;
using System.Xml.Schema;
using System.Collections;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace Compression
{
    internal class SchemaNode : AmqpEndpoint
    {
        private System.Collections.Generic.IList<SchemaNode> children = new System.Collections.Generic.List<SchemaNode>();
        private SchemaNode parent = null;
        private int minOccurs;
        private int maxOccurs;
        private int level;
        private bool visited;
        /// <summary>
        /// position starts at -1 and changes only through SetPosition; visited starts false and
        /// changes only through SetVisited.
        /// </summary>
        private int position;
        private string name = "";
        private string tag = "";

        /// <summary>
        /// A plain node starts at level 1 with bounds [1,1]; LoopGroup sets level 3 through Reset.
        /// </summary>
        public SchemaNode()
        {
            level = 1;
            parent = null;
            minOccurs = 1;
            maxOccurs = 1;
            visited = false;
            position = -1;
        }

        /// <summary>
        /// Returns every field to the constructor defaults except level, which becomes nodeLevel.
        /// Removed children still point to this node as their parent.
        /// </summary>
        public void Reset(int nodeLevel)
        {
            children.Clear();
            name = "";
            tag = "";
            parent = null;
            minOccurs = 1;
            maxOccurs = 1;
            visited = false;
            position = -1;
            level = nodeLevel;
        }

        public int GetLevel()
        {
            int result = level; return result;
        }

        public virtual string DescribeTag()
        {
            string result = ""; return result;
        }

        public string GetName()
        {
            string result = name; return result;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public int GetMinOccurs()
        {
            int result = minOccurs; return result;
        }

        public void SetMinOccurs(int value)
        {
            minOccurs = value;
        }

        public int GetMaxOccurs()
        {
            int result = maxOccurs; return result;
        }

        public void SetMaxOccurs(int value)
        {
            maxOccurs = value;
        }

        /// <summary>
        /// A minOccurs of 0 or below makes the node optional.
        /// </summary>
        public bool IsOptional()
        {
            bool result = this.GetMinOccurs() <= 0; return result;
        }

        public bool IsVisited()
        {
            bool result = visited; return result;
        }

        public void SetVisited(bool value)
        {
            visited = value;
        }

        public int GetPosition()
        {
            int result = position; return result;
        }

        public void SetPosition(int value)
        {
            position = value;
        }

        public string GetTag()
        {
            string result = tag; return result;
        }

        public void SetTag(string value)
        {
            tag = value;
        }

        public SchemaNode GetParent()
        {
            SchemaNode result = parent; return result;
        }

        protected internal void SetParent(SchemaNode value)
        {
            parent = value;
        }

        public int GetChildCount()
        {
            int result = children.Count; return result;
        }

        /// <summary>
        /// Setting the parent before adding keeps GetParent consistent with the child list; adding
        /// the same child twice puts it in the list twice.
        /// </summary>
        public void AddChild(SchemaNode child)
        {
            child.SetParent(this);
            children.Add(child);
        }

        /// <summary>
        /// An index outside 0 to GetChildCount()-1 throws from the list indexer, so callers need to
        /// check the count first.
        /// </summary>
        public SchemaNode GetChild(int index)
        {
            SchemaNode child = children[index]; return child;
        }

        /// <summary>
        /// These casts throw InvalidCastException when the child at index is not of the named type.
        /// </summary>
        public EdiSegmentDescriptor GetSegmentChild(int index)
        {
            EdiSegmentDescriptor child = (EdiSegmentDescriptor)GetChild(index); return child;
        }

        public LoopNode GetLoopChild(int index)
        {
            LoopNode child = (LoopNode)GetChild(index); return child;
        }

        public LoopGroup GetGroupChild(int index)
        {
            LoopGroup child = (LoopGroup)GetChild(index); return child;
        }

        /// <summary>
        /// The null test only covers a null entry in the list; a bad index still throws inside
        /// GetChild.
        /// </summary>
        public bool IsChildLoop(int index)
        {
            SchemaNode child = GetChild(index);
            bool result = child != null && child.GetLevel() == 2; return result;
        }

        public bool IsChildGroup(int index)
        {
            SchemaNode child = GetChild(index);
            bool result = child != null && child.GetLevel() == 3; return result;
        }

        /// <summary>
        /// Nothing is reported when errors is null. Level 1 uses code 30 with "3" and every other
        /// level uses code 31 with "I7"; the segment text is appended when EdiStringUtil.Q returns
        /// false for it.
        /// </summary>
        public void ReportMissing(ErrorSink errors, int index, string segment, int line, int column)
        {
            if (errors == null) return;
            string message = "The " + ((GetLevel() == 2) ? "loop" : "segment") + " " + GetName() + " with tag " + DescribeTag() + " is required, but was not found.";
            if (!EdiStringUtil.Q(segment))
            {
                message = message + "(Error processing segment: " + segment + ")";
            }

            if (GetLevel() == 1)
            {
                errors.U(30, message, index, segment, "000", "3", "", 0, line, column);
            }
            else
            {
                errors.U(31, message, index, segment, "000", "I7", "", 0, line, column);
            }
        }

        public void ReportOccurrenceError(ErrorSink errors, int occurrences, int index, string segment, int line, int column)
        {
            if (errors == null) return;
            string message = ((GetLevel() == 2) ? "Loop" : "Segment") + " " + GetName();
            // The upper bound fires only when maxOccurs is positive and occurrences is exactly
            // maxOccurs + 1. E.g. with maxOccurs 5, the 6th occurrence reports and the 7th does
            // not. The lower bound is checked only when the upper one did not fire.
            if (GetMaxOccurs() > 0 && occurrences == GetMaxOccurs() + 1)
            {
                message = message + " has more occurences that allowed by schema (" + GetMaxOccurs() + ")";
                errors.U(32, message, index, segment, "000", (GetLevel() == 2) ? "4" : "5", "", 0, line, column);
            }
            else if (occurrences < GetMinOccurs())
            {
                message = message + " has fewer occurences that allowed by schema (" + GetMinOccurs() + ")";
                errors.U(33, message, index, segment, "000", (GetLevel() == 2) ? "I7" : "I8", "", 0, line, column);
            }
        }

        public override string ToString()
        {
            // E.g. tag ST with bounds 0 and 5 gives ST[0,5].
            string result = DescribeTag() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "]";
            return result;
        }

        /// <summary>
        /// The base node builds no element and returns null; subclasses that should appear in the
        /// XML override this.
        /// </summary>
        public virtual XmlNode BuildElement()
        {
            XmlNode result = null;
            return result;
        }

        /// <summary>
        /// Each child's BuildElement result is passed to element.m in child order.
        /// </summary>
        protected internal void AddChildElements(XmlNode element)
        {
            for (int i = 0; i < GetChildCount(); i++)
            {
                element.m(GetChild(i).BuildElement());
            }
        }
    }

    /// <summary>
    /// A level-3 node named "*" that takes its tag from its first child.
    /// </summary>
    internal sealed class LoopGroup : SchemaNode
    {
        public LoopGroup()
        {
            Reset(3);
            SetName("*");
        }

        /// <summary>
        /// Takes the first child's tag, going down through nested groups; with no children the tag
        /// is empty. E.g. a group whose first child is a group led by ST also describes itself as
        /// ST.
        /// </summary>
        public override string DescribeTag()
        {
            string result;
            if (GetChildCount() > 0 && IsChildGroup(0))
            {
                result = GetGroupChild(0).DescribeTag();
            }
            else if (GetChildCount() > 0)
            {
                result = GetChild(0).DescribeTag();
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Braces mark a group in the text form, e.g. { ST[1,1] }.
        /// </summary>
        public override string ToString()
        {
            string result = "{ " + DescribeTag() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "] }";
            return result;
        }

        /// <summary>
        /// The loop element gets name, minOccurs and maxOccurs attributes, followed by the
        /// children's elements in order.
        /// </summary>
        public override XmlNode BuildElement()
        {
            HeaderCollection attributes = new HeaderCollection();
            attributes.Add(ElementFactory.j("name", GetName()));
            attributes.Add(ElementFactory.i("minOccurs", GetMinOccurs()));
            attributes.Add(ElementFactory.i("maxOccurs", GetMaxOccurs()));
            XmlNode element = ElementFactory.j("loop", attributes, "");
            AddChildElements(element);
            XmlNode result = element;
            return result;
        }
    }

}
