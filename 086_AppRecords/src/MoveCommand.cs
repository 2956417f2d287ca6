/*
 * Moves a file or a directory tree from "source" to "destination". Execute resolves both paths,
 * rejects identical ones and finds out whether the source is a file. It then prepares the
 * destination's parent directory or the destination itself, creating it only when force is set.
 * MoveFile and MoveDirectory rely on the context, fileService and overwrite fields that Execute
 * sets first, and they emit one row per moved item.
 */
using System;
namespace App.Records {
	internal class MoveCommand:ICommand {
		/// <summary>
		/// Shared between Execute and the move helpers. sourceIsFile is reset at the start of each
		/// Execute call, and the others are overwritten on each call.
		/// </summary>
		internal string sourcePath = null;
		internal bool sourceIsFile = false;
		internal bool overwrite = false;
		internal ExecutionContext context = null;
		internal IFileService fileService = null;
		
		public string GetDescription() {
			string v = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
			return v;
		}
		public void Execute(ExecutionContext ctx) {
			context = ctx;
			 sourceIsFile = false;
			overwrite = BoolConverter.t(ctx.Ks("force"));
			string source ;
			string destination ;
			
			try {
				source = IoHelper.U(ctx.Ko(ctx.Ks("source")),"utf-8");
				destination = IoHelper.U(ctx.Ko(ctx.Ks("destination")),"utf-8");
			} catch (Exception e) {
				throw new FileOperationException("file:move", IoHelper.t(e));
			}
			// The comparison is made on the converted path strings, so two spellings of the same
			// location are not caught here.
			if (source.Equals(destination)) {
				IoHelper.U("The source path must be different from the destination.");
			}
			IFileService service = (FileService) ctx.KT("file.service");
			fileService = service;
			sourcePath = source;
			try {
				if (service.Qu(sourcePath,"")) {
					if (service.Qo(sourcePath,"").Equals("file")) {
						sourceIsFile = true;
					}
				} else {
					IoHelper.U("The source \"" + sourcePath + "\" specified in file move does not exist.");
				}
			} catch (System.IO.IOException ioe) {
				throw new FileOperationException("file:move", IoHelper.t(ioe));
			}
			if (sourceIsFile) {
				string destDir ;
				destDir  = destination;
				// For a file, only the part before the last PathHelper.C() is checked as the
				// destination directory. A destination with no separator skips the check.
				int sep = destDir.LastIndexOf(PathHelper.C());
				if (sep != -1) {
					destDir  = OperationMatcher.I(destDir,0,sep);
				}
				try {
					// A missing parent is created with the option "f" only when force is set. The
					// same overwrite flag later makes MoveFile pass "f" to fileService.jn.
					if (sep != -1 && !service.Qu(destDir,"")) {
						if (overwrite) {
							service.Qs(destDir,"f");
						} else {
							IoHelper.U("The destination directory \"" + destDir + "\" does not exist.");
						}
					}
					MoveFile(sourcePath,destination);
				} catch (System.IO.IOException ioe) {
					IoHelper.f(ioe,"Unable to move file \"" + sourcePath + "\" to \"" + destination + "\". Error: " + IoHelper.t(ioe) + ".");
				}
			} else {
				try {
					// A directory source cannot go onto an existing file, because it may hold
					// several files.
					if (service.Qo(destination,"").Equals("file") && service.Qu(destination,"")) {
						IoHelper.U("The source specfied can be one or more files which cannot be moved to a single file.");
					}
					if (!service.Qu(destination,"")) {
						if (overwrite) {
							service.Qs(destination,"f");
						} else {
							IoHelper.U("The destination directory \"" + destination + "\" does not exist.");
						}
					}
					MoveDirectory(sourcePath,destination);
				} catch (Exception e) {
					IoHelper.f(e,"Unable to move directory \"" + sourcePath + "\" to \"" + destination + "\". Error: " + IoHelper.t(e) + ".");
				}
			}
		}
		private void MoveFile(string srcFile,string destFile) {
			fileService.jn(srcFile,destFile,overwrite ? "f" : "");
			context.ve("source",srcFile);
			context.ve("destination",destFile);
			context.vm(srcFile,"File \"" + srcFile + "\" was moved to \"" + destFile + "\" on " + IoHelper.k( ) + ".");
		}
		/// <summary>
		/// Moves bottom-up. It creates destDir with "f", moves each child (recursing for
		/// directories), and only then calls Qi on srcDir. Each file's row is emitted before the
		/// row of the directory that contains it.
		/// </summary>
		private void MoveDirectory(string srcDir,string destDir) {
			fileService.Qs(destDir,"f");
			FileEntry[] fileList = fileService.jj(srcDir,"*","all");
			for (int i=0;i<fileList.Length;i ++) {
				FileEntry file = fileList[i];
				string target ;
				target  = destDir + PathHelper.C() + file.w;
				// The directory row is emitted after the recursive call, so every entry inside it
				// has already been moved.
				if (file.l.Equals("dir")) {
					MoveDirectory(file.x,target);
					context.ve("source",file.x);
					context.ve("destination",target);
					context.vm(file.x,"Directory \"" + file.x + "\" was moved to \"" + target + "\" on " + IoHelper.k( ) + ".");
				} else if  (file.l.Equals("file")) {
					MoveFile(file.x,target);
				}
			}
			// Runs after every child has been handled, when srcDir should hold nothing more.
			fileService.Qi(srcDir,"");
		}
	}
}
