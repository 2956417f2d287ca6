/*
 * Moves a file or a directory tree from the source input to the destination input, using the file
 * service taken from the operation context. Execute reads and checks both paths, stores the
 * context, service, source and force flag in instance fields, then takes either the file branch or
 * the directory branch. The helpers mve and mvdir2 read those fields, so they work only after
 * Execute has set them, and each Execute call overwrites them. Each moved file and each moved
 * subdirectory pushes its own source and destination output.
 */
using System;
using System.IO;
namespace App.Web
{
	internal class MoveOperation : IOperation
	{
		internal string sourcePath = null;
		internal bool sourceIsFile = false;
		internal bool forceCreate = false;
		internal IOperationContext context = null;
		internal IFileSystem fileService = null;
		/// <summary>
		/// Api description</summary>
		public string GetDescription()
		{
			string description = @"<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
			return description;
		}
		
		/// <summary>
		/// file:move
		/// <b>file:move</b> will move a file or directory to another location.
		/// </summary>
		public void Execute(IOperationContext operationContext) 
		{
			context = operationContext;
			sourceIsFile = false;
			forceCreate = BooleanParser.y(operationContext.LR("force"));
			string source;
			string destinationPath;
			try
			{
				source = OperationHelpers.o(operationContext.LO(operationContext.LR("source")), "utf-8");
				destinationPath = OperationHelpers.o(operationContext.LO(operationContext.LR("destination")), "utf-8");
			}
			catch(System.Exception e)
			{
				throw new ConnectorException("file:move", OperationHelpers.W(e));
			}
			// The two paths are compared with exact string equality.
			bool check = !source.Equals(destinationPath);
			if(!check)
			{
				OperationHelpers.b("The source path must be different from the destination.");
			}
			IFileSystem sys = (FileService)operationContext.Ls("file.service");
			fileService = sys;
			sourcePath = source;
			try
			{
				// sourceIsFile becomes true only when wY holds for the source and wG returns
				// exactly "file"; any other kind goes to the directory branch.
				check = sys.wY(sourcePath, "");
				if(check)
				{
					check = !sys.wG(sourcePath, "").Equals("file");
					if(!check)
					{
						sourceIsFile = true;
					}
				}
				else
				{
					OperationHelpers.b("The source \"" + sourcePath + "\" specified in file move does not exist.");
				}
			}
			catch(System.IO.IOException ioe)
			{
				throw new ConnectorException("file:move", OperationHelpers.W(ioe));
			}
			check = sourceIsFile;
			if(check)
			{
				
				string dirpath = destinationPath;
				// i is the position of the last PathUtil.S() separator, or -1 when the destination
				// has none, in which case dirpath stays the whole destination.
				int i = dirpath.LastIndexOf(PathUtil.S());
				check = (i != -1);
				if(check)
				{
					dirpath = StringHelper.m(dirpath, 0, i);
				}
				
				try
				{
					// A destination without a separator skips the parent test; otherwise a parent
					// for which wY fails is passed to wX with "f" only when force was set.
					check = i == -1 || sys.wY(dirpath, "");
					if(!check)
					{
						check = forceCreate;
						if(check)
						{
							sys.wX(dirpath, "f");
						} 
						else
						{
							OperationHelpers.b("The destination directory \"" + dirpath + "\" does not exist.");
						}
					}
					// Runs after the parent handling, so with force the parent has already gone
					// through wX.
					mve(sourcePath, destinationPath);
				}
				catch(System.IO.IOException ioe)
				{
					OperationHelpers.J(ioe, "Unable to move file \"" + sourcePath + "\" to \"" + destinationPath + "\". Error: " + OperationHelpers.W(ioe) + ".");
				}
			}
			else
			{
				try
				{
					// A directory source is refused when the destination reports "file" from wG
					// and also passes wY.
					check = sys.wG(destinationPath, "").Equals("file") && sys.wY(destinationPath, "");
					if(check)
					{
						OperationHelpers.b("The source specfied can be one or more files which cannot be moved to a single file.");
					}
					// A missing destination directory goes to wX with "f" only when force is set;
					// otherwise an error message is raised.
					check = sys.wY(destinationPath, "");
					if(!check)
					{
						check = forceCreate;
						if(check)
						{
							sys.wX(destinationPath, "f");
						} 
						else
						{
							OperationHelpers.b("The destination directory \"" + destinationPath + "\" does not exist.");
						}
					}
					mvdir2(sourcePath, destinationPath);
				}
				catch(System.Exception e)
				{
					OperationHelpers.J(e, "Unable to move directory \"" + sourcePath + "\" to \"" + destinationPath + "\". Error: " + OperationHelpers.W(e) + ".");
				}
			}
		}
		
		/// <summary>
		/// Method to move a file from one location to another.
		/// </summary>
		/// <param name="String"/> source The source file name.
		/// <param name="String"/> destination The destination file name.
		private void mve(string source, string destination)
		{
			
			// Passes "f" only when the force input was true; the output rows use the paths exactly
			// as given.
			fileService.Fq(source, destination, (forceCreate ? "f" : ""));
			context.Uc("source", source);
			context.Uc("destination", destination);
			context.UL(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + OperationHelpers.J() + ".");
		}
		
		/// <summary>
		/// Method to move a directory from one location to another.
		/// </summary>
		/// <param name="String"/> source The source directory name.
		/// <param name="String"/> destination The destination directory name.
		private void mvdir2(string source, string destination)
		{
			
			// The destination goes through wX with "f" at every level of recursion, whatever the
			// force input says.
			fileService.wX(destination, "f");
			// Entries whose R equals "dir" recurse and entries whose R equals "file" go to mve;
			// entries with any other R value are skipped. Each entry's Q is appended to the
			// destination after a separator.
			FileEntry[] fileItems = fileService.FB(source, "*", "all");
			int i = 0;
			while(i < fileItems.Length)
			{
				FileEntry item = fileItems[i];
				string dest = destination + PathUtil.S() + item.Q;
				bool check = !item.R.Equals("dir");
				if(!check)
				{
					// The recursive call runs first, so a subdirectory's inner rows are pushed
					// before the row for the subdirectory itself.
					mvdir2(item.T, dest);
					context.Uc("source", item.T);
					context.Uc("destination", dest);
					context.UL(item.T, "Directory \"" + item.T + "\" was moved to \"" + dest + "\" on " + OperationHelpers.J() + ".");
				}
				else
				{
					check = !item.R.Equals("file");
					if(!check)
					{
						mve(item.T, dest);
					}
				}
				i++;
			}
			
			// Called on the source only after every listed entry has been handled.
			fileService.wa(source, "");
		}
	}
}
