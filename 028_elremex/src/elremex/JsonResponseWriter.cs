/*
 * Streams a sequence of items to a response as one JSON document of the form {"items":[...]},
 * which is wrapped in parentheses when the addparen flag is set in response.btl. WriteStart must
 * run first: it reads the ex_non_rss flag, sets the download file name and queues the opening
 * text. WriteItem and WriteError each add one object, and WriteEnd closes the array and the
 * object. All text collects in buffer and goes out through Flush, which WriteStart never calls, so
 * the opening text leaves with the first item, error or end.
 */
using System;

namespace elremex
{
	/// <summary>
	/// Writes items as JSON to the response.
	/// </summary>
	internal class JsonResponseWriter : AKi, AKx
	{
		public JsonResponseWriter()
		{
		}

		/// <summary>
		/// Each attribute is written as "name":"value" when it holds exactly one value, and as
		/// "name":[...] otherwise, so zero values give an empty array. Names are sorted first, so
		/// the output order does not follow the item's own order.
		/// </summary>
		private void WriteAttributes(Amm item)
		{
			Abt names = item.tV(null, false);
			if (names.k() > 0)
				names.Sort();

			bool first = true;
			for (int i = 0; i < names.k(); i ++)
			{
                String name = (String)names.c(i);

				Aux attr = Auc.CQ(name);

				// No need to show lots of the schema information
				if ((attr != null) && (attr.T == null || !attr.T.Equals("rss") || !excludeRss))
				{
					// The first flag keeps the comma off the first pair that passes the filter,
					// not off the first name in the list.
					if (!first)
						buffer.rC(",");
					first = false;

					buffer.rC("\"" + Escape(name) + "\":");

					Abt iVal = item.tH(name, true);
					if (iVal.k() == 1)
					{
						buffer.rC("\"" + Escape((String)iVal.c(0)) + "\"");
					}
					else
					{
						buffer.rC("[");

						for (int j = 0; j < iVal.k(); j++)
						{
							if (j != 0)
								buffer.rC(",");

							buffer.rC("\"" + Escape((String)iVal.c(j)) + "\"");
						}

						buffer.rC("]");
					}
				}
			}
		}

		public virtual void WriteItem(Ari response, Amm item)
		{
			this.buffer.rC(separator + "{");
			WriteAttributes(item);
			this.buffer.rC("}");

			// Every object after the first is preceded by a comma and a newline.
			separator = ",\n";

			Flush(response);
		}

		public virtual void WriteEnd(Ari response)
		{
			string iVal;
			if (Auc.M("addparen", response.btl))
			{
				iVal = "]})";
			}
			else
			{
				iVal = "]}";
			}
			this.buffer.rC(iVal);
			this.Flush(response);
		}

		protected internal void Flush(Ari response)
		{
			try
			{
				byte[] bytes = ANL.E(this.buffer.ToString());

				if (response.x != null)
				{
					response.x.YX(bytes);
					response.x.qq();
				}

				this.buffer.L(0);
			}
			catch (System.Exception e)
			{
				throw new CodedException("rsb:json_repsonse", "Unable to write JSON to the response." +
					"The write failed because of the following error." + ANd.j(e));
        	}
		}

		public virtual void WriteError(Ari response, CodedException error)
		{
			this.buffer.rC(separator + "{");

			this.buffer.rC("\"" + Escape("rsb:ecode") + "\":\"" + Escape(error.P()) + "\",");
			this.buffer.rC("\"" + Escape("rsb:emessage") + "\":\"" + Escape(error.u()) + "\"");
			
			this.buffer.rC("}");
			
			this.Flush(response);
		}

		/// <summary>
		/// Backslash-escapes the quote, backslash and slash, and the newline, return, tab,
		/// backspace and form-feed characters; every other character passes through as it is, so
		/// a"b/c becomes a\"b\/c.
		/// </summary>
		protected internal String Escape(String text)
		{
			AyP escaped = new AyP();
			int i;
			
			if (text == null || text.Length <= 0) 
			{
				return escaped.ToString();
			}
			
			for (i = 0; i < text.Length; i++) 
			{
				char ch = text[i];
			
				if (ch == '\"') 
				{
					escaped.rC("\\\"");
					continue;
				}

				if (ch == '\n') 
				{
					escaped.rC("\\n");
					continue;
				}

				if (ch == '\r') 
				{
					escaped.rC("\\r");
					continue;
				}

				if (ch == '\t') 
				{
					escaped.rC("\\t");
					continue;
				}

				if (ch == '\b') 
				{
					escaped.rC("\\b");
					continue;
				}

				if (ch == '\f') 
				{
					escaped.rC("\\f");
					continue;
				}

				if (ch == '/') 
				{
					escaped.rC("\\/");
					continue;
				}

				if (ch == '\\') 
				{
					escaped.rC("\\\\");
					continue;
				}
				else
				{
					escaped.rC(ch);
				}
			}
			
			return escaped.ToString();
		}

		public virtual void WriteStart(Ari response)
		{
			if (Auc.M("ex_non_rss", response.btl))
			{
				excludeRss = true;
			}
			// This default name is replaced by the rss:title of response.f() plus ".json" when
			// that title exists; the title goes into the header unescaped.
			String fileName = "melmetro.json";

			Amm item = response.f();
			string iVal = item.i("rss:title");
			if (iVal != null)
			{
				fileName = iVal + ".json";
			}

			if ((response.k("") != null))
				response.k("").tZ("Content-Disposition", "attachment; filename=" + fileName);
				
			if (Auc.M("addparen", response.btl))
			{
				this.buffer.rC("({\"items\":[");
			}
			else
			{
				this.buffer.rC("{\"items\":[");
			}
		}

		private bool excludeRss = false;
		private String separator = "";
		protected internal AyP buffer = new AyP();
	}
}
