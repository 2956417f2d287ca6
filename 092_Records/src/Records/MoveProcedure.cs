/*
 * Moves a file or a directory tree to a destination path. Execute resolves both paths and records
 * the source, the force flag, the context and the file service in fields. It then branches on
 * whether the source is a file. A file move may first create the destination's parent directory
 * when Force is set. A directory move walks the tree with MoveDirectory, which calls MoveFile for
 * each file, so both helpers rely on the fields Execute has set.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;

namespace Records
{
    class MoveProcedure : IQueryHandler
    {
		public string GetSchema()
		{
			string _spec = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
			return _spec;
		}

		internal string SourcePath = null;
		internal bool SourceIsFile = false;
		internal bool Force = false;
        internal ExecutionContext Context = null;
        internal IFileService FileService = null;

		public void Execute(ExecutionContext connection)
		{
            Context = connection;
            SourceIsFile = false;
            Force = BoolConverter.I(connection.ST("force"));

			string source;
			string destination;

			try
			{
				source = ProcedureHelpers.s(connection.SL(connection.ST("source")), "utf-8");
                destination = ProcedureHelpers.s(connection.SL(connection.ST("destination")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new CryptoException("file:move", ProcedureHelpers.M(ex));
			}

			// The check compares the converted path strings exactly, so differently spelled paths
			// to the same place are not caught.
			if (source.Equals(destination))
			{
				ProcedureHelpers.s("The source path must be different from the destination.");
			}

			IFileService service = (FileServiceImpl)connection.SB("file.service");
            FileService = service;

            SourcePath = source;
            try
            {
                if (service.kC(SourcePath, ""))
                {
                    if (service.kL(SourcePath, "").Equals("file"))
                    {
                        SourceIsFile = true;
                    }
                }
                else
                {
                    ProcedureHelpers.s("The source \"" + SourcePath + "\" specified in file move does not exist.");
                }
            }
            catch (IOException IOEx)
            {
                throw new CryptoException("file:move", ProcedureHelpers.M(IOEx));
            }

			// A source of any type other than file is handled as a directory.
			if (SourceIsFile)
			{
				string dest = destination;
				// The parent is the part before the last PathChecker.l(); a destination without
				// that string has no parent to check.
				int k = dest.LastIndexOf(PathChecker.l());
				if (k != -1)
				{
					dest = TextUtil.A(dest, 0, k);
				}
				try
				{
					if (k != -1 && service.kC(dest, "") == false)
					{
						if (Force)
						{
                            service.kT(dest, "f");
						}
						else
						{
							ProcedureHelpers.s("The destination directory \"" + dest + "\" does not exist.");
						}
					}
					MoveFile(SourcePath, destination);
				}
				catch (IOException IOEx)
				{
					ProcedureHelpers.M(IOEx, "Unable to move file \"" + SourcePath + "\" to \"" + destination + "\". Error: " + ProcedureHelpers.M(IOEx) + ".");
				}
			}
			else
			{
				try
				{
					if (service.kL(destination, "").Equals("file") && service.kC(destination, ""))
					{
                        ProcedureHelpers.s("The source specfied can be one or more files which cannot be moved to a single file.");
					}
					// A missing destination directory is created only when Force is set.
					if (service.kC(destination, "") == false)
					{
						if (Force)
						{
							service.kT(destination, "f");
						}
						else
						{
							ProcedureHelpers.s("The destination directory \"" + destination + "\" does not exist.");
						}
					}
					MoveDirectory(SourcePath, destination);
				}
				catch (Exception ex)
				{
					ProcedureHelpers.M(ex, "Unable to move directory \"" + SourcePath + "\" to \"" + destination + "\". Error: " + ProcedureHelpers.M(ex) + ".");
				}
			}
		}

		void MoveFile(string source, string destination)
		{
            FileService.dW(source, destination, (Force)
                               ? "f"
				               : "");
			Context.@if("source", source);
			Context.@if("destination", destination);
			Context.ij(source,
						   "File \"" + source + "\" was moved to \"" + destination
						   + "\" on " + ProcedureHelpers.M() + ".");
		}

		/// <summary>
		/// Creates destination, moves each child (recursing into subdirectories), then calls ku on
		/// the emptied source. A row is pushed for each moved file and for each moved subdirectory
		/// after its contents. The top directory passed from Execute gets no row of its own.
		/// </summary>
		void MoveDirectory(string source, string destination)
		{
            FileService.kT(destination, "f");
            FileEntry[] entries = FileService.dd(source, "*", "all");
			for (int i = 0; i < entries.Length; i++)
			{
				FileEntry entry = entries[i];
				// Each child keeps its name under the destination, e.g. child b of a moved to c
				// becomes c followed by PathChecker.l() and b.
				string _dest = destination + PathChecker.l() + entry.l;
				if (entry.i.Equals("dir"))
				{
                    MoveDirectory(entry.p, _dest);
					Context.@if("source", entry.p);
					Context.@if("destination", _dest);
					Context.ij(entry.p,
								   "Directory \"" + entry.p +
								   "\" was moved to \"" + _dest + "\" on " + ProcedureHelpers.M() + ".");
				}
				else if (entry.i.Equals("file"))
				{
					MoveFile(entry.p, _dest);
				}
			}
            FileService.ku(source, "");
        }
	} // class MoveProcedure
}
