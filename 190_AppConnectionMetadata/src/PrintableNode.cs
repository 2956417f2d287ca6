/*
 * Produces a node's text form by handing the node to a Formatter.
 */
namespace App.ConnectionMetadata
{
    internal class PrintableNode : Printable
    {
        /// <summary>
        /// Starts at 1, and each ToString call passes its current value to a new Formatter.
        /// </summary>
        internal int Level = 1;

        internal PrintableNode()
        {
        }

        public override string ToString()
        {
            Formatter pyVar = new Formatter(this, Level);
            string s = pyVar.ToString();
            return s;
        }
    }
}
