/*
 * Moves a file or a directory tree from source to destination. Execute resolves both paths and
 * stores the source, force setting, request and file service in fields that the private helpers
 * read. When the file service's gv reports "file", the destination's parent may be created and the
 * source goes to MoveSingleFile. Otherwise the destination itself may be created and MoveDirectory
 * walks the tree recursively, handling each child and then calling gM on the emptied source.
 */
using System;
using System.IO;

namespace FileOps
{
/**
 * Move operation.
 */
 
 
internal class MoveFile : ServiceOperation
{
	/* This method returns the configuration information required for the operation. */
	public string GetDescription()
	{
		return INFO;
	}
	
	private const String INFO = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
	/// <summary>
	/// These fields carry state from Execute into MoveSingleFile and MoveDirectory, so the helpers
	/// only work after Execute has set them for the current request.
	/// </summary>
	internal String SourcePath = null;
	internal bool IsDirectory = false;
	internal bool Force = false;
	internal RequestContext Request = null;
	internal IFileService FileService = null;
	public void Execute(RequestContext context)
	{
		Request = context;
		// IsDirectory is reset on every call because the instance fields outlive a single Execute.
		IsDirectory = false;
		Force = BoolParser.a(context.np("force"));
		string source, destination;
		try {
			source = FileHelper.l(context.ni(context.np("source")), "utf-8");
			destination = FileHelper.l(context.ni(context.np("destination")), "utf-8");
		}
		catch (Exception e)
		{
		throw new OperationException("file:move", FileHelper.e(e));
		}
		// Equal resolved paths reach FileHelper.d with a message before any file service call is
		// made.
		if (source.Equals(destination))
		{
			FileHelper.d("The source path must be different from the destination.");
		}
		IFileService fileService = (FileServiceImpl)context.nW("file.service");
		this.FileService = fileService;
		this.SourcePath = source;
		try
		{
			if (fileService.gr(this.SourcePath, ""))
			{
				// IsDirectory is set only when gv reports "file", and that branch passes the
				// source to MoveSingleFile; any other reported type goes to MoveDirectory.
				if (fileService.gv(this.SourcePath, "").Equals("file"))
				{
					IsDirectory = true;
				}
			}
			else
			{
				FileHelper.d("The source \"" + this.SourcePath + "\" specified in file move does not exist.");
			}
		}
		catch (IOException ioe)
		{
			throw new OperationException("file:move", FileHelper.e(ioe));
		}
		if (IsDirectory)
		{
			// The parent is everything before the last PathUtil.x separator; with "/",
			// "out/sub/a.txt" gives "out/sub". When there is no separator, index is -1 and the
			// parent check is skipped.
			string parentDir = destination;
			int index = parentDir.LastIndexOf(PathUtil.x());
			if (index != -1)
			{
				parentDir = StringOps.K(parentDir, 0, index);
			}
			try
			{
				if (index != -1 && !fileService.gr(parentDir, ""))
				{
					if (Force)
					{
						fileService.gA(parentDir, "f");
					}
					else
					{
						FileHelper.d("The destination directory \"" + parentDir + "\" does not exist.");
					}
				}
				MoveSingleFile(this.SourcePath, destination);
			}
			catch (IOException e)
			{
				FileHelper.y(e, "Unable to move file \"" + this.SourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.e(e) + ".");
			}
		}
		else
		{
			try
			{
				// A destination that exists and is reported as "file" is rejected, because this
				// branch moves a tree into a directory.
				if (fileService.gv(destination, "").Equals("file") && fileService.gr(destination, ""))
				{
					FileHelper.d("The source specfied can be one or more files which cannot be moved to a single file.");
				}
				if (!fileService.gr(destination, ""))
				{
					if (Force)
					{
						fileService.gA(destination, "f");
					}
					else
					{
						FileHelper.d("The destination directory \"" + destination + "\" does not exist.");
					}
				}
				MoveDirectory(this.SourcePath, destination);
			}
			catch (Exception e)
			{
				FileHelper.y(e, "Unable to move directory \"" + this.SourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.e(e) + ".");
			}
		}
	}
	
	private void MoveSingleFile(String source, String destination)
	{
		FileService.JY(source, destination, Force?"f":"");
		Request.QU("source", source);
		Request.QU("destination", destination);
		Request.Qn(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + FileHelper.d() + ".");
	}
	
	private void MoveDirectory(String source, String destination)
	{
		// gA with "f" runs for the top-level destination, which Execute may already have created,
		// and again on every nested call for each child directory.
		FileService.gA(destination, "f");
		FileEntry[] children = FileService.JT(source, "*", "all");
		for (int x = 0; x < children.Length; x++)
		{
			FileEntry child = children[x];
			String newLocation = destination + PathUtil.x() + child.y;
			// Children whose s is neither "dir" nor "file" are skipped.
			if (child.s.Equals("dir"))
			{
				// Recursion moves a subtree first, so a directory's output and log entry come only
				// after those of its contents.
				MoveDirectory(child.M, newLocation);
				Request.QU("source", child.M);
				Request.QU("destination", newLocation);
				Request.Qn(child.M, "Directory \"" + child.M + "\" was moved to \"" + newLocation + "\" on " + FileHelper.d() + ".");
			}
			else if (child.s.Equals("file"))
			{
				MoveSingleFile(child.M, newLocation);
			}
		}
		// gM on the source runs only after every child was handled; an exception from any child
		// stops the loop before this call.
		FileService.gM(source, "");
	}
}
}
