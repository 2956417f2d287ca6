/*
 * Moves a file or a directory tree through the file service and emits a row for each file and
 * subdirectory moved. Execute resolves both paths, rejects equal ones, and branches on the
 * source's type. A file is moved after its destination's parent directory is checked or created;
 * anything else goes through MoveDirectory. The fields carry the context, the service and the
 * force flag into MoveFile and MoveDirectory, so Execute sets them before calling either.
 */
namespace App.Records
{
    using System;
    using System.IO;

    internal class MoveOperation : OperationBase
    {
        /// <summary>
        /// Shared with MoveFile and MoveDirectory; all of them are set in Execute.
        /// </summary>
        internal IOperationContext context = null;
        internal bool forceCreate = false;
        internal bool sourceIsFile = false;
        internal string sourcePath = null;
        internal IFileService fileService = null;

        /// <summary>
        /// Calls QY on the destination with "f", the call CreateDirectoryOperation uses to create a
        /// directory, then handles each child. A directory recurses to the destination plus the
        /// separator plus its name, a file goes through MoveFile, and entries of other types are
        /// not moved. A subdirectory's row is emitted after its contents, and the top directory
        /// gets no row of its own. Once the children are done, fileService.QN is called on the
        /// source.
        /// </summary>
        private void MoveDirectory(string source, string destination)
        {
            this.fileService.QY(destination, "f");
            FileEntry[] objArray = this.fileService.g(source, "*", "all");
            for (int i = 0; i < objArray.Length; i++)
            {
                FileEntry item = objArray[i];
                string str = destination + PathSeparator.n() + item.W;
                bool flag = !item.C.Equals("dir");
                if (!flag)
                {
                    this.MoveDirectory(item.x, str);
                    this.context.cv("source", item.x);
                    this.context.cv("destination", str);
                    this.context.cx(item.x, "Directory \"" + item.x + "\" was moved to \"" + str + "\" on " + FileOpsHelper.n() + ".");
                }
                else
                {
                    flag = !item.C.Equals("file");
                    if (!flag)
                    {
                        this.MoveFile(item.x, str);
                    }
                }
            }
            this.fileService.QN(source, "");
        }

        public string Describe()
        {
            return "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
        }

        public void Execute(IOperationContext context)
        {
            this.context = context;
            this.sourceIsFile = false;
            this.forceCreate = BoolParser.s(context.Pe("force"));
            string source;
            string str;
            try
            {
                source = FileOpsHelper.n(context.Pa(context.Pe("source")), "utf-8");
                str = FileOpsHelper.n(context.Pa(context.Pe("destination")), "utf-8");
            }
            catch (Exception exception)
            {
                throw new OperationException("file:move", FileOpsHelper.q(exception));
            }
            // The comparison uses the resolved strings, and equal ones are reported through
            // FileOpsHelper.C.
            bool flag = !source.Equals(str);
            if (!flag)
            {
                FileOpsHelper.C("The source path must be different from the destination.");
            }
            IFileService service = (FileServiceProxy)context.PO("file.service");
            this.fileService = service;
            this.sourcePath = source;
            try
            {
                flag = service.QB(this.sourcePath, "");
                if (!flag)
                {
                    FileOpsHelper.C("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
                }
                else
                {
                    // sourceIsFile becomes true only when the source's type is "file"; any other
                    // type takes the directory branch.
                    flag = !service.Qe(this.sourcePath, "").Equals("file");
                    if (!flag)
                    {
                        this.sourceIsFile = true;
                    }
                }
            }
            catch (IOException exception)
            {
                throw new OperationException("file:move", FileOpsHelper.q(exception));
            }
            flag = !this.sourceIsFile;
            if (!flag)
            {
                // For a file move, the destination's parent is the text before the last separator;
                // with no separator there is no parent directory to check or create.
                string str2 = str;
                int length = str2.LastIndexOf(PathSeparator.n());
                flag = length == -1;
                if (!flag)
                {
                    str2 = StringHelper.X(str2, 0, length);
                }
                // With no separator, the parent check is skipped. A missing parent is created with
                // "f" only when force is set and is otherwise reported as missing; MoveFile then
                // runs.
                try
                {
                    flag = length == -1 || service.QB(str2, "");
                    if (!flag)
                    {
                        flag = !this.forceCreate;
                        if (!flag)
                        {
                            service.QY(str2, "f");
                        }
                        else
                        {
                            FileOpsHelper.C("The destination directory \"" + str2 + "\" does not exist.");
                        }
                    }
                    this.MoveFile(this.sourcePath, str);
                }
                catch (IOException exception2)
                {
                    IOException ex = exception2;
                    string[] rgObj = new string[7];
                    rgObj[0] = "Unable to move file \"";
                    rgObj[1] = this.sourcePath;
                    rgObj[2] = "\" to \"";
                    rgObj[3] = str;
                    rgObj[4] = "\". Error: ";
                    rgObj[5] = FileOpsHelper.q(exception2);
                    rgObj[6] = ".";
                    FileOpsHelper.A(ex, string.Concat(rgObj));
                }
            }
            else
            {
                // An existing destination of type "file" is refused, since a directory cannot be
                // moved onto a single file, and a missing destination is created when force is
                // set. This handler catches every Exception, so anything thrown in the block,
                // including from the checks, reaches FileOpsHelper.A with the directory message.
                try
                {
                    flag = !service.Qe(str, "").Equals("file") || !service.QB(str, "");
                    if (!flag)
                    {
                        FileOpsHelper.C("The source specfied can be one or more files which cannot be moved to a single file.");
                    }
                    flag = service.QB(str, "");
                    if (!flag)
                    {
                        flag = !this.forceCreate;
                        if (!flag)
                        {
                            service.QY(str, "f");
                        }
                        else
                        {
                            FileOpsHelper.C("The destination directory \"" + str + "\" does not exist.");
                        }
                    }
                    this.MoveDirectory(this.sourcePath, str);
                }
                catch (Exception exception3)
                {
                    Exception ex2 = exception3;
                    string[] objArray2 = new string[7];
                    objArray2[0] = "Unable to move directory \"";
                    objArray2[1] = this.sourcePath;
                    objArray2[2] = "\" to \"";
                    objArray2[3] = str;
                    objArray2[4] = "\". Error: ";
                    objArray2[5] = FileOpsHelper.q(exception3);
                    objArray2[6] = ".";
                    FileOpsHelper.A(ex2, string.Concat(objArray2));
                }
            }
        }

        /// <summary>
        /// Passes "f" to fileService.S when force is set, then emits a row with the source, the
        /// destination and a timestamped message.
        /// </summary>
        private void MoveFile(string source, string destination)
        {
            this.fileService.S(source, destination, this.forceCreate ? "f" : "");
            this.context.cv("source", source);
            this.context.cv("destination", destination);
            this.context.cx(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + FileOpsHelper.n() + ".");
        }
    }
}
