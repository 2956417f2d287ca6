/*
 * Plain holder of four public strings (key, name, description and label), all set by the
 * constructor.
 */
namespace QueryEngine {
	internal class ProxyDescriptor {
		public string Key;
		public string Name;
		public string Description;
		public string Label;

		public ProxyDescriptor(string key, string name, string description, string label) {
			this.Key = key;
			this.Name = name;
			this.Description = description;
			Label = label;
		}
	}
}
