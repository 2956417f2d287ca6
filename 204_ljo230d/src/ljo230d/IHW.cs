/*
 * RD throws a 500 error naming the table when IHl.P(context) is true, and otherwise calls the base
 * RD.
 */
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IHW : IxD, Wl {
	public void RD(uWB context)
	{
		bool changeTracking = IHl.P(context);
		if (changeTracking)
		{
			throw IHv.P("500", "The change tracking feature is not supported for the [{0}] table.", new object[]{((CxH) context.Aj("query")).g().x()});
		}
		base.RD(context);
	}
	internal static char[] J;
    }
}
