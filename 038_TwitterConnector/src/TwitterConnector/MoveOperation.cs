/*
 * Moves a file or a directory tree through the context's "file.service" service. Execute resolves
 * both paths and stores the context, the service, the source path, the force flag and the source
 * type in fields, which justDoIt and recurseDirMove read. A file is moved in one call. A directory
 * is rebuilt at the destination by moving each file, recursing into subdirectories, and then
 * deleting each source directory once it has been emptied.
 */
using System;
using System.IO;

namespace TwitterConnector
{
    internal class MoveOperation : CommandBase
    {
        internal string sourcePath = null;

        internal bool sourceIsFile = false;

        internal bool force = false;

        internal OperationContext context = null;

        internal IFileService fileService = null;

        public string GetDescription()
        {
            string xmlMeta = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
            return xmlMeta;
        }

        /// <summary>
        /// sourceIsFile is reset on every call because it is an instance field that would otherwise
        /// keep the value from a previous run.
        /// </summary>
        public void Execute(OperationContext intSvc)
        {
            this.context = intSvc;
            this.sourceIsFile = false;
            this.force = BooleanParser.isTrue(intSvc.getArgument("force"));
            string text;
            string text2;
            try
            {
                text = OperationHelper.utf8(intSvc.uri2Path(intSvc.getArgument("source")), "utf-8");
                text2 = OperationHelper.utf8(intSvc.uri2Path(intSvc.getArgument("destination")), "utf-8");
            }
            catch (Exception e)
            {
                throw new ConnectionException("file:move", OperationHelper.utf8(e));
            }
            // The paths are compared exactly after conversion, so two different spellings of the
            // same location are not caught here.
            bool flag = text.Equals(text2);
            if (flag)
            {
                OperationHelper.ThrowException("The source path must be different from the destination.");
            }
            IFileService fileSvc = (FileService)intSvc.getService("file.service");
            this.fileService = fileSvc;
            this.sourcePath = text;
            try
            {
                bool flag2 = fileSvc.exists(this.sourcePath, "");
                if (flag2)
                {
                    // A source that exists but is not of type "file" is handled by the directory
                    // branch below.
                    bool flag3 = fileSvc.entrytype(this.sourcePath, "").Equals("file");
                    if (flag3)
                    {
                        this.sourceIsFile = true;
                    }
                }
                else
                {
                    OperationHelper.ThrowException("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
                }
            }
            catch (IOException e2)
            {
                throw new ConnectionException("file:move", OperationHelper.utf8(e2));
            }
            bool flag4 = this.sourceIsFile;
            if (flag4)
            {
                // The destination's parent is everything before the last separator. For example,
                // "out/a/b.txt" gives "out/a". A missing parent is created with "f" when force is
                // set and reported as an error otherwise. A destination with no separator skips
                // this check.
                string text3 = text2;
                int num = text3.LastIndexOf(PathHelper.pathSep());
                bool flag5 = num != -1;
                if (flag5)
                {
                    text3 = text3.Substring(0, num);
                }
                try
                {
                    bool flag6 = flag5 && !fileSvc.exists(text3, "");
                    if (flag6)
                    {
                        bool flag7 = this.force;
                        if (flag7)
                        {
                            fileSvc.mkdir(text3, "f");
                        }
                        else
                        {
                            OperationHelper.ThrowException("The destination directory \"" + text3 + "\" does not exist.");
                        }
                    }
                    this.justDoIt(this.sourcePath, text2);
                }
                catch (IOException ex)
                {
                    OperationHelper.throwRetryable(ex, "Unable to move file \"" + this.sourcePath + "\" to \"" + text2 + "\". Error: " + OperationHelper.utf8(ex) + ".");
                }
            }
            else
            {
                try
                {
                    // A directory source cannot go to an existing file. A missing destination
                    // directory is created only when force is set.
                    bool flag8 = fileSvc.entrytype(text2, "").Equals("file") && fileSvc.exists(text2, "");
                    if (flag8)
                    {
                        OperationHelper.ThrowException("The source specfied can be one or more files which cannot be moved to a single file.");
                    }
                    bool flag9 = !fileSvc.exists(text2, "");
                    if (flag9)
                    {
                        bool flag10 = this.force;
                        if (flag10)
                        {
                            fileSvc.mkdir(text2, "f");
                        }
                        else
                        {
                            OperationHelper.ThrowException("The destination directory \"" + text2 + "\" does not exist.");
                        }
                    }
                    this.recurseDirMove(this.sourcePath, text2);
                }
                catch (Exception e3)
                {
                    OperationHelper.throwRetryable(e3, "Unable to move directory \"" + this.sourcePath + "\" to \"" + text2 + "\". Error: " + OperationHelper.utf8(e3) + ".");
                }
            }
        }

        /// <summary>
        /// Moves one file, passing "f" when force is set, and records the source, the destination
        /// and the current time as one output entry.
        /// </summary>
        private void justDoIt(string source, string dest)
        {
            this.fileService.move(source, dest, this.force ? "f" : "");
            this.context.addOutputEntryArgument("source", source);
            this.context.addOutputEntryArgument("destination", dest);
            this.context.addOutputEntryDescriptor(source, "File \"" + source + "\" was moved to \"" + dest + "\" on " + OperationHelper.getDateTime() + ".");
        }

        /// <summary>
        /// Creates dest, lists every entry of source and handles each one by type, then deletes
        /// source. For example, moving src holding a.txt and sub/b.txt to dst creates dst, moves
        /// a.txt to dst/a.txt, recurses to create dst/sub and move b.txt, deletes src/sub, records
        /// sub, and finally deletes src.
        /// </summary>
        private void recurseDirMove(string source, string dest)
        {
            this.fileService.mkdir(dest, "f");
            FileEntry[] array = this.fileService.listdir(source, "*", "all");
            for (int i = 0; i < array.Length; i++)
            {
                FileEntry intEntry = array[i];
                string text = dest + PathHelper.pathSep() + intEntry.shortName;
                bool flag = intEntry.type.Equals("dir");
                if (flag)
                {
                    // A subdirectory's entry is recorded only after its contents were moved, so
                    // the output lists nested files first.
                    this.recurseDirMove(intEntry.name, text);
                    this.context.addOutputEntryArgument("source", intEntry.name);
                    this.context.addOutputEntryArgument("destination", text);
                    this.context.addOutputEntryDescriptor(intEntry.name, "Directory \"" + intEntry.name + "\" was moved to \"" + text + "\" on " + OperationHelper.getDateTime() + ".");
                }
                else
                {
                    bool flag2 = intEntry.type.Equals("file");
                    if (flag2)
                    {
                        this.justDoIt(intEntry.name, text);
                    }
                }
            }
            // Deletion comes last and uses an empty flag string, so it relies on the loop above
            // having emptied the directory.
            this.fileService.delete(source, "");
        }
    }
}
