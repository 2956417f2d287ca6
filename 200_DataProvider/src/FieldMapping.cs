/*
 * Holds a mapping's name, label, value, expression and option jar as private fields; only value
 * and expression can be changed, through their setters.
 */
namespace DataProvider {
	internal class FieldMapping {
		private string    name;
		private string    label;
		private string    value;
		private string    expression;
		private CookieJar options;

		public string GetName() {
			return name;
		}

		public string GetLabel() {
			return this.label;
		}

		public string GetValue() {
			return this.value;
		}

		public void SetValue(string value) {
			this.value = value;
		}

		public string GetExpression() {
			return expression;
		}

		public void SetExpression(string expression) {
			this.expression = expression;
		}

		public CookieJar GetOptions() {
			return this.options;
		}
	}
}
