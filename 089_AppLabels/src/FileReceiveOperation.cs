/*
 * Receives files uploaded as multipart form data. Execute gathers the path and filename inputs for
 * each indexed inputname into two maps keyed by input name. ReceiveFiles then walks the parts of
 * the current request body and handles only parts whose S() value is one of those keys. Each
 * handled part is either passed with its target path to OperationUtils.y, or, when TQ holds for
 * its path, given to context.jC as indexed filedata.
 */
using System;
using System.Web;
using System.Net.Sockets;
namespace App.Labels
{
	internal class FileReceiveOperation : IConnectorOperation 
	{
		public string GetDescription()
		{
			string description = "<rsb:info desc='Receive files included in the HTTP request. The file content is sent using the input type=file element and encoded as multipart form data.'>" + SchemaResources.L("http") + "<input name='inputname#' desc='The name of the file input tag.' required='true'/><input name='path#' desc='Save received data to the path.'/><input name='filename#' desc='The name of the received file.'/><output name='filename#' desc='The name of the received file.'/><output name='filedata#' desc='The data of the received file.  This parameter will output if the path parameter is not specified.'/></rsb:info>";
			return description;
		}
		public void Execute(RequestContext context)
		{
			HttpRequest request = (HttpRequest)OperationUtils.YW(context).X();
			KeyValueMap paths = new KeyValueMap();
			KeyValueMap fileNames = new KeyValueMap();
			int index = 0;
			while(index < context.CI("inputname"))
			{
				string inputName = context.RH("inputname", index);
				string path = context.RH("path", index);
				string fileName = context.RH("filename", index);
				bool check = OperationUtils.TQ(inputName);
				// Input names for which TQ holds are left out of both maps. Every other name gets
				// an entry in each map, with a null path or filename stored as an empty string, so
				// ReceiveFiles can read both maps for any key it finds.
				if(!check)	{
					check = path == null;
					if(!check)	{
						paths.J((object)inputName, (object)path);
					}
					else 	{
						paths.J((object)inputName, (object)"");
					}
					check = fileName == null;
					if(!check)	{
						fileNames.J((object)inputName, (object)fileName);
					}
					else 	{
						fileNames.J((object)inputName, (object)"");
					}
				}
				++index;
			}
			try{
				ReceiveFiles(context, paths, fileNames, request);
			}
			catch(Exception ex)
			{
				throw new ConnectorException(ex.Message);
			}
		}
		/// <summary>
		/// Keeps only the part after the last '/', '\\' or ':', so 'C:\\docs\\a.txt' gives 'a.txt'.
		/// When none of these characters occur, LastIndexOfAny returns -1 and the whole name is
		/// kept. A leaf made only of dots and spaces, such as '..', becomes empty, and null stays
		/// null.
		/// </summary>
		private static string LeafFileName(string name)
		{
			if(name == null)	{
				return null;
			}
			string leaf = name.Substring(name.LastIndexOfAny(new char[] {'/', '\\', ':'}) + 1);
			if(leaf.Trim().Trim('.').Length == 0)	{
				return "";
			}
			return leaf;
		}
		protected internal void ReceiveFiles(RequestContext context, KeyValueMap paths, KeyValueMap fileNames, HttpRequest request)
		{
			// The whole request body is read at once, and the Content-Type header value is passed
			// with the 'Content-Type: ' text in front of it.
			MultipartBody body = MultipartParser.m(request.BinaryRead(request.TotalBytes), "Content-Type: " + request.Headers["Content-Type"], "UTF-8");
			MultipartPart[] parts = body.y();
			for(int index = 0;index < parts.Length;index++)	{
				MultipartPart part = parts[index];
				bool check = !paths.ContainsKey((object)part.S());
				if(!check)	{
					string targetPath = (string)paths.J((object)part.S());
					string name = (string)fileNames.J((object)part.S());
					check = !OperationUtils.TQ(name);
					if(!check)	{
						// Without a filename input, the name taken from the part goes through
						// LeafFileName; a filename input is used as given.
						name = LeafFileName(OperationUtils.L(context, part.i()));
					}
					check = OperationUtils.TQ(name);
					if(!check)	{
						context.Rl("filedata", "");
						check = OperationUtils.TQ(targetPath);
						if(!check)	{
							OperationUtils.y(context, part.a(), OperationUtils.h(targetPath, name));
						}
						else 	{
							// The index passed here is the part's position in the body, not the
							// inputname index.
							context.jC("filedata", OperationUtils.YC(part.a()), index);
						}
						context.Rl("filename", name);
						context.RC("Received " + name, null);
					}
				}
			}
		}
	}
}
