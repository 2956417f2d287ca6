/*
 * Implements file operations: directory listing, directory creation, moving, whole-file reading,
 * separator-based reading, receiving uploaded content and writing. Each is a class whose QS
 * returns an XML block describing its inputs and outputs and whose Va does the work. Every Va
 * takes the file service from item.OX("file.service") and resolves its path input through item.OJ,
 * plus Mrk.q with "utf-8" in every class except MrU. Each result is reported as a group of item.kV
 * values closed by one item.kO call. Mrv and MrH keep per-call state in fields that their
 * recursive helpers share.
 */
using System;
using System.IO;
using System.Text;

namespace taldeza
{
    class Mrv : qW, UU
    {
        /// <summary>
        /// Item saved by Va so PushEntries can report entries during recursion.
        /// </summary>
        private MLN cfg;

        public string QS()
        {
            string description = "Lists the files and directories in the specified path.";
            string info = "<rsb:info desc='" + description +
                "'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
            return info;
        }

        /// <summary>
        /// A fileordir value of "files" clears includeDirs and "dirs" clears includeFiles; any
        /// other value, including a missing one, lists both kinds.
        /// </summary>
        public void Va(MLN item)
        {
            this.cfg = item;
            MWy fileService = (MWD)item.OX("file.service");
            string path;
            try
            {
                // A failure while resolving the path is rethrown as MSt tagged file:listDir.
                path = Mrk.q(item.OJ(item.OL("path")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new MSt("file:listDir", Mrk.s(ex));
            }
            string fileOrDir = item.OL("fileordir");
            if (fileOrDir == null)
            {
                fileOrDir = "";
            }
            if (fileOrDir.Equals("files"))
            {
                this.includeDirs = false;
            }
            else if (fileOrDir.Equals("dirs"))
            {
                this.includeFiles = false;
            }
            this.mask = item.OL("mask");
            this.recurse = MxE.W(item.OL("recurse"));
            // A path containing * or ? carries its own mask. When no separate mask was given, or
            // it is *, the raw path input is split at its last Myc.v(): the part before is
            // resolved through item.OJ as the directory and the part after becomes the mask. A
            // trailing Myc.v() is handled first so the split lands before the final segment.
            // Giving both a wildcard path and a mask is reported through Mrk.d.
            if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1)
            {
                if (this.mask == null || this.mask.Equals("*"))
                {
                    string rawPath = item.OL("path");
                    if (rawPath.EndsWith(Myc.v()))
                    {
                        rawPath = MyN.F(rawPath, 0, rawPath.Length - 1);
                    }
                    int separatorIndex = rawPath.LastIndexOf(Myc.v());
                    if (separatorIndex != -1)
                    {
                        path = item.OJ(MyN.F(rawPath, 0, separatorIndex));
                        this.mask = MyN.F(rawPath, separatorIndex + Myc.v().Length, rawPath.Length);
                    }
                    else
                    {
                        Mrk.d("Can't find parent path and mask");
                    }
                }
                else
                {
                    Mrk.d("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }
            }
            try
            {
                // The path must pass fileService.aC and its ag result must be "dir" before
                // listing.
                if (!fileService.aC(path, ""))
                {
                    Mrk.d("The source path \"" + path + "\" specified does not exist.");
                }
                else if (!fileService.ag(path, "").Equals("dir"))
                {
                    Mrk.d("The source path \"" + path + "\" specified is not a valid directory.");
                }
                this.ListEntries(path, fileService);
            }
            catch (IOException ex)
            {
                Mrk.h(ex, "Unable to list directory \"" + path + "\". Error: " + Mrk.s(ex) + ".");
            }
        }

        public void VQ(MIt settings)
        {
        }

        /// <summary>
        /// Within one directory, files found for the mask are reported first, then directories
        /// found for it, then each subdirectory is descended into depth-first. The recursion asks
        /// Sw for subdirectories with "*" rather than the mask, so descent does not depend on the
        /// mask.
        /// </summary>
        private void ListEntries(string path, MWy fileService)
        {
            if (this.includeFiles)
            {
                this.PushEntries(fileService.Sw(path, this.mask, "file"));
            }
            if (this.includeDirs)
            {
                this.PushEntries(fileService.Sw(path, this.mask, "dir"));
            }
            if (this.recurse)
            {
                Mtz[] directories = fileService.Sw(path, "*", "dir");
                if (directories != null)
                {
                    for (int i = 0; i < directories.Length; i++)
                    {
                        this.ListEntries(directories[i].b, fileService);
                    }
                }
            }
        }

        /// <summary>
        /// A null array is ignored. Each entry's values go through cfg.kV, followed by one cfg.kO
        /// call whose title is the full name and whose text tags the name as directory or file.
        /// </summary>
        private void PushEntries(Mtz[] entries)
        {
            if (entries == null)
            {
                return;
            }
            for (int i = 0; i < entries.Length; i++)
            {
                this.cfg.kV("name", entries[i].l);
                this.cfg.kV("fullname", entries[i].b);
                string extension = "";
                // The extension starts at the last dot, via MyN.s. A name without a dot gets an
                // empty string, and a name such as .profile has dot index 0.
                int dotIndex = entries[i].l.LastIndexOf('.');
                if (dotIndex >= 0)
                {
                    extension = MyN.s(entries[i].l, dotIndex);
                }
                this.cfg.kV("extension", extension);
                this.cfg.kV("ctime", entries[i].k);
                this.cfg.kV("atime", entries[i].h);
                this.cfg.kV("mtime", entries[i].a);
                this.cfg.kV("attributes", entries[i].f);
                // Only entries whose type is "file" report their size; directories and anything
                // else report 0.
                this.cfg.kV("size", entries[i].X.Equals("file") ? entries[i].N + "" : "0");
                this.cfg.kV("isdir", entries[i].X.Equals("dir") ? "true" : "false");
                // The guid joins the full name and the entry's M value with a hyphen.
                this.cfg.kV("rss:guid", entries[i].b + "-" + entries[i].M);
                this.cfg.kO(entries[i].b, entries[i].l + (entries[i].X.Equals("dir") ? " (directory)" : " (file)"));
            }
        }

        /// <summary>
        /// Listing options set by Va and read by ListEntries throughout its recursion.
        /// </summary>
        private bool includeFiles = true;
        private bool includeDirs = true;
        private bool recurse = false;
        private string mask = "*";
    }

    class Mro : qW
    {
        public string QS()
        {
            string description = "Creates the directory specified by the path.";
            string info = "<rsb:info desc='" + description +
                "'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
            return info;
        }

        public void Va(MLN item)
        {
            MWy fileService = (MWD)item.OX("file.service");
            string path;
            try
            {
                path = Mrk.q(item.OJ(item.OL("path")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new MSt("file:MakeDir", Mrk.s(ex));
            }
            // The force input adds the "f" option passed to fileService.am.
            string options = "";
            if (MxE.W(item.OL("force")))
            {
                options += "f";
            }
            // Checked after resolution, so an input that resolves to null or empty is reported
            // through Mrk.d.
            if (path == null || path.Equals(""))
            {
                Mrk.d("Directory could not be created because invalid path was specified.");
            }
            try
            {
                fileService.am(path, options);
            }
            catch (IOException ex)
            {
                // An IOException from am is reported through Mrk.d with the path and message.
                string error = Mrk.s(ex);
                Mrk.d("Unable to create directory to \"" + path + "\". Error: " + error + ".");
            }
            item.kV("path", path);
            item.kV("cdate", Mrk.s());
            item.kO("Directory creation.", "Directory \"" + path + "\" was created on " + Mrk.s() + ".");
        }
    }

    class MrH : qW
    {
        public string QS()
        {
            string description = "Moves a file or directory to the path specified.";
            string info = "<rsb:info desc='" + description +
                "'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
            return info;
        }

        /// <summary>
        /// A source whose ag type is "file" is moved as a file, and any other existing source as a
        /// directory. The fields item, force, fileService and sourcePath are set here first because
        /// MoveFile and MoveDirectory read them, and isFile is reset on every call.
        /// </summary>
        public void Va(MLN item)
        {
            this.item = item;
            this.isFile = false;
            this.force = MxE.W(item.OL("force"));
            string source, destination;
            try
            {
                source = Mrk.q(item.OJ(item.OL("source")), "utf-8");
                destination = Mrk.q(item.OJ(item.OL("destination")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new MSt("file:move", Mrk.s(ex));
            }
            // Source and destination are compared as exact strings after resolution.
            if (source.Equals(destination))
            {
                Mrk.d("The source path must be different from the destination.");
            }
            MWy fileService = (MWD)item.OX("file.service");
            this.fileService = fileService;
            this.sourcePath = source;
            try
            {
                if (fileService.aC(this.sourcePath, ""))
                {
                    if (fileService.ag(this.sourcePath, "").Equals("file"))
                    {
                        this.isFile = true;
                    }
                }
                else
                {
                    Mrk.d("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
                }
            }
            catch (IOException ex)
            {
                throw new MSt("file:move", Mrk.s(ex));
            }
            if (this.isFile)
            {
                // For a file move, the destination's parent is the text before its last Myc.v(); a
                // destination without a separator skips the parent check. A missing parent is
                // created with the "f" option only when force is set; otherwise Mrk.d reports it.
                string parentDirectory = destination;
                int separatorIndex = parentDirectory.LastIndexOf(Myc.v());
                if (separatorIndex != -1)
                {
                    parentDirectory = MyN.F(parentDirectory, 0, separatorIndex);
                }
                try
                {
                    if (separatorIndex != -1 && !fileService.aC(parentDirectory, ""))
                    {
                        if (this.force)
                        {
                            fileService.am(parentDirectory, "f");
                        }
                        else
                        {
                            Mrk.d("The destination directory \"" + parentDirectory + "\" does not exist.");
                        }
                    }
                    this.MoveFile(this.sourcePath, destination);
                }
                catch (IOException ex)
                {
                    Mrk.h(ex, "Unable to move file \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + Mrk.s(ex) + ".");
                }
            }
            else
            {
                try
                {
                    // A directory source cannot go into an existing file. A missing destination
                    // directory is created only under force.
                    if (fileService.ag(destination, "").Equals("file") && fileService.aC(destination, ""))
                    {
                        Mrk.d("The source specfied can be one or more files which cannot be moved to a single file.");
                    }
                    if (!fileService.aC(destination, ""))
                    {
                        if (this.force)
                        {
                            fileService.am(destination, "f");
                        }
                        else
                        {
                            Mrk.d("The destination directory \"" + destination + "\" does not exist.");
                        }
                    }
                    this.MoveDirectory(this.sourcePath, destination);
                }
                catch (Exception ex)
                {
                    Mrk.h(ex, "Unable to move directory \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + Mrk.s(ex) + ".");
                }
            }
        }

        /// <summary>
        /// Moves one file, with the "f" option when force is set, then reports source and
        /// destination as one record titled by the source path.
        /// </summary>
        private void MoveFile(string source, string destination)
        {
            this.fileService.Sf(source, destination, this.force ? "f" : "");
            this.item.kV("source", source);
            this.item.kV("destination", destination);
            this.item.kO(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + Mrk.s() + ".");
        }

        /// <summary>
        /// Moves a tree by recreating it. The destination is created with "f" regardless of force,
        /// and every entry Sw lists under source is moved to destination + Myc.v() + its name. The
        /// source is then removed with aR. Each file yields a record from MoveFile, each
        /// subdirectory yields its own record after all of its contents, and the top-level
        /// directory gets none.
        /// </summary>
        private void MoveDirectory(string source, string destination)
        {
            this.fileService.am(destination, "f");
            Mtz[] entries = this.fileService.Sw(source, "*", "all");
            for (int i = 0; i < entries.Length; i++)
            {
                Mtz entry = entries[i];
                string target = destination + Myc.v() + entry.l;
                if (entry.X.Equals("dir"))
                {
                    this.MoveDirectory(entry.b, target);
                    this.item.kV("source", entry.b);
                    this.item.kV("destination", target);
                    this.item.kO(entry.b, "Directory \"" + entry.b + "\" was moved to \"" + target + "\" on " + Mrk.s() + ".");
                }
                else if (entry.X.Equals("file"))
                {
                    MoveFile(entry.b, target);
                }
            }
            this.fileService.aR(source, "");
        }

        /// <summary>
        /// Per-call state shared by Va, MoveFile and MoveDirectory.
        /// </summary>
        internal string sourcePath = null;
        internal bool isFile = false, force = false;
        internal MLN item = null;
        internal MWy fileService = null;
    }

    class Mrp : qW
    {
        public string QS()
        {
            string description = "Reads a text file and pushes the data out.";
            string info = "<rsb:info desc='" + description +
                "'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
            return info;
        }

        public void Va(MLN item)
        {
            MWj fileService = (MWD)item.OX("file.service");
            string path;
            try
            {
                path = Mrk.q(item.OJ(item.OL("file")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new MSt("file:read", Mrk.s(ex));
            }
            string fileName, data = "";
            string encoding = null;
            try
            {
                fileName = fileService.OS(path);
                // The encoding input defaults to UTF-8 and is uppercased before Mrk.s decodes the
                // bytes with it.
                encoding = (item.OL("encoding") ?? "UTF-8").ToUpper();
                MLG stream = (MLG)fileService.SO(path, "r", false);
                int count;
                byte[] content = new byte[0];
                byte[] buffer = new byte[2046];
                // Reads in 2046-byte chunks until Om returns -1, appending only the first count
                // bytes of each chunk, so a short final read carries no stale bytes from the
                // previous one. The whole file is decoded at once, so a multi-byte character split
                // across chunks still decodes.
                while ((count = stream.Om(buffer)) > -1)
                {
                    content = this.AppendBytes(content, buffer, count);
                }
                data = Mrk.s(content, encoding);
                stream.OS();
            }
            catch (IOException ex)
            {
                throw new MSt("file:read", Mrk.s(ex));
            }
            item.kV("data", data);
            item.kO("File read.", "File data for " + fileName);
        }

        /// <summary>
        /// Returns a new array holding existing followed by the first count bytes of buffer; 3
        /// existing bytes and a count of 2 give 5 bytes.
        /// </summary>
        private byte[] AppendBytes(byte[] existing, byte[] buffer, int count)
        {
            byte[] result = new byte[existing.Length + count];
            int position;
            for (position = 0; position < existing.Length; position++)
            {
                result[position] = existing[position];
            }
            for (int i = 0; i < count; i++)
            {
                result[position] = buffer[i];
                position++;
            }
            return result;
        }
    }

    class Mrq : qW
    {
        public string QS()
        {
            string description = "Reads a text file and pushes the data out.";
            string info = "<rsb:info desc='" + description +
                "'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
            return info;
        }

        /// <summary>
        /// Emits one record per separator-terminated line, with data and a 1-based line number. A
        /// final record follows for whatever comes after the last separator, and it is empty when
        /// the file ends with the separator. A file with no separator yields a single record
        /// numbered 1.
        /// </summary>
        public void Va(MLN item)
        {
            MWy fileService = (MWD)item.OX("file.service");
            string path;
            try
            {
                path = Mrk.q(item.OJ(item.OL("file")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new MSt("file:readLine", Mrk.s(ex));
            }
            string fileName;
            string separator = "\n";
            MLG stream = null;
            string encoding = "";
            try
            {
                fileName = fileService.OS(path);
                stream = (MLG)fileService.SO(path, "r", false);
                // The separator input replaces the "\n" default outright.
                separator = item.OL("separator");
                encoding = (item.OL("encoding") ?? "UTF-8").ToUpper();
                int count;
                int lineNumber = 1;
                // Reading one byte at a time detects the separator as soon as its last byte
                // arrives, with no look-ahead.
                byte[] buffer = new byte[1];
                byte[] line = new byte[0];
                while ((count = stream.Om(buffer)) != -1)
                {
                    line = this.Concat(line, buffer);
                    int separatorIndex = this.FindSeparator(line, separator, encoding);
                    if (separatorIndex != -1)
                    {
                        // The separator bytes are cut off before decoding, and the buffer starts
                        // afresh for the next line.
                        item.kV("data", Mrk.s(this.Truncate(line, separatorIndex), encoding));
                        item.kV("line", lineNumber.ToString());
                        item.kO("File read.", "File data for " + fileName);
                        line = new byte[0];
                        lineNumber++;
                    }
                }
                stream.OS();
                // Nulling the stream after closing it keeps the finally block from closing it
                // again. If an exception leaves before this point, the finally block does the
                // closing.
                stream = null;
                item.kV("data", Mrk.s(line, encoding));
                item.kV("line", lineNumber.ToString());
                item.kO("File read.", "File data for " + fileName);
            }
            catch (IOException ex)
            {
                throw new MSt("file:read", Mrk.s(ex));
            }
            finally
            {
                if (stream != null)
                {
                    stream.OS();
                }
            }
        }

        /// <summary>
        /// Checks whether data ends with the separator encoded in encodingName, comparing byte by
        /// byte from the end, and returns where the separator starts or -1. With separator \r\n in
        /// UTF-8 (13, 10) and data a b 13 10, indices 1 and 0 match data 3 and 2, the loop ends
        /// with dataIndex 1, and the result is 2. Data shorter than the separator ends with
        /// dataIndex -1 and gives -1.
        /// </summary>
        private int FindSeparator(byte[] data, string separator, string encodingName)
        {
            Encoding encoding = Encoding.GetEncoding(encodingName);
            byte[] separatorBytes = encoding.GetBytes(separator);
            int separatorIndex = -1;
            int dataIndex = 0;
            separatorIndex = separatorBytes.Length - 1;
            dataIndex = data.Length - 1;
            for (; separatorIndex >= 0 && dataIndex >= 0; separatorIndex--, dataIndex--)
            {
                if (separatorBytes[separatorIndex] != data[dataIndex])
                {
                    return -1;
                }
            }
            if (separatorIndex == -1)
            {
                return dataIndex + 1;
            }
            else if (dataIndex == -1)
            {
                return -1;
            }
            else
            {
                return -1;
            }
        }

        private byte[] Concat(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            for (int i = 0; i < first.Length; i++)
            {
                result[i] = first[i];
            }
            for (int i = 0; i < second.Length; i++)
            {
                result[first.Length + i] = second[i];
            }
            return result;
        }

        /// <summary>
        /// Copies the first length bytes; length must not exceed data.Length.
        /// </summary>
        private byte[] Truncate(byte[] data, int length)
        {
            byte[] result = new byte[length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = data[i];
            }
            return result;
        }
    }

    class MrU : qW
    {
        public string QS()
        {
            string description = "Receives a file from the request.";
            string info = "<rsb:info desc='" + description +
                "'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='File' desc='The name of the file being received.' required='true' /><input name='Data' desc='The file contents.  This input must be the last field in the form.' /><input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' /><input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/><output name='File' desc='The full path of the file written.'/></rsb:info>";
            return info;
        }

        public void Va(MLN item)
        {
            MWj fileService = (MWD)item.OX("file.service");
            // Unlike the other handlers, the path goes through item.OJ only, without Mrk.q.
            string path = item.OJ(item.OL("File"));
            MLG output = null;
            try
            {
                // The output is opened before either input source is checked.
                output = (MLG)fileService.SY(path, "w", true);
                MAj context = MUx.h();
                MAy request = context.Op();
                string readFromRequest = item.OL("ReadFromRequest");
                // When ReadFromRequest matches "true" via MyN.K, the request body is copied in 64
                // KiB chunks until SB returns zero or less, and the data input is ignored.
                if (readFromRequest != null && MyN.K(readFromRequest, "true"))
                {
                    MLG input = request.YV();
                    byte[] buffer = new byte[65536];
                    int count;
                    while ((count = input.SB(buffer, 0, buffer.Length)) > 0)
                    {
                        output.ST(buffer, 0, count);
                    }
                }
                else
                {
                    // Otherwise the data input must be non-empty. It is taken as UTF-8 bytes and,
                    // when the encoding input matches base64, handed to MtF.FJ before writing.
                    string data = item.OL("data");
                    if (data == null || data.Length == 0)
                    {
                        throw new MSt("file:Receive", "File contents must be specified.");
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(data);
                    string transferEncoding = item.OL("encoding");
                    if (transferEncoding != null && MyN.K(transferEncoding, "base64"))
                    {
                        bytes = MtF.FJ(bytes);
                    }
                    output.ST(bytes, 0, bytes.Length);
                }
                item.kV("file", path);
                item.kO("Receive file.", "File \"" + path + "\" was uploaded.");
            }
            catch (IOException ioe)
            {
                throw new MSt("file:Receive", "Unable to write data to \"" + path + "\". Error: " + ioe.Message + ".");
            }
            finally
            {
                if (output != null)
                {
                    // Close failures are swallowed so they cannot replace an exception already
                    // leaving the try block.
                    try
                    {
                        output.OS();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
    }

    class Mrr : qW
    {
        public string QS()
        {
            string description = "Write encoded data to a file.";
            string info = "<rsb:info desc='" + description +
                "'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
            return info;
        }

        public void Va(MLN item)
        {
            MWj fileService = (MWD)item.OX("file.service");
            string path;
            try
            {
                path = Mrk.q(item.OJ(item.OL("file")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new MSt("file:write", Mrk.s(ex));
            }
            string fileName;
            try
            {
                fileName = fileService.OS(path);
            }
            catch (IOException ex)
            {
                throw new MSt("file:write", Mrk.s(ex));
            }
            // Mode defaults to truncate. The options string starts with w, gains + for append and
            // f for force, and truncate is passed separately to SY. So mode append with force true
            // gives w+f with truncate false, while an unrecognised mode gives w with truncate
            // false.
            string mode = item.OL("mode");
            bool truncate = false;
            if (mode == null)
            {
                mode = "truncate";
            }
            truncate = mode.Equals("truncate") ? true : false;
            bool append = (mode.Equals("append")) ? true : false;
            bool force = MxE.W(item.OL("force"));
            string data = item.OL("data");
            string encoding = (item.OL("encoding") ?? "UTF-8").ToUpper();
            string options = "w";
            if (append)
            {
                options += "+";
            }
            if (force)
            {
                options += "f";
            }
            // A file name that is null, empty or "." is reported through Mrk.d before anything is
            // opened.
            if (fileName == null || fileName.Equals("") || fileName.Equals("."))
            {
                Mrk.d("The file name specified \"" + fileName + "\" is not a valid file name.");
            }
            MLG output = null;
            try
            {
                // Encoding.GetEncoding throws ArgumentException for an unknown name, and this
                // catch, limited to IOException, does not take it. The text is fully encoded
                // before the file is opened.
                byte[] bytes = Encoding.GetEncoding(encoding).GetBytes(data);
                output = (MLG)fileService.SY(path, options, truncate);
                output.OC(bytes);
                output.OS();
            }
            catch (IOException ex)
            {
                string error = Mrk.s(ex);
                Mrk.h(ex, "Unable to write data to \"" + path + "\". Error: " + error + ".");
            }
            item.kV("file", path);
            item.kV("cdate", Mrk.s());
            item.kO("File write.", "File \"" + path + "\" was created on " + Mrk.s() + ".");
        }
    }
}
