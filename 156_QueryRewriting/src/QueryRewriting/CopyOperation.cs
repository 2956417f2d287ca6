/*
 * Copies one file, or the contents of a directory, from a source to a destination through the file
 * service taken from the request context. ApplyKey resolves both paths and decides whether the
 * source is a single file, a wildcard pattern or a directory. It then prepares the destination and
 * hands off to CopyFile or CopyDirectory. The fields carry the parsed options, the context and the
 * service from ApplyKey into those helpers, so ApplyKey must run before either of them.
 * CopyDirectory calls CopyFile for matching files and calls itself for subdirectories only when
 * recurse is on.
 */
using System;
using System.IO;
using EvdeFen.Sql;
namespace QueryRewriting
{
	internal class CopyOperation : IKeyProvider2  // FilecsCopy
	{
		internal string SourcePath = null;
		/// <summary>
		/// Stays null when no mask input is given, and then CopyDirectory copies every file entry.
		/// </summary>
		internal string Mask = null;
		internal bool SourceIsFile = false;
		internal bool ForceCreate = false;
		internal bool Recurse = false;
		internal RequestContext Context = null;
		internal IFileService FileService = null;
		public string GetKeyText()
		{
			return "<rsb:info desc='Copies a file or directory to the path specified.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The name of the file to be copied.' required=true/><input name=destination desc='The name of the file after copying.' required=true/><input name=mask desc='The pattern that will be used to select the entries to be copied.' default='*'/><input name=recurse desc='Recursively copy files and directories. In this case the destination is assumed to be a directory.' values='false,true' defaul='false'/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
		}
		public void ApplyKey(RequestContext context)
		{
			this.Context = context;
			// Reset here so that only the checks below can set it. A wildcard source always leaves
			// it false and takes the directory path.
			this.SourceIsFile = false;
			this.ForceCreate = ValueParser.ParseBool(context.aa("force"));
			this.Recurse = ValueParser.ParseBool(context.aa("recurse"));
			string source;
			string destination;
			try
			{
				source = FileHelper.NormalizeEncoding(context.aM(context.aa("source")), "utf-8");
				destination = FileHelper.NormalizeEncoding(context.aM(context.aa("destination")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw ExceptionConverter.ConvertToBase(ex);
			}
			this.Mask = context.aa("mask");
			IFileService fileService = (FileServiceProvider)context.Bd("file.service");
			this.FileService = fileService;
			// String.Equals compares ordinally, so two paths that differ only in letter case or
			// separator form pass this check.
			if (source.Equals(destination))
			{
				FileHelper.ThrowError("The source path must be different from the destination.");
			}
			// A '*' or '?' makes the source a pattern. The part before the last ConfigPath.J()
			// becomes SourcePath, and fileService.aj of the whole source replaces Mask. For that
			// reason a separate mask input other than '*' is refused.
			if (source.IndexOf('*') != -1 || source.IndexOf('?') != -1)
			{
				if (this.Mask != null && !this.Mask.Equals("*"))
				{
					FileHelper.ThrowError("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
				this.SourcePath = source;
				string parent = this.SourcePath;
				int index = parent.LastIndexOf(ConfigPath.J());
				if (index != -1)
				{
					this.SourcePath = parent.Substring(0, index);
				}
				try
				{
					this.Mask = fileService.aj(source);
				}
				catch (System.IO.IOException ex)
				{
					throw ExceptionConverter.WrapWithRecord(ex, new EvdeFen.Sql.ErrorRecord("Could not get source mask"));
				}
			}
			else
			{
				this.SourcePath = source;
				try
				{
					// The source counts as a single file only when rg succeeds and rQ returns
					// "file". Any other rQ result leaves it treated as a directory.
					if (fileService.rg(this.SourcePath, ""))
					{
						if (fileService.rQ(this.SourcePath, "").Equals("file"))
						{
							this.SourceIsFile = true;
						}
					}
					else
					{
						// Thrown on purpose so the catch below reports a missing source with the
						// same "does not exist" message it uses for an I/O failure.
						throw new System.IO.IOException();
					}
				}
				catch (System.IO.IOException)
				{
					FileHelper.ThrowError("The source \"" + this.SourcePath + "\" specified in file copy does not exist.");
				}
			}
			// For a file source, the part of destination before its last ConfigPath.J() is taken
			// as the target directory. With no such mark, index stays -1 and the directory check
			// is skipped.
			if (this.SourceIsFile)
			{
				string targetDirectory = destination;
				int index = targetDirectory.LastIndexOf(ConfigPath.J());
				if (index != -1)
				{
					targetDirectory = targetDirectory.Substring(0, index);
				}
				try
				{
					if (index != -1 && !fileService.rg(targetDirectory, ""))
					{
						// With force on, the missing target directory is created with flag "f";
						// without it, the copy stops with an error before any file is touched.
						if (this.ForceCreate)
						{
							fileService.ru(targetDirectory, "f");
						}
						else
						{
							FileHelper.ThrowError("The destination directory \"" + targetDirectory + "\" does not exist.");
						}
					}
					this.CopyFile(this.SourcePath, destination);
				}
				catch (System.IO.IOException ex)
				{
					FileHelper.ThrowWrapped(ex, "Unable to copy file \"" + this.SourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.GetErrorMessage(ex) + ".");
				}
			}
			else
			{
				try
				{
					// A directory or pattern source can yield several entries, so an existing
					// destination file is refused.
					if (fileService.rQ(destination, "").Equals("file") && fileService.rg(destination, ""))
					{
						FileHelper.ThrowError("The source specfied can be one or more files which cannot be copied to a single file.");
					}
					if (!fileService.rg(destination, ""))
					{
						if (this.ForceCreate)
						{
							fileService.ru(destination, "f");
						}
						else
						{
							FileHelper.ThrowError("The destination directory \"" + destination + "\" does not exist.");
						}
					}
					this.CopyDirectory(this.SourcePath, destination);
				}
				catch (System.IO.IOException ex)
				{
					FileHelper.ThrowWrapped(ex, "Unable to copy directory \"" + this.SourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.GetErrorMessage(ex) + ".");
				}
			}
		}
		private void CopyFile(string source, string destination)
		{
			// Force also controls overwriting. An existing destination file with force off raises
			// an IOException, which ApplyKey wraps in its "Unable to copy file" message.
			if (this.FileService.rg(destination, "") && this.FileService.rQ(destination, "").Equals("file") && !this.ForceCreate)
			{
				throw new System.IO.IOException("Cannot overwrite existing file " + destination);
			}
			this.FileService.ox(source, destination, "f");
			this.Context.rw("source", source);
			this.Context.rw("destination", destination);
			this.Context.ra(source, "File \"" + source + "\" was copied to \"" + destination + "\" on " + FileHelper.GetTimestamp() + ".");
		}
		private void CopyDirectory(string source, string destination)
		{
			// Every entry is listed with '*'. The mask only filters files, so all subdirectories
			// are considered.
			DirectoryEntry[] entries = this.FileService.oe(source, "*", "all");
			for (int i = 0; i < entries.Length; i++)
			{
				DirectoryEntry entry = entries[i];
				string target = ColumnKeyUtil.KM(destination, entry.r);
				if (entry.k.Equals("dir"))
				{
					// A subdirectory is created and reported only when it is missing at the
					// target. An existing one is reused without a report.
					if (!this.FileService.rg(target, ""))
					{
						this.FileService.ru(target, "f");
						this.Context.rw("source", entry.Y);
						this.Context.rw("destination", target);
						this.Context.ra(entry.Y, "Directory \"" + entry.Y + "\" was copied to \"" + target + "\" on " + FileHelper.GetTimestamp() + ".");
					}
					// Without recurse, first-level subdirectories are created but stay empty.
					if (this.Recurse)
					{
						this.CopyDirectory(entry.Y, target);
					}
				}
				else
				{
					// Entries whose kind is neither "dir" nor "file" are skipped.
					if (entry.k.Equals("file") && (this.Mask == null || ColumnKeyUtil.KA(entry.r, this.Mask)))
					{
						this.CopyFile(entry.Y, target);
					}
				}
			}
		}
	}
}
