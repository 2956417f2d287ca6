/*
 * Holds one setting as a key, its value and whether it is required.
 */
namespace SalesforceConnector {
	sealed class SettingEntry {
		public string Key;
		public string Value;
		public bool IsRequired;
	}
}
