/*
 * Renders a tree node as text by passing it and its Depth to a TreeFormatter.
 */
namespace App.Events {
    internal class IndentedNode: TreeNode {
        /// <summary>
        /// Read on every ToString call, so a change affects the next rendering.
        /// </summary>
        internal int Depth = 1;

        internal IndentedNode() {}

        public override string ToString() {
            TreeFormatter formatter = new TreeFormatter(this, Depth);
            string text = formatter.ToString();
            return text;
        }
    }
}
