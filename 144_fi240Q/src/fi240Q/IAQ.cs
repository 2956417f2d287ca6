/*
 * Holds a reason code and text and writes them into an IAP as an "F" record. Version 0 writes only
 * "F" and the two-character reason. Version 3 adds a three-digit byte length and the text before
 * CtB.eex, and other versions append CtB.eex directly.
 */
namespace fi240Q
{
	internal sealed class IAQ
	{
		private int reason;
		private string text;
		
		public IAQ()
		{
			Q();
		}
		
		public void Q()
		{
			reason = 0;
			text = "";
		}
		
		public void L(int r)
		{
			reason = r;
			return ;
		}
		
		public void w(string t)
		{
			text = t;
			return ;
		}
		
		public void y(IAP buf, int version)
		{
			string reasonStr = (reason == 0)?"00":IAe.v(reason);
			if (version == 3)
			{
				string txt = (reason == 0)?"":IAe.C(reason, text);
				byte[] u = KWe.FV(txt);
				
				buf.h("F");
				buf.h(reasonStr);
				buf.C(u.Length, 3, "ESID reson");
				buf.y(u);
				buf.y(CtB.eex);
			}
			else if (version == 0)
			{
				buf.h("F");
				buf.h(reasonStr);
			}
			else
			{
				buf.h("F");
				buf.h(reasonStr);
				buf.y(CtB.eex);
			}
			return ;
		}
    }
}
