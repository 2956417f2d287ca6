/*
 * Moves a file or a directory tree through the file service. Execute decodes the source and
 * destination inputs and stores the context, service, source path and force flag in fields. It
 * then uses FQ and FD to decide whether the source is a file. A file goes to KM after its
 * destination's parent is checked or created. A directory is rebuilt under the destination by
 * MoveDirectory, which recurses and calls FE on each source directory once its entries are
 * handled. Both helpers read the fields, so Execute must set them first.
 */
using System;
namespace App.Labels
{
	internal class MoveFileCommand : ICommandDefinition
	{
		public string Describe()
		{
			string info = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
			return info;
		}
		public void Execute(ConnectorContext context)
		{
			Context = context;
			IsFile = false;
			Force = ConversionHelpers.l(context.sr("force"));
			string source;
			string destination;
			try
			{
				source = ConnectorHelpers.T(context.sA(context.sr("source")), "utf-8");
				destination = ConnectorHelpers.T(context.sA(context.sr("destination")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new ConnectorException("file:move", ConnectorHelpers.c(ex));
			}
			if (source.Equals(destination))
			{
				ConnectorHelpers.l("The source path must be different from the destination.");
			}
			IFileService fileService = (FileSystemService)context.sz("file.service");
			FileService = fileService;
			SourcePath = source;
			try
			{
				// IsFile becomes true only when FQ accepts the source and FD reports "file". An
				// existing directory leaves it false and takes the directory branch.
				if (fileService.FQ(SourcePath, ""))
				{
					if (fileService.FD(SourcePath, "").Equals("file"))
					{
						IsFile = true;
					}
				}
				else
				{
					ConnectorHelpers.l("The source \"" + SourcePath + "\" specified in file move does not exist.");
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new ConnectorException("file:move", ConnectorHelpers.c(ex));
			}
			string[] message;
			if (IsFile)
			{
				// The text before the last separator is the destination's parent directory. If
				// there is no separator, there is no parent directory to check or create.
				string directory = destination;
				int separatorIndex = directory.LastIndexOf(PathSeparators.a());
				if (separatorIndex != -1)
				{
					directory = StringHelper.T(directory, 0, separatorIndex);
				}
				try
				{
					// With force, a missing parent is created with flag "f". Without force, the
					// missing parent is reported through l before MoveFile is reached.
					if (separatorIndex != -1 && !fileService.FQ(directory, ""))
					{
						if (Force)
						{
							fileService.Ft(directory, "f");
						}
						else
						{
							ConnectorHelpers.l("The destination directory \"" + directory + "\" does not exist.");
						}
					}
					MoveFile(SourcePath, destination);
				}
				catch (System.IO.IOException ex)
				{
					message = new string[7];
					message[0] = "Unable to move file \"";
					message[1] = SourcePath;
					message[2] = "\" to \"";
					message[3] = destination;
					message[4] = "\". Error: ";
					message[5] = ConnectorHelpers.c(ex);
					message[6] = ".";
					ConnectorHelpers.R(ex, string.Concat(message));
				}
			}
			else
			{
				// For a directory source, an existing destination that FD reports as "file" is
				// reported through l. A missing destination is created when force is set. This
				// branch hands any exception to R, not only IOException.
				try
				{
					if (fileService.FD(destination, "").Equals("file") && fileService.FQ(destination, ""))
					{
						ConnectorHelpers.l("The source specfied can be one or more files which cannot be moved to a single file.");
					}
					if (!fileService.FQ(destination, ""))
					{
						if (Force)
						{
							fileService.Ft(destination, "f");
						}
						else
						{
							ConnectorHelpers.l("The destination directory \"" + destination + "\" does not exist.");
						}
					}
					MoveDirectory(SourcePath, destination);
				}
				catch (Exception ex)
				{
					message = new string[7];
					message[0] = "Unable to move directory \"";
					message[1] = SourcePath;
					message[2] = "\" to \"";
					message[3] = destination;
					message[4] = "\". Error: ";
					message[5] = ConnectorHelpers.c(ex);
					message[6] = ".";
					ConnectorHelpers.R(ex, string.Concat(message));
				}
			}
		}
		private void MoveFile(string source, string destination)
		{
			// KM receives "f" with force and an empty flag string otherwise. The outputs and
			// message follow every file moved, so a directory move emits one set per file.
			FileService.KM(source, destination, Force ? "f" : "");
			Context.vs("source", source);
			Context.vs("destination", destination);
			string[] message = new string[7];
			message[0] = "File \"";
			message[1] = source;
			message[2] = "\" was moved to \"";
			message[3] = destination;
			message[4] = "\" on ";
			message[5] = ConnectorHelpers.c();
			message[6] = ".";
			Context.vo(source, string.Concat(message));
		}
		/// <summary>
		/// Ft with "f" runs on the destination first, even when Execute already created it. Then
		/// every entry from KY with "*" and "all" is handled. Files go through MoveFile.
		/// Directories recurse into destination + separator + name and emit their own message only
		/// after all their contents. FE on the source runs after the loop.
		/// </summary>
		private void MoveDirectory(string source, string destination)
		{
			FileService.Ft(destination, "f");
			FileEntry[] entries = FileService.KY(source, "*", "all");
			for (int index = 0; index < entries.Length; index++)
			{
				FileEntry entry = entries[index];
				string target = destination + PathSeparators.a() + entry.e;
				if (entry.Q.Equals("dir"))
				{
					MoveDirectory(entry.Y, target);
					Context.vs("source", entry.Y);
					Context.vs("destination", target);
					string[] message = new string[7];
					message[0] = "Directory \"";
					message[1] = entry.Y;
					message[2] = "\" was moved to \"";
					message[3] = target;
					message[4] = "\" on ";
					message[5] = ConnectorHelpers.c();
					message[6] = ".";
					Context.vo(entry.Y, string.Concat(message));
				}
				else if (entry.Q.Equals("file"))
				{
					MoveFile(entry.Y, target);
				}
			}
			FileService.FE(source, "");
		}
		/// <summary>
		/// Per-call state written by Execute and read by MoveFile and MoveDirectory.
		/// </summary>
		internal string SourcePath = null;
		internal bool IsFile = false;
		internal bool Force = false;
		internal ConnectorContext Context = null;
		internal IFileService FileService = null;
	}
}
