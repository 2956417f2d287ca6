/*
 * Describes an element by prefix, local name and namespace URI, and keeps a list of NamespaceDecl
 * children that can be added and looked up.
 */
namespace Archiving
{
    using System;

    internal sealed class ElementNode
    {
        public string localName;
        public string prefix;
        public string namespaceUri;
        public bool isDeclared;
        public ObjectList children;

        public ElementNode() : this("", "", "")
        {
        }

        /// <summary>
        /// Note the parameter order: a is the prefix, c the local name and d the namespace URI.
        /// </summary>
        public ElementNode(string a, string c, string d)
        {
            this.children = new ObjectList();
            this.localName = c;
            this.namespaceUri = d;
            this.prefix = a;
        }

        public string GetQualifiedName()
        {
            // An empty prefix yields the bare local name; otherwise, for example, prefix p and
            // name n give "p:n".
            if (this.prefix.Length <= 0)
            {
                return this.localName;
            }
            return (this.prefix + ":" + this.localName);
        }

        public NamespaceDecl AddChild(string a, string c)
        {
            // The arguments reach NamespaceDecl in reversed order, c first and then a.
            NamespaceDecl tr = new NamespaceDecl(c, a);
            this.children.Add(tr);
            return tr;
        }

        public NamespaceDecl FindChild(string a)
        {
            // Because the search runs from the end, the most recently added child whose U()
            // matches wins when several match.
            for (int i = this.children.Count - 1; i >= 0; i--)
            {
                NamespaceDecl tr = (NamespaceDecl) this.children[i];
                if (tr.U().Equals(a))
                {
                    return tr;
                }
            }
            return null;
        }
    }
}
