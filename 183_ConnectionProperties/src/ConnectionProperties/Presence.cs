/*
 * Holds presence details for one address. Equality and hashing depend only on Address, so a
 * Presence also compares equal to the matching Jid.
 */
namespace ConnectionProperties {
	internal sealed class Presence: AuthenticationBase2 {

		internal Jid Address = null;
		internal string Show = "";
		internal string Status = "";
		internal int Priority = 0;
		internal string Nickname = "";
		internal string Group = "";
		internal int Sequence = 0;
		internal string StatusText = "Available.";
		internal XmppClient Listener = null;

		public Presence(XmppClient client) {
			Nickname = "";
			Address = null;
			Status = "";
			Show = "";
			Priority = 0;
			Listener = client;
		}

		public Presence() : this(null) {
		}

		/// <summary>
		/// object.Equals hands non-null addresses to Jid.Equals, so resources are ignored. A null
		/// Address matches only another Presence whose Address is also null.
		/// </summary>
		public override bool Equals(object other) {
			bool result;
			bool e = other is Presence;
			if (!e) {
				e = other is Jid;
				if (!e) {
					result = false;
				} else {
					result = object.Equals(Address, other);
				}
			} else {
				result = object.Equals(Address, (object)((Presence)other).Address);
			}
			return result;
		}

		public override int GetHashCode() {
			int hash = Address != null ? Address.GetHashCode() : 0;
			return hash;
		}

		/// <summary>
		/// Shallow copy, so the clone shares Address and Listener with the original.
		/// </summary>
		public override object Clone() {
			object copy = MemberwiseClone();
			return copy;
		}
	}
}
