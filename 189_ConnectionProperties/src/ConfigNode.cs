/*
 * Builds one tree of ConfigTreeNode objects from begin and end calls for elements, items and
 * key–value pairs, and renders that tree as text. BeginElement and BeginItem create a child under
 * the current node and make it current. EndElement and EndItem move current to current.e() when
 * that is non-null, and otherwise mark the node complete. The first Begin call decides whether the
 * tree counts as a section or a list. ToString asks the current node to write itself, and can turn
 * a bare "[]" or "{}" into an empty string.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class ConfigNode
    {
        public static int KindList = 0;

        public static int KindSection = 1;

        public static int KindValue = 2;

        private string name = "";

        /// <summary>
        /// Set to KindSection or KindList by the first Begin call, and to KindValue when an item
        /// opens while current.e() is null and current.a() is ConfigNodeKind.H.
        /// </summary>
        private int kind = KindSection;

        /// <summary>
        /// The node that Begin and AddPair calls attach to; null until the first Begin call.
        /// </summary>
        private ConfigTreeNode current = null;

        /// <summary>
        /// False from a Begin call until an End call finds no node for current.e().
        /// </summary>
        private bool complete = true;

        private bool formatted = true;

        private bool suppressEmpty = true;

        public ConfigNode(String nodeName, bool isFormatted, bool isSuppressEmpty)
        {
            name = nodeName;
            formatted = isFormatted;
            suppressEmpty = isSuppressEmpty;
        }

        public string GetText()
        {
            string result = name;
            return result;
        }

        public bool IsComplete()
        {
            bool result = complete;
            return result;
        }

        public override String ToString()
        {
            SqlBuilder text = new SqlBuilder();
            current.a("", text, formatted);
            String result;
            // Only a result two characters long is checked, and only when suppressEmpty is set:
            // "[]" or "{}" becomes "", while "ab" is kept.
            if (suppressEmpty && 2 == text.k())
            {
                if ('[' == text.D(0) && ']' == text.D(1))
                {
                    result = "";
                }
                else if ('{' == text.D(0) && '}' == text.D(1))
                {
                    result = "";
                }
                else
                {
                    result = text.ToString();
                }
            }
            else
            {
                result = text.ToString();
            }
            return result;
        }

        public void CloseNode()
        {
            current.k();
        }

        public void BeginElement(String elementName)
        {
            if (null == current)
            {
                current = new ConfigTreeNode(ConfigNodeKind.H);
                kind = KindSection;
            }
            else
            {
                ConfigTreeNode child = new ConfigTreeNode(ConfigNodeKind.H);
                child.j(current);
                current.r(child);
                current = child;
            }
            current.e(elementName);
            complete = false;
        }

        public void EndElement()
        {
            if (null != current.e())
            {
                current = current.e();
            }
            else
            {
                complete = true;
            }
        }

        public void BeginItem(String itemName)
        {
            if (null == current)
            {
                current = new ConfigTreeNode(ConfigNodeKind.x);
                kind = KindList;
            }
            else
            {
                if (null == current.e() && ConfigNodeKind.H == current.a())
                {
                    kind = KindValue;
                }
                ConfigTreeNode child = new ConfigTreeNode(ConfigNodeKind.x);
                child.j(current);
                current.r(child);
                current = child;
            }
            current.e(itemName);
            complete = false;
        }

        public void EndItem()
        {
            if (null != current.e())
            {
                current = current.e();
            }
            else
            {
                complete = true;
            }
        }

        public void AddPair(String key, String value)
        {
            // A pair is added as a leaf under current without becoming current, so it needs no End
            // call.
            ConfigTreeNode pair = new ConfigTreeNode(ConfigNodeKind.M, key, value);
            current.r(pair);
        }
    }
}
