/*
 * Moves one Dropbox entry, or a batch of them, by building a JSON body and posting it through JZO.
 * With ObjectPathsAggregate unset it sends from_path and to_path to move_v2. Otherwise the entries
 * come from a #TEMP table, one row per entry, or from the aggregate text as given, and go to
 * move_batch_v2. Success is output only when req.K.BB() is 200.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    internal class JZM : RSBOperation, WW
{
		private OD requestJson = new OD();
		private string objectPathsAggregate;
		
		public System.String Info()
		{
			System.String info = null;

			return info;
		}
		
		public void Exec(RSBContext context) {
			
			string fromPath = context.GetInput("from_path");
			string toPath = context.GetInput("to_path");
			bool autorename = LA.LS(context.GetInput("autorename"), false);
			bool allow_ownership_transfer = LA.LS(context.GetInput("allow_ownership_transfer"), false);
			this.objectPathsAggregate = context.GetInput("ObjectPathsAggregate");		
	        fk conn = (fk)context.GetObject ("connection");

			// Both flags default to false and are sent as lower-cased LA.Gi text.
			requestJson.c("/json/allow_ownership_transfer", LA.Gi(allow_ownership_transfer).ToLower());
			requestJson.c("/json/autorename", LA.Gi(autorename).ToLower());
			if(!LA.Gh(this.objectPathsAggregate)) {
				if(this.objectPathsAggregate.EndsWith("#TEMP"))
				{
					If table;

					try
					{
						table = conn.Og().R(DsJ.i(this.objectPathsAggregate).v());
					} catch (System.Exception e)
					{						
						throw new EM(e);
					}

					if (table.AW() > 0)
					{                    
						int fromPathColumn = table.OZ("from_path");
						int toPathColumn = table.OZ("to_path");
						
						// i counts rows read through table.AD(), so the first row fills entries[0]
						// and the next fills entries[1].
						for (int i = 0; table.AD(); i++)
						{                            
							System.String fromPathValue = table.Ag(fromPathColumn);
							System.String toPathValue = table.Ag(toPathColumn);

							// Values are escaped and quoted as JSON strings.
							this.requestJson.c("/json/entries["+i+"]/from_path", "\"" + EscapeJson(fromPathValue) + "\"");
							this.requestJson.c("/json/entries["+i+"]/to_path",   "\"" + EscapeJson(toPathValue) + "\"");
						}
					}
				} else {
					// An aggregate not ending in "#TEMP" is inserted under /json/entries as
					// written, with no escaping or quoting.
					this.requestJson.c("/json/entries", this.objectPathsAggregate);
				}
				SendMoveRequest(requestJson.ToString(), context, "https://api.dropboxapi.com/2/files/move_batch_v2");
			} else {
				requestJson.c("/json/from_path", "\"" + EscapeJson(fromPath) + "\"");
				requestJson.c("/json/to_path", "\"" + EscapeJson(toPath) + "\"");
				SendMoveRequest(requestJson.ToString(), context, "https://api.dropboxapi.com/2/files/move_v2");
			}
		}
		
		private void SendMoveRequest(System.String json, RSBContext context, System.String url) {
			JZO req = new JZO(context);
			
			req.d(json, url);
			req.I.TD(this);
			
			req.y("post");
			// Nothing is pushed when K.BB() is not 200.
			if(req.K.BB() == 200) {
				context.SetOutput("success", "true");
				context.PushItem();
			}
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped, so a"b\c becomes a\"b\\c without the
		/// added backslash being doubled again. A null input stays null.
		/// </summary>
		private static string EscapeJson(string s) {
			if (s == null) return s;
			return s.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

        public void gY(RSBContext context)
		{
		}

        public void gX(gEA<RSBItem> outputTable)
        {
        }
    }

}
