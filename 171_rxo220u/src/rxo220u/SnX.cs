/*
 * Creates a symbolic link with a PUT carrying op=CREATESYMLINK, Destination, CreateParent and
 * user.name. It then sets Success to "True" and calls FL.
 */
using CUpd;
using CSPK;
using CSQr;
using CIHt;

namespace rxo220u {

	internal class SnX:fV {						

		private SnO parameters=new SnO();

		public void HQ(cef context) {
			this.parameters.d(context, OperationNames.WebHdfsOperation.CREATESYMLINK);
			this.parameters.q(new string[]{"Destination", "CreateParent", "user.name"}, new string[]{this.parameters.f(), this.parameters.w(), this.parameters.nm()});
			Snt request=new Snt(context);
			request.K("", this.parameters.n());
			request.i("put");
			context.Jg().MN("*");					
			context.aa("Success", "True");
			context.FL();
		}

		public string yg() {
			string result="";
			return result;
		}

	}

}
