/*
 * Copies a file through the Box files copy endpoint, using FileID, DestinationFolderId and the
 * optional FileVersionID and NewName to build a JSON body with Wp. The request carries a bearer
 * token from accesstoken and an As-User header from AsUserId when one is given. Its response is
 * handed to an SO that has this object registered, so sL and ss act as its callbacks. n and u hold
 * the message and status JSON paths passed to pO.fX.
 */
using iKc0x;
using rxo220u;

namespace rxo220u
{
	internal class SXI : fV, Sn
	{
		public void HQ(cef context)
		{
			cOA input = context.JZ();
			pO.KK(context.JQ(), input, false);
			pO.fX(input, SXI.n, SXI.u);
			SO so = new SO(context);
			so.sM(this);
			SB sb = new SB(input);
			sb.dI("Bearer " + input.MH("accesstoken"));
			sb.x("*/*");
			sb.q("Expect", "100-Continue");
			sb.q("Proxy-Connection", "Keep-Alive");
			string text = context.kc("AsUserId");
			bool flag = !pO.YF(text);
			if (flag)
			{
				sb.q("As-User", text);
			}
			string text2 = context.Jg().MH("FileID");
			bool flag2 = !pO.YF(text2);
			// When pO.YF holds for FileID, or for DestinationFolderId below, Af with code 500 is
			// thrown before anything is sent.
			if (!flag2)
			{
				throw new Af("500", "FileID input is required.");
			}
			string text3 = context.Jg().MH("DestinationFolderId");
			string text4 = context.Jg().MH("FileVersionID");
			string text5 = context.Jg().MH("NewName");
			Wp wp = new Wp();
			flag2 = !pO.YF(text3);
			if (flag2)
			{
				wp.i("/json/parent/id", text3, Su.l);
			}
			else
			{
				throw new Af("500", "DestinationFolderId input is required.");
			}
			flag2 = !pO.YF(text4);
			if (flag2)
			{
				wp.i("/json/version", text4, Su.l);
			}
			flag2 = !pO.YF(text5);
			if (flag2)
			{
				wp.i("/json/name", text5, Su.l);
			}
			string lx = "https://api.box.com/2.0/files/" + text2 + "/copy";
			sb.lx(lx);
			Sc sc = new Sc();
			ct ct = new ct(sb);
			ct.d(sc);
			ct.f(wp.ToString());
			try
			{
				ct.f();
			}
			finally
			{
				// ct.j runs in finally, so it runs even when the send throws.
				ct.j();
			}
			so.K(sc.d(), "/json");
			context.aa("Success", "True");
			context.FL();
		}

		public string yg()
		{
			string result = null;
			return result;
		}

		public void sL(cef context)
		{
			string[] array = context.Jg().FH();
			for (int i = 0; i < array.Length; i++)
			{
				// Each output column except those that pO.QN matches with id is passed to MN.
				bool flag = pO.QN(array[i], "id");
				if (!flag)
				{
					context.Jg().MN(array[i]);
				}
			}
		}

		public void ss(JQl<cOA> rows)
		{
		}

		public static string[] n = new string[]
		{
			"/json/message",
			"/json/context_info/errors/*/message"
		};

		public static string[] u = new string[]
		{
			"/json/status"
		};
	}
}
