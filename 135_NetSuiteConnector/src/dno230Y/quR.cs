using System;

namespace dno230Y {
	class quR : quc, Vc, hJ, hm {

		/// <summary>
		/// Requires the use of a json2flat transformation to flatten the 
		/// results returned by search later into a more SQL friendly data structure.
		/// </summary>
		protected internal override void TA(hKf oQuery){

			this.F.Add("/json/data/values");

			qqe transPaths = new qqe();
			transPaths.e("/json/isLast","islast");
			// One mapping per element name; the element path at the same index gives the source,
			// and the column name is lower-cased.
			for(int i = 0; i < oQuery.wA("elementname"); i++){
				transPaths.e("/json/data/values/" + oQuery.Nh("elementpath",i),oQuery.Nh("elementname",i).ToLower());
			}

			// Use the multi-path reader if more than 1 element path exists, else the single-path reader.
			if (transPaths.f()>1){
				this.dkr = new fP(oQuery);
			}
			else {
				this.dkr = new fX(oQuery);
			}

			this.dkr.LR(transPaths);
			this.dkr.s(fn.alw);

			base.TA(oQuery);
		}
	}
}
