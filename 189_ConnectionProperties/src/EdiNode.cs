/*
 * Models a tree of schema nodes, each with a name, an occurrence range and an integer kind, and
 * turns that tree into diagnostics and element trees. A parent owns an ordered child list, and
 * AddChild links each added child back to its parent. ReportMissing and ReportOccurrenceError
 * build their messages from the node's kind, name and Tag() and pass them to an IEdiSink; they do
 * nothing when the sink is null. EdiWildcardNode takes its tag from its first child and emits a
 * "loop" element, whose children come from AddChildElements calling BuildElement on each child in
 * order.
 */
namespace ConnectionProperties
{
    using System.Collections.Generic;

    /// <summary>
    /// Kind is 1 by default, and the code treats 2 as a loop and 3 as a wildcard. A node without
    /// overrides has an empty tag and builds a null element.
    /// </summary>
    internal class EdiNode : CertificateItemBase
    {
        private EdiNode parent;
        private System.Collections.Generic.IList<EdiNode> children = new System.Collections.Generic.List<EdiNode>();
        private string name = "";
        private int minOccurs;
        private int maxOccurs;
        private int kind;
        private bool flagged;
        private int position;
        private string usage = "";

        public EdiNode() : base()
        {
            this.kind = 1;
            this.parent = null;
            this.minOccurs = 1;
            this.maxOccurs = 1;
            this.flagged = false;
            this.position = -1;
        }

        /// <summary>
        /// Returns every field to the constructor defaults except kind, which takes the argument.
        /// The children are removed from the list, but their own parent links are left as they are.
        /// </summary>
        public void Reset(int value)
        {
            this.children.Clear();
            this.name = "";
            this.usage = "";
            this.parent = null;
            this.minOccurs = 1;
            this.maxOccurs = 1;
            this.flagged = false;
            this.position = -1;
            this.kind = value;
        }

        public int GetKind()
        {
            int result = this.kind;
            return result;
        }

        public virtual string Tag()
        {
            string result = "";
            return result;
        }

        public string GetName()
        {
            string result = this.name;
            return result;
        }

        public void SetName(string value)
        {
            this.name = value;
        }

        public int GetMinOccurs()
        {
            int result = this.minOccurs;
            return result;
        }

        public void SetMinOccurs(int value)
        {
            this.minOccurs = value;
        }

        public int GetMaxOccurs()
        {
            int result = this.maxOccurs;
            return result;
        }

        public void SetMaxOccurs(int value)
        {
            this.maxOccurs = value;
        }

        /// <summary>
        /// True when minOccurs is 0 or negative; with the default of 1 it is false.
        /// </summary>
        public bool AllowsAbsence()
        {
            bool result = this.GetMinOccurs() <= 0;
            return result;
        }

        public bool IsFlagged()
        {
            bool result = this.flagged;
            return result;
        }

        public void SetFlagged(bool value)
        {
            this.flagged = value;
        }

        public int GetPosition()
        {
            int result = this.position;
            return result;
        }

        public void SetPosition(int value)
        {
            this.position = value;
        }

        public string GetUsage()
        {
            string result = this.usage;
            return result;
        }

        public void SetUsage(string value)
        {
            this.usage = value;
        }

        public EdiNode GetParent()
        {
            EdiNode result = this.parent;
            return result;
        }

        protected internal void SetParent(EdiNode value)
        {
            this.parent = value;
        }

        public int ChildCount()
        {
            int result = this.children.Count;
            return result;
        }

        /// <summary>
        /// SetParent runs before the add, so a null child throws before the list changes. Adding
        /// the same child twice lists it twice.
        /// </summary>
        public void AddChild(EdiNode child)
        {
            child.SetParent(this);
            this.children.Add(child);
        }

        public EdiNode GetChild(int index)
        {
            EdiNode child = this.children[index];
            return child;
        }

        /// <summary>
        /// The three typed getters cast the child at index without checking its kind, so a child of
        /// another type throws InvalidCastException.
        /// </summary>
        public SegmentDefinition GetSegment(int index)
        {
            SegmentDefinition child = (SegmentDefinition)this.GetChild(index);
            return child;
        }

        public LoopDefinition GetField(int index)
        {
            LoopDefinition child = (LoopDefinition)this.GetChild(index);
            return child;
        }

        public EdiWildcardNode GetLoop(int index)
        {
            EdiWildcardNode child = (EdiWildcardNode)this.GetChild(index);
            return child;
        }

        /// <summary>
        /// Kind 2 counts as a loop child. An index outside 0..ChildCount()-1 throws from the list
        /// indexer rather than returning false.
        /// </summary>
        public bool IsLoopChild(int index)
        {
            EdiNode child = this.GetChild(index);
            bool result = child != null && child.GetKind() == 2;
            return result;
        }

        public bool IsWildcardChild(int index)
        {
            EdiNode child = this.GetChild(index);
            bool result = child != null && child.GetKind() == 3;
            return result;
        }

        /// <summary>
        /// Kind 2 nodes are worded as "loop" and all others as "segment". The segment text is
        /// appended only when EdiStrings.D returns false for it. Kind 1 is reported with code 30
        /// and every other kind with code 31, each with its own fixed trailing arguments.
        /// </summary>
        public void ReportMissing(IEdiSink sink, int segmentIndex, string segmentText, int line, int column)
        {
            string message;
            bool flag;
            flag = !(sink == null);
            if (!flag)
            {
                return;
            }

            message = "The " + (this.GetKind() == 2 ? "loop" : "segment") + " " + this.GetName() + " with tag " + this.Tag() + " is required, but was not found.";
            flag = EdiStrings.D(segmentText);
            if (!flag)
            {
                message = (message + "(Error processing segment: " + segmentText + ")");
            }

            flag = !(this.GetKind() == 1);
            if (!flag)
            {
                sink.L(30, message, segmentIndex, segmentText, "000", "3", "", 0, line, column);
            }
            else
            {
                sink.L(31, message, segmentIndex, segmentText, "000", "I7", "", 0, line, column);
            }
        }

        /// <summary>
        /// The upper-bound error fires only when maxOccurs is positive and occurrences is exactly
        /// maxOccurs + 1. With maxOccurs 2, a count of 3 reports code 32, while 4 falls through to
        /// the lower-bound test. A maxOccurs of 0 or less skips the upper check. The lower bound is
        /// tested only when the upper error was not raised, and it reports code 33 for counts below
        /// minOccurs.
        /// </summary>
        public void ReportOccurrenceError(IEdiSink sink, int occurrences, int segmentIndex, string segmentText, int line, int column)
        {
            string message;
            bool flag;
            flag = !(sink == null);
            if (!flag)
            {
                return;
            }

            message = (GetKind() == 2 ? "Loop" : "Segment") + " " + GetName();
            flag = GetMaxOccurs() <= 0 || !(occurrences == (GetMaxOccurs() + 1));
            if (!flag)
            {
                message += (" has more occurences that allowed by schema (" + GetMaxOccurs() + ")");
                sink.L(32, message, segmentIndex, segmentText, "000", this.GetKind() == 2 ? "4" : "5", "", 0, line, column);
            }
            else
            {
                flag = occurrences < GetMinOccurs();
                if (!flag)
                {
                    return;
                }

                message += (" has fewer occurences that allowed by schema (" + GetMinOccurs() + ")");
                sink.L(33, message, segmentIndex, segmentText, "000", this.GetKind() == 2 ? "I7" : "I8", "", 0, line, column);
            }
        }

        /// <summary>
        /// For a default node the base tag is empty, so the result is "[1,1]".
        /// </summary>
        public override string ToString()
        {
            string result;
            result = Tag() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "]";
            return result;
        }

        public virtual ElementNode BuildElement()
        {
            ElementNode result = null;
            return result;
        }

        /// <summary>
        /// Passes each child's BuildElement result to element.C in child order. A child that keeps
        /// the base BuildElement contributes null.
        /// </summary>
        protected internal void AddChildElements(ElementNode element)
        {
            int index = 0;
            while (index < this.ChildCount())
            {
                element.C(this.GetChild(index).BuildElement());
                index++;
            }
        }
    }

    internal sealed class EdiWildcardNode : EdiNode
    {
        /// <summary>
        /// Reset(3) gives the node kind 3, which IsWildcardChild tests for, and the node is then
        /// named "*".
        /// </summary>
        public EdiWildcardNode() : base()
        {
            this.Reset(3);
            this.SetName("*");
        }

        /// <summary>
        /// Uses the tag of the first child, so nested wildcards resolve down to the first
        /// non-wildcard descendant. With no children the tag is empty.
        /// </summary>
        public override string Tag()
        {
            string result;
            if (this.ChildCount() > 0 && this.IsWildcardChild(0))
            {
                result = this.GetLoop(0).Tag();
            }
            else if (this.ChildCount() > 0)
            {
                result = this.GetChild(0).Tag();
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Example: min 0, max 5 and a first child tagged N1 give "{ N1[0,5] }".
        /// </summary>
        public override string ToString()
        {
            string result;
            result = "{ " + Tag() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "] }";
            return result;
        }

        /// <summary>
        /// Emits a "loop" element with name, minOccurs and maxOccurs attributes, then appends the
        /// children in list order.
        /// </summary>
        public override ElementNode BuildElement()
        {
            NodeList attributes = new NodeList();
            attributes.Add((object)XmlNodeFactory.CreateAttribute("name", this.GetName()));
            attributes.Add((object)XmlNodeFactory.CreateIntAttribute("minOccurs", this.GetMinOccurs()));
            attributes.Add((object)XmlNodeFactory.CreateIntAttribute("maxOccurs", this.GetMaxOccurs()));
            ElementNode element = XmlNodeFactory.CreateNode("loop", attributes, "");
            this.AddChildElements(element);
            ElementNode result = element;
            return result;
        }
    }
}
