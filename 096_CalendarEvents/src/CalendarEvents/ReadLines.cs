/*
 * Splits a file into records at a separator and emits one data/line pair per record, numbered from
 * 1. Bytes are read one at a time and appended to the current record. After each byte,
 * FindSeparator checks whether the record now ends with the separator's encoded bytes; if so, the
 * part before the separator is decoded and emitted. Whatever remains after the last separator is
 * emitted as a final record, which is empty when the file ends with the separator.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Web;
using System.Text;
using System.Resources;

namespace CalendarEvents {
  internal class ReadLines : ICommand {
	public string Describe()
	{
		string info;
		info = "" + "<rsb:info" + " desc='Reads a text file and pushes the data out.'>" + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" + "<input name=file desc='The name of the file to read.' required=true/>" + "<input name=separator desc='The separator of the file.' default='\n' />" + "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" + "<output name=line desc='The Line number of the file'/>" + "<output name=data desc='The file data.'/>" + "</rsb:info>";
		return info;
	}
	
	public void Execute(ContactWriter a)
	 {
	  IFileService fileService;
	  fileService = (IFileService) ((FileServiceProvider) a.kR("file.service"));
	  System.String path;
	  try
	  {
	   path = FileHelper.x(a.kM(a.kJ("file")),"utf-8");
	  }
	  catch (System.Exception ex)
	  {
	   throw new ServiceException("file:readLine", FileHelper.u(ex));
	  }
	  
	  System.String fileName;
	  System.String sep = "\n";
	  FileStream stream = null;
	  System.String encoding = "";
	  try
	  {
	   fileName = fileService.aI(path);
	   stream = (FileStream) fileService.hD(path, "r", false);
	   sep = a.kJ("separator");
	   encoding = (a.kJ("encoding") ?? "UTF-8").ToUpper();
	   
	   // Record counter: it starts at 1, rises after each emitted record, and also numbers the
	   // final remainder.
	   System.Int32 pos = 1;
	   byte[] buffer = new byte[1];
	   byte[] line = new byte[0];
	   while (stream.kC(buffer) != -1)
	   {
	    line = this.Append(line, buffer);
	    System.Int32 index = this.FindSeparator(line, sep, encoding);
	    if (index != -1)
	    {
	     a.tD("data", FileHelper.s(this.Take(line, index), encoding));
	     a.tD("line", pos.ToString());
	     a.tY("File read.", "File data for " + fileName);
	     // The record restarts empty, so the separator bytes themselves are never emitted.
	     line = new byte[0];
	     pos = pos + 1;
	    }
	   }
	   
	   stream.kD();
	   // Set to null after kD so that the finally block does not call kD a second time.
	   stream = null;
	   a.tD("data", FileHelper.s(line, encoding));
	   a.tD("line", pos.ToString());
	   a.tY("File read.", "File data for " + fileName);
	  }
	  catch (System.IO.IOException ex)
	  {
	   throw new ServiceException("file:read", FileHelper.u(ex));
	  }
	  finally
	  {
	   if (stream != null)
	   {
	    stream.kD();
	   }
	  }
	  
	 }
	 
	 /// <summary>
	 /// Compares the separator bytes with the end of data, working backward. On a full match it
	 /// returns the length of the data before the separator: "ab\r\n" with "\r\n" gives 2. Data
	 /// shorter than the separator returns -1. An empty separator matches at once and returns
	 /// data.Length, so every byte becomes its own record.
	 /// </summary>
	 private System.Int32 FindSeparator(byte[] data, System.String separator, System.String encodingName)
	 {
		 Encoding encoding = Encoding.GetEncoding(encodingName);
		 byte[] delim = encoding.GetBytes(separator);
		 System.Int32 delimIndex = delim.Length - 1;
		 System.Int32 dataIndex = data.Length - 1;
		 while (delimIndex >= 0 && dataIndex >= 0)
		 {
			 if (delim[delimIndex] != data[dataIndex])
			 {
				 return -1;
			 }
			
			 delimIndex = delimIndex - 1;
			 dataIndex = dataIndex - 1;
		 }
		 
		 if (delimIndex == -1)
		 {
			 return dataIndex + 1;
		 }
		
		 return -1;
	 }
	
	 private byte[] Append(byte[] a, byte[] d)
	 {
		 byte[] result = new byte[a.Length + d.Length];
		 int l = 0;
		 for (System.Int32 s = 0; s < a.Length; s = s + 1)
		 {
			 result[l] = a[s];
			 l = l + 1;
		 }
		 
		 for (System.Int32 s = 0; s < d.Length; s = s + 1)
		 {
			 result[l] = d[s];
			 l = l + 1;
		 }
		 
		 return result;
	 }
	
	 /// <summary>
	 /// Copies the first count bytes into a new array; count must not exceed data.Length.
	 /// </summary>
	 private byte[] Take(byte[] data, System.Int32 count)
	 {
		 byte[] result = new byte[count];
		 for (System.Int32 s = 0; s < result.Length; s = s + 1)
		 {
			 result[s] = data[s];
		 }
		 
		 return result;
	 }
	 
  }


}
