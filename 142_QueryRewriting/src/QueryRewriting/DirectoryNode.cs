/*
 * Exposes path-based folder and file actions on top of the inherited client, mostly by direct
 * delegation to base operations. Requests reach HandleRequest, which forwards them to the handler
 * supplied at construction.
 */
using System;

namespace QueryRewriting
{
    internal sealed class DirectoryNode : DropboxFileClient
    {
        private RequestHandler handler;

        public DirectoryNode(object config, object state, RequestHandler requestHandler)
            : base(config, state)
        {
            handler = requestHandler;
        }

        protected internal override void HandleRequest(OperationContext context)
        {
            // With no handler, the request is ignored and nothing is thrown.
            bool noHandler = handler == null;
            if (!noHandler)
            {
                handler.Handle(context);
            }
        }

        public void Delete(string path)
        {
            this.DeleteResource(path);
        }

        public void ReplaceChildren(string path)
        {
            try
            {
                ChildList children = new ChildList();
                // GetMetadata fills the fresh list, which then becomes the single entry in the
                // search results before the download.
                GetMetadata(path, children);
                GetSearchResults().Clear();
                GetSearchResults().Add(children);
            }
            finally
            {
            }
            this.DownloadResource(path);
        }

        public bool IsValidPath(string path)
        {
            ChildList children = new ChildList();
            bool exists;
            try
            {
                this.GetMetadata(path, children);
                exists = true;
            }
            catch (InteropException)
            {
                exists = false;
            }
            return exists;
        }

        public void SetListCursor(string path)
        {
            bool hasMore;
            do
            {
                // ListFolder is called repeatedly while a non-empty continue cursor remains, and
                // at least once.
                this.ListFolder(path);
                hasMore = StringUtil.Length(this.GetContinueCursor()) > 0;
            } while (hasMore);
        }

        public void Open(string path)
        {
            this.CreateFolder(path);
        }

        public void Erase(string path)
        {
            this.Delete(path);
        }

        public void RenameNode(string path, string newName)
        {        
            TextBuffer buffer = new TextBuffer();
            buffer.Assign(path);
            // The length kept is the last slash index plus one: "a/b/c.txt" gives 4, covering
            // "a/b/"; a path without a slash gives 0.
            buffer.Slice(0, buffer.LastIndexOf('/') + 1);
            buffer.Append(newName);
            this.MoveFile(path, buffer.ToString());
        }

        public void Prepare(string path)
        {
            SetOverwriteExisting(true);
            // 5242880 is 5 × 1024 × 1024 bytes.
            SetUploadChunkSize(5242880);
            UploadFile(path);
        }

        public void CopyTo(string source, string destination)
        {
            this.CopyFile(source, destination);
        }
    }
}
