/*
 * Link in a singly linked chain: each node stores and returns its successor node.
 */
using System.Windows.Forms;
using System.Management;

namespace QueryEngine
{
	internal interface INode
	{
		void SetSuccessor(INode successor);
		INode GetSuccessor();
	}
}
