/*
 * Overrides Describe so that this subclass returns an empty description.
 */
namespace Ado.Email {
	internal class SmtpSendMessageUndocumented : SmtpSendMessage {
		public override string Describe() {
			string description = "";
			return description;
		}
	}
}
