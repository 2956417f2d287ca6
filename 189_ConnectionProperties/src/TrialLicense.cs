/*
 * Holds a name, an email and an activation flag that starts false. TrialLicenseForm builds one
 * from its text boxes and reads the flag back after its handlers run.
 */
namespace ConnectionProperties {
	internal class TrialLicense {
		public TrialLicense(string name, string email) {
			this.name = name;
			this.email = email;
		}
		public string GetName() {
			return this.name;
		}
		public string GetEmail() {
			return this.email;
		}
		public bool IsActivated() {
			return this.activated;
		}
		public void SetActivated(bool value) {
			this.activated = value;
		}
		private string name;
		private string email;
		private bool activated;
	}
}
