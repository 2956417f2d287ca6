/*
 * Holds one setting's name, value and label as plain fields.
 */
namespace DataProvider {

	internal class SettingEntry {
		public string Name;
		public string Value;
		public string Label;
	}
}
