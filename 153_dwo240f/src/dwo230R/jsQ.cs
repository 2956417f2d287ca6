/*
 * Uploads files to Box as a multipart request. Exec posts to the new-file upload URL. The static
 * F, also used by jsG for new versions, builds the attributes JSON, headers and file part and
 * sends them with js. It then parses the reply through the given Gj client into ID, VersionID,
 * Etag, Hash and Success. jt, called back by the client, clears every output attribute except id.
 */
using System;
using MelmeTro;

namespace dwo230R
{
	internal class jsQ : RSBOperation, Qx
	{
		public void Exec(RSBContext context)
		{
			sG c = (sG)context.GetObject("connection");
			if (!KK.aG(context.GetInput("FilePath")))
			{
				c.J(ve.p, "UploadFile");
			}

			string hUri = "https://upload.box.com/api/2.0/files/content";
			Gj client = new Gj(context);
			client.UE(this);	
			F(context, hUri, false, client);
		}
		
		public static void F(RSBContext context, string endPoint, bool isUpdateRequest, Gj client)
		{
				RSBItem item = context.CreateItem();
				KK.BU(context.GetInputItem(), item, false);
				// timeout is set to 0 both on the item and later as a header.
				item.SetAttr("timeout","0");
				
				string filePath = context.GetInput("FilePath");
				NxO inputStream = (NxO)context.GetObject("stream:Content");

				GR j = new GR();
				string name;
				// A version update needs FilePath or a Content stream and sends name only when
				// NewName is given. A new file needs FilePath, or both Content and FileName, and
				// its ParentId defaults to 0.
				if (isUpdateRequest)
				{
					if (KK.aG(filePath) && inputStream == null)
					{
						throw jRI.T("Box | UploadFile", "FilePath or Content must be specified to upload file.");
					}
					name = KK.Rx(context.GetInput("NewName"), "");
					if (!KK.aG(name))
					{
						j.S("/json/name", name, GG.ajk);
					}
				}
				else
				{
					name = KK.Rx(context.GetInput("FileName"), "");
					if (KK.aG(filePath) && (inputStream == null || KK.aG(name)))
					{
						throw new RSBException("500", "FilePath, or FileName and Content must be specified to upload file.");
					}
					// Without FileName the name is taken from FilePath through jBZ.
					if (KK.aG(name) && !KK.aG(filePath))
				        name = new jBZ(filePath).M();
				   
					string parentId = KK.Rx(context.GetInput("ParentId"), "0");
					dK createdAt = KK.mQ(context.GetInput("CreatedAt"), null, null);
					j.S("/json/name", name, GG.ajk);
					j.S("/json/parent/id", parentId, GG.ajk);
					if (createdAt != null)
					{
					   j.S("/json/content_created_at", createdAt.g((string) null, true), GG.ajk);
					}   
				}

				// ModifiedAt applies to new files and versions alike; CreatedAt applies only to
				// new files.
				dK modifiedAt = KK.p(context.GetInput("ModifiedAt"), (dK) null, (string) null, true);
				if (modifiedAt != null)
				{
					j.S("/json/content_modified_at", modifiedAt.g((string) null, true), GG.ajk);
				}
				
				jO hWebRequest = new jO(item, Wa.Qb(context));
				hWebRequest.FW(endPoint);
				hWebRequest.X("Bearer " + item.GetAttr("accesstoken"));
				hWebRequest.L("*/*");
				hWebRequest.C("Expect", "100-Continue");
				hWebRequest.C("Timeout", "0");
				hWebRequest.C("Proxy-Connection", "Keep-Alive");
				String asUserId = context.GetInput("AsUserId");
				if (!KK.aG(asUserId))
				{
				  hWebRequest.C("As-User", asUserId);
				}
				string digest = context.GetInput("Hash");
				if (!KK.aG(digest))
				{
					hWebRequest.C("content-md5", digest);
				}
				string ifMatch = context.GetInput("IfMatch");
				// if-match is sent only on updates.
				if (isUpdateRequest && !KK.aG(ifMatch))
				{
					hWebRequest.C("if-match", ifMatch);
				}
				
				jQ m = new jQ(hWebRequest);
				m.Q("attributes", j.ToString());
				
				// When FilePath is given it is read instead of the Content stream.
				NxO content = KK.aG(filePath) ? inputStream : (NxO)BBh.g(context, filePath, 2);
				m.o("file", name, KK.o(content));
				
				String result;
				try
				{
					js fileRequest = new js();
					result=fileRequest.X(m, "upload");
				}
				finally
				{
					m.J();
				}

				// Output attributes are cleared first. The reply is then parsed under
				// /json/entries/, and all four values are read from its first item.
				context.GetOutputItem().ClearAttrs("*");
				client.C(result, "/json/entries/");

				context.SetOutput("ID", client.Q().iu(0).GetAttr("id"));
				context.SetOutput("VersionID", client.Q().iu(0).GetAttr("file_version_id"));
				context.SetOutput("Etag", client.Q().iu(0).GetAttr("etag"));
				context.SetOutput("Hash", client.Q().iu(0).GetAttr("file_version_sha1"));
				context.SetOutput("Success", "true");
				context.PushItem();
		}

		public void jt(RSBContext context)
		{
			string[] attrs = context.GetOutputItem().ListAttrs();
			foreach (string a in attrs) 
			{
				if (!KK.Rd(a, "id")){
					context.GetOutputItem().ClearAttrs(a);
				}
			}
		}
		public void jx(BmU<MelmeTro.RSBItem> rsbitems)
		{
			
		}
		
		public string Info()
		{
			string s = null;
			return s;
		}

	}
}
