/*
 * Holds one XML element as a name, a text, parallel lists of attribute names and values, and child
 * nodes, and renders it with all its descendants into a DescriptionBuilder through a recursive
 * WriteTo that adds two spaces of indent per nesting level.
 */
using System;

namespace GmailConnector
{
    internal class XmlElementNode
    {
        private string elementName;
        private string text;
        /// <summary>
        /// attrNames and attrValues are parallel: entry i of one pairs with entry i of the other,
        /// so every add has to go to both lists.
        /// </summary>
        private JsonArray attrNames;
        private JsonArray attrValues;
        private JsonArray children;

        public XmlElementNode(string name, string value) : this(name, value, null, null)
        {
        }

        /// <summary>
        /// A non-blank attrName (as judged by OperationHelper.Bh) makes value that attribute's
        /// value and leaves the text empty; otherwise value becomes the text. A supplied childNodes
        /// list is kept by reference rather than copied, so later AddChild calls change the
        /// caller's list too.
        /// </summary>
        public XmlElementNode(string name, string value, string attrName, JsonArray childNodes)
        {
            SetElementName(name);
            if (attrNames == null)
            {
                attrNames = new JsonArray();
                attrValues = new JsonArray();
            }
            if (!OperationHelper.Bh(attrName))
            {
                attrNames.Add(attrName);
                attrValues.Add(value);
                SetText("");
            }
            else
            {
                SetText(value);
            }
            if (childNodes == null)
            {
                children = new JsonArray();
            }
            else
            {
                children = childNodes;
            }
        }

        public string GetElementName()
        {
            return elementName;
        }

        public void SetElementName(string name)
        {
            if (OperationHelper.Bh(name))
            {
                throw new GoogleApiException("XmlNode Error", "You must specify an element name.");
            }
            elementName = name;
        }

        public string GetText()
        {
            return text;
        }

        /// <summary>
        /// Blank text is returned unchanged; any other text goes through OperationHelper.Bq first.
        /// WriteTo uses this for the content of elements that have no children.
        /// </summary>
        public string GetTextOrEvdefen()
        {
            if (OperationHelper.Bh(text))
            {
                return text;
            }
            return OperationHelper.Bq(text);
        }

        /// <summary>
        /// Whenever OperationHelper.Bh holds for value, the empty string is stored instead of
        /// value.
        /// </summary>
        public void SetText(string value)
        {
            if (OperationHelper.Bh(value))
            {
                text = "";
            }
            else
            {
                text = value;
            }
        }

        public JsonArray GetAttrNames()
        {
            return attrNames;
        }

        public JsonArray GetChildren()
        {
            return children;
        }

        public XmlElementNode GetChild(int index)
        {
            return (XmlElementNode)children.W(index);
        }

        public void AddChild(XmlElementNode node)
        {
            GetChildren().Add(node);
        }

        /// <summary>
        /// Names for which Bh holds are skipped without touching either list, so both lists keep
        /// the same length.
        /// </summary>
        public void AddAttribute(string name, string value)
        {
            if (!OperationHelper.Bh(name))
            {
                attrNames.Add(name);
                attrValues.Add(value);
            }
        }

        /// <summary>
        /// The "\r\n" separator is sent first only when output.K() is positive. The name "~empty~"
        /// is never sent, which leaves tags of "&lt;" followed by "&gt;" and "&lt;/" followed by
        /// "&gt;". With children, each child is sent at indent plus two spaces and the closing tag
        /// starts a new line at indent; without children, the text from GetTextOrEvdefen goes
        /// straight before the closing tag. Attribute values that are not blank pass through Bq and
        /// are wrapped in double quotes.
        /// </summary>
        public void WriteTo(string indent, DescriptionBuilder output)
        {
            if (output.K() > 0)
            {
                output.Dt("\r\n");
            }
            output.Dt(indent).Dt("<");
            if (!GetElementName().Equals("~empty~"))
            {
                output.Dt(GetElementName());
            }
            for (int index = 0; index < GetAttrNames().X(); index++)
            {
                string name = (string)attrNames.W(index);
                string value = (string)attrValues.W(index);
                if (!OperationHelper.Bh(value))
                {
                    value = OperationHelper.Bq(value);
                }
                output.Dt(" ").Dt(name).Dt("=");
                output.Dt("\"").Dt(value).Dt("\"");
            }
            output.Dt(">");
            if (GetChildren().X() > 0)
            {
                for (int index = 0; index < GetChildren().X(); index++)
                {
                    GetChild(index).WriteTo(indent + "  ", output);
                }
                output.Dt("\r\n").Dt(indent).Dt("</");
                if (!GetElementName().Equals("~empty~"))
                {
                    output.Dt(GetElementName());
                }
                output.Dt(">");
            }
            else
            {
                output.Dt(GetTextOrEvdefen());
                output.Dt("</");
                if (!GetElementName().Equals("~empty~"))
                {
                    output.Dt(GetElementName());
                }
                output.Dt(">");
            }
        }
    }
}
