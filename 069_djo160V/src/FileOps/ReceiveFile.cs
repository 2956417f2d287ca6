/*
 * Writes an uploaded file to the path given by the File input, opening it through the file
 * service's Jn with "w" and true. When StringOps.P accepts ReadFromRequest against "true", the raw
 * HTTP request body is copied in 65536-byte chunks. Otherwise the data input is turned into UTF-8
 * bytes and passed to Base64Codec.Fh when the encoding input matches "base64". The path becomes
 * the file output, and the finally block calls nJ on the channel, ignoring any IOException from
 * it.
 */
using System;
using System.IO;
using System.Text;
using System.Data;

namespace FileOps
{
/**
 * Receives a file from the request.
 */
 
internal class ReceiveFile : ServiceOperation
{
	internal static char[] Delimiters;
	/* This method returns the configuration information for an operation. */
	public string GetDescription()
	{
		return INFO;
	}
	
	private const String INFO = "<rsb:info desc='Receives a file from the request.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='File' desc='The name of the file being received.' required='true' /><input name='Data' desc='The file contents.  This input must be the last field in the form.' /><input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' /><input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/><output name='File' desc='The full path of the file written.'/></rsb:info>";
	public void Execute(RequestContext context)
	{
		IFileAccess fileService = (FileServiceImpl)context.nW("file.service");
		// Unlike the other operations, this path is not passed through FileHelper.l, so it is used
		// exactly as context.ni returns it.
		string file=context.ni(context.np("File"));
		
		FileChannel fileStream=null;
		try {
			fileStream=(FileChannel)fileService.Jn(file, "w", true);
			IHttpContextProvider query=HttpContextLocator.l();
			IHttpRequest httpServletRequest=query.nS();
			String readFromRequest = context.np("ReadFromRequest");
			if (readFromRequest != null && StringOps.P(readFromRequest, "true"))
			{
				FileChannel inputStream=httpServletRequest.YU();
				byte[] buffer = new byte[65536];
				int amount = 0;
				// The loop stops at the first JS result that is zero or less and writes only the
				// amount read each time, so a short final chunk carries no leftover bytes.
				while ((amount = inputStream.JS(buffer,0,buffer.Length)) > 0)
				{
					fileStream.Jk(buffer, 0, amount);
				}
			}
			else
			{
				
				String data= context.np("data");
				// A missing or empty data input throws before any bytes are written, although the
				// target was already opened with "w" above.
				if (data == null || data.Length==0)
					throw new OperationException("file:Receive", "File contents must be specified.");
				
				// The text always becomes UTF-8 bytes first, so the Base64 branch passes those
				// bytes to Fh rather than the original string.
				byte[] contents=Encoding.UTF8.GetBytes(data);
				
				String encoding = context.np("encoding");
				if (encoding != null && StringOps.P(encoding, "base64"))
				{
					contents = Base64Codec.Fh(contents);
				}
				fileStream.Jk(contents, 0, contents.Length);
			}
			context.QU("file", file);
			context.Qn("Receive file.", "File \"" + file + "\" was uploaded.");
		}
		catch (IOException e)
		{
			// Only IOException is wrapped here; an OperationException thrown above passes through
			// unchanged once the finally block has run.
			throw new OperationException("file:Receive", "Unable to write data to \"" + file + "\". Error: " + e.Message + ".");
		}
		finally
		{
			if (fileStream != null)
			{
				try
				{
					fileStream.nJ();
				}
				catch (IOException)
				{
				}
			}
		}
	}
}
}
