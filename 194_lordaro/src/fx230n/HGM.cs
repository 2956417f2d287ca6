/*
 * Sends a GET to Graph sites/root when OO.hB accepts IncludeSharepointSites, and otherwise to
 * p(null); HGE handles the reply.
 */
using MelmeTro;
using MelmeTro.ConnectionFramework;
using MelmeTro.QueryFramework;

namespace fx230n
{
	internal class HGM : HLy, iJ
	{
		public void vH(aDt context)
		{
			base.d(context);
			bool flag = OO.hB(eiy.Lw("IncludeSharepointSites"), false);
			string text = flag ? (HLG.K + "sites/root") : this.p(null);
			base.I.EE("url", text);
			base.I.EE("requesttype", "GET");
			context.Sc(new HGE(), base.I);
		}

		public string wR()
		{
			string text = "";
			return text;
		}
	}
}
