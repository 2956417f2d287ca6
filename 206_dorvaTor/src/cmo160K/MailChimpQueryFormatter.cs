/*
 * Forwards PU and ss to a private MailChimpFormatter, so formatter state such as culture is kept
 * per MailChimpQueryFormatter instance.
 */
namespace cmo160K {
	internal class MailChimpQueryFormatter : Jy {
		public override QaL<string> PU() {
			QaL<string> names = this.formatter.PU();
			return names;
		}
		public override string ss(string name, NJ query) {
			string result = this.formatter.ss(name, query);
			return result;
		}
		private MailChimpFormatter formatter = new MailChimpFormatter();
	}
}
