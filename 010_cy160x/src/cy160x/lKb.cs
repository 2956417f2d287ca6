/*
 * Passes both the target list and URL building straight to a single lKS instance, held for this
 * object's lifetime.
 */
using melmetro;
using rsscommon;
using cy160x;

namespace cy160x
{
	internal class lKb : Ku
	{
		public override lHl<string> wJ()
		{
			lHl<string> result = this.provider.wJ();
			return result;
		}

		public override string UU(string target, jV p)
		{
			string text = this.provider.UU(target, p);
			return text;
		}

		private lKS provider = new lKS();
	}
}
