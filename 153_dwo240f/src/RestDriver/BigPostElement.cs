/*
 * Builds a post element from one value, and each request for a writer yields a new BigPostWriter
 * bound to it.
 */
using System.Windows.Forms;

namespace RestDriver
{
    internal sealed class BigPostElement : PostElement
    {
        /// <summary>
        /// The base receives null for its first argument; only the value is supplied.
        /// </summary>
        public BigPostElement(object value)
            : base(null, value)
        {
        }
        protected internal override PostWriter CreateWriter()
        {
            // The writer is created with false and a reference back to this element.
            PostWriter writer = new BigPostWriter(false, this);
            return writer;
        }
    }
}
