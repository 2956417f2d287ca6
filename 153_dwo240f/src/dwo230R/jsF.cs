/*
 * Creates Dropbox folders: one by path, or many in a batch when ObjectPathsAggregate is given.
 * Exec builds requestBody and sets isBatch, then PrepareRequest posts the body to
 * create_folder_batch or create_folder_v2 with this as callback. While the reply is parsed, jt
 * collects each attribute matching metadata_id into metadataIds. After a 200 reply, PrepareRequest
 * clears the output key index and pushes one Id row for each collected value for which KK.aG does
 * not hold.
 */
using System;
using MelmeTro;

namespace dwo230R
{
	internal class jsF : RSBOperation, Qx
	{
		/// <summary>
		/// Set by Exec and read by PrepareRequest to choose the endpoint.
		/// </summary>
		private bool isBatch = false;
		/// <summary>
		/// Filled by jt during the response and read by PrepareRequest only after the 200 check, in
		/// the order jt saw the ids.
		/// </summary>
		private BmU<string> metadataIds = new BmU<string>();
		private RSBContext operationContext;
		private string requestBody;

		public string Info()
		{
			string s = null;
			return s;
		}

		public void Exec(RSBContext context)
		{
			operationContext = context;
			Gs jSONObject = new Gs();
			var autorename = KK.Rk(context.GetInput("autorename"), false);
			var forceasync = KK.Rk(context.GetInput("forceasync"), false);

			string path = context.GetInput("path");
			string objectPathsAggregate = context.GetInput("ObjectPathsAggregate");
			
			this.isBatch = !KK.aG(objectPathsAggregate);
			
		    if (this.isBatch)
		    {
			jSONObject.U("/json/autorename", KK.aa(KK.at(autorename)));
			jSONObject.U("/json/force_async", KK.aa(KK.at(forceasync)));
			
			if (KK.mG(objectPathsAggregate, "#TEMP", true))
			{
				sG  connection = (sG )context.GetObject("connection");
				WZ e;

				try
				{
					e = connection.aP().M(new Bsy(objectPathsAggregate));
				}
				catch (Exception exception)
				{
					throw new ye(exception);
				}

				if (e.Gj() > 0)
				{
					int m = e.rm("path");
					int count = 0;
					while (e.rd())
					{
						string str = e.rB(m);
						// Each row's path goes through KK.ad into paths[n], counted from 0.
						jSONObject.U("/json/paths["+count+"]", KK.ad(str));
				        count++;
					}
				}
			}else{
				// A non-#TEMP aggregate becomes the paths value unchanged.
				jSONObject.U("/json/paths", objectPathsAggregate);
			}
			requestBody = jSONObject.ToString();
		    }else{
				// The single-folder body is written as text, and forceasync is not part of it.
				requestBody = "{\n"
				   + " \"autorename\": " + KK.aa(KK.at(autorename)) + ",\n"
				   + "    \"path\": \"" + path + "\"\n"
				   + "}";
		    }
		    
			PrepareRequest();
		}

		private void PrepareRequest()
		{
			jsx jWebRequest = new jsx(operationContext);
			jWebRequest.b(requestBody, isBatch ?
			    "https://api.dropboxapi.com/2/files/create_folder_batch" :
			    "https://api.dropboxapi.com/2/files/create_folder_v2");
			jWebRequest.P.sy(this);
			jWebRequest.k("post");
			if (jWebRequest.N.Y() == 200)
			{
				operationContext.GetOutputItem().GetKeyIndex().Clear();
				using (jNh<string> ids = metadataIds.M())
				{
					while (ids.MoveNext())
					{
						string met = ids.Current;
						if (!KK.aG(met))
						{
							operationContext.SetOutput("Id", met);
							operationContext.PushItem();
						}
					}
				}
			}
		}

		public void jt(RSBContext context)
		{
			RSBItem rsbitem = context.GetOutputItem();
			string[] attrs = rsbitem.ListAttrs();
			
			foreach (string a in attrs) 
			{
				if (KK.mG(a, "metadata_id", true))
				{
					metadataIds.Add(rsbitem.GetAttr(a));
				}
			} 
		}

		public void jx(BmU<MelmeTro.RSBItem> rsbitems)
		{

		}
	}
}
