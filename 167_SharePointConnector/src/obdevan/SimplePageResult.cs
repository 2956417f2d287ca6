/*
 * Runs a query built from the string source and drains its reader into a list of rows. Unlike
 * IteratorPageResult, it uses no semaphore, slot number or extra input. With no reader, ok returns
 * an empty list.
 */
namespace obdevan
{
	internal sealed class SimplePageResult : gTL
	{
		private gOq handler = null;

		private UKd reader = null;

		public SimplePageResult(Kb owner, Uqm context, object source, UJY inputs, gOq resultHandler)
			: base(owner, context, source, inputs)
		{
			handler = resultHandler;
		}

		public override void oL()
		{
			// The source must be a string, because any other type makes this cast throw.
			KW query = O.O((string)c);
			if (query != null)
			{
				UJY queryInputs = bpz;
				if (queryInputs == null)
				{
					queryInputs = new UJY();
				}
				reader = O.WW(bpy, query, queryInputs, handler);
			}
			if (reader != null)
			{
				reader.K(1);
				reader.e(-1);
				if (handler is gOm)
				{
					reader.l((gOm)handler);
				}
			}
		}

		public override geN<UKX> ok()
		{
			geN<UKX> rows = new geN<UKX>();
			if (reader == null)
			{
				return rows;
			}
			while (!reader.y() && reader.Q(-1))
			{
				rows.Add(reader.O());
			}
			return rows;
		}
	}
}
