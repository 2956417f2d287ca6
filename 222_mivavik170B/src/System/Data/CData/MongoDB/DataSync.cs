/*
 * Provides two static helpers. GetPROD returns a fixed string. CheckLicense fills the first three
 * slots of a caller's array, which must hold at least three entries, from one external call.
 */
namespace System.Data.CData.MongoDB
{
   [System.Runtime.InteropServices.ComVisible (false)]
	[System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Never)]
	[System.ComponentModel.Browsable (false)]

	public class DataSync
	{
	    public static string GetPROD() {
	        string prod = "HGPCA";
    	    return prod;
	    }

		public static void CheckLicense(string[] infos) {
			int hd;
			int[] cnt = new int[1];
			int ttl = 0;
			
			infos[0] = "1";
			infos[1] = "0";
			infos[2] = "";
			string[] data = new string[1];
			infos[2] = mivavik170B.gAo.R(15, typeof(MongoDBConnection), ref ttl, data, cnt);
			hd = cnt[0];
		    // A returned count of zero or less sets status "2", and any positive count sets "1".
		    infos[0] = (hd <= 0) ? "2" : "1";
			infos[1] = "" + hd;
		}
	}
}
