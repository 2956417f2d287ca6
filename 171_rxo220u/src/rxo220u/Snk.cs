/*
 * Sets a path's owner and group with a PUT carrying op=SETOWNER, Owner, Group and user.name. An
 * unset Owner or Group drops out of the query through SnO.h.
 */
using CUpd;
using CSPK;
using CSQr;
using CIHt;

namespace rxo220u {

    internal class Snk:fV {					   

		private SnO parameters=new SnO();

		public void HQ(cef context) {
			this.parameters.d(context, OperationNames.WebHdfsOperation.SETOWNER);
			this.parameters.q(new string[]{"Owner", "Group", "user.name"}, new string[]{this.parameters.A(), this.parameters.l(), this.parameters.nm()});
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
