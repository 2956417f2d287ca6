/*
 * Base node of a schema tree. Each node holds a kind, name, text, occurrence bounds, a mark flag,
 * a position and an ordered child list whose parent links AddChild sets. Subclasses supply the tag
 * through GetTag and the serialized form through ToDefinition, which CopyChildDefinitions calls on
 * each child in order. ReportMissing and ReportOccurrenceError turn a failed presence or count
 * check into an ErrorHandler call, choosing the code and label from the node's kind.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    internal class SchemaNode3 : KeyBase
    {
        /// <summary>
        /// A new node has kind 1 and bounds 1..1, so it is required exactly once. Position -1 means
        /// no position has been set.
        /// </summary>
        public SchemaNode3()
        {
            kind = 1;
            parent = null;
            minOccurs = 1;
            maxOccurs = 1;
            marked = false;
            position = -1;
        }

        /// <summary>
        /// Reset also empties the child list, so a subclass must call it before adding any
        /// children.
        /// </summary>
        public void Reset(int newKind)
        {
            children.Clear();
            name = "";
            text = "";
            parent = null;
            minOccurs = 1;
            maxOccurs = 1;
            marked = false;
            position = -1;
            kind = newKind;
        }

        public int GetKind()
        {
            var result = kind;
            return result;
        }

        public virtual string GetTag()
        {
            return "";
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public int GetMinOccurs()
        {
            return minOccurs;
        }

        public void SetMinOccurs(int value)
        {
            minOccurs = value;
        }

        public int GetMaxOccurs()
        {
            return maxOccurs;
        }

        public void SetMaxOccurs(int value)
        {
            maxOccurs = value;
        }

        public bool IsOptional()
        {
            var flag = false;
            // For example, minOccurs 0 makes the node optional, and 1 or more does not.
            if (GetMinOccurs() <= 0)
            {
                flag = true;
            }
            return flag;
        }

        public bool IsMarked()
        {
            return marked;
        }

        public void SetMarked(bool flag)
        {
            marked = flag;
        }

        public int GetPosition()
        {
            return position;
        }

        public void SetPosition(int value)
        {
            position = value;
        }

        public string GetText()
        {
            return text;
        }

        public void SetText(string value)
        {
            text = value;
        }

        public SchemaNode3 GetParent()
        {
            return parent;
        }

        protected internal void SetParent(SchemaNode3 node)
        {
            parent = node;
        }

        public int GetChildCount()
        {
            return children.Count;
        }

        public void AddChild(SchemaNode3 node)
        {
            // The parent link is set before the child is stored, so the child already has its
            // parent once it is in the list.
            node.SetParent(this);
            children.Add(node);
        }

        public SchemaNode3 GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// These casts throw InvalidCastException when the child at index is not of the requested
        /// type.
        /// </summary>
        public EdiSchemaGroup GetSegment(int index)
        {
            return (EdiSchemaGroup) GetChild(index);
        }

        public GroupNode GetGroup(int index)
        {
            return (GroupNode) GetChild(index);
        }

        public LoopNode GetLoop(int index)
        {
            return (LoopNode) GetChild(index);
        }

        public bool IsLoopAt(int index)
        {
            // GetChild throws for an index out of range; the null test only covers null entries.
            var node = GetChild(index);
            var flag = node != null && node.GetKind() == 2;
            return flag;
        }

        public bool IsSegmentAt(int index)
        {
            var node = GetChild(index);
            var flag = node != null && node.GetKind() == 3;
            // LoopNode resets itself to kind 3, so this test is true for LoopNode children.
            return flag;
        }

        public void ReportMissing(ErrorHandler errorHandler, int segmentNumber, string segment, int startIndex, int endIndex)
        {
            // With no handler, nothing is reported.
            if (errorHandler == null)
            {
                return;
            }
            var message = string.Concat("The ", GetKind() == 2 ? "loop" : "segment", " ", GetName(),
                " with tag ", GetTag(), " is required, but was not found.");
            // The segment text is appended only when EdiHelper.F(segment) is false.
            if (!EdiHelper.F(segment))
            {
                message = message + "(Error processing segment: " + segment + ")";
            }
            // Kind 1 is reported with code 30 and "3"; every other kind uses code 31 and "I7".
            if (GetKind() == 1)
            {
                errorHandler.r(30, message, segmentNumber, segment, "000", "3", "", 0, startIndex, endIndex);
                return;
            }
            errorHandler.r(31, message, segmentNumber, segment, "000", "I7", "", 0, startIndex, endIndex);
        }

        public void ReportOccurrenceError(ErrorHandler errorHandler, int count, int segmentNumber, string segment, int startIndex, int endIndex)
        {
            if (errorHandler == null)
            {
                return;
            }
            var message = $"{(GetKind() == 2 ? "Loop" : "Segment")} {this.GetName()}";
            // The upper bound is checked only when maxOccurs is positive, and only when the count
            // is exactly one over it. With max 3, a count of 4 reports error 32 but a count of 5
            // does not.
            if (GetMaxOccurs() > 0 && count == GetMaxOccurs() + 1)
            {
                var obj = message;
                var objArray = new object[] {obj, " has more occurences that allowed by schema (", GetMaxOccurs(), ")"};
                message = string.Concat(objArray);
                errorHandler.r(32, message, segmentNumber, segment, "000", GetKind() == 2 ? "4" : "5", "", 0, startIndex, endIndex);
            }
            else if (count < GetMinOccurs())
            {
                var obj2 = message;
                var objArray2 = new object[] {obj2, " has fewer occurences that allowed by schema (", GetMinOccurs(), ")"};
                message = string.Concat(objArray2);
                errorHandler.r(33, message, segmentNumber, segment, "000", GetKind() == 2 ? "I7" : "I8", "", 0, startIndex, endIndex);
            }
        }

        public override string ToString()
        {
            var tag = GetTag();
            var min = GetMinOccurs();
            // Tag "N1" with bounds 0 and 5 gives "N1[0,5]".
            var objArray = new object[] {tag, "[", min, ",", GetMaxOccurs(), "]"};
            var str = string.Concat(objArray);
            return str;
        }

        public virtual EdiSegmentNode ToDefinition()
        {
            EdiSegmentNode definition = null;
            // The base node has no definition of its own; LoopNode overrides this.
            return definition;
        }

        protected internal void CopyChildDefinitions(EdiSegmentNode definition)
        {
            var i = 0;
            while (i < GetChildCount())
            {
                // The children's definitions are appended to the given node in child order.
                definition.A(GetChild(i).ToDefinition());
                i++;
            }
        }

        private SchemaNode3 parent;
        private int minOccurs;
        private int maxOccurs;
        private int kind;
        private bool marked;
        private int position;
        private IList<SchemaNode3> children = new List<SchemaNode3>();
        private string name = "";
        private string text = "";
    }
}
