/*
 * Pushes an entry holding two integers and an owner onto the state's entry stack, or passes to
 * overflow handling once the depth limit is reached.
 */
using System.CodeDom;
using System.Windows.Forms;

using Microsoft.VisualBasic;
using System.Runtime;

namespace Configuration
{
	internal partial class NodeBuffer
	{
		private static void PushEntry(NodeBuffer.BufferState state, int first, int second, NodeBuffer.NodeOwner owner)
		{
			NodeBuffer.NodeEntry entry = new NodeBuffer.NodeEntry();
			// Depth rises before the limit check and stays raised on overflow; from depth 98, the
			// push fills slot 99 and the next push overflows at 100.
			state.Depth++;
			bool hasRoom = state.Depth < 100;
			if (!hasRoom)
			{
				HandleOverflow(state, owner);
			}
			else
			{
				state.Entries[state.Depth] = entry;
				entry.First = first;
				entry.Second = second;
				entry.Owner = owner;
			}
		}
	}
}
