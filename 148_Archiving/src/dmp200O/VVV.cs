using System;
using System.IO;

using dmp200V;
using dmp200I;
using dmp200k;
using dmp200j;

namespace dmp200O
{	
	/// <summary>
	/// Lists the files and directories in the specified path.
	/// </summary>
	class VVV : Ps, kt
	{
		/// <exclude/>
		public String bx()
		{
			// This descriptor text declares the inputs and outputs; the defaults written in it are
			// not applied by bY.
			String desc = "<rsb:info desc='Lists the files and directories in the specified path.'>" +
				"<ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/>" +
				"<input name='path' desc='The path whose directories and files will be listed.'" +
				" default='.' required=true/>" +
				"<input name='mask' desc='The pattern that will be used for filtering the result entries.'" +
				" default='*'/>" +
				"<input name='recurse' desc='To list entries recursively.'" +
				" default='false' values='false,true'/>" +
				"<input name='fileordir' desc='To list only files or directories.'" +
				" default='all' values='all,files,dirs'/>" +
				"<output name='fullname' desc='The full path of the file or directory in the current entry.'/>" +
				"<output name='name' desc='The name of the file or directory in the current entry.'/>" +
				"<output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/>" +
				"<output name='ctime' desc='The time at which the file or directory in the current entry was created.'/>" +
				"<output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/>" +
				"<output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/>" +
				"<output name='extension' desc='The extension of the entry.'/>" +
				"<output name='size' desc='The size of the file in bytes.'/>" +
				"<output name='isdir' desc='Whether the entry is a file or directory.'/>" +
				"</rsb:info>";

			return desc;
		}

		/// <summary>
		/// Execute the procedure.
		/// </summary>
		/// <exclude/>
		public void bY(ILQ proc)
		{
			procedure = proc;

			IQY fileService = (IQA)procedure.fu("file.service");

			// Required input parameters:
			String sPath;
			try
			{
				sPath = VVd.v(procedure.fJ(procedure.fk("path")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new Cg("file:listDir", VVd.A(ex));
			}

			
			// Get optional input parameters:
			String fileordir = procedure.fk("fileordir");
			if (fileordir == null)
			{
				fileordir = "";		// all
			}
			if (fileordir.Equals("files"))
			{
				showDirs = false;	// show files only
			}
			else if (fileordir.Equals("dirs"))
			{
				showFiles = false;	// show dirs only
			}

			// Mask may be null here if no input was given; it is then passed on to Vi as it is.
			mask = procedure.fk("mask");

			recurse = VeY.l(procedure.fk("recurse"));		// Recurse. When false, only close level entries are listed.

			// The source path might contain a mask. In that case it has to be separated first:
			// For example, we can assume that sPath is something like:
			// /mnt/folder1/folder2/folder3/*.txt
			// or /mnt/*.txt
			// So, if we have a full path specified with a mask then
			//	we will remove that mask from it, usually the part after the
			// last separator, and then use that for the Mask input attribute.
			if (sPath.IndexOf('*') != -1 || sPath.IndexOf('?') != -1)
			{
				// Check that the Mask input attribute have been defined; this method doesn't allow to
				// define the mask in both places.
				if (mask != null && !mask.Equals("*"))
				{
					VVd.H("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
				else
				{
					String oPath = procedure.fk("path");
					// A trailing separator is dropped first so that LastIndexOf finds the
					// separator before the mask and not the last character.
					if (oPath.EndsWith(IAY.r()))
					{
						oPath = IPN.y(oPath,0,oPath.Length- 1);
					}

					// Separate Mask from Path.
					int factorLet = oPath.LastIndexOf(IAY.r());
					if (factorLet != -1)
					{
						sPath = procedure.fJ(IPN.y(oPath,0,factorLet));
						mask = IPN.c(oPath, factorLet + 1);
					}
					else
					{
						// That situation shouldn't ever happen, but
						// this is just for safety purposes.
						VVd.H("Can't find parent path and mask");
					}
				}
			}


			// Make sure that the specified path is valid:
			try
			{
				// VVd.H is only called with a message here, so whether the listing still runs
				// after it depends on VVd.H.
				if (!fileService.iS(sPath, ""))
				{
					VVd.H("The source path \"" + sPath + "\" specified does not exist.");
				}
				else
				{
					// Must be a directory:
					if (!fileService.id(sPath, "").Equals("dir"))
					{
						VVd.H("The source path \"" + sPath + "\" specified is not a valid directory.");
					}
				}

				// Now list entries in directory
				listEntries(sPath, fileService);
			}
			catch (System.IO.IOException fileE)
			{
				VVd.T(fileE,
					 "Unable to list directory \"" +
					sPath + "\". " +
					"Error: " + VVd.A(fileE) + ".");
			}
		}

		/// <exclude/>
		public void bh(IjY buffer)
		{
		}

		// Output all of the matching files and directories in the specified path, recursively if requested.
		private void listEntries(String path, IQY fs)
		{
			// Note: path does not have a mask. If one was specified, it was already
			// removed before calling this method.

			if (this.showFiles)
			{
				// Output all of the matching files in the path.
				outputEntries(fs.Vi(path, mask, "file"));
			}
			if (showDirs)
			{
				// Output all of the matching directories in the path.
				outputEntries(fs.Vi(path, mask, "dir"));
			}

			// Recursion always walks every subdirectory with "*", so the mask filters the output
			// but never which directories are searched.
			if (recurse)
			{
				// Output the entries of all of the directories under the
				// path recursively.
				IQN[] foundDirs = fs.Vi(path, "*", "dir");
				if (foundDirs != null)
				{
					for (int i = 0; i < foundDirs.Length; i++)
					{
						// Recursively add the directory contents.
						listEntries(foundDirs[i].a, fs);
					}
				}
			}
		}

		private void outputEntries(IQN[] entries)
		{
			if (entries == null)
			{
				// Finished
				return;
			}

			// Iterate and output a row per entry:
			for (int i = 0; i < entries.Length; i++)
			{
				// Rows:
				procedure.iu("name", entries[i].j);				// Name
				procedure.iu("fullname", entries[i].a);			// Path
				String exts = "";
				// The extension keeps its dot: "a.tar.gz" gives ".gz", and a name with no dot
				// gives "".
				int ind = entries[i].j.LastIndexOf('.');
				if (ind >= 0)
				{
					exts = IPN.c(entries[i].j,ind);			// extension
				}
				procedure.iu("extension", exts);
				procedure.iu("ctime", entries[i].G);				// CreateDate
				procedure.iu("atime", entries[i].S);
				procedure.iu("mtime", entries[i].L);
				procedure.iu("attributes", entries[i].i);
				procedure.iu("size", (entries[i].F.Equals("file") ? "" + entries[i].btc : "0"));	// File size. '0' for directories.
				procedure.iu("isdir", (entries[i].F.Equals("dir") ? "true" : "false"));	// File or directory?
				// The guid joins the full path and the entry's v value, for example "/mnt/a.txt-"
				// followed by that value.
				procedure.iu("rss:guid", entries[i].a + "-" + entries[i].v);
				procedure.im(entries[i].a, entries[i].j + (entries[i].F.Equals("dir")?" (directory)":" (file)"));
			}
		}

		#region properties

		private bool showFiles = true;				// Show files?				false to not list them
		private bool showDirs = true;				// Show directories?
		private bool recurse = false;			// Recursive?
		private String mask = "*";				// Search mask.
		private ILQ procedure = null;

		#endregion
	}
}
