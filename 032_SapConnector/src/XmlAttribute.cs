using System;

namespace SapConnector {
	internal sealed class XmlAttribute : XmlNodeBase {
		internal string LocalName; // attribute name
		internal string NamespaceUri; // attribute namespace
		internal string Prefix; // attribute prefix
		internal string Value; // attribute value

		internal static byte[] ScratchBuffer;

		public XmlAttribute(string localName, string namespaceUri, string prefix, string value) {
			this.LocalName = localName;
			this.NamespaceUri = namespaceUri;
			this.Prefix = prefix;
			this.Value = value;
		}

		public XmlAttribute() {
			this.LocalName = "";
			this.NamespaceUri = "";
			this.Prefix = "";
			this.Value = "";
		}

		/**
		 * Returns the attribute name.
		 */
		public string GetLocalName() {
			string result = this.LocalName;
			return result;
		}

		/**
		 * Returns the attribute prefix.
		 */
		public string GetPrefix() {
			string result = this.Prefix;
			return result;
		}

		/**
		 * Returns the attribute value.
		 */
		public string GetValue() {
			string result = this.Value;
			return result;
		}

		/**
		 * Checks whether this attribute's name matches the given
		 * attribute name.
		 * @param name the attribute name to match, if the attribute does
		 *          not have a prefix then match against the name field
		 *          else match against the prefix + ':' + name
		 * @return if they match return true
		 */
		public bool MatchesQualifiedName(string name) {
			bool result;
			bool unprefixed = name.IndexOf(':') <= 0;
			if (!unprefixed) {
				result = name.Equals((this.Prefix + ":") + this.LocalName);
			} else {
				result = name.Equals(this.LocalName);
			}
			return result;
		}

		/**
		 * Returns true if attribute names are equal.
		 * @param other another XmlAttribute or String
		 */
		public override bool Equals(object other) {
			bool result;
			bool notString = !(other is string);
			if (!notString) {
				result = this.MatchesQualifiedName((string)other);
			} else {
				bool notAttribute = !(other is XmlAttribute);
				if (!notAttribute) {
					XmlAttribute attribute = (XmlAttribute)other;
					result = this.NamespaceUri.Equals(attribute.NamespaceUri) && this.LocalName.Equals(attribute.LocalName);
				} else {
					result = base.Equals(other);
				}
			}
			return result;
		}

		/**
		 * Returns the hash code value for this object.
		 */
		public override int GetHashCode() {
			int result = (this.NamespaceUri == null ? 0 : this.NamespaceUri.GetHashCode()) * 31 + (this.LocalName == null ? 0 : this.LocalName.GetHashCode());
			return result;
		}

		/**
		 * Returns a string representation of this object.
		 */
		public override string ToString() {
			TextBuilder builder = new TextBuilder();
			bool noPrefix = this.Prefix.Length <= 0;
			if (!noPrefix) {
				builder.VJ(this.Prefix + ":");
			}
			char quote = this.Value.IndexOf('"') < 0 ? '"' : '\'';
			builder.VJ((((this.LocalName + "=") + quote) + this.Value) + quote);
			string result = builder.ToString();
			return result;
		}

		/**
		 * Ensure cloning attributes properly.
		 */
		public override object Clone() {
			object result = this.MemberwiseClone();
			return result;
		}
	}
}
