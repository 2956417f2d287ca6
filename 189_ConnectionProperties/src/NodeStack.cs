/*
 * Keeps a stack of ConfigNode builders and forwards each element, item and pair event to every
 * node on it, so each node records the events that come after its Push. Push opens a node with the
 * stack's formatting settings, and Pop closes and removes the top node. The current node's name,
 * completion and rendered text are read from the top.
 */
using System;

namespace ConnectionProperties
{
    internal class NodeStack
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public NodeStack()
        {
            nodes = new ValueList<ConfigNode>();
            // top stays one less than the count of nodes, and is -1 when the stack is empty.
            top = -1;
        }

        public bool IsEmpty()
        {
            bool result = top < 0;
            return result;
        }

        public int GetCount()
        {
            int result = top + 1;
            return result;
        }

        public void Push(String name)
        {
            nodes.Add(new ConfigNode(name, formatted, suppressEmpty));
            top++;
        }

        public void Pop()
        {
            // CloseNode runs on the top node before it is removed.
            nodes.C(top).CloseNode();
            nodes.X(top);
            top--;
        }

        public bool IsCurrentComplete()
        {
            bool result = nodes.C(top).IsComplete();
            return result;
        }

        public string CurrentName()
        {
            string result = nodes.C(top).GetText();
            return result;
        }

        public string CurrentText()
        {
            string result = nodes.C(top).ToString();
            return result;
        }

        public void AddValueToAll(String name)
        {
            // Goes from bottom to top, so outer nodes get each event first; a node pushed later
            // does not get earlier events.
            for (int i = 0; i <= top; i++)
            {
                nodes.C(i).BeginElement(name);
            }
        }

        public void CloseAll()
        {
            for (int i = 0; i <= top; i++)
            {
                nodes.C(i).EndElement();
            }
        }

        public void SetIndentAll(String name)
        {
            for (int i = 0; i <= top; i++)
            {
                nodes.C(i).BeginItem(name);
            }
        }

        public void FlushAll()
        {
            for (int i = 0; i <= top; i++)
            {
                nodes.C(i).EndItem();
            }
        }

        public void AddPairToAll(String key, String value)
        {
            for (int i = 0; i <= top; i++)
            {
                nodes.C(i).AddPair(key, value);
            }
        }

        private ValueList<ConfigNode> nodes;
        private int top = -1;
        /// <summary>
        /// Passed to each new ConfigNode; nothing in this class changes these settings.
        /// </summary>
        private bool formatted = true;
        private bool suppressEmpty = true;
    }
}
