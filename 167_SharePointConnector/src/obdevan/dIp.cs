using System;


namespace obdevan
{
	/// <summary>
	/// Runs a batch query over REST after checking its filter: a query with a filter needs at least
	/// one filtered column for which ob() holds, or it is refused with the primary-key error before
	/// Eg runs.
	/// </summary>
	internal class dIp : dNO, ce
	{
		// Exposed Methods
		public void iU(Uqm context)
		{
			a(context);
			dbi = false;
			dIv.J(c, context, day);
			day.oq("url", daz + "_api");
			gbe query = (gbe)context.Po("query");
			if (query.ps().b() != null)
			{
				vh filter = null;
				try
				{
					vZ table = c.sA().f(new gbJ(query.ps().b().DB().l()));
					filter = new vh(table, query.ps().b().DV(), query.ps().DV(), query.ps().DB(), c);
				}
				catch (Exception ex)
				{
					// Any failure while building the filter is rethrown as LU.
					throw new LU(Uha.a(ex));
				}
				bool hasKey = false;
				foreach (gKN column in filter.c)
				{
					if (column.ob())
					{
						hasKey = true;
						break;
					}
				}
				if (!hasKey)
				{
					throw aR.e("", aR.gY("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='."), new object[0]);
				}
			}
			Eg(context);
		}
	}
}
