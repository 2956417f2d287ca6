/*
 * Builds KconfNode trees as KerberosProperties feeds a configuration file to QvC with this object
 * as its QvF. Ec creates a node and hands it to m_nodes; EB hands a key to m_names, and Em takes
 * one back to add a pair to m_nodes.Q(). ED stores the node in m_roots by name when m_nodes.M() is
 * 1, else attaches it to m_nodes.Q().
 */
using evdefen.security.kerberos;
using fi220i;

namespace evdefen.security.kerberos
{
    internal sealed class KconfParser : QvF
    {
        private Mkv<string> m_names;
        private Mkv<KconfNode> m_nodes;
        private MPB<string, KconfNode> m_roots;

        public KconfParser()
        {
            m_names = new Mkv<string>();
            m_nodes = new Mkv<KconfNode>();
            m_roots = new MPB<string, KconfNode>();
        }

        public void Ec(string name)
        {
            // A null name takes the node's name from m_names.x(), the same source Em uses for
            // keys.
            if (name == null)
            {
                string formattedString = m_names.x();
                KconfNode parent = new KconfNode(formattedString);
                m_nodes.x(parent);
            }
            else
            {
                KconfNode node = new KconfNode(name);
                m_nodes.x(node);
            }
        }

        public void ED()
        {
            if (m_nodes.M() == 1)
            {
                KconfNode root = m_nodes.x();
                m_roots.x(root.getName(), root);
                return;
            }
            KconfNode child = m_nodes.x();
            KconfNode parent = m_nodes.Q();
            parent.appendChild(child);
        }

        public void EB(string key)
        {
            m_names.x(key);
        }

        public void Em(string value)
        {
            string key = m_names.x();
            KconfNode node = m_nodes.Q();
            node.add(key, value);
        }

        /// <summary>
        /// A null name returns null without consulting m_roots.
        /// </summary>
        public KconfNode GetRoot(string name)
        {
            KconfNode retVal = null;

            if (name != null)
            {
                retVal = m_roots.x(name);
            }
            return retVal;
        }
    }
}
