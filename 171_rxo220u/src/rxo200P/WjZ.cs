/*
 * Uploads a local file to Box as a multipart form. DD uses the create address; WBF calls the
 * shared g with the update address and isUpdate set. g reads the whole file into memory chunks,
 * builds an attributes JSON part followed by the file part, and posts them. It then parses the
 * response entries, which makes Hw strip every column but id, and emits Success.
 */
using System;
using System.IO;
using System.Text;

namespace rxo200P
{
	internal class WjZ : qL, WV
	{
		public void DD(iVj request)
		{
			Wg parser = new Wg(request);
			parser.F(this);
			string url = "https://upload.box.com/api/2.0/files/content";
			WjZ.g(request, url, false, parser);
		}

		public string Dx()
		{
			string result = null;
			return result;
		}

		public void Hy(ked<iBq> rows)
		{
		}

		public void Hw(iVj request)
		{
			string[] keys = request.Ka().KM();
			for (int i = 0; i < keys.Length; i++)
			{
				bool isId = LF.CY(keys[i], "id");
				if (!isId)
				{
					request.Ka().bq(keys[i]);
				}
			}
		}

		public static void g(iVj request, string url, bool isUpdate, Wg parser)
		{
			iBq settings = request.KR();
			LF.XC(request.Ky(), settings, false);
			// A "0" timeout is written into the settings before the client is built, and is also
			// sent as a Timeout header.
			settings.PN("timeout", "0");
			Wi http = new Wi(settings);
			// The same boundary opens both parts and closes the body in the footer.
			string boundary = "------------------------69e39b6336b56e07d";
			http.ld("multipart/form-data; boundary=" + boundary);
			http.k("Bearer " + settings.bP("accesstoken"));
			http.n("*/*");
			http.l("Expect", "100-Continue");
			http.l("Timeout", "0");
			http.l("Proxy-Connection", "Keep-Alive");
			string asUserId = request.Lu("AsUserId");
			if (!LF.Sk(asUserId))
			{
				http.l("As-User", asUserId);
			}
			// A FilePath column on the current row takes precedence over the FilePath input.
			string filePath = LF.Sk(request.Ka().bP("FilePath")) ? request.Lu("FilePath") : request.Ka().bP("FilePath");
			string parentId = "";
			string fileId = "";
			string newName = "";
			// Updates require FileId and may rename through NewName. Creates default a missing
			// ParentID to "0".
			if (isUpdate)
			{
				fileId = request.Ka().bP("FileId");
				if (LF.Sk(fileId))
				{
					throw new HB("500", "FileId input is required.");
				}
				newName = request.Ka().bP("NewName");
			}
			else
			{
				parentId = request.Ka().bP("ParentID");
				if (LF.Sk(parentId))
				{
					parentId = "0";
				}
			}
			iTq file = new iTq(filePath);
			iTX<byte[]> chunks = new iTX<byte[]>();
			iPg reader = null;
			iPP body = new iPP();
			eW json = new eW();
			// For updates the attributes hold only a name, and only when NewName is given. For
			// creates they hold the file's name and the parent id.
			if (isUpdate)
			{
				if (!LF.Sk(newName))
				{
					json.T("/json/name", newName, WA.X);
				}
			}
			else
			{
				json.T("/json/name", file.s(), WA.X);
				json.T("/json/parent/id", parentId, WA.X);
			}
			string attributes = json.ToString();
			try
			{
				try
				{
					reader = new iPg(file);
					int size = (int)file.B();
					// The file is split into equal 256 MiB chunks. Any remainder from the integer
					// division goes into the last chunk, so a 300 MiB file gives one 300 MiB chunk. Sizes above
					// int range overflow at the cast.
					int chunkCount = size / 268435456;
					chunkCount = (chunkCount == 0) ? 1 : chunkCount;
					for (int i = 0; i < chunkCount; i++)
					{
						// For size = 2*268435456 + 1, chunkCount is 2, the first chunk holds
						// 268435456 bytes and the last 268435457.
						chunks.Add(new byte[(i == chunkCount - 1) ? size - (size / chunkCount) * i : size / chunkCount]);
						reader.Lb(chunks.e(i));
					}
				}
				catch (FileNotFoundException)
				{
					request.Rv("Success", "False");
					throw new HB("500", "File does not exist!");
				}
				catch (Exception)
				{
					request.Rv("Success", "False");
					throw new HB("500", "Error while uploading file!");
				}
			}
			finally
			{
				// The reader is closed even when reading failed; an IOException during close is
				// reported as an upload error.
				try
				{
					if (reader != null)
					{
						reader.KH();
					}
				}
				catch (IOException)
				{
					throw new HB("500", "Error while uploading file!");
				}
			}
			// The file part's filename is the full FilePath as given, not just the file's name.
			string header = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"attributes\"\r\n\r\n";
			header += attributes;
			string attributesPart = header;
			header = string.Concat(new string[]
			{
				attributesPart,
				"\r\n--",
				boundary,
				"\r\nContent-Disposition: form-data; name=\"file\"; filename=\"",
				filePath,
				"\"\r\nContent-Type: application/octet-stream\r\n\r\n"
			});
			string footer = "\r\n--" + boundary + "--\r\n";
			byte[] headerBytes = Encoding.UTF8.GetBytes(header);
			byte[] footerBytes = Encoding.UTF8.GetBytes(footer);
			body.yq(headerBytes, 0, headerBytes.Length);
			for (int i = 0; i < chunks.c(); i++)
			{
				body.yq(chunks.e(i), 0, chunks.e(i).Length);
			}
			body.yq(footerBytes, 0, footerBytes.Length);
			http.AF(true);
			if (isUpdate)
			{
				// For updates the {file_id} placeholder is replaced with the FileId read above.
				http.Av(LF.Xf(url, "{file_id}", fileId));
			}
			else
			{
				http.Av(url);
			}
			iP client = new iP(http);
			client.W(body.Y());
			iN response = new iN();
			client.p(response);
			try
			{
				client.S();
			}
			finally
			{
				client.g();
			}
			// Each entry under /json/entries passes through Hw before Success is set.
			parser.F(response.Y(), "/json/entries");
			request.Rv("Success", "True");
			request.KP();
		}
	}
}
