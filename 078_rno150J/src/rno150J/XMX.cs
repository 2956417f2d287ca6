/*
 * Builds a named node with a text value, parallel lists of attribute names and values, and child
 * nodes, and writes it as indented tag text. w(prefix, sbuf) writes the start tag with its
 * attributes. It then writes either each child on a new line, indented two more spaces, or the
 * value from D, and then the end tag. A node named "~empty~" writes tags with no name.
 */
using System;
using System.Xml;

namespace rno150J
{
    internal class XMX
    {

        // The element name.
        private String m_elementName;

        // The element value.
        private String m_eVal;

        // The attributes of the element.
        private XAZ m_attrName;

        // The attribute values of the element.
        private XAZ m_attrValue;

        // The child/sub-nodes of the element.
        private XAZ m_childNodes;

        /// <summary>
        /// No attribute and no children.
        /// </summary>
        public XMX(String elementName, String eVal) : this(elementName, eVal, null, null)
        {
        }

        /// <summary>
        /// When attrName is given, eVal becomes that attribute's value and the element value is set
        /// empty; otherwise eVal is the element value. A null childNodes is replaced by a new list,
        /// and a given list object is stored and added to by w(XMX).
        /// </summary>
        public XMX(String elementName, String eVal, String attrName, XAZ childNodes)
        {

            this.c(elementName);

            if (m_attrName == null)
            {
                m_attrName = new XAZ();
                m_attrValue = new XAZ();
            }

            if (!XUG.DB(attrName))
            {
                m_attrName.Add(attrName);
                m_attrValue.Add(eVal);
                this.j("");
            }
            else
            {
                this.j(eVal);
            }

            if (childNodes == null)
            {
                m_childNodes = new XAZ();
            }
            else
            {
                m_childNodes = childNodes;
            }
        }

        public String j()
        {
            return m_elementName;
        }

        /// <summary>
        /// Throws XeW when XUG.DB rejects the name. The constructor calls this first, so such a
        /// name stops construction.
        /// </summary>
        public void c(String _elementName)
        {

            if (XUG.DB(_elementName))
            {
                throw new XeW("XmlNode Error",
                        "You must specify an element name.");
            }

            this.m_elementName = _elementName;
        }

        public String v()
        {
            return m_eVal;
        }

        /// <summary>
        /// Returns the stored value unchanged when XUG.DB holds for it, otherwise the value passed
        /// through XUG.WY.
        /// </summary>
        public String D()
        {
            String retVal;
            if (XUG.DB(m_eVal))
            {
                retVal = m_eVal;
            }
            else
            {
                retVal = XUG.WY(m_eVal);
            }

            return retVal;
        }

        public void j(String _eVal)
        {
            if (XUG.DB(_eVal))
            {
                this.m_eVal = "";
            }
            else
            {
                this.m_eVal = _eVal;
            }
        }

        public XAZ b()
        {
            return m_attrName;
        }

        public XAZ u()
        {
            return m_childNodes;
        }

        public XMX G(int idx)
        {
            XMX retxn = (XMX)m_childNodes.K(idx);
            return retxn;
        }

        public void w(XMX _xmlNode)
        {
            u().Add(_xmlNode);
        }

        /// <summary>
        /// Names and values are added together, so the two lists stay the same length. A name for
        /// which XUG.DB holds is skipped.
        /// </summary>
        public void r(String attrName, String attrValue)
        {
            if (!XUG.DB(attrName))
            {
                m_attrName.Add(attrName);
                m_attrValue.Add(attrValue);
            }
        }

        public void w(String prefix, XOW sbuf)
        {

            // A line break goes before each node except one written into an empty buffer.
            if (sbuf.j() > 0)
            {
                sbuf.CB("\r\n");
            }

            sbuf.CB(prefix).CB("<");
            if (!j().Equals("~empty~"))
            {
                sbuf.CB(this.j());
            }

            // Names are written as stored. Values go through XUG.WY unless XUG.DB holds, and are
            // wrapped in double quotes.
            for (int i = 0; i < this.b().c(); i++)
            {
                String attrName = ((String)this.m_attrName.K(i));
                String attrVal = ((String)this.m_attrValue.K(i));
                if (!XUG.DB(attrVal))
                {
                    attrVal = XUG.WY(attrVal);
                }
                sbuf.CB(" ").CB(attrName).CB("=");
                sbuf.CB("\"").CB(attrVal).CB("\"");
            }

            sbuf.CB(">");

            // With children the end tag goes on its own line at this node's indent. Node "a" with
            // child "b", prefix "", gives "<a>", "\r\n  <b>" with b's D() value and "</b>", then
            // "\r\n</a>".
            if (u().c() > 0)
            {
                for (int i = 0; i < this.u().c(); i++)
                {
                    G(i).w(prefix + "  ", sbuf);
                }
                sbuf.CB("\r\n").CB(prefix).CB("</");
                if (!j().Equals("~empty~"))
                {
                    sbuf.CB(this.j());
                }
                sbuf.CB(">");
            }
            else
            {
                sbuf.CB(this.D());
                sbuf.CB("</");
                if (!j().Equals("~empty~"))
                {
                    sbuf.CB(this.j());
                }
                sbuf.CB(">");
            }
        }
    }
}
