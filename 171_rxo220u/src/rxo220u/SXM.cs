/*
 * Writes a metadata instance for a Box file at the path built from FileId, Scope and TemplateKey.
 * Templatevalues is broken by pO.bE at commas, and each piece again at =. The first and second
 * items become a JSON/ key and its value in a Wd, whose text is sent as the body. The response is
 * not read, and Success is set to True once the send completes.
 */
using iKc0x;
using rxo220u;

namespace rxo220u
{
	internal class SXM : fV
	{
		public void HQ(cef context)
		{
			cOA input = context.JZ();
			pO.KK(context.JQ(), input, false);
			pO.fX(input, SXM.j, SXM.v);
			string uri = "https://api.box.com/2.0/files/" + input.MH("FileId") + "/metadata/" + input.MH("Scope") + "/" + input.MH("TemplateKey");
			Wd wd = new Wd();
			bool flag = !pO.YF(input.MH("Templatevalues"));
			if (flag)
			{
				string[] array = pO.bE(input.MH("Templatevalues"), ",");
				foreach (string text in array)
				{
					string[] array3 = pO.bE(text, "=");
					wd.f("JSON/" + array3[0], array3[1], Sk<WY>.B);
				}
			}
			SB sb = new SB(input);
			sb.dI("Bearer " + input.MH("accesstoken"));
			sb.dW("application/json");
			sb.x("*/*");
			sb.q("Expect", "100-Continue");
			sb.q("Proxy-Connection", "Keep-Alive");
			string text2 = context.kc("AsUserId");
			bool flag2 = !pO.YF(text2);
			if (flag2)
			{
				sb.q("As-User", text2);
			}
			sb.lx(uri);
			Sc sc = new Sc();
			ct ct = new ct(sb);
			ct.d(sc);
			// When pO.YF holds for the Wd text, {} is sent instead.
			ct.f(pO.YF(wd.ToString()) ? "{}" : wd.ToString());
			try
			{
				ct.f();
			}
			finally
			{
				ct.j();
			}
			context.aa("Success", "True");
			context.FL();
		}

		public string yg()
		{
			string result = "";
			return result;
		}

		public static string[] j = new string[]
		{
			"/json/message",
			"/json/context_info/errors/*/message"
		};

		public static string[] v = new string[]
		{
			"/json/status"
		};
	}
}
