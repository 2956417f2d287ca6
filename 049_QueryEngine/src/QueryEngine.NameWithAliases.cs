namespace QueryEngine {
	/// <summary>
	/// A name paired with its aliases; the array is stored as given, not copied.
	/// </summary>
	internal class NameWithAliases {
		public NameWithAliases(string name, string[] aliases) {
			this.name = name;
			this.aliases = aliases;
		}

		public string GetName() {
			string result = name;
			return result;
		}

		public string[] GetAliases() {
			string[] result = aliases;
			return result;
		}

		private string name;
		private string[] aliases;
	}
}
