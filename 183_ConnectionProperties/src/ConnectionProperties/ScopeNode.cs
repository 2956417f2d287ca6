/*
 * Specializes MimeMessage so each boundary part it creates is a new NodeHandler constructed with
 * this node.
 */
using System.Resources;

namespace ConnectionProperties
{
    internal sealed class ScopeNode : MimeMessage
    {
        /// <summary>
        /// Passes a null string and p straight to the base constructor.
        /// </summary>
        public ScopeNode(object p) : base((string)null, p)
        {
        }
        protected internal override Handler CreateBoundaryPart()
        {
            Handler p = new NodeHandler(false, this);
            return p;
        }
    }
}
