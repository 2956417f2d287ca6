/*
 * Builds a table schema from a connection and hands it on. Handles authentication, error mapping
 * and offset-based paging for JSON REST requests, and submits a cart order over that same request
 * path. Also parses strings into numbers and flags, and implements a managed block cipher. KGy and
 * KGp read their inputs from an iTG and report success back through it, and KGp builds a KGw to
 * send its request. In the cipher, KdX sets sizes and mode and creates KdK encryptors, Kdb
 * validates and dispatches calls by mode, and Kdi implements each mode around the single-block
 * step JP. The chaining value in b, the scratch block dgl and the CTS buffer A persist across
 * calls on one transform, so data must be fed in order and finished with TransformFinalBlock.
 */
namespace bn200L
{
    using System;
    using System.Data.Common;

    internal class KGy : yi, OU
    {
        /// <summary>
        /// Runs in a fixed order: the schema is built first, then passed to Ha.o with the FileName
        /// input and false. Only after Ha.o returns is result set to success and Gc called, so an
        /// exception from either step leaves result unset.
        /// </summary>
        public void NN(iTG aiTGParam1)
        {
            string sTableSchema = gTableSchema(aiTGParam1);
            Ha.o(aiTGParam1, sTableSchema, aiTGParam1.vI("FileName"), false);
            aiTGParam1.aP("result", "success");
            aiTGParam1.Gc();
        }

        private string gTableSchema(iTG aiTGParam1)
        {
            // The connection comes from the connection object on the input and must be a de,
            // otherwise the cast throws InvalidCastException.
            de ideConnection = (de)aiTGParam1.YL("connection");
            string sTableName = aiTGParam1.vI("TableName");
            try
            {
                // The _ignore_generateschemafiles setting is turned on only around the JG.n and
                // JG.z calls below and turned off after them. A connection that rejects the
                // setting is tolerated because the exception is swallowed, so schema generation
                // still proceeds.
                ideConnection.Fe("_ignore_generateschemafiles", "true");
            }
            catch (Exception e) {  }
            // The command from JG.n is rebuilt twice, first with the extra property
            // other:isGeneratedTable=true and then by this.w with the FileName input. Each result
            // replaces aReaderCommand, so the later steps see both changes.
            bSF aReaderCommand = JG.n(aiTGParam1, sTableName, true);
            aReaderCommand = setSchemaTableExtendedProperties(aReaderCommand, "other:isGeneratedTable", "true");
            aReaderCommand = this.w(aReaderCommand, aiTGParam1.vI("FileName"));
            // Column schema is read while the setting is still on; moving this below the reset
            // would run it with the setting off.
            bOK[] aColumnSchema = JG.z(ideConnection, sTableName);
            try
            {
                ideConnection.Fe("_ignore_generateschemafiles", "false");
            }
            catch (Exception e) {  }
            ieJ iReaderProperties = aiTGParam1.Ga();
            // Every input whose name starts with rsdattr: is copied into the reader properties.
            // The key is what iOH.p returns for the name and the prefix length, and the value is
            // that input's own value.
            string[] attributes = aiTGParam1.GH().Yv("rsdattr:*");
            foreach (string attribute in attributes)
            {
                iReaderProperties.ck(iOH.p(attribute, "rsdattr:".Length), aiTGParam1.vI(attribute));
            }
            // Simple names are used only when both the SimplifyNames input and the connection's
            // UseSimpleNames setting pass Ha.ed. The connection is consulted only if the input
            // passes.
            bool isSimplifyNames = Ha.ed(aiTGParam1.vI("SimplifyNames"), true);
            if (isSimplifyNames)
            {
                isSimplifyNames = Ha.ed(ideConnection.HN("UseSimpleNames"), true);
            }
            // The five operation inputs (GetOp, PostOp, MergeOp, DeleteOp and GetDeletedOp) are
            // passed through unchanged. JG.Y combines them with the command, the columns and the
            // properties into the schema text that NN receives.
            string table = JG.Y(aReaderCommand, aColumnSchema, iReaderProperties, aiTGParam1.vI("GetOp"), aiTGParam1.vI("PostOp"), aiTGParam1.vI("MergeOp"), aiTGParam1.vI("DeleteOp"), aiTGParam1.vI("GetDeletedOp"), isSimplifyNames);
            return table;
        }

        /// <summary>
        /// Returns a new bSF with the same seven leading values as aiOdbcSchema and a flat list of
        /// extended properties. The list holds each existing key lowercased followed by its value,
        /// then name and value appended. For an existing key Other:Label with value x, plus name
        /// other:isGeneratedTable and value true, the list is [other:label, x,
        /// other:isGeneratedTable, true]. The appended name keeps its casing.
        /// </summary>
        private static bSF setSchemaTableExtendedProperties(bSF aiOdbcSchema, string name, string value)
        {
            bMp<string> lExtendedPropNames = new bMp<string>();
            string[] keys = aiOdbcSchema.TG();
            foreach (string key in keys)
            {
                var s = aiOdbcSchema.MB(key);
                lExtendedPropNames.Add(key.ToLower());
                lExtendedPropNames.Add(s);
            }
            lExtendedPropNames.Add(name);
            lExtendedPropNames.Add(value);

            var s1 = new bSF(aiOdbcSchema.s(),
                    aiOdbcSchema.b(),
                    aiOdbcSchema.U(),
                    aiOdbcSchema.n(),
                    aiOdbcSchema.Q(),
                    aiOdbcSchema.A(),
                    aiOdbcSchema.V(),
                    lExtendedPropNames);
            return s1;
        }
    }

    /// <summary>
    /// Request handler for JSON REST calls. It sets the authorization header, turns error responses
    /// into specific exceptions, builds the row keyset and tracks paging through nextOffset and
    /// totalCount.
    /// </summary>
    internal class KGw : KMS
    {
        /// <summary>
        /// Offset the following page should start at, set by updateNextOffset as the URL's current
        /// offset plus pageSize.
        /// </summary>
        private int nextOffset = 0;
        /// <summary>
        /// Raw X-Total-Count header text, kept as a string and parsed with Ha.ob when x compares
        /// against it. It stays "0" until that header arrives.
        /// </summary>
        private string totalCount = "0";

        public KGw()
            : base()
        {
        }

        public KGw(iTG aiTGParam1, KMJ aILKeyset)
            : base(aiTGParam1, aILKeyset)
        {
        }

        /// <summary>
        /// Only GET requests are remapped by status. A 404, or any response text containing No
        /// Record found, becomes Ny and is checked before the 401 case, which becomes vJ for
        /// Credential. The requesttype comparison is case-sensitive, so a lowercase get skips both
        /// checks. For any request type, an exception whose message contains the text Ha.dX builds
        /// from the JSON-parse message becomes a 500 vd. Everything else falls through to base.rT.
        /// </summary>
        public override void rT(Exception e)
        {
            string sRequestType = dcz.vI("requesttype");
            string sexception = ddf.h();
            if (sRequestType != null && sRequestType.Equals("GET"))
            {
                if (dde.w() == 404 || (sexception != null && sexception.Contains("No Record found")))
                {
                    throw new Ny("No Record found");
                }
                if (dde.w() == 401)
                {
                    throw new vJ("Credential", "Unauthorized");
                }
            }
            if (e != null)
            {
                string message = Ha.Ew(e);
                if (message.Contains(Ha.dX("{0} Expected json, but could not parse the response.", "Invalid JSON markup.")))
                {
                    throw new vd("500", "Your instance may be hibernated or there is a problem with the server response. Sign in to the Developer Site to activate the instance or check the logfile for further information.");
                }
            }
            base.rT(e);
        }

        /// <summary>
        /// Chooses the authorization header by precedence. A token gives Bearer; otherwise a user
        /// and a password together give Basic, with Ha.NP applied to user:password (user a and
        /// password b give the text a:b). A user without a password falls to the last branch, where
        /// UseSSO returns with no header and anything else throws the 500 error.
        /// </summary>
        public override void Jc()
        {
            string sOAuthToken = dcz.vI("token");
            string sUser = dcz.vI("user");
            string sPassword = dcz.vI("password");
            if (!Ha.om(sOAuthToken))
            {
                N.y("Bearer " + sOAuthToken);
            }
            else if (!Ha.om(sUser) && !Ha.om(sPassword))
            {
                N.y("Basic " + Ha.NP(sUser + ":" + sPassword));
            }
            else
            {
                if (Ha.ed(dcz.vI("UseSSO"), false))
                {
                    return;
                }
                throw KMw.E("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
            }
        }

        public override KMJ Ja()
        {
            // The keyset is built with false as its second argument and registered with this
            // handler through f.t. It is given the jsonPath input as its path and the aggregate
            // mappings before Jq and JF run.
            KMa sqlJsonKeyset = new KMa(dcz, false);
            sqlJsonKeyset.f.p(true);
            sqlJsonKeyset.f.t(this);
            sqlJsonKeyset.a.Add(dcz.vI("jsonPath"));
            setAggregates(sqlJsonKeyset);
            sqlJsonKeyset.Jq();
            sqlJsonKeyset.JF();
            return sqlJsonKeyset;
        }

        /// <summary>
        /// Pairs each entry of aggregatexpaths with the entry at the same index of aggregatenames,
        /// both lowercased, and hands the map to the keyset. The loop count comes from
        /// aggregatexpaths alone, so aggregatenames is read at the same indexes.
        /// </summary>
        private void setAggregates(KMa rowsProvider)
        {
            iqa h = new iqa();
            for (int y = 0; y < dcz.vO("aggregatexpaths"); y++)
            {
                h.x(dcz.ae("aggregatexpaths", y).ToLower(), dcz.ae("aggregatenames", y).ToLower());
            }
            rowsProvider.f.z(h);
        }

        /// <summary>
        /// Headers arrive one at a time. X-Total-Count is stored and ends processing, and a Link
        /// header that mentions next posts the next page to the pageprovider object. Other headers
        /// are ignored.
        /// </summary>
        public override void r(string headerName, string header)
        {
            if (Ha.eT(headerName, "X-Total-Count"))
            {
                totalCount = header;
                return;
            }

            if (Ha.eT(headerName, "Link") && header.Contains("next"))
            {
                try
                {
                    Nb rowsProvider = (Nb)dcz.YL("pageprovider");
                    if (rowsProvider != null)
                    {
                        // The posted text joins three fields with a pipe: the next page URL, the
                        // current nextOffset and the unmodified request URL. With a URL ending
                        // sysparm_offset=50, pageSize 50 and nextOffset already updated by JN, it
                        // is ...sysparm_offset=100|100|...sysparm_offset=50.
                        rowsProvider.cq(nextPageUrl(dcz.vI("url")) + "|" + nextOffset + "|" + dcz.vI("url"));
                    }
                    return;
                }
                catch(vd) { }
            }
        }

        /// <summary>
        /// A URL without the text offset gets sysparm_offset=pageSize appended, adding an ampersand
        /// only if one is missing: ?limit=50 with pageSize 50 becomes
        /// ?limit=50&amp;sysparm_offset=50. A URL that contains offset has the text after its last
        /// = replaced by that number plus pageSize, so ...sysparm_offset=100 becomes
        /// ...sysparm_offset=150. This relies on the offset being the last parameter.
        /// </summary>
        private string nextPageUrl(string iUrl)
        {
            string pageSize = dcz.vI("pageSize");
            if (!iUrl.Contains("offset"))
            {
                if (!iUrl.Contains("sysparm_offset"))
                {
                    if (!iUrl.EndsWith("&"))
                    {
                        iUrl += "&";
                    }
                    iUrl = iUrl + "sysparm_offset=" + pageSize;
                }
            }
            else
            {
                var currentOffset = Ha.ob(iUrl.Substring(iUrl.LastIndexOf("=") + 1));
                iUrl = iUrl.Substring(0, iUrl.LastIndexOf("=") + 1);
                iUrl += (Ha.ob(pageSize) + currentOffset);
            }
            return iUrl;
        }

        /// <summary>
        /// Returns the next page URL, or null when paging is over. Without sysparm_offset in the
        /// URL, a total below pageSize means a single page and null; otherwise the second page
        /// starts at pageSize. With an offset present, nextOffset becomes the current offset plus
        /// pageSize and is used only while it is below the total. With total 120 and pageSize 50,
        /// offset 50 gives 100, and offset 100 gives 150, which returns null.
        /// </summary>
        public string x()
        {
            int iPageSize = Ha.ob(dcz.vI("pageSize"));
            string url = dcz.vI("url");
            if (!url.Contains("sysparm_offset"))
            {
                // totalCount is "0" until X-Total-Count is seen, so without that header the first
                // page ends paging here.
                if (Ha.ob(totalCount) < iPageSize)
                {
                    return null;
                }
                if (!url.EndsWith("&"))
                {
                    url = url + "&";
                }
                url += "sysparm_offset=" + iPageSize;
            }
            else
            {
                updateNextOffset(url);
                if (nextOffset < Ha.ob(totalCount))
                {
                    url = url.Substring(0, url.LastIndexOf("=") + 1) + nextOffset;
                }
                else
                {
                    url = null;
                }
            }
            return url;
        }
        /// <summary>
        /// Reads the value after the last = as the current offset. An empty value leaves nextOffset
        /// unchanged, and any other value is passed to Ha.ob as it is.
        /// </summary>
        private void updateNextOffset(string iUrl)
        {
            string offs = iUrl.Substring(iUrl.LastIndexOf("=") + 1);
            if (!Ha.om(offs))
            {
                var pageSize = Ha.ob(dcz.vI("pageSize"));
                nextOffset = Ha.ob(offs) + pageSize;
            }
        }

        /// <summary>
        /// After the base step, nextOffset is primed from the request URL, so the Link header
        /// handling and x start from the current offset. A vd raised here is dropped.
        /// </summary>
        public override void JN()
        {
            base.JN();
            try
            {
                if (dcz.vI("url") != null)
                {
                    updateNextOffset(dcz.vI("url"));
                }
            }
            catch(vd) { }
        }
    }

    /// <summary>
    /// Message customizer with one shared instance i. E passes i to HF.f, and q can replace the
    /// text of an HF.F message with an entry from customMessages.
    /// </summary>
    internal class KGU : X
    {
        /// <summary>
        /// Keyed by message template. q uses an entry's value only when Ha.om returns false for it,
        /// and both entries added here have empty values.
        /// </summary>
        private ibz<string, string> customMessages = null;

        protected internal KGU()
        {
            customMessages = new ibz<string, string>();
            customMessages.s("Column {0} is required", "");
            customMessages.s("Operator {0} not supported", "");
        }

        /// <summary>
        /// Returns aValues unchanged unless aMessage equals HF.F and customMessages holds a value
        /// for aValues that Ha.om does not flag. The lookup key is aValues, not aMessage.
        /// </summary>
        public string q(string aMessage, string aValues)
        {
            string str = aValues;
            if (aMessage.Equals(HF.F))
            {
                string customMessage = customMessages.Q(aValues);
                if (!Ha.om(customMessage))
                {
                    str = customMessage;
                }
            }
            return str;
        }

        /// <summary>
        /// Builds a vd through HF.f, using the shared instance i cast to X together with the code,
        /// the message and the values.
        /// </summary>
        public static vd E(string aCode, string aMessage, params object[] aValues)
        {
            return HF.f((X)i, aCode, aMessage, aValues);
        }

        /// <summary>
        /// The static initializer runs before E or any other static member is first used, so i is
        /// set when E reads it.
        /// </summary>
        public static KGU i = new KGU();
    }

    internal class KGp : KFz, OU
    {
        /// <summary>
        /// Sends a POST to the submit-order endpoint of the instance named by the Instance setting.
        /// The URL is assembled in iOT, and a KMa keyset with path /json is created. A KGw built
        /// from the input and that keyset gets the URL through t and the method through o. Success
        /// is set to true only after o returns, so an exception from o leaves it unset.
        /// </summary>
        public void NN(iTG aiTGParam1)
        {
            iOT url = new iOT();
            string instance = aiTGParam1.GH().YW("Instance");
            url.GH("").GH(instance).GH(".service-now.com/api/sn_sc/servicecatalog/cart/submit_order");
            KMJ lILKeyset = new KMa(aiTGParam1, true);
            lILKeyset.a.Add("/json");
            KGw lILConnectionFactory = new KGw(aiTGParam1, lILKeyset);
            lILConnectionFactory.t("", url.ToString());
            lILConnectionFactory.o("post");
            aiTGParam1.aP("Success", "true");
            aiTGParam1.Gc();
        }

        public string ND()
        {
            string result = null;
            return result;
        }
    }

    internal class KGC
    {
        /// <summary>
        /// Trims before parsing, so " 42 " gives 42. An empty or whitespace-only string, an
        /// out-of-range value such as 3000000000, or text with other characters all end in the
        /// rsb:StrFormat vd, whose message shows the untrimmed input. Only null yields 0.
        /// </summary>
        public static int s(string aStringData)
        {
            int result;
            if (aStringData == (string)null)
            {
                result = 0;
            }
            else
            {
                try
                {
                    result = int.Parse(aStringData.Trim());
                }
                catch (Exception e)
                {
                    throw new vd("rsb:StrFormat", "Error parsing integer value [" + aStringData + "]");
                }
            }
            return result;
        }
        /// <summary>
        /// Same rules as s over the long range, so 3000000000 parses here but 10000000000000000000
        /// raises the vd.
        /// </summary>
        public static long j(string aStringData)
        {
            long result;
            if (aStringData == (string)null)
            {
                result = 0L;
            }
            else
            {
                try
                {
                    result = long.Parse(aStringData.Trim());
                }
                catch (Exception e1)
                {
                    throw new vd("rsb:StrFormat", "Error parsing long value [" + aStringData + "]");
                }
            }
            return result;
        }

        /// <summary>
        /// After trimming, accepts 1, yes and true as true and 0, no and false as false. The words
        /// are compared case-insensitively, so " TRUE " is true. Any other text, including an empty
        /// string or 2, raises the vd, and only null quietly yields false.
        /// </summary>
        public static bool d(string aStringData)
        {
            bool result;
            if (aStringData == (string)null)
            {
                result = false;
            }
            else
            {
                aStringData = aStringData.Trim();
                if (aStringData.Equals("1") || aStringData.ToLower().Equals("yes") || aStringData.ToLower().Equals("true"))
                {
                    result = true;
                }
                else
                {
                    if (!(aStringData.Equals("0") || aStringData.ToLower().Equals("no") || aStringData.ToLower().Equals("false")))
                    {
                        throw new vd("rsb:StrFormat", "Error parsing boolean value [" + aStringData + "]");
                    }
                    result = false;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Adds plain get and set methods over the key size, block size, feedback size, IV and key of
    /// SymmetricAlgorithm. It also overrides Mode so that CTS, the value after it, and CBC through
    /// CFB are written straight to ModeValue.
    /// </summary>
    abstract internal class KGz : System.Security.Cryptography.SymmetricAlgorithm
    {
        public virtual int n()
        {
            int value = KeySize;
            return value;
        }

        public virtual void x(int value)
        {
            KeySize = value;
        }

        public virtual int i()
        {
            int num = base.BlockSize;
            return num;
        }

        public virtual void Q(int value)
        {
            BlockSize = value;
        }

        public virtual int d()
        {
            int num = base.FeedbackSize;
            return num;
        }

        public virtual void U(int value)
        {
            base.FeedbackSize = value;
        }

        public virtual byte[] Je()
        {
            byte[] array = base.IV;
            return array;
        }

        /// <summary>
        /// The IV and key setters store a clone, so later changes to the caller's array do not
        /// reach this instance.
        /// </summary>
        public virtual void rD(byte[] value)
        {
            base.IV = (byte[])value.Clone();
        }

        public virtual byte[] h()
        {
            byte[] array = base.Key;
            return array;
        }

        public virtual void rO(byte[] value)
        {
            base.Key = (byte[])value.Clone();
        }

        public override System.Security.Cryptography.CipherMode Mode
        {
            get
            {
                System.Security.Cryptography.CipherMode num = base.Mode;
                return num;
            }
            set
            {
                // For CTS, the value after CTS that Kdb uses as counter mode, and CBC through CFB,
                // the base setter is skipped; any other value goes to the base setter first.
                // ModeValue is then assigned in every case, and KdX passes that field on to each
                // new transform.
                if (!(value == System.Security.Cryptography.CipherMode.CTS || value == System.Security.Cryptography.CipherMode.CTS + 1 || (value >= System.Security.Cryptography.CipherMode.CBC && value <= System.Security.Cryptography.CipherMode.CFB)))
                {
                    base.Mode = value;
                }
                ModeValue = value;
            }
        }
    }

    /// <summary>
    /// Defaults to a 256-bit key, 128-bit block and feedback sizes, CBC mode and no padding. Legal
    /// key sizes are 128, 192 and 256 bits, and 128 is the only legal block size.
    /// </summary>
    internal class KdX : KGz
    {
        public KdX()
        {
            // KeySizes
            LegalKeySizesValue = new System.Security.Cryptography.KeySizes[1];
            LegalKeySizesValue[0] = new System.Security.Cryptography.KeySizes(128, 256, 64);

            // BlockSizes
            LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[1];
            LegalBlockSizesValue[0] = new System.Security.Cryptography.KeySizes(128, 128, 0);

            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = System.Security.Cryptography.CipherMode.CBC;
            PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }

        /// <summary>
        /// The key is KeySizeValue / 8 bytes long (256 / 8 = 32), taken from KdC.JG and stored as a
        /// clone through rO.
        /// </summary>
        public override void GenerateKey()
        {
            rO(KdC.JG(KeySizeValue / 8));
        }

        /// <summary>
        /// The IV is 128 / 8 = 16 bytes from KdC.JG, stored as a clone through rD.
        /// </summary>
        public override void GenerateIV()
        {
            /* AES has a fixed block size regardless of the key size */
            rD(KdC.JG(BlockSizeValue / 8));
        }

        /// <summary>
        /// Decryption is delegated to Kdv with the current ModeValue, PaddingValue and
        /// FeedbackSizeValue. The key and IV come from the arguments, not from the Key and IV
        /// properties.
        /// </summary>
        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            System.Security.Cryptography.ICryptoTransform transform = new Kdv(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
            return transform;
        }

        /// <summary>
        /// Builds a KdK from the given key and IV. With the default FeedbackSizeValue of 128, OFB
        /// and CFB use full-block feedback, and only a feedback size of 8 selects the byte-wise
        /// variants.
        /// </summary>
        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            System.Security.Cryptography.ICryptoTransform transform = new KdK(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
            return transform;
        }
    }

    /// <summary>
    /// Holds the state and mode dispatch shared by the transforms. TransformBlock validates bounds
    /// and trims to whole blocks, Fa picks the mode routine, and Fc buffers input for CTS;
    /// subclasses supply the per-mode routines and TransformFinalBlock.
    /// </summary>
    abstract internal class Kdb : System.Security.Cryptography.ICryptoTransform, IDisposable
    {
        abstract public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputLength);
        abstract protected void I(
            byte[] input,
            int inputOffset,
            int inputCount,
            byte[] output,
            int outputOffset);

        abstract protected void Z(
            byte[] input,
            int inputOffset,
            int inputCount,
            byte[] output,
            int outputOffset);

        abstract protected void Fq(
            byte[] input, int inputOffset, int inputCount,
            byte[] output, int outputOffset);

        abstract protected void FF(
            byte[] input,
            int inputOffset,
            int inputCount,
            byte[] output,
            int outputOffset);

        abstract protected void FX(
            byte[] input,
            int inputOffset,
            int inputCount,
            byte[] output,
            int outputOffset);

        abstract protected void FH(
            byte[] input, int inputOffset, int inputCount,
            byte[] output, int outputOffset);

        abstract protected void FL(
            byte[] input,
            int inputOffset,
            int inputCount,
            byte[] output,
            int outputOffset);

        abstract protected byte[] LX(byte[] input, int inputOffset, int inputCount);

        abstract protected void FN(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);

        protected bool P = false; // true if the transform can be reused
        protected bool dgj = false; // true if the transform can handle multiple blocks at once
        protected int S;           // block size of the transform
        protected int dgk; // block size of ciphertext blocks returned by the transform
        protected int r;          // feedback size in bits, 8 selects the CFB8 and OFB8 variants
        protected byte[] dgl;       // buffer used for holding tmp result
        protected byte[] b;          // buffer used for storing IV in CBC mode, for feedback in CFB and OFB modes and for the counter in counter mode
        protected System.Security.Cryptography.CipherMode dgm;    // block cipher mode
        protected System.Security.Cryptography.PaddingMode dgn;   // padding mode
        protected bool dgo = false;    // RawProcessMode
        protected byte[] A;          // (CTS mode only) buffer used for storing chunks of input blocks whose sizes don't match multiple InputBlockSize
        protected int dgp;    // (CTS mode only) number of bytes in cts buffer
        protected int dgq;    // number of keystream bytes consumed (counter mode only)
        private bool disposed = false;

        /// <summary>
        /// aBlockSize becomes S, aFeedbackSizeBits the reported output block size, and feedbackSize
        /// the value r compared with 8. The IV is cloned so the chaining state in b can change
        /// without touching the caller's array. dgl holds one block and A two blocks, which is the
        /// most Fc ever keeps.
        /// </summary>
        protected Kdb(byte[] iv, int aBlockSize, int aFeedbackSizeBits,
            System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int feedbackSize)
        {
            S = aBlockSize;
            dgk = aFeedbackSizeBits;
            r = feedbackSize;
            dgm = mode;
            dgn = padding;
            this.b = (iv != null ? (byte[])iv.Clone() : null);
            dgl = new byte[S];
            A = new byte[S * 2];
            dgp = 0;
            dgq = 0;
        }

        public virtual bool U()
        {
            return P;
        }

        public virtual bool g()
        {
            return dgj;
        }

        public virtual int t()
        {
            return S;
        }

        public virtual int h()
        {
            return dgk;
        }

        public virtual bool CanReuseTransform
        {
            get { return U(); }
        }

        public virtual bool CanTransformMultipleBlocks
        {
            get { return g(); }
        }

        public virtual int InputBlockSize
        {
            get { return t(); }
        }

        public virtual int OutputBlockSize
        {
            get { return h(); }
        }

        /// <summary>
        /// Only records disposal: nothing is released, and repeat calls return at once.
        /// </summary>
        virtual protected void V(bool disposing)
        {
            if (this.disposed)
                return;
            this.disposed = true;
        }

        ~Kdb()
        {
            V(false);
        }

        public void Dispose()
        {
            V(true);
        }

        /// <summary>
        /// Rejects ranges past the end of either array, then in raw mode transforms all inputCount
        /// bytes in one JP pass. Otherwise the count is cut to whole blocks before dispatch, except
        /// in CFB, OFB and counter mode without padding. For example, 37 bytes with S = 16 become
        /// 32, and the other 5 are neither written nor buffered, so they must go to
        /// TransformFinalBlock.
        /// </summary>
        public int TransformBlock(
            byte[] inputBuffer,
            int inputOffset,
            int inputCount,
            byte[] outputBuffer,
            int outputOffset)
        {
            int count;

            // input parameters checking
            if (inputOffset + inputCount > inputBuffer.Length)
                throw new System.Exception("Input offset and length combination goes beyond bounds of array.");
            if (outputOffset + inputCount > outputBuffer.Length)
                throw new System.Exception("Output offset and length combination goes beyond bounds of array.");

            if (dgo)
            {
                FL(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                count = inputCount;
                return count;
            }

            if (!((dgm == System.Security.Cryptography.CipherMode.CFB) || (dgm == System.Security.Cryptography.CipherMode.OFB) || (dgm == System.Security.Cryptography.CipherMode.CTS + 1 && dgn == System.Security.Cryptography.PaddingMode.None)))
            {
                // We are only handling full blocks here. Any residual bytes in the
                // last block must be handled specially by the transform.
                inputCount = inputCount / S * S;
            }
            count = this.Fa(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

            return count;
        }
        /// <summary>
        /// Dispatches on dgm; OFB and CFB use the byte-wise routines only when r is exactly 8. The
        /// returned count is inputCount for every mode but CTS. For CTS it is the number of bytes
        /// Fc actually wrote, which is 0 while input is only being buffered.
        /// </summary>
        public int Fa(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            int count;
            // Now, ready to transform inputBuffer -> outputBuffer
            if (dgm == System.Security.Cryptography.CipherMode.ECB)
            {
                I(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            }
            else if (dgm == System.Security.Cryptography.CipherMode.CBC)
            {
                Z(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            }
            else if (dgm == System.Security.Cryptography.CipherMode.OFB)
            {
                if (r == 8)
                {
                    this.FF(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                }
                else
                {
                    Fq(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                }
            }
            else if (dgm == System.Security.Cryptography.CipherMode.CFB)
            {
                if (r == 8)
                {
                    this.FH(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                }
                else
                {
                    this.FX(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                }
            }
            else if (dgm == System.Security.Cryptography.CipherMode.CTS)
            {
                count = Fc(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                return count;
            }
            else if (dgm == System.Security.Cryptography.CipherMode.CTS + 1)
            {
                this.FN(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            }
            count = inputCount;  // Number of bytes actually written

            return count;
        }

        /// <summary>
        /// Holds back the final two blocks, which ciphertext stealing needs at the end.
        /// numWholeBlocks grows by S while more than 2S bytes would remain, and only those bytes of
        /// the joined buffer are CBC-processed. The remainder, between S+1 and 2S bytes, goes back
        /// into A. With S = 16 and nothing buffered, 40 bytes in write 16 and keep 24, while 20
        /// bytes in are appended and 0 is returned.
        /// </summary>
        protected int Fc(byte[] inputBuffer, int inputOffset, int inputCount,
                              byte[] outputBuffer, int outputOffset)
        {
            int numWholeBlocks = 0;
            while (dgp + inputCount - (numWholeBlocks) > 2 * S)
                numWholeBlocks += S;

            if (numWholeBlocks > 0)
            {
                byte[] tmp;
                tmp = new byte[dgp + inputCount];
                System.Array.Copy(A, 0, tmp, 0, dgp);
                System.Array.Copy(inputBuffer, inputOffset, tmp, dgp, inputCount);
                Z(tmp, 0, numWholeBlocks, outputBuffer, outputOffset);
                // copy last two blocks to cts (which does not have to be full)
                dgp = tmp.Length - numWholeBlocks;
                System.Array.Copy(tmp, numWholeBlocks, A, 0, dgp);
            }
            else
            {
                System.Array.Copy(inputBuffer, inputOffset, A, dgp, inputCount);
                dgp += inputCount;
            }
            return numWholeBlocks;
        }

        /// <summary>
        /// Increments the array as one big-endian number. The last byte is raised, and the carry
        /// moves left only while a byte wraps to 0, so {0x00, 0xFF} becomes {0x01, 0x00} and an
        /// all-0xFF array becomes all zeros.
        /// </summary>
        protected void x(byte[] a)
        {
            for (int i = a.Length - 1; i >= 0; i--)
            {
                a[i] = (byte)((a[i] + 1) & 0xff);
                if (a[i] != 0)
                    break;
            }
        }
    }

    /// <summary>
    /// Implements every mode on top of JP, which transforms the bytes held in dgl in place. Z, Fq,
    /// FF, FH and FX load the chaining value from b into dgl and write the final state back to b,
    /// so consecutive calls continue one stream.
    /// </summary>
    abstract internal class Kdi : Kdb
    {
        abstract protected void JP();
        protected Kdi(byte[] iv, int aBlockSize, int anFeedbackSizeBits,
            System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int feedbackSize)
            : base(iv, aBlockSize, anFeedbackSizeBits, mode, padding, feedbackSize) { }

        /// <summary>
        /// ECB: each S-byte block is copied into dgl, transformed and copied out, with no state
        /// carried between blocks. inputCount must be a multiple of S, which the trimming in
        /// TransformBlock and the padding path provide.
        /// </summary>
        protected override void I(
            byte[] input,
            int inputOffset,
            int inputCount,
            byte[] output,
            int outputOffset)
        {
            while (inputCount > 0)
            {
                System.Array.Copy(input, inputOffset, dgl, 0, S);
                inputOffset += S;
                this.JP();
                System.Array.Copy(dgl, 0, output, outputOffset, S);
                outputOffset += S;
                inputCount -= S;
            }
        }

        /// <summary>
        /// CBC in the XOR-then-transform direction: dgl starts as the saved chaining value, and
        /// each input block is XORed into it before JP. The result is both the output and the next
        /// chaining value, and the last one is written back to b so the next call continues the
        /// chain.
        /// </summary>
        protected override void Z(
            byte[] input,
            int inputOffset,
            int inputCount,
            byte[] output,
            int outputOffset)
        {
            System.Array.Copy(this.b, 0, dgl, 0, S);

            while (inputCount > 0)
            {
                for (int i = 0; i < S; i++)
                {
                    dgl[i] ^= input[inputOffset++];
                }
                this.JP();
                System.Array.Copy(dgl, 0, output, outputOffset, S);
                outputOffset += S;
                inputCount -= S;
            }
            System.Array.Copy(dgl, 0, this.b, 0, S);
        }

        /// <summary>
        /// OFB with full-block feedback: JP is applied to dgl again for every block. Because the
        /// output is written elsewhere, dgl stays the keystream and becomes the next feedback. A
        /// short last block uses only its first j bytes, so 20 bytes with S = 16 use 16 and then 4
        /// keystream bytes.
        /// </summary>
        protected override void Fq(
            byte[] input, int inputOffset, int inputCount,
            byte[] output, int outputOffset)
        {
            System.Array.Copy(this.b, 0, dgl, 0, S);
            while (inputCount > 0)
            {
                this.JP();
                int j = System.Math.Min(inputCount, S);
                for (int i = 0; i < j; i++)
                {
                    output[outputOffset++] = (byte)(dgl[i] ^ input[inputOffset++]);
                    inputCount -= 1;
                }
            }
            System.Array.Copy(dgl, 0, this.b, 0, S);
        }

        /// <summary>
        /// OFB with 8-bit feedback: one JP per byte, of which only the first keystream byte is
        /// used. The register then shifts left by one byte taken from the saved copy tmp, and the
        /// keystream byte enters at the end. dgl[S - 1] is set before the copy because the copy
        /// overwrites dgl[0].
        /// </summary>
        protected override void FF(
            byte[] input,
            int inputOffset,
            int inputCount,
            byte[] output,
            int outputOffset)
        {
            System.Array.Copy(this.b, 0, dgl, 0, S);
            byte[] tmp = new byte[S];
            while (inputCount > 0)
            {
                System.Array.Copy(dgl, 0, tmp, 0, S);
                this.JP();
                output[outputOffset++] = (byte)(dgl[0] ^ input[inputOffset++]);
                inputCount -= 1;
                dgl[S - 1] = dgl[0];
                System.Array.Copy(tmp, 1, dgl, 0, S - 1);
            }
            System.Array.Copy(dgl, 0, this.b, 0, S);
        }

        /// <summary>
        /// CFB with 8-bit feedback: the same shift as FF, except that the byte fed back is the
        /// output byte c rather than the keystream byte.
        /// </summary>
        protected override void FH(
            byte[] input, int inputOffset, int inputCount,
            byte[] output, int outputOffset)
        {
            System.Array.Copy(this.b, 0, dgl, 0, S);
            byte[] tmp = new byte[S];
            while (inputCount > 0)
            {
                System.Array.Copy(dgl, 0, tmp, 0, S);
                this.JP();
                byte c = (byte)(dgl[0] ^ input[inputOffset++]);
                dgl[S - 1] = c;
                output[outputOffset++] = c;
                inputCount -= 1;
                System.Array.Copy(tmp, 1, dgl, 0, S - 1);
            }
            System.Array.Copy(dgl, 0, this.b, 0, S);
        }

        /// <summary>
        /// CFB with full-block feedback: output bytes are written back into dgl, so the produced
        /// block is the next JP input. A short last block leaves the unused tail of the keystream
        /// in dgl and therefore in b.
        /// </summary>
        protected override void FX(
            byte[] input,
            int inputOffset,
            int inputCount,
            byte[] output,
            int outputOffset)
        {
            System.Array.Copy(this.b, 0, dgl, 0, S);
            while (inputCount > 0)
            {
                this.JP();
                int j = System.Math.Min(inputCount, S);
                for (int i = 0; i < j; i++)
                {
                    byte c = (byte)(dgl[i] ^ input[inputOffset++]);
                    dgl[i] = c;
                    output[outputOffset++] = c;
                    inputCount -= 1;
                }
            }
            System.Array.Copy(dgl, 0, this.b, 0, S);
        }

        /// <summary>
        /// Raw mode runs JP once over exactly inputCount bytes, replacing dgl with an array of that
        /// length whenever the lengths differ.
        /// </summary>
        protected override void FL(
            byte[] input,
            int inputOffset,
            int inputCount,
            byte[] output,
            int outputOffset)
        {
            if (dgl == null || dgl.Length != inputCount)
                dgl = new byte[inputCount];
            Array.Copy(input, inputOffset, dgl, 0, inputCount);
            JP();
            Array.Copy(dgl, 0, output, outputOffset, inputCount);
        }

        /// <summary>
        /// Finishes CTS. Fc writes all but the buffered tail, and more than one block must then
        /// remain in A. The first buffered block becomes lastBlock; the zero-filled second becomes
        /// secondLastBlock, chained on it. They are emitted swapped, with lastBlock cut to dgp - S
        /// bytes, so no bytes are added. With S = 16 and 40 bytes: 16 from Fc, then 16 of
        /// secondLastBlock, then 8 of lastBlock.
        /// </summary>
        protected override byte[] LX(byte[] input, int inputOffset, int inputCount)
        {
            byte[] rgbOut = new byte[inputCount + dgp]; // because we have some buffered text
            int finalInputCount = Fc(input, inputOffset, inputCount, rgbOut, 0);

            if (dgp <= S)
            {
                throw new Exception(
                    "CTS require the plaintext to be longer than one block.");
            }

            byte[] lastBlock = new byte[S];
            Z(A, 0, S, lastBlock, 0);

            for (int i = dgp; i < A.Length; i++)
                A[i] = 0;

            byte[] secondLastBlock = new byte[S];
            Z(A, S, S, secondLastBlock, 0);

            byte[] returnBuffer = new byte[finalInputCount + dgp];
            System.Array.Copy(rgbOut, 0, returnBuffer, 0, finalInputCount);
            System.Array.Copy(secondLastBlock, 0, returnBuffer, finalInputCount, secondLastBlock.Length);
            System.Array.Copy(lastBlock, 0, returnBuffer,
                finalInputCount + secondLastBlock.Length, dgp - S);
            return returnBuffer;
        }

        /// <summary>
        /// Counter mode: a fresh keystream block is made from the counter in b whenever dgq is 0,
        /// and dgq marks how much of that block has been used. Using up a block increments the
        /// counter and resets dgq. A shorter remainder uses part of the block and leaves dgq there,
        /// so the next call continues in the same keystream block. With S = 16, dgq = 0 and 20
        /// bytes, 16 bytes use one block and 4 use the next, leaving dgq = 4.
        /// </summary>
        protected override void FN(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
        {
            while (inputCount > 0)
            {
                // need to regenerate the feedback byte array
                if (dgq == 0)
                {
                    System.Array.Copy(this.b, 0, dgl, 0, S);
                    JP();
                }
                int start = dgq;
                int tempBytes = S - dgq;  // number of bytes possible to process using dgl
                // If fewer bytes left in input than we need for the feedback,
                // use all remaining input bytes and decrement inputCount to exit.
                if (tempBytes > inputCount)
                {
                    tempBytes = inputCount;
                    dgq += tempBytes;
                }
                else
                {
                    // Otherwise use number of bytes left to generate a complete feedback.
                    x(this.b);
                    dgq = 0;
                }
                int end = start + tempBytes;

                for (int i = start; i < end; i++)
                {
                    output[outputOffset++] = (byte)(dgl[i] ^ input[inputOffset++]);
                }
                inputCount -= tempBytes;
            }
        }

        public virtual void LH(byte[] iv, byte[] ek, int Nk)
        {
        }

        /// <summary>
        /// Raw mode and CTS return early through FL and LX. Otherwise a partial last block is an
        /// error only when padding is None and the mode is not OFB, CFB or counter, and OFB input
        /// is never padded. The padded or original bytes then run through Fa into a new array of
        /// the final length.
        /// </summary>
        public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputLength)
        {
            if (inputOffset + inputLength > inputBuffer.Length)
                throw new System.Exception("Offset and length combination goes beyond bounds of array.");

            if (dgo)
            {
                byte[] temp = new byte[inputLength];
                FL(
                inputBuffer, inputOffset, inputLength,
                temp, 0);
                return temp;
            }

            if (dgm == System.Security.Cryptography.CipherMode.CTS)
            {
                return LX(inputBuffer, inputOffset, inputLength);
            }

            int lastBlockLength = inputLength % S;
            if (dgm != System.Security.Cryptography.CipherMode.OFB)
            {
                if ((lastBlockLength > 0) && (dgn == System.Security.Cryptography.PaddingMode.None) &&
                    (dgm != System.Security.Cryptography.CipherMode.CFB) &&
                    (dgm != System.Security.Cryptography.CipherMode.CTS + 1))
                {
                    throw new System.Exception("Length is not a multiple of InputBlockSize and Padding is set to None.");
                }
                else if (dgn != System.Security.Cryptography.PaddingMode.None)
                {
                    // Handle padding
                    int paddingSize = S - lastBlockLength;
                    // paddingSize is always between 1 and S, so block-aligned input gains a whole
                    // block of padding. With S = 16 under PKCS7, 20 bytes get 12 bytes of 0x0C,
                    // and 16 bytes get 16 bytes of 0x10.
                    if (paddingSize > 0)
                    {
                        // grow the buffer and fill in the pad value
                        byte[] paddedInput = new byte[inputLength + paddingSize];
                        System.Array.Copy(inputBuffer, inputOffset, paddedInput, 0, inputLength);

                        byte padvalue = 0;
                        // PKCS7, ANSIX923 and ISO10126 all end with a byte equal to paddingSize,
                        // while Zeros and any other padding mode use 0.
                        switch (dgn)
                        {
                            case System.Security.Cryptography.PaddingMode.PKCS7:
                            case System.Security.Cryptography.PaddingMode.ANSIX923:
                            case System.Security.Cryptography.PaddingMode.ISO10126:
                                padvalue = (byte)(paddingSize);
                                break;
                            case System.Security.Cryptography.PaddingMode.Zeros:
                                padvalue = 0x0;
                                break;
                            default:
                                break;
                        }
                        byte[] isoPadding = null;
                        if (dgn == System.Security.Cryptography.PaddingMode.ISO10126)
                        {
                            // generate the necessary amount of random data
                            isoPadding = KdC.JG(S);
                        }

                        for (int i = inputLength; i < inputLength + paddingSize; i++)
                        {
                            byte padByte = padvalue;

                            // Every pad byte except the last is overridden for ANSIX923 (set to 0)
                            // and ISO10126 (taken from isoPadding at i % S), so only PKCS7 repeats
                            // the count in every byte.
                            if (i < (inputLength + paddingSize - 1))
                            {
                                if (dgn == System.Security.Cryptography.PaddingMode.ANSIX923)
                                    padByte = 0x0;
                                else if (dgn == System.Security.Cryptography.PaddingMode.ISO10126)
                                    padByte = isoPadding[i % S];
                            }

                            paddedInput[i] = padByte;
                        }

                        // The rest of the method works on the padded copy from offset 0, so the
                        // caller's buffer is left unchanged.
                        inputBuffer = paddedInput;
                        inputOffset = 0;
                        inputLength = inputLength + paddingSize;
                    }
                }
            }

            byte[] outputBuffer = new byte[inputLength];
            this.Fa(inputBuffer, inputOffset, inputLength, outputBuffer, 0);

            return outputBuffer;
        }
    }

    /// <summary>
    /// Transform with a 16-byte block that CreateEncryptor returns. The constructor passes the key
    /// and roundKeys to KdH.i and keeps its return value as rounds, and JP hands dgl, roundKeys and
    /// rounds to KdH.b. It reports itself as reusable and able to take several blocks per call.
    /// </summary>
    internal sealed class KdK : Kdi
    {
        private uint[] roundKeys = new uint[64];
        private int rounds = 10;

        internal KdK(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding,
            int feedbackSize)
            : base(iv, 16, 16, mode, padding, feedbackSize)
        {
            rounds = KdH.i(key, this.roundKeys, new uint[64]);

            this.P = true;
            this.dgj = true;
        }

        protected override void JP()
        {
            KdH.b(dgl, this.roundKeys, this.rounds);
        }
    }
}
