/*
 * Uploads a file to Dropbox. The bytes come from LocalFilePath, or from the content stream when no
 * local path is given, and go as the raw body of a content-endpoint POST whose arguments travel in
 * the Dropbox-API-Arg header. The reply is parsed with columns from the UploadFile metadata. gY
 * then outputs Success from the reply's id attribute and pushes the item.
 */
using System;
using System.IO;
using MelmeTro;

namespace dwo240f
{
	internal class JZP : RSBOperation, WW
{
		public void Exec(RSBContext context)
		{
			fk conn = (fk)context.GetObject("connection");
            if (!LA.Gh(context.GetInput("LocalFilePath")))
            {
				
				conn.G(hD.W, "UploadFile");
			}
			
			System.String localpath = context.GetInput("LocalFilePath");
			System.String path = context.GetInput("Path");
			
            System.String fileName = context.GetInput("FileName");

			
            // Path is always required. Without LocalFilePath, both the content stream and FileName
            // must be present, so the request has bytes and a name.
            if (LA.Gh(path) || (LA.Gh(localpath) && (context.GetObject("stream:content") == null || LA.Gh(fileName))))
			{
				throw new RSBException("Execute Request", "Path and LocalFilePath (or Content and FileName), are required inputs to upload a file.");
				
			} else
			{							
				// FileName takes precedence; JAE.w on the local path is used only when FileName is
				// missing.
				if (LA.Gh(fileName) && !LA.Gh(localpath))
				{
					fileName = (new JAE(localpath)).w();
				}
                // LocalFilePath takes precedence; the content stream is read only when no local
                // path is given.
                byte[] file = LA.Gh(localpath) ? LA.l((JDW)context.GetObject ("stream:content")) : gsA.y(context, localpath, 2);
			
				JZO uploadPost = new JZO(context);
					
				uploadPost.d(null, "https://content.dropboxapi.com/2/files/upload");
				uploadPost.I.TD(this);
	
				uploadPost.K.Q(file);
	
				uploadPost.O.xi(true);				
				uploadPost.O.Wv("application/octet-stream");				

				uploadPost.O.G("Dropbox-API-Arg", BuildUploadArg(context, path, fileName));
				
				
				System.String output = uploadPost.w("post");

				ParseMetadata(context, conn, output);
			}
		}
		
		private void ParseMetadata(RSBContext context, fk conn, System.String result) {
			gEg cm = conn.t("", "", "UploadFile");
			
			JAC metadataFields = new JAC();
			for (int i = 0; i < cm.c(); i++)
			{
				System.String iName = cm.JI(i, "other:internalname");
				if(!LA.Gh(iName))
				{
			    	System.String ivalue = cm.w(i);
			    	// Each configured column is mapped at /json/ plus its internal name, so
			    	// internal name "size" reads /json/size.
			    	metadataFields.j("/json/" + iName, ivalue);
				}
			}
			
			Wu r = new Wu(context);
			r.z(metadataFields);
			r.uN(false);
			r.uf(false);
			r.ux(this);
			r.gP(result, "/json");
		}
		
		private System.String BuildUploadArg(RSBContext context, System.String path, System.String fileName) {
		
		// Mode defaults to "add" through LA.LU. AutoRename and Mute default to false and are sent
		// as lower-cased booleans.
		var mode = LA.LU(context.GetInput("Mode"), "add");
        	bool autorename = LA.LS(context.GetInput("AutoRename"), false);
            bool mute = LA.LS(context.GetInput("Mute"), false);
            bool StrictConflict = LA.LS(context.GetInput("StrictConflict"), false);
            System.String clientModified = context.GetInput("ClientModified");		
			System.String contentHash = context.GetInput("ContentHash");
			System.String propertyGroups = context.GetInput("PropertyGroups");
			
			OD json = new OD();
			json.n(false);
			
			// A slash is added unless LA.oo matches one already, so Path "/docs" and FileName
			// "a.txt" give "/docs/a.txt". That path is then escaped by JZW.w and wrapped in
			// quotes.
			path = LA.oo(path, "/", true)?path:path+"/";
			path = '\"'+JZW.w(path+fileName)+'\"';
			json.v("/json/path", path, Wr<WP>.aij);
			
			json.v("/json/mode", LA.jo(mode), Wr<WP>.c);
			json.v("/json/autorename", LA.Gi(autorename).ToLower(), Wr<WP>.V);
			json.v("/json/mute", LA.Gi(mute).ToLower(), Wr<WP>.V);
			// strict_conflict is sent only when true. client_modified, content_hash and
			// property_groups are sent only when given, and property_groups goes in with
			// Wr<WP>.aij like the path.
			if(StrictConflict) {
            	json.v("/json/strict_conflict", "true", Wr<WP>.V);
			}
            if (!LA.Gh(clientModified))
			{
                json.v("/json/client_modified", clientModified, Wr<WP>.c);
			}
			if (!LA.Gh(contentHash))
			{
                json.v("/json/content_hash", contentHash, Wr<WP>.c);
			}
            if (!LA.Gh(propertyGroups))
			{
                json.v("/json/property_groups", propertyGroups, Wr<WP>.aij);
			}						
			
			return json.ToString();
		}

		
		public System.String Info()
		{
            System.String info = null;

            return info;
		}		
		
		public void gY(RSBContext context)
		{
			RSBItem item = context.GetOutputItem();			
			// Success is LA.Gi of whether the reply item's id passes the !LA.Gh check.
			context.SetOutput("Success", LA.Gi((!LA.Gh(item.GetAttr("id")))));
            context.PushItem();
		}

        public void gX(gEA<RSBItem> outputTable)
        {
        }
	}
}
