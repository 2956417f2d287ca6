/*
 * Represents one response cookie: Parse builds it from a header string, and the constructors build
 * it directly. Parsed cookies are marked not manual, constructed ones manual. Equality and hashing
 * use name, domain and path only, so cookies that differ just in value or expiry count as the same
 * cookie.
 */
namespace tordetor {

	internal sealed class ResponseCookie : qcZ {
		private string domain;
		private string expires;
		private string name;
		private string path;
		private bool secure;
		private string value;
		private bool isManual;

		/// <summary>
		/// Returns null when no parts were parsed. Otherwise the first part supplies name and
		/// value, and the other fields are looked up by attribute name. Secure is also set when any
		/// semicolon-separated segment, trimmed, reads "secure" in any case.
		/// </summary>
		public static ResponseCookie Parse(string header) {
			BNu parts = BKd.x(header);
			if (parts.Count <= 0) {
				return null;
			}

			BKd first = (BKd)parts[0];
			string cookieName = first.b();
			string cookieValue = first.K();
			string cookieExpires = BKd.D(parts, "expires");
			string cookieDomain = BKd.D(parts, "domain");
			string cookiePath = BKd.D(parts, "path");
			bool cookieSecure = BKd.p(parts, "secure") || System.Array.Exists(header.Split(';'),
				s => string.Equals(s.Trim(), "secure", System.StringComparison.OrdinalIgnoreCase));
			return new ResponseCookie(cookieName, cookieValue, cookieExpires, cookieDomain, cookiePath, cookieSecure, false);
		}


		public ResponseCookie() : this("", "", "", "", "", false, true) {
		}

		public ResponseCookie(string cookieName, string cookieValue) : this(cookieName, cookieValue, "", "", "", false, true) {
		}

		public ResponseCookie(string cookieName, string cookieValue, string cookieExpires, string cookieDomain, string cookiePath, bool cookieSecure, bool manual) {
			name = cookieName;
			value = cookieValue;
			expires = cookieExpires;
			domain = cookieDomain;
			path = cookiePath;
			secure = cookieSecure;
			isManual = manual;
		}

		public string GetName() {
			return name;
		}

		public string GetValue() {
			return value;
		}

		public string GetExpires() {
			return expires;
		}

		public string GetDomain() {
			return domain;
		}

		public string GetPath() {
			return path;
		}

		public bool IsSecure() {
			return secure;
		}

		public bool IsManual() {
			return isManual;
		}


		/// <summary>
		/// A string is compared with the name alone, case-sensitively; other objects fall back to
		/// the base class.
		/// </summary>
		public override bool Equals(object other) {
			if (other is string) {
				return name.Equals(other);
			}

			if (other is ResponseCookie) {
				ResponseCookie cookie = (ResponseCookie)other;
				return name.Equals(cookie.name) && domain.Equals(cookie.domain) && path.Equals(cookie.path);
			}

			return base.Equals(other);
		}

		/// <summary>
		/// Combines the same three fields as Equals, with multiplier 31; unchecked lets the product
		/// wrap instead of throwing.
		/// </summary>
		public override int GetHashCode() {
			return unchecked(((name == null ? 0 : name.GetHashCode()) * 31 + (domain == null ? 0 : domain.GetHashCode())) * 31 + (path == null ? 0 : path.GetHashCode()));
		}

		public override string ToString() {
			return name + "=" + value;
		}

		/// <summary>
		/// Shallow copy; every field is a string or a bool.
		/// </summary>
		public override object Clone() {
			return MemberwiseClone();
		}
	}
}
