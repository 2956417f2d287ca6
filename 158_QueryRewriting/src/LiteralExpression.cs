using System.Resources;

namespace QueryRewriting
{
	/// <summary>
	/// This node returns its stored string unchanged for every row. GetResultType returns null, so
	/// callers get no type information from it, and it is always constant.
	/// </summary>
	internal sealed class LiteralExpression : Hl
	{
		public LiteralExpression(string value)
		{
			this.text = value;
		}

		public override object Evaluate(IMetadataSource2 source, DataReaderWrapper reader)
		{
			return this.text;
		}

		public override ResolvedInfo GetResultType(IMetadataSource2 source)
		{
			return null;
		}

		public override bool IsConstant()
		{
			return true;
		}

		private readonly string text;
	}
}
