/*
 * Moves a file or a whole directory tree to a destination through the file service object. Execute
 * decodes both paths, refuses identical ones, and stores the context, service, source and force
 * flag in fields that moveFile and moveDirectory read. A source whose XP kind is "file" goes
 * through one yM call after its destination parent has been checked, or created when force is set.
 * Any other existing source is handled as a directory: moveDirectory rebuilds it entry by entry
 * under the destination, recursing into subdirectories, and calls Xt on each source directory once
 * its contents are done.
 */
using System;
using System.IO;

namespace Records {
    internal class MoveOperation : IOperation {
        /// <summary>
        /// Execute overwrites these fields on each call; sourceIsFile is reset to false before the
        /// kind check, so a value from an earlier run does not carry over.
        /// </summary>
        internal string sourcePath = null;
        internal bool sourceIsFile = false;
        internal bool force = false;
        internal IOperationContext context = null;
        internal IFileService fileService = null;

        /// <summary>
        /// Describe the interface to the system.
        /// </summary>
        public string GetDescription() {
            // Execute reads the same input names declared here: force, source and destination.
            string b = "<rsb:info desc='Moves a file or directory to the path specified.'>" +
                "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
                "<input name=force desc='If force is set to true, the operation will " +
                "create missing directories.' values='true,false' def='true'/>" +
                "<input name=source desc='The source path to be moved.' required=true/>" +
                "<input name=destination desc='The destination to be moved to.' required=true/>" +
                "<output name=source desc='The full path of the source file.'/>" +
                "<output name=destination desc='The full path of the destination file.'/></rsb:info>";
            return b;
        }

        public void Execute(IOperationContext attr) {
            this.context = attr;
            this.sourceIsFile = false;
            this.force = BoolParser.m(attr.qE("force"));
            string source;
            string dest;
            try {
                source = OperationHelpers.j((string)attr.qo((string)attr.qE("source")), "utf-8");
                dest = OperationHelpers.j((string)attr.qo((string)attr.qE("destination")), "utf-8");
            }
            catch (Exception e) {
                throw new OperationException("file:move", OperationHelpers.n(e));
            }
            // The comparison is exact and case-sensitive on the decoded strings, so paths that
            // differ only in case or by a trailing separator count as different.
            if (source.Equals(dest)) {
                OperationHelpers.x("The source path must be different from the destination.");
            }
            IFileService fs = (FileService)attr.qf("file.service");
            this.fileService = fs;
            this.sourcePath = source;
            try {
                // A source that Xl does not report as existing goes to x. An existing source whose
                // XP kind is not "file" keeps sourceIsFile false and takes the directory branch.
                if (fs.Xl(this.sourcePath, "")) {
                    if (fs.XP(this.sourcePath, "").Equals("file")) {
                        this.sourceIsFile = true;
                    }
                }
                else {
                    OperationHelpers.x("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
                }
            }
            catch (IOException ioe) {
                // An IOException from the existence or kind check is rethrown tagged "file:move".
                throw new OperationException("file:move", OperationHelpers.n(ioe));
            }

            if (this.sourceIsFile) {
                string parentpath = dest;
                // With no separator in the destination there is no parent directory to check or
                // create.
                int lastFSlashPos = parentpath.LastIndexOf(PathUtil.F());
                // The parent is the text before the last F() in dest; "out/a.txt" with F() as "/"
                // would give "out".
                if (lastFSlashPos != -1) {
                    parentpath = parentpath.Substring(0, lastFSlashPos);
                }
                try {
                    if (lastFSlashPos != -1 && !fs.Xl(parentpath, "")) {
                        // With force the missing parent is passed to XC with "f"; without force, x
                        // receives the missing directory's path.
                        if (this.force) {
                            fs.XC(parentpath, "f");
                        }
                        else {
                            OperationHelpers.x("The destination directory \"" + parentpath + "\" does not exist.");
                        }
                    }
                    // moveFile also writes the source and destination outputs for this move.
                    moveFile(this.sourcePath, dest);
                }
                catch (IOException ioe) {
                    OperationHelpers.R(ioe, "Unable to move file \"" + this.sourcePath + "\" to \"" + dest + "\". Error: " + OperationHelpers.n(ioe) + ".");
                }
            }
            else {
                try {
                    // Both conditions must hold: XP reports "file" for dest, and Xl reports that
                    // dest exists.
                    if (fs.XP(dest, "").Equals("file") && fs.Xl(dest, "")) {
                        OperationHelpers.x("The source specfied can be one or more files which cannot be moved to a single file.");
                    }
                    // With force, a missing destination is created with "f" here. moveDirectory
                    // also calls XC on its destination with "f", whatever force is.
                    if (!fs.Xl(dest, "")) {
                        if (this.force) {
                            fs.XC(dest, "f");
                        }
                        else {
                            OperationHelpers.x("The destination directory \"" + dest + "\" does not exist.");
                        }
                    }
                    //for source directory move all files and directories nested within it.
                    moveDirectory(this.sourcePath, dest);
                }
                catch (Exception e) {
                    OperationHelpers.R(e, "Unable to move directory \"" + this.sourcePath + "\" to \"" + dest + "\". Error: " + OperationHelpers.n(e) + ".");
                }
            }
        }

        /// <summary>
        /// Passes "f" to yM only when force is set, then writes the source and destination outputs
        /// and one wq summary with a W timestamp. It serves both a single-file move and every file
        /// inside a moved directory, so each moved file produces its own record.
        /// </summary>
        private void moveFile(string source, string destination) {
            //And now move it.
            this.fileService.yM(source, destination, (this.force) ? "f" : "");
            //push out the move operations.
            this.context.wA("source", source);
            this.context.wA("destination", destination);
            this.context.wq(source, "File \"" + source + "\" was moved to \"" + destination +
                       "\" on " + OperationHelpers.W() + ".");
        }

        /// <summary>
        /// Each entry from yH with "*" and "all" goes to destination plus F() plus its O. A
        /// directory entry is recursed into before its record is written, so its files' records
        /// come out before the directory's own record. File entries go through moveFile, and
        /// entries of any other kind are skipped. Xt on the source runs only after the loop has
        /// finished.
        /// </summary>
        private void moveDirectory(string source, string destination) {
            this.fileService.XC(destination, "f");
            FileEntry[] filesindir = this.fileService.yH(source, "*", "all");
            for (int i = 0; i < filesindir.Length; i++) {
                string destpath = destination + PathUtil.F() + filesindir[i].O;
                if (filesindir[i].x.Equals("dir")) {
                    //this is a directory.
                    moveDirectory(filesindir[i].k, destpath);
                    this.context.wA("source", filesindir[i].k);
                    this.context.wA("destination", destpath);
                    this.context.wq(filesindir[i].k, "Directory \"" + filesindir[i].k + "\" was moved to " +
                               "\"" + destpath + "\" " + "on " + OperationHelpers.W() + ".");
                }
                else if (filesindir[i].x.Equals("file")) {
                    moveFile(filesindir[i].k, destpath);
                }
            }
            this.fileService.Xt(source, "");
        }
    }
}
