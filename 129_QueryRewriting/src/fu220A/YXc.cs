/*
 * Holds a named entry with a kind, a value, a label and an attribute map. value and label can be
 * set through k and g, while name, kind and attributes are only read here, through o, T and L.
 */
using evdeFen.ProviderFramework;
using evdeFen.ProviderFramework.Core;
namespace fu220A {
	internal class YXc {
		string name;
		string kind;
		string value;
		string label;
		cvn attributes;
		public string o() {
			var result = name;
			return result;
		}
		public string T() {
			var result = kind;
			return result;
		}
		public string P() {
			var result = value;
			return result;
		}
		public void k(string newValue) {
			value = newValue;
		}
		public string D() {
			var result = this.label;
			return result;
		}
		public void g(string newLabel) {
			this.label = newLabel;
		}
		public cvn L() {
			var result = this.attributes;
			return result;
		}
	}
}
