/*
 * Returns a new MailChimpQueryFormatter on every PA call, each with its own MailChimpFormatter.
 */
namespace cmo160K {
	internal sealed class MailChimpFormatterFactory : Ha {
		public override Jy PA() {
			Jy formatter = new MailChimpQueryFormatter();
			return formatter;
		}
	}
}
