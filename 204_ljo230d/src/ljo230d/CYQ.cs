/*
 * Prunes a parsed query tree by overriding the two Ey visitors of JD. In a WHERE clause, a Ctt
 * condition whose column is unknown to the WW registered for the alias, or whose field's hA() is
 * false, is dropped by returning null. Composite nodes are rebuilt from their visited children so
 * that the nulls propagate upward. A CtN loses the dropped side, and a Ctu is dropped entirely.
 * When an unchanged CtN has two comparisons on matching columns, one of which is an Equal, only
 * that Equal comparison is kept.
 */
namespace ljo230d
{
	//QueryOptimizerExpressions
	internal sealed class CYQ : JD
	{
		#region Constructor

		public CYQ(uav<string, WW> tableParserParam, Col aliasNameParam)
			: base()
		{
			this.tableParsers = tableParserParam;
			this.aliasName = aliasNameParam;
		}
		#endregion

		#region Variables

		private readonly uav<string, WW> tableParsers;
		private readonly Col aliasName;
		#endregion

		#region Methods
		protected override CQx Ey(CQx condition)
		{
			// Pruning applies only while the WHERE clause is being visited and only to Ctt
			// conditions. Everything else goes to the base visitor.
			if (this.bct == CEY.Where
				&& condition is Ctt)
			{
				string tableKey = vE.oJ(this.aliasName.U());
				if (this.tableParsers.ContainsKey(tableKey))
				{
					WW tableParserObject = this.tableParsers.o(tableKey);
					uNu field = tableParserObject.U(condition.L());
					// Returning null removes this condition. Callers treat null as "drop this
					// branch".
					if (field == null || !field.hA())
					{
						return null;
					}
				}
			}
			return base.Ey(condition);
		}

		protected override CQz Ey(CQz expression)
		{
			if (expression is CtN)
			{
				CtN andBooleanExpressionEx = (CtN) expression;
				CQt leftExpression = Ey(andBooleanExpressionEx.L());
				CQt rightExpression = Ey(andBooleanExpressionEx.r());
				// A reference change on either side means something below was pruned, so the node
				// is rebuilt rather than reused.
				if (leftExpression != andBooleanExpressionEx.L()
					|| rightExpression != andBooleanExpressionEx.r())
				{
					if (leftExpression != null
						&& rightExpression != null)
					{
						// The connective g() of the original node is carried over into the rebuilt
						// node.
						return new CtN(leftExpression, andBooleanExpressionEx.g(), rightExpression);
					}
					if (leftExpression != null)
					{
						// With one side pruned, the surviving side replaces the whole CtN,
						// whatever its connective was.
						return (CQz) leftExpression;
					}
					if (rightExpression != null)
					{
						return (CQz) rightExpression;
					}
					return null;
				}
				// This is reached only when neither side changed. If both are comparisons whose
				// left sides are Ctt columns and vE.pb holds for their names, an Equal comparison
				// on the left wins over one on the right.
				if (leftExpression is Ctu
					&& rightExpression is Ctu)
				{
					Ctu binaryBooleanExpressionEx = (Ctu) leftExpression;
					Ctu binaryBooleanExpressionEx2 = (Ctu) rightExpression;
					if (binaryBooleanExpressionEx.P() is Ctt
						&& binaryBooleanExpressionEx2.P() is Ctt)
					{
						Ctt columnExpressionEx = (Ctt) binaryBooleanExpressionEx.P();
						Ctt columnExpressionEx2 = (Ctt) binaryBooleanExpressionEx2.P();
						if (vE.pb(columnExpressionEx.L(), columnExpressionEx2.L()))
						{
							if (binaryBooleanExpressionEx.g() == CEF.Equal)
							{
								return binaryBooleanExpressionEx;
							}
							if (binaryBooleanExpressionEx2.g() == CEF.Equal)
							{
								return binaryBooleanExpressionEx2;
							}
						}
					}
				}
				return andBooleanExpressionEx;
			}
			if (expression is Ctu)
			{
				Ctu binaryBooleanExpressionEx3 = (Ctu) expression;
				CQt leftExpression = Ey(binaryBooleanExpressionEx3.P());
				CQt rightExpression = Ey(binaryBooleanExpressionEx3.K());
				// A comparison cannot stand with a missing operand, so losing either side drops
				// the whole comparison.
				if (leftExpression != binaryBooleanExpressionEx3.P()
					|| rightExpression != binaryBooleanExpressionEx3.K())
				{
					if (leftExpression != null
						&& rightExpression != null)
					{
						return new Ctu(leftExpression, binaryBooleanExpressionEx3.g(), rightExpression);
					}
					return null;
				}
				return binaryBooleanExpressionEx3;
			}
			return base.Ey(expression);
		}
		#endregion
	}
}
