/*
 * Reads a whole file into one string and emits it as the data output. The path is resolved the
 * same way as in the other file commands, and the file is opened with hD in mode "r". Bytes are
 * collected in reads of up to 2046 bytes and decoded with the requested encoding, or UTF-8 when
 * none is given.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Web;
using System.Resources;

namespace CalendarEvents {
  internal class ReadFile : ICommand {
	public string Describe()
	{
		string info;
		info = "" + "<rsb:info" + " desc='Reads a text file and pushes the data out.'>" + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" + "<input name=file desc='The name of the file to read.' required=true/>" + "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" + "<output name=data desc='The file data.'/>" + "</rsb:info>";
		return info;
	}

	public void Execute(ContactWriter a)
	{
		IFileReader reader = (IFileReader) ((FileServiceProvider) a.kR("file.service"));
		string path;
		try
		{
			path = FileHelper.x(a.kM(a.kJ("file")), "utf-8");
		}
		catch (Exception ex)
		{
			throw new ServiceException("file:read", FileHelper.u(ex));
		}
		
		string fileName;
		string data;
		string encoding;
		data = "";
		encoding = null;
		try
		{
			fileName = reader.aI(path);
			// The encoding name is upper-cased, so "utf-8" becomes "UTF-8" before it reaches
			// FileHelper.s.
			encoding = (a.kJ("encoding") ?? "UTF-8").ToUpper();
			FileStream stream;
			stream = (FileStream) reader.hD(path, "r", false);
			byte[] content;
			byte[] buffer;
			content = new byte[0];
			buffer = new byte[2046];
			int i;
			while ((i = stream.kC(buffer)) > -1)
			{
				content = this.Append(content, buffer, i);
			}
			
			data = FileHelper.s(content, encoding);
			stream.kD();
		}
		catch (System.IO.IOException ex)
		{
			throw new ServiceException("file:read", FileHelper.u(ex));
		}
		
		a.tD("data", data);
		a.tY("File read.", "File data for " + fileName);
	}

	/// <summary>
	/// Returns a new array of existing.Length + count bytes, for example 3 existing plus count 2
	/// gives 5. Only the first count bytes of buffer are copied, because the last read may fill it
	/// only partly.
	/// </summary>
	private byte[] Append(byte[] existing, byte[] buffer, int count)
	{
		byte[] result;
		int i;
		result = new byte[existing.Length + count];
		for (i = 0; i < existing.Length; i = i + 1)
		{
			result[i] = existing[i];
		}
		
		for (i = 0; i < count; i = i + 1)
		{
			result[existing.Length + i] = buffer[i];
		}
		
		return result;
	}
  }


}
