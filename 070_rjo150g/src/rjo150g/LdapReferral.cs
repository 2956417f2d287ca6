using System;
namespace rjo150g {
	internal class LdapReferral {
		private bool k = false;
		private string K = "";
		public LdapReferral(string name) {
			this.K = name;
		}

		public bool I() {
			return k;
		}
		public void C(bool value) {
			this.k = value;
		}

		public string P() {
			return K;
		}

		/// <summary>
		/// The hash is derived from the name, so instances that are equal by name
		/// hash alike in hashed collections.
		/// </summary>
		public override int GetHashCode() {
			return K == null ? 0 : K.GetHashCode();
		}

		public override bool Equals(object other) {
			if (other == null) {
				return false;
			} else if (other == this) {
				return true;
			} else if (!(other is LdapReferral)) {
				return false;
			}
			LdapReferral item = (LdapReferral) other;
			// Two instances are equal when their names match exactly; the flag is ignored.
			if (item.P().Equals(P())) {
				return true;
			}
			return false;
		}
	}
}
