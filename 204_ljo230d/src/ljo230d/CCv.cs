/*
 * Query visitor that offers each column reference to every view provider in turn and treats a
 * result that differs by reference as an expansion. In rewrite mode the expanded node replaces the
 * original. In check mode the original is kept and containsViews records the hit.
 */
namespace ljo230d
{
	internal sealed class CCv : JD
	{
		private Car<CCY> views;

		private bool replaced = false;

		private bool checkOnly = false;

		private bool containsViews = false;

		private bool force = false;

		public CCv(bool checkOnly, bool force)
		{
			this.checkOnly = checkOnly;
			this.force = force;
		}

		public bool s(Car<CCY> views, CxH query)
		{
			this.views = views;
			// replaced is reset on each call, but containsViews is not, so it accumulates over the
			// life of the instance.
			this.replaced = false;
			this.Ef(query);
			return this.replaced;
		}

		public bool e()
		{
			return this.containsViews;
		}

		protected override Col Ey(Col column)
		{
			// Only columns for which eg() and ey() are both false are offered to the views; all
			// others go to the base visitor.
			bool isPlain = !column.eg() && !column.ey();
			Col result;
			if (isPlain)
			{
				Col expanded = column;
				foreach (CCY view in this.views)
				{
					expanded = view.Ep(expanded, this.force);
				}
				bool changed = !object.ReferenceEquals(expanded, column);
				if (changed)
				{
					this.replaced = true;
				}
				bool onlyCheck = this.checkOnly;
				if (onlyCheck)
				{
					this.containsViews = this.containsViews || this.replaced;
					result = column;
					return result;
				}
				result = expanded;
			}
			else
			{
				result = base.Ey(column);
			}
			return result;
		}

		protected override CQx Ey(CQx expression)
		{
			bool isTableExpression = expression is Ctt;
			if (isTableExpression)
			{
				Col column = null;
				bool noColumn = expression.Xf() == null;
				if (noColumn)
				{
					// A table expression without its own column falls back to bcu.Wn().
					column = this.bcu.Wn();
				}
				else
				{
					column = expression.Xf();
				}
				bool hasColumn = column != null;
				if (hasColumn)
				{
					Col original = column;
					foreach (CCY view in this.views)
					{
						column = view.Ep(column, this.force);
					}
					// A result counts as an expansion only if it also answers ey(). The node is
					// then rebuilt from column.J(), keeping the CoW kind or the remaining Ctt
					// parts.
					bool expanded = !object.ReferenceEquals(original, column) && column.ey();
					if (expanded)
					{
						if (this.checkOnly)
						{
							this.replaced = true;
							this.containsViews = true;
							return base.Ey(expression);
						}
						bool isCoW = expression is CoW;
						if (isCoW)
						{
							return new CoW(new Col(column.J()));
						}
						return new Ctt(new Col(column.J()), expression.L(), expression.N(), expression.Xp(), expression.XR());
					}
				}
			}
			return base.Ey(expression);
		}
	}
}
