/*
 * Stores header values under names lowercased with the invariant culture, so Add and GetValues
 * ignore case. Every value added for a name is kept in a list. The table maps each lowercased name
 * to its value list, and keys records each name once, in the order it was first added.
 */
using System;
using System.Collections;
namespace ConnectionProperties
{
    internal sealed class HeaderCollection
    {
        public void Clear()
        {
            this.table.Clear();
            this.keys.Truncate(0);
        }
        public void Add(string name, string value)
        {
            name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            NodeList list = this.GetValues(name);
            if (list == null)
            {
                list = new NodeList();
                this.table[name] = list;
                this.keys.Add(name);
            }
            list.Add(value);
        }
        public NodeList GetKeys()
        {
            NodeList result = this.keys;
            return result;
        }
        public NodeList GetValues(string name)
        {
            // Returns null for a name that was never added.
            name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            NodeList result = (NodeList)this.table[name];
            return result;
        }
        public override string ToString()
        {
            // Writes one "name: value\r\n" line for each stored value, using the lowercased name.
            // For example, Add("To","a") then Add("to","b") gives "to: a\r\nto: b\r\n".
            TextBuilder2 builder = new TextBuilder2();
            IEnumerator keyEnumerator = CollectionUtil.H(this.table);
            while (keyEnumerator.MoveNext())
            {
                string text = (string)keyEnumerator.Current;
                NodeList list = this.GetValues(text);
                for (int i = 0; i < list.Count; i++)
                {
                    builder.YLb(text + ": " + list[i] + "\r\n");
                }
            }
            return builder.i();
        }
        private NodeList keys = new NodeList();
        private Hashtable table = new Hashtable();
    }
}
