/*
 * Changes a path's permission with a PUT carrying op=SETPERMISSION, Permission and user.name.
 * Success becomes "True" once the request returns, followed by FL.
 */
using CUpd;
using CSPK;
using CSQr;
using CIHt;

namespace rxo220u {

	internal class SnZ:fV {						

		private SnO parameters=new SnO();

		public void HQ(cef context) {
			this.parameters.d(context, OperationNames.WebHdfsOperation.SETPERMISSION);
			this.parameters.q(new string[]{"Permission", "user.name"}, new string[]{this.parameters.G(), this.parameters.nm()});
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
