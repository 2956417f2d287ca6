/*
 * Holds a value, and each yyp call returns a new lnB wrapping this node with false.
 */
using System.Runtime;
namespace fn230e
{
	internal sealed class SubResultNode : TMC
	{
		public SubResultNode(object value) : base(null, value) {}
		protected internal override TPP yyp()
		{
			TPP result=new lnB(false,(TMC)this);
			return result;
		}
	}
}
