/*
 * Deletes a file or a whole directory tree through the context's "file.service" service. Files are
 * deleted directly. For a directory, deleteRecurse empties it bottom-up and Execute then deletes
 * the directory itself. Every deleted entry is reported as its own output entry, so the output
 * lists nested items before the directories that held them.
 */
using System;
using System.IO;

namespace TwitterConnector
{
    internal class DeleteFileOperation : CommandBase
    {
        /// <summary>
        /// Execute sets this field first. deleteRecurse and deleteArray read the service and the
        /// output through it, so they only work after Execute has started.
        /// </summary>
        internal OperationContext context;

        public string GetDescription()
        {
            string xmlMeta = "<rsb:info desc='Deletes a file or directory.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file or directory to be deleted.' required=true/><output name=file desc='The name of the file or directory that got deleted.'/></rsb:info>";
            return xmlMeta;
        }

        public void Execute(OperationContext intSvc)
        {
            this.context = intSvc;
            IFileService fileSvc = (FileService)intSvc.getService("file.service");
            string text;
            try
            {
                text = OperationHelper.utf8(intSvc.uri2Path(intSvc.getArgument("file")), "utf-8");
            }
            catch (Exception e)
            {
                throw new ConnectionException("file:delete", OperationHelper.utf8(e));
            }
            string text2 = "";
            try
            {
                // A missing path is reported before the type lookup. The value entrytype returns
                // picks the branch below. A type other than "file" or "dir" deletes nothing and
                // produces no output.
                bool flag = fileSvc.exists(text, "");
                if (!flag)
                {
                    OperationHelper.ThrowException("The specified file or directory \"" + text + "\" could not be found.");
                }
                text2 = fileSvc.entrytype(text, "");
            }
            catch (IOException ex)
            {
                throw new ConnectionException("file:delte", OperationHelper.utf8(ex));
            }
            bool flag2 = text2.Equals("file");
            if (flag2)
            {
                try
                {
                    fileSvc.delete(text, "");
                    intSvc.addOutputEntryArgument("file", text);
                    intSvc.addOutputEntryDescriptor("File delete.", "Deleted file \"" + text + "\".");
                }
                catch (IOException)
                {
                    OperationHelper.ThrowException("The specified file \"" + text + "\" could not be deleted.");
                }
            }
            else
            {
                // The contents go first because the directory is deleted with an empty flag string
                // after deleteRecurse has emptied it.
                bool flag3 = text2.Equals("dir");
                if (flag3)
                {
                    deleteRecurse(text);
                    try
                    {
                        fileSvc.delete(text, "");
                        intSvc.addOutputEntryArgument("file", text);
                        intSvc.addOutputEntryDescriptor("Directory delete", "Deleted directory \"" + text + "\".");
                    }
                    catch (IOException)
                    {
                        OperationHelper.ThrowException("The specified directory \"" + text + "\" could not be deleted.");
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the files directly in source, recurses into each subdirectory so it becomes
        /// empty, and then deletes the subdirectories. For example, with a/x.txt and a/b/y.txt:
        /// x.txt is deleted, the recursion into b deletes y.txt, then b is deleted, and Execute
        /// finally deletes a. IOExceptions become ConnectionException "file:delete".
        /// </summary>
        private void deleteRecurse(string source)
        {
            IFileService fileSvc = (FileService)context.getService("file.service");
            try
            {
                this.deleteArray(fileSvc.listdir(source, "*", "file"));
                FileEntry[] array = fileSvc.listdir(source, "*", "dir");
                for (int i = 0; i < array.Length; i++)
                {
                    FileEntry intEntry = array[i];
                    this.deleteRecurse(intEntry.name);
                }
                // The subdirectories are listed again here, after recursion has emptied them,
                // rather than reusing the array from the earlier listing.
                this.deleteArray(fileSvc.listdir(source, "*", "dir"));
            }
            catch (IOException e)
            {
                throw new ConnectionException("file:delete", OperationHelper.utf8(e));
            }
        }

        /// <summary>
        /// Deletes each entry and writes one output entry per item. A failed delete is reported
        /// through OperationHelper.ThrowException, naming the entry.
        /// </summary>
        private void deleteArray(FileEntry[] files)
        {
            IFileService fileSvc = (FileService)context.getService("file.service");
            for (int i = 0; i < files.Length; i++)
            {
                FileEntry intEntry = files[i];
                bool isDir = intEntry.type.Equals("dir");
                try
                {
                    fileSvc.delete(intEntry.name, "");
                    context.addOutputEntryArgument("file", intEntry.name);
                    context.addOutputEntryDescriptor(intEntry.name, "Deleted " + (isDir ? "directory " : "file \"") + intEntry.name + "\".");
                }
                catch (IOException)
                {
                    OperationHelper.ThrowException("The specified directory \"" + intEntry.name + "\" could not be deleted.");
                }
            }
        }
    }
}
