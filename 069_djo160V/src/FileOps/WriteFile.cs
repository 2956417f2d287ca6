/*
 * Writes the data input to a file. It resolves the path, gets a value from the file service's nJ
 * for the validity check, and builds a flags string from mode and force. The data is encoded with
 * the requested encoding, UTF-8 when absent, and written through a channel opened by Jn with the
 * flags and a truncate argument. The path and a cdate value are then emitted with a log entry.
 */
using System;
using System.IO;
using System.Text;
using System.Data;

namespace FileOps
{
/**
 * Operation to write a text file.
 */

internal class WriteFile : ServiceOperation
{
	/* This method returns the configuration information for an operation. */
	public string GetDescription()
	{
		return INFO;
	}
	
	private const String INFO = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
	public void Execute(RequestContext context)
	{
		IFileAccess fileService = (FileServiceImpl)context.nW("file.service");
		String file;
		try {
			file = FileHelper.l(context.ni(context.np("file")), "utf-8");
		}
		catch (Exception e)
		{
		throw new OperationException("file:write", FileHelper.e(e));
		}
		String canonicalPath;
		try
		{
			canonicalPath = fileService.nJ(file);
		}
		catch (IOException ioe)
		{
			throw new OperationException("file:write", FileHelper.e(ioe));
		}
		
		// A missing mode or "truncate" gives flags "w" with truncate true, and "append" gives "w+"
		// with truncate false. Any other string gives "w" with truncate false. Force appends "f",
		// so append plus force gives "w+f".
		String mode = context.np("mode");
		if (mode == null)
		{
			mode = "truncate";
		}
		bool truncate = false;
		if (mode.Equals("truncate"))
		{
			truncate = true;
		}
		bool append = mode.Equals("append");
		bool force = BoolParser.a(context.np("force"));
		String data = context.np("data");
		// The upper-cased name goes to Encoding.GetEncoding, which throws ArgumentException for an
		// unknown name; that is not an IOException, so the catch below does not handle it.
		String encoding = (context.np("encoding") ?? "UTF-8").ToUpper();
		String flags = "w";
		if (append)
		{
			flags += "+";
		}
		if (force)
		{
			flags += "f";
		}
		// The check tests canonicalPath rather than file, and it also treats "." as invalid.
		if (canonicalPath == null || canonicalPath.Equals("") || canonicalPath.Equals("."))
		{
			FileHelper.d("The file name specified \"" + canonicalPath + "\" is not a valid file name.");
		}
		
		try
		{
			byte[] bytes= Encoding.GetEncoding(encoding).GetBytes(data);
			FileChannel fileStream = (FileChannel)fileService.Jn(file, flags, truncate);
			fileStream.nr(bytes);
			fileStream.nJ();
		}
		catch (IOException ioe)
		{
			FileHelper.y(ioe, "Unable to write data to \"" + file + "\". Error: " + FileHelper.e(ioe) + ".");
		}
		context.QU("file", file);
		context.QU("cdate", FileHelper.d());
		context.Qn("File write.", "File \"" + file + "\" was created on " + FileHelper.d() + ".");
	}
}
}
