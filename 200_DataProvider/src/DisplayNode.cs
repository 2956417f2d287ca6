/*
 * A node whose text form comes from a NodeFormatter built from the node and its Level.
 */
using System.Data.Common;

namespace DataProvider {
    internal class DisplayNode : BaseNode {
        internal int Level = 1;

        internal DisplayNode() 
        {
        }

        public override string ToString() {
            // Level is read on each call, so later changes to it affect later results.
            NodeFormatter formatter = new NodeFormatter(this, this.Level);
            string str = formatter.ToString();
            return str;
        }
    }
}
