/*
 * Moves a file or a whole directory tree from a source path to a destination through the file
 * service. Execute stores the request, the service, the source and the force flag in fields so
 * that the private helpers can reach them. It then uses TJ and TP on the source and takes one of
 * two branches. The file branch prepares the parent folder and makes one MoveFile call. The
 * directory branch prepares the target folder and recurses through MoveDirectory. Each moved file,
 * and each sub-directory once its contents are done, is reported to the context through ee and er.
 */
using System;

namespace App.Session
{
	class MoveOperation : IPrimaryConnector
	{
        /// <summary>
        /// Fields shared between Execute and the helpers; Execute overwrites them at the start of
        /// each call, so overlapping Execute calls on one instance would see each other's values.
        /// </summary>
        internal string sourcePath = null;
        internal bool sourceIsFile = false;
        internal bool forceCreate = false;
        internal CommandContext context = null;
        internal FileService fileService = null;

        public string Describe()
        {
                string _metadata = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
                return _metadata;
        }


		public void Execute(CommandContext request) {
			context = request;
			// Reset on each call so that a file result from an earlier run cannot carry over when
			// this source is a directory.
			sourceIsFile = false;

			forceCreate = ParseUtil.j(request.HJ("force"));
			string fname, destname;
			try {
				fname = OperationHelpers.S(request.HI(request.HJ("source")), "utf-8");
				destname = OperationHelpers.S(request.HI(request.HJ("destination")), "utf-8");
			}
            catch (System.Exception ex)
            {
				throw new ConnectorException("file:move", OperationHelpers.N(ex));
			}
			// This is plain string equality, so two spellings of the same location (different
			// case, a trailing separator) get past this check.
			if (fname.Equals(destname)) {
				OperationHelpers.i("The source path must be different from the destination.");
			}

			FileService myService = (ServiceCastTarget)request.Hl("file.service");
			fileService = myService;
			
			sourcePath = fname;
			try {
				if (myService.TJ(sourcePath, "")) {
					// Only a TP result of exactly "file" marks the source as a file; any other
					// result sends it down the directory branch.
					if (myService.TP(sourcePath, "").Equals("file")) { 
						sourceIsFile = true;
					}
				} else {
					OperationHelpers.i("The source \"" + sourcePath + "\" specified in file move does not exist.");
				}
			}
            catch (System.IO.IOException ex)
            {
				throw new ConnectorException("file:move", OperationHelpers.N(ex));
			}
			if (sourceIsFile) {
				string destDir = destname;
				// The destination is cut at the last separator from HostIdentity.x(); e.g. with
				// "/" and destname "out/a/b.txt", sep is 5 and k receives 0 and 5. When there is
				// no separator, sep is -1, destDir keeps the full name and the folder check is
				// skipped.
				int sep = destDir.LastIndexOf(HostIdentity.x());
				if (sep != -1) {
					destDir = global::StringUtil.k(destDir, 0, sep);
				}
				try {
					// The parent folder is passed to TC only when force is set; without force, i
					// gets a message saying the folder does not exist.
					if (sep != -1 && !myService.TJ(destDir, "")) {
						if (forceCreate) { 
							myService.TC(destDir, "f");
						} else {
							OperationHelpers.i("The destination directory \"" + destDir + "\" does not exist.");
						}
                    }
                    MoveFile(sourcePath, destname);
				}
                catch (System.IO.IOException ex)
                {
					// I/O failures from preparing the folder or from the move are passed to d,
					// together with a message quoting both paths.
					OperationHelpers.d(ex, "Unable to move file \"" + sourcePath + "\" to \"" + destname + "\". Error: " + OperationHelpers.N(ex) + ".");
				}
			} else {
				try {
					// A directory source aimed at a destination that TP reports as "file" is sent
					// to i before any folder work starts.
					if (myService.TP(destname, "").Equals("file") && myService.TJ(destname, "")) {
						OperationHelpers.i("The source specfied can be one or more files which cannot be moved to a single file.");
					}
					// A missing destination folder is made with mode "f" only under force;
					// otherwise i receives a message saying it does not exist.
					if (!myService.TJ(destname, "")) {
						if (forceCreate) { 
							myService.TC(destname, "f");
						} else {
							OperationHelpers.i("The destination directory \"" + destname + "\" does not exist.");
						}
                    }
                    MoveDirectory(sourcePath, destname);
				}
                catch (Exception ex)
                {
					// This catch takes any Exception, unlike the file branch, so errors from deep
					// in the recursion also reach d, labelled with the top-level paths.
					OperationHelpers.d(ex, "Unable to move directory \"" + sourcePath + "\" to \"" + destname + "\". Error: " + OperationHelpers.N(ex) + ".");
				}
			}
		}
		private void MoveFile(string source, string destination) { 
			// The force flag travels as mode "f", the same mode string that TC is given elsewhere
			// in this class.
			fileService.q(source, destination, (forceCreate) ? "f" : "");
			context.ee("source", source);
			context.ee("destination", destination);
			context.er(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + OperationHelpers.v() + ".");
		}

		private void MoveDirectory(string source, string destination) {
			// The destination folder always gets mode "f" here, whatever the caller's force
			// setting, so nested folders are made at every level of the recursion.
			fileService.TC(destination, "f");

			// z is called with "*" and "all"; entries whose b is neither "dir" nor "file" are
			// skipped.
			DirectoryEntry[] fileids = fileService.z(source, "*", "all");
			for (int i = 0; i < fileids.Length; i++) {
				DirectoryEntry nextFile = fileids[i];
				// The child target is destination + separator + the entry's S; e.g. "out" and
				// "x.txt" give "out/x.txt" when the separator is "/".
				string nextDest = destination + HostIdentity.x() + nextFile.S;
				if (nextFile.b.Equals("dir")) {
					// The recursion runs before the report lines, so a sub-directory is reported
					// only after everything inside it has been handled.
					MoveDirectory(nextFile.c, nextDest);
					context.ee("source", nextFile.c);
					context.ee("destination", nextDest);
					context.er(nextFile.c, "Directory \"" + nextFile.c + "\" was moved to \"" + nextDest + "\" on " + OperationHelpers.v() + ".");
				} else if (nextFile.b.Equals("file")) {
					MoveFile(nextFile.c, nextDest);
				}
			}
			// TO on the source runs only after the loop, once every child entry has been
			// processed.
			fileService.TO(source, "");
		}
	}
}
