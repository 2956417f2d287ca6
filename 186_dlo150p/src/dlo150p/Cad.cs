/*
 * Error tied to a parsed node: J keeps the node, and when node.cpk exists y holds
 * Cff.B(node.cpk.cqh) and l the line node.B - node.cpk.cqf, so B 42 and cqf 10 give 32.
 */
namespace dlo150p
{
    internal class Cad : CodedException
    {
        internal Cxe J;
        internal string y = "";
        internal int l = 0;
        /// <summary>
        /// The base details are only the location text, which is empty unless node, cpk and cqh are
        /// all set.
        /// </summary>
        internal Cad(string code, string message, Cxe node) : base(code, message, describeLocation(node))
        {
            if (node != null && node.cpk != null)
            {
                this.y = Cff.B(node.cpk.cqh);
                this.l = node.B - node.cpk.cqf;
            }

            this.J = node;
        }

        private static string describeLocation(Cxe node)
        {
            string location = "";
            if (node != null && node.cpk != null && node.cpk.cqh != null)
            {
                location = "\n File: " + Cff.B(node.cpk.cqh) + "\n Line: " + (node.B - node.cpk.cqf);
            }

            return location;
        }
    }
}
