/*
 * Holds one trading partner's settings and answers queries about them. The settings come from XML
 * profile files under a data directory, or from an aggregate string passed in. Loading goes
 * through LoadPartner or LoadAggregate into the private loader, which walks the children of the
 * MyInfo or PartnerInfo root and stores each name/value pair in the settings table; DataDir is the
 * exception and is routed to SetDataDirectory. The getters then read that table as plain strings,
 * as flags parsed by IsTrue, or as certificate descriptions built by CreateKeyMaterial. Partner
 * folder paths join the data directory with the partner name as encoded by ToSafeDirectoryName,
 * and errors surface as EdiException with numeric codes.
 */
using System;
using System.Collections;

namespace Archiving
{
    /// <summary>
    /// Instances are reused across loads: each load assigns a new settings table, and Reset returns
    /// the profile fields to their initial values while keeping the listener.
    /// </summary>
    internal sealed class TradingPartnerProfile : AuthenticatorBase, IPartnerProfile
    {
        /// <summary>
        /// Empty means unset. LoadProfileByName refuses to run until this holds a value, and
        /// SetDataDirectory stores a non-empty value only after FileHelper.NP() holds for it.
        /// </summary>
        private string dataDirectory = "";

        /// <summary>
        /// Holds "self" for the own profile, or the requested name or the Organization value for a
        /// partner. Empty or "self" makes the directory getters return null.
        /// </summary>
        private string partnerName = "";

        private bool enabled = true;

        /// <summary>
        /// Key/value pairs from the last loaded profile. Loaders assign a new table rather than
        /// clearing this one, while Reset clears it in place.
        /// </summary>
        private Hashtable settings = new Hashtable();

        private FeedParser parser = null;

        /// <summary>
        /// Null when the constructor's owner does not implement IProfileListener; each use checks
        /// for null first.
        /// </summary>
        private IProfileListener listener = null;

        private int counter = 0;

        /// <summary>
        /// The parser is created before Reset runs because Reset calls into it.
        /// </summary>
        public TradingPartnerProfile(object owner, object context) : base(context)
        {
            if (owner is IProfileListener)
            {
                listener = (IProfileListener)owner;
            }
            parser = new FeedParser(this, context);
            Reset();
        }

        /// <summary>
        /// Maps a partner name to the folder name used under the data directory. The name's bytes
        /// go through the codec after f(3) and of(2), and the codec's text output is then rewritten
        /// one character at a time.
        /// </summary>
        public static string ToSafeDirectoryName(string name)
        {
            Base64Codec codec = new Base64Codec(null, new object());
            codec.j(ByteConverter.sQ(name));
            codec.f(3);
            codec.of(2);
            string encoded = ByteConverter.sI(codec.q());
            EscapingBuilder builder = new EscapingBuilder();
            for (int i = 0; i < encoded.Length; i++)
            {
                char c = encoded[i];
                if (c == '*')
                {
                    // An asterisk is written as the three characters %2a.
                    builder.dCh("%2a");
                }
                else if (i < encoded.Length - 3 && c == '%' && encoded[i + 1] == '2' && encoded[i + 2] == '0')
                {
                    // A %20 becomes a space only when at least one character follows it (i + 3 <
                    // Length). In "a%20b" i is 1 and 1 < 2, giving "a b"; in "ab%20" i is 2, the
                    // test fails and %20 is copied as is.
                    builder.dCh(' ');
                    // Together with the loop's own increment, this moves past all three characters
                    // of the %20.
                    i += 2;
                }
                else if (i == encoded.Length - 1 && c == '.')
                {
                    // Only a dot in the final position is written as %2E; dots elsewhere are kept.
                    builder.dCh("%2E");
                }
                else
                {
                    builder.dCh(c);
                }
            }
            string result = builder.K();
            return result;
        }

        /// <summary>
        /// Builds a KeyMaterial from raw profile values, or returns null when there is no
        /// certificate. Without an explicit storeType the store kind is inferred. With a password
        /// it is 2 or 3; without one it is 8 or 9. The first of each pair is chosen when
        /// FileHelper.G() holds for the resolved path.
        /// </summary>
        private KeyMaterial CreateKeyMaterial(string storeType, string certificate, string password, string subject)
        {
            if (certificate == null)
            {
                return null;
            }
            int storeKind = 0;
            if (storeType == null)
            {
                FileHelper file = new FileHelper(certificate);
                // When G() and Wc() both fail for the value as given, the value is retried under
                // the data directory joined by WM(). If G() holds there, certificate is replaced
                // by that file's Ne() result.
                if (!file.G() && !file.Wc())
                {
                    file = new FileHelper(dataDirectory + FileHelper.WM() + certificate);
                    if (file.G())
                    {
                        certificate = file.Ne();
                    }
                }
                if (password != null)
                {
                    if (file.G())
                    {
                        storeKind = 2;
                    }
                    else
                    {
                        storeKind = 3;
                    }
                }
                else if (file.G())
                {
                    storeKind = 8;
                }
                else
                {
                    storeKind = 9;
                }
            }
            else
            {
                // An explicit store type must be numeric, otherwise int.Parse throws
                // FormatException, which propagates out of the certificate getter.
                storeKind = int.Parse(storeType);
            }
            if (subject == null)
            {
                subject = "*";
            }
            return new KeyMaterial(storeKind, certificate, password, subject);
        }

        /// <summary>
        /// True only for a non-null value that passes ByteConverter.av against "true"; null and any
        /// other text give false.
        /// </summary>
        private bool IsTrue(string value)
        {
            if (value == null || !ByteConverter.av(value, "true"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses a profile from a file path (fromFile) or from XML text, and adds the root's
        /// children to settings. With rootName null the root is detected: MyInfo sets partnerName
        /// to "self", PartnerInfo takes it from Organization, and anything else raises 607. This
        /// method only adds entries, so callers assign a fresh table first.
        /// </summary>
        private void LoadProfile(string source, string rootName, bool fromFile)
        {
            // Puts the parser in the same state Reset leaves it in before each parse.
            parser.dii();
            parser.Ys(true);
            int count = 0;
            if (fromFile)
            {
                parser.TM(source);
            }
            else
            {
                parser.dRR(source);
            }
            if (rootName == null)
            {
                parser.YX("/[1]");
                string root = parser.bs();
                if (root.Equals("MyInfo"))
                {
                    rootName = "MyInfo";
                    partnerName = "self";
                }
                else if (root.Equals("PartnerInfo"))
                {
                    rootName = "PartnerInfo";
                    parser.YX("/PartnerInfo/Organization");
                    partnerName = parser.bU();
                }
                else
                {
                    string message = "Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";
                    throw new EdiException(607, message);
                }
            }
            parser.YX("/" + rootName);
            ObjectList nodes = parser.bp();
            count = nodes.Count;
            for (int i = 0; i < count; i++)
            {
                FeedNode node = (FeedNode)nodes[i];
                string key = node.U();
                string value = node.vs();
                if (key.Equals("DataDir"))
                {
                    // DataDir is not stored as a setting. Its SetDataDirectory call can throw 601
                    // and stop the loop partway, leaving the entries read so far in settings.
                    SetDataDirectory(value);
                }
                else
                {
                    CollectionUtil.D(settings, key, value);
                }
            }
        }

        /// <summary>
        /// Loads me.cfg from the data directory with MyInfo as root. When G() fails for that file
        /// nothing is loaded and no error is raised. Any exception, an EdiException from the load
        /// included, is rewrapped as 604.
        /// </summary>
        private void LoadSelfProfile()
        {
            try
            {
                FileHelper file = new FileHelper(dataDirectory + FileHelper.ND() + "me.cfg");
                if (file.G())
                {
                    LoadProfile(file.Ne(), "MyInfo", true);
                }
            }
            catch (Exception ex)
            {
                string message = "Cannot load self profile: " + EdiException.j(ex);
                throw new EdiException(604, message);
            }
        }

        /// <summary>
        /// No data directory gives 602, and a null or empty name gives 606. Settings and
        /// partnerName are replaced before loading, so a failed load leaves the new name with
        /// whatever entries were read.
        /// </summary>
        private void LoadProfileByName(string name, bool notify)
        {
            if (dataDirectory == null || dataDirectory.Length == 0)
            {
                throw new EdiException(602, "This operation requires data directory to be set.");
            }
            if (name == null || name.Equals(""))
            {
                throw new EdiException(606, "Partner name not specified.");
            }
            settings = new Hashtable();
            partnerName = name;
            // A name that passes ByteConverter.av against "self" selects the own profile instead
            // of a partner folder.
            if (ByteConverter.av(name, "self"))
            {
                LoadSelfProfile();
            }
            else
            {
                LoadPartnerProfile(name, notify);
            }
        }

        /// <summary>
        /// Reads partner.cfg from the partner's encoded folder. The folder path sits in a
        /// one-element array handed to the listener when notify is set. directory[0] is read again
        /// after that call, so whatever value that element then holds decides which file is opened.
        /// </summary>
        private void LoadPartnerProfile(string name, bool notify)
        {
            try
            {
                string[] directory = new string[1];
                directory[0] = dataDirectory + FileHelper.ND() + ToSafeDirectoryName(name);
                if (notify && listener != null)
                {
                    listener.F(name, directory);
                }
                FileHelper file = new FileHelper(directory[0] + FileHelper.ND() + "partner.cfg");
                if (file.G())
                {
                    LoadProfile(file.Ne(), "PartnerInfo", true);
                }
                else
                {
                    // A missing partner.cfg raises 606 naming both the partner and the expected
                    // encoded folder. The catch below rewraps it, so callers see the "Cannot load
                    // partner profile." prefix.
                    string[] parts = new string[5];
                    parts[0] = "No such partner. [";
                    parts[1] = name;
                    parts[2] = "] Directory expected [";
                    parts[3] = ToSafeDirectoryName(name);
                    parts[4] = "]";
                    string message = string.Concat(parts);
                    throw new EdiException(606, message);
                }
            }
            catch (Exception ex)
            {
                string message = "Cannot load partner profile. " + EdiException.j(ex);
                throw new EdiException(606, message);
            }
        }

        public string GetPartnerName()
        {
            string name = partnerName;
            return name;
        }

        public void SetDataDirectory(string directory)
        {
            // Null or empty clears the directory without checks. A failed NP() check or any
            // exception from FileHelper gives 601 and leaves the previous directory in place.
            if (directory == null || directory.Equals(""))
            {
                dataDirectory = directory;
            }
            else
            {
                try
                {
                    FileHelper file = new FileHelper(directory);
                    if (!file.NP())
                    {
                        throw new EdiException(601, "Cannot access data directory.");
                    }
                    dataDirectory = directory;
                }
                catch (Exception)
                {
                    throw new EdiException(601, "Cannot access data directory.");
                }
            }
        }

        /// <summary>
        /// Returns the Ne() form of data directory, ND() separator, encoded partner name, separator
        /// and "Incoming". It returns null for the own profile, when no partner is loaded, or when
        /// any step throws. The Logs and PendingInfo getters follow the same pattern.
        /// </summary>
        public string GetIncomingDirectory()
        {
            try
            {
                if (!partnerName.Equals("") && !partnerName.Equals("self"))
                {
                    string[] parts = new string[5];
                    parts[0] = dataDirectory;
                    parts[1] = FileHelper.ND();
                    parts[2] = ToSafeDirectoryName(partnerName);
                    parts[3] = FileHelper.ND();
                    parts[4] = "Incoming";
                    FileHelper file = new FileHelper(string.Concat(parts));
                    string path = file.Ne();
                    return path;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public string GetLogDirectory()
        {
            try
            {
                if (!partnerName.Equals("") && !partnerName.Equals("self"))
                {
                    string[] parts = new string[5];
                    parts[0] = dataDirectory;
                    parts[1] = FileHelper.ND();
                    parts[2] = ToSafeDirectoryName(partnerName);
                    parts[3] = FileHelper.ND();
                    parts[4] = "Logs";
                    FileHelper file = new FileHelper(string.Concat(parts));
                    string path = file.Ne();
                    return path;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public string GetPendingInfoDirectory()
        {
            try
            {
                if (!partnerName.Equals("") && !partnerName.Equals("self"))
                {
                    string[] parts = new string[5];
                    parts[0] = dataDirectory;
                    parts[1] = FileHelper.ND();
                    parts[2] = ToSafeDirectoryName(partnerName);
                    parts[3] = FileHelper.ND();
                    parts[4] = "PendingInfo";
                    FileHelper file = new FileHelper(string.Concat(parts));
                    string path = file.Ne();
                    return path;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public string GetEmail()
        {
            string value = (string)CollectionUtil.s(settings, "Email");
            return value;
        }

        public string GetAsyncMdnUrl()
        {
            string value = (string)CollectionUtil.s(settings, "AsyncMDNUrl");
            return value;
        }

        /// <summary>
        /// Reads the same SSLCertPassword key that GetSslCertificate passes to CreateKeyMaterial.
        /// </summary>
        public string GetSslCertPassword()
        {
            string value = (string)CollectionUtil.s(settings, "SSLCertPassword");
            return value;
        }

        public string GetUrl()
        {
            string value = (string)CollectionUtil.s(settings, "Url");
            return value;
        }

        public string GetOrganization()
        {
            string value = (string)CollectionUtil.s(settings, "Organization");
            return value;
        }

        /// <summary>
        /// Returns null without an EncryptionCert entry; store type, subject and password are
        /// optional and resolved by CreateKeyMaterial. The signing and SSL getters use the same
        /// scheme with their own key prefixes.
        /// </summary>
        public KeyMaterial GetEncryptionCertificate()
        {
            string storeType = (string)CollectionUtil.s(settings, "EncryptionCertStoreType");
            string subject = (string)CollectionUtil.s(settings, "EncryptionCertSubject");
            string certificate = (string)CollectionUtil.s(settings, "EncryptionCert");
            if (certificate == null)
            {
                return null;
            }
            string password = (string)CollectionUtil.s(settings, "EncryptionCertPassword");
            return CreateKeyMaterial(storeType, certificate, password, subject);
        }

        public KeyMaterial GetSigningCertificate()
        {
            string storeType = (string)CollectionUtil.s(settings, "SigningCertStoreType");
            string subject = (string)CollectionUtil.s(settings, "SigningCertSubject");
            string certificate = (string)CollectionUtil.s(settings, "SigningCert");
            if (certificate == null)
            {
                return null;
            }
            string password = (string)CollectionUtil.s(settings, "SigningCertPassword");
            return CreateKeyMaterial(storeType, certificate, password, subject);
        }

        public KeyMaterial GetSslCertificate()
        {
            string storeType = (string)CollectionUtil.s(settings, "SSLCertStoreType");
            string subject = (string)CollectionUtil.s(settings, "SSLCertSubject");
            string certificate = (string)CollectionUtil.s(settings, "SSLCert");
            if (certificate == null)
            {
                return null;
            }
            string password = (string)CollectionUtil.s(settings, "SSLCertPassword");
            return CreateKeyMaterial(storeType, certificate, password, subject);
        }

        /// <summary>
        /// The flag getters treat a missing key, or any value failing IsTrue, as false.
        /// </summary>
        public bool ShouldSign()
        {
            bool result = IsTrue((string)CollectionUtil.s(settings, "OptionSign"));
            return result;
        }

        public bool ShouldEncrypt()
        {
            bool result = IsTrue((string)CollectionUtil.s(settings, "OptionEncrypt"));
            return result;
        }

        public bool ShouldCompress()
        {
            bool result = IsTrue((string)CollectionUtil.s(settings, "OptionCompress"));
            return result;
        }

        public bool RequiresSignature()
        {
            bool result = IsTrue((string)CollectionUtil.s(settings, "RequireSign"));
            return result;
        }

        public bool RequestsMdn()
        {
            bool result = IsTrue((string)CollectionUtil.s(settings, "RequestMDN"));
            return result;
        }

        public bool RequiresEncryption()
        {
            bool result = IsTrue((string)CollectionUtil.s(settings, "RequireEncrypt"));
            return result;
        }

        /// <summary>
        /// Unlike the other flags, a missing or empty RequestMDNSigned counts as true, so only a
        /// non-empty value failing IsTrue, such as "false", turns it off.
        /// </summary>
        public bool IsMdnSigned()
        {
            string value = (string)CollectionUtil.s(settings, "RequestMDNSigned");
            if (value == null || value.Equals(""))
            {
                return true;
            }
            return IsTrue((string)CollectionUtil.s(settings, "RequestMDNSigned"));
        }

        /// <summary>
        /// Same default-to-true rule as IsMdnSigned, applied to RequestMDNSynchronous.
        /// </summary>
        public bool IsMdnSynchronous()
        {
            string value = (string)CollectionUtil.s(settings, "RequestMDNSynchronous");
            if (value == null || value.Equals(""))
            {
                return true;
            }
            return IsTrue((string)CollectionUtil.s(settings, "RequestMDNSynchronous"));
        }

        public void LoadPartner(string name)
        {
            LoadProfileByName(name, true);
        }

        /// <summary>
        /// The root is detected from the text's first element. An EdiException from parsing or
        /// validation becomes 607; other exception types pass through unchanged.
        /// </summary>
        public void LoadAggregate(string aggregate)
        {
            try
            {
                settings = new Hashtable();
                LoadProfile(aggregate, null, false);
            }
            catch (EdiException ex)
            {
                throw new EdiException(607, "Invalid aggregate: " + EdiException.j(ex));
            }
        }

        public string GetSetting(string key)
        {
            string value = (string)CollectionUtil.s(settings, key);
            return value;
        }

        /// <summary>
        /// Puts the parser into the state LoadProfile also starts from and clears the profile
        /// fields; the listener is kept.
        /// </summary>
        public void Reset()
        {
            parser.dii();
            parser.Ys(true);
            dataDirectory = "";
            partnerName = "";
            enabled = true;
            settings.Clear();
        }

        public void OnPartnerStarted(string partner)
        {
        }

        public void OnPartnerFinished(string partner)
        {
        }

        public void OnMessageReceived(string partner, string messageId, string fileName, bool success)
        {
        }

        public void OnMessageSent(string messageId)
        {
        }

        /// <summary>
        /// Forwards the code and message through the listener's g when a listener exists; otherwise
        /// the report is dropped.
        /// </summary>
        public override void ReportError(int code, string message)
        {
            if (listener != null)
            {
                listener.g(code, message);
            }
        }

        public void OnAttachmentsReady(string messageId, string[] files)
        {
        }

        public void OnStatusUpdated(string status)
        {
        }

        public void OnAcknowledged(string messageId)
        {
        }

        public void OnRetryScheduled(string messageId)
        {
        }

        public void OnFileWritten(string messageId, string fileName)
        {
        }

        public void OnTransferCompleted(string partner, string messageId, string fileName, bool success)
        {
        }

        public void OnLogEntry(string category, string message)
        {
        }
    }
}
