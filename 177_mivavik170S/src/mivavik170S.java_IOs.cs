/*
 * Holds the filter and projection text of a find command, read back through i() and K(). Each
 * defaults to "{}" when its part is absent.
 */
namespace mivavik170S
{
	internal sealed class IOs : Idz
    {
		private string filter;
		private string projection;
		public IOs(AAE<string> prefixes, string arguments) : base(prefixes)
		{
			filter = "{}";
			projection = "{}";
			// Idq.n splits at commas outside braces, so "{a:1},{b:1}" gives filter "{a:1}" and
			// projection "{b:1}". Any parts past the second are dropped.
			string[] parts = Idq.n(arguments);
			if(parts != null)
			{
				if(parts.Length > 1)
				{
					filter = parts[0];
					projection = parts[1];
				} else if(parts.Length > 0)
                {
					filter = parts[0];
				}
			}
		}
		public IOs(AAE<string> prefixes, string filter, string projection) : base(prefixes)
		{
			this.filter = filter;
			this.projection = projection;
		}
		public string i()
		{
			string result = filter;
			return result;
		}
		public string K()
		{
			string result = projection;
			return result;
		}
	}
}
