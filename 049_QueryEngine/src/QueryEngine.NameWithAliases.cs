/*
 * Pairs a name with an array of aliases, both stored and returned exactly as given.
 */
namespace QueryEngine {
	internal class NameWithAliases {
		public NameWithAliases(string name, string[] aliases) {
			this.name = name;
			this.aliases = aliases;
		}

		public string GetName() {
			return name;
		}

		public string[] GetAliases() {
			return aliases;
		}

		private string name;
		private string[] aliases;
	}
}
