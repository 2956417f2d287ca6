/*
 * Moves a file or a directory tree from source to destination. Execute decodes both paths, refuses
 * identical ones, and records the file service, source path and force flag in fields that the
 * private helpers share. A file source goes to Move after its destination's parent is checked or,
 * with force, created. A directory source goes to MoveDirectory, which creates the destination,
 * moves each child file with Move, recurses into each child directory and finally calls Rename on
 * the emptied source. Each moved entry is reported through the context.
 */
using System;
using System.IO;

namespace QueryEngine
{
	///<summary>Moves a file or directory to the path specified.</summary>
    internal class MoveFile : IValueReader
	{
		public string GetDescription()
		{

			string method = 	"<rsb:info desc='Moves a file or directory to the path specified.'>" + 
								"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
								"<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
								"<input name=source desc='The source path to be moved.' required=true/>" +
								"<input name=destination desc='The destination to be moved to.' required=true/>" +
								"<output name=source desc='The full path of the source file.'/>" +
								"<output name=destination desc='The full path of the destination file.'/>" +
							"</rsb:info>";

			return method;
		}

		/// <summary>
		/// Per-call state set by Execute and read by Move and MoveDirectory. sourceIsFile is reset
		/// at the start of each call.
		/// </summary>
		internal String sourcePath = null;
		internal bool sourceIsFile = false;
		internal bool force = false;

		internal IHostContext context = null;

		internal IRemoteFileSystem fileService = null;

		public void Execute(IHostContext settings)
		{
			context = settings;
			sourceIsFile = false;
			force = ValueParser.ParseBool(settings.GetText("force"));


			string src, dest;
			try
			{
				src = OperationHelpers.ByteArrayToString(settings.GetRaw(settings.GetText("source")), "utf-8");
				dest = OperationHelpers.ByteArrayToString(settings.GetRaw(settings.GetText("destination")), "utf-8");
			}
			catch (Exception e)
			{
				throw new MetadataException("file:move", OperationHelpers.ExceptionMessage(e));
			}

			IRemoteFileSystem fileService;
			// The decoded strings are compared exactly, so the same location written in two
			// different ways is not caught here.
			if (src.Equals(dest)) OperationHelpers.Error("The source path must be different from the destination.");

			fileService = (FileServiceProvider)settings.GetObject("file.service");
			
			this.fileService = fileService;
			this.sourcePath = src;

			try
			{
				if (fileService.Exists(this.sourcePath, ""))
				{
					// A source that exists but is not reported as "file" is handled as a
					// directory.
					if (fileService.GetLink(this.sourcePath, "").Equals("file"))
					{
						sourceIsFile = true;
					}
				}
				else
				{
					OperationHelpers.Error("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
				}
			}
			catch (IOException e)
			{
				throw new MetadataException("file:move", OperationHelpers.ExceptionMessage(e));
			}

			if (sourceIsFile)
			{

				// The destination's parent is everything before the last separator; for
				// dir/sub/a.txt it is dir/sub. A destination without a separator has no parent to
				// check.
				string destDir = dest;
				int lastSep = destDir.LastIndexOf(LocationResolver.DirectorySeparator());
				if (lastSep != -1)
				{
					destDir = StringUtil2.Substring(destDir, 0, lastSep);
				}

				try
				{
					if (lastSep != -1 && !fileService.Exists(destDir, ""))
					{
						if (force)
						{
							// With force, the missing parent is created with mode "f" before the
							// file is moved.
							fileService.Move(destDir, "f");
						}
						else
						{
							OperationHelpers.Error("The destination directory \"" + destDir + "\" does not exist.");
						}
					}

					Move(this.sourcePath, dest);
				}
				catch (IOException e)
				{
					OperationHelpers.Error(e, "Unable to move file \"" + this.sourcePath + "\" to \"" + dest + "\". Error: " + OperationHelpers.ExceptionMessage(e) + ".");
				}
			} 
			else {
				try
				{
					// A directory source cannot be moved onto an existing file.
					if (fileService.GetLink(dest, "").Equals("file") && fileService.Exists(dest, "")) 
						OperationHelpers.Error("The source specfied can be one or more files which cannot be moved to a single file.");

					if (!fileService.Exists(dest, ""))
					{
						if (force)
						{
							// This is the same Move call with "f" that MakeDirectory uses to
							// create a directory.
							fileService.Move(dest, "f");
						}
						else
						{
							OperationHelpers.Error("The destination directory \"" + dest + "\" does not exist.");
						}
					}
					MoveDirectory(this.sourcePath, dest);
				}
				catch (Exception e)
				{
					OperationHelpers.Error(e, "Unable to move directory \"" + this.sourcePath + "\" to \"" + dest + "\". Error: " + OperationHelpers.ExceptionMessage(e) + ".");
				}
			}
		}



		private void Move(String src, String dest)
		{
			// Upload receives the force flag as "f" or an empty mode. The source and destination
			// are then recorded as the current output.
			fileService.Upload(src, dest, (force ? "f" : ""));
			context.SetText("source", src);
			context.SetText("destination", dest);
			context.AddText(src, "File \"" + src + "\" was moved to \"" + dest + "\" on " + OperationHelpers.GetNowTimestampString() + ".");
		}

		private void MoveDirectory(String src, String dest)
		{
			// The destination directory is created at every level, even where Execute has just
			// created it.
			fileService.Move(dest, "f");
			FileEntry[] files = fileService.ListFiles(src, "*", "all");

			for (int fi = 0; fi < files.Length; fi++)
			{
				FileEntry file = files[fi];
				// Each child keeps its own name under the destination; for src/a.txt and the
				// destination out, the target is out/a.txt with the platform separator.
				String curDest = dest + LocationResolver.DirectorySeparator() + file.name;
				if (file.type.Equals("dir"))
				{
					// A subdirectory is moved completely before its own record is emitted, so its
					// contents appear in the output first.
					MoveDirectory(file.path, curDest);
					context.SetText("source", file.path);
					context.SetText("destination", curDest);
					context.AddText(file.path, "Directory \"" + file.path + "\" was moved to \"" + curDest + "\" on " + OperationHelpers.GetNowTimestampString() + ".");
				}
				else if (file.type.Equals("file"))
				{
					Move(file.path, curDest);
				}
			}

			// This runs after all children have been moved, so the source directory is empty when
			// Rename is called.
			fileService.Rename(src, "");
		}
	}
}
