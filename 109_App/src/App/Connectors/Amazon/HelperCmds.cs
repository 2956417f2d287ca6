/*
 * Implements request handlers for file work (make a directory, move, read a whole file, read by
 * separator, write) and for SimpleDB domain and item operations. Each handler pairs a
 * Get...Description method, which returns fixed rsb:info XML listing its inputs and outputs, with
 * an Execute... method that reads inputs from the ConnectorContext, does the work and reports
 * results through SetOutput followed by Push. File handlers map and decode input paths first and
 * take the file service from the context under "file.service". SimpleDB handlers build a
 * ServiceRequest, pass it through SimpleDbSettings.ApplyConnectionSettings and then issue one
 * service call. MoveOperation keeps per-call state in fields that ExecuteMove sets before its
 * recursive helpers read them.
 */
using System;
using System.IO;
using System.Text;

namespace App.Connectors.Amazon
{
    /// <summary>
    /// Creates one directory from the "path" input. It holds no state, so each call works only from
    /// its context.
    /// </summary>
    internal class MakeDirectoryOperation : IRequestHandler
    {
        /// <summary>
        /// Returns the same fixed XML on every call, declaring the force and path inputs and the
        /// path and cdate outputs.
        /// </summary>
        public string GetMakeDirectoryDescription()
        {
            string result = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.contoso.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
            return result;
        }

        public void ExecuteMakeDirectory(ConnectorContext context)
        {
            // The service is looked up by the key "file.service" and cast to FileSystemService. A
            // service of another type under that key makes the cast throw InvalidCastException
            // before any input is read.
            IFileSystem fileSystem = (FileSystemService)context.GetService("file.service");
            string path;
            try
            {
                // The raw input is mapped by the context and then decoded as UTF-8. A failure in
                // either step, not only an I/O failure, is rewrapped as a ResultStateException
                // tagged "file:MakeDir" that carries the original message.
                path = OperationHelper.Decode(context.MapPath(context.GetInput("path")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new ResultStateException("file:MakeDir", OperationHelper.GetMessage(ex));
            }
            // The flags string starts empty and gains "f" only when force parses true, so the file
            // service receives either "" or "f".
            string flags = "";
            bool force = ParameterParser.ParseBool(context.GetInput("force"));
            if (force)
            {
                flags += "f";
            }
            // A null or zero-length path is reported through OperationHelper.Fail before
            // CreateDirectory is attempted.
            bool validPath = path != null && !path.Equals("");
            if (!validPath)
            {
                OperationHelper.Fail("Directory could not be created because invalid path was specified.");
            }
            try
            {
                fileSystem.CreateDirectory(path, flags);
            }
            catch (IOException ex2)
            {
                // Only IOException becomes a failure message that names the path. Other exception
                // types from CreateDirectory propagate unchanged.
                string message = OperationHelper.GetMessage(ex2);
                OperationHelper.Fail(string.Concat(new string[]
                {
                    "Unable to create directory to \"",
                    path,
                    "\". Error: ",
                    message,
                    "."
                }));
            }
            // Outputs are set before Push, so the pushed record carries path and cdate. The cdate
            // output and the message each call GetTimestamp separately, so their two values come
            // from separate calls.
            context.SetOutput("path", path);
            context.SetOutput("cdate", OperationHelper.GetTimestamp());
            context.Push("Directory creation.", string.Concat(new string[]
            {
                "Directory \"",
                path,
                "\" was created on ",
                OperationHelper.GetTimestamp(),
                "."
            }));
        }
    }
    /// <summary>
    /// Moves one file or a whole directory tree. The fields at the bottom carry the context,
    /// service and force flag from ExecuteMove into MoveFile and MoveDirectory, and every call
    /// overwrites them.
    /// </summary>
    internal class MoveOperation : IRequestHandler
    {
        /// <summary>
        /// Returns fixed XML declaring the force, source and destination inputs and the source and
        /// destination outputs.
        /// </summary>
        public string GetMoveDescription()
        {
            string result = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.contoso.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
            return result;
        }

        public void ExecuteMove(ConnectorContext context)
        {
            // These fields are reset at the start of every call because the private helpers read
            // them instead of taking parameters. isDirectory must start false so that a previous
            // call's value cannot choose the branch.
            this.operationContext = context;
            this.isDirectory = false;
            this.createMissingDirectories = ParameterParser.ParseBool(context.GetInput("force"));
            string source;
            string destination;
            try
            {
                // Both paths are mapped and decoded before any check. A failure in either aborts
                // with code "file:move", and at that point nothing on disk has been touched.
                source = OperationHelper.Decode(context.MapPath(context.GetInput("source")), "utf-8");
                destination = OperationHelper.Decode(context.MapPath(context.GetInput("destination")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new ResultStateException("file:move", OperationHelper.GetMessage(ex));
            }
            // string.Equals is an ordinal, case-sensitive comparison, so paths that differ only in
            // letter case count as different here.
            bool samePath = source.Equals(destination);
            if (samePath)
            {
                OperationHelper.Fail("The source path must be different from the destination.");
            }
            IFileSystem fileSystem = (FileSystemService)context.GetService("file.service");
            this.fileService = fileSystem;
            this.sourcePath = source;
            try
            {
                // Exists and GetEntryType are called with empty flag strings. When the entry type
                // is exactly "file", isDirectory becomes true, and that value sends control to the
                // single-file branch below. Any other type leaves it false and takes the directory
                // branch.
                bool sourceExists = fileSystem.Exists(this.sourcePath, "");
                if (sourceExists)
                {
                    bool isFile = fileSystem.GetEntryType(this.sourcePath, "").Equals("file");
                    if (isFile)
                    {
                        this.isDirectory = true;
                    }
                }
                else
                {
                    OperationHelper.Fail("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
                }
            }
            catch (IOException ex2)
            {
                // An IOException from the existence or type check is rewrapped as
                // ResultStateException "file:move" before any destination work starts.
                throw new ResultStateException("file:move", OperationHelper.GetMessage(ex2));
            }
            if (this.isDirectory)
            {
                // The parent is the text before the last separator in the destination. Example:
                // with separator "/" and destination "out/reports/a.txt", the parent is
                // "out/reports". A destination without a separator keeps the whole string and
                // skips the create step.
                string parentDirectory = destination;
                int separatorIndex = parentDirectory.LastIndexOf(PathUtil.GetSeparator());
                bool hasSeparator = separatorIndex != -1;
                if (hasSeparator)
                {
                    parentDirectory = StringUtil.Substring(parentDirectory, 0, separatorIndex);
                }
                try
                {
                    bool parentExists = fileSystem.Exists(parentDirectory, "");
                    // Creation is tried only when a separator was found and the parent is missing.
                    // With force the parent is created with flag "f"; otherwise the missing
                    // directory is reported. The Exists call still runs when no separator was
                    // found, against the whole destination string.
                    if (hasSeparator && !parentExists)
                    {
                        bool force = this.createMissingDirectories;
                        if (force)
                        {
                            fileSystem.CreateDirectory(parentDirectory, "f");
                        }
                        else
                        {
                            OperationHelper.Fail("The destination directory \"" + parentDirectory + "\" does not exist.");
                        }
                    }
                    // MoveFile sets the outputs and pushes the single record for this branch.
                    this.MoveFile(this.sourcePath, destination);
                }
                catch (IOException ex3)
                {
                    // Only IOException is caught in this branch. FailWithCause receives the
                    // original exception together with a message naming both paths.
                    OperationHelper.FailWithCause(ex3, string.Concat(new string[]
                    {
                        "Unable to move file \"",
                        this.sourcePath,
                        "\" to \"",
                        destination,
                        "\". Error: ",
                        OperationHelper.GetMessage(ex3),
                        "."
                    }));
                }
            }
            else
            {
                try
                {
                    // A destination that is an existing file is rejected because directory
                    // contents cannot be put into one file. GetEntryType and Exists are both
                    // called on the destination, in that order.
                    bool destinationIsFile = fileSystem.GetEntryType(destination, "").Equals("file") && fileSystem.Exists(destination, "");
                    if (destinationIsFile)
                    {
                        OperationHelper.Fail("The source specfied can be one or more files which cannot be moved to a single file.");
                    }
                    // A missing destination directory is created with "f" when force is set and is
                    // reported otherwise. When it already exists, MoveDirectory moves the source's
                    // contents into it.
                    bool destinationExists = fileSystem.Exists(destination, "");
                    if (!destinationExists)
                    {
                        bool force = this.createMissingDirectories;
                        if (force)
                        {
                            fileSystem.CreateDirectory(destination, "f");
                        }
                        else
                        {
                            OperationHelper.Fail("The destination directory \"" + destination + "\" does not exist.");
                        }
                    }
                    this.MoveDirectory(this.sourcePath, destination);
                }
                catch (Exception ex4)
                {
                    // This catch takes any Exception, unlike the file branch. Failures from
                    // GetEntryType, CreateDirectory or the recursive move all end in FailWithCause
                    // with a directory-move message.
                    OperationHelper.FailWithCause(ex4, string.Concat(new string[]
                    {
                        "Unable to move directory \"",
                        this.sourcePath,
                        "\" to \"",
                        destination,
                        "\". Error: ",
                        OperationHelper.GetMessage(ex4),
                        "."
                    }));
                }
            }
        }

        /// <summary>
        /// Moves one file through the shared fileService, passing "f" when createMissingDirectories
        /// is true and "" otherwise. It then sets the source and destination outputs and pushes a
        /// record. It runs once for a single-file move and once per file inside MoveDirectory, so a
        /// tree move pushes one record per file.
        /// </summary>
        private void MoveFile(string source, string destination)
        {
            this.fileService.Move(source, destination, this.createMissingDirectories ? "f" : "");
            this.operationContext.SetOutput("source", source);
            this.operationContext.SetOutput("destination", destination);
            // The source path itself is the first Push argument here, where the other handlers
            // pass a fixed title, so each moved file's record is named after its own path.
            this.operationContext.Push(source, string.Concat(new string[]
            {
                "File \"",
                source,
                "\" was moved to \"",
                destination,
                "\" on ",
                OperationHelper.GetTimestamp(),
                "."
            }));
        }

        /// <summary>
        /// Moves a tree depth-first: it recreates the tree under the destination, moves the files
        /// one by one and then deletes the source. The destination is always created with "f",
        /// whatever the force input, so it exists before any children are moved into it.
        /// </summary>
        private void MoveDirectory(string source, string destination)
        {
            this.fileService.CreateDirectory(destination, "f");
            // Lists every entry under source with pattern "*" and kind "all". Entries are handled
            // in the order the service returns them.
            FileEntry[] entries = this.fileService.List(source, "*", "all");
            for (int i = 0; i < entries.Length; i++)
            {
                FileEntry entry = entries[i];
                // Targets are built by plain concatenation. Example: destination "dst", separator
                // "/" and entry name "a.txt" give "dst/a.txt"; a subdirectory "sub" gives
                // "dst/sub", which the recursive call then creates.
                string target = destination + PathUtil.GetSeparator() + entry.Name;
                bool entryIsDirectory = entry.Type.Equals("dir");
                if (entryIsDirectory)
                {
                    // The recursion runs before this directory's record is pushed, so everything
                    // inside it is reported first and the directory record follows. The top-level
                    // source passed in from ExecuteMove gets no directory record of its own.
                    this.MoveDirectory(entry.Path, target);
                    this.operationContext.SetOutput("source", entry.Path);
                    this.operationContext.SetOutput("destination", target);
                    this.operationContext.Push(entry.Path, string.Concat(new string[]
                    {
                        "Directory \"",
                        entry.Path,
                        "\" was moved to \"",
                        target,
                        "\" on ",
                        OperationHelper.GetTimestamp(),
                        "."
                    }));
                }
                else
                {
                    // Entries whose type is neither "dir" nor "file" are not moved.
                    bool entryIsFile = entry.Type.Equals("file");
                    if (entryIsFile)
                    {
                        this.MoveFile(entry.Path, target);
                    }
                }
            }
            // Delete runs only after the loop, with empty flags. An empty source directory is
            // recreated at the destination and then deleted. If a child move throws, this line is
            // not reached and the source stays in place.
            this.fileService.Delete(source, "");
        }

        /// <summary>
        /// Source path of the current move. It is set in ExecuteMove after the equality check and
        /// used in error messages.
        /// </summary>
        internal string sourcePath = null;

        /// <summary>
        /// True when the source entry type is "file"; it selects the single-file branch in
        /// ExecuteMove.
        /// </summary>
        internal bool isDirectory = false;

        /// <summary>
        /// The parsed force input. MoveFile reads it for its flags, and ExecuteMove reads it when a
        /// destination directory is missing.
        /// </summary>
        internal bool createMissingDirectories = false;

        /// <summary>
        /// Context of the current call. MoveFile and MoveDirectory write outputs and push records
        /// through it.
        /// </summary>
        internal ConnectorContext operationContext = null;

        /// <summary>
        /// File service of the current call. It is set before either helper runs.
        /// </summary>
        internal IFileSystem fileService = null;
    }
    /// <summary>
    /// Reads a whole file into memory and pushes its decoded text as one record.
    /// </summary>
    internal class ReadFileOperation : IRequestHandler
    {
        /// <summary>
        /// Returns fixed XML declaring the file and encoding inputs and the data output.
        /// </summary>
        public string GetReadFileDescription()
        {
            string result = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.contoso.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
            return result;
        }

        public void ExecuteReadFile(ConnectorContext context)
        {
            // The same "file.service" cast is used, but the result is held as IFileAccess because
            // only GetFileName and Open are needed.
            IFileAccess fileAccess = (FileSystemService)context.GetService("file.service");
            string file;
            try
            {
                file = OperationHelper.Decode(context.MapPath(context.GetInput("file")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new ResultStateException("file:read", OperationHelper.GetMessage(ex));
            }
            string fileName;
            string data = "";
            string encoding = null;
            try
            {
                fileName = fileAccess.GetFileName(file);
                // The encoding name defaults to "UTF-8" when absent and is upper-cased.
                // OperationHelper.GetString later receives this name.
                encoding = (context.GetInput("encoding") ?? "UTF-8").ToUpper();
                // The file is opened with "r", and the result is cast to FileStream. A service
                // that returns another stream type makes the cast throw.
                FileStream stream = (FileStream)fileAccess.Open(file, "r", false);
                byte[] content = new byte[0];
                // Each read fills at most 2046 bytes. Example: a 5000-byte file read in full
                // chunks grows content to 2046, then 4092, then 5000 bytes, with a new array and a
                // full copy each time.
                byte[] buffer = new byte[2046];
                int count;
                while ((count = stream.Read(buffer)) > 0)
                {
                    content = this.AppendBytes(content, buffer, count);
                }
                // Decoding happens once on the full byte array, so a multi-byte character split
                // across two reads is still decoded whole.
                data = OperationHelper.GetString(content, encoding);
                stream.Close();
            }
            catch (IOException ex2)
            {
                // Only IOException is rewrapped, as "file:read"; errors of other types propagate
                // as they are.
                throw new ResultStateException("file:read", OperationHelper.GetMessage(ex2));
            }
            context.SetOutput("data", data);
            context.Push("File read.", "File data for " + fileName);
        }

        /// <summary>
        /// Returns a new array holding existing followed by the first count bytes of buffer, and
        /// changes neither input. count must not exceed buffer.Length. Example: existing {1,2},
        /// buffer {7,8,9} and count 2 give {1,2,7,8}.
        /// </summary>
        private byte[] AppendBytes(byte[] existing, byte[] buffer, int count)
        {
            byte[] array = new byte[existing.Length + count];
            int i;
            for (i = 0; i < existing.Length; i++)
            {
                array[i] = existing[i];
            }
            i = existing.Length;
            int j = 0;
            while (j < count)
            {
                array[i] = buffer[j];
                i++;
                j++;
            }
            return array;
        }
    }
    /// <summary>
    /// Splits a file into pieces at a separator string and pushes one record per piece, each with a
    /// 1-based line number.
    /// </summary>
    internal class ReadLinesOperation : IRequestHandler
    {
        /// <summary>
        /// The declared separator default is a newline, the same value ExecuteReadLines starts
        /// with.
        /// </summary>
        public string GetReadLinesDescription()
        {
            string result = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.contoso.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
            return result;
        }

        public void ExecuteReadLines(ConnectorContext context)
        {
            IFileSystem fileSystem = (FileSystemService)context.GetService("file.service");
            string file;
            try
            {
                file = OperationHelper.Decode(context.MapPath(context.GetInput("file")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new ResultStateException("file:readLine", OperationHelper.GetMessage(ex));
            }
            string fileName;
            // This newline is only the initial value; the separator input replaces it once the
            // file is open.
            string separator = "\n";
            FileStream stream = null;
            string encoding = "";
            try
            {
                fileName = fileSystem.GetFileName(file);
                // The stream is opened before the separator and encoding inputs are read. From
                // here on the finally block is responsible for closing it if anything throws.
                stream = (FileStream)fileSystem.Open(file, "r", false);
                separator = context.GetInput("separator");
                encoding = (context.GetInput("encoding") ?? "UTF-8").ToUpper();
                int count;
                int lineNumber = 1;
                // Reading one byte at a time lets each separator be detected right after its last
                // byte arrives. The cost is one Read call and one array copy per byte.
                byte[] buffer = new byte[1];
                byte[] line = new byte[0];
                while ((count = stream.Read(buffer)) > 0)
                {
                    line = this.ConcatBytes(line, buffer);
                    // The test only checks whether the accumulated bytes end with the encoded
                    // separator, so each new byte is checked once as the tail grows. Example with
                    // separator "\r\n" in UTF-8: after bytes A, B, CR, LF the search returns 2 and
                    // the record is "AB".
                    int separatorPosition = this.FindSeparator(line, separator, encoding);
                    bool found = separatorPosition != -1;
                    if (found)
                    {
                        // Only the bytes before the separator's start are kept, so the separator
                        // is dropped. Data and line are set before each Push, so every pushed
                        // record carries its own pair.
                        context.SetOutput("data", OperationHelper.GetString(this.TakeBytes(line, separatorPosition), encoding));
                        context.SetOutput("line", lineNumber.ToString());
                        context.Push("File read.", "File data for " + fileName);
                        // Resetting to an empty array starts the next piece. The counter advances
                        // only when a separator was found.
                        line = new byte[0];
                        lineNumber++;
                    }
                }
                stream.Close();
                // Setting stream to null after closing tells the finally block not to close it a
                // second time.
                stream = null;
                // The bytes after the last separator are always pushed as a final record. A file
                // ending in the separator therefore yields a last record with empty data, and an
                // empty file yields a single record numbered 1.
                context.SetOutput("data", OperationHelper.GetString(line, encoding));
                context.SetOutput("line", lineNumber.ToString());
                context.Push("File read.", "File data for " + fileName);
            }
            catch (IOException ex2)
            {
                // IOException is rewrapped with code "file:read", the code ReadFileOperation uses,
                // not the "file:readLine" code used for path errors.
                throw new ResultStateException("file:read", OperationHelper.GetMessage(ex2));
            }
            finally
            {
                // Closes the stream only when an exception left it open.
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Returns the index where the separator's encoded bytes begin if data ends with them, and
        /// -1 otherwise. The comparison walks backwards from both ends, and the first mismatch
        /// returns -1 at once.
        /// </summary>
        private int FindSeparator(byte[] data, string separator, string encodingName)
        {
            // The separator is encoded with the file's encoding, so a multi-byte encoding compares
            // multi-byte separator sequences. The encoding lookup and GetBytes are repeated on
            // every call, once per byte read.
            Encoding encoding = Encoding.GetEncoding(encodingName);
            byte[] bytes = encoding.GetBytes(separator);
            int separatorIndex = bytes.Length - 1;
            int dataIndex = data.Length - 1;
            while (separatorIndex >= 0 && dataIndex >= 0)
            {
                bool mismatch = bytes[separatorIndex] != data[dataIndex];
                if (mismatch)
                {
                    return -1;
                }
                separatorIndex--;
                dataIndex--;
            }
            // After the loop, separatorIndex of -1 means every separator byte matched, and
            // dataIndex then points just before the match. Example: data of length 4 ending in a
            // 2-byte separator leaves dataIndex at 1, giving 2. When data is shorter than the
            // separator, the data runs out first and both remaining branches give -1.
            bool matched = separatorIndex == -1;
            int result;
            if (matched)
            {
                result = dataIndex + 1;
            }
            else
            {
                bool dataExhausted = dataIndex == -1;
                if (dataExhausted)
                {
                    result = -1;
                }
                else
                {
                    result = -1;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns first followed by all of second in a new array. The second loop stops when the
        /// array is full, which is exactly after all of second is copied.
        /// </summary>
        private byte[] ConcatBytes(byte[] first, byte[] second)
        {
            byte[] array = new byte[first.Length + second.Length];
            int i;
            for (i = 0; i < first.Length; i++)
            {
                array[i] = first[i];
            }
            int j = 0;
            while (i < array.Length)
            {
                array[i] = second[j];
                i++;
                j++;
            }
            return array;
        }

        /// <summary>
        /// Copies the first length bytes of source into a new array. length must be between 0 and
        /// source.Length, and 0 gives an empty array.
        /// </summary>
        private byte[] TakeBytes(byte[] source, int length)
        {
            byte[] array = new byte[length];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = source[i];
            }
            return array;
        }
    }
    /// <summary>
    /// Encodes the data input and writes it to a file in truncate or append mode, adding the force
    /// flag when it is set.
    /// </summary>
    internal class WriteFileOperation : IRequestHandler
    {
        /// <summary>
        /// Returns fixed XML declaring the force, file, data, mode and encoding inputs and the file
        /// and cdate outputs.
        /// </summary>
        public string GetWriteFileDescription()
        {
            string result = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.contoso.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
            return result;
        }

        public void ExecuteWriteFile(ConnectorContext context)
        {
            IFileAccess fileAccess = (FileSystemService)context.GetService("file.service");
            string file;
            try
            {
                file = OperationHelper.Decode(context.MapPath(context.GetInput("file")), "utf-8");
            }
            catch (Exception ex)
            {
                // Mapping or decoding failures of any type become ResultStateException
                // "file:write".
                throw new ResultStateException("file:write", OperationHelper.GetMessage(ex));
            }
            string fileName;
            try
            {
                // The file name part of the mapped path is taken for the validation below. An
                // IOException here also becomes "file:write".
                fileName = fileAccess.GetFileName(file);
            }
            catch (IOException ex2)
            {
                throw new ResultStateException("file:write", OperationHelper.GetMessage(ex2));
            }
            // A missing mode means truncate. Only the exact, case-sensitive strings "truncate" and
            // "append" have an effect; any other value leaves truncate false and adds no "+".
            string mode = context.GetInput("mode");
            bool modeMissing = mode == null;
            if (modeMissing)
            {
                mode = "truncate";
            }
            bool truncate = false;
            bool isTruncate = mode.Equals("truncate");
            if (isTruncate)
            {
                truncate = true;
            }
            bool append = mode.Equals("append");
            bool force = ParameterParser.ParseBool(context.GetInput("force"));
            string data = context.GetInput("data");
            string encoding = (context.GetInput("encoding") ?? "UTF-8").ToUpper();
            // The open-mode string is built from the flags. Example: mode "append" with force true
            // gives "w+f" with truncate false, while an absent mode with force false gives "w"
            // with truncate true.
            string openMode = "w";
            if (append)
            {
                openMode += "+";
            }
            if (force)
            {
                openMode += "f";
            }
            // A name that is null, zero-length or "." is rejected before any encoding or opening
            // happens.
            bool validName = fileName != null && !fileName.Equals("") && !fileName.Equals(".");
            if (!validName)
            {
                OperationHelper.Fail("The file name specified \"" + fileName + "\" is not a valid file name.");
            }
            try
            {
                // Data is encoded before the file is opened, so an unknown encoding name throws
                // ArgumentException before the file is touched. Encoding.GetBytes throws
                // ArgumentNullException for a null string, and this block catches only
                // IOException.
                byte[] bytes = Encoding.GetEncoding(encoding).GetBytes(data);
                // The whole encoded byte array is written in a single Write call and the stream is
                // then closed.
                FileStream stream = (FileStream)fileAccess.OpenWrite(file, openMode, truncate);
                stream.Write(bytes);
                stream.Close();
            }
            catch (IOException ex3)
            {
                OperationHelper.FailWithCause(ex3, string.Concat(new string[]
                {
                    "Unable to write data to \"",
                    file,
                    "\". Error: ",
                    OperationHelper.GetMessage(ex3),
                    "."
                }));
            }
            // The file output is the mapped path. cdate and the message use separate GetTimestamp
            // calls.
            context.SetOutput("file", file);
            context.SetOutput("cdate", OperationHelper.GetTimestamp());
            context.Push("File write.", string.Concat(new string[]
            {
                "File \"",
                file,
                "\" was created on ",
                OperationHelper.GetTimestamp(),
                "."
            }));
        }
    }
    /// <summary>
    /// Shared helpers for the SimpleDB handlers: input lookup by key suffix, request configuration
    /// from context inputs, and reusable XML input definitions.
    /// </summary>
    internal sealed class SimpleDbSettings
    {
        /// <summary>
        /// Finds the first key whose text after its first four characters equals name and returns
        /// the context input under that full key; when no key matches, name itself is returned.
        /// Example: keys {"sdb:domain"} with name "domain" return the "sdb:domain" input. A key
        /// shorter than four characters makes Substring throw ArgumentOutOfRangeException. The
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        public static string LookupParameter(string name, string[] keys, ConnectorContext context)
        {
            int i = 0;
            string result;
            while (i < keys.Length)
            {
                bool matches = keys[i].Substring(4) == name;
                if (matches)
                {
                    result = context.GetInput(keys[i]);
                    return result;
                }
                i++;
            }
            result = name;
            return result;
        }

        /// <summary>
        /// Copies credentials, timeout, region, recording, firewall, proxy and extra settings from
        /// the context onto one ServiceRequest. Each handler calls it after the platform HTTP
        /// client setting and before SetDomain.
        /// </summary>
        internal static void ApplyConnectionSettings(ConnectorContext context, ServiceRequest request)
        {
            // This Config call comes first, so every later Config call, including the
            // internalconfig entries at the end, runs after it.
            request.Config("MaxTransferredData=0");
            request.SetAccessKey(context.GetInput("accesskey"));
            request.SetSecretKey(context.GetInput("secretkey"));
            // The timeout is passed as an integer parsed from the input.
            request.SetTimeout(ParameterParser.ParseInt(context.GetInput("timeout")));
            // Region names are matched case-insensitively against eight fixed names and turned
            // into Region settings. NORTHERNVIRGINIA sets Region with no value, and an unknown or
            // absent name makes no Region call at all. Example: "oregon" gives "Region=us-west-2".
            string region = context.GetInput("region");
            bool hasRegion = !ConnectorUtil.IsNullOrEmpty(region);
            if (hasRegion)
            {
                bool isNorthernVirginia = StringUtil.EqualsIgnoreCase(region, "NORTHERNVIRGINIA");
                if (isNorthernVirginia)
                {
                    request.Config("Region=");
                }
                else
                {
                    bool isOregon = StringUtil.EqualsIgnoreCase(region, "OREGON");
                    if (isOregon)
                    {
                        request.Config("Region=us-west-2");
                    }
                    else
                    {
                        bool isNorthernCalifornia = StringUtil.EqualsIgnoreCase(region, "NORTHERNCALIFORNIA");
                        if (isNorthernCalifornia)
                        {
                            request.Config("Region=us-west-1");
                        }
                        else
                        {
                            bool isIreland = StringUtil.EqualsIgnoreCase(region, "IRELAND");
                            if (isIreland)
                            {
                                request.Config("Region=eu-west-1");
                            }
                            else
                            {
                                bool isSingapore = StringUtil.EqualsIgnoreCase(region, "SINGAPORE");
                                if (isSingapore)
                                {
                                    request.Config("Region=ap-southeast-1");
                                }
                                else
                                {
                                    bool isSydney = StringUtil.EqualsIgnoreCase(region, "SYDNEY");
                                    if (isSydney)
                                    {
                                        request.Config("Region=ap-southeast-2");
                                    }
                                    else
                                    {
                                        bool isTokyo = StringUtil.EqualsIgnoreCase(region, "TOKYO");
                                        if (isTokyo)
                                        {
                                            request.Config("Region=ap-northeast-1");
                                        }
                                        else
                                        {
                                            bool isSaoPaulo = StringUtil.EqualsIgnoreCase(region, "SAOPAULO");
                                            if (isSaoPaulo)
                                            {
                                                request.Config("Region=sa-east-1");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            string recordToFile = context.GetInput("recordtofile");
            bool hasRecordToFile = !ConnectorUtil.IsNullOrEmpty(recordToFile);
            if (hasRecordToFile)
            {
                // The record path is wrapped in double quotes inside the Config string and
                // inserted exactly as given.
                request.Config("RecordToFile=\"" + recordToFile + "\"");
            }
            // The same fixed user agent is set on every request.
            request.Config("UserAgent=Contoso Data Provider Engine - www.contoso.example");
            bool hasFirewall = !ConnectorUtil.IsNullOrEmpty(context.GetInput("firewall_server"));
            if (hasFirewall)
            {
                // Firewall settings apply only when firewall_server is given, and the firewall
                // state is reset before the type is chosen.
                request.ResetFirewall();
                // The type name is lower-cased and then mapped to a code: tunnel 1, socks4 2,
                // socks5 3, anything else 0. So "SOCKS5" also gives 3.
                string firewallType = context.GetInput("firewall_type").ToLower();
                bool isTunnel = firewallType.Equals("tunnel");
                if (isTunnel)
                {
                    request.SetFirewallType(1);
                }
                else
                {
                    bool isSocks4 = firewallType.Equals("socks4");
                    if (isSocks4)
                    {
                        request.SetFirewallType(2);
                    }
                    else
                    {
                        bool isSocks5 = firewallType.Equals("socks5");
                        if (isSocks5)
                        {
                            request.SetFirewallType(3);
                        }
                        else
                        {
                            request.SetFirewallType(0);
                        }
                    }
                }
                // With code 0 the host, port, user and password inputs are skipped even though a
                // firewall server was given. Each of those is set only when it is non-empty.
                bool firewallEnabled = request.GetFirewallType() != 0;
                if (firewallEnabled)
                {
                    string firewallServer = context.GetInput("firewall_server");
                    bool hasServer = !ConnectorUtil.IsNullOrEmpty(firewallServer);
                    if (hasServer)
                    {
                        request.SetFirewallHost(firewallServer);
                    }
                    string firewallPort = context.GetInput("firewall_port");
                    bool hasPort = !ConnectorUtil.IsNullOrEmpty(firewallPort);
                    if (hasPort)
                    {
                        request.SetFirewallPort(ParameterParser.ParseInt(firewallPort));
                    }
                    string firewallUser = context.GetInput("firewall_user");
                    bool hasUser = !ConnectorUtil.IsNullOrEmpty(firewallUser);
                    if (hasUser)
                    {
                        request.SetFirewallUser(firewallUser);
                    }
                    string firewallPassword = context.GetInput("firewall_password");
                    bool hasPassword = !ConnectorUtil.IsNullOrEmpty(firewallPassword);
                    if (hasPassword)
                    {
                        request.SetFirewallPassword(firewallPassword);
                    }
                }
            }
            bool hasProxy = !ConnectorUtil.IsNullOrEmpty(context.GetInput("proxy_server"));
            if (hasProxy)
            {
                // Proxy settings apply only when proxy_server is given. The proxy state is reset,
                // then the server, optional port, user, password and authorization value are set
                // in that order.
                request.ResetProxy();
                request.SetProxyServer(context.GetInput("proxy_server"));
                string proxyPort = context.GetInput("proxy_port");
                bool hasProxyPort = !ConnectorUtil.IsNullOrEmpty(proxyPort);
                if (hasProxyPort)
                {
                    request.SetProxyPort(ParameterParser.ParseInt(proxyPort));
                }
                string proxyUser = context.GetInput("proxy_user");
                bool hasProxyUser = !ConnectorUtil.IsNullOrEmpty(proxyUser);
                if (hasProxyUser)
                {
                    request.SetProxyUser(proxyUser);
                }
                string proxyPassword = context.GetInput("proxy_password");
                bool hasProxyPassword = !ConnectorUtil.IsNullOrEmpty(proxyPassword);
                if (hasProxyPassword)
                {
                    request.SetProxyPassword(proxyPassword);
                }
                string proxyAuth = context.GetInput("proxy_auth");
                bool hasProxyAuth = !ConnectorUtil.IsNullOrEmpty(proxyAuth);
                if (hasProxyAuth)
                {
                    // The proxy_auth value is appended to the Config string unchanged.
                    request.Config("ProxyAuthorization=" + proxyAuth);
                }
            }
            // Each internalconfig value is passed straight to Config after all other settings, so
            // these entries run last. GetInputCount only decides whether the loop runs; the loop
            // bound comes from GetInputs().GetAttrCount.
            bool hasInternalConfig = context.GetInputCount("internalconfig") > 0;
            if (hasInternalConfig)
            {
                int attrCount = context.GetInputs().GetAttrCount("internalconfig");
                for (int i = 0; i < attrCount; i++)
                {
                    request.Config(context.GetInputAt("internalconfig", i));
                }
            }
        }

        /// <summary>
        /// Region input definition spliced into each SimpleDB description. Its values are the eight
        /// names ApplyConnectionSettings recognizes, and its default is the name that sets Region
        /// with no value.
        /// </summary>
        public static string RegionInputDefinition = "<input name=region desc='The region setting of Amazon SimpleDb.' values='NORTHERNVIRGINIA,OREGON,NORTHERNCALIFORNIA,IRELAND,SINGAPORE,SYDNEY,TOKYO,SAOPAULO' default='NORTHERNVIRGINIA'/>";

        /// <summary>
        /// URL input definition kept as a reusable XML string.
        /// </summary>
        public static string UrlInputDefinition = "<input name=url desc='The url to use when connecting to DynamoDB. This is an override for Region and Domain.'/>";
    }
    /// <summary>
    /// Creates the SimpleDB domain named by the domain input and reports success.
    /// </summary>
    internal class CreateDomainOperation : IRequestHandler
    {
        /// <summary>
        /// The description is built from the shared namespace XML, the credential and domain
        /// inputs, the shared region definition, and fixed timeout, proxy and firewall inputs.
        /// </summary>
        public string GetCreateDomainDescription()
        {
            string result = string.Concat(new string[]
            {
                "<rsb:info desc='Creates a SimpleDb Domain.'>",
                AmazonOperationBase.NamespaceXml,
                "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey /><input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />",
                SimpleDbSettings.RegionInputDefinition,
                "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=success desc='A boolean value indicating whether or not the domain creation was a success.' /></rsb:info>"
            });
            return result;
        }

        /// <summary>
        /// The order is: platform HTTP client first, then connection settings, then the domain,
        /// then the call. With no try block, a failure in CreateDomain propagates as thrown and no
        /// success output is set; no transfer log is written here.
        /// </summary>
        public void ExecuteCreateDomain(ConnectorContext context)
        {
            ServiceRequest request = new ServiceRequest();
            bool usePlatformClient = ConnectorUtil.UsePlatformHttpClient();
            if (usePlatformClient)
            {
                ConnectorUtil.InitializePlatformHttp(context, null);
                request.Config("UsePlatformHTTPClient=true");
            }
            SimpleDbSettings.ApplyConnectionSettings(context, request);
            request.SetDomain(context.GetInput("domain"));
            request.CreateDomain();
            context.SetOutput("success", "true");
            context.Push("Domain Created", context.GetInput("domain"));
        }
    }
    /// <summary>
    /// Deletes the named attributes of one item and echoes the domain, item and attribute names as
    /// outputs.
    /// </summary>
    internal class DeleteAttributesOperation : IRequestHandler
    {
        /// <summary>
        /// Set to the context at the start of each call.
        /// </summary>
        private ConnectorContext currentContext;

        public string GetDeleteAttributesDescription()
        {
            string result = string.Concat(new string[]
            {
                "<rsb:info desc='Deletes the specified attributes from a SimpleDb Domain.'>",
                AmazonOperationBase.NamespaceXml,
                "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey /><input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />",
                SimpleDbSettings.RegionInputDefinition,
                "<input name=itemname        desc='A unique item name for the row.' required=true /><input name=attrs#          desc='The names from the attributes to delete.' required=true /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=domain         desc='The affected domain.' /><output name=meta:itemname  desc='The affected item.' /><output name=attrs#         desc='The attributes deleted.' /><output name=success        desc='A boolean value indicating whether or not the attribute deletion was successful.' /></rsb:info>"
            });
            return result;
        }

        public void ExecuteDeleteAttributes(ConnectorContext context)
        {
            this.currentContext = context;
            ServiceRequest request = new ServiceRequest();
            // TransferredRequest is turned on before any other setting, and WriteTransferLog is
            // called on both the success path and the failure path below.
            request.Config("TransferredRequest=On");
            bool usePlatformClient = ConnectorUtil.UsePlatformHttpClient();
            if (usePlatformClient)
            {
                ConnectorUtil.InitializePlatformHttp(context, null);
                request.Config("UsePlatformHTTPClient=true");
            }
            SimpleDbSettings.ApplyConnectionSettings(context, request);
            request.SetDomain(context.GetInput("domain"));
            // Every attrs value is added to the request in input order. GetInputCount is evaluated
            // again on each pass.
            for (int i = 0; i < context.GetInputCount("attrs"); i++)
            {
                request.AddAttribute(context.GetInputAt("attrs", i));
            }
            try
            {
                request.DeleteAttributes(context.GetInput("itemname"));
                // The transfer log is written right after the deletion, before any output is set.
                AmazonOperationBase.WriteTransferLog(context, request);
                context.SetOutput("domain", context.GetInput("domain"));
                context.SetOutput("meta:itemname", context.GetInput("itemname"));
                for (int i = 0; i < context.GetInputCount("attrs"); i++)
                {
                    // The "attrs#" output is set once per attribute name, echoing the inputs
                    // rather than anything returned by the service.
                    context.SetOutput("attrs#", context.GetInputAt("attrs", i));
                }
                context.SetOutput("success", "true");
                // The message names the item, and the second Push argument is null.
                context.Push("Attributes successfully deleted for itemname " + context.GetInput("itemname"), null);
            }
            catch (Exception ex)
            {
                // The transfer log is written before the exception is wrapped in
                // ConnectorException, so failed requests are logged as well.
                AmazonOperationBase.WriteTransferLog(context, request);
                throw new ConnectorException(ex);
            }
        }
    }
    /// <summary>
    /// Deletes the SimpleDB domain named by the domain input, following the same sequence as
    /// CreateDomainOperation.
    /// </summary>
    internal class DeleteDomainOperation : IRequestHandler
    {
        public string GetDeleteDomainDescription()
        {
            string result = string.Concat(new string[]
            {
                "<rsb:info desc='Deletes a SimpleDb Domain. Note that calling this operation on a domain that does not exist will not result in an error response.'>",
                AmazonOperationBase.NamespaceXml,
                "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey /><input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />",
                SimpleDbSettings.RegionInputDefinition,
                "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=success desc='A boolean value indicating whether or not the domain deletion was a success.' /></rsb:info>"
            });
            return result;
        }

        /// <summary>
        /// There is no try block and no transfer log. success is set only after DeleteDomain
        /// returns.
        /// </summary>
        public void ExecuteDeleteDomain(ConnectorContext context)
        {
            ServiceRequest request = new ServiceRequest();
            bool usePlatformClient = ConnectorUtil.UsePlatformHttpClient();
            if (usePlatformClient)
            {
                ConnectorUtil.InitializePlatformHttp(context, null);
                request.Config("UsePlatformHTTPClient=true");
            }
            SimpleDbSettings.ApplyConnectionSettings(context, request);
            request.SetDomain(context.GetInput("domain"));
            request.DeleteDomain();
            context.SetOutput("success", "true");
            context.Push("Domain deleted", context.GetInput("domain"));
        }
    }
    /// <summary>
    /// Deletes a whole item by calling DeleteAttributes with only the item name; no AddAttribute
    /// calls are made first.
    /// </summary>
    internal class DeleteItemOperation : IRequestHandler
    {
        public string GetDeleteItemDescription()
        {
            string result = string.Concat(new string[]
            {
                "<rsb:info desc='Deletes an entire item from a SimpleDb Domain.'>",
                AmazonOperationBase.NamespaceXml,
                "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey /><input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />",
                SimpleDbSettings.RegionInputDefinition,
                "<input name=itemname    desc='A unique item name for the row.' required=true /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=success    desc='A boolean value indicating whether or not the delete was successful.' /></rsb:info>"
            });
            return result;
        }

        public void ExecuteDeleteItem(ConnectorContext context)
        {
            ServiceRequest request = new ServiceRequest();
            // Follows the DeleteAttributesOperation pattern: transfer recording on, the log
            // written on success before outputs, and on failure before wrapping in
            // ConnectorException.
            request.Config("TransferredRequest=On");
            bool usePlatformClient = ConnectorUtil.UsePlatformHttpClient();
            if (usePlatformClient)
            {
                ConnectorUtil.InitializePlatformHttp(context, null);
                request.Config("UsePlatformHTTPClient=true");
            }
            SimpleDbSettings.ApplyConnectionSettings(context, request);
            request.SetDomain(context.GetInput("domain"));
            try
            {
                request.DeleteAttributes(context.GetInput("itemname"));
                AmazonOperationBase.WriteTransferLog(context, request);
                context.SetOutput("success", "true");
                context.Push("Item deleted", context.GetInput("itemname"));
            }
            catch (Exception ex)
            {
                AmazonOperationBase.WriteTransferLog(context, request);
                throw new ConnectorException(ex);
            }
        }
    }
}
