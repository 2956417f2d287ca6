/*
 * An expression leaf that returns its token text unchanged, whatever the parameters or options,
 * and reports the token position it was given when parsed.
 */
namespace QueryRewriting
{
	internal sealed class RawTextNode : ExpressionNode
	{
		private string text;
		internal int tokenIndex;
		public RawTextNode(int position, string text, int options) : base(options)
		{
			tokenIndex = position;
			this.text = text;
		}
		protected internal override object Evaluate(string[] parameters)
		{
			object result = text;
			return result;
		}
		public override int Position()
		{
			int position = this.tokenIndex;
			return position;
		}
	}
}
