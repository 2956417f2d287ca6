/*
 * Holds one matched expression with a locked flag. A replacement and its replaced and skipped
 * flags are set later, together, through SetReplacement. Until that call the replacement is null
 * and both flags are false.
 */
namespace QueryEngine
{
	internal sealed class MatchInfo
	{
		public MatchInfo(ExpressionBase expression, bool locked)
		{
			this.expression = expression;
			this.locked = locked;
		}

		public void SetReplacement(ExpressionBase replacement, bool replaced, bool skipped)
		{
			this.replacement = replacement;
			this.replaced = replaced;
			this.skipped = skipped;
		}

		public bool IsLocked()
		{
			bool result = this.locked;
			return result;
		}

		public bool IsSkipped()
		{
			bool result = this.skipped;
			return result;
		}

		public ExpressionBase GetReplacement()
		{
			ExpressionBase result = this.replacement;
			return result;
		}

		public ExpressionBase GetExpression()
		{
			ExpressionBase result = this.expression;
			return result;
		}

		public bool IsReplaced()
		{
			return this.replaced;
		}

		private ExpressionBase expression;

		private bool locked;

		private ExpressionBase replacement;

		private bool replaced;

		private bool skipped;
	}
}
