/*
 * RD calls the inherited P with a new IHl, and vS returns an empty string.
 */
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IHx : IxP, Wl {
	public void RD(uWB context)
	{
		base.P(context, new IHl());
	}
	public string vS()
	{
		string result = "";
		return result;
	}
    }
}
