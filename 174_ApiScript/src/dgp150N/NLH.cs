/*
 * Moves a file or a directory tree to a destination and reports each moved item. Yb validates both
 * paths and decides whether the source is a file. It creates a missing destination directory when
 * force is set, and then hands off to MoveFile or MoveDirectory. MoveDirectory recreates the tree
 * under the destination, moves files one by one through MoveFile, and calls aV on each source
 * directory once its entries are moved. The fields carry the context, the file service, force and
 * the source between Yb and these helpers, so Yb must set them before either helper runs.
 */
using System;
using System.IO;
using dgp129N;
using dgp134N;
using dgp140N;

namespace dgp150N
{
	internal class NLH : dgp129N.CW
	{
		public string cq()
		{
			string text = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
			return text;
		}

		public void Yb(dgp134N.NaF context)
		{
			this.context = context;
			// isFile is reset at the start of each call so a value from an earlier run cannot
			// carry over.
			this.isFile = false;
			this.force = dgp129N.NPF.C(context.gK("force"));
			string source;
			string destination;
			try
			{
				source = dgp129N.NLW.J(context.gf(context.gK("source")), "utf-8");
				destination = dgp129N.NLW.J(context.gf(context.gK("destination")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new dgp129N.NaQ("file:move", dgp129N.NLW.F(ex));
			}
			// Equal source and destination strings are rejected, compared after both have been
			// resolved and decoded.
			bool flag = source.Equals(destination);
			if (flag)
			{
				dgp129N.NLW.C("The source path must be different from the destination.");
			}
			dgp129N.NrH service = (dgp129N.NrL)context.gT("file.service");
			this.fileService = service;
			this.sourcePath = source;
			try
			{
				// Only a source that exists and that ab reports as file sets isFile. Any other
				// existing type takes the directory branch.
				flag = service.aE(this.sourcePath, "");
				if (flag)
				{
					flag = service.ab(this.sourcePath, "").Equals("file");
					if (flag)
					{
						this.isFile = true;
					}
				}
				else
				{
					dgp129N.NLW.C("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
				}
			}
			catch (IOException ex2)
			{
				throw new dgp129N.NaQ("file:move", dgp129N.NLW.F(ex2));
			}
			flag = this.isFile;
			if (flag)
			{
				string directory = destination;
				// The destination's parent is everything before its last separator. A destination
				// with no separator skips the parent check entirely.
				int num = directory.LastIndexOf(NYE.U());
				flag = (num != -1);
				if (flag)
				{
					directory = dgp129N.NEm.J(directory, 0, num);
				}
				try
				{
					flag = num != -1 && !service.aE(directory, "");
					if (flag)
					{
						flag = this.force;
						if (flag)
						{
							// With force set, a missing parent is created with the f flag. Without
							// force, the move stops with an error.
							service.au(directory, "f");
						}
						else
						{
							dgp129N.NLW.C("The destination directory \"" + directory + "\" does not exist.");
						}
					}
					this.MoveFile(this.sourcePath, destination);
				}
				catch (IOException ex3)
				{
					dgp129N.NLW.m(ex3, "Unable to move file \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + dgp129N.NLW.F(ex3) + ".");
				}
			}
			else
			{
				try
				{
					// An existing file cannot receive a directory's contents, so that destination
					// is refused.
					flag = (service.ab(destination, "").Equals("file") && service.aE(destination, ""));
					if (flag)
					{
						dgp129N.NLW.C("The source specfied can be one or more files which cannot be moved to a single file.");
					}
					flag = !service.aE(destination, "");
					if (flag)
					{
						flag = this.force;
						if (flag)
						{
							service.au(destination, "f");
						}
						else
						{
							dgp129N.NLW.C("The destination directory \"" + destination + "\" does not exist.");
						}
					}
					// This branch catches every exception, while the file branch catches only
					// IOException. Both report through NLW.m with the paths.
					this.MoveDirectory(this.sourcePath, destination);
				}
				catch (Exception ex4)
				{
					dgp129N.NLW.m(ex4, "Unable to move directory \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + dgp129N.NLW.F(ex4) + ".");
				}
			}
		}

		/// <summary>
		/// Moves one file, passing f to z when force is set, and then pushes source and destination
		/// with one record.
		/// </summary>
		private void MoveFile(string source, string destination)
		{
			this.fileService.z(source, destination, this.force ? "f" : "");
			this.context.cP("source", source);
			this.context.cP("destination", destination);
			dgp134N.NaF naF = this.context;
			string title = source;
			string[] array = new string[7];
			array[0] = "File \"";
			array[1] = source;
			array[2] = "\" was moved to \"";
			array[3] = destination;
			array[4] = "\" on ";
			array[5] = dgp129N.NLW.N();
			array[6] = ".";
			naF.cn(title, string.Concat(array));
		}

		/// <summary>
		/// The destination is always created with f first. The source is listed with the all type,
		/// so files and subdirectories come in one array.
		/// </summary>
		private void MoveDirectory(string source, string destination)
		{
			this.fileService.au(destination, "f");
			dgp129N.NrY[] array = this.fileService.wo(source, "*", "all");
			for (int i = 0; i < array.Length; i++)
			{
				dgp129N.NrY entry = array[i];
				string text = destination + NYE.U() + entry.x;
				bool flag = entry.B.Equals("dir");
				if (flag)
				{
					// A subdirectory's record is emitted only after its whole subtree has been
					// moved, so nested items are reported before their parent directory.
					this.MoveDirectory(entry.y, text);
					this.context.cP("source", entry.y);
					this.context.cP("destination", text);
					dgp134N.NaF naF = this.context;
					string title = entry.y;
					string[] array2 = new string[7];
					array2[0] = "Directory \"";
					array2[1] = entry.y;
					array2[2] = "\" was moved to \"";
					array2[3] = text;
					array2[4] = "\" on ";
					array2[5] = dgp129N.NLW.N();
					array2[6] = ".";
					naF.cn(title, string.Concat(array2));
				}
				else
				{
					// Entries whose type is neither dir nor file are skipped and not moved.
					flag = entry.B.Equals("file");
					if (flag)
					{
						this.MoveFile(entry.y, text);
					}
				}
			}
			// aV runs on the source only after every listed entry has been handled.
			this.fileService.aV(source, "");
		}

		internal string sourcePath = null;

		internal bool isFile = false;

		internal bool force = false;

		internal dgp134N.NaF context = null;

		internal dgp129N.NrH fileService = null;
	}
}
