/*
 * Holds one node of the schema tree built by SchemaLoader: a tag, reference, display name,
 * occurrence limits, position, length, repeat count, type text, code and child nodes. GetValue,
 * GetLookupKey and ToString each choose among the three names, each in its own order of
 * preference.
 */
namespace ConnectionProperties
{
    internal sealed class SchemaNode2 : CertificateItemBase
    {
        private string tag;

        private string reference;

        private string displayName;

        private string text;

        /// <summary>
        /// Created on the first AddChild, so GetChildren returns null for a node that has never had
        /// a child.
        /// </summary>
        private NodeList children;

        private string code;

        /// <summary>
        /// Occurrence limits and the repeat count default to 1, position to 0 and length to 1.
        /// SchemaLoader stores -1 in maxOccurs for unbounded.
        /// </summary>
        private int minOccurs = 1;

        private int maxOccurs = 1;

        private int position = 0;

        private int length = 1;

        private int repeats = 1;

        public SchemaNode2()
        {
        }

        public string GetTag()
        {
            string value = tag;
            return value;
        }

        public void SetTag(string value)
        {
            tag = value;
        }

        public string GetReference()
        {
            string value = reference;
            return value;
        }

        public void SetReference(string value)
        {
            reference = value;
        }

        public string GetDisplayName()
        {
            string value = displayName;
            return value;
        }

        public void SetDisplayName(string value)
        {
            displayName = value;
        }

        public int GetMinOccurs()
        {
            int value = minOccurs;
            return value;
        }

        public void SetMinOccurs(int value)
        {
            minOccurs = value;
        }

        public int GetMaxOccurs()
        {
            int value = maxOccurs;
            return value;
        }

        public void SetMaxOccurs(int value)
        {
            maxOccurs = value;
        }

        public int GetPosition()
        {
            int value = position;
            return value;
        }

        public void SetPosition(int value)
        {
            position = value;
        }

        public int GetLength()
        {
            int value = length;
            return value;
        }

        public void SetLength(int value)
        {
            length = value;
        }

        public string GetText()
        {
            string value = text;
            return value;
        }

        public void SetText(string value)
        {
            text = value;
        }

        public int GetRepeats()
        {
            int value = repeats;
            return value;
        }

        public void SetRepeats(int value)
        {
            repeats = value;
        }

        public NodeList GetChildren()
        {
            NodeList value = children;
            return value;
        }

        public string GetCode()
        {
            string value = code;
            return value;
        }

        public void SetCode(string value)
        {
            code = value;
        }

        public void AddChild(SchemaNode2 child)
        {
            if (children == null)
            {
                children = new NodeList();
            }
            children.Add(child);
        }

        /// <summary>
        /// False both when no child list exists and when the list is empty.
        /// </summary>
        public bool HasChildren()
        {
            bool value = (children != null) && (children.Count > 0);
            return value;
        }

        /// <summary>
        /// Takes the first child's value recursively, else the tag, else the reference. A loop
        /// whose first child is an LS segment therefore yields LS.
        /// </summary>
        public string GetValue()
        {
            string value;
            if (this.HasChildren())
            {
                value = ((SchemaNode2)children[0]).GetValue();
            }
            else if (this.GetTag() != null)
            {
                value = this.GetTag();
            }
            else
            {
                value = this.GetReference();
            }
            return value;
        }

        /// <summary>
        /// Prefers the display name, then the reference, then the tag; SchemaTreeBuilder uses it to
        /// name segments and elements.
        /// </summary>
        public string GetLookupKey()
        {
            string value;
            if (this.GetDisplayName() != null)
            {
                value = this.GetDisplayName();
            }
            else if (this.GetReference() != null)
            {
                value = this.GetReference();
            }
            else
            {
                value = this.GetTag();
            }
            return value;
        }

        /// <summary>
        /// Unlike the other two, this checks for empty as well as null, and falls back to the base
        /// text when both reference and tag are empty.
        /// </summary>
        public override string ToString()
        {
            string value;
            if (StringUtil.IsNullOrEmpty(this.GetReference()) == false)
            {
                value = this.GetReference();
            }
            else if (StringUtil.IsNullOrEmpty(this.GetTag()) == false)
            {
                value = this.GetTag();
            }
            else
            {
                value = base.ToString();
            }
            return value;
        }
    }
}
