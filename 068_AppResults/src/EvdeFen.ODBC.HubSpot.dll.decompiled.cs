/*
 * Pushes a node holding start, end and handler onto a depth-indexed stack in the shared state,
 * handing off to overflow handling at depth 100.
 */
namespace App.Results
{
    internal partial class NodeBuffer
    {
        private static void PushNode(BufferState state, int start, int end, Handler handler)
        {
            Node node = new Node();
            state.Depth++;
            // Depth is raised before this check, so depth 99 becomes 100 and overflows; stored
            // nodes use indices up to 99.
            bool hasRoom = state.Depth < 100;
            if (!hasRoom)
            {
                HandleOverflow(state, handler);
            }
            else
            {
                state.Nodes[state.Depth] = node;
                node.Start = start;
                node.End = end;
                node.Handler = handler;
            }
        }
    }
}
