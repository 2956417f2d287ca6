/*
 * RD calls the inherited V with a new IHl, and vS returns an empty string.
 */
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IHz : IxE, Wl {
	public void RD(uWB context)
	{
		this.V(context, new IHl());
	}
	public string vS()
	{
		string result = "";
		return result;
	}
    }
}
