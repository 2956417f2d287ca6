/*
 * Runs an inner operation and collects the rows it produces through the yJ callback. It then emits
 * one "@affectedrows" row, followed by a copy of each collected row, in that order.
 */
using System;
namespace rxo220u
{
	internal class SVR : fV, uh
	{
		private readonly bool reportOneWhenEmpty;
		private fV innerOperation;
		private JQl<cOA> rows;
		public void HQ(cef context)
		{
			cOA input = JlO.l();
			pO.KK(context.JQ(), input, false);
			// The flag is added to the copied input before the inner operation receives it.
			input.NI("FromRecordsAffected", "true");
			context.Is(innerOperation, input, (uh)this);
			// With reportOneWhenEmpty set and no rows collected, the count reported is 1 instead
			// of 0.
			if (this.reportOneWhenEmpty && rows.oc() == 0)
			{
				m(context, 1);
			}
			else
			{
				m(context, rows.oc());
			}
			n(context, rows);
		}
		/// <summary>
		/// Copies each item into the context's current output row with SVd.R and commits it with
		/// FL. The enumerator is disposed in finally.
		/// </summary>
		public static void n(cef context, JQl<cOA> items)
		{
			cue<cOA> enumerator = items.U();
			try
			{
				while (enumerator.MoveNext())
				{
					SVd.R(enumerator.Current, context.Jg());
					context.FL();
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
		}
		/// <summary>
		/// The count becomes text through string.Concat, so 3 becomes "3".
		/// </summary>
		public static void m(cef context, int count)
		{
			cOA row = context.Jg();
			row.NI("@affectedrows", string.Concat((object)count));
			context.FL();
		}
		public string yg()
		{
			string a = null;
			return a;
		}
		public void yJ(cOA item)
		{
			rows.Add(item);
		}
	}
}
