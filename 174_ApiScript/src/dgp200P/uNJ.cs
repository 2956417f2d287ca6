/*
 * Analyzer used for a mapped table whose table.i() is set. gU stores the table, extra clause and
 * condition from e, then calls H(lXW.Full) before base.gU. gw accepts only a column compared with
 * an lEN literal, and only when neither table has a uIK mapping and both pass At(). gS rejects
 * every function expression.
 */
namespace dgp200P
{
	internal sealed class uNJ : Ju
	{
		private lId table;
		private lTI extraClause;
		private lTI condition;

		protected internal override bool gw(lTI f)
		{
			if (!(f is lTo))
			{
				return base.gw(f);
			}

			lTo comparison = (lTo) f;
			lTI left;
			lTI right;
			left = comparison.i();
			right = comparison.u();

			if (!(right is lEN))
			{
				H(lXW.Partial);
				L(comparison);
				if (condition != null)
				{
					L(condition);
				}
				if (extraClause != null)
				{
					L(extraClause);
				}
				return false;
			}

			if (!(left is lrh))
			{
				H(lXW.Partial);
				L(comparison);
				if (condition != null)
				{
					L(condition);
				}
				if (extraClause != null)
				{
					L(extraClause);
				}
				return false;
			}

			lrh column = (lrh) left;
			lId columnTable = column.Yb();
			lId parentTable = table.i().W();
			// Unlike the earlier rejections, this one passes only the comparison to L, not the
			// condition or extra clause.
			if (uIK.o(parentTable) != null || uIK.o(columnTable) != null || !parentTable.At() || !columnTable.At())
			{
				H(lXW.Partial);
				L(comparison);
				return false;
			}

			return true;
		}

		public override Jh gU(lXo e)
		{
			this.table = e.L().u().UV();
			this.extraClause = e.L().u().C();
			this.condition = e.L().u().G();

			H(lXW.Full);
			Jh span = base.gU(e); 
			return span;
		}
		protected internal override bool gS(lTE e)
		{
			if (e is lru)
			{
				H(lXW.Partial);
				L(e);
				return false;
			}

			return base.gS(e);
		}
	}
}
