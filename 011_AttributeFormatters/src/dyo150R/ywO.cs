/*
 * Represents one XML element with a name, a value, parallel lists of attribute names and values,
 * and a list of child nodes, and writes it out as indented text. The constructor can turn the
 * given value into an attribute instead, and o recurses through the children, indenting each level
 * by two more spaces.
 */
using System;
using dyo150R;

namespace dyo150R
{
    //XML node with attributes and child nodes
    internal class ywO
    {
        private string elementName = null;
        private string elementValue = null;
        private ynZ attributeNames = null;
        private ynZ attributeValues = null;
        private ynZ children = null;

        public ywO(string name, string value)
            : this(name, value, null, null)
        {
        }

        /// <summary>
        /// m throws for a blank name before anything else runs. With an attributeName, value
        /// becomes that attribute's value and the element value is set empty; otherwise value is
        /// the element value. A null childNodes gets a new empty list; otherwise the given list is
        /// kept as the same object, so later additions show in it.
        /// </summary>
        public ywO(string name, string value, string attributeName, ynZ childNodes)
        {
            m(name);
            if (this.attributeNames == null)
            {
                this.attributeNames = new ynZ();
                this.attributeValues = new ynZ();
            }
            if (!yIA.nG(attributeName))
            {
                this.attributeNames.Add(attributeName);
                this.attributeValues.Add(value);
                this.d("");
            }
            else
            {
                this.d(value);
            }
            if (childNodes == null)
            {
                children = new ynZ();
            }
            else
            {
                children = childNodes;
            }
        }

        public string j() //get name
        {
            return elementName;
        }

        public void m(string name) //set name
        {
            if (yIA.nG(name))
            {
                throw new ygA("XmlNode Error", "You must specify an element name.");
            }
            elementName = name;
        }

        public string Q() //get raw value
        {
            return elementValue;
        }

        /// <summary>
        /// A blank value is returned unchanged and any other value goes through yIA.nU, whereas Q
        /// returns the stored text.
        /// </summary>
        public string t() //get value
        {
            if (yIA.nG(elementValue))
            {
                return elementValue;
            }
            return yIA.nU(elementValue);
        }

        /// <summary>
        /// Input that yIA.nG flags is stored as an empty string, so the value is never null after
        /// this.
        /// </summary>
        public void d(string value) //set value
        {
            if (yIA.nG(value))
            {
                this.elementValue = "";
            }
            else
            {
                elementValue = value;
            }
        }

        public ynZ E() //get attribute names
        {
            return attributeNames;
        }

        public ynZ A() //get child nodes
        {
            return children;
        }

        public ywO i(int index) //get child node at index
        {
            ywO child = (ywO)children.B(index);
            return child;
        }

        public void n(ywO child) //add child node
        {
            A().Add(child);
        }

        /// <summary>
        /// A blank attribute name is ignored. The two lists grow together, so the name at a given
        /// index matches the value at that index.
        /// </summary>
        public void u(string attribute, string value) //add attribute
        {
            if (!yIA.nG(attribute))
            {
                this.attributeNames.Add(attribute);
                attributeValues.Add(value);
            }
        }

        //write the node as XML text
        public void o(string indent, yfB buffer)
        {
            // Each node after the first in the buffer starts on a new line. A name of "~empty~" is
            // left out of both tags, which gives "<>" and "</>" when there are no attributes.
            if (buffer.B() > 0)
            {
                buffer.Tk("\r\n");
            }
            //opening tag
            buffer.Tk(indent).Tk("<");
            if (!j().Equals("~empty~"))
            {
                buffer.Tk(j());
            }

            //attributes, blank values allowed
            for (int index = 0; index < E().c(); index++)
            {
                // Non-blank values go through yIA.nU before quoting, as in t().
                string attribute = (string)attributeNames.B(index);
                string value = (string)attributeValues.B(index);
                if (!yIA.nG(value))
                {
                    value = yIA.nU(value);
                }
                buffer.Tk(" ").Tk(attribute).Tk("=");

                buffer.Tk("\"").Tk(value).Tk("\"");
            }
            buffer.Tk(">");
            //child nodes
            if (A().c() > 0)
            {
                // With children, each child is written one level deeper and the closing tag goes
                // on its own line at this indent; the node's own value is not written in this
                // case.
                for (int index = 0; index < A().c(); index++)
                {
                    i(index).o(indent + "  ", buffer);
                }
                buffer.Tk("\r\n").Tk(indent).Tk("</");
                if (!j().Equals("~empty~"))
                {
                    buffer.Tk(j());
                }
                buffer.Tk(">");
            }
            else
            {
                // Without children, the value and the closing tag follow the opening tag on the
                // same line.
                buffer.Tk(t());
                //closing tag
                buffer.Tk("</");
                if (!j().Equals("~empty~"))
                {
                    buffer.Tk(j());
                }
                buffer.Tk(">");
            }
        }
    }
}
