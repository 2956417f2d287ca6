/*
 * Narrows the base query building used by the msgraph settings. A counting column, and criteria or
 * ordering on the EventInstances table, are refused by returning false; every other case defers to
 * rnm.
 */
using ceo200D;

namespace ceo200D
{
	internal class rKf : rnm
	{
		private tKZ statement = null;
		protected internal override pd ft(tKZ statement)
		{
			this.w = true;
			this.R = "none";
			this.statement = statement;
			return base.ft(statement);
		}
		protected internal override bool fu(twl column)
		{
			// A column is refused only when it is a tuy whose S() matches "count" through rp;
			// other tuy columns still reach the base check.
			bool flag2 = column is tuy && column.S().rp("count");
			bool result;
			if (flag2)
			{
				result = false;
			}
			else
			{
				result = base.fu(column);
			}
			return result;
		}
		protected internal override bool fs(twX expression)
		{
			// The check uses I.k() rather than the expression, so every criteria expression is
			// refused while the current table is EventInstances.
			bool flag = this.I.k().rp("EventInstances");
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				result = base.fs(expression);
			}
			return result;
		}
		protected internal override bool fE(tKb order)
		{
			bool flag = this.I.k().rp("EventInstances");
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				result = base.fE(order);
			}
			return result;
		}
	}
}
