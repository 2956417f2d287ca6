/*
 * Expression node carrying raw text. It is never an identifier and reports null metadata as its
 * token. It clones by constructing a new instance with the same text, so CopyFrom has nothing to
 * do.
 */
namespace QueryEngine
{
	internal class StringLiteral : ExpressionBase
	{
		public StringLiteral(string text)
		{
			this.text = text;
		}

		public override bool IsIdentifier()
		{
			bool result = false;
			return result;
		}

		public override ColumnMeta GetToken()
		{
			ColumnMeta meta = ColumnMeta.GetNull();
			return meta;
		}

		public override object GetValue()
		{
			object obj = new StringLiteral(this.text);
			return obj;
		}

		protected override void CopyFrom(ExpressionBase other)
		{
		}

		public string GetText()
		{
			string result = this.text;
			return result;
		}

		private readonly string text;
	}
}
