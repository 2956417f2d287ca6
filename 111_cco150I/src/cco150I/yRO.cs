/*
 * Reads module records in one of two ways. With a filter input, it builds a JSON body from the
 * filter plus offset, max_num, order_by and fields, and POSTs it to the module's /filter endpoint.
 * Without one, it appends the id and a query string and sends a GET. Either way the response goes
 * to the inherited O, which writes rows into config.
 */
namespace cco150I
{
	internal class yRO : yRc, pe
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

		/// <summary>
		/// Reads records of a module, either through a filter request or a plain query.
		/// </summary>
		public void QP(cco150I.yfj config)
		{
			string module = config.IJ("module");
			string id = config.IJ("id");
			string url;
			ydk filter;
			url = l + "/" + module;
			url = ynS.eo(url, config.IJ("url"));

			if (!(ynS.GG(config.IJ("filter"))))
			{
				filter = new ydk(config.IJ("filter"));
				if (!(ynS.GG(config.IJ("offset"))))
				{
					// The filter text becomes the inside of a JSON object, so a comma goes in only
					// when text already precedes the new member; for example, filter "name":"x"
					// with offset 20 gives {"name":"x","offset":"20"}.
					if (filter.E() > 0)
					{
						filter.Vh(",");
					}
					filter.Vh("\"offset\":\"" + ynS.eS(config.IJ("offset"), false) + "\"");
				}
				if (!(ynS.GG(config.IJ("max_num"))))
				{
					if (filter.E() > 0)
					{
						filter.Vh(",");
					}
					filter.Vh("\"max_num\":\"" + ynS.eS(config.IJ("max_num"), false) + "\"");
				}
				if (!(ynS.GG(config.IJ("order_by"))))
				{
					if (filter.E() > 0)
					{
						filter.Vh(",");
					}
					filter.Vh("\"order_by\":\"" + ynS.eS(config.IJ("order_by"), false) + "\"");
				}
				if (!(ynS.GG(config.IJ("fields"))))
				{
					if (filter.E() > 0)
					{
						filter.Vh(",");
					}
					filter.Vh("\"fields\":\"" + ynS.eS(config.IJ("fields"), false) + "\"");
				}
				O(W(config, url + "/filter", "{" + filter.ToString() + "}", "POST"), config);
				return;
			}

			// create the new ydk to pass to the service;

			ydk query = new ydk();
			if (!(ynS.GG(id)))
			{
				url = url + "/" + id;
			}

			if (!(ynS.GG(config.IJ("offset"))))
			{
				// Offset is checked first, so it can only open the query with a question mark;
				// later parameters add an ampersand when text is already present, so offset 20 and
				// max_num 5 give ?offset=20&max_num=5.
				if (query.E() <= 0)
				{
					query.Vh("?");
				}
				query.Vh("offset=" + config.IJ("offset"));
			}

			if (!(ynS.GG(config.IJ("max_num"))))
			{
				if (query.E() <= 0)
				{
					query.Vh("?");
				}
				else
				{
					query.Vh("&");
				}
				query.Vh("max_num=" + config.IJ("max_num"));
			}

			if (!(ynS.GG(config.IJ("order_by"))))
			{
				if (query.E() <= 0)
				{
					query.Vh("?");
				}
				else
				{
					query.Vh("&");
				}
				query.Vh("order_by=" + ynS.GT(config.IJ("order_by")));
			}

			if (!(ynS.GG(config.IJ("fields"))))
			{
				if (query.E() <= 0)
				{
					query.Vh("?");
				}
				else
				{
					query.Vh("&");
				}
				query.Vh("fields=" + ynS.GT(config.IJ("fields")));
			}

			O(W(config, url + query.ToString(), null, "GET"), config);
		}
	}

}
