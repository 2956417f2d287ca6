/*
 * RD calls the inherited K with a new IHl, and by returns the base result unchanged.
 */
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IHr : IxC, Wl {
	public void RD(uWB context)
	{
		this.K(context, new IHl());
	}
	protected internal override string by()
	{
		string result = base.by();
		return result;
	}
    }
}
