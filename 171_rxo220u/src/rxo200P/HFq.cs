/*
 * Implements a generic S3-style object storage client whose bucket, object and part records come
 * from abstract factories that subclasses supply. Settings live in string builders and flags:
 * Reset restores them, plain accessors and the named-setting dispatcher uN expose them, and the
 * numeric serviceProvider chooses region, endpoint, signing, listing and URL-style defaults. A
 * public operation checks that a bucket is set with CA, builds its URL through o/BuildUrl and
 * queues query parameters and headers, then sends the request. The HN override adds the query
 * string, payload hash, extra headers and signature before sending, and HfR clears per-request
 * state afterwards. Responses are read by path queries into records and events, which go to the
 * owner when it implements HkZ.
 */
using System;
using System.Data.Common;
using rxo071P;
using rxu115P;
using EvdeFen.IxdavikUtilsDotNet;
using EvdeFen.ODBCm.Excel.A;
using EvdeFen.ODBCm.Excel.C;
using EvdeFen.ODBCm.Excel.D;
using EvdeFen.ODBCm.Excel.E;
using EvdeFen.ODBCm.Excel.F;
using EvdeFen.ODBCm.Excel.G;
using EvdeFen.ODBCm.Excel.H;
using EvdeFen.ODBCm.Excel.I;
using EvdeFen.ODBCm.Excel.J;
using EvdeFen.ODBCm.Excel.K;
using rxo123P;
using rxu125P;

namespace rxo200P
{
    /// <summary>
    /// Abstract client base. Subclasses create the bucket, object and part records (HfG, HfE, Hfq)
    /// and own the three collections returned by HfC, HfM and HfL. HfC receives listed buckets and
    /// HfM receives listed or inspected objects.
    /// </summary>
    internal abstract class HFq<TBucket, TObject, TPart> : HFP where TBucket : HWN where TObject : HeF where TPart : HeL
    {
        /// <summary>
        /// User metadata as HeO name/value pairs. AddMetadataHeaders sends each pair as a header,
        /// and gK refills the list from response headers.
        /// </summary>
        private ePU metadata;
        /// <summary>
        /// HeH query parameters that AddQueryParams adds to every request sent through HN. lT
        /// empties the list.
        /// </summary>
        private ePU queryParams;
        private HVi accessKey;
        /// <summary>
        /// Canned ACL selector. AddAclHeader maps 0 to 5 onto an x-amz-acl value and sends no
        /// header for any other value.
        /// </summary>
        private int cannedAcl;
        private bool autoDetectSigningRegion;
        private HVi awsProfile;
        private HVi awsProfileDir;
        /// <summary>
        /// Current bucket name. An empty value means no bucket is set, and CA then refuses every
        /// bucket operation.
        /// </summary>
        protected internal HVi N;
        private HVi contentDisposition;
        private HVi contentRange;
        private HVi contentType;
        private HVi copyPartRange;
        /// <summary>
        /// Holds the CustomHTTPMethod setting as given. uN only reads and writes it.
        /// </summary>
        protected internal HVi fue;
        /// <summary>
        /// URL template for the custom provider (255), normalised by s(). It may contain %region%,
        /// which UpdateServiceUrl replaces with the region.
        /// </summary>
        protected internal HVi fuf;
        private bool enforceBucketNameRestrictions;
        private HVi eTag;
        /// <summary>
        /// ForceDeleteNonEmptyBuckets flag. Only lj reads it, and only for provider 3, where it
        /// adds force_delete=true.
        /// </summary>
        protected internal bool fuh;
        private HVi authorizationToken;
        private HVi ifMatch;
        private bool includeContentMD5;
        protected internal bool fuk;
        private bool includePartMD5;
        /// <summary>
        /// Page size for object, upload and version listings. Zero or less (the default is -1)
        /// leaves out the max-keys or max-uploads parameter.
        /// </summary>
        private int maxObjects;
        private int maxParts;
        /// <summary>
        /// Shared data buffer. Uploads take their payload from it, gM reads the downloaded body
        /// into it, and ComputeHash falls back to it when no other source is set.
        /// </summary>
        protected internal HVW T;
        private HVi delimiter;
        private HVi listMarker;
        private HVi prefix;
        private HVi oracleNamespace;
        private HVi auxiliaryMarker;
        /// <summary>
        /// Common prefixes collected by ReadObjectList, kept only while storePrefixList is true. uN
        /// exposes them through PrefixCount and Prefix.
        /// </summary>
        private HVH prefixList;
        private HVi productToken;
        private HVi projectId;
        /// <summary>
        /// Current region. gh normalises it, and both UpdateServiceUrl and DetectSigningRegion read
        /// it.
        /// </summary>
        protected internal HVi fus;
        private HVi responseCacheControl;
        private HVi responseContentDisposition;
        private HVi responseContentEncoding;
        private HVi responseContentLanguage;
        private HVi responseContentType;
        private HVi responseExpires;
        private HVi secretKey;
        private bool sendObjectAcls;
        private HVi sessionToken;
        /// <summary>
        /// SignCustomRequest flag. This class only stores it and reports it.
        /// </summary>
        protected internal bool M;
        /// <summary>
        /// Signing time handed to the signer by ConfigureSigner. Reset sets it to 0.
        /// </summary>
        private long signingTime;
        /// <summary>
        /// SimpleUploadLimit. gs switches to a multipart upload when the source is larger than
        /// this; -1 turns the switch off. Reset sets it to 104857600.
        /// </summary>
        protected internal long fuz;
        /// <summary>
        /// Storage class. Uploads send it as x-amz-storage-class, except for provider 7, where lG
        /// instead builds it into the bucket's location constraint.
        /// </summary>
        protected internal HVi lN;
        private bool storePrefixList;
        private HVi uploadId;
        private bool useEC2RoleCreds;
        private bool useFirewallForEC2Creds;
        private HVi otherHeaders;
        private HVi userToken;
        /// <summary>
        /// Selects the legacy object listing (marker) over the version 2 listing
        /// (continuation-token, list-type=2). Its default depends on the provider.
        /// </summary>
        protected internal bool fve;
        private bool useServerSideEncryption;
        /// <summary>
        /// When true, generated service URLs use https. gE cannot turn it off for providers that
        /// IsSslRequired reports.
        /// </summary>
        protected internal bool fvg;
        private bool useTransferAcceleration;
        /// <summary>
        /// Virtual-host-style flag, read by UseVirtualHostStyle. Turning on transfer acceleration
        /// also sets it.
        /// </summary>
        protected internal bool fvi;
        private HVi versionId;
        private HVi versionMarker;
        /// <summary>
        /// Upload id of a multipart upload that can be resumed. Together with resumablePartNumber
        /// it is the state that lr serialises and gp restores.
        /// </summary>
        private HVi resumableUploadId;
        private int resumablePartNumber;
        /// <summary>
        /// The owner, when it implements HkZ. If it is null, every event method below does nothing.
        /// </summary>
        private HkZ eventSink;
        private HFU signer;
        private HeX hasher;
        /// <summary>
        /// Payload hash text sent as x-amz-content-sha256. ComputeHash or AddPayloadHeaders fill it
        /// for each request, and HfR clears it.
        /// </summary>
        protected internal HVi lh;
        private bool includeRequestMD5;
        /// <summary>
        /// Starts false. When true, gn may change the provider, and the URL template is used only
        /// for provider 255, with its scheme chosen by fvg.
        /// </summary>
        protected internal bool fvm;
        /// <summary>
        /// Type of the last listing call. It starts at -1, so the first listing never continues
        /// from a stale marker.
        /// </summary>
        private int lastListType;
        /// <summary>
        /// Query parameter names that BuildRequestUrl writes without "=value". InitSubResources
        /// rebuilds the list for each provider.
        /// </summary>
        protected internal HVH fvo;
        /// <summary>
        /// Object key of the multipart upload in progress. qS reads it because the per-part
        /// callback receives no key.
        /// </summary>
        private HVi multipartObjectName;
        /// <summary>
        /// Set when the loaded profile supplied an access key. AddRequestHeaders then skips the
        /// instance-credential lookup.
        /// </summary>
        private bool profileHasCredentials;
        /// <summary>
        /// Provider code: 0 to 10, or 255 for a custom endpoint. The methods below branch on it.
        /// </summary>
        private int serviceProvider;
        protected internal HVi fvr;
        private bool skipSigning;

        /// <summary>
        /// Factories for new records and accessors for the collections. Subclasses decide the
        /// concrete types.
        /// </summary>
        protected internal abstract TBucket HfG();
        protected internal abstract TObject HfE();
        protected internal abstract TPart Hfq();
        protected internal abstract ePU HfC();
        protected internal abstract ePU HfM();
        protected internal abstract ePU HfL();

        /// <summary>
        /// Part event, raised by ReadParts only when fireEvents is true.
        /// </summary>
        public abstract void E(int partNumber, string detail1, string detail2, long size, string eTag, string detail3, string detail4);

        /// <summary>
        /// Every field object must exist before Reset runs, because Reset calls into them.
        /// serviceProvider must also be set first, because the region, listing and hosting defaults
        /// depend on it.
        /// </summary>
        public HFq(object owner, object context, int provider) : base(owner, context)
        {
            metadata = new ePU();
            queryParams = new ePU();
            accessKey = new HVi();
            awsProfile = new HVi();
            awsProfileDir = new HVi();
            N = new HVi();
            contentDisposition = new HVi();
            contentRange = new HVi();
            contentType = new HVi();
            copyPartRange = new HVi();
            fue = new HVi();
            fuf = new HVi();
            eTag = new HVi();
            authorizationToken = new HVi();
            ifMatch = new HVi();
            T = new HVW();
            delimiter = new HVi();
            listMarker = new HVi();
            prefix = new HVi();
            oracleNamespace = new HVi();
            auxiliaryMarker = new HVi();
            prefixList = new HVH();
            productToken = new HVi();
            projectId = new HVi();
            fus = new HVi();
            responseCacheControl = new HVi();
            responseContentDisposition = new HVi();
            responseContentEncoding = new HVi();
            responseContentLanguage = new HVi();
            responseContentType = new HVi();
            responseExpires = new HVi();
            secretKey = new HVi();
            sessionToken = new HVi();
            lN = new HVi();
            uploadId = new HVi();
            otherHeaders = new HVi();
            userToken = new HVi();
            versionId = new HVi();
            versionMarker = new HVi();
            resumableUploadId = new HVi();
            eventSink = null;
            lh = new HVi();
            fvo = new HVH();
            multipartObjectName = new HVi();
            fvr = new HVi();

            // Events go to the owner only when it implements HkZ. Otherwise eventSink stays null
            // and the event methods do nothing.
            bool noSink = (!(owner is HkZ));
            if (!noSink)
            {
                eventSink = (HkZ)owner;
            }

            signer = new HFU(context);
            hasher = new HeX(owner, context);

            serviceProvider = provider;
            fvm = false;
            // Reset finishes setup, so a new instance and a reset instance start in the same
            // state.
            Reset();
        }

        /// <summary>
        /// Restores every setting to its default. The provider-dependent defaults (fve, fvi,
        /// region) are recomputed from the current serviceProvider. Of the configuration fields,
        /// fuf is not cleared, so a custom URL template survives a reset.
        /// </summary>
        private void Reset()
        {
            cannedAcl = 0;
            autoDetectSigningRegion = true;
            includeRequestMD5 = false;
            enforceBucketNameRestrictions = false;
            fuh = true;
            // Default FragmentSize, 26214400. The setter n() accepts nothing below 5242880.
            fsw = 26214400;
            includeContentMD5 = false;
            fuk = false;
            includePartMD5 = false;
            lastListType = -1;
            maxObjects = -1;
            maxParts = -1;
            resumablePartNumber = 0;
            prefixList.W();
            profileHasCredentials = false;
            fto = true;
            sendObjectAcls = true;
            M = true;
            signingTime = 0;
            fuz = 104857600;
            skipSigning = false;
            storePrefixList = false;
            useEC2RoleCreds = false;
            useFirewallForEC2Creds = false;
            // Legacy listing is the default only for providers 6, 1, 2, 5 and 10. See
            // UsesLegacyListingByDefault.
            fve = UsesLegacyListingByDefault();
            useServerSideEncryption = false;
            fvg = true;
            useTransferAcceleration = false;
            fvi = UsesVirtualHostingByDefault();

            lT();

            HfC().Clear();
            HfM().Clear();
            HfL().Clear();

            // gh also rebuilds the service URL through UpdateServiceUrl, using the provider's
            // default region.
            gh(GetDefaultRegion());

            accessKey.B();
            resumableUploadId.B();
            awsProfile.B();
            awsProfileDir.B();
            signer.l();
            lh.B();
            N.B();
            contentDisposition.B();
            contentRange.B();
            contentType.B();
            copyPartRange.B();
            fue.B();
            eTag.B();
            authorizationToken.B();
            hasher.c();
            ifMatch.B();
            T.J();
            delimiter.B();
            listMarker.B();
            prefix.B();
            oracleNamespace.B();
            auxiliaryMarker.B();
            multipartObjectName.B();
            productToken.B();
            projectId.B();
            ftb.B();
            responseCacheControl.B();
            responseContentDisposition.B();
            responseContentEncoding.B();
            responseContentLanguage.B();
            responseContentType.B();
            responseExpires.B();
            secretKey.B();
            sessionToken.B();
            lN.B();
            uploadId.B();
            userToken.B();
            versionId.B();
            versionMarker.B();
            // Both are rebuilt after the fields above are cleared. ConfigureSigner therefore hands
            // the signer the now-empty keys, and the sub-resource list matches the current
            // provider.
            InitSubResources();
            ConfigureSigner();
        }

        public string l()
        {
            string value = accessKey.n();
            return value;
        }

        /// <summary>
        /// Setting the access key takes effect on the next signed request, because ConfigureSigner
        /// reads l() and lC() again before each signature.
        /// </summary>
        public void c(string value)
        {
            accessKey.U(value);
            accessKey.J();
        }

        public void g(int value)
        {
            cannedAcl = value;
        }

        public string A()
        {
            string value = authorizationToken.n();
            return value;
        }

        public void h(string value)
        {
            authorizationToken.U(value);
        }

        public string W()
        {
            string value = awsProfile.n();
            return value;
        }

        /// <summary>
        /// The profile is loaded before its name is stored, so an exception from LoadProfile leaves
        /// the previous profile name in place. AddRequestHeaders reloads this profile before every
        /// request.
        /// </summary>
        public void p(string value)
        {
            LoadProfile(value);
            awsProfile.U(value);
        }

        /// <summary>
        /// Sets the bucket name. The naming rules are checked only when
        /// enforceBucketNameRestrictions is on. The do/while(false) only gives the empty-name
        /// branch a break target; both paths end at N.U(bucket).
        /// </summary>
        public void A(string bucket)
        {
            HVi name;
            char ch;
            int index;

            do
            {

            if (bucket == null || (o(bucket) == 0))
            {
                N.U("");
                break;
            }
            else if (enforceBucketNameRestrictions)
            {
                name = new HVi();
                name.U(bucket);
                
                // Rejects ".-" and "-." anywhere in the name, so a name such as "a.-b" fails here.
                if ((name.cP(".-") >= 0) || (name.cP("-.") >= 0))
                {
                    throw new eAA(604, "Bucket names cannot contain dashes next to periods.");
                }
                
                if (name.cc("-"))
                {
                    throw new eAA(604, "Bucket names should not end with a dash.");
                }

                // Length must be 3 to 63 inclusive. "ab" fails; "abc" passes.
                if ((name.h() > 63) || (name.h() < 3))
                {
                    throw new eAA(604, "Bucket names should be between 3 and 63 characters long.");
                }

                // Underscores are reported through GE instead of the direct throw that the other
                // rules use.
                if (name.ck('_') >= 0)
                {
                    GE(604, "Bucket names should not contain underscores.");
                }

                if (name.cP("..") >= 0)
                {
                    throw new eAA(604, "Bucket names should not contain two adjacent periods.");
                }
                
                if (name.ck(' ') >= 0)
                {
                    throw new eAA(604, "Bucket names should not contain spaces.");
                }

                // Checks each character. Upper-case letters get their own message. The second test
                // rejects anything below '-', ':' through '^', '`' and anything above 'z'. For
                // example, "my.bucket-1" passes and "My" fails on 'M'.
                for (index = 0; index < name.h(); index++)
                {
                    ch = name.cD(index);

                    if ((ch >= 'A') && (ch <= 'Z'))
                    {
                        throw new eAA(604, "Bucket names should not contain upper-case characters.");
                    }

                    if ((ch < '-') || ((ch > '9') && (ch < '_')) || (ch == '`') || (ch > 'z'))
                    {
                        throw new eAA(604, "Bucket names may contain only lower-case characters, numbers, periods, underscores, and dashes.");
                    }
                }

                // The first character may not be '_', '-' or '.'. The length check above
                // guarantees that index 0 exists.
                ch = name.cD(0);

                if ((ch == '_') || (ch == '-') || (ch == '.'))
                {
                    throw new eAA(604, "Bucket names must start with a letter or number.");
                }

                // Rejects names that IsIpAddress accepts: exactly four dot-separated groups of one
                // to three digits.
                if (IsIpAddress(name.n()))
                {
                    throw new eAA(604, "Bucket names must not be formatted as an IP address (eg: 192.168.5.4).");
                }

                // Provider 2 adds rules on a "goog" prefix and on "google" anywhere in the name.
                if (serviceProvider == 2)
                {

                    if (name.cf("goog"))
                    {
                        throw new eAA(604, "Bucket names must not begin with the \"goog\" prefix.");
                    }

                    if (name.cm("google"))
                    {
                        throw new eAA(604, "Bucket names must not contain \"google\" or close misspellings (eg: \"g00gle\").");
                    }
                }
                
            }
            }
        while (false);

            N.U(bucket);
        }

        public string d()
        {
            string value = contentDisposition.n();
            return value;
        }

        public void t(string value)
        {
            contentDisposition.U(value);
        }

        public string I()
        {
            string value = contentType.n();
            return value;
        }

        public void l(string value)
        {
            contentType.U(value);
        }

        /// <summary>
        /// For provider 255 with fvm on, returns the template as the user set it. In every other
        /// case it returns the expanded URL in fvr.
        /// </summary>
        public string p()
        {
            string value = (fvm && (serviceProvider == 255)) ? fuf.n() : ll();
            return value;
        }

        /// <summary>
        /// Stores a URL template. The placeholder position is found in a copy processed by r(),
        /// then the original text is reloaded and the placeholder is rewritten as exactly
        /// "%region%". For example, "a/%region%/b" gives index 2 and rest "/b", which rejoin as
        /// "a/%region%/b".
        /// </summary>
        public void s(string url)
        {
            int regionIndex;
            HVi rest;

            if (fvm && (serviceProvider != 255))
            {
                throw new eAA(601, "The URL config can only be set when the custom service provider is selected.");
            }

            fuf.U(url);
            fuf.r();

            regionIndex = fuf.cP("%region%");

            fuf.U(url);

            if (regionIndex >= 0)
            {
                rest = new HVi();
                rest.U(url);
                rest.r(regionIndex + o("%region%"));

                fuf.I(0, regionIndex);
                fuf.g("%region%");
                fuf.g(rest.n());
            }

            // The template is passed through l(), and then one trailing '/' is removed.
            // UpdateServiceUrl then builds the effective URL from it.
            fuf.l();

            if (fuf.cc("/"))
            {
                fuf.I(0, fuf.h() - 1);
            }

            UpdateServiceUrl();
        }

        /// <summary>
        /// Asks the server whether transfer acceleration is on. Only provider 0 supports this;
        /// every other provider returns false. The flag is cleared before the request, so if the
        /// request throws, acceleration stays off.
        /// </summary>
        public bool U()
        {
            HVi url;
            bool enabled;

            if (serviceProvider != 0)
            {
                enabled = false;
            }
            else
            {
                useTransferAcceleration = false;
                CA();

                url = new HVi();

                // acceleration is false here, so this configuration request goes to the normal
                // endpoint and not to the accelerated host.
                BuildUrl(N.n(), "", false, url);

                h("accelerate", "");
                
                ((HFT)this).h(url.n(), 1, "");

                if (X("/AccelerateConfiguration/Status"))
                {
                    // d(...) == 0 is the equality test used throughout this class. Only a Status
                    // of "Enabled" turns the flag on, and it turns on virtual hosting as well.
                    if (((ekT)this).d("Enabled", c()) == 0)
                    {
                        useTransferAcceleration = fvi = true;
                    }
                }

                enabled = useTransferAcceleration;
            }

            return enabled;
        }

        /// <summary>
        /// Writes the acceleration setting to the bucket with method code 5 and the XML body below.
        /// Providers other than 0 return without sending anything.
        /// </summary>
        public void J(bool enable)
        {
            HVi url, body;

            if (serviceProvider != 0)
            {
                return;
            }

            CA();

            url = new HVi();
            body = new HVi();

            BuildUrl(N.n(), "", false, url);

            h("accelerate", "");

            body.V("<AccelerateConfiguration xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Status>%s</Status></AccelerateConfiguration>",
                enable ? "Enabled" : "Suspended");

            ((HFT)this).h(url.n(), 5, body.n());

            // The local flag is updated only after the request returns. Enabling it also forces
            // virtual hosting, because BuildUrl builds the accelerated host only in virtual-host
            // style.
            useTransferAcceleration = enable;

            if (useTransferAcceleration)
            {
                fvi = true;
            }
        }

        public int X()
        {
            int value = fsw;
            return value;
        }

        /// <summary>
        /// The lower bound is 5242880. The upper comparison against int.MaxValue is written for the
        /// message range.
        /// </summary>
        public void n(int value)
        {
            if ( (value < 5242880) || (value > int.MaxValue) )
            {
                throw new eAA(202, "Valid values for FragmentSize are 5242880 to 2147483647, inclusive");
            }
            fsw = value;
        }

        public ePU n()
        {
            ePU objects = HfM();
            return objects;
        }

        /// <summary>
        /// Returns the shared buffer's bytes. After gM, this is the downloaded body.
        /// </summary>
        public byte[] F()
        {
            byte[] data = this.T.A();
            return data;
        }

        public void I(byte[] data)
        {
            this.T.r(data);
        }

        public void r(string value)
        {
            delimiter.U(value);
        }

        public string Y()
        {
            string value = listMarker.n();
            return value;
        }

        public void U(string value)
        {
            listMarker.U(value);
        }

        public string o()
        {
            string value = prefix.n();
            return value;
        }

        public void Q(string value)
        {
            prefix.U(value);
        }

        public string k()
        {
            string value = oracleNamespace.n();
            return value;
        }

        /// <summary>
        /// The namespace is part of the generated host for provider 8, so changing it rebuilds the
        /// service URL. BuildUrl and lU refuse requests for provider 8 while it is empty.
        /// </summary>
        public void gc(string value)
        {
            oracleNamespace.U(value);
            oracleNamespace.l();

            UpdateServiceUrl();
        }

        public string m()
        {
            string value = projectId.n();
            return value;
        }

        public void gg(string value)
        {
            projectId.U(value);
        }

        public string Z()
        {
            string value = fus.n();
            return value;
        }

        /// <summary>
        /// Sets and normalises the region, then rebuilds the service URL. An empty region takes the
        /// provider default; for example, provider 4 gets "us-west-000". For provider 0, "eu" is
        /// stored as "eu-west-1". Virtual, so subclasses can extend it.
        /// </summary>
        public virtual void gh(string region)
        {
            fus.U(region);
            fus.r();

            if (fus.h() == 0)
            {
                fus.U(GetDefaultRegion());
            }
            else if ((serviceProvider == 0) && fus.J("eu"))
            {
                fus.U("eu-west-1");
            }

            UpdateServiceUrl();
        }

        /// <summary>
        /// Serialises the resumable multipart state as id, separator and part number; id "abc" at
        /// part 3 gives "abc&lt;#[|]#&gt;3". Returns "" when there is no id or the part number is
        /// not positive. The shared ftp builder holds the text.
        /// </summary>
        public string lr()
        {
            string state;

            if ((resumablePartNumber <= 0) || (resumableUploadId.h() == 0))
            {
                state = "";
            }
            else
            {
                ftp.cS(resumableUploadId);
                ftp.g("<#[|]#>");
                ftp.k(resumablePartNumber);
                state = ftp.n();
            }
            return state;
        }

        /// <summary>
        /// Restores the state written by lr. The text must split into exactly two fields. The
        /// upload id is stored before the part number is checked, so a bad part number throws after
        /// the id has already changed.
        /// </summary>
        public void gp(string state)
        {
            HVH parts = new HVH();

            s(state, "<#[|]#>", parts);

            if (parts.s() != 2)
            {
                throw new eAA(202, "Invalid ResumableUploadState value.");
            }

            resumableUploadId.U(parts.r(0));
            resumablePartNumber = parts.W(1);

            if (resumablePartNumber <= 0)
            {
                throw new eAA(202, "Invalid ResumableUploadState value.");
            }
        }

        public string ll()
        {
            string value = fvr.n();
            return value;
        }

        /// <summary>
        /// Stores the effective service URL after l() and drops one trailing '/'. BuildUrl later
        /// appends '/' and the bucket or path.
        /// </summary>
        public void gA(string url)
        {
            fvr.U(url);
            fvr.l();

            if (fvr.cc("/"))
            {
                fvr.I(0, fvr.h() - 1);
            }
        }

        public string lC()
        {
            string value = secretKey.n();
            return value;
        }

        public void gf(string value)
        {
            secretKey.U(value);
            secretKey.J();
        }

        public long lA()
        {
            long value = fuz;
            return value;
        }

        /// <summary>
        /// Accepts -1 to 5368709120 inclusive. -1 disables the switch to multipart upload in gs.
        /// </summary>
        public void gO(long value)
        {
            if ( (value < -1) || (value > 5368709120L) )
            {
                throw new eAA(202, "SimpleUploadLimit must be a value in the range -1 to 5368709120, inclusive.");
            }

            fuz = value;
        }

        public bool lW()
        {
            bool value = storePrefixList;
            return value;
        }

        public void gt(bool value)
        {
            storePrefixList = value;
        }

        public bool ld()
        {
            bool value = useServerSideEncryption;
            return value;
        }

        public void gl(bool value)
        {
            useServerSideEncryption = value;
        }

        /// <summary>
        /// Providers 1, 4 and 8 ignore this setting and keep https. Any other change rebuilds the
        /// service URL with the new scheme.
        /// </summary>
        public void gE(bool value)
        {
            if (IsSslRequired())
            {
                return;
            }
            fvg = value;
            UpdateServiceUrl();
        }

        public bool lI()
        {
            bool value = fvi;
            return value;
        }

        public void gy(bool value)
        {
            fvi = value;
        }

        /// <summary>
        /// Enabling acceleration also enables virtual hosting, because the accelerated host is
        /// built only in BuildUrl's virtual-host branch. Disabling it leaves fvi as it was.
        /// </summary>
        public void gD(bool value)
        {
            useTransferAcceleration = value;
            if (useTransferAcceleration)
            {
                fvi = true;
            }
        }

        /// <summary>
        /// The base class resets first, then this class restores its own defaults.
        /// </summary>
        public override void Tj()
        {
            base.Tj();

            Reset();
        }

        /// <summary>
        /// Clears per-operation input: fsx, the metadata and query parameter lists, the extra
        /// header text and the HTTP-level state kept by ekA.
        /// </summary>
        public void lT()
        {
            fsx.U();
            metadata.Clear();
            queryParams.Clear();
            otherHeaders.B();
            ((ekA)this).B();
        }

        /// <summary>
        /// Reads or writes a configuration value by name. When setting.A() is true, it is a read
        /// and returns the value. Otherwise it applies setting.d(), p(), U() or X() and returns "".
        /// Names it does not handle go to the base class.
        /// </summary>
        protected internal override string uN(eAq setting)
        {
            int index;
            string value = "";

            do
            {
            if (setting.k("AWSProfile"))
            {
                if (setting.A())
                {
                    value = W();
                    break;
                }
                p(setting.d());
            }
            else if (setting.k("AWSProfileDir"))
            {
                if (setting.A())
                {
                    value = awsProfileDir.n();
                    break;
                }
                awsProfileDir.U(setting.d());
            }
            else if (setting.k("AutoDetectSigningRegion"))
            {
                if (setting.A())
                {
                    value = autoDetectSigningRegion ? "True" : "False";
                    break;
                }
                autoDetectSigningRegion = setting.p();
            }
            else if (setting.k("ContentDisposition"))
            {
                if (setting.A())
                {
                    value = d();
                    break;
                }
                t(setting.d());
            }
            else if (setting.k("ContentRange") && setting.A())
            {
                value = contentRange.n();
                break;
            }
            else if (setting.k("ContentType"))
            {
                if (setting.A())
                {
                    value = I();
                    break;
                }
                l(setting.d());
            }
            else if (setting.k("CopyPartRange"))
            {
                if (setting.A())
                {
                    value = copyPartRange.n() ?? "";
                    break;
                }
                copyPartRange.U(setting.d());
            }
            else if ( setting.k("CustomHTTPMethod"))
            {
                if (setting.A())
                {
                    value = fue.n();
                    break;
                }
                fue.U(setting.d());
            }
            else if (setting.k("EnableTransferAcceleration"))
            {
                // Reading this setting sends a request through U(); it does not return a cached
                // flag.
                if (setting.A())
                {
                    value = U() ? "True" : "False";
                    break;
                }
                J(setting.p());
            }
            else if (setting.k("EnforceBucketNameRestrictions"))
            {
                if (setting.A())
                {
                    value = enforceBucketNameRestrictions ? "True" : "False";
                    break;
                }
                enforceBucketNameRestrictions = setting.p();
            }
            else if (setting.k("ETag") && setting.A())
            {
                value = eTag.n();
                break;
            }
            else if (setting.k("ForceDeleteNonEmptyBuckets"))
            {
                if (setting.A())
                {
                    // Concatenating a bool gives "True" or "False", the same text as the explicit
                    // ternaries.
                    value = "" + fuh;
                    break;
                }
                fuh = setting.p();
            }
            else if (setting.k("FragmentSize"))
            {
                if (setting.A())
                {
                    value = "" + X();
                    break;
                }
                // Goes through the validating setter, so a value below 5242880 throws here.
                n(setting.U());
            }
            else if (setting.k("IfMatch"))
            {
                if (setting.A())
                {
                    value = ifMatch.n();
                    break;
                }
                ifMatch.U(setting.d());
            }
            else if (setting.k("IncludeContentMD5"))
            {
                if (setting.A())
                {
                    value = includeContentMD5 ? "True" : "False";
                    break;
                }
                includeContentMD5 = setting.p();
            }
            else if (setting.k("IncludeObjectMD5"))
            {
                if (setting.A())
                {
                    value = fuk ? "True" : "False";
                    break;
                }
                fuk = setting.p();
            }
            else if (setting.k("IncludePartMD5"))
            {
                if (setting.A())
                {
                    value = includePartMD5 ? "True" : "False";
                    break;
                }
                includePartMD5 = setting.p();
            }
            else if (setting.k("LastCanonicalRequest") && setting.A())
            {
                value = signer.A();
                break;
            }
            else if (setting.k("LastStringToSign") && setting.A())
            {
                value = signer.W();
                break;
            }
            else if (setting.k("MaxObjects"))
            {
                if (setting.A())
                {
                    value = "" + maxObjects;
                    break;
                }
                maxObjects = setting.U();
            }
            else if (setting.k("MaxParts"))
            {
                if (setting.A())
                {
                    value = "" + maxParts;
                    break;
                }
                maxParts = setting.U();
            }
            else if (setting.k("OracleNamespace"))
            {
                if (setting.A())
                {
                    value = k();
                    break;
                }
                gc(setting.d());
            }
            else if (setting.k("PrefixCount") && setting.A())
            {
                value = "" + prefixList.s();
                break;
            }
            else if (setting.k("Prefix") && setting.A())
            {
                // Prefix is read by index. An index outside 0 to PrefixCount-1 leaves value as "".
                index = setting.r();
                if ((index >= 0) && (index < prefixList.s()))
                {
                    value = prefixList.r(index);
                    break;
                }
            }
            else if (setting.k("ProductToken"))
            {
                if (setting.A())
                {
                    value = productToken.n();
                    break;
                }
                productToken.U(setting.d());
            }
            else if (setting.k("Region"))
            {
                if (setting.A())
                {
                    value = Z();
                    break;
                }
                // Writing Region goes through gh, so an empty value becomes the provider default
                // and the service URL is rebuilt.
                gh(setting.d());
            }
            else if (setting.k("ResponseCacheControl"))
            {
                if (setting.A())
                {
                    value = responseCacheControl.n();
                    break;
                }
                responseCacheControl.U(setting.d());
            }
            else if (setting.k("ResponseContentDisposition"))
            {
                if (setting.A())
                {
                    value = responseContentDisposition.n();
                    break;
                }
                responseContentDisposition.U(setting.d());
            }
            else if (setting.k("ResponseContentEncoding"))
            {
                if (setting.A())
                {
                    value = responseContentEncoding.n();
                    break;
                }
                responseContentEncoding.U(setting.d());
            }
            else if (setting.k("ResponseContentLanguage"))
            {
                if (setting.A())
                {
                    value = responseContentLanguage.n();
                    break;
                }
                responseContentLanguage.U(setting.d());
            }
            else if (setting.k("ResponseContentType"))
            {
                if (setting.A())
                {
                    value = responseContentType.n();
                    break;
                }
                responseContentType.U(setting.d());
            }
            else if (setting.k("ResponseExpires"))
            {
                if (setting.A())
                {
                    value = responseExpires.n();
                    break;
                }
                responseExpires.U(setting.d());
            }
            else if (setting.k("ResumableUploadState"))
            {
                if (setting.A())
                {
                    value = lr();
                    break;
                }
                // Writing ResumableUploadState goes through gp, so malformed text throws with code
                // 202.
                gp(setting.d());
            }
            else if (setting.k("SendObjectACLs"))
            {
                if (setting.A())
                {
                    value = sendObjectAcls ? "True" : "False";
                    break;
                }
                sendObjectAcls = setting.p();
            }
            else if (setting.k("SessionToken"))
            {
                if (setting.A())
                {
                    value = sessionToken.n();
                    break;
                }
                sessionToken.U(setting.d());
            }
            else if (setting.k("SignCustomRequest"))
            {
                if (setting.A())
                {
                    value = M ? "True" : "False";
                    break;
                }
                M = setting.p();
            }
            else if (setting.k("SigningTime"))
            {
                if (setting.A())
                {
                    value = "" + signingTime;
                    break;
                }
                signingTime = setting.X();
            }
            else if (setting.k("SimpleUploadLimit"))
            {
                if (setting.A())
                {
                    value = "" + lA();
                    break;
                }
                gO(setting.X());
            }
            else if (setting.k("StorageClass"))
            {
                if (setting.A())
                {
                    value = lN.n();
                    break;
                }
                lN.U(setting.d());
            }
            else if (setting.k("StorePrefixList"))
            {
                if (setting.A())
                {
                    value = lW() ? "True" : "False";
                    break;
                }
                gt(setting.p());
            }
            else if (setting.k("URL"))
            {
                if (setting.A())
                {
                    value = p();
                    break;
                }
                // Writing URL goes through s(), which throws when fvm is set and the provider is
                // not 255.
                s(setting.d());
            }
            else if (setting.k("UseEC2RoleCreds"))
            {
                if (setting.A())
                {
                    value = useEC2RoleCreds ? "True" : "False";
                    break;
                }
                useEC2RoleCreds = setting.p();
            }
            else if (setting.k("UseFirewallForEC2CredsRetrieval"))
            {
                if (setting.A())
                {
                    value = useFirewallForEC2Creds ? "True" : "False";
                    break;
                }
                useFirewallForEC2Creds = setting.p();
            }
            else if (setting.k("UseLegacyListObjectsAPI"))
            {
                if (setting.A())
                {
                    value = fve ? "True" : "False";
                    break;
                }
                fve = setting.p();
            }
            else if (setting.k("UseServerSideEncryption"))
            {
                if (setting.A())
                {
                    value = ld() ? "True" : "False";
                    break;
                }
                gl(setting.p());
            }
            else if (setting.k("UserToken"))
            {
                if (setting.A())
                {
                    value = userToken.n();
                    break;
                }
                userToken.U(setting.d());
            }
            else if (setting.k("UseTransferAcceleration"))
            {
                if (setting.A())
                {
                    value = useTransferAcceleration ? "True" : "False";
                    break;
                }
                gD(setting.p());
            }
            else if (setting.k("UseVirtualHosting"))
            {
                if (setting.A())
                {
                    value = lI() ? "True" : "False";
                    break;
                }
                gy(setting.p());
            }
            else
            {
                value = base.uN(setting);
                break;
            }
            
            }
            
            while (false);

            return value;
        }

        /// <summary>
        /// Adds one metadata pair. A name is required, a duplicate name adds a second pair, and
        /// AddMetadataHeaders sends each pair with the x-amz-meta- prefix.
        /// </summary>
        public void W(string name, string value)
        {
            re(name, "Name must be specified when calling this method.");

            HeO item = new HeO();
            item.t(name); ;
            item.h(value);

            metadata.Add(item);
        }

        /// <summary>
        /// Completes a multipart upload. It lists every uploaded part page by page, then posts the
        /// part numbers and ETags in listed order. Provider 2 is refused.
        /// </summary>
        public void X(string objectName, string multipartUploadId)
        {
            ePU parts;
            int index;
            HVi url, body;
            TPart part;

            EnsureNotProvider(2);
            CA();

            re(objectName, "ObjectName must be specified when calling this method.");
            re(multipartUploadId, "UploadId must be specified when calling this method.");

            try
            {
                // While ftk is true, HN's cleanup skips cV, so state survives the list requests
                // and the final request. The finally block turns it off again.
                ftk = true;
                cV();

                parts = new ePU();

                ftp.B();

                // ftp starts empty and serves as the part-number marker. ListPartsPage clears it
                // on the last page, which ends the loop.
                do
                {
                    ListPartsPage(objectName, multipartUploadId, -1, false, parts, ftp);
                }
                while (ftp.h() > 0);

                url = new HVi();

                body = new HVi();

                o(N.n(), objectName, url);

                h("uploadId", multipartUploadId);

                body.U("<CompleteMultipartUpload>");

                for (index = 0; index < parts.I(); index++)
                {
                    part = (TPart)parts.g(index);

                    // Each part contributes one <Part> element. For example, part 1 with ETag "e1"
                    // becomes <Part><PartNumber>1</PartNumber><ETag>e1</ETag></Part>.
                    body.W("<Part><PartNumber>%d</PartNumber><ETag>%s</ETag></Part>", 
                        part.V(), part.F());
                }

                body.g("</CompleteMultipartUpload>");

                ((HFT)this).h(url.n(), 2, body.n());

                // The reply can carry an /Error element, so the body is checked and turned into an
                // exception through Hff.
                CheckError();                
            }
            finally
            {
                ftk = false;
                HfR();
            }
        }

        /// <summary>
        /// Creates the current bucket with method code 5 and the ACL header. A location constraint
        /// body is added only when the provider and region call for it.
        /// </summary>
        public void lG()
        {
            int dotIndex;
            HVi url;
            HVi body;

            CA();

            url = new HVi();
            body = new HVi();

            BuildUrl(N.n(), "", false, url);
            AddAclHeader();

            // For provider 7 with a storage class, the constraint is the region text after its
            // last '.', then '-', then the class. Region "us" with class "standard" gives
            // "us-standard". Without a storage class no body is sent.
            if (serviceProvider == 7)
            {
                if (lN.h() > 0)
                {
                    ftp.U(fus.n());

                    dotIndex = -1;

                    if ((dotIndex = ftp.cn('.')) >= 0)
                    {
                        ftp.r(dotIndex + 1);
                    }

                    ftp.W('-');
                    ftp.g(lN.n());

                    body.V("<CreateBucketConfiguration><LocationConstraint>%s</LocationConstraint></CreateBucketConfiguration>", ftp.n());
                }
            }
            else
            {
                // For other providers the constraint is sent only when the provider is not 1 and
                // the region is non-empty and differs from the default. With provider 0,
                // "us-east-1" sends an empty body and "eu-west-1" sends the XML.
                if ((serviceProvider != 1) && (fus.h() > 0) && (!fus.J(GetDefaultRegion())))
                {
                    body.V("<CreateBucketConfiguration><LocationConstraint>%s</LocationConstraint></CreateBucketConfiguration>",
                        fus.n());
                }
            }

            ((HFT)this).h(url.n(), 5, body.n());
        }

        /// <summary>
        /// Uploads the object from the current source. When fuz is not -1 and the provider is not
        /// 2, a source larger than fuz goes through UploadMultipart instead of a single request.
        /// </summary>
        public void gs(string objectName)
        {
            long size;
            HVi url;

            CA();

            J(objectName, "ObjectName must be specified when calling this method", true);

            if ((fuz != -1) && (serviceProvider != 2))
            {
                // Large files may exceed the simple upload limit imposed by some services, 
                // depending on the file's size, so we allow for a check here.
                cU();

                size = CX(T);

                // With the default fuz of 104857600, a source of 104857601 takes the multipart
                // path and a source of exactly 104857600 does not.
                if (size > fuz)
                {
                    UploadMultipart(objectName, size);

                    return;
                }
            }

            url = new HVi();
            
            o(N.n(), objectName, url);

            base.PQ(contentType.n());

            AddContentHeaders();

            // Provider 4 gets no ACL header, and provider 7 gets no storage-class header.
            if (sendObjectAcls && (serviceProvider != 4))
            {
                AddAclHeader();
            }

            if (lN.h() > 0 && (serviceProvider != 7))
            {
                c("x-amz-storage-class", lN.n());
            }

            // V hashes the payload (adding Content-MD5 when fuk is on) and sends it with method
            // code 5.
            V(url.n(), 5, fuk);
        }

        /// <summary>
        /// Deletes the current bucket with method code 6. For provider 3, fuh adds
        /// force_delete=true.
        /// </summary>
        public void lj()
        {
            HVi url;

            CA();

            url = new HVi();

            BuildUrl(N.n(), "", false, url);

            if ((serviceProvider == 3) && fuh)
            {
                h("force_delete", "true");
            }

            ((HFT)this).h(url.n(), 6, "");
        }

        /// <summary>
        /// Deletes an object. The version parameter is versionId, or generation for provider 2, and
        /// takes the value of the versionId field.
        /// </summary>
        public void gv(string objectName)
        {
            HVi url;

            CA();

            J(objectName, "ObjectName must be specified when calling this method", true);

            url = new HVi();

            o(N.n(), objectName, url);

            Q(GetVersionParamName(), versionId.n());

            ((HFT)this).h(url.n(), 6, "");
        }

        /// <summary>
        /// Returns the bucket's location. Most providers answer a ?location request. Provider 7
        /// instead searches an extended bucket listing for the current bucket name.
        /// </summary>
        public string lp()
        {
            HVi url;
            int count, index;
            string location;

            CA();

            if (serviceProvider != 7)
            {
                url = new HVi();

                o(N.n(), "", url);

                h("location", "");

                ((HFT)this).h(url.n(), 1, "");

                // Provider 5 nests the value under CreateBucketConfiguration, while the others
                // return it at /LocationConstraint.
                base.U((serviceProvider != 5) ? "/LocationConstraint" : "/CreateBucketConfiguration/LocationConstraint");

                ftp.U(c());
                ftp.r();

                // For provider 9, an empty answer means the bucket does not exist; any other
                // answer is replaced by the configured region.
                if (serviceProvider == 9)
                {
                    if (ftp.h() == 0)
                    {
                        throw new eAA(600, "NoSuchBucket: The specified bucket does not exist.");
                    }

                    ftp.U(fus.n());
                }

                location = ftp.n();
            }
            else
            {
                h("extended", "");

                ((HFT)this).h(ll(), 1, "");

                base.U("/ListAllMyBucketsResult/Buckets");

                count = B();

                // Listing entries are numbered from 1. The first entry whose Name equals N wins,
                // and its constraint is cut at the last '-', so "us-south-standard" becomes
                // "us-south".
                for (index = 1; index <= count; index++)
                {
                    h("/ListAllMyBucketsResult/Buckets", index, "/Name");

                    if (N.J(c()))
                    {
                        h("/ListAllMyBucketsResult/Buckets", index, "/LocationConstraint");
                        ftp.U(c());
                        ftp.I(0, ftp.cn('-'));

                        location = ftp.n();

                        return location;
                    }
                }

                // Reached when no listed bucket matches the current name.
                throw new eAA(600, "NoSuchBucket: The specified bucket does not exist.");
            }
            
            return location;
        }

        /// <summary>
        /// Downloads an object into T. Version, If-Match and a Range header from CV apply. The
        /// response ETag and Content-Range are kept for reading through uN.
        /// </summary>
        public void gM(string objectName)
        {
            HVi url;
            HVi range;

            CA();

            J(objectName, "ObjectName must be specified when calling this method", true);

            url = new HVi();
            range = new HVi();

            o(N.n(), objectName, url);

            Q(GetVersionParamName(), versionId.n());

            p("If-Match", ifMatch.n());

            CV(range);

            p("Range", range.n());

            // CB and CJ prepare the transfer, and cO undoes it even when the request throws. The
            // body is read into T only after that cleanup.
            try
            {
                CB(true);
                CJ(true);

                A(url.n(), 1, "", false);
            }
            finally
            {
                cO();
            }

            base.I(T, true);

            eTag.U(QA("ETag"));
            contentRange.U(QA("Content-Range"));

            // The "bytes " unit is dropped, so "bytes 0-99/1000" is stored as "0-99/1000".
            if (contentRange.h() > 0)
            {
                int bytesIndex;
                if ((bytesIndex = contentRange.cP("bytes ")) >= 0)
                {
                    contentRange.r(bytesIndex + 6);
                }
            }
        }

        private string GetVersionParamName()
        {
            string name = (serviceProvider != 2) ? "versionId" : "generation";
            return name;
        }

        /// <summary>
        /// Fetches one object's headers, replaces the object list with that single record, and
        /// rebuilds metadata from the response. It then raises the object event and one metadata
        /// event per pair.
        /// </summary>
        public void gK(string objectName)
        {
            int index;
            TObject info;

            CA();

            J(objectName, "ObjectName must be specified when calling this method", true);

            info = HfE();

            GetObjectInfo(objectName, versionId.n(), info);

            HfM().Clear();
            HfM().Add(info);

            // The metadata list is emptied first, so names read from the response replace any
            // pairs queued for uploads.
            metadata.Clear();
            ReadMetadataHeaders();

            y(N.n(), info.c(), info.J(), info.B(), info.r(), info.d(), info.F(), info.U(), info.o(), info.s(), info.A());

            for ( index = 0; index < metadata.I(); index++)
            {
                qj(((HeO)metadata.g(index)).J(), ((HeO)metadata.g(index)).h());
            }
        }

        /// <summary>
        /// Lists every bucket of the account. This request does not go through BuildUrl, so the
        /// custom-URL and namespace checks are repeated here. Provider 10 uses a fixed listing
        /// host.
        /// </summary>
        public void lU()
        {
            HVi url;

            if ((serviceProvider == 255) && (fuf.h() == 0))
            {
                throw new eAA(202, "The URL config must be set when the custom service provider is selected.");
            }
            else if ((serviceProvider == 8) && (oracleNamespace.h() == 0))
            {
                throw new eAA(202, "OracleNamespace must be set before any requests can be made.");
            }

            url = new HVi();

            if (serviceProvider == 10)
            {
                url.U("service.cos.myqcloud.com");
            }
            else
            {
                url.U(ll());
            }

            ((HFT)this).h(url.n(), 1, "");

            // The bucket collection is emptied only after the request returns, so a failed request
            // keeps the previous list.
            HfC().Clear();

            ParseBucketList();
        }

        /// <summary>
        /// Lists objects with listing type 0. Repeated calls continue from the stored marker when
        /// the last listing was also type 0.
        /// </summary>
        public void lX()
        {
            CA();

            ListItems(0);
        }

        /// <summary>
        /// Starts a multipart upload and returns the upload id, which is also kept in uploadId. It
        /// sends the same content, ACL and storage-class headers as a simple upload. Provider 2 is
        /// refused.
        /// </summary>
        public string gJ(string objectName)
        {
            HVi url;

            EnsureNotProvider(2);

            CA();

            J(objectName, "ObjectName must be specified when calling this method", true);

            url = new HVi();
            
            o(N.n(), objectName, url);

            h("uploads", "");

            base.PQ(contentType.n());

            AddContentHeaders();

            if (sendObjectAcls && (serviceProvider != 4))
            {
                AddAclHeader();
            }

            if ((lN.h() > 0) && (serviceProvider != 7))
            {
                c("x-amz-storage-class", lN.n());
            }

            ((HFT)this).h(url.n(), 2, "");

            base.U("/InitiateMultipartUploadResult/UploadId");

            uploadId.U(c());

            string result = uploadId.n();

            return result;            
        }

        /// <summary>
        /// Switches provider only while fvm is true. Setting the same provider does nothing. Valid
        /// codes are 0 to 10 and 255. Resumable state, markers and storage class are cleared, and
        /// provider defaults and the service URL are recomputed.
        /// </summary>
        public void gn(int provider)
        {
            if (!fvm)
            {
                throw new eAA(601, "The S3 service provider cannot be changed from its current value.");
            }

            if (provider == serviceProvider)
            {
                return;
            }

            if ((provider < 0) || ((provider >= 11) && (provider != 255)) )
            {
                throw new eAA(202, "Invalid service provider.");
            }

            serviceProvider = provider;

            resumablePartNumber = 0;
            fte = 0;

            resumableUploadId.B();
            listMarker.B();
            auxiliaryMarker.B();
            lN.B();
            versionMarker.B();

            fve = UsesLegacyListingByDefault();

            InitSubResources();

            fvg = true;

            gh(GetDefaultRegion());
        }

        /// <summary>
        /// Default region for each provider. The custom provider (255) has none, so its region must
        /// come from the user, and DetectSigningRegion may otherwise fail.
        /// </summary>
        private string GetDefaultRegion()
        {
            string region;

            switch (serviceProvider)
            {
                case 6:
                    region = "oss-cn-beijing";
                    break;
                case 4:
                    region = "us-west-000";
                    break;
                case 1:
                    region = "nyc3";
                    break;
                case 2:
                case 7:
                    region = "us";
                    break;
                case 5:
                    region = "cn-north-1";
                    break;
                case 8:
                    region = "us-ashburn-1";
                    break;
                case 10:
                    region = "ap-beijing";
                    break;
                case 255:
                    region = "";
                    break;
                default:
                    region = "us-east-1";
                    break;
            }

            return region;
        }
        
        /// <summary>
        /// Name of a provider code, used in EnsureNotProvider's message. Unlisted codes fall to the
        /// default name, the same one provider 0 gets.
        /// </summary>
        public static string gw(int provider)
        {
            string name;
            switch (provider)
            {
                case 6:
                    name = "Alibaba";
                    break;

                case 4:
                    name = "BackblazeB2";
                    break;

                case 1:
                    name = "DigitalOcean";
                    break;

                case 2:
                    name = "GoogleStorage";
                    break;

                case 5:
                    name = "Huawei";
                    break;

                case 7:
                    name = "IBM";
                    break;

                case 9:
                    name = "Linode";
                    break;

                case 8:
                    name = "Oracle";
                    break;

                case 10:
                    name = "Tencent";
                    break;

                case 255:
                    name = "Custom";
                    break;

                default:
                    name = "AmazonS3";
                    break;
            }
            return name;
        }

        /// <summary>
        /// Host suffix of the generated service URL. Provider 2's suffix has no leading dot because
        /// UpdateServiceUrl puts no region in front of it.
        /// </summary>
        private string GetDomainSuffix(int provider)
        {
            string suffix;
            switch (provider)
            {
                case 6:
                    suffix = ".aliyuncs.com";
                    break;

                case 4:
                    suffix = ".backblazeb2.com";
                    break;

                case 1:
                    suffix = ".digitaloceanspaces.com";
                    break;

                case 2:
                    suffix = "storage.googleapis.com";
                    break;

                case 5:
                    suffix = ".myhuaweicloud.com";
                    break;

                case 7:
                    suffix = ".cloud-object-storage.appdomain.cloud";
                    break;

                case 9:
                    suffix = ".linodeobjects.com";
                    break;

                case 8:
                    suffix = ".oraclecloud.com";
                    break;

                case 3:
                    suffix = ".wasabisys.com";
                    break;

                case 10:
                    suffix = ".myqcloud.com";
                    break;

                case 255:
                    suffix = "";
                    break;

                default:
                    suffix = ".amazonaws.com";
                    break;
            }

            return suffix;
        }

        /// <summary>
        /// Host prefix placed before the region. Provider 8's prefix starts with '.' because the
        /// namespace comes before it. Providers without a prefix put the region right after the
        /// scheme.
        /// </summary>
        private string GetServicePrefix()
        {
            string servicePrefix;
            switch (serviceProvider)
            {
                case 0:     // AmazonS3
                case 3:     // Wasabi
                case 4:     // BackblazeB2
                case 7:     // IBM
                    servicePrefix = "s3.";
                    break;

                case 5:     // Huawei
                    servicePrefix = "obs.";
                    break;

                case 8: // Oracle
                    servicePrefix = ".compat.objectstorage.";
                    break;

                case 10: // Tencent
                    servicePrefix = "cos.";
                    break;

                default:
                    servicePrefix = "";
                    break;
            }

            return servicePrefix;
        }

        /// <summary>
        /// Providers 1, 4 and 8 keep https whatever gE is given.
        /// </summary>
        private bool IsSslRequired()
        {
            bool required = ((serviceProvider == 1) || (serviceProvider == 4) || (serviceProvider == 8));
            return required;
        }

        /// <summary>
        /// Providers 6, 1, 2, 5 and 10 start with the legacy object listing.
        /// </summary>
        private bool UsesLegacyListingByDefault()
        {
            bool legacy = ((serviceProvider == 6) || (serviceProvider == 1) || (serviceProvider == 2) || (serviceProvider == 5) || (serviceProvider == 10));
            return legacy;
        }

        /// <summary>
        /// Throws error 601 with the provider name when the current provider matches. The shared
        /// ftp builder holds the message.
        /// </summary>
        private void EnsureNotProvider(int provider)
        {
            if (serviceProvider == provider)
            {
                ftp.V("This method is not supported by the %s provider.",
                    HFq<TBucket, TObject, TPart>.gw(provider));
                throw new eAA(601, ftp.n());
            }
        }

        /// <summary>
        /// Provider 6 always uses virtual-host style and provider 8 never does. Every other
        /// provider follows fvi.
        /// </summary>
        private bool UseVirtualHostStyle()
        {
            bool virtualHost = ((fvi || (serviceProvider == 6)) && (serviceProvider != 8));
            return virtualHost;
        }

        /// <summary>
        /// With fvm set, virtual hosting is always the default. Otherwise providers 1, 2 and 3
        /// default to path style.
        /// </summary>
        private bool UsesVirtualHostingByDefault()
        {
            bool virtualHost = (fvm || ((serviceProvider != 1) && (serviceProvider != 2) && (serviceProvider != 3)));
            return virtualHost;
        }

        /// <summary>
        /// Out-of-range values send no header. Value 0, like any unlisted value from 0 to 5, falls
        /// to the default and sends "private".
        /// </summary>
        private void AddAclHeader()
        {
            bool valid = ((cannedAcl >= 0) && (cannedAcl < 6));

            if (!valid)
            {
                return;
            }

            switch (cannedAcl)
            {
                case 1:
                    c("x-amz-acl", "public-read");
                    break;
                case 2:
                    c("x-amz-acl", "public-read-write");
                    break;
                case 3:
                    c("x-amz-acl", "authenticated-read");
                    break;
                case 4:
                    c("x-amz-acl", "bucket-owner-read"); 
                    break;
                case 5:
                    c("x-amz-acl", "bucket-owner-full-control");
                    break;
                default:
                    c("x-amz-acl", "private");
                    break;
            }
        }

        /// <summary>
        /// Shared by gs and gJ. Server-side encryption is requested only for provider 0.
        /// </summary>
        private void AddContentHeaders()
        {
            if (contentDisposition.h() > 0)
            {
                c("Content-Disposition", contentDisposition.n());
            }

            AddMetadataHeaders();

            if (useServerSideEncryption && (serviceProvider == 0))
            {
                c("x-amz-server-side-encryption", "AES256");
            }
        }

        /// <summary>
        /// Each pair becomes "x-amz-meta-" plus the name; metadata "color=red" becomes header
        /// x-amz-meta-color: red. AddRequestHeaders may later rename the prefix for provider 2.
        /// </summary>
        private void AddMetadataHeaders()
        {
            HVi headerName;
            HeO item;
            int index;

            headerName = new HVi();

            for (index = 0; index < metadata.I(); index++)
            {
                item = (HeO)metadata.g(index);

                headerName.U("x-amz-meta-");
                headerName.g(item.J());

                c(headerName.n(), item.h());
            }
        }

        /// <summary>
        /// Builds an object URL, applying acceleration as currently configured.
        /// </summary>
        protected internal void o(string bucket, string objectName, HVi url)
        {
            BuildUrl(bucket, objectName, useTransferAcceleration, url);
        }

        /// <summary>
        /// Builds a bucket or object URL from the effective service URL. In virtual-host style the
        /// bucket becomes the first host label; otherwise it becomes the first path segment. Either
        /// way the result ends with '/' before the object name.
        /// </summary>
        private void BuildUrl(string bucket, string objectName, bool accelerate, HVi url)
        {
            HVi baseUrl, host;
            int hostIndex;
            HVi encodedName;

            if ( (serviceProvider == 255) && (fuf.h() == 0))
            {
                throw new eAA(202, "The URL config must be set when the custom service provider is selected.");
            }

            if ( (serviceProvider == 8) && (oracleNamespace.h() == 0))
            {
                throw new eAA(202, "OracleNamespace must be set before any requests can be made.");
            }

            // An empty bucket is rejected in path style as well, although the message mentions
            // virtual hosting.
            if (o(bucket) == 0)
            {
                throw new eAA(508, "Virtual hosting is enabled, but no bucket name provided!");
            }

            baseUrl = new HVi();
            
            baseUrl.U(ll());

            if (UseVirtualHostStyle())
            {
                host = new HVi();

                hostIndex = baseUrl.cP("://") + 3;
                host.g(bucket);
                host.W('.');

                // The accelerated host replaces the service host only for provider 0, with
                // acceleration requested, when the bucket is the configured one.
                if ((serviceProvider == 0) && accelerate && (N.h() > 0) && N.J(bucket))
                {
                    host.r();
                    host.g("s3-accelerate.amazonaws.com");
                }
                else
                {
                    host.g(baseUrl.cq(hostIndex));
                }

                baseUrl.I(0, hostIndex);
                baseUrl.g(host.n());
            }
            else
            {
                if (!baseUrl.cc("/"))
                {
                    baseUrl.W('/');
                }

                baseUrl.ca(bucket);
            }

            if (!baseUrl.cc("/"))
            {
                baseUrl.W('/');
            }

            url.U(baseUrl.n());

            if (o(objectName) > 0)
            {
                // Providers 5 and 10 get the encoded object name with "%2F" turned back into '/',
                // so the key's slashes stay path separators. Other providers use the plain encoded
                // form.
                if ((serviceProvider == 5) || (serviceProvider == 10))
                {
                    encodedName = new HVi();
                    encodedName.ca(objectName);
                    encodedName.Z("%2F", "/");
                    url.c(encodedName.V());
                }
                else
                {
                    url.ca(objectName);
                }
            }
        }

        /// <summary>
        /// Recomputes the effective service URL in fvr. When a template is set and fvm allows it,
        /// the template is used. Otherwise the URL is assembled from scheme, namespace, prefix,
        /// region and suffix.
        /// </summary>
        private void UpdateServiceUrl()
        {
            HVi url = new HVi();

            int hostIndex;

            if ((fuf.h() > 0) && (!fvm || (serviceProvider == 255)) )
            {
                // With fvm set, everything up to "://" is dropped and replaced by the scheme fvg
                // selects. Without fvm, the whole template is used unchanged.
                hostIndex = fvm ? fuf.cP("://") : 0;

                if (fvm)
                {
                    if (hostIndex >= 0)
                    {
                        hostIndex += 3;
                    }

                    url.U(fvg ? "https://" : "http://");
                }

                url.g(fuf.cq(hostIndex));
                // The placeholder is filled from the current region, which is why gh rebuilds the
                // URL.
                url.Z("%region%", fus.n());

                gA(url.n());
            }
            else
            { 
                //  Generate default URL if none given-
                //    format: http(s)://[service.]endpoint/
                url.V("http%s://%s%s%s%s",
                    fvg ? "s" : "", 
                    (serviceProvider == 8) ? oracleNamespace.n() : "",
                    GetServicePrefix(),
                    (serviceProvider != 2) ? (fus.h() > 0) ? fus.n() : GetDefaultRegion() : "",
                    GetDomainSuffix(serviceProvider));

                // For provider 0, a region starting with "cn-" gets an extra ".cn" ending.
                if ((serviceProvider == 0) && fus.cf("cn-"))
                {
                    url.g(".cn");
                }

                gA(url.n());
            }
        }

        /// <summary>
        /// Sends the metadata request with method code 3, passing the version parameter, and fills
        /// info from the response headers.
        /// </summary>
        private void GetObjectInfo(string objectName, string version, TObject info)
        {
            HVi url = new HVi();

            o(N.n(), objectName, url);

            Q(GetVersionParamName(), version);

            ((HFT)this).h(url.n(), 3, "");

            ReadObjectHeaders(objectName, version, info);
        }

        /// <summary>
        /// Hashes the upload source with the given algorithm. Code 7 results go to Content-MD5 and
        /// code 2 results go to lh. Sources are tried in order: the data buffer, a file name, the
        /// input stream fti, whatever fsx reports, then T.
        /// </summary>
        private void ComputeHash(int algorithm, string fileName, HVW data, bool encode, HVi result)
        {
            long position = -1;

            hasher.c();
            hasher.W(ftf);
            hasher.m(algorithm);
            hasher.k(!encode);
            ((ekT)hasher).t("CloseInputStreamAfterProcessing=False");

            if (data != null)
            {
                hasher.t(data.A());
            }
            else if (o(fileName) > 0)
            {
                hasher.l(fileName);
            }
            else if (fti != null)
            {
                // The stream position is saved before hashing, and Cl restores it afterwards so
                // the upload starts from the same place. Without a stream, position stays -1.
                position = cd();
                hasher.X(fti);
            }
            else if (fsx.l() > 0)
            {
                hasher.l(base.n());
            }
            else 
            {
                hasher.t(T.A());
            }            

            hasher.J();

            Cl(position);

            // encode true produces the eAg-encoded digest used for Content-MD5. false stores the
            // hasher's text output passed through r(), the form lh needs.
            if (encode)
            {
                result.U(eAg.lG(eAg.A(hasher.k(), false)));
            }
            else
            {
                result.h(hasher.k());
                result.r();
            }
        }

        /// <summary>
        /// Runs at Reset and before every signature, so changes to keys, provider or signing time
        /// apply to the next request. Providers 1 and 2 switch on the c() option, and only provider
        /// 2 switches off the J() option.
        /// </summary>
        private void ConfigureSigner()
        {
            signer.r();
            signer.r(l(), lC(), "s3");
            signer.c(((serviceProvider == 1) || (serviceProvider == 2)));
            signer.J(serviceProvider != 2);
            signer.k(signingTime);
        }

        /// <summary>
        /// Rebuilds the list of query names sent bare. Three names are common to all providers, and
        /// each provider adds its own.
        /// </summary>
        private void InitSubResources()
        {
            fvo.W();
            fvo.l("acl");
            fvo.l("versions");
            fvo.l("versioning");

            switch (serviceProvider)
            {
                case 7:
                    fvo.l("extended");
                    break;
                case 8:
                    fvo.l("delete");
                    fvo.l("location");
                    fvo.l("restore");
                    fvo.l("tagging");
                    fvo.l("uploads");
                    break;
                case 3:
                    fvo.l("append");
                    fvo.l("compliance");
                    fvo.l("compose");
                    break;
                case 5:
                case 6:
                case 10:
                    fvo.l("location");
                    break;
            }
        }

        private bool IsIpAddress(string name)
        {
            HVs tokens = new HVs();

            tokens.I(false);

            tokens.m(name, ".");

            if (tokens.A())
            {
                string part = tokens.t();

                if (IsNumeric(part) && (o(part) <= 3))
                {
                    if (tokens.A())
                    {
                        part = tokens.t();

                        if (IsNumeric(part) && (o(part) <= 3))
                        {
                            if (tokens.A())
                            {
                                part = tokens.t();

                                if (IsNumeric(part) && (o(part) <= 3))
                                {
                                    if (tokens.A())
                                    {
                                        part = tokens.t();

                                        if (IsNumeric(part) && (o(part) <= 3))
                                        {
                                            return !tokens.A();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                 
            }
            
            return false;            
        }

        /// <summary>
        /// Empty text is not numeric. Only the ASCII digits '0' to '9' qualify.
        /// </summary>
        private bool IsNumeric(string text)
        {
            int index;
            char ch;

            if (o(text) == 0) 
            {
                return false;
            }

            for (index = 0; index < o(text); index++)
            {
                ch = text[index];

                if (ch < '0' || ch > '9')
                {
                    return false;
                }
            }

            return true;            
        }

        /// <summary>
        /// Sends one page of a listing: 0 objects, 1 multipart uploads, 2 versions. The stored
        /// markers decide whether this page continues the previous one.
        /// </summary>
        private void ListItems(int listType)
        {
            HVi url;
            bool hasMarker;

            HVH markers;

            TObject lastObject;

            url = new HVi();

            // A marker is used only when the previous call had the same type. For type 2 a
            // non-empty versionMarker counts, and so does a non-empty listMarker.
            hasMarker = ((lastListType == listType) && (((listType == 2) && (versionMarker.h() > 0)) || (listMarker.h() > 0)));

            o(N.n(), "", url);

            Q("delimiter", delimiter.n());
            Q("prefix", prefix.n());

            switch (listType)
            {
                case 0: // ObjectList
                    if (hasMarker)
                    {
                        // The legacy API names the marker "marker", and version 2 names it
                        // "continuation-token". Both read listMarker.
                        h((fve ? "marker" : "continuation-token"), listMarker.n());
                    }

                    if (!fve)
                    {
                        h("fetch-owner", "true");
                        W("list-type", 2);
                    }

                    A((maxObjects > 0), "max-keys", maxObjects);
                    break;

                case 1: // UploadList
                    if (hasMarker)
                    {
                        markers = new HVH();
                        // The upload-list marker is "key<#[|]#>uploadId", as written below. With a
                        // single field it is sent only as key-marker.
                        s(listMarker.n(), "<#[|]#>", markers);

                        if (markers.s() > 1)
                        {
                            h("key-marker", markers.r(0));
                            h("upload-id-marker", markers.r(1));
                        }
                        else
                        {
                            h("key-marker", listMarker.n());
                        }
                    }

                    A((maxObjects > 0), "max-uploads", maxObjects);

                    h("uploads", "");
                    break;

                case 2: // VersionList
                    if (hasMarker)
                    {
                        markers = new HVH();
                        s(versionMarker.n(), "<#[|]#>", markers);

                        if (markers.s() > 1)
                        {
                            h((serviceProvider != 2) ? "key-marker" : "marker", markers.r(0));
                            h((serviceProvider != 2) ? "version-id-marker" : "generation-marker", markers.r(1));
                        }
                        else
                        {
                            h((serviceProvider != 2) ? "key-marker" : "marker", versionMarker.n());
                        }
                    }

                    A((maxObjects > 0), "max-keys", maxObjects);

                    h("versions", "");
                    break;
            }

            ((HFT)this).h(url.n(), 1, "");

            // Earlier results are kept only when fsp is set and this call continues the same
            // listing type from a marker, so successive pages accumulate.
            if ( (!fsp) || (lastListType != listType) || (!hasMarker) )
            {
                HfM().Clear();
            }

            switch (listType)
            {
                case 0: // ObjectList.    
                    if (storePrefixList)
                    {
                        prefixList.W();
                    }

                    ReadObjectList("/ListBucketResult", true);

                    // When the result is truncated, the next marker is saved. The legacy listing
                    // prefers NextMarker and falls back to the last collected key. Otherwise the
                    // marker is cleared, so the next call starts over.
                    if (X("/ListBucketResult/IsTruncated") && base.m())
                    {
                        if (fve)
                        {
                            if (X("/ListBucketResult/NextMarker"))
                            {
                                listMarker.U(c());
                            }
                            else if (HfM().I() > 0)
                            {
                                lastObject = (TObject)HfM().g(HfM().I() -1);
                                listMarker.U(lastObject.c());
                            }
                            else
                            {
                                listMarker.B();
                            }
                        }
                        else
                        {
                            base.U("/ListBucketResult/NextContinuationToken");
                            listMarker.U(c());
                        }
                    }
                    else
                    {
                        listMarker.B();
                    }
                    break;

                case 1: // UploadList.    
                    ReadObjectList("/ListMultipartUploadsResult", false);

                    if (X("/ListMultipartUploadsResult/IsTruncated") && base.m())
                    {
                        // Writes the composite key/upload-id marker that the type 1 branch above
                        // splits.
                        base.U("/ListMultipartUploadsResult/NextKeyMarker");
                        listMarker.U(c());
                        listMarker.g("<#[|]#>");
                        base.U("/ListMultipartUploadsResult/NextUploadIdMarker");
                        listMarker.g(c());
                    }
                    else
                    {
                        listMarker.B();
                    }
                    break;

                case 2: // VersionList.     
                    // Provider 2 returns versions under ListBucketResult with generation markers
                    // instead of ListVersionsResult.
                    ReadObjectList((serviceProvider != 2) ? "/ListVersionsResult" : "/ListBucketResult", true);

                    if (X((serviceProvider != 2) ? "/ListVersionsResult/IsTruncated" : "/ListBucketResult/IsTruncated") && base.m())
                    {
                        base.U((serviceProvider != 2) ? "/ListVersionsResult/NextKeyMarker" : "/ListBucketResult/NextMarker" );
                        versionMarker.U(c());
                        versionMarker.g("<#[|]#>");
                        base.U((serviceProvider != 2) ? "/ListVersionsResult/NextVersionIdMarker" : "/ListBucketResult/NextGenerationMarker");
                        versionMarker.g(c());
                    }
                    else
                    {
                        versionMarker.B();
                    }
                    break;
            }

            // Recorded after the response is parsed, so a request that throws leaves the previous
            // type in place.
            lastListType = listType;
        }

        /// <summary>
        /// Fetches one page of parts. marker is both input and output: an empty marker means the
        /// first page, which also empties parts. It is cleared when no further page exists, which
        /// ends the loop in X().
        /// </summary>
        private void ListPartsPage(string objectName, string multipartUploadId, int maxCount, bool fireEvents, ePU parts, HVi marker)
        {
            HVi url = new HVi();

            o(N.n(), objectName, url);

            h("uploadId", multipartUploadId);

            A((maxCount > 0), "max-parts", maxCount);

            Q("part-number-marker", marker.n());

            ((HFT)this).h(url.n(), 1, "");

            if (marker.h() == 0)
            {
                parts.Clear();
            }

            ReadParts(parts, fireEvents);

            // Y stores NextPartNumberMarker into marker. If the result is not truncated or the
            // value is missing, the marker is cleared.
            if (!(X("/ListPartsResult/IsTruncated") && base.m() && Y("/ListPartsResult/NextPartNumberMarker", marker)))
            {
                marker.B();
            }
        }

        /// <summary>
        /// Loads a named profile through the signer. If it supplies an access key, the keys (and a
        /// session token, when present) are applied. A profile region is applied even when there
        /// are no keys.
        /// </summary>
        private void LoadProfile(string profile)
        {
            signer.n(profile, awsProfileDir.n());

            profileHasCredentials = (o(signer.d()) > 0);

            if (profileHasCredentials)
            {
                c(signer.d());
                gf(signer.p());

                if (o(signer.U()) > 0)
                {
                    sessionToken.U(signer.U());
                }
            }

            if (o(signer.I()) > 0)
            {
                gh(signer.I());
            }
        }

        /// <summary>
        /// Gets temporary credentials from the instance metadata service. The first GET returns the
        /// role name, which is appended to the path. The second returns JSON with AccessKeyId,
        /// SecretAccessKey and Token. Any failure becomes error 202.
        /// </summary>
        private void LoadEC2Credentials()
        {
            HVi url = new HVi();

            ekA http = new ekA(null, this);
            eXc json = new eXc(null, this);

            if (useFirewallForEC2Creds)
            {
                http.gJ(TQ());
                http.Pt(JJ());
            }

            try
            {
                json.F(true);
                json.o(3);
                
                url.U("http://169.254.169.254/latest/meta-data/iam/security-credentials/");
                http.Tb(url.n());

                url.c(http.tJ());

                http.Tb(url.n());

                // url is reused to hold the JSON response text before it is parsed.
                url.h(http.tJ());
                json.gi(url.n());
                json.gg("/json/AccessKeyId");
                c(json.yV());

                json.gg("/json/SecretAccessKey");
                gf(json.yV());

                json.gg("/json/Token");
                sessionToken.U(json.yV());
            }
            catch (System.Exception)
            {
                throw new eAA(202, "Failed to retrieve temporary security credentials from EC2 instance.");
            }
        }

        /// <summary>
        /// Reads a bucket listing into HfC. The owner id and name are read once and copied into
        /// every bucket. One event is raised per bucket.
        /// </summary>
        private void ParseBucketList()
        {
            string ownerId = X("/ListAllMyBucketsResult/Owner/ID") ? c() : "";
            string ownerName = X("/ListAllMyBucketsResult/Owner/DisplayName") ? c() : "";

            HVi path = new HVi();

            // Entries are numbered from 1, following the element indexing used by the path
            // queries.
            base.U("/ListAllMyBucketsResult/Buckets");

            int count = B();

            for (int index = 1; index <= count; index++)
            {
                TBucket bucket = HfG();

                path.V("/ListAllMyBucketsResult/Buckets/[%d]", index);

                ReadBucket(path.n(), ownerId, ownerName, bucket);

                HfC().Add(bucket);                

                wT(bucket.s(), bucket.e(), bucket.p(), bucket.Y());

                ((HFT)this).m();
            }
        }

        private void ReadBucket(string path, string ownerId, string ownerName, TBucket bucket)
        {
            if (n(path, "/CreationDate"))
            {
                bucket.c(c());
            }

            if (n(path, "/Name"))
            {
                bucket.k(c());
            }

            bucket.Q(ownerName);
            bucket.W(ownerId);
        }

        /// <summary>
        /// Copies response headers whose names start with x-amz-meta- (11 characters) or
        /// x-goog-meta- (12 characters) into metadata. The full header name, prefix included, is
        /// kept.
        /// </summary>
        private void ReadMetadataHeaders()
        {
            ePU headers = JZ();

            for (int index = 0; index < headers.I(); index++)
            {
                egT header = (egT)headers.g(index);

                string name = header.r();

                if ((r("x-amz-meta-", name, 11) != 0) && (r("x-goog-meta-", name, 12) != 0))
                {
                    continue;
                }

                W(name, header.l());
            }
        }

        /// <summary>
        /// Walks the children of path. Children with a Key become object records and events. For
        /// other children, when readPrefixes is set and the element is CommonPrefixes, each prefix
        /// raises qz and is stored when storePrefixList is on.
        /// </summary>
        private void ReadObjectList(string path, bool readPrefixes)
        {
            HVi itemPath = new HVi();

            base.U(path);

            int count = B();

            for (int index = 1; index <= count; index++)
            {
                itemPath.V("%s/[%d]", path, index);

                base.U(itemPath.n());

                if (k(itemPath.n(), "/Key"))
                {
                    TObject item = HfE();

                    ReadObject(itemPath.n(), item);

                    HfM().Add(item);

                    y(N.n(), item.c(), item.J(), item.B(), item.r(), item.d(), item.F(), item.U(), item.o(), item.s(), item.A());

                    ((HFT)this).m();
                }
                else
                {
                    if (readPrefixes && (((ekT)this).d("CommonPrefixes", g()) == 0))
                    {
                        int prefixCount = B();

                        for (int prefixIndex = 1; prefixIndex <= prefixCount; prefixIndex++)
                        {
                            c(itemPath.n(), prefixIndex);
                            qz(N.n(), c());
                            if (storePrefixList)
                            {
                                prefixList.l(c());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills one object record. Version elements read the version id and IsLatest. Deletion is
        /// detected by a non-empty DeletedTime, or by a DeleteMarker element. A delete marker is
        /// treated as a version so its id is read too.
        /// </summary>
        private void ReadObject(string path, TObject item)
        {
            bool isVersion, isDeleted;

            base.U(path);

            isVersion = (((ekT)this).d("Version", g()) == 0);

            if (isVersion)
            {
                isDeleted = n(path, "/DeletedTime") && (o(c()) > 0);
            }
            else
            {
                isDeleted = (((ekT)this).d("DeleteMarker", g()) == 0);
            }

            if (isDeleted)
            {
                isVersion = true;
                item.r(true);
            }

            if (n(path, "/ETag"))
            {
                item.l(c());
            }

            if (n(path, "/LastModified"))
            {
                item.A(c());
            }

            if (n(path, "/Key"))
            {
                item.d(c());
            }

            if (n(path, "/Owner/DisplayName"))
            {
                item.I(c());
            }

            if (n(path, "/Owner/ID"))
            {
                item.p(c());
            }

            if (n(path, "/Size"))
            {
                item.U(base.F());
            }

            if (n(path, "/StorageClass"))
            {
                item.X(c());
            }

            if (n(path, "/UploadId"))
            {
                item.n(c());
            }

            if (isVersion)
            {
                if (n(path, "/IsLatest"))
                {
                    item.W(base.m());
                }

                // Provider 2 reports versions as Generation, matching the generation query
                // parameter used elsewhere.
                if (n(path, (serviceProvider != 2) ? "/VersionId" : "/Generation"))
                {
                    item.F(c());
                }
            }
        }

        /// <summary>
        /// Builds an object record from response headers alone. A delete-marker header of "true"
        /// marks it deleted. A missing storage class is reported as "STANDARD".
        /// </summary>
        private void ReadObjectHeaders(string objectName, string version, TObject info)
        {
            info.r((0 == d("true", QA("x-amz-delete-marker"))));
            info.l(QA("ETag"));
            info.A(QA("Last-Modified"));
            info.d(objectName);
            info.U(base.p(QA("Content-Length")));
            info.X(QA((serviceProvider != 2) ? "x-amz-storage-class" : "x-goog-storage-class"));
            info.F(version);

            if (o(info.Y()) == 0)
            {
                info.X("STANDARD");
            }
        }

        /// <summary>
        /// Adds each Part element of a ListPartsResult page to parts. The top-level key and owner
        /// are copied into every part, and part events fire only when fireEvents is set.
        /// </summary>
        private void ReadParts(ePU parts, bool fireEvents)
        {
            string key = X("/ListPartsResult/Key") ? c() : "";
            string ownerId = X("/ListPartsResult/Owner/ID") ? c() : "";
            string ownerName = X("/ListPartsResult/Owner/DisplayName") ? c() : "";

            HVi path = new HVi();

            base.U("/ListPartsResult");

            int count = B();

            for (int index = 1; index <= count; index++)
            {
                path.V("/ListPartsResult/[%d]", index);

                base.U(path.n());

                if (((ekT)this).d("Part", g()) != 0)
                {
                    continue;
                }

                TPart part = Hfq();
                ReadPart(path.n(), key, ownerId, ownerName, part);
                parts.Add(part);

                if (fireEvents)
                {
                    E(part.V(), part.s(), part.U(), part.k(), part.F(), part.t(), part.A());
                }
            }
        }

        private void ReadPart(string path, string key, string ownerId, string ownerName, TPart part)
        {
            if (n(path, "/ETag"))
            {
                part.X(c());
            }

            if (n(path, "/LastModified"))
            {
                part.e(c());
            }

            part.A(key);
            part.W(ownerName);
            part.V(ownerId);

            if (n(path, "/PartNumber"))
            {
                part.J(Q());
            }

            if (n(path, "/Size"))
            {
                part.o(base.F());
            }
        }

        /// <summary>
        /// Uploads in parts, resuming from stored state when resumableUploadId is set and otherwise
        /// starting a new upload at part 1. qS, the per-fragment override, advances fte and
        /// resumablePartNumber, so an interrupted upload can continue from lr() state.
        /// </summary>
        private void UploadMultipart(string objectName, long size)
        {
            HVi tempFile = new HVi();

            bool done;
            int idLength;
            bool tempCreated = false;

            try
            {
                ftk = true;
                cV();

                idLength = resumableUploadId.h();

                done = (idLength > 0);

                if (!done)
                {
                    resumableUploadId.U(gJ(objectName));
                    resumablePartNumber = 1;
                }

                // fte counts bytes already sent. When it has reached size, no data is sent and the
                // upload goes straight to completion.
                done = fte >= size;

                if (!done)
                {
                    // When cc() asks for it, non-empty or streamed input is first copied to a temp
                    // file, and size is re-measured from that file.
                    done = (((size > 0) || (fti != null)) && cc());

                    if (done)
                    {
                        Cr(tempFile);
                        X(tempFile.n(), true, T, fti);
                        tempCreated = true;
                        size = Cg(tempFile.n());
                    }

                    multipartObjectName.U(objectName);

                    g(size, T, tempFile.n());
                }

                // Completion lists the uploaded parts. The resumable state is cleared only after
                // it succeeds, so a failure keeps it for another attempt.
                X(objectName, resumableUploadId.n());

                fte = 0;
                resumablePartNumber = 0;
                resumableUploadId.B();
            }
            finally
            {
                ftk = false;
                multipartObjectName.B();

                if (tempCreated)
                {
                    CY(tempFile.n());
                }

                HfR();
            }
        }

        /// <summary>
        /// Sends the whole payload in one request. The source may first be spooled to a temp file,
        /// then its size, optional Content-MD5 and payload hash are set before sending. Ck decides
        /// whether the bytes go from T or through the HFT path.
        /// </summary>
        protected internal void V(string url, int method, bool includeMD5)
        {
            cU();

            HVi tempFile = new HVi();
            bool tempCreated = false;

            long size = CX(T);

            bool useTempFile = (((size > 0) || (fti != null)) && cc());

            if (useTempFile)
            {
                Cr(tempFile);
                X(tempFile.n(), true, T, fti);
                tempCreated = true;
                size = Cg(tempFile.n());
            }

            try
            {
                CF(size);

                if (includeMD5)
                {
                    HVi md5 = new HVi();

                    // tempFile may be empty, in which case ComputeHash hashes the stream, fsx or T
                    // instead.
                    ComputeHash(7, tempFile.n(), null, true, md5);
                    c("Content-MD5", md5.n());
                }

                ComputeHash(2, tempFile.n(), null, false, lh);

                bool inMemory = Ck(tempFile.n());

                if (inMemory)
                {
                    HN(url, method, T.A(), T.s(), true);
                }
                else
                {
                    ((HFT)this).h(url, method, "");
                }
            }
            finally 
            {
                // The finally block runs cx, deletes the temp file and clears ftk and the
                // per-request state, even when the send throws.
                cx();

                if (tempCreated)
                {
                    CY(tempFile.n());
                }

                ftk = false;
            
                HfR();
            }
        }

        /// <summary>
        /// Guard used by every bucket operation, so an empty bucket name fails with 604 before any
        /// request is built.
        /// </summary>
        protected internal void CA()
        {
            if (N.h() == 0)
            {
                throw new eAA(604, "Bucket must be set before attempting this action.");
            }
        }

        /// <summary>
        /// Uploads one fragment as the current part number of the resumable upload. fte and
        /// resumablePartNumber advance only after HN returns, so a failed part keeps its number and
        /// is resent on retry.
        /// </summary>
        protected internal override void qS(HVW data, long offset)
        {
            try
            {
                HVi url = new HVi();

                o(N.n(), multipartObjectName.n(), url);

                W("partNumber", resumablePartNumber);

                h("uploadId", resumableUploadId.n());

                if (includePartMD5)
                {
                    HVi md5 = new HVi();
                    ComputeHash(7, "", data, true, md5);
                    c("Content-MD5", md5.n());
                }

                ComputeHash(2, "", data, false, lh);

                HN(url.n(), 5, data.A(), data.s(), true);

                fte += data.s();
                resumablePartNumber++;
            }
            finally
            {
                HfR();
            }

        }

        /// <summary>
        /// Copies queued query parameters into the request list. When skipExisting is set, names
        /// already present in ftj are skipped; HN passes false.
        /// </summary>
        private void AddQueryParams(bool skipExisting)
        {
            for (int index = 0; index < queryParams.I(); index++)
            {
                HeH param = (HeH)queryParams.g(index);

                if (skipExisting && rn(ftj, param.r()))
                {
                    continue;
                }

                h(param.r(), param.h());
            }
        }

        /// <summary>
        /// Splits any query string off requestUrl into parameters, then rewrites the query from the
        /// full list. Names in fvo are written bare; the rest are written as "name=value".
        /// </summary>
        private void BuildRequestUrl(string requestUrl, HVi url)
        {
            int queryIndex, index, separator, uploadIdIndex;
            HVH pairs;
            HVi name, value, text;
            HeH param;

            url.U(requestUrl);
            url.l();

            queryIndex = url.ck('?');

            if (queryIndex > -1)
            {
                pairs = new HVH();
                s(url.cq(queryIndex + 1), "&", pairs);
                url.I(0, queryIndex);

                name = new HVi();
                value = new HVi();

                for (index = 0; index < pairs.s(); index++)
                {
                    name.U(pairs.r(index));
                    separator = name.ck('=');

                    // A pair starting with '=' is skipped. A pair with no '=' or with '=' as its
                    // last character keeps its whole text as the name with an empty value. So
                    // "a=1&b" gives a=1 and a bare b.
                    if ((separator >= 0) && (separator < name.h() - 1))
                    {
                        if (separator <= 0)
                        {
                            continue;
                        }

                        value.U(name.cq(separator + 1));
                        name.I(0, separator);
                    }
                    else
                    {
                        value.B();
                    }

                    h(name.n(), value.n());
                }
            }

            // Provider 1 gets "%7E" in the uploadId value turned back into '~'.
            if (serviceProvider == 1)
            {
                uploadIdIndex = rr(ftj, "uploadId");

                if (uploadIdIndex > -1)
                {
                    param = (HeH)ftj.g(uploadIdIndex);
                    text = new HVi();
                    text.U(param.h());
                    text.Z("%7E", "~");
                    param.Y(text.n());
                }
            }

            for (index = 0; index < ftj.I(); index++)
            {
                param = (HeH)ftj.g(index);
                url.W((index > 0) ? '&' : '?');
                url.ca(param.r());

                if (fvo.d(param.r()) < 0)
                {
                    url.W('=');
                    url.ca(param.h());
                }
            }
        }

        /// <summary>
        /// Sets Content-MD5 when includeRequestMD5 is on. If lh was not filled earlier by
        /// ComputeHash, the hash is computed here from the first length bytes. Every request then
        /// carries x-amz-content-sha256.
        /// </summary>
        private void AddPayloadHeaders(byte[] data, int length)
        {
            HVW buffer;
            HVi payload;

            if (includeRequestMD5)
            {
                buffer = new HVW();
                buffer.k(data, length);
                ComputeHash(7, "", buffer, true, ftp);
                c("Content-MD5", ftp.n());
            }

            if (lh.h() == 0)
            {
                payload = new HVi();
                payload.U(data, length);
                HFU.o(payload, lh);
            }

            c("x-amz-content-sha256", lh.n());
        }

        /// <summary>
        /// Adds credential, token and user-supplied headers. The profile is reloaded on every
        /// request, and instance credentials are fetched only for provider 0 when the profile gave
        /// none.
        /// </summary>
        private void AddRequestHeaders()
        {
            HVi line = new HVi();
            HVs lines;
            HeH header;
            int colonIndex, index;

            if (awsProfile.h() > 0)
            {
                LoadProfile(awsProfile.n());
            }

            if (useEC2RoleCreds && (serviceProvider == 0) && !profileHasCredentials)
            {
                LoadEC2Credentials();
            }

            c("x-amz-s3-version", "2009-02-01");

            if ((userToken.h() > 0) && (serviceProvider == 0))
            {
                line.V("{UserToken}%s", userToken.n());
                c("x-amz-security-token", line.n());
            }

            if ((productToken.h() > 0) && (serviceProvider == 0))
            {
                line.V("{ProductToken}%s", productToken.n());
                c("x-amz-security-token", line.n());
            }

            if ((sessionToken.h() > 0) && (serviceProvider != 2))
            {
                c("x-amz-security-token", sessionToken.n());
            }

            lines = new HVs();
            header = null;

            // otherHeaders is split on CRLF. "Name: value" starts a header, and a line without ':'
            // is appended, after a space, to the previous header. A leading line without ':' is
            // dropped.
            lines.m(otherHeaders.n(), "\r\n");
            lines.I(true);

            while (lines.A())
            {
                line.U(lines.s());

                colonIndex = line.ck(':');

                if (colonIndex >= 0)
                {
                    header = new HeH();

                    header.n(line.n(), colonIndex);
                    line.cW(colonIndex + 1);
                    line.J();
                    header.Y(line.n());

                    ((HFT)this).w.Add(header);
                }
                else if (header != null)
                {
                    line.J();
                    header.n(" ");
                    header.n(line.n());
                }
            }

            // When provider 2 authenticates with a token and project id, every x-amz- header name
            // is renamed to x-goog-.
            if ((serviceProvider == 2) && (authorizationToken.h() > 0) && (projectId.h() > 0))
            {
                for (index = 0; index < ((HFT)this).w.I(); index++)
                {
                    header = (HeH)((HFT)this).w.g(index);

                    header.J("x-amz-", "x-goog-");
                }
            }
        }

        /// <summary>
        /// Chooses the signing region. Auto-detection off with a region set uses that region.
        /// Otherwise the region is parsed from the host, falling back to the configured or default
        /// region.
        /// </summary>
        private void DetectSigningRegion(string url, HVi region)
        {
            HVi host;
            int index;

            if (!autoDetectSigningRegion && (fus.h() > 0))
            {
                region.U(fus.n());
            }
            else
            {
                host = new HVi();

                // Provider 2, and templates with a %region% placeholder, use the configured region
                // because the host may not contain one.
                if ((serviceProvider == 2) || ((serviceProvider == 255) && fuf.cm("%region%")))
                {
                    region.U(fus.n());

                    return;
                }

                host.U(url);
                host.r();

                if ((index = host.cP("://")) >= 0)
                {
                    host.r(index + 3);
                }

                region.B();

                // The accelerated host has no region in it, so the configured region is used, or
                // "us-east-1" when none is set.
                if (host.cm("s3-accelerate.amazonaws.com"))
                {
                    region.U((fus.h() > 0) ? fus.n() : "us-east-1");                                        
                }
                else if (host.cm("s3.amazonaws.com") || host.cm("s3.wasabisys.com"))
                {
                    region.U(GetDefaultRegion());
                }
                else 
                {
                    // For provider 0, text before known endpoint forms such as "s3-fips-" or "s3-"
                    // is dropped, leaving the region at the start of host.
                    if (serviceProvider == 0)
                    {
                        if ((index = host.cP("s3.dualstack.")) >= 0)
                        {
                            host.r(index + 13);
                        }
                        else if ((index = host.cP("s3-accesspoint.")) >= 0)
                        {
                            host.r(index + 15);
                        }
                        else if ((index = host.cP("s3-website-")) >= 0)
                        {
                            host.r(index + 11);
                        }
                        else if ((index = host.cP("s3-website.")) >= 0)
                        {
                            host.r(index + 11);
                        }
                        else if ((index = host.cP("s3-fips-")) >= 0)
                        {
                            host.r(index + 8);
                        }
                        else if ((index = host.cP("s3-")) >= 0)
                        {
                            host.r(index + 3);
                        }
                    }

                    // After the service prefix, or after "bucket." in virtual-host style, is
                    // removed, the text before the domain suffix is the region. A host of bucket +
                    // ".s3." + region + suffix leaves region.
                    if ((o(GetServicePrefix()) > 0) && ((index = host.cP(GetServicePrefix())) >= 0))
                    {
                        host.r(index + o(GetServicePrefix()));
                    }
                    else if (UseVirtualHostStyle() && (N.h() > 0) && ((index = host.cP(N.n()) ) >= 0) &&
                        (host.cD(index + N.h()) == '.'))
                    {
                        host.r(index + N.h() + 1);
                    }

                    // The suffix must be found past index 0, so a host with nothing before the
                    // suffix yields no region here.
                    if ((o(GetDomainSuffix(serviceProvider)) > 0) && ((index = host.cP(GetDomainSuffix(serviceProvider))) > 0))
                    {
                        host.I(0, index);
                        region.U(host.n());

                        if ((serviceProvider == 0) && region.J("external-1"))
                        {
                            region.U("us-east-1");
                        }
                    }
                    else
                    {
                        // Fallback when the suffix is absent: after "s3.", the first label is
                        // taken as the region, but only when more than one '.' remains.
                        if ((index = host.cP("s3.")) >= 0)
                        {
                            host.r(index + 3);
                        }

                        if ((index = host.ck('.')) >= 0)
                        {
                            if (index != host.cn('.'))
                            {
                                host.I(0, index);
                                region.U(host.n());
                            }
                        }
                    }

                    if (region.h() == 0)
                    {
                        region.U((fus.h() > 0) ? fus.n() : GetDefaultRegion());
                    }

                    // Still empty only when no region is configured and the provider has no
                    // default, as with 255.
                    if (region.h() == 0)
                    {
                        throw new eAA(202, "Unable to detect region string to use for signature calculation; please set the Region property.");
                    }
                }
            }
        }

        /// <summary>
        /// Provider 2 with a token and project id sends the token and the project header instead of
        /// a signature. Otherwise, unless skipSigning is set, the signer signs the method, detected
        /// region, URL, query list, headers and payload hash.
        /// </summary>
        private void SignRequest(int method, string url)
        {
            HVi methodName, region, signature;

            if ((serviceProvider == 2) && (authorizationToken.h() > 0) && (projectId.h() > 0))
            {
                c("x-goog-project-id", projectId.n());

                uW(authorizationToken.n());
            } 
            else if (!skipSigning)
            {
                methodName = new HVi();
                region = new HVi();
                signature = new HVi();

                n(method, methodName);
                DetectSigningRegion(url, region);
                ConfigureSigner();
                signer.r(false, methodName.n(), region.n(), url, ftj, ((HFT)this).w, lh.n(), signature);
                uW(signature.n());
            }
        }

        /// <summary>
        /// Joins every request header as "Name: value\r\n" and hands the text to base.ur.
        /// </summary>
        private void StoreRequestHeaders()
        {
            HVi headers = new HVi();
            HeH header = null;
            
            for (int index = 0; index < ((HFT)this).w.I(); index++)
            {
                header = ((HeH)((HFT)this).w.g(index));
                headers.g(header.r());
                headers.g(": ");
                headers.g(header.h());
                headers.g("\r\n");
            }

            base.ur(headers.n());
        }

        /// <summary>
        /// Sends one request. The steps must run in this order: the signature covers the final
        /// query string and every header, including the payload hash, so signing comes after them,
        /// and the headers are stored only once complete.
        /// </summary>
        protected internal override void HN(string requestUrl, int method, byte[] data, int length, bool readResponse)
        {
            HVi url;

            // A negative length means the whole array.
            if (length < 0)
            {
                length = data.Length;
            }

            try
            {
                url = new HVi();

                AddQueryParams(false);
                BuildRequestUrl(requestUrl, url);
                AddPayloadHeaders(data, length);
                AddRequestHeaders();
                SignRequest(method, url.n());
                StoreRequestHeaders();

                base.Po(url.n());
                
            	F(data, 0, length);
            	
                X(method, readResponse);
            }
            finally
            {
                // During a multipart sequence (ftk true) cV is skipped so shared state survives
                // between requests. HfR always clears per-request state.
                if (!ftk)
                {
                    cV();
                }
                cn();

                HfR();
            }
        }

        /// <summary>
        /// Clears per-request state after the base reset, so the next request computes a fresh
        /// payload hash and starts with no signature, content type or stored headers.
        /// </summary>
        protected internal override void HfR()
        {
            base.HfR();

            lh.B();
            includeRequestMD5 = false;
            uW("");
            base.PQ("");
            base.ur("");
            ((ekA)this).g("");
        }

        /// <summary>
        /// Turns an error response into an exception. The message is the Code, then ": Message", "
        /// (Details: ...)" and " (Endpoint: ...)" when present. Code "NoSuchKey" with Message "Not
        /// found" gives "NoSuchKey: Not found". If parsing fails, the raw response text is used. It
        /// always throws code 600.
        /// </summary>
        protected internal override void Hff(HVi response)
        {
            HVi message = new HVi();

            base.X();

            try
            {
                base.w.X(response.n());
                base.w.J();

                base.U("/Error/Code");
                message.U(c());

                if (X("/Error/Message"))
                {
                    message.g(": ");
                    message.g(c());
                }

                if (X("/Error/Details"))
                {
                    message.g(" (Details: ");
                    message.g(c());
                    message.W(')');
                }

                if (X("/Error/Endpoint"))
                {
                    message.W(" (Endpoint: %s)", c());
                }
            }
            catch (System.Exception)
            {
                message.h(response.V());
            }

            throw new eAA(600, message.n());
        }

        /// <summary>
        /// Detects an /Error element in a response body, rebuilds the response text and raises it
        /// through Hff.
        /// </summary>
        private void CheckError()
        {
            if (base.s("/Error/Code"))
            {
                ftp.B();
                QQ(ftp);
                ftp.J();

                Hff(ftp);
            }
        }


        /// <summary>
        /// The event methods are virtual, so subclasses can intercept them; by default they forward
        /// to eventSink when one exists.
        /// </summary>
        public virtual void wT(string field1, string field2, string field3, string field4) { if (eventSink != null) { eventSink.wz(field1, field2, field3, field4); } }

        public virtual void qj(string name, string value) { if (eventSink != null) { eventSink.Cf(name, value); } }

        /// <summary>
        /// The object event drops the bucket name before forwarding to d, and qz below does the
        /// same before hc.
        /// </summary>
        public virtual void y(string bucketName, string objectName, string field1, long size, string field2, string field3, string field4, string field5, string field6, bool flag1, bool flag2) { d(objectName, field1, size, field2, field3, field4, field5, field6, flag1, flag2); }

        public virtual void d(string objectName, string field1, long size, string field2, string field3, string field4, string field5, string field6, bool flag1, bool flag2) { if (eventSink != null) { eventSink.H(objectName, field1, size, field2, field3, field4, field5, field6, flag1, flag2); } }

        public virtual void qz(string bucketName, string commonPrefix) { hc(commonPrefix); }

        public virtual void hc(string commonPrefix) { if (eventSink != null) { eventSink.Hfy(commonPrefix); } }
    }
}
