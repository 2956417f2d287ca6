/*
 * Request used by WYE.s to fetch a bucket's location. KF sets x-amz-date, x-amz-content-sha256
 * from TvN.v of Payload (empty when none) and a token header from x-amz-security-token or else
 * securitytoken. Kc applies authtoken when present, and FT raises EcI on status 404 and otherwise
 * wraps a given error in a 500 lU.
 */
using System;

using sx230X;

namespace sx230X {
	/// <summary>
	/// Request that retrieves the location of a bucket.
	/// </summary>
	internal class WYc : TFK {

		public override TFQ KK() {
			TFQ result = new TJR(((TFs)this).d);
			return result;
		}

		public override void KF() {
			string payload = ((TFs)this).d.UI("Payload");
			if (Ba.ik(payload)) {
				payload = "";
			}
			dkx.i("x-amz-date", ((TFs)this).d.UI("x-amz-date"));
			dkx.i("x-amz-content-sha256", TvN.v(payload));
			if (!Ba.ik(((TFs)this).d.UI("x-amz-security-token"))) {
				dkx.i("x-amz-security-token", ((TFs)this).d.UI("x-amz-security-token"));
			}
			else if (!Ba.ik(((TFs)this).d.UI("securitytoken"))) {
				dkx.i("x-amz-security-token", ((TFs)this).d.UI("securitytoken"));
			}
			dkx.HQ().Add("x-amz-security-token");
		}

		public override void FT(System.Exception error) {
			if (t.P() == 404) {
				throw new EcI("The resource you tried to select was not found");
			}
			if (error != null) {
				throw WcZ.Q("500", TWa.h(error), new object[0]);
			}
		}

		public override void Kc() {
			if (!Ba.ik(((TFs)this).d.UI("authtoken"))) {
				dkx.Yq(((TFs)this).d.UI("authtoken"));
			}
		}
	}
}
