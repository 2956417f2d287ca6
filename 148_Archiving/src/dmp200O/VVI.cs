using System;

using dmp200V;
using dmp200I;
using dmp200k;
using dmp200j;

namespace dmp200O
{
	/**
	 * Deletes a file or directory.
	 */
	class VVI : Ps
	{
		/** @exclude */
		public VVI()
		{
		}

		/** @exclude */
		public String bx()
		{
			String desc = "<rsb:info desc='Deletes a file or directory.'>" +
				"<ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/>" +
				"<input name=file desc='The name of the file or directory to be" +
				" deleted.' required=true/>" +
				"<output name=file desc='The name of the file or directory that got" +
				" deleted.'/>" +
				"</rsb:info>";

			return desc;
		}

		// Execute the procedure
		/** @exclude */
		public void bY(ILQ proc)
		{
			// The procedure is kept in a field so that the recursive helpers can add outputs
			// without passing it along.
			r = proc;
			IQY fileService = (IQA)r.fu("file.service");

			// Get required input parameters:
			String sPath;
			try
			{
				// The raw input is resolved with fJ and then passed through VVd.v with "utf-8";
				// any failure here is rethrown as a file:delete error.
				sPath = VVd.v(r.fJ(r.fk("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new Cg("file:delete", VVd.A(ex));
			}

			// Make sure that the specified path is valid:
			String realType = "";
			try
			{
				if (!fileService.iS(sPath, ""))
				{
					VVd.H("The specified file or directory \"" + sPath + "\" could" +
						" not be found.");
				}
				// realType is only compared with "file" and "dir" below, so any other value leaves
				// the path untouched and adds no output.
				realType = fileService.id(sPath, "");
			}
			catch (System.IO.IOException fileE)
			{
				throw new Cg("file:delte", VVd.A(fileE));
			}

			if (realType.Equals("file"))
			{
				// Delete the file:
				try
				{
					fileService.ib(sPath, "");

					// Add values to the proc
					r.iu("file", sPath);
					r.im("File delete.", "Deleted file \"" + sPath + "\".");
				}
				catch (System.IO.IOException)
				{
					VVd.H("The specified file \"" + sPath + "\" could not be deleted.");
				}
			}
			else if (realType.Equals("dir"))
			{
				// First delete all files in the directory recursively:
				deleteDirectoryContents(sPath);

				// Then delete the directory:
				try
				{
					fileService.ib(sPath, "");

					// Add values to the proc
					r.iu("file", sPath);
					r.im("Directory delete", "Deleted directory \"" + sPath + "\".");
				}
				catch (System.IO.IOException)
				{
					VVd.H("The specified directory \"" + sPath + "\" could not be deleted.");
				}
			}
		}

		private void deleteDirectoryContents(String sourcePath)
		{
			IQY fileService = (IQA)r.fu("file.service");

			try
			{
				// Delete files in this directory:
				deleteItems(fileService.Vi(sourcePath, "*", "file"));

				// Empty the subdirectories of this directory:
				IQN[] foundDirs = fileService.Vi(sourcePath, "*", "dir");
				for (int i = 0; i < foundDirs.Length; i++)
				{
					// Recursively delete the contents of the subdirectory.
					deleteDirectoryContents(foundDirs[i].a);
				}

				// Then delete the now empty subdirectories:
				deleteItems(fileService.Vi(sourcePath, "*", "dir"));
			}
			catch (System.IO.IOException fileE)
			{
				throw new Cg("file:delete", VVd.A(fileE));
			}
		}

		// Deletes the given files and directories and reports each of them.
		private void deleteItems(IQN[] items)
		{
			IQY fileService = (IQA)r.fu("file.service");

			for (int i = 0; i < items.Length; i++)
			{
				// isDir only changes the wording of the message; ib is called the same way for
				// files and directories.
				bool isDir = items[i].F.Equals("dir");

				// Delete:
				try
				{
					fileService.ib(items[i].a, "");
					r.iu("file", items[i].a);	// Add to Outputs.
					r.im(items[i].a, "Deleted " + (isDir ? "directory " : "file \"") + items[i].a + "\".");
				}
				catch (System.IO.IOException)
				{
					VVd.H("The specified directory \"" + items[i].a + "\" could not be deleted.");
				}
			}
		}

		internal ILQ r = null;
	}
}
