/*
 * Emits one row per EntitySet or Singleton node. Q passes cnn and itself to msg.co with a new XpQ,
 * then walks g, the list of nodes that sp has appended. For each matching node it sends name, href
 * and kind through msg.rJ, followed by a single msg.qp.
 */
namespace meltevik {
	using System;
	
	internal class XcW : XBz, Qn, pL
	{
		public void sq(XHB msg)
		{
			v(msg);
			this.Q(msg);
		}

		public void Q(XHB msg)
		{
			msg.co(new XpQ(), cnn, this);

			int i = 0;
			
			while (i < g.w()) {
				XUz c = (XUz)g.R(i);
				string kind = c.GetAttr("kind");

				// Equals is case-sensitive, so a kind of "entityset" or "singleton" produces no
				// row.
				if (kind.Equals("EntitySet") || kind.Equals("Singleton")) {
					msg.rJ("name", c.GetAttr("name"));
					msg.rJ("href", c.GetAttr("href"));
					msg.rJ("kind", c.GetAttr("kind"));
					msg.qp();
				}
				i = i + 1;
			}
		}
		
		public string ET() {
            XOa xsbOut = new XOa();
            xsbOut.ah("<rsb:info                     desc='Lists the entities in OData.'>");
            xsbOut.ah("<input name='*'               desc='There may be several inputs.' />");
            xsbOut.ah("<output name='name'     desc='The name of the item.' />");
            xsbOut.ah("<output name='href'     desc='The URL to the item.' />");
            xsbOut.ah("<output name='kind'     desc='The kind of item.' />");
            xsbOut.ah("</rsb:info>");
            
            string strOut = xsbOut.ToString();
            return strOut;
		}

		public void sp(XUz node) {
			g.Add(node);
		}

		internal XIM g = new XIM();
	}

}
