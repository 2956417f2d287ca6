/*
 * Delegates request handling to bxO and wraps the returned result in a bxG.
 */
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvdeFen.Raldebex.JSON;

namespace djo220Y {
	internal sealed class bxL : bxO {
		
		public bxL(bxI owner, bCE context) : 
				base(owner, context) {
		}
		
		public override bhj eH(bCk request, OIL options) {
			// A non-null base result that is not a bxb throws InvalidCastException here.
			bxb baseResult = ((bxb)(base.eH(request, options)));
			bhj result;
			result = new bxG(baseResult);
			return result;
		}
	}
}
