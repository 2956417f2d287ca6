namespace QueryEngine
{
	internal class UnicodeFunction : FunctionBase
	{
		public UnicodeFunction() : base("UNICODE", 11, 1, 1)
		{
		}

		/// <summary>
		/// Returns the UTF-16 code of the first character. Null gives 0, and an empty string gives
		/// null.
		/// </summary>
		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			if (this.g(d[0]))
			{
				return 0;
			}
			// An empty string has no first character, so it yields null.
			string text = FunctionBase.ValueCast.ll(d[0], null);
			return text.Length > 0 ? (object)(int)text[0] : null;
		}
	}
}
