/*
 * Moves a file or a directory tree through the file service and writes a row with source and
 * destination for each moved item. Execute resolves both paths, rejects equal ones, and uses Wv
 * and WJ to learn whether the source exists and is a "file". A file source goes to MoveFile after
 * a check of the destination's parent directory. Any other existing source goes to MoveDirectory
 * after a check of the destination itself. The fields carry the context, service, source and force
 * flag from Execute into both helpers, so they must be set before either helper runs.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace CertificateHelpers
{
	internal class MoveOperation : ConnectorBase
	{
		internal string SourcePath = null;
		/// <summary>
		/// Reset at the start of every Execute so that a previous call's value is not reused.
		/// </summary>
		internal bool SourceIsFile = false;
		internal bool Force = false;
		internal RequestContext Context = null;
		internal IFileService FileService = null;
		public string GetDescription()
		{
			string description = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://ns.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
			return description;
		}
		public void Execute(RequestContext context)
		{
			this.Context = context;
			this.SourceIsFile = false;
			// Force governs the handling of missing directories and the "f" option that MoveFile
			// passes to Co.
			this.Force = ValueConverter.b(context.pJ("force"));
			string source;
			string destination;
			try
			{
				source = OperationHelper.D(context.pf(context.pJ("source")), "utf-8");
				destination = OperationHelper.D(context.pf(context.pJ("destination")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new MarketoException2("file:move", OperationHelper.e(ex));
			}
			// The comparison runs after context.pf and OperationHelper.D have been applied to both
			// inputs.
			if (source.Equals(destination))
			{
				OperationHelper.G("The source path must be different from the destination.");
			}
			IFileService fileServices = (FileService)context.pl("file.service");
			this.FileService = fileServices;
			this.SourcePath = source;
			try
			{
				if (fileServices.Wv(this.SourcePath, ""))
				{
					// Any existing source whose WJ kind is not "file" takes the directory branch
					// below.
					if (fileServices.WJ(this.SourcePath, "").Equals("file"))
					{
						this.SourceIsFile = true;
					}
				}
				else
				{
					OperationHelper.G("The source \"" + this.SourcePath + "\" specified in file move does not exist.");
				}
			}
			catch (IOException ex)
			{
				throw new MarketoException2("file:move", OperationHelper.e(ex));
			}
			// For a file move, the destination's parent directory is the text before the last
			// separator. A destination with no separator has no parent directory to check or create.
			if (this.SourceIsFile)
			{
				string destinationDirectory = destination;
				int separatorIndex = destinationDirectory.LastIndexOf(PathHelper.u());
				if (separatorIndex != -1)
				{
					destinationDirectory = StringHelper.w(destinationDirectory, 0, separatorIndex);
				}
				try
				{
					if (separatorIndex != -1 && !fileServices.Wv(destinationDirectory, ""))
					{
						if (this.Force)
						{
							fileServices.Wg(destinationDirectory, "f");
						}
						else
						{
							OperationHelper.G("The destination directory \"" + destinationDirectory + "\" does not exist.");
						}
					}
					this.MoveFile(this.SourcePath, destination);
				}
				catch (IOException ex)
				{
					OperationHelper.b(ex, string.Concat(new string[]
					{
						"Unable to move file \"",
						this.SourcePath,
						"\" to \"",
						destination,
						"\". Error: ",
						OperationHelper.e(ex),
						"."
					}));
				}
			}
			else
			{
				try
				{
					// A destination that exists and whose WJ kind is "file" is refused for a
					// directory move.
					if (fileServices.WJ(destination, "").Equals("file") && fileServices.Wv(destination, ""))
					{
						OperationHelper.G("The source specfied can be one or more files which cannot be moved to a single file.");
					}
					// A missing destination goes to Wg with "f" only when Force is true; otherwise
					// OperationHelper.G reports it.
					if (!fileServices.Wv(destination, ""))
					{
						if (this.Force)
						{
							fileServices.Wg(destination, "f");
						}
						else
						{
							OperationHelper.G("The destination directory \"" + destination + "\" does not exist.");
						}
					}
					this.MoveDirectory(this.SourcePath, destination);
				}
				catch (Exception ex)
				{
					OperationHelper.b(ex, string.Concat(new string[]
					{
						"Unable to move directory \"",
						this.SourcePath,
						"\" to \"",
						destination,
						"\". Error: ",
						OperationHelper.e(ex),
						"."
					}));
				}
			}
		}
		private void MoveFile(string source, string destination)
		{
			this.FileService.Co(source, destination, this.Force ? "f" : "");
			this.Context.Sm("source", source);
			this.Context.Sm("destination", destination);
			this.Context.So(source, string.Concat(new string[]
			{
				"File \"",
				source,
				"\" was moved to \"",
				destination,
				"\" on ",
				OperationHelper.F(),
				"."
			}));
		}
		private void MoveDirectory(string source, string destination)
		{
			// Wg is called with "f" at every level of the tree, whatever the Force flag.
			this.FileService.Wg(destination, "f");
			FileEntry[] entries = this.FileService.Ci(source, "*", "all");
			for (int i = 0; i < entries.Length; i++)
			{
				FileEntry entry = entries[i];
				string target = destination + PathHelper.u() + entry.U;
				if (entry.N.Equals("dir"))
				{
					// Subdirectories are handled depth first: their contents are moved and
					// reported before their own row is written.
					this.MoveDirectory(entry.B, target);
					this.Context.Sm("source", entry.B);
					this.Context.Sm("destination", target);
					this.Context.So(entry.B, string.Concat(new string[]
					{
						"Directory \"",
						entry.B,
						"\" was moved to \"",
						target,
						"\" on ",
						OperationHelper.F(),
						"."
					}));
				}
				else
				{
					// Entries whose N is neither "dir" nor "file" are skipped.
					if (entry.N.Equals("file"))
					{
						this.MoveFile(entry.B, target);
					}
				}
			}
			// WU on the source runs only after every entry has been handled. The top-level
			// directory passed in from Execute gets no row of its own.
			this.FileService.WU(source, "");
		}
	}
}
