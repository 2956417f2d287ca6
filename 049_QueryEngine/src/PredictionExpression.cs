/*
 * Expression node holding an input expression, a primary FunctionCall, an optional fallback and a
 * negation flag. It is never an identifier and reports null metadata as its token. GetValue builds
 * the clone from GetValue copies of input and primary, and copies fallback only when it is
 * non-null.
 */
namespace QueryEngine
{
	internal sealed class PredictionExpression : ExpressionBase
	{
		public PredictionExpression(bool negated, ExpressionBase input, FunctionCall primary, FunctionCall fallback)
		{
			this.negated = negated;
			this.input = input;
			this.primary = primary;
			this.fallback = fallback;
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
			object obj = new PredictionExpression(this.negated, (ExpressionBase)this.input.GetValue(), (FunctionCall)this.primary.GetValue(), (this.fallback != null) ? ((FunctionCall)this.fallback.GetValue()) : null);
			return obj;
		}

		/// <summary>
		/// Nothing to do here, because GetValue passes every readonly field to the constructor.
		/// </summary>
		protected override void CopyFrom(ExpressionBase other)
		{
		}

		public bool IsNegated()
		{
			bool result = this.negated;
			return result;
		}

		public FunctionCall GetFallback()
		{
			FunctionCall result = this.fallback;
			return result;
		}

		public FunctionCall GetPrimary()
		{
			FunctionCall result = this.primary;
			return result;
		}

		public ExpressionBase GetInput()
		{
			ExpressionBase result = this.input;
			return result;
		}

		private readonly bool negated;

		private readonly FunctionCall primary;

		private readonly FunctionCall fallback;

		private readonly ExpressionBase input;
	}
}
