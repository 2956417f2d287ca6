/*
 * RD calls the inherited c with a new IHl, and vS returns an empty string.
 */
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IHG : IxN, Wl {
	public void RD(uWB context)
	{
		base.c(context, new IHl());
	}
	public string vS()
	{
		string result = "";
		return result;
	}
    }
}
