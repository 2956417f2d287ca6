/*
 * Leaf node that returns its literal text unchanged; BinaryNode turns a string operand into
 * "#Error!" unless string mode is on.
 */
using System;

namespace rjo150g
{
	internal sealed class StringNode : ExpressionNode
	{
		public StringNode(int index, string text, int options) : base(options)
		{
			this.Index = index;
			this.text = text;
		}

		protected internal override object Evaluate(string[] parameters)
		{
			object result = this.text;
			return result;
		}

		public override int GetIndex()
		{
			int result = this.Index;
			return result;
		}

		private string text;

		internal int Index;
	}
}
