/*
 * Uploads a new version of an existing Box file. Exec requires FileId, substitutes it into the
 * upload URL and runs the shared jsQ.F upload with isUpdateRequest true. The Gj client it passes
 * calls back into this, and jt then clears every output attribute except id.
 */
using MelmeTro;

namespace dwo230R
{
	internal class jsG : RSBOperation, Qx
	{
		public void Exec(RSBContext context)
		{
			sG c = (sG)context.GetObject("connection");
			if (!KK.aG(context.GetInput("FilePath")))
			{
				c.J(ve.p, "UploadFileVersion");
			}

			string fileId = context.GetInput("FileId");
			if (KK.aG(fileId))
			{
				throw new RSBException("500", "FileId is required.");
			}
			
			string hUri = KK.Bo("https://upload.box.com/api/2.0/files/{file_id}/content", "{file_id}", fileId);
			Gj client = new Gj(context);
			client.UE(this);	
			jsQ.F(context, hUri, true, client);
		}
		public string Info()
		{
			string s = null;
			return s;
		}
		public void jx(BmU<MelmeTro.RSBItem> rsbitems)
		{
			
		}
		public void jt(RSBContext context)
		{
			string[] attrs = context.GetOutputItem().ListAttrs();
			int i;
			for (i = 0; i < attrs.Length; i++)
			{
				if (attrs[i] != "id")
				{
					context.GetOutputItem().ClearAttrs(attrs[i]);
				}
			}
		}
	}
}
