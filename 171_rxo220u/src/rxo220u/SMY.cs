/*
 * Sends a GET for the operation given to the constructor, with op and user.name as its only query
 * values. When ignorePath is true, x(null) clears the path before n() builds the URL.
 */
using CUpd;
using CKpl;
using CSPr;
using CIHt;
using CSQr;

namespace rxo220u {
	internal class SMY:fV {						

		private OperationNames.WebHdfsOperation operation;
		private bool ignorePath;
		private SnO parameters=new SnO();

		public SMY(OperationNames.WebHdfsOperation operation) {						
			this.operation=operation;
		}

		public void HQ(cef context) {
			this.parameters.d(context, operation);
			this.parameters.q(new string[]{"user.name"}, new string[]{this.parameters.nm()});
			if(ignorePath) {						
				this.parameters.x(null);
			}
			Snt request=new Snt(context);
			request.K("", this.parameters.n());
			request.i("get");
		}

		public string yg() {
			string result="";
			return result;
		}
	}

}
