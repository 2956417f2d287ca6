/*
 * Pairs a key with a value; Clone makes a shallow member copy that shares both strings.
 */
namespace ConnectionProperties {
#pragma warning disable
	internal sealed class NamedValue: AuthenticationBase2 {
		internal string Key;
		internal string Value;

		public NamedValue() : this("", "") {
		}

		public NamedValue(string key, string value) {
			Key = key;
			Value = value;
		}

		public override object Clone() {
			object copy = MemberwiseClone();
			return copy;
		}
	}
}
