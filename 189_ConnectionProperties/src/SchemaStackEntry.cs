/*
 * Holds one frame of the reader's element stack: a node together with the container name it was
 * opened under. Name is the node's own K unless that is empty, then the parent name, which lets
 * AttachToParent recognise unnamed frames. The Add and Set methods write into the node's lists and
 * maps, so children reach the tree through this frame.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class SchemaStackEntry
    {
        internal string ParentName;
        internal string Name;
        internal Nr Element;

        internal SchemaStackEntry(string b, Nr c)
        {
            ParentName = b;
            Element = c;
            // c.K must not be null here, since Equals is called on it.
            if (!c.K.Equals(string.Empty))
            {
                Name = c.K;
            }
            else
            {
                Name = b;
            }
        }

        public void AddProperty(Nr temp)
        {
            Element.c.Add(temp);
        }

        public void AddItem(Nr temp)
        {
            Element.R.Add(temp);
        }

        public void AddDefinition(string b, Nr temp)
        {
            Element.g.w(b, temp);
        }

        public void AddDependentSchema(Nr temp)
        {
            Element.u.Add(temp);
        }

        public void AddAllOf(Nr temp)
        {
            Element.x.Add(temp);
        }

        public void AddAnyOf(Nr temp)
        {
            Element.M.Add(temp);
        }

        public void AddChild(Nr temp)
        {
            Element.k.Add(temp);
        }

        public void AddOneOf(Nr temp)
        {
            Element.ajn.Add(temp);
        }

        public void AddContains(Nr temp)
        {
            Element.Y.Add(temp);
        }

        public void SetDependentRequired(ConfigMap<string, ValueList<string>> poss)
        {
            Element.ajo = poss;
        }

        public void SetKeyword(string b, string temp)
        {
            Element.m.w(b, temp);
        }

        public void SetValue(string b, string temp)
        {
            Element.w.w(b, temp);
        }

        public string GetParentName()
        {
            return ParentName;
        }

        public Nr GetElement()
        {
            return Element;
        }
    }
}
