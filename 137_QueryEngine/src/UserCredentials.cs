/*
 * Holds a user name, password and remember flag fixed at construction; the shorter constructors
 * default to empty strings with remember set to true.
 */
namespace QueryEngine
{
	internal sealed class UserCredentials : CertificateBase
	{
		public UserCredentials() : this("", "") {
		}
		public UserCredentials(string userName, string password) : this(userName, password, true) {
		}
		public UserCredentials(string userName, string password, bool remember) {
			this.userName = userName;
			this.password = password;
			this.remember = remember;
		}
		public string GetUserName() {
			return this.userName;
		}
		public string GetPassword() {
			return this.password;
		}
		public bool ShouldRemember() {
			return this.remember;
		}
		/// <summary>
		/// MemberwiseClone copies the two strings and the flag; strings are immutable, so the
		/// copies stay independent.
		/// </summary>
		public override object Clone() {
			return this.MemberwiseClone();
		}
		private string userName;
		private string password;
		private bool remember;
	}
}
