/*
 * Splits a file into records on a separator and emits each one as a data and line pair. Bytes are
 * read one at a time and appended to a buffer, and after each byte FindSeparator checks whether
 * the buffer now ends with the encoded separator. On a match, the bytes before the separator are
 * decoded and emitted with the current line number, and the buffer restarts. The remainder after
 * the end of the file is emitted as the last record, even when empty. The finally block calls nJ
 * only if df is still non-null, which happens when the normal path did not finish.
 */
using System;
using System.IO;
using System.Text;
using System.Data;

namespace FileOps
{
/**
 * ReadLine operation.
 */
  
internal class ReadLines : ServiceOperation
{
	/* This method returns the configuration information for an operation. */
	public string GetDescription()
	{		
		return INFO;
	}
	
	private const String INFO = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
	public void Execute(RequestContext context)
	{
		IFileService fileService = (FileServiceImpl)context.nW("file.service");
		String file;
		try {
			file = FileHelper.l(context.ni(context.np("file")), "utf-8");
		}
		catch (Exception e)
		{
		throw new OperationException("file:readLine", FileHelper.e(e));
		}
		String canonicalPath;
		string separator="\n";
		FileChannel df=null;
		string encoding = "";
		
		try
		{
			canonicalPath = fileService.nJ(file);
			df = (FileChannel) fileService.JU(file, "r", false);
			separator = context.np("separator");
			encoding = (context.np("encoding") ?? "UTF-8").ToUpper();
			int count;
			int line = 1;
			// A one-byte buffer lets a separator be detected at the exact byte where it ends, so a
			// record never holds bytes of the next one.
			byte[] buffer = new byte[1];
			byte[] data = new byte[0];
			while ((count = df.nA(buffer)) != -1)
			{
				data = AppendBytes(data, buffer);
				int cp = FindSeparator(data, (String)separator, encoding);
				if (cp != -1)
				{
					context.QU("data", FileHelper.P(TakeBytes(data,cp),encoding));
					context.QU("line", line + "");
					context.Qn("File read.", "File data for " + canonicalPath);
					data = new byte[0];
					line++;
				}
			}
			df.nJ();
			df = null;
			context.QU("data", FileHelper.P(data, encoding)); // will give last line even though its length is 0 or
			// last readLine returns -1.
			context.QU("line", line + "");
			context.Qn("File read.", "File data for " + canonicalPath);
		}
		catch (IOException ie)
		{
			throw new OperationException("file:read", FileHelper.e(ie));
		}
		finally
		{
			if (df != null)
			{
				df.nJ();
			}
		}
	}
	
	/* Return the index at which the separator starts if the data ends with the complete separator,
	return -1 if no match is found
	*/
	private int FindSeparator(byte[] data, String sep, String encoding)
	{
		
		// The separator is encoded with the same encoding as the data, so a multi-byte separator
		// is compared byte for byte.
		Encoding cs = Encoding.GetEncoding(encoding);
		byte[] sbytes= cs.GetBytes(sep);
		int indexSep=-1;
		int indexStrExtract=0;
		indexSep = sbytes.Length-1;
		indexStrExtract = data.Length - 1;
		// Both arrays are compared backwards from their ends; e.g. data "ab\r\n" and separator
		// "\r\n" match at indexes 3 and 2, leaving indexStrExtract at 1 and returning 2, the
		// length of "ab".
		while ( indexSep >= 0 && indexStrExtract >= 0 ) {
			if(sbytes[indexSep] != data[indexStrExtract]) {
				return -1;
			}
			indexSep--;
			indexStrExtract--;
		}
		if (indexSep == -1)
		{
			return indexStrExtract + 1;
		}
		else
		{
			// If the data runs out first, e.g. one byte read against a two-byte separator, the
			// result is -1, so a partial separator never counts as a match.
			if(indexStrExtract == -1)
				return -1;
		}
		return -1;
	}
	
	/// <summary>
	/// Appends every byte of y, so the caller must pass an array holding only the bytes to keep;
	/// here that is the one-byte buffer.
	/// </summary>
	private byte[] AppendBytes(byte[] x, byte[] y)
	{
		byte[] bufferx;
		bufferx=new byte[x.Length + y.Length];
		for (int i=0;i<x.Length;i++)
		{
			bufferx[i]=x[i];
		}
		for (int i=x.Length,j=0;i<bufferx.Length;i++,j++)
			bufferx[i]=y[j];
		return bufferx;
	}
	
	/// <summary>
	/// Returns the first x0 bytes of x, which drops the separator when x0 is the index that
	/// FindSeparator returned.
	/// </summary>
	private byte[] TakeBytes(byte[] x, int x0)
	{
		byte[] arry;
		arry=new byte[x0];
		for (int i=0;i<arry.Length;i++)
		{
			arry[i]=x[i];
		}
		return arry;
	}
}
}
