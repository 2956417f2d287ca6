/*
 * Implements file operations (delete, list, make directory, move, read whole, read by separator,
 * write) and database connection pieces for one provider. Each file operation class has two
 * methods. PX returns an info block declaring its inputs and outputs. Pq reads inputs through
 * context.MC, runs the work against the object that context.MR("file.service") returns, and emits
 * each result with one or more context.hN calls followed by a context.hA call. The rest picks a
 * credential loader from connection settings, caches fetched cloud credentials per connection
 * identity in a shared static map, registers the provider's capabilities, and resolves query
 * schemas through a server-side cursor.
 */
using System;
using System.IO;
using System.Text;

namespace frp200W
{
    /// <summary>
    /// Deletes a file, or a directory together with everything below it, and emits one record for
    /// each item removed.
    /// </summary>
    internal class JPW : dH
    {
        internal PTk context;
        /// <summary>
        /// Returns the operation's fixed description: one required input, file, and one output
        /// carrying the deleted name.
        /// </summary>
        public string PX()
        {
            string xml = "<rsb:info desc='Deletes a file or directory.'>" + "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" + "<input name=file desc='The name of the file or directory to be deleted.' required=true/>" + "<output name=file desc='The name of the file or directory that got deleted.'/>" + "</rsb:info>";

            return xml;
        }

        /// <summary>
        /// Decodes the file input, checks that the path exists, and uses its type from service.hh
        /// to choose the branch. A type other than "file" or "dir" deletes nothing and emits
        /// nothing.
        /// </summary>
        public void Pq(PTk context)
        {
            this.context = context;
            // The service is cast to Poy and then held as PoG, so the object registered under
            // "file.service" has to be a Poy.
            PoG service = (Poy)context.MR("file.service");
            string file;
            try
            {
                // Every failure while decoding the input is wrapped in ll with the operation tag
                // and the message from JPc.V.
                file = JPc.o(context.Mv(context.MC("file")), "utf-8");
            }
            catch (Exception E)
            {
                throw new ll("file:delete", JPc.V(E));
            }
            string type = "";
            bool exists;
            try
            {
                // A missing path is reported through JPc.g before hh is asked for a type;
                // IOExceptions from either call are wrapped in ll.
                exists = service.hP(file, "");
                if (!exists)
                    JPc.g("The specified file or directory \"" + file + "\" could not be found.");
                type = service.hh(file, "");
            }
            catch (IOException Ex)
            {
                throw new ll("file:delte", JPc.V(Ex));
            }
            if (type.Equals("file"))
            {
                try
                {
                    service.hy(file, "");
                    context.hN("file", file);
                    context.hA("File delete.", "Deleted file \"" + file + "\".");
                }
                catch (IOException Ioe)
                {
                    JPc.g("The specified file \"" + file + "\" could not be deleted.");
                }
            }
            else if (type.Equals("dir"))
            {
                // The contents are removed before the directory itself, and each removed child
                // gets its own output record ahead of the record for this directory.
                DeleteChildren(file);
                try
                {
                    service.hy(file, "");
                    context.hN("file", file);
                    context.hA("Directory delete", "Deleted directory \"" + file + "\".");
                }
                catch (IOException Ioe)
                {
                    JPc.g("The specified directory \"" + file + "\" could not be deleted.");
                }
            }

        }

        /// <summary>
        /// Clears a directory bottom-up. It deletes the files, then recurses into each
        /// subdirectory, then deletes the subdirectories, which have been emptied by then.
        /// </summary>
        private void DeleteChildren(string dir)
        {
            PoG service = (Poy)context.MR("file.service");
            try
            {
                // DeleteFiles is reused for both listings; it emits a record for each item and
                // picks its wording from the item's G field.
                DeleteFiles(service.TG(dir, "*", "file"));

                PoE[] dirs = service.TG(dir, "*", "dir");

                for (int l = 0; l < dirs.Length; l++)
                    DeleteChildren(dirs[l].b);

                // The directory list is fetched a second time after the recursion rather than
                // reusing dirs; by now each of those directories has had its contents processed.
                DeleteFiles(service.TG(dir, "*", "dir"));
            }
            catch (IOException Ex)
            {
                throw new ll("file:delete", JPc.V(Ex));
            }
        }

        /// <summary>
        /// Deletes each entry with service.hy and emits a "file" output plus a record per entry. A
        /// failure on one entry goes to JPc.g inside the loop, so the remaining entries are still
        /// attempted.
        /// </summary>
        private void DeleteFiles(PoE[] fi)
        {
            PoG service = (Poy)context.MR("file.service");
            for (int l = 0; l < fi.Length; l++)
            {
                PoE item = fi[l];
                // Only changes the wording of the record text; the delete call is the same for
                // files and directories.
                bool obIsDir = item.G.Equals("dir");
                try
                {
                    service.hy(item.b, "");
                    context.hN("file", item.b);
                    context.hA(item.b, "Deleted " + (obIsDir ? "directory " : "file \"") + item.b + "\".");
                }
                catch (IOException Ioe)
                {
                    JPc.g("The specified directory \"" + item.b + "\" could not be deleted.");
                }
            }
        }
    }
    /// <summary>
    /// Lists the entries of a directory, optionally filtered by a mask, limited to files or to
    /// directories, and recursing. Pq stores the options in instance fields, and DirList and
    /// ListFiles read them from there.
    /// </summary>
    internal class JPQ : dH, kP
    {
        public string PX()
        {
            string xml = "<rsb:info desc='Lists the files and directories in the specified path.'>" + 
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
            return xml;
        }

        /// <summary>
        /// Resolves the path and options, works out a mask embedded in the path when there is one,
        /// checks that the path is an existing directory, and then walks it with DirList.
        /// </summary>
        public void Pq(PTk context)
        {
            this.context = context;
            PoG service = (Poy)context.MR("file.service");
            string path;
            try
            {
                path = JPc.o(context.Mv(context.MC("path")), "utf-8");
            }
            catch (Exception E)
            {
                throw new ll("file:listDir", JPc.V(E));
            }
            // A null fileordir is treated as empty, so any value other than "files" or "dirs"
            // lists both kinds of entry.
            string ft = context.MC("fileordir");
            if (ft == null)
                ft = "";
            if (ft.Equals("files"))
                listDirs = false;
            else if (ft.Equals("dirs"))
                listFiles = false;

            // mask stays null when no mask input is given; the check below treats null and "*"
            // alike as "not passed in".
            mask = context.MC("mask");
            recurse = JWT.b(context.MC("recurse"));

            // A '*' or '?' anywhere in the path means the last segment of the path is a wildcard
            // pattern rather than a directory name.
            bool mask_exists = (path.IndexOf('*') != -1) || (path.IndexOf('?') != -1);
            if (mask_exists)
            {
                // The mask is inferred only when no explicit mask other than "*" was given. Giving
                // a real mask together with a wildcard path is rejected.
                if (!(mask != null && !mask.Equals("*")))
                {
                    //mask not passed in
                    //infer it from the path
                    string P = context.MC("path");
                    if (P.EndsWith(PSG.D()))
                    {
                        //remove the '/'
                        P = PHE.Y(P, 0, P.Length - 1);
                    }
                    // A trailing PSG.D() was stripped first, so the last occurrence splits the
                    // parent path from the mask segment. With no occurrence at all, there is no
                    // parent to list.
                    int pos = P.LastIndexOf(PSG.D());
                    if (pos != -1)
                    {
                        //get the value for 'path' now
                        path = context.Mv(PHE.Y(P, 0, pos));
                        mask = PHE.j(P, pos + PSG.D().Length);
                    }
                    else
                    {
                        JPc.g("Can't find parent path and mask");
                    }

                }
                else
                    JPc.g("Mask cannot be repeated both as part of the source path and as an input attribute.");
            }
            // A missing path and a path that is not a directory are reported through JPc.g. An
            // IOException from the checks or from the walk goes to JPc.I with the path in the
            // message.
            try
            {
                bool exists = service.hP(path, "");
                if (!exists)
                    JPc.g("The source path \"" + path + "\" specified does not exist.");
                else if (!(service.hh(path, "").Equals("dir")))
                    JPc.g("The source path \"" + path + "\" specified is not a valid directory.");
                // The walk runs with the listFiles, listDirs, recurse and mask fields that were
                // set above.
                DirList(path, service);
            }
            catch (IOException Ioe)
            {
                JPc.I(Ioe, "Unable to list directory \"" + path + "\". Error: " + JPc.V(Ioe) + ".");
            }
        }

        /// <summary>
        /// Left empty; no properties are applied.
        /// </summary>
        public void PS(PQG properties)
        {
        }

        /// <summary>
        /// Lists matching files first and then matching directories for dirName, then descends if
        /// recursion is on.
        /// </summary>
        private void DirList(string dirName, PoG service)
        {
            if (listFiles)
            {
                //List the files.
                ListFiles(service.TG(dirName, mask, "file"));
            }
            if (listDirs)
            {
                //List the directories.
                ListFiles(service.TG(dirName, mask, "dir"));
            }
            // The recursion lists subdirectories with "*" rather than the mask, so a directory
            // whose name does not match the mask is still searched. For example, with mask "*.txt"
            // it still descends into "2023" and lists the .txt files there.
            if (recurse)
            {
                // A null listing is skipped, so a directory that yields no array stops the descent
                // without an error.
                PoE[] dirs = service.TG(dirName, "*", "dir");
                if (dirs != null)
                {
                    for (int l = 0; l < dirs.Length; l++)
                    {
                        DirList(dirs[l].b, service);
                    }
                }
            }
        }

        /// <summary>
        /// Emits one record per entry, with name, full name, extension, the three timestamps,
        /// attributes, size, directory flag and a guid. A null array emits nothing.
        /// </summary>
        private void ListFiles(PoE[] fi)
        {
            if (fi == null)
                return;
            for (int l = 0; l < fi.Length; l++)
            {
                context.hN("name", fi[l].M);
                context.hN("fullname", fi[l].b);
                string ext = "";
                // ext is PHE.j of the name taken at the last '.', and stays empty when the name
                // has no '.'.
                int i = fi[l].M.LastIndexOf('.');
                if (i >= 0)
                    ext = PHE.j(fi[l].M, i);
                context.hN("extension", ext);
                context.hN("ctime", fi[l].W);
                context.hN("atime", fi[l].bpt);
                context.hN("mtime", fi[l].J);
                context.hN("attributes", fi[l].t);
                // Only entries whose G is "file" report the u field as their size; all others
                // report "0".
                context.hN("size", fi[l].G.Equals("file") ? ("" + fi[l].u) : "0");
                context.hN("isdir", fi[l].G.Equals("dir") ? "true" : "false");
                // The guid joins the full name and the entry's R field with '-', so two entries
                // with the same path are told apart by R.
                context.hN("rss:guid", fi[l].b + "-" + fi[l].R);
                context.hA(fi[l].b, fi[l].M + (fi[l].G.Equals("dir") ? " (directory)" : " (file)"));
            }
        }

        /// <summary>
        /// Per-call options that Pq writes and DirList and ListFiles read; they start out listing
        /// both kinds of entry, not recursing, with mask "*".
        /// </summary>
        private PTk context;
        private bool listFiles = true;
        private bool listDirs = true;
        private bool recurse = false;
        private string mask = "*";
    }
    /// <summary>
    /// Creates a directory and reports its path and a creation timestamp.
    /// </summary>
    internal class JPa : dH
    {
        public string PX()
        {
            string xml = "<rsb:info desc='Creates the directory specified by the path.'>" +
                        "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" +
                        "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
                        "<input name=path desc='The path of the directory to be created.' required=true/>" +
                        "<output name=path desc='The directory created.'/>" +
                        "<output name=cdate desc='The create date of the directory.'/>" +
                        "</rsb:info>";
            return xml;
        }

        /// <summary>
        /// Decodes the path, turns the force flag into the option string "f" for service.hJ, and
        /// creates the directory.
        /// </summary>
        public void Pq(PTk context)
        {
            PoG service = (Poy)context.MR("file.service");
            string path;
            try
            {
                path = JPc.o(context.Mv(context.MC("path")), "utf-8");
            }
            catch (Exception E)
            {
                throw new ll("file:MakeDir", JPc.V(E));
            }
            string args = "";
            // force false or absent leaves args empty; true gives "f", the same flag the move
            // operation passes when it creates missing parent directories.
            bool force = JWT.b(context.MC("force"));
            if (force)
            {
                args = args + "f";
            }
            // A null or empty path is reported through JPc.g before creation is attempted.
            if (path == null || path.Equals(""))
            {
                JPc.g("Directory could not be created because invalid path was specified.");
            }
            try
            {
                service.hJ(path, args);
            }
            catch (IOException Ex)
            {
                string msg = JPc.V(Ex);
                JPc.g("Unable to create directory to \"" + path + "\". Error: " + msg + ".");
            }
            // Both cdate and the record text call JPc.Q() separately instead of sharing one value.
            context.hN("path", path);
            context.hN("cdate", JPc.Q());
            context.hA("Directory creation.", "Directory \"" + path + "\" was created on " + JPc.Q() + ".");
        }

    }
    /// <summary>
    /// Moves a file or a whole directory tree. Pq stores the service, the source and the force flag
    /// in fields that FileMove and FolderMove use during recursion.
    /// </summary>
    internal class JPS : dH
    {
        public string PX()
        {
            string xml = "<rsb:info desc='Moves a file or directory to the path specified.'>" +
                        "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" +
                        "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
                        "<input name=source desc='The source path to be moved.' required=true/>" +
                        "<input name=destination desc='The destination to be moved to.' required=true/>" +
                        "<output name=source desc='The full path of the source file.'/>" +
                        "<output name=destination desc='The full path of the destination file.'/>" +
                        "</rsb:info>";
            return xml;
        }

        /// <summary>
        /// Decodes source and destination, rejects identical paths, finds out whether the source is
        /// a file, and then takes the file branch or the directory branch.
        /// </summary>
        public void Pq(PTk context)
        {
            this.context = context;
            this.isFile = false;
            this.force = JWT.b(context.MC("force"));
            string src;
            string dest;
            try
            {
                src = JPc.o(context.Mv(context.MC("source")), "utf-8");
                dest = JPc.o(context.Mv(context.MC("destination")), "utf-8");
            }
            catch (Exception E)
            {
                throw new ll("file:move", JPc.V(E));
            }

            // The comparison is exact and case-sensitive on the decoded strings, so two spellings
            // of the same location pass this check.
            if (src.Equals(dest))
                JPc.g("The source path must be different from the destination.");
            PoG service = (Poy)context.MR("file.service");
            fileService = service;
            source = src;
                // isFile becomes true only when the source exists and hh reports "file"; every
                // other existing type goes to the directory branch.
                try
                {
                    if (service.hP(source, ""))
                    {
                        if (service.hh(source, "").Equals("file"))
                            this.isFile = true;
                    }
                    else
                        JPc.g("The source \"" + source + "\" specified in file move does not exist.");
                }
                catch (IOException Ex)
                {
                    throw new ll("file:move", JPc.V(Ex));
                }
               
                // For a file, dest is the full target path; its parent is created first when it is
                // missing and force is set.
                if (isFile)
                    {
                        // The parent is the text before the last PSG.D(). A dest without one has
                        // no parent to check and is moved as given.
                        string dir = dest;
                        int lastSlash = dir.LastIndexOf(PSG.D());
                        if (lastSlash != -1)
                            dir = PHE.Y(dir, 0, lastSlash);
                        try
                        {
                            // With force, a missing parent is created with "f"; without force, it
                            // is reported through JPc.g.
                            if (lastSlash != -1 && !service.hP(dir, ""))
                            {
                                if (force)
                                    service.hJ(dir, "f");
                                else
                                    JPc.g("The destination directory \"" + dir + "\" does not exist.");
                            }
                            FileMove(source, dest);
                            
                        }
                        catch (IOException Ioe)
                        {
                            JPc.I(Ioe, "Unable to move file \"" + source + "\" to \"" + dest + "\". Error: " + JPc.V(Ioe) + ".");
                        }
                    }
                    else
                    {
                        // For a directory, dest is the target directory. It must not be an
                        // existing file, and it is created when it is missing and force is set.
                        try
                        {
                            // Moving a directory onto an existing file is refused, because the
                            // source may hold many files.
                            if (service.hh(dest, "").Equals("file") && service.hP(dest, ""))
                               JPc.g("The source specfied can be one or more files which cannot be moved to a single file.");
                            if (!service.hP(dest, ""))
                            {
                                if (force)
                                    service.hJ(dest, "f");
                                else
                                    JPc.g("The destination directory \"" + dest + "\" does not exist.");
                            }
                            // Any exception, not only IOException, is routed to JPc.I in this
                            // branch.
                            FolderMove(source, dest);
                        }
                        catch (Exception Ex)
                        {
                            JPc.I(Ex, "Unable to move directory \"" + source + "\" to \"" + dest + "\". Error: " + JPc.V(Ex) + ".");
                        }
                    }

        }

        /// <summary>
        /// Moves one file, passing "f" to TS when force is set, and emits source, destination and a
        /// timestamped record.
        /// </summary>
        private void FileMove(string fromP, string toP)
        {
            fileService.TS(fromP, toP, this.force ? "f" : "");
            context.hN("source", fromP);
            context.hN("destination", toP);
            context.hA(fromP, "File \"" + fromP + "\" was moved to \"" + toP + "\" on " + JPc.Q() + ".");
        }

        /// <summary>
        /// Recreates fromP under toP entry by entry, recursing into subdirectories, and finally
        /// removes fromP with hy.
        /// </summary>
        private void FolderMove(string fromP, string toP)
        {
            // The target directory is always created with "f", whatever the force setting, because
            // each recursive level needs its own target.
            fileService.hJ(toP, "f");
            // Lists every entry with mask "*" and kind "all"; entries whose G is neither "dir" nor
            // "file" are left where they are.
            PoE[] paths = fileService.TG(fromP, "*", "all");
            for (int l = 0; l < paths.Length; l++)
            {
                PoE item = paths[l];
                // The target keeps the entry's own name: an entry M of "x.txt" under toP "b"
                // becomes "b" + PSG.D() + "x.txt".
                string to = toP + PSG.D() + item.M;
                // The directory's record is emitted after its contents have been moved, so records
                // for the files come before the record for their directory.
                if (item.G.Equals("dir"))
                {
                    FolderMove(item.b, to);
                    context.hN("source", item.b);
                    context.hN("destination", to);
                    context.hA(item.b, "Directory \"" + item.b + "\" was moved to \"" + to + "\" on " + JPc.Q() + ".");
                }
                else if (item.G.Equals("file"))
                {
                    FileMove(item.b, to);
                }

            }
            // Runs only after every entry has been handled, so the source directory is removed
            // last.
            fileService.hy(fromP, "");
        }

        /// <summary>
        /// Shared state for one move: source, whether it is a single file, the force flag, the
        /// context and the service.
        /// </summary>
        internal string source = null;
        internal bool isFile = false;
        internal bool force = false;
        internal PTk context = null;
        internal PoG fileService = null;
    }
    /// <summary>
    /// Reads a whole text file and emits its content as a single data output.
    /// </summary>
    internal class JPH : dH
    {
        public string PX()
        {
            string xml = "<rsb:info desc='Reads a text file and pushes the data out.'>" +
                        "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" +
                        "<input name=file desc='The name of the file to read.' required=true/>" +
                        "<input name=encoding desc='The encoding of the file.' default='UTF-8' />" +
                        "<output name=data desc='The file data.'/>" +
                        "</rsb:info>";
            return xml;
        }

        /// <summary>
        /// The service is held as PoI here. Cv gives the name used in the record text, and PoQ.F
        /// does the read with the encoding, which defaults to "UTF-8" and is upper-cased.
        /// </summary>
        public void Pq(PTk context)
        {
            PoI service = (Poy)context.MR("file.service");
            string file;
            try
            {
                file = JPc.o(context.Mv(context.MC("file")), "utf-8");
            }
            catch (Exception E)
            {
                throw new ll("file:read", JPc.V(E));
            }
            string fi;
            try
            {
                // fi is only used in the record text; the read itself goes through the decoded
                // file path.
                fi = service.Cv(file);
                // The encoding input is upper-cased, so "utf-8" and "UTF-8" produce the same name.
                context.hN("data", PoQ.F(context, file, (context.MC("encoding") ?? "UTF-8").ToUpper()));
            }
            catch (IOException Ex)
            {
                throw new ll("file:read", JPc.V(Ex));
            }

            context.hA("File read.", "File data for " + fi);
        }

    }
    /// <summary>
    /// Reads a text file and emits one record per piece, split either by standard line breaks or by
    /// a custom separator string, each with a 1-based line number.
    /// </summary>
    internal class JPd : dH
    {
        public string PX()
        {
            string xml = "<rsb:info desc='Reads a text file and pushes the data out.'>" +
                          "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" +
                         "<input name=file desc='The name of the file to read.' required=true/>" +
                         "<input name=separator desc='The separator of the file' default='\n' />" +
                         "<input name=encoding desc='The encoding of the file.' default='UTF-8' />" +
                         "<output name=line desc='The line number of the file.'/>" +
                         "<output name=data desc='The file data.'/>" +
                         "</rsb:info>";
            return xml;
        }

        /// <summary>
        /// Opens the file through service.TA, wraps it in a TextReader for the chosen encoding, and
        /// splits with ReadLine or with the separator loop.
        /// </summary>
        public void Pq(PTk context)
        {
            PoG service = (Poy)context.MR("file.service");
            string file;
            try
            {
                file = JPc.o(context.Mv(context.MC("file")), "utf-8");
            }
            catch (Exception E)
            {
                throw new ll("file:readLine", JPc.V(E));
            }
            PTb input = null;
            try
            {
                // sep is bV.Kw applied to the separator input with "\n" as the second argument.
                string sep = bV.Kw(context.MC("separator"), "\n");
                string f = service.Cv(file);
                // input is kept outside the try so that the finally block can release it whether
                // or not reading fails.
                input = (PTb)service.TA(file, "r", false);
                int lineCount = 1;
                System.IO.TextReader tr = PoQ.c(input, (context.MC("encoding") ?? "UTF-8").ToUpper());
                // When the separator matches "\n", "\r" or "\r\n" through bV.Ke,
                // TextReader.ReadLine is used; ReadLine treats all three as line ends and drops
                // them.
                bool calcbylines = bV.Ke("\n", sep) || bV.Ke("\r", sep) || bV.Ke("\r\n", sep);
                if (calcbylines)
                {
                    // simple readline (let .net use \n or \r or \r\n ONLY)
                    string line;
                    // ReadLine returns null only at end of input, so a trailing line without a
                    // terminator is still emitted.
                    while ((line = tr.ReadLine()) != null)
                    {
                        PushLine(context, line, lineCount, f);
                        lineCount++;
                    }
                }
                else
                {
                    // read by separator, keeping the unfinished remainder between blocks
                    PHR list = new PHR();
                    // Reads in blocks of 204800 chars and appends each block to list, where the
                    // separator is searched for.
                    char[] buf = new char[204800];
                    int count;
                    while ((count = tr.Read(buf, 0, buf.Length)) > 0)
                    {
                        list.yk(buf, 0, count);
                        int i = 0;
                        int j = 0;
                        // i is where list.m finds sep, starting from i. The piece PHE.n(list, j,
                        // i) is emitted, then i skips past sep and j marks where the next piece
                        // starts.
                        while ((i = list.m(sep, i)) >= 0)
                        {
                            PushLine(context, PHE.n(list, j, i), lineCount, f);
                            i += sep.Length;
                            j = i;
                            lineCount++;
                        }
                        // When at least one piece was emitted, list is rebuilt from PHE.L(list,
                        // j). When none was, j stays 0 and the next block is appended to the same
                        // list.
                        if (j > 0)
                        {
                            list = new PHR(PHE.L(list, j));
                        }
                    }
                    // Runs unconditionally once reading ends, so the separator path always emits
                    // one final record after the loop.
                    PushLine(context, list.ToString(), lineCount, f);
                }

            }
            catch (IOException Ex)
            {
                throw new ll("file:read", JPc.V(Ex));
            }
            finally
            {
                // An exception from input.BT() is swallowed, so it cannot replace the exception
                // that left the try block.
                try
                {
                    if (input != null)
                        input.BT();
                }
                catch (System.Exception)
                {
                }
            }

        }

        /// <summary>
        /// Emits a data and line output pair and then the record; line is turned into text by
        /// concatenating it with "".
        /// </summary>
        private static void PushLine(PTk context, string data, int line, string fileName)
        {
            context.hN("data", data);
            context.hN("line", "" + line);
            context.hA("File read.", "File data for " + fileName);
        }
    }
    /// <summary>
    /// Writes a string to a file in the chosen encoding, in truncate or append mode, optionally
    /// creating missing directories.
    /// </summary>
    internal class JPE : dH
    {
        public string PX()
        {
            string xml = "<rsb:info desc='Write encoded data to a file.'>" +
                    "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" +
                    "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
                    "<input name=file desc='The name of the file.' required=true/>" +
                    "<input name=data desc='The data to be written to the file.' required=true/>" +
                    "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>" +
                    "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>" +
                    "<output name=file desc='The full path of the file written to.'/>" +
                    "<output name=cdate desc='The modified date of the file.'/>" +
                    "</rsb:info>";
            return xml;
        }

        /// <summary>
        /// Builds an option string from mode and force, checks the resolved name, encodes the data
        /// and writes it through service.TW.
        /// </summary>
        public void Pq(PTk context)
        {
            PoI service = (Poy)context.MR("file.service");
            string file;
            try
            {
                file = JPc.o(context.Mv(context.MC("file")), "utf-8");
            }
            catch (Exception E)
            {
                throw new ll("file:write", JPc.V(E));
            }
            string fi;
            try
            {
                fi = service.Cv(file);
            }
            catch (IOException Ex)
            {
                throw new ll("file:write", JPc.V(Ex));
            }
            // A missing mode means truncate. Any value other than "truncate" or "append" leaves
            // both flags false, which gives option "w" with truncate false.
            string mode = context.MC("mode");
            if (mode == null)
                mode = "truncate";
            bool truncate = false;
            if (mode.Equals("truncate"))
                truncate = true;
            // append and truncate exclude each other, because mode can equal only one of the two.
            bool append = mode.Equals("append");

            bool force = JWT.b(context.MC("force"));
            string data = context.MC("data");
            string encoding = (context.MC("encoding") ?? "UTF-8").ToUpper();
            // The flags add up: append plus force gives "w+f", and truncate without force gives
            // "w".
            string fileModifier = "w";
            if (append)
            {
                fileModifier = fileModifier + "+";
            }
            if (force)
            {
                fileModifier = fileModifier + "f";
            }

            // Checks the name from Cv, not the raw input; null, "" and "." are reported through
            // JPc.g.
            if (fi == null || fi.Equals("") || fi.Equals("."))
            {
                JPc.g("The file name specified \"" + fi + "\" is not a valid file name.");
            }
            try
            {
                // Encoding.GetEncoding throws ArgumentException for an unknown name, and GetBytes
                // throws for null data. Neither is an IOException, so the catch below does not
                // handle them.
                byte[] bytes = Encoding.GetEncoding(encoding).GetBytes(data);
                PTb output = (PTb)service.TW(file, fileModifier, truncate);
                output.Ml(bytes);
                output.BT();
            }
            catch (IOException Ex)
            {
                IOException ioe = Ex;
                JPc.I(ioe, "Unable to write data to \"" + file + "\". Error: " + JPc.V(Ex) + ".");
            }
            context.hN("file", file);
            context.hN("cdate", JPc.Q());
            context.hA("File write.", "File \"" + file + "\" was created on " + JPc.Q() + ".");
        }
    }
    /// <summary>
    /// Base for credential loaders. It fetches the user name and password lazily on first access
    /// and caches them. Subclasses read settings in Bv and produce the values through UG, UW and
    /// US.
    /// </summary>
    internal abstract class JPf
    {
        private string dbUser;
        private string dbPassword;

        /// <summary>
        /// Bv is abstract and runs here, before the subclass constructor body. Subclass field
        /// initializers such as durationSeconds and idpType have already run by then.
        /// </summary>
        public JPf(Tc conn)
        {
            Bv(conn);
        }

        protected internal abstract void Bv(Tc conn);

        protected internal abstract string UW();

        protected internal abstract string US();

        protected internal abstract void UG();

        /// <summary>
        /// UG must run first, because UW and US read what UG prepared. One Load fills both cached
        /// fields.
        /// </summary>
        private void Load()
        {
            UG();
            this.dbUser = UW();
            this.dbPassword = US();
        }

        /// <summary>
        /// Calls Load only while dbUser is null, so later calls return the cached value without
        /// fetching again.
        /// </summary>
        public string D()
        {
            string str;
            if (this.dbUser == null)
            {
                Load();
            }
            str = this.dbUser;
            return str;
        }

        /// <summary>
        /// Same lazy pattern as D(); if D() already loaded the values, this returns the cached
        /// password directly.
        /// </summary>
        public string u()
        {
            string str;
            if (this.dbPassword == null)
            {
                Load();
            }
            str = this.dbPassword;
            return str;
        }
    }
    /// <summary>
    /// Obtains database login credentials through cloud access keys. It reads connection settings,
    /// gets base credentials (cached in a static map), then asks Jcf.a for cluster credentials,
    /// whose C and k fields become the user and password.
    /// </summary>
    internal class JPk : JPf
    {
        private Jck clusterCredentials;
        private string server;
        private string clusterId;
        private string user;
        private bool autoCreate;
        private string database;
        private string dbGroups;
        private string accessKey;
        private string secretKey;
        private string sessionToken;
        /// <summary>
        /// Sent to the provider as durationSeconds in s(). The cache expiry below uses its own
        /// literal 3600, independent of this field.
        /// </summary>
        private int durationSeconds = 3600;
        /// <summary>
        /// Takes the text before the first '.': for "abc.region.host" the id is "abc". When
        /// bV.yb(host) is true, the id is empty.
        /// </summary>
        private static string GetClusterId(string host)
        {
            string str = bV.yb(host) ? "" : PHE.Y(host, 0, host.IndexOf(".", 0));
            return str;
        }

        public JPk(Tc conn) : base(conn)
        {
        }
        /// <summary>
        /// A cache entry: credentials paired with the moment after which they are no longer reused.
        /// </summary>
        protected internal sealed class df
        {
            public JcV Credentials;
            public lo Expiration;

            public df(JcV creds, lo expiration)
            {
                Credentials = creds;
                Expiration = expiration;
            }

            /// <summary>
            /// Expired once the stored Expiration's XV() is no longer greater than the XV() of a
            /// fresh lo.Y().
            /// </summary>
            public bool IsExpired()
            {
                bool flag = Expiration.XV() <= lo.Y().XV();
                return flag;
            }
        }

        /// <summary>
        /// Static, so every instance shares it. GetCredentials locks on it for each lookup and
        /// store.
        /// </summary>
        protected internal static PHo cik = new PHo();

        /// <summary>
        /// Cache key built from server, the autoCreate flag, user and a third value, passed through
        /// bV.yC and appended to prefix. Subclasses pass a prefix to tell identities apart.
        /// </summary>
        protected internal virtual string BB(string prefix)
        {
            string str = prefix + bV.yC(server + (autoCreate ? "yes" : "no") + user + (database == null ? "defaultdb" : user));
            return str;
        }

        /// <summary>
        /// Requires both access key and secret key, throwing otherwise; copies them and the session
        /// token, which may be empty, into a new JcV.
        /// </summary>
        protected internal virtual JcV BU(PQG amazonProps)
        {
            JcV result;
            if (bV.yb(accessKey))
            {
                throw new Exception("Access key should be applied");
            }
            if (bV.yb(secretKey))
            {
                throw new Exception("Secret key should be applied");
            }
            JcV creds = new JcV();
            creds.N = accessKey;
            creds.g = secretKey;
            creds.s = sessionToken;
            result = creds;
            return result;
        }

        /// <summary>
        /// Returns cached credentials for this key when present and not expired. Otherwise it calls
        /// BU and stores the result with an expiry 3600 seconds on from lo.Y().
        /// </summary>
        private JcV GetCredentials(PQG amazonProps)
        {
            JcV result = null;
            string key = BB("");

            // Lookup, creation and store all happen under the lock, so concurrent callers with the
            // same key run BU once per expiry window.
            lock (cik)
            {
                if (cik.ContainsKey(key))
                {
                    df entry = (df)cik.e(key);
                    if (!entry.IsExpired())
                    {
                        result = entry.Credentials;
                    }
                }
                if (result == null)
                {
                    // An expired entry is overwritten here under the same key instead of being
                    // removed first.
                    lo expiration = lo.Y();
                    expiration.Q(3600);
                    result = BU(amazonProps);
                    cik.Y(key, new df(result, expiration));
                }
            }
            return result;
        }

        /// <summary>
        /// Reads connection settings. The server falls back from "server" to "host" and must end up
        /// non-empty; AutoCreate defaults to true through bV.KK.
        /// </summary>
        protected internal override void Bv(Tc conn)
        {
             server = conn.yq("server");
                if (bV.yb(server))
                {
                    server = conn.yq("host");
                }
                if (bV.yb(server))
                {
                    throw new Exception("Redshift URL unknown");
                }
                database = conn.yq("database");
                user = conn.yq("user");

            accessKey = conn.yq("AwsAccessKey");
                secretKey = conn.yq("AwsSecretKey");
                sessionToken = conn.yq("AwsSessionToken");
             // Derived from server, so it has to come after the server fallback above.
             clusterId = GetClusterId(server);
            dbGroups = conn.yq("DbGroups");
                autoCreate = bV.KK(conn.yq("AutoCreate"), true);
        }

        protected internal override string UW()
        {
            string userName = clusterCredentials.C;
            return userName;
        }

        protected internal override string US()
        {
            string password = clusterCredentials.k;
            return password;
        }

        /// <summary>
        /// Runs once per instance; later calls return early once clusterCredentials is set. The
        /// order is: build props, fill them in s(), get base credentials, then request cluster
        /// credentials.
        /// </summary>
        protected internal override void UG()
        {
            if (clusterCredentials != null)
            {
                return;
            }
            PQG amazonProps = UJf.g();
            s(amazonProps);
           JcV creds = GetCredentials(amazonProps);
            clusterCredentials = Jcf.a(database, user, clusterId, creds, amazonProps);
        }

        /// <summary>
        /// Fills the request properties. Each group from the comma-separated DbGroups is added
        /// under its index in groups.
        /// </summary>
        protected internal virtual void s(PQG amazonProps)
        {
            amazonProps.lB("connectionpoolkey", "OAuthOputils");
            amazonProps.lB("DbName", database);
            amazonProps.lB("server", server);
            amazonProps.lB("durationSeconds", "" + durationSeconds);
            amazonProps.lB("AutoCreate", autoCreate ? "true" : "false");
            string[] groups;
            int i;
            string group;
            // Entries skipped by the bV.yb check still advance i, so the indices given to yO can
            // have gaps.
            if (!bV.yb(dbGroups))
            {
                groups = bV.Ku(dbGroups, ",");
                if (groups != null)
                {
                    // Each group keeps its position in the split list as the index passed to yO.
                    for (i = 0; i < groups.Length; i++)
                    {
                        group = groups[i];
                        if (!bV.yb(group))
                        {
                            amazonProps.yO("DbGroups", group, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps five recognized provider names to the codes 1 to 5 through bV.KL; for example
        /// "WS_TRUST" yields 1. An empty or unrecognized name returns defaultValue.
        /// </summary>
        protected internal static int K(string providerName, int defaultValue)
        {
            int result;
            if (bV.yb(providerName))
            {
                result = defaultValue;
            }
            else
            {
                if (bV.KL(providerName, "ADFS"))
                {
                    result = 2;
                }
                else
                {
                    if (bV.KL(providerName, "OKTA"))
                    {
                        result = 3;
                    }
                    else
                    {
                        if (bV.KL(providerName, "ONE_LOGIN"))
                        {
                            result = 5;
                        }
                        else
                        {
                            if (bV.KL(providerName, "PING_FEDERATE"))
                            {
                                result = 4;
                            }
                            else
                            {
                                if (bV.KL(providerName, "WS_TRUST"))
                                {
                                    result = 1;
                                }
                                else
                                {
                                    result = defaultValue;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
    /// <summary>
    /// Provider registration: capability settings, a connection factory and the choice of
    /// credential loader.
    /// </summary>
    internal class JPV
    {
        public static UHV D = new UHV();
        public static PUT<string, Type> h = new PUT<string, Type>();
        public static PUT<string, Type> N = new PUT<string, Type>();
        public static PUT<string, string> A = null;
        public static bool i = true;
        public static bool W = true;

        /// <summary>
        /// Builds a Jbl over the connection; e is not used.
        /// </summary>
        public static ob b(Tc c, UHE e)
        {
            ob result = new Jbl(c);
            return result;
        }

        /// <summary>
        /// Registers the capabilities once, when the class is first used: double-quote identifiers,
        /// the SQL dialect, catalogs, transactions, batch and bulk insert, upsert, joins and stored
        /// procedures enabled, table and index DDL and truncate disabled.
        /// </summary>
        static JPV()
        {
            D.n(UHR.CatalogTerm, "Database");
            D.n(UHR.SupportsTransactions, true);
            D.n(UHR.SupportsBatchInsert, true);
            D.n(UHR.SupportsBulkInsert, true);
            D.n(UHR.SupportsUpsert, true);
            D.n(UHR.SupportsJoins, true);
            D.n(UHR.DefaultCategory, "General");
            D.n(UHR.SupportsCatalogs, true);
            D.n(UHR.SupportsStoredProcedures, true);
            D.n(UHR.IdentifierQuotePrefix, "\"");
            D.n(UHR.IdentifierQuoteSuffix, "\"");
            D.n(UHR.SqlDialect, "PgSQL");
            D.n(UHR.SupportsCreateTable, false);
            D.n(UHR.SupportsDropTable, false);
            D.n(UHR.SupportsAlterTable, false);
            D.n(UHR.SupportsCreateIndex, false);
            D.n(UHR.SupportsDropIndex, false);
            D.n(UHR.SupportsTruncate, false);
            // Server and Database are the required properties; BatchSize=10000 is the default
            // connection string property.
            D.n(UHR.RequiredProperties, new string[]
            {
            "Server",
            "Database"
            });
            D.n(UHR.DefaultConnectionProperties, "BatchSize=10000");
            D.n(UHR.ProviderType, typeof(Jbo));
            // Three Jln registrations. The third installs JPI, the schema resolver defined below.
            Jln.s.w(Jln.dr.Y, Jln.V);
            Jln.s.w(Jln.dr.Q, Jln.V);
            Jln.s.w(Jln.dr.g, new JPI());
        }

        /// <summary>
        /// Chooses a loader from the first lookup's value: "Basic" gives none, "ADFS" gives JPR,
        /// "IAMCredentials" gives JPk. Otherwise the settings decide, with SSOLoginUrl taking
        /// priority over AwsAccessKey.
        /// </summary>
        public static JPf r(Tc c)
        {
            string text = c.yq("");
            JPf result;
            if (bV.KL(text, "Basic"))
            {
                result = null;
            }
            else
            {
                if (bV.KL(text, "ADFS"))
                {
                    result = new JPR(c);
                }
                else
                {
                    if (bV.KL(text, "IAMCredentials"))
                    {
                        result = new JPk(c);
                    }
                    else
                    {
                        // Because SSOLoginUrl is checked first, a connection that sets both
                        // SSOLoginUrl and AwsAccessKey gets JPR.
                        if (!bV.yb(c.yq("SSOLoginUrl")))
                        {
                            result = new JPR(c);
                        }
                        else if (!bV.yb(c.yq("AwsAccessKey")))
                        {
                            result = new JPk(c);
                        }
                        else
                        {
                            result = null;
                        }
                    }
                }
            }
            return result;
        }
    }
    /// <summary>
    /// Identity-provider variant of JPk. Base credentials come from a login to the provider instead
    /// of from configured keys, and the cache key includes the provider identity.
    /// </summary>
    internal class JPR : JPk
    {
        private string idpUrl;
        private string idpUser;
        private string idpPassword;
        private int idpType = 2;

        public JPR(Tc conn) : base(conn)
        {

        }
        /// <summary>
        /// Reads the provider URL and user, each with a fallback setting name and required to be
        /// non-empty, plus the type, which defaults to 2, and the password. Then the base settings
        /// are read.
        /// </summary>
        protected internal override void Bv(Tc conn)
        {
            idpUrl = conn.yq("SSOLoginUrl");
            string value;
            if (bV.yb(idpUrl))
            {
                idpUrl = conn.yq("IdpUrl");
            }
            if (bV.yb(idpUrl))
            {
                throw new Exception("Idp URL unknown");
            }
            idpUser = conn.yq("SSOUser");
            if (bV.yb(idpUser))
            {
                idpUser = conn.yq("IdPUser");
            }
            if (bV.yb(idpUser))
            {
                throw new Exception("Idp user unknown");
            }
            value = conn.yq("SSOProvider");
            if (bV.yb(value))
            {
                value = conn.yq("IdPType");
            }
            idpType = JPk.K(value, 2);
            idpPassword = conn.yq("SSOPassword");
            if (bV.yb(idpPassword))
            {
                idpPassword = conn.yq("IdPPassword");
            }
            // conn.iN is called with AutoCreate and "true" before base.Bv, which then reads
            // AutoCreate through conn.yq.
            conn.iN("AutoCreate", "true");
            base.Bv(conn);
        }

        /// <summary>
        /// Adds STSURL to the request and gets the base credentials from Jcf.a with the provider
        /// type, user and password; the access-key checks of the base BU are not used.
        /// </summary>
        protected internal override JcV BU(PQG amazonProps)
        {
            amazonProps.lB("STSURL", idpUrl);
            JcV result = Jcf.a(idpType, idpUser, idpPassword, amazonProps);
            return result;
        }

        /// <summary>
        /// Prefixes the base key with bV.yC of type, user and password, so different provider
        /// logins against the same server keep separate cache entries.
        /// </summary>
        protected internal override string BB(string prefix)
        {
            string result = base.BB(bV.yC(idpType + idpUser + idpPassword));
            return result;
        }
    }
    /// <summary>
    /// Resolves a query's result schema without fetching all rows, by wrapping it in a cursor
    /// inside a transaction.
    /// </summary>
    internal class JPI : JPM
    {
        /// <summary>
        /// Binds any parameters into the SQL text, declares a cursor over the query, fetches
        /// through it with connection.Y and returns that result.
        /// </summary>
        public TE iU(UTl query, JxR connection, UdT parameters, int behavior)
        {
            string text = query.o();
            // Only parameterized queries are parsed; the text is rebuilt with the bound values, so
            // the cursor sees plain SQL.
            if (parameters.F() > 0)
            {
                JPG binder = new JPG(connection, parameters);
                Wl dialect = new JbE();
                UTl parsed = UTl.g(text, dialect);
                binder.n(parsed);
                UbI builder = UbI.OM(dialect);
                builder.OB(parsed.g());
                text = builder.H();
            }
            // BEGIN runs outside the try, so a failing BEGIN is not followed by ROLLBACK. Every
            // failure after it is.
            connection.IX("BEGIN");
            try
            {
            // The query is wrapped in parentheses inside DECLARE ... CURSOR FOR; the builder is
            // then reused to build the FETCH text.
            PHR sql = new PHR("DECLARE __cdataschemaonly CURSOR FOR (");
            sql.vR(text).vR(")");
            connection.IX(sql.ToString());
            sql.t(0);
            // behavior 2 selects "FORWARD 0"; every other value selects "FORWARD 1".
            sql.vR("FETCH ").vR((behavior == 2) ? "FORWARD 0" : "FORWARD 1").vR(" FROM __cdataschemaonly;");
            text = sql.ToString();
            TE schema = connection.Y(connection, text, new UdT(), behavior, true, true);
            connection.IX("COMMIT");
            TE result = schema;
            return result;
            }
            catch
            {
            // Ends the transaction and rethrows the original exception with its stack trace.
            connection.IX("ROLLBACK");
            throw;
            }
        }
    }
}
