/*
 * RD hands the context and a new IHl to the inherited e, and vS returns empty.
 */
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IBN : IxQ, Wl {
	public void RD(uWB context)
	{
		base.e(context, new IHl());
	}
	public string vS()
	{
		string result = "";
		return result;
	}
    }
}
