/*
 * Reads a whole file into one string. The path is resolved, then read through a FileChannel in
 * 2046-byte chunks appended to a growing byte array, and decoded with the requested encoding. The
 * text becomes the data output, and the value from fileService.nJ appears in the log line.
 */
using System;
using System.IO;

namespace FileOps
{
/**
 * Read operation.
 */
 
internal class ReadFile : ServiceOperation
{
	/* This method returns the configuration information for an operation. */
	public string GetDescription() {		
		return INFO;
	}
	
	private const String INFO = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
	public void Execute(RequestContext context)
	{
		IFileAccess fileService = (FileServiceImpl)context.nW("file.service");
		String file;
		try {
			file = FileHelper.l(context.ni(context.np("file")), "utf-8");
		}
		catch (Exception e)
		{
		throw new OperationException("file:read", FileHelper.e(e));
		}
		String canonicalPath;
		string string_data="";
		string encoding=null;
		try
		{
			canonicalPath = fileService.nJ(file);
			// A missing encoding becomes "UTF-8"; a given one is upper-cased, e.g. "utf-16"
			// becomes "UTF-16".
			encoding = (context.np("encoding") ?? "UTF-8").ToUpper();
			FileChannel df = (FileChannel)fileService.JU(file, "r", false);
			byte[] data = new byte[0];
			byte[] buffer = new byte[2046];
			int count;
			// Each pass appends only count bytes of buffer, so bytes left over from an earlier,
			// longer read are never copied.
			while ((count = df.nA(buffer)) > -1)
				data = AppendBytes(data, buffer, count);
			
			string_data = FileHelper.P(data,encoding);
			df.nJ();                
		}
		catch (IOException ie)
		{
			throw new OperationException("file:read", FileHelper.e(ie));
		}			
		context.QU("data", string_data);
		context.Qn("File read.", "File data for " + canonicalPath);
	}
	
	/// <summary>
	/// Copies all of x and then the first c bytes of y into a new array of length x.Length + c;
	/// e.g. 3 bytes so far plus c = 10 gives 13. Every call copies the whole array built so far.
	/// </summary>
	private byte[] AppendBytes(byte[] x, byte[] y, int c)
	{
		byte[] buffer0 = new byte[x.Length + c];
		for (int i=0;i<x.Length;i++)
		{
			buffer0[i]=x[i];
		}
		for (int i=x.Length,j=0;j<c;j++,i++)
		{
			buffer0[i]=y[j];
		}
		return buffer0;
	}
}
}
