/*
 * ElementStack keeps a stack of ElementFrame objects, each of which builds a small XmlElement
 * tree. Most stack operations apply a start, end, attribute or text call either to every frame on
 * the stack or to one frame by position. An ElementFrame grows its tree with StartElement and
 * climbs back up with EndElement. It reports closed again once EndElement runs at its root, and
 * ToString writes the tree through XmlElement.WriteContent. A prefix up to the first colon is
 * removed from element and attribute names.
 */
using System;

namespace DataProvider
{
    internal class ElementStack
    {
        private ResultList<ElementFrame> frames;
        /// <summary>
        /// Index of the top frame, -1 when the stack is empty. It always equals GetCount minus one.
        /// </summary>
        private int top = -1;
        private bool isPretty = true;

        public ElementStack()
        {
            frames = new ResultList<ElementFrame>();
            top = -1;
        }

        public bool IsEmpty()
        {
            return top < 0;
        }

        public int GetCount()
        {
            return top + 1;
        }

        public void Push(string key)
        {
            frames.Add(new ElementFrame(key, isPretty));
            top++;
        }

        /// <summary>
        /// Requires a non-empty stack. The top frame's tree is reset with Clear before T(top) is
        /// called and top is decremented.
        /// </summary>
        public void Pop()
        {
            frames.K(top).Clear();
            frames.T(top);
            top--;
        }

        /// <summary>
        /// False when the stack is empty. Otherwise it is the top frame's closed flag, which is
        /// true before the frame's first element and after its root is ended.
        /// </summary>
        public bool IsCurrentEnabled()
        {
            if (top < 0)
            {
                return false;
            }

            return frames.K(top).IsEnabled();
        }

        /// <summary>
        /// Scans from bottom to top using exact name equality.
        /// </summary>
        public bool ContainsName(string key)
        {
            for (int i = 0; i <= top; i++)
            {
                if (frames.K(i).GetName().Equals(key))
                {
                    return true;
                }
            }

            return false;
        }

        public string CurrentName()
        {
            return frames.K(top).GetName();
        }

        public string CurrentFrameText()
        {
            return frames.K(top).ToString();
        }

        public void SetAttributeAt(string content, int pos)
        {
            frames.K(pos).StartElement(content);
        }

        /// <summary>
        /// Starts an element with the same name in every frame, so each frame's tree grows one
        /// level deeper.
        /// </summary>
        public void SetAllNames(string content)
        {
            for (int i = 0; i <= top; i++)
            {
                frames.K(i).StartElement(content);
            }
        }

        /// <summary>
        /// Ends the current element in every frame, undoing one SetAllNames.
        /// </summary>
        public void ResetAll()
        {
            for (int i = 0; i <= top; i++)
            {
                frames.K(i).EndElement();
            }
        }

        public void AddAllAttributes(string k, string v)
        {
            for (int i = 0; i <= top; i++)
            {
                frames.K(i).AddAttribute(k, v);
            }
        }

        public void AddAttributeAt(string k, string v, int pos)
        {
            frames.K(pos).AddAttribute(k, v);
        }

        public void SetAllText(string current_path)
        {
            for (int i = 0; i <= top; i++)
            {
                frames.K(i).SetText(current_path);
            }
        }
    }

    internal sealed class ElementFrame
    {
        private string name = "";
        /// <summary>
        /// The deepest open element, null until the first StartElement.
        /// </summary>
        private XmlElement current = null;
        /// <summary>
        /// Starts true. The first StartElement sets it to false, and it becomes true again when
        /// EndElement runs at the root.
        /// </summary>
        private bool closed = true;
        private bool isPretty = true;

        public ElementFrame() { }

        public ElementFrame(string key, bool isPretty)
        {
            name = key;
            this.isPretty = isPretty;
        }

        public string GetName()
        {
            return name;
        }

        public bool IsEnabled()
        {
            return closed;
        }

        /// <summary>
        /// Writes from the current element rather than the root, with an empty prefix. After an
        /// EndElement climbs up, the output covers that ancestor's whole subtree. It needs at least
        /// one StartElement to have run first.
        /// </summary>
        public override string ToString()
        {
            SqlBuilder bubba = new SqlBuilder();
            current.WriteContent("", bubba, isPretty);
            string p = bubba.ToString();

            return p;
        }

        /// <summary>
        /// Resets every element from current up to the root and then marks the frame closed.
        /// current still points at the node that was reset.
        /// </summary>
        public void ClearAll()
        {
            XmlElement node = current;
            while (node != null)
            {
                node.Reset();
                node = node.GetParent();
            }

            closed = true;
        }

        public void Clear()
        {
            if (current != null)
            {
                current.Reset();
            }

            current = null;
        }

        /// <summary>
        /// The first call creates the root; later calls add a child under current and move into it.
        /// Example: Start a, Start b, End, Start c gives a root a with children b and c.
        /// </summary>
        public void StartElement(string localName)
        {
            localName = this.StripPrefix(localName);
            if (current == null)
            {
                current = new XmlElement(localName);
                closed = false;
            }
            else
            {
                XmlElement nuevo = new XmlElement(localName);
                nuevo.SetParent(current);
                current.AddChild(nuevo);
                current = nuevo;
            }
        }

        /// <summary>
        /// At the root, current stays where it is and only closed changes. A later StartElement
        /// therefore adds a child to the old root.
        /// </summary>
        public void EndElement()
        {
            if (current.GetParent() != null)
            {
                current = current.GetParent();
            }
            else
            {
                closed = true;
            }
        }

        /// <summary>
        /// Attributes and text given before the first StartElement are dropped, because current is
        /// null.
        /// </summary>
        public void AddAttribute(string attName, string attValue)
        {
            attName = this.StripPrefix(attName);
            if (current != null)
            {
                current.AddAttribute(attName, attValue);
            }
        }

        public void SetText(string content)
        {
            if (current != null)
            {
                current.SetTextValue(content);
            }
        }

        /// <summary>
        /// Keeps what follows the first colon, so "ns:item" gives "item". Names without a colon are
        /// returned unchanged.
        /// </summary>
        private string StripPrefix(string el)
        {
            int colon = el.IndexOf(':');
            if (colon == -1)
            {
                return el;
            }

            return StringSlicer.j(el, colon + 1);
        }
    }
}
