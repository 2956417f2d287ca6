/*
 * Holds static settings; the static constructor calls u.t with UseOAuth=*, hands a
 * MailChimpFormatterFactory to Hi.M and maps three upper-case names in L to the OAuth,
 * test-connection and execute operation types.
 */
namespace cmo160K {
	internal class QJG {
		public static bool o = false;

		public static bool d = false;

		public static string[] B = new string[0];

		public static string[] q = new string[0];

		public static Qay<string, System.Type> L = new Qay<string, System.Type>();

		public static Qay<string, System.Type> v = null;

		public static OE u = new OE();

		static QJG() {
			u.t("UseOAuth=*");
			Hi.M(new MailChimpFormatterFactory());
			L.H("MELMETRO.MAILCHIMPADOOPS.OAUTH", typeof(OAuthOperation));
			L.H("MELMETRO.MAILCHIMPADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
			L.H("MELMETRO.MAILCHIMPADOOPS.EXECUTEOPERATION", typeof(ExecuteOperation));
			}
	}
}
