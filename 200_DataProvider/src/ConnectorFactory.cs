/*
 * Maps between URI scheme prefixes, connection type names and EntryKind values through one shared
 * instance whose constructor fills two tables. DetectKind chooses a kind from a URI's prefix, and
 * for s3 URIs also from the connection's base URL options. ValidateUri checks that kind against
 * the configured ConnectionType. The remaining static methods are lookups in the two tables.
 */
using System;

namespace DataProvider {
    internal class ConnectorFactory {
    private ConnectorFactory() {
        InitPrefixes();
        InitConnectionTypes();
    }
    /// <summary>
    /// Keys are lowercase, and LookupKind lowercases its input before the lookup, so ConnectionType
    /// values match regardless of case.
    /// </summary>
    private readonly ConnectionProperties<string, EntryKind> connectionTypes = new ConnectionProperties<string, EntryKind>();
    private readonly ConnectionProperties<EntryKind, string> prefixes = new ConnectionProperties<EntryKind, string>();
    public static string GetPrefix(EntryKind kind) {
        string prefix = GetInstance().LookupPrefix(kind);
        return prefix;
    }
    public static EntryKind ParseConnectionType(string name) {
        EntryKind kind = GetInstance().LookupKind(name);
        return kind;
    }
    public static EntryKind DetectKind(string uri, IDatabase database) {
        EntryKind kind = EntryKind.none;
        if (StringUtil.vO(uri)) return kind;
        string lower = uri.ToLower();
        ConnectionStringEnumerator keys = StringUtil.xc<EntryKind, string>(GetInstance().prefixes);
        while (keys.ie()) {
            EntryKind candidate = (EntryKind)keys.ib();
            if (lower.StartsWith(GetInstance().prefixes.j(candidate))) {
                kind = candidate;
                if (kind == EntryKind.S3CS) kind = EntryKind.S3;
                break;
            }
        }
        // An s3 URI becomes S3CS when the connection supplies a base URL through StorageBaseURL or
        // CustomURL. It returns to S3 when StringUtil.tC holds for that base URL with one of the
        // listed prefixes.
        if (kind == EntryKind.S3) {
            if (null != database) {
                string baseUrl = StringUtil.tQ(database.GetConnectionOption("StorageBaseURL"), database.GetConnectionOption("CustomURL"));
                if (!StringUtil.vO(baseUrl)) {
                    kind = EntryKind.S3CS;
                    string[] awsPrefixes = new string[] {
                        "s3.dualstack.",
                        "s3-accesspoint.",
                        "s3-website-",
                        "s3-website.",
                        "s3-fips-",
                        "s3-fips.",
                        "s3-"
                    };
                    foreach(string awsPrefix in awsPrefixes) {
                        if (StringUtil.tC(baseUrl, awsPrefix, true)) {
                            kind = EntryKind.S3;
                            break;
                        }
                    }
                }
            }
        }
        else if (kind == EntryKind.none) {
            if (lower.StartsWith("{") && lower.EndsWith("}")) kind = EntryKind.stream;
            else if (!(lower.Contains("://") && !lower.StartsWith("file://"))) kind = EntryKind.local;
        }
        return kind;
    }
    /// <summary>
    /// Nothing is checked when there is no URI or no ConnectionType. The URI's kind is detected
    /// without a connection, so an s3 URI is compared as S3. A local type accepts URIs that
    /// DetectKind reports as none; any other mismatch throws, naming the expected prefix and the
    /// root of the given URI.
    /// </summary>
    public static void ValidateUri(IDatabase database, AttributeCollection2 properties, string uri) {
        if (StringUtil.vO(uri)) return;
        string type = null;
        if (null != properties) type = properties.Lf("ConnectionType");
        type = StringUtil.tQ(type, database.GetConnectionOption("ConnectionType"));
        if (StringUtil.vO(type)) return;
        EntryKind expected = ParseConnectionType(type);
        EntryKind actual = DetectKind(uri, null);
        if (expected == EntryKind.local && actual == EntryKind.none) return;
        if (actual != expected) {
            string typeName = StringUtil.vM(ConnectorFactory.GetConnectionTypeName(expected));
            string prefix = ConnectorFactory.GetPrefix(expected);
            string provided = PathUtils.ResolveRootPath(uri);
            throw new DetailedException("500", StringUtil.UU("URI for connection type {0} must start with the prefix: {1}. Provided prefix: {2}.", false, typeName, prefix, provided));
        }
    }
    /// <summary>
    /// Reverse lookup that scans the name table and returns the first name mapped to kind, or an
    /// empty string when there is none, as for S3CS.
    /// </summary>
    public static string GetConnectionTypeName(EntryKind kind) {
        ConnectionProperties<string, EntryKind> types = GetInstance().connectionTypes;
        ConnectionStringEnumerator names = StringUtil.xc<string, EntryKind>(types);
        while (names.ie()) {
            string name = names.ib().ToString();
            if (kind == types.j(name)) return name;
        }
        return "";
    }
    string LookupPrefix(EntryKind kind) {
        if (kind == EntryKind.none) return "";
        else if (prefixes.ContainsKey(kind)) return prefixes.j(kind);
        else return "";
    }
    /// <summary>
    /// Unknown names throw instead of falling back to a default kind.
    /// </summary>
    EntryKind LookupKind(string name) {
        if (StringUtil.vO(name)) return EntryKind.none;
        else if (connectionTypes.ContainsKey(name.ToLower())) return connectionTypes.j(name.ToLower());
        throw new DetailedException("", StringUtil.ro("Invalid ConnectionType specified {0}", name));
    }
    void InitPrefixes() {
        prefixes.I(EntryKind.https, "https://");
        prefixes.I(EntryKind.http, "http://");
        prefixes.I(EntryKind.ftps, "ftps://");
        prefixes.I(EntryKind.ftp, "ftp://");
        prefixes.I(EntryKind.gdrive, "gdrive://");
        prefixes.I(EntryKind.box, "box://");
        prefixes.I(EntryKind.sp, "sp://");
        prefixes.I(EntryKind.sprest, "sprest://");
        prefixes.I(EntryKind.S3, "s3://");
        prefixes.I(EntryKind.S3CS, "s3://");
        prefixes.I(EntryKind.dropbox, "dropbox://");
        prefixes.I(EntryKind.azureblob, "azureblob://");
        prefixes.I(EntryKind.sftp, "sftp://");
        prefixes.I(EntryKind.ADLGen2SSL, "abfss://");
        prefixes.I(EntryKind.ADLGen2, "abfs://");
        prefixes.I(EntryKind.wasabi, "wasabi://");
        prefixes.I(EntryKind.onedrive, "onedrive://");
        prefixes.I(EntryKind.gs, "gs://");
        prefixes.I(EntryKind.os, "os://");
        prefixes.I(EntryKind.ibmobjectstorage, "ibmobjectstorage://");
        prefixes.I(EntryKind.hdfs, "webhdfs://");
        prefixes.I(EntryKind.hdfs_secure, "webhdfss://");
        prefixes.I(EntryKind.azurefile, "azurefile://");
        prefixes.I(EntryKind.onelake, "onelake://");
        prefixes.I(EntryKind.local, "file://");
    }
    void InitConnectionTypes() {
        connectionTypes.I("local", EntryKind.local);
        connectionTypes.I("amazon s3", EntryKind.S3);
        connectionTypes.I("azure blob storage", EntryKind.azureblob);
        connectionTypes.I("azure data lake storage gen2", EntryKind.ADLGen2);
        connectionTypes.I("azure data lake storage gen2 ssl", EntryKind.ADLGen2SSL);
        connectionTypes.I("azure files", EntryKind.azurefile);
        connectionTypes.I("box", EntryKind.box);
        connectionTypes.I("dropbox", EntryKind.dropbox);
        connectionTypes.I("ftp", EntryKind.ftp);
        connectionTypes.I("ftps", EntryKind.ftps);
        connectionTypes.I("google cloud storage", EntryKind.gs);
        connectionTypes.I("google drive", EntryKind.gdrive);
        connectionTypes.I("hdfs", EntryKind.hdfs);
        connectionTypes.I("hdfs secure", EntryKind.hdfs_secure);
        connectionTypes.I("http", EntryKind.http);
        connectionTypes.I("https", EntryKind.https);
        connectionTypes.I("ibm object storage source", EntryKind.ibmobjectstorage);
        connectionTypes.I("onedrive", EntryKind.onedrive);
        connectionTypes.I("oracle cloud storage", EntryKind.os);
        connectionTypes.I("sftp", EntryKind.sftp);
        connectionTypes.I("sharepoint rest", EntryKind.sprest);
        connectionTypes.I("sharepoint soap", EntryKind.sp);
        connectionTypes.I("wasabi", EntryKind.wasabi);
        connectionTypes.I("onelake", EntryKind.onelake);
        connectionTypes.I("custom stream", EntryKind.stream);
    }
    static ConnectorFactory GetInstance() {
        return instance;
    }
    /// <summary>
    /// True when kind is among the kinds listed by S3StorageAdapter.GetFeatures; IsObjectStorage
    /// uses the same test.
    /// </summary>
    public static bool IsS3Compatible(EntryKind kind) {
        foreach(EntryKind supported in S3StorageAdapter.GetFeatures())
        if (kind == supported) return true;
        return false;
    }
    public static bool IsObjectStorage(EntryKind kind) {
        return IsS3Compatible(kind);
    }
    /// <summary>
    /// Created by the static initializer, which runs the constructor and fills both tables before
    /// any static method reads them.
    /// </summary>
    static ConnectorFactory instance = new ConnectorFactory();
    }
}
