using System.Resources;

namespace QueryRewriting
{
	/// <summary>
	/// This node wraps a jpe expression and is never treated as constant, so it is never folded.
	/// </summary>
	internal sealed class WrappedExpression : Hl
	{
		public WrappedExpression(jpe expression)
		{
			this.expression = expression;
		}

		public override bool IsConstant()
		{
			return false;
		}

		private readonly jpe expression;
	}
}
