/*
 * Pairs a parsed type name with its parenthesised arguments as strings, in source order.
 */
namespace QueryEngine {
	internal class TypeSpecifier {
		private string name;
		private string[] arguments;

		public TypeSpecifier(string name, string[] arguments) {
			this.name = name;
			this.arguments = arguments;
		}

		public string GetName() {
			return this.name;
		}

		public string[] GetArguments() {
			return this.arguments;
		}
	}
}
