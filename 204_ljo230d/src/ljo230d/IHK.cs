using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IHK : Ixa, Wl {
	public void RD(uWB context)
	{
		this.V(context, new IHl());
	}
    }
}
