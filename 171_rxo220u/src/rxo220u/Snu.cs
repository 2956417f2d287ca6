/*
 * Renames a snapshot with a PUT carrying op=RENAMESNAPSHOT, SnapshotName, OldSnapshotName and
 * user.name. Success is set to "True" and FL is called.
 */
using CUpd;
using CSPK;
using CSQr;
using CIHt;

namespace rxo220u {

	internal class Snu:fV {						

		private SnO parameters=new SnO();

		public void HQ(cef context) {
			parameters.d(context, OperationNames.WebHdfsOperation.RENAMESNAPSHOT);
			parameters.q(new string[]{"SnapshotName", "OldSnapshotName", "user.name"}, new string[]{parameters.nu(), parameters.S(), parameters.nm()});
			Snt request=new Snt(context);
			request.K("", parameters.n());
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
