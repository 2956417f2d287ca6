/*
 * Stores two lookup maps in one instance created by a static initializer: storage kind to URI
 * prefix, and lower-case display name to kind. The constructor fills both maps, and every static
 * method reaches them through GetInstance. DetectConnectionType matches a URI against the
 * prefixes, treats S3 URIs with a non-S3 custom endpoint as AmazonS3Custom, and classifies strings
 * without a scheme as local files or "{...}" variables. ValidateUri reuses that detection to check
 * a declared kind, while GetTypeName and GetConnectionType translate between kinds and display
 * names.
 */
using System;


using AmazonS3Metadata;

namespace AmazonS3Metadata
{
    internal class ConnectionTypeRegistry
    {
        /// <summary>
        /// Keys are stored lower-case, and LookupType lower-cases its input, so name lookup ignores
        /// case.
        /// </summary>
        private readonly MessageDictionary<string, ResultKind> typeNames = new MessageDictionary<string, ResultKind>();

        private readonly MessageDictionary<ResultKind, string> prefixes = new MessageDictionary<ResultKind, string>();

        private ConnectionTypeRegistry()
        {
            this.RegisterPrefixes();
            RegisterTypeNames();
        }
        public static string GetPrefix(ResultKind kind)
        {
            string prefix = GetInstance().LookupPrefix(kind);
            return prefix;
        }
        public static ResultKind GetConnectionType(string name)
        {
            ResultKind kind = GetInstance().LookupType(name);
            return kind;
        }
        /// <summary>
        /// Empty input gives Unknown. The URI is lower-cased, then compared against each registered
        /// prefix, stopping at the first match.
        /// </summary>
        public static ResultKind DetectConnectionType(string uri, ConnectionOptions options)
        {
            ResultKind kind = ResultKind.Unknown;
            string lower;
            KeyEnumerator keys;
            ResultKind candidate;
            string customUrl;
            string[] amazonHosts;
            ResultKind result;
            if (ResponseDecoder.IsNullOrEmpty(uri))
            {
                result = kind;
            }
            else
            {

                lower = uri.ToLower();
                keys = ResponseDecoder.GetKeyEnumerator<ResultKind, string>(GetInstance().prefixes);

                while (keys.MoveNext())
                {
                    candidate = (ResultKind)keys.GetCurrent();
                    if (lower.StartsWith(GetInstance().prefixes.Get(candidate)))
                    {
                        kind = candidate;
                        if (kind == ResultKind.AmazonS3Custom)
                        {
                            kind = ResultKind.AmazonS3;
                        }
                        break;
                    }
                }
                if (kind == ResultKind.AmazonS3)
                {
                    if (options != null)
                    {
                        customUrl = ResponseDecoder.FirstNonEmpty(options.GetValue("StorageBaseURL"), options.GetValue("CustomURL"));
                        if (!ResponseDecoder.IsNullOrEmpty(customUrl))
                        {
                            kind = ResultKind.AmazonS3Custom;
                            string[] hosts = new string[7];
                            hosts[0] = "s3.dualstack.";
                            hosts[1] = "s3-accesspoint.";
                            hosts[2] = "s3-website-";
                            hosts[3] = "s3-website.";
                            hosts[4] = "s3-fips-";
                            hosts[5] = "s3-fips.";
                            hosts[6] = "s3-";
                            amazonHosts = hosts;

                            for (int i = 0; i < amazonHosts.Length; i++)
                            {
                                if (ResponseDecoder.ContainsText(customUrl, amazonHosts[i], true))
                                {
                                    kind = ResultKind.AmazonS3;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (kind == ResultKind.Unknown)
                    {
                        if (lower.StartsWith("{") && lower.EndsWith("}"))
                        {
                            kind = ResultKind.Variable;
                        }
                        else
                        {
                            if (!(lower.Contains("://") && !lower.StartsWith("file://")))
                            {
                                kind = ResultKind.FileConnection;
                            }
                        }
                    }
                }
                result = kind;
            }
            return result;
        }
        public static void ValidateUri(ResultKind kind, string uri)
        {
            ResultKind detected;
            if (kind != ResultKind.FileConnection && kind != ResultKind.Unknown)
            {
                detected = DetectConnectionType(uri, null);
                if (detected != kind)
                {
                    string code = "500";
                    string format = "URI for connection type {0} must start with the prefix: {1}";
                    bool flag = false;
                    object[] args = new object[2];
                    args[0] = ResponseDecoder.ToTitleCase(GetTypeName(kind));
                    args[1] = GetPrefix(kind);
                    throw new FlattenException(code, ResponseDecoder.FormatArgs(format, flag, args));
                }
            }
        }
        /// <summary>
        /// Scans the name map and returns the first name whose kind matches. Kinds with no
        /// registered name, such as AmazonS3Custom or Variable, give "".
        /// </summary>
        public static string GetTypeName(ResultKind kind)
        {
            MessageDictionary<string, ResultKind> names = GetInstance().typeNames;
            KeyEnumerator keys = ResponseDecoder.GetKeyEnumerator<string, ResultKind>(names);
            string result = "";
            while (keys.MoveNext())
            {
                string name = keys.GetCurrent().ToString();
                ResultKind candidate = names.Get(name);
                if (kind == candidate)
                {
                    result = name;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Unknown and kinds missing from the map, such as Variable, return "" instead of throwing.
        /// </summary>
        private string LookupPrefix(ResultKind kind) {
            string prefix;
            if (kind == ResultKind.Unknown)
            {
                prefix = "";
            }
            else
            {
                if (prefixes.ContainsKey(kind))
                {
                    prefix = prefixes.Get(kind);
                }
                else
                {
                    prefix = "";
                }
            }
            return prefix;
        }
        /// <summary>
        /// Null, empty or unregistered names all give Unknown.
        /// </summary>
        private ResultKind LookupType(string name)
        {
            ResultKind kind;
            if (ResponseDecoder.IsNullOrEmpty(name))
            {
                kind = ResultKind.Unknown;
            }
            else
            {
                if (typeNames.ContainsKey(name.ToLower()))
                {

                    kind = typeNames.Get(name.ToLower());
                }
                else
                {
                    kind = ResultKind.Unknown;
                }
            }
            return kind;
        }

        private void RegisterPrefixes()
        {
            prefixes.Put(ResultKind.Https, "https://");
            prefixes.Put(ResultKind.Http, "http://");
            prefixes.Put(ResultKind.FTPS, "ftps://");
            prefixes.Put(ResultKind.FTP, "ftp://");
            prefixes.Put(ResultKind.GoogleDrive, "gdrive://");
            prefixes.Put(ResultKind.Box, "box://");
            prefixes.Put(ResultKind.SharePoint, "sp://");
            prefixes.Put(ResultKind.SharePointRest, "sprest://");
            prefixes.Put(ResultKind.AmazonS3, "s3://");
            prefixes.Put(ResultKind.AmazonS3Custom, "s3://");
            prefixes.Put(ResultKind.DropBox, "dropbox://");
            prefixes.Put(ResultKind.AzureBlob, "azureblob://");
            prefixes.Put(ResultKind.SFtp, "sftp://");
            prefixes.Put(ResultKind.AzureDataLakeSsl, "abfss://");
            prefixes.Put(ResultKind.AzureDataLake, "abfs://");
            prefixes.Put(ResultKind.AzureDataLakeGen1, "adl://");
            prefixes.Put(ResultKind.Wasabi, "wasabi://");
            prefixes.Put(ResultKind.OneDrive, "onedrive://");
            prefixes.Put(ResultKind.GoogleCloudStorage, "gs://");
            prefixes.Put(ResultKind.OracleCloudStorage, "os://");
            prefixes.Put(ResultKind.IbmObjectStorage, "ibmobjectstorage://");
            prefixes.Put(ResultKind.Hdfs, "webhdfs://");
            prefixes.Put(ResultKind.HdfsSecure, "webhdfss://");
            prefixes.Put(ResultKind.AzureFile, "azurefile://");
            prefixes.Put(ResultKind.FileConnection, "file://");
        }

        private void RegisterTypeNames()
        {
            typeNames.Put("local", ResultKind.FileConnection);
            typeNames.Put("amazon s3", ResultKind.AmazonS3);
            typeNames.Put("azure blob storage", ResultKind.AzureBlob);
            typeNames.Put("azure data lake storage gen1", ResultKind.AzureDataLakeGen1);
            typeNames.Put("azure data lake storage gen2", ResultKind.AzureDataLake);
            typeNames.Put("azure data lake storage gen2 ssl", ResultKind.AzureDataLakeSsl);
            typeNames.Put("azure files", ResultKind.AzureFile);
            typeNames.Put("box", ResultKind.Box);
            typeNames.Put("dropbox", ResultKind.DropBox);
            typeNames.Put("ftp", ResultKind.FTP);
            typeNames.Put("ftps", ResultKind.FTPS);
            typeNames.Put("google cloud storage", ResultKind.GoogleCloudStorage);
            typeNames.Put("google drive", ResultKind.GoogleDrive);
            typeNames.Put("hdfs", ResultKind.Hdfs);
            typeNames.Put("hdfs secure", ResultKind.HdfsSecure);
            typeNames.Put("http", ResultKind.Http);
            typeNames.Put("https", ResultKind.Https);
            typeNames.Put("ibm object storage source", ResultKind.IbmObjectStorage);
            typeNames.Put("onedrive", ResultKind.OneDrive);
            typeNames.Put("oracle cloud storage", ResultKind.OracleCloudStorage);
            typeNames.Put("sftp", ResultKind.SFtp);
            typeNames.Put("sharepoint rest", ResultKind.SharePointRest);
            typeNames.Put("sharepoint soap", ResultKind.SharePoint);
            typeNames.Put("wasabi", ResultKind.Wasabi);
        }

        private static ConnectionTypeRegistry GetInstance()
        {
            ConnectionTypeRegistry registry = instance;
            return registry;
        }

        /// <summary>
        /// Built once when the class is first used, with both maps filled by the constructor before
        /// any lookup runs.
        /// </summary>
        private static ConnectionTypeRegistry instance = new ConnectionTypeRegistry();
    }
}
