/*
 * Models one node of a tree. A node holds text values, optional attribute name and value lists
 * kept in step, a parent link, and a child list with a name set for lookup. Once frames are
 * pushed, text and attributes go to the newest ElementFrame. They are also kept in the node's own
 * lists only while frameItemCount is 1; for any other count AddValue clears the stored values.
 * Reset empties the node and recursively resets its children so the tree can be reused.
 */
using System.Collections;

namespace DataProvider
{
    internal class PathNode2
    {
        private string name = "";
        private string nameSpace = "";

        /// <summary>
        /// values is created up front, but the attribute lists and children are created only on
        /// first use. That is why HasAttributes and HasChildren test for null.
        /// </summary>
        private RecordList2<string> values = new RecordList2<string>();
        private RecordList2<string> attributeNames = null;
        private RecordList2<string> attributeValues = null;

        private ResultList<ElementFrame> frames = null;
        /// <summary>
        /// Index of the newest frame, or -1 when there are none. PushFrame raises it and only Reset
        /// sets it back.
        /// </summary>
        private int frameIndex = -1;
        /// <summary>
        /// Set to 0 by each PushFrame and raised by each AddFrameValue. AddValue and AddAttribute
        /// test whether it equals 1.
        /// </summary>
        internal int frameItemCount = 0;

        private PathNode2 parent = null;
        private ResultList<PathNode2> children = null;

        private ConnectionProperties<string, int> childNames = null;

        public PathNode2(string qn, string ns) : this(qn, ns, null) { }

        public PathNode2(string qn, string ns, string content)
        {
            this.name = qn;
            nameSpace = ns;

            if (content != null)
            {
                values.Add(content);
            }
        }

        public string GetName()
        {
            return this.name;
        }

        /// <summary>
        /// Returns the namespace given to the constructor.
        /// </summary>
        public string GetValue()
        {
            return nameSpace;
        }

        public RecordList2<string> GetValues()
        {
            return values;
        }

        public void AddValue(string content)
        {
            // With frames, the text is set on the newest frame. The node's own list keeps it only
            // when exactly one frame value was started since the last push; any other count clears
            // all stored values.
            if (frameIndex >= 0)
            {
                frames.K(frameIndex).SetText(content);
                if (frameItemCount == 1)
                {
                    values.Add(content);
                }
                else
                {
                    ClearValues();
                }
            }
            else
            {
                values.Add(content);
            }
        }

        public void ClearValues()
        {
            values.Clear();
        }

        public string GetText()
        {
            // With frames, the text comes from the newest frame.
            if (frameIndex >= 0)
            {
                return frames.K(frameIndex).ToString();
            }
            // Without frames, the text is Xy(0) of the stored values.
            return values.Xy(0);
        }

        public bool HasAttributes()
        {
            return attributeNames != null;
        }

        public RecordList2<string> GetAttributeNames()
        {
            return attributeNames;
        }

        public RecordList2<string> GetAttributeValues()
        {
            return attributeValues;
        }

        /// <summary>
        /// Both lists are created together, so HasAttributes can test just the names list. Names
        /// and values are always added in pairs, which keeps their indexes aligned.
        /// </summary>
        public void AddAttribute(string key, string value)
        {
            if (attributeNames == null)
            {
                attributeNames = new RecordList2<string>();
            }
            if (attributeValues == null)
            {
                attributeValues = new RecordList2<string>();
            }
            if (frameIndex >= 0)
            {
                frames.K(frameIndex).AddAttribute(key, value);
                if (frameItemCount == 1)
                {
                    attributeNames.Add(key);
                    attributeValues.Add(value);
                }
            }
            else
            {
                attributeNames.Add(key);
                attributeValues.Add(value);
            }
        }

        public void ClearAttributes()
        {
            if (attributeNames != null)
            {
                attributeNames.Clear();
            }
            if (attributeValues != null)
            {
                attributeValues.Clear();
            }

            // Setting the lists to null makes HasAttributes false again.
            attributeNames = null;
            attributeValues = null;
        }

        public PathNode2 GetParent()
        {
            return parent;
        }

        public void SetParent(PathNode2 node)
        {
            parent = node;
        }

        public bool HasChildren()
        {
            if (children == null)
            {
                return false;
            }

            return true;
        }

        public ResultList<PathNode2> GetChildren()
        {
            return children;
        }

        /// <summary>
        /// childNames is created together with children, so the two are either both null or both
        /// present. The stored value is always 0; HasChildNamed only uses whether the key is
        /// present.
        /// </summary>
        public void AddChild(PathNode2 node)
        {
            if (children == null)
            {
                children = new ResultList<PathNode2>();
                this.childNames = new ConnectionProperties<string, int>();
            }

            children.Add(node);
            this.childNames.I(node.GetName(), 0);
        }

        public bool HasChildNamed(string qn)
        {
            if (this.childNames == null)
            {
                return false;
            }
            return this.childNames.ContainsKey(qn);
        }

        public bool HasFrames()
        {
            return frameIndex >= 0;
        }

        /// <summary>
        /// Each push adds a new frame with the given isPretty flag and resets frameItemCount.
        /// Frames are added here and discarded only by Reset.
        /// </summary>
        public void PushFrame(string qn, bool isPretty)
        {
            if (frames == null)
            {
                frames = new ResultList<ElementFrame>();
            }
            frames.Add(new ElementFrame(qn, isPretty));

            frameIndex++;
            frameItemCount = 0;
        }

        /// <summary>
        /// Requires a prior PushFrame, since it indexes frames with frameIndex.
        /// </summary>
        public void AddFrameValue(string text)
        {
            frames.K(frameIndex).StartElement(text);
            frameItemCount++;
        }

        public void EndFrame()
        {
            frames.K(frameIndex).EndElement();
        }

        /// <summary>
        /// Empties this node and then resets every child depth first. childNames is cleared only
        /// when children exist, because the two are created together.
        /// </summary>
        public void Reset()
        {
            this.name = "";
            nameSpace = "";
            values.Clear();

            if (frames != null)
            {
                frames.Clear();
            }

            frames = null;
            frameIndex = -1;
            frameItemCount = 0;

            parent = null;

            if (children != null)
            {
                this.childNames.Clear();
                this.childNames = null;
                IEnumerator childEnumerator = children.GetEnumerator();
                while (childEnumerator.MoveNext())
                {
                    PathNode2 child = (PathNode2)childEnumerator.Current;
                    child.Reset();
                }
            }
        }
    }
}
