/*
 * Talks to the Google Cloud Storage JSON API with bearer-token requests built from
 * ConnectionSettings. GCloudChunkUploader performs resumable uploads: it opens an upload session
 * and then sends the content as one or more Content-Range requests to the session address.
 * GCloudStorageProvider downloads, lists, checks and copies objects in one bucket. Listing follows
 * nextPageToken pages into an ObjectListCollector, and copying repeats rewriteTo calls until the
 * reply reports done. The provider keeps its latest request in a field, so Close and
 * ReleaseResources act on whichever download, existence check or copy ran last, and Move always
 * throws.
 */
using System;
using System.IO;

using System.Data.SqlTypes;

namespace AmazonS3Metadata
{
    /// <summary>
    /// A new uploader is created for each Upload call, and it holds only the settings.
    /// </summary>
    internal sealed class GCloudChunkUploader
    {
        private readonly ConnectionSettings settings;

        public GCloudChunkUploader(ConnectionSettings settings)
        {
            this.settings = settings;
        }

        /// <exception cref="FlattenException">If a failure to read the content has occurred.</exception>
        public void UploadInChunks(string bucketName, string objectName, IContentStream content)
        {
            // The chunk size is read before the session is opened; a size of -1 selects a single
            // request that holds the whole content.
            int chunkSize = GetChunkSize();
            string sessionUrl = StartResumableUpload(bucketName, objectName);
            if (chunkSize == -1)
            {
                byte[] data;
                data = ResponseDecoder.c(content);
                // For a 5-byte content the range is bytes 0-4/5.
                UploadChunk(sessionUrl, data, "bytes 0-" + (data.Length - 1) + "/" + data.Length);
            }
            else
            {
                try
                {
                    long offset = 0;
                    byte[] chunk = new byte[chunkSize];
                    int read = content.W(chunk, 0, chunkSize);
                    if (read <= 0)
                    {
                        UploadChunk(sessionUrl, new byte[0], "bytes */0");
                    }

                    while (read > 0)
                    {
                        // A short read, normally the last one, rebuilds chunk through vmL from its
                        // first read bytes.
                        if (read != chunkSize)
                        {
                            vmL buffer = new vmL();
                            buffer.j(chunk, 0, read);
                            chunk = buffer.S();
                        }

                        string first = ResponseDecoder.VZ(offset);
                        offset = offset + read;
                        string last = ResponseDecoder.VZ(offset - 1);
                        // The next chunk is read before the current one is sent. If nothing
                        // follows, the total size is known and goes into the range; otherwise the
                        // total is *.
                        byte[] next = new byte[chunkSize];
                        read = content.W(next, 0, chunkSize);
                        string total = read <= 0 ? ResponseDecoder.VZ(offset) : "*";
                        string range = "bytes " + first + "-" + last + "/" + total;
                        UploadChunk(sessionUrl, chunk, range);
                        chunk = next;
                    }
                }
                catch (IOException ex)
                {
                    // Read failures are logged and rethrown as FlattenException, with
                    // GCloudMultiChunkUploadManager as its first argument.
                    ConnectionStringParser.LogError(this.settings.GetConnectionPool(), ex);
                    throw new FlattenException("GCloudMultiChunkUploadManager", ResponseDecoder.yp(ex));
                }
            }
        }

        private int GetChunkSize()
        {
            // The megabyte count comes from nested ka calls over the ChunkSize property, then the
            // connection's ChunkSize, then 8. The default gives 8 * 1024 * 1024 = 8388608 bytes.
            int megabytes = ResponseDecoder.ka(this.settings.GetProperty("ChunkSize"), ResponseDecoder.ka(this.settings.GetConnectionProperty("ChunkSize"), 8));
            int size;
            // A value of -1 is kept as it is and means no chunking. ChunkSizeB is applied after
            // this step, so when set it replaces any value here, -1 included.
            if (megabytes == -1)
            {
                size = -1;
            }
            else
            {
                size = megabytes * 1024 * 1024;
            }

            if (!ResponseDecoder.JJ(this.settings.GetProperty("ChunkSizeB")))
            {
                // int.Parse throws FormatException for a non-numeric ChunkSizeB.
                size = int.Parse(this.settings.GetProperty("ChunkSizeB"));
            }

            int result = size;
            return result;
        }

        /// <exception cref="TypeDetectionException">If a failure to write to the object has occurred.</exception>
        private void UploadChunk(string sessionUrl, byte[] data, string range)
        {
            // Each chunk is sent as its own request to the session address, carrying the token and
            // its Content-Range.
            vRw request = new vRw(this.settings.GetProperties());
            request.eB(sessionUrl);
            request.IV("Bearer " + this.settings.GetProperty("token"));
            request.N("Content-Range", range);
            request.IP("application/octet-stream");
            vRj call = new vRj(request);
            call.R(data);
            try
            {
                try
                {
                    call.u();
                }
                catch (Exception ex)
                {
                    // The service answers intermediate chunks of a resumable upload with 308
                    // Resume Incomplete, so an exception carrying that text is treated as success.
                    // Any other exception becomes a TypeDetectionException.
                    bool incomplete = ResponseDecoder.VV(ResponseDecoder.yp(ex), "308 Resume Incomplete", true);
                    if (!incomplete)
                    {
                        throw new TypeDetectionException(ex);
                    }
                }
            }
            finally
            {
                call.Z();
            }
        }

        private string StartResumableUpload(string bucketName, string objectName)
        {
            vRw request = new vRw(this.settings.GetProperties());
            request.IV("Bearer " + this.settings.GetProperty("token"));
            // The bucket and object names go into the query string, and the body below only sets
            // temporaryHold and eventBasedHold to false.
            request.eB("https://storage.googleapis.com/upload/storage/v1/b/" + ResponseDecoder.JX(bucketName) + "/o?uploadType=resumable" + "&name=" + ResponseDecoder.JX(objectName));
            request.IP("application/json");
            vRj call = new vRj(request);
            try
            {
                vsv body = new vsv();
                body.f(false);
                body.S("/json/temporaryHold", "false", viA<vip>.dud);
                body.S("/json/eventBasedHold", "false", viA<vip>.dud);
                call.P(body.ToString());
                call.i();
                // The location value of the reply is the resumable session address that every
                // chunk is later sent to.
                string location = call.WW().B((object)"location").ToString();
                return location;
            }
            finally
            {
                call.Z();
            }
        }
    }


    /// <summary>
    /// Serves the GoogleCloudStorage kind for the bucket named by the BucketName remote value.
    /// </summary>
    internal class GCloudStorageProvider : RequestExecution, vwT
    {
        private readonly ConnectionSettings settings;
        private readonly HttpResponseHandler handler;
        private readonly string bucketName;
        /// <summary>
        /// Holds the request of the last Download, Exists or CopyObject call, and stays null until
        /// one of them runs.
        /// </summary>
        private vRj request;

        public GCloudStorageProvider(ConnectionSettings settings, HttpResponseHandler handler)
        {
            this.settings = settings;
            this.handler = handler;
            this.bucketName = settings.GetRemoteValue("BucketName");
            IPropertyBag properties = this.settings.GetProperties();
            string[] messagePaths = new string[] { "/json/error/message" };
            string[] codePaths = new string[] { "/json/error/code" };
            // The JSON locations of the error message and error code are passed to VE together
            // with the properties before any request is made.
            ResponseDecoder.VE(properties, messagePaths, codePaths);
        }

        public void Download(ConnectionContext context)
        {
            // alt=media asks for the object's content rather than its metadata; the request is
            // given the handler before it runs.
            string url = "https://storage.googleapis.com/storage/v1/b/" + ResponseDecoder.JX(this.bucketName) + "/o/" + ResponseDecoder.JX(context.GetPath()) + "?alt=media";
            vRw requestSettings = new vRw(this.settings.GetProperties());
            this.request = new vRj(requestSettings);
            requestSettings.IV("Bearer " + this.settings.GetProperty("token"));
            requestSettings.eY(10000000);
            requestSettings.eB(url);
            this.request.q(this.handler);
            this.request.W();
        }

        public gNj ListItems(ConnectionContext context)
        {
            string path = context.GetPath();
            // A folder path gets a trailing slash, so docs lists docs/a.txt but not docs2/b.txt.
            // An empty path sends no prefix and lists the whole bucket.
            if (path.Length > 0 && !path.EndsWith("/"))
            {
                path += "/";
            }

            string prefix = path;
            var collector = new GCloudStorageProvider.ObjectListCollector(this.settings);
            string pageToken = null;
            // Each pass requests one page, adding the pageToken from the previous reply, and the
            // loop stops when JJ holds for the returned token.
            while (true)
            {
                StringCollection<vHm> parameters = new StringCollection<vHm>();
                parameters.Add(new vHm("prettyPrint", "false"));
                // fields trims each reply to the three values ObjectListCollector reads, plus
                // nextPageToken.
                parameters.Add(new vHm("fields", "items(name,updated,timeCreated),nextPageToken"));
                parameters.Add(new vHm("project", this.settings.GetProperty("ProjectId")));
                if (!ResponseDecoder.JJ(prefix))
                {
                    parameters.Add(new vHm("prefix", prefix));
                }

                if (pageToken != null)
                {
                    parameters.Add(new vHm("pageToken", pageToken));
                }

                string url = "https://storage.googleapis.com/storage/v1/b/" + ResponseDecoder.JX(this.bucketName) + "/o" + vws.tt(parameters);
                pageToken = GCloudStorageProvider.ExecuteListRequest(this.settings, url, "/json/items", collector);
                if (ResponseDecoder.JJ(pageToken))
                {
                    break;
                }
            }

            gNj results = collector.GetResults();
            return results;
        }

        public void Close()
        {
            if (this.handler != null)
            {
                this.handler.Abort();
            }

            if (this.request != null)
            {
                this.request.S();
            }
        }

        /// <summary>
        /// Any exception is logged and reported as false rather than thrown.
        /// </summary>
        public bool Exists(ConnectionContext context)
        {
            try
            {
                string url = "https://storage.googleapis.com/storage/v1/b/" + ResponseDecoder.JX(this.bucketName) + "/o/" + ResponseDecoder.JX(context.GetPath()) + "?project=" + this.settings.GetProperty("ProjectId");
                vRw requestSettings = new vRw(this.settings.GetProperties());
                this.request = new vRj(requestSettings);
                requestSettings.IV("Bearer " + this.settings.GetProperty("token"));
                requestSettings.eB(url);
                this.request.D();
                bool exists = ConnectionStringParser.IsSuccessStatusCode(this.request.Wv());
                return exists;
            }
            catch (Exception ex)
            {
                ConnectionStringParser.LogError(this.settings.GetConnectionPool(), ex);
                return false;
            }
        }

        public void CopyTo(ConnectionContext source, ConnectionContext destination)
        {
            // A folder copy needs a folder destination. Each listed object is then copied one at a
            // time, and entries that are not files are skipped.
            if (source.IsDirectory())
            {
                if (destination.IsFile())
                {
                    throw new TypeDetectionException("[GCloud Storage][COPY] The " + destination.GetPath() + " destination path must point to a folder.");
                }

                StringCollection<ConnectionContext> items = this.ListItems(source);
                string sourcePath = source.GetPath();
                // The target keeps the source folder's name, so copying docs into backup places
                // objects under backup/docs/. The joined text can contain doubled slashes, so it
                // goes through VH with the \/+ pattern and a single slash, as does each target
                // path below.
                string targetFolder = ResponseDecoder.VH(destination.GetPath() + "/" + source.GetFileName() + "/", "\\/+", "/");
                var enumerator = items.N();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ConnectionContext item = enumerator.get_Current();
                        if (item.IsFile())
                        {
                            string itemPath = item.GetPath();
                            string relativePath = PathMatch.f(itemPath, sourcePath.Length);
                            string targetPath = ResponseDecoder.VH(targetFolder + relativePath, "\\/+", "/");
                            this.CopyObject(item, new ConnectionContext(ResultKind.GoogleCloudStorage, targetPath, item.GetFileName(), true));
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            else
            {
                // A single object goes directly into the destination folder under its own file
                // name.
                this.CopyObject(source, new ConnectionContext(ResultKind.GoogleCloudStorage, ResponseDecoder.VH(destination.GetPath() + "/" + source.GetFileName(), "\\/+", "/"), source.GetFileName(), true));
            }
        }

        public void Move(ConnectionContext source, ConnectionContext destination)
        {
            throw new TypeDetectionException("The 'MOVE' operation is not supported for this storage.");
        }

        public void Upload(ConnectionContext destination, IContentStream content)
        {
            new GCloudChunkUploader(this.settings).UploadInChunks(this.bucketName, destination.GetPath(), content);
        }

        public void ReleaseResources()
        {
            if (this.handler != null)
            {
                this.handler.Finish();
            }
            if (this.request != null)
            {
                this.request.Z();
            }
        }

        public static ResultKind[] SupportedItemTypes()
        {
            ResultKind[] kinds = new ResultKind[]
            {
                ResultKind.GoogleCloudStorage
            };
            return kinds;
        }

        /// <summary>
        /// Copies within the same bucket through rewriteTo. The call repeats with the rewriteToken
        /// from the previous reply until the reply's done field is true, because one object can
        /// take several calls.
        /// </summary>
        private void CopyObject(ConnectionContext source, ConnectionContext destination)
        {
            string url = "https://storage.googleapis.com/storage/v1/b/" + ResponseDecoder.JX(this.bucketName) + "/o/" + ResponseDecoder.JX(source.GetPath()) + "/rewriteTo/b/" + ResponseDecoder.JX(this.bucketName) + "/o/" + ResponseDecoder.JX(destination.GetPath()) + "?project=" + this.settings.GetProperty("ProjectId");
            vRw requestSettings = new vRw(this.settings.GetProperties());
            this.request = new vRj(requestSettings);
            requestSettings.IV("Bearer " + this.settings.GetProperty("token"));
            requestSettings.IP("application/json");
            vsv body = new vsv();
            body.S("/json/temporaryHold", "false", viA<vip>.dud);
            body.S("/json/eventBasedHold", "false", viA<vip>.dud);
            // The same body and request object are reused for every call, and only the URL set on
            // the shared settings changes.
            this.request.P(body.ToString());
            string rewriteToken = null;
            bool done;
            do
            {
                string requestUrl = url;
                if (!ResponseDecoder.JJ(rewriteToken))
                {
                    // The token goes through Jt before it is added to the query.
                    requestUrl = url + "&rewriteToken=" + ResponseDecoder.Jt(rewriteToken);
                }

                requestSettings.eB(requestUrl);
                string response = new vRo().u(this.request);
                JsonReader reader = new JsonReader();
                reader.G(true);
                reader.e(response);
                reader.o();
                reader.c("/json/done");
                // done is read through kl with false as the fallback. A reply without a
                // rewriteToken keeps the previous token.
                done = ResponseDecoder.kl(ResponseDecoder.Ra(reader.y(), true), false);
                if (reader.T("/json/rewriteToken"))
                {
                    reader.c("/json/rewriteToken");
                    rewriteToken = ResponseDecoder.Ra(reader.y(), true);
                }
            }
            while (!done);
        }

        /// <summary>
        /// Executes an API service request.
        /// </summary>
        /// <param name="settings">the connection to the driver.</param>
        /// <param name="url">the target service URL to request.</param>
        /// <param name="itemsPath">the path to data to be returned.</param>
        /// <param name="resultHandler">a buffer to process returned data.</param>
        /// <returns>a nextPageToken provided by the service if available.</returns>
        private static string ExecuteListRequest(ConnectionSettings settings, string url, string itemsPath, IExecutable resultHandler)
        {
            vRw requestSettings = new vRw(settings.GetProperties());
            requestSettings.eB(url);
            requestSettings.IV("Bearer " + settings.GetProperties().pz("token"));
            requestSettings.K("application/json");
            requestSettings.IP("application/json");
            string response = new vRo().c(new vRj(requestSettings), "GET");
            JsonStream stream = new JsonStream(settings.GetContext());
            // The root name is set to the nextPageToken location, so GetLastValue yields the token
            // after parsing, while rows under itemsPath go to resultHandler.
            stream.SetRootName("/json/nextPageToken");
            stream.SetPaginationEnabled(false);
            stream.ParseValue(itemsPath);
            stream.SetResultHandler(resultHandler);
            stream.ParseJsonText(response);
            string nextPageToken = stream.GetLastValue();
            return nextPageToken;
        }
    
        /// <summary>
        /// Turns each listed JSON item into a ConnectionContext and collects all of them, across
        /// every page, in one gNj.
        /// </summary>
        private sealed class ObjectListCollector : IExecutable
        {
            private readonly gNj items;

            public ObjectListCollector(ConnectionSettings settings)
            {
                this.items = ConnectionStringParser.CreateFilterFromSettings(settings);
            }

            public void AddListedObject(IActionContext context)
            {
                IPropertyBag properties = context.OF();
                string name = properties.pz("name");
                int index = name.LastIndexOf("/");
                // A name ending in a slash is treated as a folder marker, while docs/a/b.txt gives
                // a file whose name follows the last slash, b.txt.
                bool isFile = !name.EndsWith("/");
                string fileName = index != -1 ? PathMatch.f(name, index + 1) : name;
                // Missing timestamps become -1, and present ones go through DateParser.j and Ey.
                long updated = !ResponseDecoder.JJ(properties.pz("updated")) ? DateParser.j(properties.pz("updated")).Ey() : -1L;
                long created = !ResponseDecoder.JJ(properties.pz("timeCreated")) ? DateParser.j(properties.pz("timeCreated")).Ey() : -1L;
                this.items.Add(new ConnectionContext(ResultKind.GoogleCloudStorage, name, fileName, isFile, updated, created));
            }

            public gNj GetResults()
            {
                // Returns the collector's own gNj instance, to which every page's items were
                // added.
                gNj results = this.items;
                return results;
            }
        }
    }
}
