/*
 * Models one RSS XML node as an ObjectList that also carries a name, a text value, an attribute
 * list and an IsModified flag. GetPathValue and SetPathValue address a child by name and read or
 * write either its value or, after an '@', one of its attributes; SetPathValue creates missing
 * children and marks the node modified. Write passes the start tag, the value and then each
 * child's own Write output to a TextBuilder, closes the tag and clears IsModified. Nodes whose
 * names begin with image/ or textinput/ produce nothing in any of the three write steps.
 */
using System;
using System.Text;

namespace ConnectionProperties
{
    // RSS XML Node Type Class
    internal class RssElement : ObjectList
    {
        // Method: Constructor
        public RssElement(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
        
        // Method: Count child nodes by node name.
        public string CountMatching(string p)
        {
            // Counts children whose element name equals p exactly (ordinal, case-sensitive) and
            // returns the count as decimal text, so three matching children give "3" and none
            // gives "0".
            int count = 0;
            
            
            for (int i = 0; i < this.v(); i++)
            {
                RssElement node = GetChild(i);
                if (node.GetElementName().Equals(p))
                    count++;
            }
            
            return count+"" ;
        }

        // Method: Get value of child node.
        public string GetPathValue(string p)
        {
            // parts[0] names the child to look up; when Dm yields a second part, that part is an
            // attribute name, and the attribute is read from the child instead of the child's
            // value.
            string[] parts = StringUtil.Dm(p, "@");
            
            RssElement cnode = FindChild(parts[0]);
            
            if (cnode == null)
            {
                // A missing child reads as an empty string, while a missing attribute on a child
                // that exists comes back as null from GetAttribute.
                return "";
            }
            else if (parts.Length > 1)
            {
                return cnode.GetAttribute(parts[1]);
            }
            else
            {
                return cnode.GetValue();
            }
        }

        // Method: Set value of child node.
        public void SetPathValue(string p, string v)
        {
            // The child named by parts[0] is created and added when absent, so setting a path does
            // not fail for lack of a node; an attribute part goes to SetAttribute, otherwise the
            // child's value is replaced.
            string[] parts = StringUtil.Dm(p, "@");
            
            RssElement cnode = FindChild(parts[0]);
            
            if (cnode == null)
            {
                cnode = new RssElement(parts[0], "");
                this.Add(cnode);
            }
            
            if (parts.Length > 1)
            {
                cnode.SetAttribute(parts[1], v);
            }
            else
            {
                cnode.SetValue(v);
            }
            
            // Marks this node as modified, not only the child; Write and Reset are what clear the
            // flag again.
            IsModified = true;
        }

        public string GetElementName()
        {
            return name;
        }
        
        // Method: Get value of this node.
        public string GetValue()
        {
            return value;
        }

        // Method: Set value of this node.
        public void SetValue(string v)
        {
            this.value = v;
        }
        
        // M: Get attribute value of this node by name.
        public string GetAttribute(string n)
        {
            XmlAttribute2 attr = FindAttribute(n);
            
            // Returns null rather than an empty string when no attribute has the local name n.
            return attr == null ? (null) : (attr.Value);
        }
        
        // Method: Find attribute by node name.
        private XmlAttribute2 FindAttribute(string n)
        {
            // The first match wins, and the comparison is ordinal on the local name alone, so an
            // attribute's prefix plays no part.
            for (int i = 0; i < Attributes.Count; i++)
            {
                if (((XmlAttribute2)Attributes[i]).GetLocalName().Equals(n))
                    return (XmlAttribute2)Attributes[i];
            }
                                    
            return null;
        }
        
        // Method: Set attribute value of this node.
        public void SetAttribute(string n, string v)
        {
            XmlAttribute2 attr = FindAttribute(n);
            
            // An existing attribute with that local name is reused, so repeated sets replace the
            // value instead of adding duplicates.
            if (attr == null)
            {
                attr = new XmlAttribute2();
                this.Attributes.Add(attr);
                attr.LocalName = n;
            }
                        
            attr.Value = v;
        }

        public RssElement GetChild(int op)
        {
            // Casts s(op) to RssElement; an entry of any other type makes the cast throw
            // InvalidCastException.
            RssElement res = (RssElement)s(op);
            
            return res;
        }

        // Method: Get child node by node name.
        public RssElement FindChild(string nm)
        {
            for (int i = 0; i < this.v(); i++)
            {
                RssElement rn = GetChild(i);
                // An exact name match returns immediately, before the bracket form below is tried.
                if (rn.GetElementName().Equals(nm))
                    return rn;
                
                // Otherwise a name ending in ']' that begins with this child's name selects the
                // child at i plus the number int.Parse reads from the wt slice taken after '[';
                // the offset counts from the first child whose name is a prefix, and int.Parse
                // throws on non-numeric text.
                if (nm.StartsWith(rn.GetElementName(), System.StringComparison.Ordinal) && nm.EndsWith("]", System.StringComparison.Ordinal))
                    return GetChild(i + int.Parse(StringUtil.wt(nm, nm.IndexOf("[", System.StringComparison.Ordinal) + 1, nm.Length - 1)));
            }
           
                return null;
        }

        // Method: Append XML representation of this node to string builder sb.
        public void WriteStart(TextBuilder sb)
        {
            // skip root node and metadata nodes
            if (this.name.StartsWith("image/", System.StringComparison.Ordinal) || this.name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal))
                return;
            
            // For a node named title with value A, the pieces passed to YIA across WriteStart,
            // WriteChildren and WriteEnd are "<title", ">", "A" and "</title>\r\n".
            sb.YIA("<" + this.name);

            // add attributes
            WriteAttributes(sb);
            
            // With content, a non-empty value stays on the tag's line while a node holding only
            // children gets a line break after '>'; a node with neither is self-closed with
            // "/>\r\n", and WriteEnd then adds no closing tag.
            if (HasContent())
            {
                sb.YIA(value.Length > 0 ? ">" : ">\r\n");
            }
            else
                sb.YIA("/>\r\n");
        }
        
        public bool HasContent()
        {
            // Content means a non-empty value or a non-zero v(); this one test decides the shape
            // of WriteStart, whether WriteChildren writes anything and whether WriteEnd closes the
            // tag.
            return this.value.Length > 0 || this.v() > 0;
        }
        
        public void WriteAttributes(TextBuilder sb)
        {
            for (int i = 0; i < this.Attributes.Count; i++)
            {
                XmlAttribute2 attr = (XmlAttribute2)this.Attributes[i];
                sb.YIA(" ");
                
                if (attr.Prefix.Length > 0)
                    sb.YIA(attr.Prefix + ":");
                
                // Attribute values are escaped with quote set, so a double quote cannot end the
                // value early; a local name url with value a"b gives url="a&quot;b".
                sb.YIA(attr.LocalName + "=\"" + Escape(attr.Value, true) + "\"" );
            }
        }
        
        // Method: Append closing XML tag to sb.
        public void WriteEnd(TextBuilder sb)
        {
            // skip root node and metadata nodes
            if (this.name.StartsWith("image/", System.StringComparison.Ordinal) || this.name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal))
                return;
                        
            if (HasContent())
                sb.YIA("</" + this.name + ">\r\n");
        }
        
        // Method: Append value to sb
        public virtual void WriteChildren(TextBuilder sb)
        {
            // The same skip as in WriteStart and WriteEnd: image/ is matched case-sensitively, but
            // textinput/ is matched after lowering to invariant case, so textInput/title is
            // skipped too.
            if (this.name.StartsWith("image/", System.StringComparison.Ordinal) || this.name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal))
                return;
            
            if (HasContent())
            {
                // escape markup characters unless raw output is requested
                sb.YIA(EscapeMode == 0 ? Escape(this.value, false) : this.value);

                // recursively add children
                for (int i = 0; i < this.v(); i++)
                {
                    // Each child receives this node's EscapeMode before it is written, so the mode
                    // set on an item applies to its whole subtree.
                    this.GetChild(i).SetEscapeMode(EscapeMode);
                    this.GetChild(i).Write(sb);
                }
            }
        }

        public void SetEscapeMode(int val)
        {
            this.EscapeMode = val;
        }
        
        protected static string Escape(string s, bool quote)
        {
            TextBuilder ps = new TextBuilder();
            
            // <, > and & are replaced on every call, a double quote only when quote is true, and
            // every other character is passed through, so "a<b&c" becomes "a&lt;b&amp;c".
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                switch (c)
                {
                    case '<':
                        ps.YIA("&lt;");
                        break;
                    case '>':
                        ps.YIA("&gt;");
                        break;
                    case '&':
                        ps.YIA("&amp;");
                        break;
                    case '"':
                        if (quote)
                            ps.YIA("&quot;");
                        else
                            ps.YIA(c);
                        break;
                        
                    default:
                        ps.YIA(c);
                        break;
                }
            }
            
            return ps.g();
        }
        
        // Method: Append XML representation of this node to StringBuilder sb.
        public void Write(TextBuilder sb)
        {
            // The steps must run in this order to give open tag, content and close tag; clearing
            // IsModified afterwards means RssFeed's HasChanges no longer counts this item.
            WriteStart(sb);
            WriteChildren(sb);
            WriteEnd(sb);
            
            this.IsModified = false; // mark node as not set
        }
        
        // Method: Reset
        public virtual void Reset()
        {
            // Clears the node's own list as well as the Attributes and Children lists, so every
            // child node added before is dropped.
            Clear();
            Attributes.Clear();
            Children.Clear();
            
            // An element named exactly "item" has its name blanked, while any other name is kept.
            if (this.name.Equals("item")) // item nodes lose their name
                this.name = "";
            
            value = "";
            
            this.IsModified = false;
        }

        public override Object Clone()
        {
            // Returns ObjectList's clone unchanged; RssChannel overrides this to rebuild its
            // children.
            Object r = base.Clone();
            
            return r;
        }

        /// <summary>
        /// Every entry is cast to XmlAttribute2 by FindAttribute and WriteAttributes, so only that
        /// type may be added.
        /// </summary>
        internal ObjectList Attributes = new ObjectList();
        internal ObjectList Children = new ObjectList();
        /// <summary>
        /// Set by SetPathValue and cleared by Write and Reset; RssFeed reads it on items both to
        /// decide whether to reserialize and whether to write an item from its elements or from its
        /// stored value.
        /// </summary>
        internal bool IsModified = false; // flag indicating that node is set
        private string name = "";
        private string value = "";
        /// <summary>
        /// 0 escapes the node's value on output; any other value writes it raw.
        /// </summary>
        public int EscapeMode = 0;
    }
}
