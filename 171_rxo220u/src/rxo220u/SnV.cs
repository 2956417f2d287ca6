/*
 * Sends a PUT with op=CREATESNAPSHOT, SnapshotName and user.name to the path's URL. It reads no
 * reply and writes no attribute.
 */
using CUpd;
using CSPK;
using CSQr;
using CIHt;

namespace rxo220u {

	internal class SnV:fV {						

		public void HQ(cef context) {
			parameters.d(context, OperationNames.WebHdfsOperation.CREATESNAPSHOT);
			parameters.q(new string[]{"SnapshotName", "user.name"}, new string[]{parameters.nu(), parameters.nm()});
			Snt request=new Snt(context);
			request.K("", parameters.n());
			request.i("put");
		}

		public string yg() {
			string result="";
			return result;
		}

		private SnO parameters=new SnO();

	}

}
