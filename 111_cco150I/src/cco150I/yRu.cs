/*
 * Deletes a record by sending the postdata input as the body of a DELETE to the module URL with
 * the id appended. It throws first if postdata is empty and passes the response to the inherited O
 * for writing into config.
 */
namespace cco150I
{
	internal class yRu : cco150I.yRc, cco150I.pe
	{
		public string oY()
		{
			ydk doc = new ydk();
			doc.Vh("<rsb:info desc='Gets the metadata for the Sugar CRM organization.'>");
			doc.Vh(h);
			doc.Vh(v);
			doc.Vh("</rsb:info>");
			return doc.ToString();
		}

		public void QP(cco150I.yfj config)
		{
			string module = config.IJ("module");
			string id = config.IJ("id");
			string url, postData;
			url = l + "/" + module;
			url = ynS.eo(url, config.IJ("url"));

			postData = config.IJ("postdata");
			if (ynS.GG(postData))
			{
				throw new cco150I.yfS("SugarCRMError", "No post data specified");
			}

			O(W(config, url + "/" + id, postData, "DELETE"), config);
		}
	}

}
