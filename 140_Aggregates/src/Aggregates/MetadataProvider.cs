/*
 * Supplies service-metadata settings for a connection. Initialize must run first: it reads the
 * url, metadata folder and disk-write option from the parameters, then hands this object and a
 * process-wide resource store to a ServiceLoader. GetMetadataUrl works out where the WSDL lives,
 * preferring the connection's __MetaDataUrl entry, otherwise scraping a service page, and falling
 * back to a fixed path under url. The static accessors read entries for that same fixed WSDL file
 * name from the shared store.
 */
using System;
using System.Collections.ObjectModel;

namespace Aggregates
{
    internal class MetadataProvider : GpOperationBase, IServiceMetadata
    {
        private readonly ConnectionContext connection;

        private RequestContext2 context = null;

        private ParameterSet parameters = null;

        private string url = "";

        private string metadataFolder = "";

        private bool writeFilesToDisk = false;

        /// <summary>
        /// Static, so every instance and both static accessors work with the single store that
        /// Initialize passes to the loader.
        /// </summary>
        private static ResourceStore resourceStore = new ResourceStore();

        public MetadataProvider(ConnectionContext connection)
        {
            this.connection = connection;
        }

        public void Initialize(RequestContext2 context, ParameterSet parameters)
        {
            try
            {
                this.parameters = parameters;
                this.context = context;
                this.url = parameters.sJ("url");
                this.metadataFolder = parameters.sJ("_metadatafolder");
                this.writeFilesToDisk = StringUtil.Cl(parameters.sJ("_writefilestodisk"), this.writeFilesToDisk);
                ServiceLoader loader;
                // A slash is appended only when url passes the xD check and lacks one (base
                // becomes base/), so the later concatenations with Dynamics/GPService and the
                // Metadata path form proper paths.
                bool skipSlash = StringUtil.xD(this.url) || this.url.EndsWith("/");
                if (!skipSlash)
                {
                    this.url += "/";
                }
                loader = new ServiceLoader();
                loader.y(ServiceUtil.nv(this.context), this, MetadataProvider.resourceStore, true);
            }
            catch (System.Exception err)
            {
                // The failure is logged first, then rethrown as ServiceException with code 500 and
                // text from StringUtil.IP, so callers see one exception type.
                this.LogError(err);
                throw new ServiceException("500", StringUtil.IP(err));
            }
        }

        public ServiceConfigurator CreateConfiguration()
        {
            ServiceConfigurator configurator = new ServiceConfigurator(this.parameters, ServiceUtil.nv(this.context));
            configurator.aG("NONE");
            ServiceConfigurator result = configurator;
            return result;
        }

        public string GetFileNameFromUrl(string fullPath)
        {
            // LastIndexOf returns -1 when there is no slash, making the start index 0; for
            // a/b/x.wsdl the index passed is 4.
            fullPath = StringSlicer.D(fullPath, fullPath.LastIndexOf('/') + 1);
            string result;
            // Testing > 0 means a separator found only at index 0 does not trigger the second
            // trim.
            bool hasSeparator = fullPath.IndexOf(PathSeparator.D()) > 0;
            if (hasSeparator)
            {
                fullPath = StringSlicer.D(fullPath, fullPath.LastIndexOf(PathSeparator.D()) + 1);
            }
            result = fullPath;
            return result;
        }

        public string GetMetadataFolder()
        {
            string result = this.metadataFolder;
            return result;
        }

        public string GetMetadataUrl()
        {
            try
            {
                // Discovery runs only when neither servicename nor configname passes the xD check;
                // otherwise control skips to the fixed fallback path.
                bool configured = !StringUtil.xD(this.context.sq("servicename")) || !StringUtil.xD(this.context.sq("configname"));
                if (!configured)
                {
                    ConnectionContext connectionContext = (ConnectionContext)this.context.sE("connection");
                    // configured is reused with the opposite sense: true here means xD rejected
                    // the __MetaDataUrl entry, so discovery continues instead of returning it.
                    configured = StringUtil.xD(connectionContext.Am("__MetaDataUrl"));
                    if (!configured)
                    {
                        return connectionContext.Am("__MetaDataUrl");
                    }
                    MetadataDownloader downloader = new MetadataDownloader();
                    ServiceConfigurator configurator = new ServiceConfigurator(this.context.CR(), ServiceUtil.nv(this.context));
                    configurator.IO(this.url + "Dynamics/GPService");
                    MetadataRequest request = new MetadataRequest(configurator);
                    string response = downloader.N(request);
                    // Capture group 1 is the lazily matched text inside the quotes that follow
                    // svcutil.exe <A HREF=, so it stops at the first closing quote.
                    RegexPattern pattern = new RegexPattern("svcutil.exe <A HREF=\"(.*?)\"", 4);
                    RegexMatchResult match = pattern.u(response);
                    string metadataUrl = match.j(1);
                    configured = StringUtil.xD(metadataUrl);
                    if (!configured)
                    {
                        // The discovered URL is passed to Rg under the same key that the earlier
                        // Am call reads.
                        connectionContext.Rg("__MetaDataUrl", metadataUrl);
                        return metadataUrl;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Reached when configuration names are present, when no URL was captured, or when any
            // step threw, because the empty catch discards every exception.
            return this.url + "Metadata/WCF/Full/schemas.microsoft.com.dynamics.gp.2010.01.wsdl";
        }

        public string GetMetadataFileName()
        {
            return "schemas.microsoft.com.dynamics.gp.2010.01.wsdl";
        }

        public bool ShouldWriteFilesToDisk()
        {
            bool result = this.writeFilesToDisk;
            return result;
        }

        public static KeyedCollection<string, CriteriaNode> GetResourceMap()
        {
            KeyedCollection<string, CriteriaNode> result = MetadataProvider.resourceStore.r("schemas.microsoft.com.dynamics.gp.2010.01.wsdl").c();
            return result;
        }

        public static ResultCollection<ResourceItem> IsCashReceipt()
        {
            ResultCollection<ResourceItem> result = MetadataProvider.resourceStore.r("schemas.microsoft.com.dynamics.gp.2010.01.wsdl").D();
            return result;
        }

        public int GetDefaultCount()
        {
            int result = 0;
            return result;
        }

        /// <summary>
        /// Swallows its own failures so that logging never replaces the exception being reported;
        /// nothing is logged when connection or its AU() result is null.
        /// </summary>
        public void LogError(System.Exception error)
        {
            try
            {
                bool noLogger = this.connection == null || this.connection.AU() == null;
                if (!noLogger)
                {
                    this.connection.AU().o(5, LogCategory.cS, StringUtil.IT(error));
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
