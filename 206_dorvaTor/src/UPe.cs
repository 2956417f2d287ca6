/*
 * Static setup: the constructor resets the flags and arrays, adds "UseOAuth=*" to E, registers UPU
 * with kl, and maps three operation names to UPx, UPg and UMt.
 */
using System;
using System.Windows.Forms;

namespace dorvaTor {
	internal class UPe {
		public static bool R = false;
		public static bool A = false;
		public static String[] H = new String[0];
		public static String[] y = new String[0];
		public static UBS<string, System.Type> ckt = new UBS<string, System.Type>();
		public static UBS<string, System.Type> N = null;
		static UPe() {
			
			R = false;
			A = false;
			H = new String[0];
			y = new String[0];
			ckt = new UBS<string, System.Type>();
            N = null;

			// E is set first by its field initializer and then replaced here, because initializers
			// run before the static constructor.
			E = new Mo();
            E.j("UseOAuth=*");

            kl.g(new UPU());

            ckt.I("MELMETRO.MAILCHIMPADOOPS.OAUTH", typeof(UPx));
            ckt.I("MELMETRO.MAILCHIMPADOOPS.TESTCONNECTION", typeof(UPg));
            ckt.I("MELMETRO.MAILCHIMPADOOPS.EXECUTEOPERATION", typeof(UMt));
		}
		public static Mo E = new Mo();
	}
}
