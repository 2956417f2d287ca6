/*
 * Holds one header pair whose value can change, formatted as "name: value", e.g. "Accept: json".
 */
namespace Compression
{
	internal class HeaderEntry
	{
		private string name;
		private string value;

		public HeaderEntry(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		public void SetValue(string value)
		{
			this.value = value;
		}

		public string Format()
		{
			string line = this.name + ": " + this.value;
			return line;
		}
	}
}
