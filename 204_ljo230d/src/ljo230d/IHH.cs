/*
 * RD calls the inherited U with a new IHl, and vS returns an empty string.
 */
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IHH : IxG, Wl {
	public void RD(uWB context)
	{
		this.U(context, new IHl());
	}
	public string vS()
	{
		string result = "";
		return result;
	}
    }
}
