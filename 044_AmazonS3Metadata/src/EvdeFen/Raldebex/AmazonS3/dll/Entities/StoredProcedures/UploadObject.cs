/*
 * Uploads objects to a bucket from local files, from rows of an aggregate query, or from streamed
 * content. Execute resolves the region, except for custom endpoints, and keeps it in a field. With
 * a local path and no aggregate, that path is uploaded using the config's access policy. With an
 * aggregate, each row's localfilepath and access are uploaded the same way. With no local path,
 * the "stream:content" stream is uploaded. CreateAssetWithMetas expands a path into files.
 * CreateObjectWithStreamContent names the object, opens the source, calls PutObject and reports
 * the result.
 */
using System;
using System.IO;

namespace EvdeFen.Raldebex.AmazonS3.dll.Entities.StoredProcedures
{
    internal class UploadObject : StoredProcedure
    {
        private Connection connection;
        /// <summary>
        /// Stays null for the custom endpoint provider, so CreateAssetWithMetas does not restore a
        /// region then.
        /// </summary>
        private string region = null;

        public void Execute(ProcedureParameters args)
        {
            var config = args.GetConfig();
            Util.ValidateRegionConfig(args.GetContext(), config, false);
            connection = (Connection) args.GetProperty("connection");
            var objectinformationaggregate = "objectinformationaggregate";
            var metas = args.GetAsString(objectinformationaggregate);
            var localfile = config.GetValue("localfilepath");

            if (!string.IsNullOrEmpty(localfile))
            {
                // Reading from the local file system triggers the connection's OnAuth check first.
                connection.OnAuth(AuthParams.BrowserAuthParam, "UploadObject");
            }

            var serviceProvider = Util.ObjectToInt(config.GetValue("ServiceProvider"), 0);
            if (serviceProvider != AuthHelper.CustomEndpointProvider)
            {
                region = AuthHelper.GenerateFullURLObject(args, config);
                config.SetValue("Region", region);
            }
            if (!string.IsNullOrEmpty(localfile))
            {
                if (string.IsNullOrEmpty(metas))
                {
                    CreateAssetWithMetas(args, config, localfile, config.GetValue("access"));
                }
                else
                {
                    QueryResult ss;
                    try
                    {
                        ss = connection.GetSession().Query(new AggregateQuery(metas));
                    }
                    catch (Exception ex)
                    {
                        throw new AmazonS3Exception(ex);
                    }

                    // Rows are uploaded in order. A row without localfilepath throws at that
                    // point, and uploads from earlier rows remain in place.
                    if (ss.RowCount() > 0)
                    {
                        var accessColumn = ss.ColumnIndex("access");
                        var localfilepathColumn = ss.ColumnIndex("localfilepath");
                        while (ss.Next())
                        {
                            if (!ss.HasValue(ss.ColumnIndex("localfilepath")))
                                throw ErrorFactory.Create("500", "Local file path is required.");
                            var access = ss.GetString(accessColumn);
                            var localfilepath = ss.GetString(localfilepathColumn);
                            CreateAssetWithMetas(args, config, localfilepath, access);
                        }
                    }
                }
            }
            else
            {
                CreateObjectWithStreamContent(args, config);
            }
        }

        private void CreateAssetWithMetas(ProcedureParameters args, Config config, string localfile, string access)
        {
            // A missing access value becomes "PRIVATE".
            config.SetValue("AccessPolicy", Util.GetFirst(access, "PRIVATE"));
            try
            {
                // If the path yields files for "*.*", each one is uploaded in turn. Otherwise the
                // path itself is uploaded as one file. I/O errors are wrapped in
                // AmazonS3Exception.
                var sss = Util.GetFilesFromPath(localfile, "*.*");
                if (sss.Length > 0)
                {
                    foreach (var ss in sss)
                    {
                        // Before each file the stored region is written back into the shared
                        // config, and auth is re-added after each upload.
                        if (region != null)
                            config.SetValue("Region", region);
                        config.SetValue("localfile", ss);
                        CreateObjectWithStreamContent(args, config);
                        AuthUtilities.AddAuth(config, (Connection) args.GetProperty("connection"));
                    }
                }
                else
                {
                    config.SetValue("localfile", localfile);
                    CreateObjectWithStreamContent(args, config);
                }
            }
            catch (IOException e)
            {
                throw new AmazonS3Exception(e);
            }
        }

        public string GetDescription()
        {
            var s = "";
            return s;
        }

        private void CreateObjectWithStreamContent(ProcedureParameters args, Config config)
        {
            DataStream sourceStream = null;
            IStorageService amazonApiService = null;
            try
            {
                var folderpath = config.GetValue("FolderPath");
                var bucketName = config.GetValue("Bucket");
                var localfile = config.GetValue("LocalFile");
                // Local uploads trigger OnAuth again for each object, including each file of a
                // folder.
                if (!string.IsNullOrEmpty(localfile))
                {
                    connection.OnAuth(AuthParams.BrowserAuthParam, "UploadObject");
                }

                var objectname = "";
                // With a local file, a configured Object name is used before the name derived from
                // the file. Stream content instead requires "filename".
                if (!string.IsNullOrEmpty(localfile))
                    objectname = Util.GetFirst(config.GetValue("Object"), Util.GetObjectName(args, localfile));

                else
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(config.GetValue("filename")))
                        {
                            objectname = config.GetValue("filename");
                        }
                        else
                        {
                            throw new AmazonS3Exception("FileName must be specified when inserting an object through the Content column.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // The missing-filename error is caught here and wrapped a second time, and
                        // the outer catch wraps it once more.
                        throw new AmazonS3Exception(ex);
                    }
                }

                if (!string.IsNullOrEmpty(folderpath))
                {
                    // Backslashes become "/", one leading "/" is dropped, and a trailing "/" is
                    // ensured. For example, "\docs\in" with "a.txt" gives "docs/in/a.txt".
                    folderpath = folderpath.Replace("\\", "/");
                    if (folderpath.StartsWith("/"))
                        folderpath = folderpath.Substring(1);
                    if (!folderpath.EndsWith("/"))
                        folderpath = folderpath + "/";
                    objectname = folderpath + objectname;
                }

                var uri = "s3://" + bucketName + "/" + objectname;
                var hou = new HostedObjectUri(args, config, uri);
                amazonApiService = StorageServiceFactory.GetInstance().Create(hou);

                // Without a local file, the source is the "stream:content" property; otherwise the
                // file is opened as a stream.
                sourceStream = string.IsNullOrEmpty(localfile) ? (DataStream) args.GetProperty("stream:content") : new FileDataStream(localfile);
                // The content type is chosen from the object path.
                amazonApiService.PutObject(new ObjectRequest(hou.GetObjectType(), hou.GetObjectPath(), Util.GetMimeType(hou.GetObjectPath()), true), sourceStream);

                args.Set("Object", objectname);
                args.Set("Bucket", bucketName);
                args.Set("Status", "success");
                args.PrintWarning("Object '" + objectname + "' was created in the bucket: " + bucketName, null);
            }
            catch (Exception ex)
            {
                // Every failure, including one already wrapped, is rethrown as AmazonS3Exception.
                throw new AmazonS3Exception(ex);
            }
            finally
            {
                try
                {
                    // Close errors on the source are swallowed so the storage service is still
                    // closed.
                    if (sourceStream != null)
                        sourceStream.Close();
                }
                catch (Exception)
                {
                }

                if (amazonApiService != null)
                    amazonApiService.Close();
            }
        }
    }
}
