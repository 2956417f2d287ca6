namespace rxo220u
{
	/// <summary>
	/// Implements a Caldera interface to add an attachment to a SharePoint instance.
	/// </summary>
	internal class SRO : fV, St
	{
		private string siteUrl;
		public void HQ(cef cxt)
		{
			SuM cl = new SuM(this);
			SuB.G(cxt, cl);

			if (pO.S())
			{
				pO.rA(cxt, null);
				cl.d("UsePlatformHTTPClient=true");
			}

			string cookies = cl.d("HttpCookies");

			if (!pO.YF(cookies))
			{
				cl.d("HttpCookies=" + cookies);
			}

			string list = (cxt.kc("list") == null) ? "" : cxt.kc("list");
			string itemId = (cxt.kc("itemid") == null) ? "" : cxt.kc("itemid");
			string fileName = (cxt.kc("file") == null) ? "" : cxt.kc("file").Replace("\\", "/");

			try
			{
				siteUrl = cxt.kc("siteurl");
				if (pO.YF(siteUrl))
				{
					throw SGd.R("SharePoint Exception", "URL is null or empty.");
				}

				// ensures that the URL ends with "/"
				siteUrl = (siteUrl.EndsWith("/")) ? siteUrl : siteUrl + "/";

				cl.mx(this);

				cl.i(list);

				cl.mt("/soap:Envelope/soap:Body/AddAttachmentResponse/");

				cl.G(itemId, fileName);
			}
			catch (SGu e)
			{
				SuB.m(cxt, cl, e);
				SuB.p(cxt, e);
			}
			catch (Af e)
			{
				SuB.m(cxt, cl, e);
				throw;
			}

			SuB.q(cxt, cl);
		}

		public string yg()
		{
			string query = R();
			return query;
		}

		protected internal virtual string R()
		{
			string query = "";
			return query;
		}

		protected internal virtual string U()
		{
			string actionXmlns = "";
			return actionXmlns;
		}

		public void sL(cef cxt)
		{
			cOA outProps = cxt.Jg();
			string result = outProps.MH("addattachmentresult");

			outProps.Mo(false);
			if (pO.YF(result))
			{
				outProps.NI("result", "Failed");
			}
			else
			{
				outProps.NI("url", siteUrl + result);
				outProps.NI("result", "Success");
			}

			cxt.FL();
		}
	}
}
