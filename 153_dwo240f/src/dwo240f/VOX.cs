/*
 * Variant of the VOT list-item reader whose IN returns ",URL" as its extra field names; it keeps
 * the base item mapping unchanged.
 */
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VOX : VOT, RSBOperation {
		
		protected internal override string IB () {
			string result = "";

			return result;
		}

		protected internal override string IN () {
			string result = ",URL";

			return result;
		}

		public override void fC (RSBContext ctx) {
			base.fC (ctx);
		}
	
	}

}
