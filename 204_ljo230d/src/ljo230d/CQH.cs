/*
 * Mutable holder of a uNu source, read by T() and replaced by N(), plus public fields with preset
 * defaults.
 */
namespace ljo230d
{
	public class CQH
	{
		public string b = null;

		public string K = null;

		public string S = "";

		public bool o = true;

		private uNu source;

		public CQH(uNu c)
		{
			source = c;
		}

		public uNu T()
		{
			uNu result = source;
			return result;
		}

		public void N(uNu c)
		{
			source = c;
		}
	}
}
