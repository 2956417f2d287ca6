/*
 * Deletes a snapshot with a DELETE request carrying op=DELETESNAPSHOT, SnapshotName and user.name.
 * It then sets Success to "True" and calls FL.
 */
using CUpd;
using CSPK;
using CSQr;
using CIHt;

namespace rxo220u {

	internal class Snn:fV {						

		private SnO parameters=new SnO();

		public void HQ(cef context) {
			parameters.d(context, OperationNames.WebHdfsOperation.DELETESNAPSHOT);
			parameters.q(new string[]{"SnapshotName", "user.name"}, new string[]{parameters.nu(), parameters.nm()});
			Snt request=new Snt(context);
			request.K("", parameters.n());
			request.i("delete");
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
