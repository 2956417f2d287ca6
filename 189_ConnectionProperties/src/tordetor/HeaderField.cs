/*
 * A name and value pair, set only by the constructor, that both header tables store as their
 * entries.
 */
namespace tordetor {

	internal sealed class HeaderField {
		internal static char[] Characters;

		private string name = "";

		private string value = "";


		public HeaderField(string fieldName, string fieldValue) {
			name = fieldName;
			value = fieldValue;
		}


		public string GetName() {
			return name;
		}

		public string GetValue() {
			return value;
		}
	}
}
