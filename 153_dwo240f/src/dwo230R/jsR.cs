/*
 * Deletes Dropbox files or folders: one by path, or many through delete_batch when
 * ObjectPathsAggregate is given. A #TEMP aggregate is read row by row from the connection into
 * entries[n]/path; any other aggregate becomes the entries value unchanged. SendRequest posts the
 * body with this as callback and pushes success only on a 200 reply. jt and jx leave the response
 * alone.
 */
using System;
using MelmeTro;

namespace dwo230R
{
	internal class jsR : RSBOperation, Qx
	{
		internal static byte[] S;
		private string path, objectPathsAggregate;
		private sG connection;
		private Gs json;
		
		public string Info()
		{
			string s = null;
			return s;
		}

		public void Exec(RSBContext context)
		{
			path = context.GetInput("path");
			objectPathsAggregate = context.GetInput("ObjectPathsAggregate");
			connection = (sG) context.GetObject("connection");
			                    
            if (!KK.aG(objectPathsAggregate))
            {
                // json is created only in the batch branch; the single delete builds its body
                // inline.
                json = new Gs();
                
                if (objectPathsAggregate.EndsWith("#TEMP"))
                {
			        WZ payload;
                    try
                    {
                        payload = connection.aP().M(new Bsy(objectPathsAggregate));
                    }
                    catch (Exception exception)
                    {
                        // Query failures are wrapped in ye before leaving Exec.
                        throw new ye(exception);
                    }

                    if (payload.Gj() > 0)
                    {
                        int m = payload.rm("path");
                        int count = 0;
                        while (payload.rd())
                        {
                            string str = payload.rB(m);
                            // Rows count from 0, so two rows give entries[0] and entries[1], each
                            // path wrapped in quotes.
                            json.U("/json/entries[" + count + "]/path", "\"" + str + "\"");
                            count++;
                        }
                    }
                }
                else
                {
                    json.U("/json/entries", objectPathsAggregate);
                }
				
				SendRequest(json.ToString(), context, "https://api.dropboxapi.com/2/files/delete_batch");
            }else{				
				SendRequest("{\"path\": \"" + path + "\"}", context, "https://api.dropboxapi.com/2/files/delete_v2");
            }
		}
		
		private void SendRequest(string request, RSBContext context, string endPoint){
			jsx hWebRequest = new jsx(context);
			hWebRequest.b(request, endPoint);
			hWebRequest.P.sy(this);
			hWebRequest.k("post");
			if (hWebRequest.N.Y() == 200)
			{
				context.SetOutput("success", "true");
				context.PushItem();
			}
		}
		
		public void jt(RSBContext context)
		{

		}
		public void jx(BmU<MelmeTro.RSBItem> rsbitems)
		{
			
		}
	}
}
