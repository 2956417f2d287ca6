/*
 * Holds the values passed at construction: an owning GWe, a parts array, primary and secondary
 * strings, left and right GWQ nodes, GFG settings and an extra string. Only the label starts unset
 * and is assigned later through A. Primary and secondary can also be replaced through their
 * setters.
 */
namespace reo150R
{
    internal sealed class GWo
    {
        private GWe owner;

        private string primary;

        private string secondary;

        private string label;

        private GWQ rightNode;

        private GWQ leftNode;

        private string[] parts;

        private GFG settings;

        private string extra;

        public GWo(GWe owner, string[] parts, string primary, string secondary, GWQ left, GWQ right, GFG settings, string extra)
        {
            this.owner = owner;
            this.parts = parts;
            this.primary = primary;
            this.secondary = secondary;
            this.rightNode = right;
            this.leftNode = left;
            this.settings = settings;
            this.extra = extra;
        }

        public string[] d()
        {
            return this.parts;
        }

        public string f()
        {
            return this.label;
        }

        public void A(string value)
        {
            this.label = value;
        }

        public string k()
        {
            return this.primary;
        }

        public void J(string value)
        {
            this.primary = value;
        }

        public string x()
        {
            return this.secondary;
        }

        public void q(string value)
        {
            this.secondary = value;
        }

        /// <summary>
        /// w returns the right node and r the left one, matching the right and left constructor
        /// arguments.
        /// </summary>
        public GWQ w()
        {
            return this.rightNode;
        }

        public GWQ r()
        {
            return this.leftNode;
        }

        public GFG G()
        {
            return this.settings;
        }

        public string c()
        {
            return this.extra;
        }

        public GWe S()
        {
            return this.owner;
        }
    }
}
