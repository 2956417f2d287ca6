/*
 * Holds items, groups and values handed in through setters and returns them unchanged, together
 * with a status P. Changes to P made through w never move it down: Partial cannot replace Full,
 * and None cannot replace Full or Partial. Adding an item through e creates the list on first use
 * and sets P to Partial directly, without that rule.
 */
using fendavel;
namespace fendavel
{
	internal class Roc :UkJ
	{
		public kRx P;
		private UfJ<object> items;
		private kJB<kRq, UfJ<object>> groups;
		private kJB<object, object> values;

		public void w(kRx status)
		{
			if (status == kRx.Partial)
			{
				if (P == kRx.Full)
				{
					return;
				}
			}
			else if (status == kRx.None)
			{
				if (P == kRx.Full || P == kRx.Partial)
				{
					return;
				}
			}
			P = status;
		}

		public void n(UfJ<object> items)
		{
			this.items = items;
		}

		public void a(kJB<kRq, UfJ<object>> groups)
		{
			this.groups = groups;
		}

		public void C(kJB<object, object> values)
		{
			this.values = values;
		}

		public kEk JQ()
		{
			kEk statement = null;
			return statement;
		}

		public kRx JS()
		{
			kRx status = P;
			return status;
		}

		protected internal void e(object item)
		{
			if (items == null)
			{
				items = new UfJ<object>();
			}
			items.Add(item);
			P = kRx.Partial;
		}

		public UfJ<object> JK()
		{
			UfJ<object> result = items;
			return result;
		}

		public kJB<kRq, UfJ<object>> Jr()
		{
			kJB<kRq, UfJ<object>> result = groups;
			return result;
		}

		public kJB<object, object> Jt()
		{
			kJB<object, object> result = values;
			return result;
		}
	}
}
