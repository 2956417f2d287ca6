/*
 * Wraps a RequestExecution. ProcessFile and GetFileFilter go through a new ArchiveContentProcessor
 * or ArchiveFilterProcessor, each built per call from the same inner execution, settings and
 * response handler. Exists, Move, Copy, Upload, Flush and CloseStorage are forwarded unchanged to
 * the inner object.
 */
using AmazonS3Metadata;



namespace AmazonS3Metadata
{
    internal class DelegatingStorage : RequestExecution, IStorageOperations
    {
        private readonly RequestExecution inner;
        private readonly ConnectionSettings settings;
        private readonly HttpResponseHandler handler;
        public DelegatingStorage(RequestExecution inner, ConnectionSettings settings, HttpResponseHandler handler)
        {
            this.inner = inner;
            this.settings = settings;
            this.handler = handler;
        }
        public void ProcessFile(ConnectionContext file)
        {
            new ArchiveContentProcessor(inner, this.settings, handler).ProcessFile(file);
        }
        public FileFilter GetFileFilter(ConnectionContext file)
        {
            ArchiveFilterProcessor processor = new ArchiveFilterProcessor(inner, this.settings, handler);
            // The filter is read only after the processor has run over the file, so GetFilter must
            // follow ProcessFile.
            processor.ProcessFile(file);
            FileFilter filter = processor.GetFilter();
            return filter;
        }
        public void Flush()
        {
            inner.Flush();
        }
        public bool Exists(ConnectionContext file)
        {
            bool exists = inner.Exists(file);
            return exists;
        }
        public void Move(ConnectionContext source, ConnectionContext destination)
        {
            inner.Move(source, destination);
        }
        public void Copy(ConnectionContext source, ConnectionContext destination)
        {
            inner.Copy(source, destination);
        }
        public void Upload(ConnectionContext file, IContentStream content)
        {
            inner.Upload(file, content);
        }
        public void CloseStorage()
        {
            inner.CloseStorage();
        }
    }
}
