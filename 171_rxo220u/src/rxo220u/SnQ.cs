/*
 * Concatenates files with a POST carrying op=CONCAT, Sources and user.name. Success is set to
 * "True" once i("post") returns, and FL is called.
 */
using CUpd;
using CSPK;
using CSQr;
using CSNR;
using CIHt;

namespace rxo220u {

    internal class SnQ:fV {					   

		private SnO parameters=new SnO();

		public void HQ(cef context) {
			this.parameters.d(context, OperationNames.WebHdfsOperation.CONCAT);
			this.parameters.q(new string[]{"Sources", "user.name"}, new string[]{this.parameters.nn(), this.parameters.nm()});
			Snt request=new Snt(context);
			request.K("", this.parameters.n());
			request.i("post");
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
