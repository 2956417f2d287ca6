using System;

using dmp200V;
using dmp200O;
using dmp200k;
using dmp200l;
using dmp200I;

namespace dmp200O
{
	/// <summary>
	/// Moves (copies and deletes) a file or directory to the path specified.
	/// </summary>
	class VVC : Ps
	{
		/// <exclude/>
		public VVC()
		{
		}

		/// <exclude/>
		public String bx()
		{
			String desc = "<rsb:info desc='Moves a file or directory to the path specified.'>" +
				"<ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/>" +
				"<input name=force desc='If force is set to true, the operation will create" +
				" missing directories.' values='true,false' def='true'/>" +
				"<input name=source desc='The source path to be moved.'" +
				" required=true/>" +
				"<input name=destination desc='The destination to be moved to.'" +
				" required=true/>" +
				"<output name=source desc='The full path of the source file.'/>" +
				"<output name=destination desc='The full path of the destination file.'/>" +
				"</rsb:info>";

			return desc;
		}

		// Execute the procedure
		/// <exclude/>
		public void bY(ILQ proc)
		{
			s = proc;

			// Option to optionally create missing directories when destination doesn't exist.
			L = false;		// We will first check if source is file or dir
			// cls holds the force flag; it governs both creating the destination parent and the
			// mode passed to Vb.
			cls = VeY.l(proc.fk("force"));

			// Get required input parameters:
			String sSource;
			String sDestination;
			try
			{
				sSource = VVd.v(proc.fJ(proc.fk("source")), "utf-8");
				sDestination = VVd.v(proc.fJ(proc.fk("destination")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new Cg("file:move", VVd.A(ex));
			}

			// Check that inputs are okay:
			if (sSource.Equals(sDestination))
			{
				VVd.H("The source path must be different from the destination.");
			}


			// Validate source attributes:
			IQY fs = (IQA)proc.fu("file.service");
			clt = fs;
			m = sSource;
			try
			{
				if (fs.iS(m, ""))
				{
					// Check whether the source is a file.
					if (fs.id(m, "").Equals("file"))
					{
						// L stays false for anything that exists but is not a file, and that case
						// is then treated as a directory.
						L = true;
					}
				}
				else
				{
					VVd.H("The source \"" + m + "\" specified in file move does not exist.");
				}
			}
			catch (System.IO.IOException fileE)
			{
				throw new Cg("file:move", VVd.A(fileE));
			}

			// If the source is a file, ensure destination parent directory exists and move the file
			if (L)
			{
				// Source is a single file; move it:
				String parentDest = sDestination;

				// Example: "/d/x.txt" gives the parent "/d". With no separator there is no
				// parent directory to check or create.
				int factorLet = parentDest.LastIndexOf(IAY.r());
				if (factorLet != -1)
				{
					parentDest = IPN.y(parentDest,0,factorLet);
				}

				// Create the destination directory if specified in inputs
				try
				{
					if (factorLet != -1 && !fs.iS(parentDest, ""))
					{
						if (cls)
						{
							fs.ii(parentDest,"f");	// Create destination directory when "force" is set.
						}
						else
						{
							VVd.H("The destination directory \"" + parentDest + "\" does not exist.");
						}
					}

					moveFile(m, sDestination);
				}
				catch (System.IO.IOException fileE)
				{
					VVd.T(fileE,
						"Unable to move file \"" +
						m + "\" to \"" + sDestination + "\". " +
						"Error: " + VVd.A(fileE) + ".");
				}
			}
			else
			{
				// Source is a directory. Move everything inside of it recursively:
				try
				{
					// id is called before iS, so a destination that does not exist is still passed
					// to id first.
					if ((fs.id(sDestination,"").Equals("file")) && fs.iS(sDestination, ""))
					{
						// Can't move a directory into a single file.
						VVd.H("The source specfied can be one or more files which cannot be moved to a single file.");
					}

					if (!fs.iS(sDestination, ""))
					{
						if (cls)
						{
							fs.ii(sDestination,"f");		// Create the directory when 'force' is specified.
						}
						else
						{
							VVd.H("The destination directory \"" + sDestination + "\" does not exist.");
						}
					}

					// Move the directory contents recursively:
					moveDirectory(m, sDestination);
				}
				catch (Exception fileE)
				{
					VVd.T(fileE,
						"Unable to move directory \"" +
						m + "\" to \"" + sDestination + "\". " +
						"Error: " + VVd.A(fileE) + ".");
				}
			}
		}

		// If source is a file
		private void moveFile(String srcPath, String destPath)
		{
			// File to file.
			clt.Vb(srcPath, destPath, cls ? "f" : "");

			s.iu("source",srcPath);
			s.iu("destination", destPath);
			s.im(srcPath, "File \"" + srcPath + "\" was moved to \"" + destPath + "\" on " + VVd.N() + ".");
		}

		// Finds and moves directories and files in the specified folder. 
		private void moveDirectory(String srcPath, String destPath)
		{

			// Source is a directory. Create the destination directory:
			clt.ii(destPath, "f");

			IQN[] allEntries = clt.Vi(srcPath, "*", "all");
			for (int i = 0; i < allEntries.Length; i++)
			{
				// The destination for each entry keeps the entry's own name under the target
				// directory.
				String dest = destPath + IAY.r() + allEntries[i].j;
				if (allEntries[i].F.Equals("dir"))
				{
					// Directory. Move the contents of this directory:
					moveDirectory(allEntries[i].a, dest);

					s.iu("source", allEntries[i].a);
					s.iu("destination", dest);
					s.im(allEntries[i].a, "Directory \"" + allEntries[i].a + "\" was moved to \"" + dest + "\" on " + VVd.N() + ".");
				}
				else if (allEntries[i].F.Equals("file"))
				{
					moveFile(allEntries[i].a, dest);
				}
			}

			// Delete the source path:
			clt.ib(srcPath, "");
		}

		internal String m = null;
		internal bool L = false;
		internal bool cls = false;
		internal ILQ s = null;
		internal IQY clt = null;
	}
}
