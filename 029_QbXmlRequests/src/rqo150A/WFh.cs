/*
 * Writes one XML element: r calls a, jg and U in that order for the open tag, the content and the
 * close tag, but only when Su returns true, as the base Su always does.
 */
namespace rqo150A
{
	internal class WFh
	{
		private string tagName="";
		private string content="";
		public WFh(string name):this(name, "")
		{}
		public WFh(string name, string data)
		{
			tagName=name;
			content=data;
		}
		public virtual void r(lNb sb)
		{
			bool flag=!Su();
			if (!flag)
			{
				a(sb);
				jg(sb);
				U(sb);
			}
		}
		protected virtual void a(lNb sb)
		{
			sb.SN("<");
			sb.SN(tagName);
			sb.SN(">");
		}
		protected virtual void U(lNb sb)
		{
			sb.SN("</");
			sb.SN(tagName);
			sb.SN(">");
		}
		protected virtual void jg(lNb sb)
		{
			sb.SN(content);
		}
		public virtual bool Su()
		{
			bool ret=true;
			return ret;
		}
	}
}
