/*
 * Leaf node that yields a double, read from its own text or, when the text starts with "@p", from
 * the caller's parameters array.
 */
using System;

namespace rjo150g
{
	internal sealed class NumberNode : ExpressionNode
	{
		public NumberNode(int index, string text, int options) : base(options)
		{
			this.index = index;
			this.text = text;
		}

		protected internal override object Evaluate(string[] parameters)
		{
			try
			{
				bool flag = this.text.StartsWith("@p");
				if (flag)
				{
					string number = Xry.a(this.text, 2);
					// The position is one less than Xor.AX's result, so a result of 2 reads
					// parameters[1].
					int position = Xor.AX(number, -1) - 1;
					flag = (parameters != null && parameters.Length > 0 && position > -1);
					if (flag)
					{
						return Xor.U(parameters[position], 0.0);
					}
				}
				else
				{
					return Xor.U(this.text, 0.0);
				}
			}
			catch (Exception)
			{
			}
			// Reached on any exception or an unusable position, so a bad or missing parameter
			// always fails with this node's index.
			throw new XFi(this.index, "Unable to convert the value [" + this.text + "] to double.");
		}

		public override int GetIndex()
		{
			int result = this.index;
			return result;
		}

		private string text;

		internal int index;
	}
}
