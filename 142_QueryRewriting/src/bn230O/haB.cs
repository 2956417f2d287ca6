/*
 * Downloads one attachment by its SysId and writes it either to a stream or to the context. If
 * LocalPath is given, a file stream is opened there, otherwise any stream already in the context
 * is used. The attachment URL is built from BaseUrl cut at "/table". When no stream exists, the
 * read content is stored as FileData. After the request, Success is set, and only a stream opened
 * here is closed.
 */
using System;
using System.IO;
using System.Security.Cryptography;


using bn230O;


namespace bn230O
{
	internal class haB : tE
	{
		public void aV(CtZ context)
		{
			string sysId = context.Sn("SysId");
			bool missingId = lk.fC(sysId);

			if (missingId)
			{
				throw haY.E("", lk.bc("{0} is required.", new object[]
				{
					"SysId"
				}));
			}
			string localPath = context.Sn("LocalPath");
			Ctm stream = (Ctm)context.SW("stream:FileStream");
			bool ownsStream = false;
			cw connection = (cw)context.SW("connection");
			bool hasLocalPath = !lk.fC(localPath);
			if (hasLocalPath)
			{
				connection.R(Qo.btt, "DownloadAttachment");
				try
				{
					bool createFolder = !lk.fM(localPath) && !lk.y(localPath);
					if (createFolder)
					{
						new hCj(localPath).i();
					}
					stream = (Ctm)SSf.O(context, localPath, 2, false);
					ownsStream = true;
				}
				catch (Exception)
				{
					// Any failure while creating the folder or opening the file is reported with
					// this single LocalPath message.
					throw haY.E("", "LocalPath must be an absolute path that includes the file name.", new object[0]);
				}
			}
			string url = context.Sn("BaseUrl");
			url = hhh.R(url, 0, url.IndexOf("/table")) + "/attachment/" + sysId + "/file";
			han request = new han(context);
			request.y(url);
			bool hasStream = stream != null;
			if (hasStream)
			{
				request.G.Nw(stream);
			}
			request.p = new hB(request.G);
			ha reader = new ha();
			request.p.X(reader);
			request.p.W();
			bool noStream = stream == null;
			if (noStream)
			{
				context.Mq("FileData", lk.My(reader.i()));
			}
			context.Mq("Success", lk.fy(true));
			context.nl();
			// Errors on close are ignored, and a stream taken from the context is left open for
			// its owner.
			if (ownsStream)
			{
				try
				{
					stream.na();
				}
				catch (Exception)
				{
				}
			}
		}

		public string dt()
		{
			string result = null;
			return result;
		}
	}
}
