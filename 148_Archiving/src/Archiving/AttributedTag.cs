/*
 * Holds a tag name plus ordered attribute name/value pairs. ParseTag fills them from text made of
 * a name followed by space-separated key="value" tokens, and ToString renders them back in
 * bracketed form. Names and values sit in two parallel lists whose entries pair up by index, and
 * every accessor reads or writes one of the lists at that index.
 */
namespace Archiving
{
    using System;

    internal sealed class AttributedTag
    {
        private string tagName = "";
        /// <summary>
        /// Pairs with attributeValues by index; GetAttributeCount reports only this list's count.
        /// </summary>
        private ObjectList attributeNames = new ObjectList();
        private ObjectList attributeValues = new ObjectList();

        public AttributedTag()
        {
        }

        public bool ParseTag(string a)
        {
            // The input "-" is accepted as a tag with nothing in it: no field changes and true is
            // returned.
            if (!"-".Equals(a))
            {
                char[] separator = new char[] { ' ' };
                // Splitting on single spaces means doubled spaces produce empty tokens, and those
                // fail the "=" check below.
                string[] strArray = a.Split(separator);
                this.tagName = strArray[0];
                for (int i = 1; i < strArray.Length; i++)
                {
                    int index = strArray[i].IndexOf("=", StringComparison.Ordinal);
                    // Rejects a token with no "=", one that starts with "=", or one that ends with
                    // it.
                    if ((index <= 0) || (index >= (strArray[i].Length - 1)))
                    {
                        return false;
                    }
                    string key = ByteConverter.Nd(strArray[i], 0, index);
                    string str3 = ByteConverter.ap(strArray[i], index + 1);
                    int length = str3.Length;
                    // The value must be at least three characters long and wrapped in double
                    // quotes, so an empty quoted value fails. Attributes added from earlier tokens
                    // stay in the lists after a false return.
                    if ((length <= 2) || (str3[0] != '"') || (str3[length - 1] != '"'))
                    {
                        return false;
                    }
                    this.attributeNames.Add(key);
                    this.attributeValues.Add(ByteConverter.Nd(str3, 1, length - 1));
                }
            }
            return true;
        }

        public override string ToString()
        {
            string str = "[" + this.tagName;
            for (int i = 0; i < this.attributeNames.Count; i++)
            {
                // Example: tag b with attribute x of value y renders as [b x="y"].
                str = str + " " + this.attributeNames[i] + "=\"" + this.attributeValues[i] + "\"";
            }
            str = str + "]";
            return str;
        }

        public string GetAttributeName(int a)
        {
            return (string) this.attributeNames[a];
        }

        public void InsertAttributeName(string a, int c)
        {
            this.attributeNames.SetItem(a, c);
        }

        public string GetAttributeValue(int a)
        {
            return (string) this.attributeValues[a];
        }

        public void InsertAttributeValue(string a, int c)
        {
            this.attributeValues.SetItem(a, c);
        }

        public string GetTagName()
        {
            return this.tagName;
        }

        public void SetTagName(string a)
        {
            this.tagName = a;
        }

        public int GetAttributeCount()
        {
            return this.attributeNames.Count;
        }

        public void RemoveAttribute(int a)
        {
            // Both lists get the same size argument, so names and values stay paired.
            this.attributeNames.SetSize(a);
            this.attributeValues.SetSize(a);
        }
    }
}
