using System;

namespace SapConnector {
	internal sealed class XmlNamespaceDecl : XmlNodeBase {
		private string namespaceUri; // attribute namespace
		private string prefix; // attribute prefix

		public XmlNamespaceDecl() : this("", "") {
		}

		public XmlNamespaceDecl(string namespaceUri, string prefix) {
			this.namespaceUri = namespaceUri;
			this.prefix = prefix;
		}

		/**
		 * Returns the namespace uri of this attribute.
		 */
		public string GetNamespaceUri() {
			string result = this.namespaceUri;
			return result;
		}

		/**
		 * Returns the prefix of the namespace.
		 */
		public string GetPrefix() {
			string result = this.prefix;
			return result;
		}

		/**
		 * Returns true if this <code>XmlNamespaceDecl</code> is equal to
		 * the string. Only performs a compare on the attribute namespace,
		 * does not compare the namespace prefix.
		 * @param other another string or <code>XmlNamespaceDecl</code>.
		 */
		public override bool Equals(object other) {
			bool result;
			bool notString = !(other is string);
			if (!notString) {
				string text = (string)other;
				bool unprefixed = text.IndexOf(':') <= 0;
				if (!unprefixed) {
					result = (this.prefix + ":" + text).Equals(this.prefix + ":" + this.namespaceUri);
				} else {
					result = text.Equals(this.namespaceUri);
				}
			} else {
				result = base.Equals(other);
			}
			return result;
		}

		/**
		 * Returns a hash code value for this object.
		 */
		public override int GetHashCode() {
			int result = base.GetHashCode();
			return result;
		}

		/**
		 * Returns a string of the listing of the namespace. Example
		 * xmlns:prefix="uri".
		 */
		public override string ToString() {
			TextBuilder builder = new TextBuilder();
			builder.VJ("");
			bool isDefault = this.prefix.Equals("xmlns");
			if (!isDefault) {
				builder.VJ(":" + this.prefix);
			}
			builder.VJ("=\"" + this.namespaceUri + "\"");
			string result = builder.ToString();
			return result;
		}

		/**
		 * Ensure cloning namespace declarations properly.
		 */
		public override object Clone() {
			object result = this.MemberwiseClone();
			return result;
		}
	}
}
