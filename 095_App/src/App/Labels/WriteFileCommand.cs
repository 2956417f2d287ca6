/*
 * Encodes the data input and writes it to a file through the file service, then outputs the path
 * and a date and logs a message. The path input is decoded with sA and ConnectorHelpers.T, and sv
 * yields the file name checked below. Failures in either step become a ConnectorException tagged
 * "file:write".
 */
using System;
using System.Text;
namespace App.Labels
{
	internal class WriteFileCommand : ICommandDefinition
	{
		public string Describe()
		{
			string info = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
			return info;
		}
		public void Execute(ConnectorContext context)
		{
			IFileAccessor fileAccessor = (FileSystemService)context.sz("file.service");
			string path;
			try
			{
				path = ConnectorHelpers.T(context.sA(context.sr("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new ConnectorException("file:write", ConnectorHelpers.c(ex));
			}
			string fileName;
			try
			{
				fileName = fileAccessor.sv(path);
			}
			catch (System.IO.IOException ex)
			{
				throw new ConnectorException("file:write", ConnectorHelpers.c(ex));
			}
			string mode = context.sr("mode");
			if (mode == null)
			{
				mode = "truncate";
			}
			bool truncate = false;
			// Only "truncate" truncates; an unknown mode neither truncates nor appends.
			if (mode.Equals("truncate"))
			{
				truncate = true;
			}
			bool append = mode.Equals("append");
			bool force = ConversionHelpers.l(context.sr("force"));
			string data = context.sr("data");
			// The encoding input is upper-cased, defaults to UTF-8, and is resolved with
			// Encoding.GetEncoding inside the try below.
			string encoding = (context.sr("encoding") ?? "UTF-8").ToUpper();
			// Flags start as "w", append adds "+" and force adds "f". Example: mode "append" with
			// force gives "w+f" and truncate false. The default mode without force gives "w" and
			// truncate true.
			string flags = "w";
			if (append)
			{
				flags += "+";
			}
			if (force)
			{
				flags += "f";
			}
			// A null, empty or "." file name is reported through l before anything is written.
			if (fileName == null || fileName.Equals("") || fileName.Equals("."))
			{
				ConnectorHelpers.l("The file name specified \"" + fileName + "\" is not a valid file name.");
			}
			string[] message;
			try
			{
				// The data is encoded before the stream is opened. Ko receives the flags and the
				// truncate flag, and sD gets all the bytes in one call before sF.
				byte[] bytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
				ByteStream stream = (ByteStream)fileAccessor.Ko(path, flags, truncate);
				stream.sD(bytes);
				stream.sF();
			}
			catch (System.IO.IOException ex)
			{
				// An IOException is reported through ConnectorHelpers.R with the path and error
				// text.
				message = new string[5];
				message[0] = "Unable to write data to \"";
				message[1] = path;
				message[2] = "\". Error: ";
				message[3] = ConnectorHelpers.c(ex);
				message[4] = ".";
				ConnectorHelpers.R(ex, string.Concat(message));
			}
			context.vs("file", path);
			// cdate and the message each call ConnectorHelpers.c() separately.
			context.vs("cdate", ConnectorHelpers.c());
			message = new string[5];
			message[0] = "File \"";
			message[1] = path;
			message[2] = "\" was created on ";
			message[3] = ConnectorHelpers.c();
			message[4] = ".";
			context.vo("File write.", string.Concat(message));
		}
	}
}
