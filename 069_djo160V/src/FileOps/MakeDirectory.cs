/*
 * Creates a directory. The path input is resolved through the request and passed to FileHelper.l
 * with "utf-8", the force input adds the "f" flag, and the file service's gA call receives the
 * path and flags. Afterwards the path and a cdate value from FileHelper.d go to context.QU,
 * matching the outputs listed in INFO, followed by a log entry through Qn.
 */
using System;
using System.IO;

namespace FileOps
{
internal class MakeDirectory : ServiceOperation
{
	/* This method returns the configuration information required for the operation. */
	public string GetDescription()
	{
		return INFO;
	}
	
	/// <summary>
	/// INFO declares force (default true), a required path, and the path and cdate outputs that
	/// Execute later sets.
	/// </summary>
	private const String INFO = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
	public void Execute(RequestContext context)
	{
		IFileService fileService = (FileServiceImpl)context.nW("file.service");
		string path;
		try {
			// Any exception while resolving the path is rethrown as an OperationException tagged
			// "file:MakeDir".
			path = FileHelper.l(context.ni(context.np("path")), "utf-8");
		}
		catch (Exception e)
		{
		throw new OperationException("file:MakeDir", FileHelper.e(e));
		}
		// flags ends up as either "" or "f"; no other letters are ever added.
		string flags = "";
		bool force = BoolParser.a(context.np("force"));
		if (force)
		{
			flags += "f";
		}
		if (path == null || path.Equals(""))
		{
			FileHelper.d("Directory could not be created because invalid path was specified.");
		}
		try
		{
			fileService.gA(path, flags);
		}
		catch (IOException ie)
		{
			// An IOException from gA is turned into a message that names both the path and the
			// error text from FileHelper.e.
			string errorMessage = FileHelper.e(ie);
			FileHelper.d("Unable to create directory to \"" + path + "\". Error: " + errorMessage + ".");
		}
		context.QU("path", path);
		context.QU("cdate", FileHelper.d());
		context.Qn("Directory creation.", "Directory \"" + path + "\" was created on " + FileHelper.d() + ".");
		return;
	}
}
}
