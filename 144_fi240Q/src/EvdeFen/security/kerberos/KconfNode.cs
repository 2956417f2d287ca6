/*
 * Stores one section of a parsed krb5 configuration file as a tree node with a name, its own key
 * and value pairs, and child nodes, filled in by KconfParser. parse answers lookups. With no realm
 * it collects values for the key from this node's pairs. With a realm it searches the subtree
 * depth-first for nodes of that name and collects the key's values from each. Matches are appended
 * to the caller's collection and duplicates are kept.
 */
using System;
using fi220i;

namespace evdefen.security.kerberos
{
    /// Tree node to hold kerberos configuration file.
    internal sealed class KconfNode
    {
        String name;
        otM<KconfNode> children;  //trees
        otM<KconfPair> pairs;

        public KconfNode(String _name)
        {
            this.name = _name;
            pairs = new otM<KconfPair>();
            children = new otM<KconfNode>();
        }

        public String getName()
        {
            String retVal = this.name;
            return retVal;
        }

        public otM<KconfNode> getChildren()
        {
            otM<KconfNode> retVal = children;
            return retVal;
        }

        public otM<KconfPair> getPairs()
        {
            otM<KconfPair> retVal = pairs;
            return retVal;
        }

        public bool hasChildren()
        {

            bool retVal;
            if (children.Sy() > 0)
            {
                retVal = true;
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }

        public void add(String key, String value)
        {
            pairs.Add(new KconfPair(key, value));
        }

        //Add the node.
        public void appendChild(KconfNode child)
        {
            children.Add(child);
        }

        /// <summary>
        /// A null key adds nothing; so does a realm on a node without children, since only children
        /// are searched, never this node's own name.
        /// </summary>
        public void parse(String realm, String key, otM<string> results)
        {
            if (key == null)
            {
                return;
            }

            if (realm == null)
            {
                search(pairs, key, results);
            }
            else if (hasChildren())
            {
                search(children, realm, key, results);
            }
        }

        /// <summary>
        /// A matching node's pairs are searched but not its children, so a same-named node nested
        /// under a match is not reached.
        /// </summary>
        static void search(otM<KconfNode> children, String realm, String key, otM<string> results)
        {
            KconfNode child = null;
            int index = 0;
            while (index < children.Sy())
            {
                child = children.Ly(index);
                if (child.getName().Equals(realm))
                {
                    search(child.getPairs(), key, results);
                }
                else if (child.hasChildren())
                {
                    search(child.getChildren(), realm, key, results);
                }
                index++;
            }
        }

        /// <summary>
        /// Keys are compared with string.Equals, so case counts; two kdc lines for one realm give
        /// two results.
        /// </summary>
        static void search(otM<KconfPair> pairs, String key, otM<string> results)
        {
            KconfPair pair = null;
            int index = 0;
            while (index < pairs.Sy())
            {
                pair = pairs.Ly(index);
                if (pair.getKey().Equals(key))
                {
                    results.Add(pair.getValue());
                }
                index++;
            }
        }
    }
}
