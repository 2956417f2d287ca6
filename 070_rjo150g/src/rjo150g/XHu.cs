/*
 * Answers a fixed set of node and application details as a read-only item. Dc always returns the
 * same list of names, and DB maps each supported name to a static or request-level value, with a
 * null source turned into an empty string.
 */
namespace rjo150g {
	internal sealed class XHu : XHn {
		public string s = "*";
		Xay request = null;

		/// <summary>
		/// Dc hands out this list itself, not a copy, so changes a caller makes to the returned
		/// list also change this item's list.
		/// </summary>
		internal Xms y = new Xms();

		public XHu(Xay r) 
		{
			e = "_about";
			request = r;
            y.Add("nodeid");
			y.Add("ec2nodeid");
			y.Add("ec2instanceid");
			y.Add("sno");
			y.Add("approot");
			y.Add("appbin");
			y.Add("env");
		}
		public override XHC Dr(string pattern, bool bHidden) {
			XHu ni = new XHu(request);
			ni.s = pattern;
			return ni;
		}
		public override string DB(string sAttr, bool bHidden) {
			string hv = null;

			// Names with no branch here, including "ec2nodeid" and "ec2instanceid", fall through
			// and return null.
			if (Xry.K(sAttr, "nodeid")) {
				hv = ((XoC.X() == null) ? ("") : (XoC.X()));
			}
			else if (Xry.K(sAttr, "sno")) {
				hv = ((request.bke.S == null) ? ("") : (request.bke.S));
			}
			else if (Xry.K(sAttr, "approot")) {
				hv = ((request.bke.bft == null) ? ("") : (request.bke.bft));
			}
			else if (Xry.K(sAttr, "appbin")) {
				hv = ((request.bke.bfu == null) ? ("") : (request.bke.bfu));
			}
			else if (Xry.K(sAttr, "env")) {
				hv = ((XTo.W == null) ? ("") : (XTo.W));
			}
			
			return hv;
		}
		public override Xms Dc(string pattern, bool bHidden) {
			if (pattern == null) {
				pattern = "*";
			}
			// Neither the caller's pattern nor s filters the result; every call returns the full
			// list of names.
			Xms results = y;
			return results;
		
		}
		/// <summary>
		/// Writes are accepted and ignored, so Dz reports success without storing anything.
		/// </summary>
		public override void We(string sAttr, string sAttrValue) 
		{}
	}
}
