/*
 * Lists the files and directories under a path through the file service and pushes one output row
 * per entry. Run resolves the path and reads fileordir, mask and recurse into fields. If the path
 * holds a wildcard, Run moves it into the mask, then checks the directory and calls Process.
 * Process writes files, then directories, through WriteEntries, and then recurses into
 * subdirectories. The fields are set by Run and read by the helpers, so Run must come first.
 * blFiles and blDirs are only ever cleared, so a reused instance keeps any filter from an earlier
 * call.
 */
using System;

using System.IO;

namespace OfxRequests
{
	/// <summary>
	/// ListDir.
	/// </summary>
	class ListDirectoryOperation : IProcedure, IOperation
	{
		/// <summary>
		/// Kept from Run so WriteEntries can push rows without taking the context as a parameter.
		/// </summary>
		private ProcedureContext context;

		/// <summary>
		/// Root tag of ListFilesAndDirs.
		/// </summary>
		/// <returns>The info.</returns>
		public virtual string DescribeXml()
		{
			// The output names listed here match the keys WriteEntries writes with context.hi.
			string s = "<rsb:info desc='Lists the files and directories in the specified path.'>" +
					   "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" +
					   "<input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/>" +
					   "<input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/>" +
					   "<input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/>" +
					   "<input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/>" +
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

			return s;
		}

		/// <summary>
		/// Both flags true means everything is listed. "files" clears blDirs and "dirs" clears
		/// blFiles.
		/// </summary>
		bool blFiles = true;
		bool blDirs = true;
		bool blRecurse = false;
		string strMask = "*";

		/// <summary>
		/// For ListFilesAndDirs.
		/// </summary>
		public virtual void Run(ProcedureContext procedureContext)
		{
			context = procedureContext;

			IFileService fileServ = (FileServiceClient)procedureContext.JD("file.service");

			string strDir;

			try
			{
				// Any failure while resolving or decoding the path is rethrown as OfxException
				// tagged "file:listDir".
				strDir = OperationHelper.H(context.Jb(context.JK("path")), "utf-8");
			}
			catch (Exception e)
			{
				throw new OfxException("file:listDir", OperationHelper.j(e));
			}

			// A missing value becomes "" so Equals cannot throw. Any value other than files or
			// dirs, including "all", lists both kinds.
			string strFileOrDir = context.JK("fileordir");
			if (strFileOrDir == null)
			{
				strFileOrDir = "";
			}

			if (strFileOrDir.Equals("files"))
			{
				blDirs = false;
			}
			else if (strFileOrDir.Equals("dirs"))
			{
				blFiles = false;
			}

			// The mask may be null here. It is null-checked only in the wildcard branch below.
			strMask = context.JK("mask");

			// recursive?
			blRecurse = NumberUtil.R(procedureContext.JK("recurse"));


			if ((strDir.IndexOf('*') != -1) || (strDir.IndexOf('?') != -1))
			{
				if ((strMask == null) || (strMask.Equals("*")))
				{
					// use strDir as mask
					string path = context.JK("path");
					// A trailing separator is dropped first so that LastIndexOf finds the
					// separator before the final segment.
					if (path.EndsWith(PathUtility.T()))
					{
						path = path.Substring(0, path.Length - 1);
					}
					int i = path.LastIndexOf(PathUtility.T());
					if (i != -1)
					{
						strDir = context.Jb(path.Substring(0, i));
						strMask = path.Substring(i + 1);
					}
					else
					{
						OperationHelper.c("Can't find parent path and mask");
					}
				}
				else
				{
					// A mask other than "*" cannot be combined with a wildcard in the path.
					OperationHelper.c("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
			}

			try
			{
				// verify is a valid dir
				if (!fileServ.pG(strDir, ""))
				{
					OperationHelper.c("The source path \"" + strDir + "\" specified does not exist.");
				}
				else if (!fileServ.pE(strDir, "").Equals("dir"))
				{
					OperationHelper.c("The source path \"" + strDir + "\" specified is not a valid directory.");
				}

				// Only IOException is caught and reported through OperationHelper.M. Other
				// exceptions pass through.
				Process(strDir, fileServ);
			}
			catch (IOException e)
			{
				OperationHelper.M(e, "Unable to list directory \"" + strDir + "\". Error: " + OperationHelper.j(e) + ".");
			}
		}

		/// <summary>
		/// Left empty because WriteEntries pushes rows straight through the context.
		/// </summary>
		public virtual void OnRow(ParameterMap row)
		{
		}

		/// <summary>
		/// A recursive dir listing function.
		/// </summary>
		/// <param name="path">The path at which to list.</param>
		private void Process(string path, IFileService fileServ)
		{
			// For each directory, its files come first, then its subdirectories, and only then the
			// recursion into each subdirectory.
			FileEntry[] arEntries;

			if (blFiles)
			{
				WriteEntries(fileServ.rx(path, strMask, "file"));
			}

			if (blDirs)
			{
				WriteEntries(fileServ.rx(path, strMask, "dir"));
			}

			// recursive?
			if (blRecurse)
			{
				// Subdirectories are found with "*" whatever strMask is. The mask filters what is
				// written, not which directories are entered.
				arEntries = fileServ.rx(path, "*", "dir");
				if (arEntries != null)
				{
					int c;
					for (c = 0; c < arEntries.Length; c++)
					{
						Process(arEntries[c].P, fileServ);
					}
				}
			}
		}

		/// <summary>
		/// Write entries to the out stream.
		/// </summary>
		private void WriteEntries(FileEntry[] arEntries)
		{
			int c;

			// A null array produces no rows.
			if (arEntries == null)
			{
				return;
			}

			for (c = 0; c < arEntries.Length; c++)
			{
				context.hi("name", arEntries[c].B);
				context.hi("fullname", arEntries[c].P);

				string ext = "";
				// The extension includes the dot and is taken from the last dot. "a.tar.gz" gives
				// ".gz", "readme" gives "", and ".profile" gives ".profile".
				int i = arEntries[c].B.LastIndexOf('.');
				if (i >= 0)
				{
					ext = arEntries[c].B.Substring(i);
				}
				context.hi("extension", ext);
				context.hi("ctime", arEntries[c].r);
				context.hi("atime", arEntries[c].j);
				context.hi("mtime", arEntries[c].F);
				context.hi("attributes", arEntries[c].k);
				// Only entries whose s is "file" report G as their size. Every other kind reports
				// "0".
				context.hi("size", arEntries[c].s.Equals("file") ? arEntries[c].G.ToString() : "0");
				context.hi("isdir", arEntries[c].s.Equals("dir") ? "true" : "false");
				context.hi("rss:guid", arEntries[c].P + "-" + arEntries[c].m);
				// Called once per entry after all its fields are set. Any kind other than "dir" is
				// labelled " (file)".
				context.ht(arEntries[c].P, arEntries[c].B + (arEntries[c].s.Equals("dir") ? " (directory)" : " (file)"));
			}
		}
	}
}
