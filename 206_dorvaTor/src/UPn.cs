/*
 * Holds one XML element: a required name, text, index-aligned lists of attribute names and values,
 * and a list of children. g writes the element and its subtree as indented markup. UPS builds
 * trees of these nodes with the constructors, N and x, and walks them through c, p and b while
 * matching paths.
 */
using System;
using dorvaTor;

namespace dorvaTor
{
    internal class UPn
    {
        private string elementName;
        private string text;
        private UBW attributeNames;
        private UBW attributeValues;
        private UBW children;
        public UPn(string name, string value) : this(name, value, null, null)
        {
        }
        /// <summary>
        /// When Uni.MB(attributeName) is false, value becomes that attribute's value and the text
        /// stays empty; otherwise value becomes the text. Without childNodes, a new child list is
        /// created.
        /// </summary>
        public UPn(string name, string value, string attributeName, UBW childNodes)
        {
            p(name);
            bool skip = !(attributeNames == null);
            if (!skip)
            {
                attributeNames = new UBW();
                attributeValues = new UBW();
            }
            skip = Uni.MB(attributeName);
            if (!skip)
            {
                attributeNames.Add((object)attributeName);
                attributeValues.Add((object)value);
                j("");
            }
            else
            {
                j(value);
            }
            skip = !(childNodes == null);
            if (!skip)
            {
                children = new UBW();
            }
            else
            {
                children = childNodes;
            }
        }
        public string c()
        {
            string result = elementName;
            return result;
        }
        /// <summary>
        /// A name for which Uni.MB holds is rejected with a UgQ, so every node has a name to write.
        /// </summary>
        public void p(string name)
        {
            bool valid = !Uni.MB(name);
            if (!valid)
            {
                throw new UgQ("XmlNode Error", "You must specify an element name.");
            }
            elementName = name;
        }
        public string d()
        {
            string result = text;
            return result;
        }
        /// <summary>
        /// Returns the text as g writes it: passed through Uni.MC unless Uni.MB holds for it. d
        /// returns the text unchanged.
        /// </summary>
        public string q()
        {
            string result;
            bool hasText = !Uni.MB(text);
            if (!hasText)
            {
                result = text;
            }
            else
            {
                result = Uni.MC(text);
            }
            return result;
        }
        /// <summary>
        /// Stores "" whenever Uni.MB(value) holds.
        /// </summary>
        public void j(string value)
        {
            bool hasValue = !Uni.MB(value);
            if (!hasValue)
            {
                text = "";
            }
            else
            {
                text = value;
            }
        }
        public UBW u()
        {
            UBW result = attributeNames;
            return result;
        }
        public UBW p()
        {
            UBW result = children;
            return result;
        }
        public UPn b(int index)
        {
            UPn child = (UPn)children.q(index);
            return child;
        }
        public void N(UPn child)
        {
            p().Add((object)child);
        }
        /// <summary>
        /// Name and value are added together, and only when the name passes Uni.MB, so the two
        /// lists stay index-aligned. An existing attribute with the same name is not replaced.
        /// </summary>
        public void x(string name, string value)
        {
            bool skip = Uni.MB(name);
            if (!skip)
            {
                attributeNames.Add((object)name);
                attributeValues.Add((object)value);
            }
        }
        /// <summary>
        /// Writes a line break before the element once output.j() is positive, then the tag at the
        /// given indent. Children are written two spaces deeper, with the closing tag on its own
        /// line; a leaf gets its text and closing tag on the same line. For example, a holding b
        /// with text "x" gives "&lt;a&gt;", "  &lt;b&gt;x&lt;/b&gt;" and "&lt;/a&gt;".
        /// </summary>
        public void g(string indent, Ull output)
        {
            int index;
            string attributeName, attributeValue;
            bool skip = output.j() <= 0;
            if (!skip)
            {
                output.SU("\r\n");
            }
            output.SU(indent).SU("<");
            // The name "~empty~" produces nameless opening and closing tags.
            skip = this.c().Equals("~empty~");
            if (!skip)
            {
                output.SU(this.c());
            }
            for (index = 0; index < u().v(); index++)
            {
                attributeName = (string)attributeNames.q(index);
                attributeValue = (string)attributeValues.q(index);
                // Attribute values go through Uni.MC like text, unless Uni.MB holds for them.
                skip = Uni.MB(attributeValue);
                if (!skip)
                {
                    attributeValue = Uni.MC(attributeValue);
                }
                output.SU(" ").SU(attributeName).SU("=");
                output.SU("\"").SU(attributeValue).SU("\"");
            }
            output.SU(">");
            skip = p().v() <= 0;
            if (!skip)
            {
                for (index = 0; index < p().v(); index++)
                {
                    b(index).g(indent + "  ", output);
                }
                output.SU("\r\n").SU(indent).SU("</");
                skip = this.c().Equals("~empty~");
                if (!skip)
                {
                    output.SU(this.c());
                }
                output.SU(">");
            }
            else
            {
                output.SU(q());
                output.SU("</");
                skip = this.c().Equals("~empty~");
                if (!skip)
                {
                    output.SU(this.c());
                }
                output.SU(">");
            }
        }
    }
}
