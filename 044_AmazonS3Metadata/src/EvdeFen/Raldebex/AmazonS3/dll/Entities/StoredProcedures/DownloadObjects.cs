/*
 * Downloads either one named object or every listed object in a bucket, writing to a local folder
 * or collecting the content in memory. Execute reads the config, parses optional last-modified
 * bounds and a byte range, and resolves the endpoint URL. With no object name, it runs
 * ListObjectsDoc with this instance as the callback. HandleResults then filters each listed row by
 * size and date and saves the matches. With an object name, the object is saved directly. The
 * fields carry the parameters, config, date bounds and folder from Execute into the callbacks, so
 * Execute must run first.
 */
using System;

namespace EvdeFen.Raldebex.AmazonS3.dll.Entities.StoredProcedures
{
    internal class DownloadObjects : StoredProcedure, ResultsCallBack
    {
        private ProcedureParameters parameters;
        private Config config;
        /// <summary>
        /// The flags record whether each bound was supplied, since the DateValue fields stay unset
        /// otherwise.
        /// </summary>
        private DateValue mindate;
        private DateValue maxdate;
        private bool hasmindate;
        private bool hasmaxdate;
        private string localfolderpath;

        public void Execute(ProcedureParameters args)
        {
            parameters = args;
            config = args.GetConfig();
            Util.ValidateRegionConfig(args.GetContext(), config, false);
            var connection = (Connection) args.GetProperty("CONNECTION");
            var customURL = config.GetValue("CustomURL");
            var obj = config.GetValue("object");
            var updatedstartdate = config.GetValue("updatedstartdate");
            var updatedenddate = config.GetValue("updatedenddate");
            localfolderpath = config.GetValue("localfolderpath");
            if (!string.IsNullOrEmpty(localfolderpath))
            {
                // Writing to the local file system triggers the connection's OnAuth check first.
                connection.OnAuth(AuthParams.BrowserAuthParam, "DownloadObjects");
            }

            if (!string.IsNullOrEmpty(updatedstartdate))
            {
                mindate = DateValue.Parse(updatedstartdate);
                hasmindate = true;
            }

            if (!string.IsNullOrEmpty(updatedenddate))
            {
                maxdate = DateValue.Parse(updatedenddate);
                hasmaxdate = true;
            }

            var serviceProvider = Util.ObjectToInt(config.GetValue("ServiceProvider"), 0);
            var startbytes = Util.ObjectToLong(config.GetValue("byterangestart"), 0);
            var endbytes = Util.ObjectToLong(config.GetValue("byterangeend"), 0);
            // A range is set only when the end is positive and beyond the start. For example, 100
            // and 499 give "100-499", and 0 and 0 give no range.
            if (endbytes > 0 && endbytes > startbytes)
            {
                config.SetValue("range", startbytes + "-" + endbytes);
            }

            string url;
            if (serviceProvider == AuthHelper.CustomEndpointProvider)
            {
                url = AuthHelper.BucketRegion("", customURL, serviceProvider);
            }
            else
            {
                var region = AuthHelper.GenerateFullURLObject(parameters, config);
                config.SetValue("Region", region);
                url = "https://" + AuthHelper.BucketRegion(region, customURL, serviceProvider);
            }

            config.SetValue("url", url);

            // An empty object name switches to listing mode, and each listed row arrives in
            // HandleResults.
            if (string.IsNullOrEmpty(obj))
            {
                args.ExecWithCallback(new ListObjectsDoc(), config, this);
            }
            else
            {
                parameters.Set("status", "success");
                // EncodeFilename defaults to true. In that case CreateFoldersOnDownload is never
                // consulted, because of the else-if.
                if (Util.ObjectToBool(connection.GetValue("EncodeFilename"), true))
                {
                    obj = Util.EncodeFileName(obj);
                }
                else if (Util.ObjectToBool(connection.GetValue("CreateFoldersOnDownload"), false))
                {
                    // Dropping the last segment leaves the parent directory. With "/" as
                    // separator, folder "C:/d" and object "a/b.txt" give "C:/d/a". A
                    // ServiceException while creating it is ignored.
                    var parts = Util.Split(localfolderpath + PathUtil.Separator() + obj, PathUtil.Separator());
                    var folder = Util.Join(PathUtil.Separator(), parts, 0, parts.Length - 1);
                    try
                    {
                        Util.CreateDirectories(folder);
                    }
                    catch (ServiceException)
                    {
                    }
                }

                // Without a local folder, LocalFile stays unset, and SaveObjectToFile returns the
                // content in memory.
                if (!string.IsNullOrEmpty(localfolderpath))
                {
                    config.SetValue("LocalFile", localfolderpath + PathUtil.Separator() + obj);
                }

                SaveObjectToFile(config);
            }
        }

        public string GetDescription()
        {
            var s = "";
            return s;
        }

        /// <summary>
        /// Rows with size 0 are skipped. For each remaining row, auth is re-added and the file path
        /// is built with "/". The date bounds are inclusive. Both bounds require lastmod within
        /// [min, max], one bound checks only that side, and no bounds save every row. Each row
        /// overwrites the shared config's LocalFile and object before saving.
        /// </summary>
        public void HandleResults(Config row)
        {
            if (Util.ObjectToInt(row.GetValue("size"), 0) > 0)
            {
                AuthUtilities.AddAuth(config, (Connection) parameters.GetProperty("connection"));
                config.SetValue("LocalFile", localfolderpath + "/" + Util.EncodeFileName(row.GetValue("object")));
                config.SetValue("object", row.GetValue("object"));

                var gmtdate = DateValue.Parse(row.GetValue("lastmod"));
                if (hasmaxdate && hasmindate)
                {
                    if (gmtdate.CompareTo(mindate) >= 0 && gmtdate.CompareTo(maxdate) <= 0)
                        SaveObjectToFile(config);
                }
                else if (hasmaxdate && gmtdate.CompareTo(maxdate) <= 0)
                {
                    SaveObjectToFile(config);
                }
                else if (hasmindate && gmtdate.CompareTo(mindate) >= 0)
                {
                    SaveObjectToFile(config);
                }
                else if (!hasmaxdate && !hasmindate)
                {
                    SaveObjectToFile(config);
                }
            }
        }

        /// <summary>
        /// Downloads the object named in args to LocalFile, or into memory when LocalFile is empty.
        /// For memory downloads, the bytes go to the "stream:FileStream" output if one was
        /// supplied, and Content is empty. Otherwise they are returned as the Content string. Any
        /// failure is rethrown as AmazonS3Exception. Stream close errors are swallowed, and the
        /// storage service is always closed.
        /// </summary>
        private void SaveObjectToFile(Config args)
        {
            var bucket = args.GetValue("Bucket");
            var obj = args.GetValue("Object");
            var localfile = args.GetValue("LocalFile");
            var whichstream = (DataStream) parameters.GetProperty("stream:FileStream");
            var tostring = string.IsNullOrEmpty(localfile);
            OutputStream stream = null;
            IStorageService apiService = null;
            MemoryDataStream ms = null;
            try
            {
                if (tostring)
                {
                    ms = new MemoryDataStream();
                    stream = new StreamOutput(ms);
                }
                else
                {
                    // The second argument to OutputFiles.Open is passed as true.
                    stream = OutputFiles.Open(localfile, true);
                }

                var uri = "s3://" + bucket + "/" + obj;
                var hou = new HostedObjectUri(parameters, args, uri);
                hou.SetOutputStream(stream);
                apiService = StorageServiceFactory.GetInstance().Create(hou);
                apiService.GetObject(new ObjectRequest(ObjectType.File, hou.GetObjectPath()));
                // Flushing before reading the memory buffer ensures all written bytes are
                // included.
                stream.Flush();
                if (whichstream != null && ms != null)
                {
                    whichstream.SetBytes(ms.ToArray());
                }

                parameters.Set("Bucket", bucket);
                parameters.Set("Object", obj);
                parameters.Set("LocalFile", localfile);
                parameters.Set("Content", tostring && whichstream == null ? Util.NewString(ms.ToArray()) : "");
                parameters.PrintWarning("Object '" + obj + "' was retrieved to the file " + localfile, null);
            }
            catch (Exception ex)
            {
                throw new AmazonS3Exception(ex);
            }
            finally
            {
                try
                {
                    if (stream != null)
                        stream.Close();
                    if (ms != null)
                        ms.Close();
                }
                catch (Exception)
                {
                }

                if (apiService != null)
                    apiService.Close();
            }
        }
    }
}
