/*
 * Builds a Cjh client from the item and adds "scope" when it is given. It then calls the hook g,
 * gets a URL from CkM.t, and t stores it as "url" and emits the item.
 */
namespace zenrovik
{
	internal class CTj : nu
	{
		public string uc()
		{
			string result = "";
			return result;
		}

		public void qG(XRV item)
		{
			Cjh client = Cjh.CB(item);
			if (!fb.hL(item.Lw("scope")))
			{
				client.Yd().F("scope", item.Lw("scope"));
			}
			g(item, client);
			string url = CkM.t(client, item, true);
			t(item, url);
		}

		public virtual void g(XRV item, Cjh client)
		{
		}

		public virtual void t(XRV item, string url)
		{
			item.Tr("url", url);
			item.jh();
		}
	}
}
