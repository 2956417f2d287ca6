/*
 * Set keyword for setc elements: Jh returns the element's y() result when no value is given, or
 * the raw value, skipping the WPR evaluation the base applies.
 */
using System.Data.Common;
using System.Windows.Forms;



namespace oto220r {
internal sealed class Wgb : WgU{
    internal static WXL A = new WXL("setc", "rsb:setc","api:setc", "arc:setc");
	private string name = null;
	public Wgb(WPJ element) : base(element) {
		name = A.r(element);
    }
    public override string on() {
    	return name;
    }
    protected internal override string Jh(WKR context) {
		string value = "";
		if(O == null && base.N != null) {
			value = base.N.y();
		} else if(O != null) {
			value = O;
		}
		return value;
    }
}//EOC
}//EOP
