/*
 * RD copies the BindOnNavigations setting into dxe and dxf, then calls the inherited x with a new
 * IHl.
 */
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IHa : Ixu, Wl {
	public void RD(uWB context)
	{
		oC connection = (oC) context.Aj("connection");
		this.dxe = connection.pu("BindOnNavigations", true);
		this.dxf = this.dxe;
		this.x(context, new IHl());
	}
	protected internal override string by()
	{
		string result = base.by();
		return result;
	}
    }
}
