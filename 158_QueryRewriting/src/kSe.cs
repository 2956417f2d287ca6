/*
 * Defines a config parser and storage clients built on ProviderBaseGeneric over CloudCredentials,
 * ObjectProperties and PartInfo, plus handle classes that differ only in the config interface they
 * implement. Each client keeps three AssertionLists for entries, options and mappings. A client
 * forwards SetFlags, and where overridden WriteRecord, only when its constructor's first argument
 * implements the interface that client checks. The file clients split each path argument with
 * ContentSource.OV into a remote-path part, which goes to Y, and an item part, then call inherited
 * operations. Failures travel as As4Exception with codes 202, 601, 604 and 608, and the Google
 * client adds OAuth handling through w.
 */
namespace QueryRewriting
{
    internal sealed partial class ConfigParser : ProviderBaseGeneric<CloudCredentials, ObjectProperties, PartInfo> 
    {
        /// <summary>
        /// Forwarding through SetFlags and WriteRecord is active only when ab implements
        /// IStorageConfig. Otherwise y stays null and both calls do nothing.
        /// </summary>
        public ConfigParser(object ab, object ad) : base(ab, ad, 0) 
        {
            t = new AssertionList();
            eoh = new AssertionList();
            this.H = new AssertionList();
            y = null;
            if (ab is IStorageConfig) 
            {
                y = (IStorageConfig)ab;
            }
        }

        /// <summary>
        /// Splits ab with ContentSource.OV into a first part, passed to Y, and a second part. An
        /// empty second part calls Ek; otherwise Ni receives it. Only As4Exception becomes false.
        /// OV and Y run before the try, so their failures, and any other exception, propagate.
        /// </summary>
        public bool TryParseConfig(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            this.Y(ad.L());
            bool am;
            try 
            {
                if (ah.q() == 0) 
                {
                    Ek();
                } 
                else 
                {
                    Ni(ah.L());
                }
                am = true;
            } 
            catch (As4Exception) 
            {
                am = false;
            }
            return am;
        }

        /// <summary>
        /// The three factories and three getters pair up: entries live in t, options in eoh and
        /// mappings in H, all created empty in the constructor.
        /// </summary>
        protected internal override CloudCredentials CreateEntry() 
        {
            CloudCredentials ab = new CloudCredentials();
            return ab;
        }

        protected internal override ObjectProperties CreateOption() 
        {
            ObjectProperties ab = new ObjectProperties();
            return ab;
        }

        protected internal override PartInfo CreateMapping() 
        {
            PartInfo ab = new PartInfo();
            return ab;
        }

        protected internal override AssertionList GetEntries() 
        {
            AssertionList ab = t;
            return ab;
        }

        protected internal override AssertionList GetOptions() 
        {
            AssertionList ab = eoh;
            return ab;
        }

        protected internal override AssertionList GetMappings() 
        {
            AssertionList ab = this.H;
            return ab;
        }

        public override void SetFlags(int ab, int ad, bool[] ah) 
        {
            if (y != null) 
            {
                y.UR(ab, ad, ah);
            }
        }

        public override void WriteRecord(int ab, string ad, string ah, long ak, string am, string ao, string aq) 
        {
            if (y != null) 
            {
                y.d(ab, ad, ah, ak, am, ao, aq);
            }
        }
    }

    /// <summary>
    /// Adds nothing but its interfaces. IStorageConfig is the interface ConfigParser checks, so an
    /// instance passed as ConfigParser's first argument receives its SetFlags and WriteRecord
    /// calls.
    /// </summary>
    internal sealed class SessionStorageHandle : Msa<CloudCredentials, ObjectProperties, PartInfo>, IStorageConfig, IStorageMarker, IPathSource, IApiSession, IDriveConfigurable 
    {
        public SessionStorageHandle(TransferClient a) : base(a)
        {
        }
    }

    /// <summary>
    /// Differs from its siblings only in implementing IArchiveConfig.
    /// </summary>
    internal sealed class ArchiveStorageHandle : Msa<CloudCredentials, ObjectProperties, PartInfo>, IArchiveConfig, IStorageMarker, IPathSource, IApiSession, IDriveConfigurable 
    {
        public ArchiveStorageHandle(TransferClient a) : base(a) 
        {
        }
    }

    /// <summary>
    /// Implements IGoogleStorageConfig, the interface GoogleStorageClient tests for before
    /// forwarding SetFlags.
    /// </summary>
    internal sealed class CloudStorageHandle : Msa<CloudCredentials, ObjectProperties, PartInfo>, IGoogleStorageConfig, IStorageMarker, IPathSource, IApiSession, IDriveConfigurable 
    {
        public CloudStorageHandle(TransferClient a) : base(a)
        {
        }
    }

    /// <summary>
    /// Implements IIbmStorageConfig, the interface IbmStorageClient tests for before forwarding
    /// SetFlags and WriteRecord.
    /// </summary>
    internal sealed class BlobStorageHandle : Msa<CloudCredentials, ObjectProperties, PartInfo>, IIbmStorageConfig, IStorageMarker, IPathSource, IApiSession, IDriveConfigurable 
    {
        public BlobStorageHandle(TransferClient a) : base(a) 
        {
        }
    }

    /// <summary>
    /// Implements ILinodeStorageConfig, the interface LinodeStorageClient checks. IFtpStorageConfig
    /// sits on SftpStorageHandle instead.
    /// </summary>
    internal sealed class FtpStorageHandle : Msa<CloudCredentials, ObjectProperties, PartInfo>, ILinodeStorageConfig, IStorageMarker, IPathSource, IApiSession, IDriveConfigurable 
    {
        public FtpStorageHandle(TransferClient a) : base(a) 
        {
        }
    }

    /// <summary>
    /// Implements IFtpStorageConfig rather than ILinodeStorageConfig.
    /// </summary>
    internal sealed class SftpStorageHandle : Msa<CloudCredentials, ObjectProperties, PartInfo>, IFtpStorageConfig, IStorageMarker, IPathSource, IApiSession, IDriveConfigurable 
    {
        public SftpStorageHandle(TransferClient a) : base(a) 
        {
        }
    }

    internal partial class GoogleStorageClient : ProviderBaseGeneric<CloudCredentials, ObjectProperties, PartInfo> 
    {
        /// <summary>
        /// Sets up the OAuth authenticator w with the Google authorization and token endpoints and
        /// the cloud-platform scope. e is set only when ab implements IGoogleStorageConfig. v
        /// starts as a new buffer, and while it holds nothing, Kd fetches the value from w.
        /// </summary>
        public GoogleStorageClient(object ab, object ad) : base(ab, ad, 2) {
            this.Y = new AssertionList();
            exs = new AssertionList();
            r = new AssertionList();
            this.v = new TextBuffer();
            this.e = null;
            this.w = new OAuthAuthenticator(null, ad, this);
            this.w.h("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
            this.w.D().F(1);
            if (ab is IGoogleStorageConfig) 
            {
                this.e = (IGoogleStorageConfig)ab;
            }
        }

        protected internal override CloudCredentials CreateEntry() 
        {
            CloudCredentials ab = new CloudCredentials();
            return ab;
        }

        protected internal override ObjectProperties CreateOption() 
        {
            ObjectProperties ab = new ObjectProperties();
            return ab;
        }

        protected internal override PartInfo CreateMapping() 
        {
            PartInfo ab = new PartInfo();
            return ab;
        }

        /// <summary>
        /// Entries, options and mappings map to the fields Y, exs and r.
        /// </summary>
        protected internal override AssertionList GetEntries() 
        {
            AssertionList ab = this.Y;
            return ab;
        }

        protected internal override AssertionList GetOptions() 
        {
            AssertionList ab = exs;
            return ab;
        }

        protected internal override AssertionList GetMappings() 
        {
            AssertionList ab = r;
            return ab;
        }

        /// <summary>
        /// Keeps its own copy in v before passing the value to the base. ZQ returns that copy, and
        /// Kd checks whether it is empty.
        /// </summary>
        public override void VKm(string ab) 
        {
            this.v.k(ab);
            base.VKm(ab);
        }

        public override string ZQ() 
        {
            string ab = this.v.L();
            return ab;
        }

        public OAuthSettings GetOAuthClient() 
        {
            OAuthSettings ab = this.w.D();
            return ab;
        }

        /// <summary>
        /// After base.HU, calls v.v() on the stored copy. When p is true, it applies the
        /// constructor's OAuth endpoints and the F(1) setting again.
        /// </summary>
        public override void HU()
        {
            base.HU();
            this.v.v();
            if (this.p) 
            {
                this.w.h("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
                this.w.D().F(1);
            }
        }

        /// <summary>
        /// Each branch tests the property name with ab.k(name). ab.q() selects between returning a
        /// current value and passing ab.k() on, and the passing-on paths return the empty string.
        /// </summary>
        protected internal override string ResolveConfigValue(ConfigReader2 ab) 
        {
            string ad = "";
            if (ab.k("AccessKey")) 
            {
                if (ab.q()) 
                {
                    ad = base.B();
                } 
                else 
                {
                    this.i(ab.k());
                }
            } 
            else if (ab.k("SecretKey")) 
            {
                if (ab.q()) 
                {
                    ad = this.fv();
                } 
                else 
                {
                    iG(ab.k());
                }
            } 
            else if (ab.k("CopyPartRange") || ab.k("EnableTransferAcceleration") || ab.k("ProductToken") || ab.k("ResponseCacheControl") || ab.k("ResponseContentDisposition") || ab.k("ResponseContentEncoding") || ab.k("ResponseContentLanguage") || ab.k("ResponseContentType") || ab.k("ResponseExpires") || ab.k("SessionToken") || ab.k("UserToken") || ab.k("UseServerSideEncryption") || ab.k("UseTransferAcceleration")) 
            {
                // The thirteen names listed above are refused here with code 202, before the
                // authenticator or the base sees them.
                throw new As4Exception(202, string.Concat(new[] { "Unknown config property name \"", ab.F(), "\"." }));
            }
            else if (this.w != null && this.w.B(ab)) 
            {
                // The authenticator claims any name it accepts through w.B before LogLevel and the
                // base are consulted. Such a name never reaches base.ResolveConfigValue.
                ad = this.w.F(ab);
            } 
            else if (ab.k("LogLevel")) 
            {
                if (ab.q()) 
                {
                    ad = base.ResolveConfigValue(ab);
                } 
                else 
                {
                    // Setting LogLevel hands it to the authenticator first, then the base handles
                    // it as for a read.
                    this.w.F(ab);
                    ad = base.ResolveConfigValue(ab);
                }
            } 
            else 
            {
                ad = base.ResolveConfigValue(ab);
            }
            return ad;
        }

        /// <summary>
        /// Calls w.k with true, where Kd passes false. It hands w.t() to base.VKm directly, leaving
        /// v as it was.
        /// </summary>
        public void ReloadCredentials() 
        {
            this.w.k(true);
            base.VKm(this.w.t());
        }

        /// <summary>
        /// Before delegating to base.Kd, when w.i() holds and nothing was set through VKm, the
        /// authenticator's w.t() is pushed to base.VKm, after w.k(false) if w.N() is true. Going
        /// around this class's VKm keeps v empty, so the same check runs on the next call.
        /// </summary>
        protected internal override void Kd(string ab, int ad, byte[] ah, int ak, bool am) 
        {
            if (this.w.i() && this.v.q() == 0) 
            {
                if (this.w.N()) 
                {
                    this.w.k(false);
                }
                base.VKm(this.w.t());
            }
            base.Kd(ab, ad, ah, ak, am);
        }

        public override void SetFlags(int ab, int ad, bool[] ah) 
        {
            if (this.e != null) 
            {
                this.e.UR(ab, ad, ah);
            }
        }
    }

    internal sealed partial class GoogleStorageFileClient : GoogleStorageClient 
    {
        /// <summary>
        /// W holds the TransferClient given as ah.
        /// </summary>
        public GoogleStorageFileClient(object ab, object ad, TransferClient ah) : base(ab, ad)
        {
            W = ah;
        }

        /// <summary>
        /// Same split, order and result as ConfigParser.TryParseConfig: OV and Y run before the
        /// try, so only As4Exception from Ek or Ni becomes false.
        /// </summary>
        public bool TryCreateFile(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            base.Y(ad.L());
            bool am;
            try 
            {
                if (ah.q() == 0) 
                {
                    Ek();
                } 
                else 
                {
                    Ni(ah.L());
                }
                am = true;
            } 
            catch (As4Exception) 
            {
                am = false;
            }
            return am;
        }

        /// <summary>
        /// Any As4Exception from Ni makes this return false, not only one meaning absence. Ni runs
        /// against whatever remote path Y last received.
        /// </summary>
        private bool ItemExists(string ab) 
        {
            bool ah;
            try 
            {
                Ni(ab);
                ah = true;
            } 
            catch (As4Exception) 
            {
                ah = false;
            }
            return ah;
        }

        /// <summary>
        /// Throws 604 when the first part of a split path is empty. Otherwise it passes that part
        /// to Y, so it is set before the caller's operation runs.
        /// </summary>
        private void RequireRemotePath(TextBuffer ab) 
        {
            if (ab.q() == 0) 
            {
                throw new As4Exception(604, "RemotePath must be specified.");
            }
            base.Y(ab.L());
        }

        public void CreateFolder(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            RequireRemotePath(ad);
            iZ(ah.L());
        }

        public void DeleteFile(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            RequireRemotePath(ad);
            Ne(ah.L());
        }

        /// <summary>
        /// With no first part, Ec() is called and no remote path is required. Otherwise, ad false
        /// sets ii to "/". A second part, after the IA/B step with "/", goes to it, followed by
        /// iH(true).
        /// </summary>
        public void ListRecursive(string ab, bool ad) 
        {
            TextBuffer ah = new TextBuffer();
            TextBuffer ak = new TextBuffer();
            ContentSource.OV(ab, ah, ak, true);
            if (ah.q() == 0) 
            {
                Ec();
            } 
            else 
            {
                base.Y(ah.L());
                if (!ad) 
                {
                    this.ii("/");
                }
                if (ak.q() > 0) 
                {
                    if (!ak.IA("/")) 
                    {
                        ak.B("/");
                    }
                    it(ak.L());
                    this.iH(true);
                }
                try 
                {
                    // En() is repeated while A(fE()) stays above 0.
                    do 
                    {
                        En();
                    } while (((EmptyArrays)this).A(fE()) > 0);
                } 
                finally 
                {
                    // Resets ii, it, iN and iH even when En throws, so these listing settings do
                    // not carry into later calls on this client.
                    this.ii("");
                    it("");
                    iN("");
                    this.iH(false);
                }
            }
        }

        /// <summary>
        /// An empty second part calls EW(). Otherwise the second part goes through the same "/"
        /// step as in ListRecursive and on to iB.
        /// </summary>
        public void DeleteFolder(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            RequireRemotePath(ad);
            if (ah.q() == 0) 
            {
                EW();
            } 
            else 
            {
                if (!ah.IA("/")) 
                {
                    ah.B("/");
                }
                this.iB(ah.L());
            }
        }

        /// <summary>
        /// With no second part, each En pass is followed by iZ on the etag of every
        /// ObjectProperties in GetOptions, repeating while A(fE()) is above 0, and Ex() ends the
        /// run. GetOptions().Count is read again on every loop step. With a second part, only iZ on
        /// it runs.
        /// </summary>
        public void ListEntries(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            RequireRemotePath(ad);
            int ak;
            if (ah.q() == 0) 
            {
                do
                {
                    En();
                    for (ak = 0; ak < GetOptions().Count; ak++) 
                    {
                        iZ(((ObjectProperties)GetOptions()[ak]).GetEtag());
                    }
                } while (((EmptyArrays)this).A(fE()) > 0);
                Ex();
            } 
            else 
            {
                if (!ah.IA("/")) 
                {
                    ah.B("/");
                }
                iZ(ah.L());
            }
        }

        /// <summary>
        /// Always throws 601, before any path is parsed.
        /// </summary>
        public void RenameFile(string ab, string ad) 
        {
            throw new As4Exception(601, "RenameFile is not supported for GoogleStorage.");
        }

        /// <summary>
        /// ad true skips the existence check. With ad false and Ni succeeding for the item part,
        /// 608 is thrown before iB runs. iR runs in the finally block even when iB throws.
        /// </summary>
        public void UploadFile(string ab, bool ad) 
        {
            TextBuffer ah = new TextBuffer();
            TextBuffer ak = new TextBuffer();
            ContentSource.OV(ab, ah, ak, true);
            RequireRemotePath(ah);
            bool ak2;
            if (!ad && ItemExists(ak.L())) 
            {
                ak2 = true;
            } 
            else 
            {
                ak2 = false;
            }

            if (ak2) 
            {
                throw new As4Exception(608, "Item with the same name already exists.");
            }
            try 
            {
                iB(ak.L());
            } 
            finally 
            {
                this.iR(ak.L());
            }
        }

        /// <summary>
        /// The destination's remote path is required before the source's, so a missing destination
        /// fails first, and the source's remote path is the one left set through Y. h then receives
        /// the source item part followed by both destination parts.
        /// </summary>
        public void CopyFile(string ab, string ad) 
        {
            TextBuffer ah = new TextBuffer();
            TextBuffer ak = new TextBuffer();
            TextBuffer am = new TextBuffer();
            TextBuffer ao = new TextBuffer();
            ContentSource.OV(ab, ah, ak, true);
            ContentSource.OV(ad, am, ao, true);
            RequireRemotePath(am);
            RequireRemotePath(ah);
            h(ak.L(), am.L(), ao.L());
        }
    }

    internal partial class IbmStorageClient : ProviderBaseGeneric<CloudCredentials, ObjectProperties, PartInfo> 
    {
        /// <summary>
        /// Forwarding works as in ConfigParser but is keyed on IIbmStorageConfig and held in e.
        /// Entries, options and mappings live in W, m and A.
        /// </summary>
        public IbmStorageClient(object ab, object ad) : base(ab, ad, 7) 
        {
            W = new AssertionList();
            m = new AssertionList();
            A = new AssertionList();
            this.e = null;
            if (ab is IIbmStorageConfig) 
            {
                this.e = (IIbmStorageConfig)ab;
            }
        }

        protected internal override CloudCredentials CreateEntry() 
        {
            CloudCredentials ab = new CloudCredentials();
            return ab;
        }

        protected internal override ObjectProperties CreateOption() 
        {
            ObjectProperties ab = new ObjectProperties();
            return ab;
        }

        protected internal override PartInfo CreateMapping() 
        {
            PartInfo ab = new PartInfo();
            return ab;
        }

        protected internal override AssertionList GetEntries() 
        {
            AssertionList ab = W;
            return ab;
        }

        protected internal override AssertionList GetOptions() 
        {
            AssertionList ab = m;
            return ab;
        }

        protected internal override AssertionList GetMappings() 
        {
            AssertionList ab = A;
            return ab;
        }

        /// <summary>
        /// Five names are refused with code 202, fewer than the Google client rejects. Everything
        /// else, AccessKey and SecretKey included, goes to the base.
        /// </summary>
        protected internal override string ResolveConfigValue(ConfigReader2 ab) 
        {
            string ad;
            if (ab.k("EnableTransferAcceleration") || ab.k("UseTransferAcceleration") || ab.k("ProductToken") || ab.k("UserToken") || ab.k("UseServerSideEncryption")) 
            {
                throw new As4Exception(202, string.Concat(new[] { "Unknown config property name \"", ab.F(), "\"." }));
            }
            ad = base.ResolveConfigValue(ab);
            return ad;
        }

        public override void SetFlags(int ab, int ad, bool[] ah) 
        {
            if (this.e != null) 
            {
                this.e.UR(ab, ad, ah);
            }
        }

        public override void WriteRecord(int ab, string ad, string ah, long ak, string am, string ao, string aq) 
        {
            if (this.e != null) 
            {
                this.e.d(ab, ad, ah, ak, am, ao, aq);
            }
        }
    }

    internal sealed partial class IbmStorageFileClient : IbmStorageClient 
    {
        /// <summary>
        /// W holds the TransferClient given as ah.
        /// </summary>
        public IbmStorageFileClient(object ab, object ad, TransferClient ah) : base(ab, ad) 
        {
            W = ah;
        }

        /// <summary>
        /// Unlike the Google version, OV and Y run inside the try, so an As4Exception from them
        /// also yields false.
        /// </summary>
        public bool TryCreateFile(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            bool am;
            try 
            {
                ContentSource.OV(ab, ad, ah, true);
                base.Y(ad.L());
                if (ah.q() == 0) 
                {
                    Ek();
                } 
                else 
                {
                    Ni(ah.L());
                }
                am = true;
            } 
            catch (As4Exception) 
            {
                am = false;
            }
            return am;
        }

        private bool ItemExists(string ab) 
        {
            bool ah;
            try 
            {
                Ni(ab);
                ah = true;
            } 
            catch (As4Exception) 
            {
                ah = false;
            }
            return ah;
        }

        private void RequireRemotePath(TextBuffer ab) 
        {
            if (ab.q() == 0) 
            {
                throw new As4Exception(604, "RemotePath must be specified.");
            }
            base.Y(ab.L());
        }

        public void CreateFolder(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            RequireRemotePath(ad);
            iZ(ah.L());
        }

        public void DeleteFile(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            RequireRemotePath(ad);
            Ne(ah.L());
        }

        /// <summary>
        /// Same listing flow and finally cleanup as GoogleStorageFileClient.ListRecursive.
        /// </summary>
        public void ListRecursive(string ab, bool ad) 
        {
            TextBuffer ah = new TextBuffer();
            TextBuffer ak = new TextBuffer();
            ContentSource.OV(ab, ah, ak, true);
            if (ah.q() == 0) 
            {
                Ec();
            } 
            else 
            {
                base.Y(ah.L());
                if (!ad) 
                {
                    this.ii("/");
                }
                if (ak.q() > 0) 
                {
                    if (!ak.IA("/")) 
                    {
                        ak.B("/");
                    }
                    it(ak.L());
                    this.iH(true);
                }
                try 
                {
                    do 
                    {
                        En();
                    } while (((EmptyArrays)this).A(fE()) > 0);
                } 
                finally 
                {
                    this.ii("");
                    it("");
                    iN("");
                    this.iH(false);
                }
            }
        }

        /// <summary>
        /// An empty item part calls EW(); otherwise the "/" step runs and iB receives the item
        /// part.
        /// </summary>
        public void DeleteFolder(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            RequireRemotePath(ad);
            if (ah.q() == 0) 
            {
                EW();
            } 
            else 
            {
                if (!ah.IA("/")) 
                {
                    ah.B("/");
                }
                this.iB(ah.L());
            }
        }

        /// <summary>
        /// Same etag pass over GetOptions as GoogleStorageFileClient.ListEntries when no item part
        /// is given.
        /// </summary>
        public void ListEntries(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            RequireRemotePath(ad);
            int ak;
            if (ah.q() == 0) 
            {
                do
                {
                    En();
                    for (ak = 0; ak < GetOptions().Count; ak++) 
                    {
                        iZ(((ObjectProperties)GetOptions()[ak]).GetEtag());
                    }
                } while (((EmptyArrays)this).A(fE()) > 0);
                Ex();
            } 
            else 
            {
                if (!ah.IA("/")) 
                {
                    ah.B("/");
                }
                iZ(ah.L());
            }
        }

        /// <summary>
        /// Always throws 601, before any path is parsed.
        /// </summary>
        public void RenameFile(string ab, string ad) 
        {
            throw new As4Exception(601, "RenameFile is not supported for IBMStorage.");
        }

        /// <summary>
        /// Same overwrite rule as the Google client: 608 unless ad is true, and iR always follows
        /// iB.
        /// </summary>
        public void UploadFile(string ab, bool ad) 
        {
            TextBuffer ah = new TextBuffer();
            TextBuffer ak = new TextBuffer();
            ContentSource.OV(ab, ah, ak, true);
            RequireRemotePath(ah);
            bool ak2;
            if (!ad && ItemExists(ak.L())) 
            {
                ak2 = true;
            } 
            else 
            {
                ak2 = false;
            }

            if (ak2) 
            {
                throw new As4Exception(608, "Item with the same name already exists.");
            }
            try 
            {
                iB(ak.L());
            } 
            finally 
            {
                this.iR(ak.L());
            }
        }

        /// <summary>
        /// Destination before source, as in GoogleStorageFileClient.CopyFile, so the source's
        /// remote path is the one left set.
        /// </summary>
        public void CopyFile(string ab, string ad) 
        {
            TextBuffer ah = new TextBuffer();
            TextBuffer ak = new TextBuffer();
            TextBuffer am = new TextBuffer();
            TextBuffer ao = new TextBuffer();
            ContentSource.OV(ab, ah, ak, true);
            ContentSource.OV(ad, am, ao, true);
            RequireRemotePath(am);
            RequireRemotePath(ah);
            h(ak.L(), am.L(), ao.L());
        }
    }

    internal partial class LinodeStorageClient : ProviderBaseGeneric<CloudCredentials, ObjectProperties, PartInfo> 
    {
        /// <summary>
        /// Forwarding is keyed on ILinodeStorageConfig and held in I. Entries, options and mappings
        /// live in B, h and q.
        /// </summary>
        public LinodeStorageClient(object ab, object ad) : base(ab, ad, 9) 
        {
            this.B = new AssertionList();
            h = new AssertionList();
            q = new AssertionList();
            I = null;
            if (ab is ILinodeStorageConfig) 
            {
                I = (ILinodeStorageConfig)ab;
            }
        }

        protected internal override CloudCredentials CreateEntry() 
        {
            CloudCredentials ab = new CloudCredentials();
            return ab;
        }

        protected internal override ObjectProperties CreateOption() 
        {
            ObjectProperties ab = new ObjectProperties();
            return ab;
        }

        protected internal override PartInfo CreateMapping() 
        {
            PartInfo ab = new PartInfo();
            return ab;
        }

        protected internal override AssertionList GetEntries() 
        {
            AssertionList ab = this.B;
            return ab;
        }

        protected internal override AssertionList GetOptions() 
        {
            AssertionList ab = h;
            return ab;
        }

        protected internal override AssertionList GetMappings() 
        {
            AssertionList ab = q;
            return ab;
        }

        /// <summary>
        /// Rejects the same five names as IbmStorageClient and passes the rest to the base.
        /// </summary>
        protected internal override string ResolveConfigValue(ConfigReader2 ab) 
        {
            string ad;
            if (ab.k("EnableTransferAcceleration") || ab.k("UseTransferAcceleration") || ab.k("ProductToken") || ab.k("UserToken") || ab.k("UseServerSideEncryption")) 
            {
                throw new As4Exception(202, string.Concat(new[] { "Unknown config property name \"", ab.F(), "\"." }));
            }
            ad = base.ResolveConfigValue(ab);
            return ad;
        }

        public override void SetFlags(int ab, int ad, bool[] ah) 
        {
            if (I != null) 
            {
                I.UR(ab, ad, ah);
            }
        }

        public override void WriteRecord(int ab, string ad, string ah, long ak, string am, string ao, string aq) 
        {
            if (I != null) 
            {
                I.d(ab, ad, ah, ak, am, ao, aq);
            }
        }
    }

    internal sealed partial class LinodeStorageFileClient : LinodeStorageClient 
    {
        /// <summary>
        /// h holds the TransferClient given as ah.
        /// </summary>
        public LinodeStorageFileClient(object ab, object ad, TransferClient ah) : base(ab, ad) 
        {
            h = ah;
        }

        /// <summary>
        /// Any As4Exception from Ni counts as the item being absent.
        /// </summary>
        private bool ItemExists(string ab) 
        {
            bool ah;
            try 
            {
                Ni(ab);
                ah = true;
            } 
            catch (As4Exception) 
            {
                ah = false;
            }
            return ah;
        }

        private void RequireRemotePath(TextBuffer ab) 
        {
            if (ab.q() == 0) 
            {
                throw new As4Exception(604, "RemotePath must be specified.");
            }
            Y(ab.L());
        }

        /// <summary>
        /// As in the Google version, OV and Y run before the try, so only As4Exception from Ek or
        /// Ni becomes false.
        /// </summary>
        public bool TryCreateFile(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            Y(ad.L());
            bool am;
            try 
            {
                if (ah.q() == 0) 
                {
                    Ek();
                } 
                else 
                {
                    Ni(ah.L());
                }
                am = true;
            } 
            catch (As4Exception) 
            {
                am = false;
            }
            return am;
        }

        public void CreateFolder(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            RequireRemotePath(ad);
            iZ(ah.L());
        }

        public void DeleteFile(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            RequireRemotePath(ad);
            Ne(ah.L());
        }

        /// <summary>
        /// Same flow and cleanup as the other ListRecursive methods, with Y called without the base
        /// qualifier.
        /// </summary>
        public void ListRecursive(string ab, bool ad) 
        {
            TextBuffer ah = new TextBuffer();
            TextBuffer ak = new TextBuffer();
            ContentSource.OV(ab, ah, ak, true);
            if (ah.q() == 0) 
            {
                Ec();
            } 
            else 
            {
                Y(ah.L());
                if (!ad) 
                {
                    this.ii("/");
                }
                if (ak.q() > 0) 
                {
                    if (!ak.IA("/")) 
                    {
                        ak.B("/");
                    }
                    it(ak.L());
                    this.iH(true);
                }
                try 
                {
                    do 
                    {
                        En();
                    } while (((EmptyArrays)this).A(fE()) > 0);
                } 
                finally 
                {
                    this.ii("");
                    it("");
                    iN("");
                    this.iH(false);
                }
            }
        }

        public void DeleteFolder(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            RequireRemotePath(ad);
            if (ah.q() == 0) 
            {
                EW();
            } 
            else 
            {
                if (!ah.IA("/")) 
                {
                    ah.B("/");
                }
                this.iB(ah.L());
            }
        }

        public void ListEntries(string ab) 
        {
            TextBuffer ad = new TextBuffer();
            TextBuffer ah = new TextBuffer();
            ContentSource.OV(ab, ad, ah, true);
            RequireRemotePath(ad);
            int ak;
            if (ah.q() == 0) 
            {
                do
                {
                    En();
                    for (ak = 0; ak < GetOptions().Count; ak++) 
                    {
                        iZ(((ObjectProperties)GetOptions()[ak]).GetEtag());
                    }
                } while (((EmptyArrays)this).A(fE()) > 0);
                Ex();
            } 
            else 
            {
                if (!ah.IA("/")) 
                {
                    ah.B("/");
                }
                iZ(ah.L());
            }
        }

        public void RenameFile(string ab, string ad) 
        {
            throw new As4Exception(601, "RenameFile is not supported for Linode.");
        }

        /// <summary>
        /// 608 unless ad is true or Ni fails, and iR runs even when iB throws.
        /// </summary>
        public void UploadFile(string ab, bool ad) 
        {
            TextBuffer ah = new TextBuffer();
            TextBuffer ak = new TextBuffer();
            ContentSource.OV(ab, ah, ak, true);
            RequireRemotePath(ah);
            bool ak2;
            if (!ad && ItemExists(ak.L())) 
            {
                ak2 = true;
            } 
            else 
            {
                ak2 = false;
            }

            if (ak2) 
            {
                throw new As4Exception(608, "Item with the same name already exists.");
            }
            try 
            {
                iB(ak.L());
            } 
            finally 
            {
                this.iR(ak.L());
            }
        }

        /// <summary>
        /// Calls base.h explicitly. The argument order and the remote path left set are as in
        /// GoogleStorageFileClient.CopyFile.
        /// </summary>
        public void CopyFile(string ab, string ad) 
        {
            TextBuffer ah = new TextBuffer();
            TextBuffer ak = new TextBuffer();
            TextBuffer am = new TextBuffer();
            TextBuffer ao = new TextBuffer();
            ContentSource.OV(ab, ah, ak, true);
            ContentSource.OV(ad, am, ao, true);
            RequireRemotePath(am);
            RequireRemotePath(ah);
            base.h(ak.L(), am.L(), ao.L());
        }
    }
}
