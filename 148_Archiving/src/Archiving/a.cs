/*
 * Collects statement parameters or command text as rows and later writes one row at a time into a
 * shared writer. Also holds a set of bucket storage classes built on StorageBase, plus the adapter
 * classes whose interfaces those storage classes look for on their owner. Each storage base
 * creates three ObjectLists in its constructor and returns those same lists from GetPrimaryBuffer,
 * GetSecondaryBuffer and GetTertiaryBuffer. Except in GoogleStorageBase, the owner is kept as a
 * sink when it implements the matching interface, and block and transfer events are forwarded to
 * it. GoogleStorage, IbmStorage and LinodeStorage fill bucket and key buffers from a path through
 * BlobClientCore.M, require a bucket through SetRemotePath, and pass the key on to inherited
 * calls.
 */
using System.Transactions;
using System.Security;
namespace Archiving
{
    internal sealed partial class RowBufferWriter : ResultWriterBase
    {
        /// <summary>
        /// Stores one row per call, and RowCount counts both kinds. A non-empty parameter list
        /// becomes a flat object array in A. A null or empty list instead adds the connection's
        /// Fp() text to U. ReadPart later reads these rows back by index.
        /// </summary>
        public override void WriteRows(CommandParameterList parameters)
        {
            if ((parameters != null) && (parameters.L() > 0))
            {
                // A is created on the first parameter row only, so it stays null when every call
                // took the else branch.
                if (A == null)
                    A = new ItemList2<object[]>();
                // Two slots per parameter, filled in order: for 3 parameters the array has 6
                // entries laid out as A(), b() of parameter 0, then of 1, then of 2.
                object[] values = new object[parameters.L() * 2];

                for (int i = 0; i < parameters.L(); i++)
                {
                    CommandParameter parameter = parameters.w(i);
                    values[i * 2] = parameter.A();
                    values[i * 2 + 1] = parameter.b();
                }

                A.Add(values);
                RowCount++;
            }
            else
            {
                // A null or empty list stores the connection text instead of values, so one call
                // can never add to both lists.
                if (this.U == null)
                    this.U = new ItemList2<string>();

                this.U.Add(Connection.Fp());
                RowCount++;
            }
        }

        /// <summary>
        /// Fills Writer for one row and returns that same Writer field. WriteRows must have run
        /// first. The branch is chosen by whether U exists, not by index, so once any text row was
        /// buffered every call takes the first branch.
        /// </summary>
        public BufferWriter ReadPart(int index)
        {
            Writer.Fi();
            if (U != null)
            {
                // K is created once and reused, and it is flushed before each use so output from
                // earlier calls is not carried into this record.
                if (K == null)
                    K = new ByteWriter();
                K.Flush();

                // index is not read in this branch. The record is built from the connection's
                // current Fp() text and the FJ().FJ().w() value.
                PacketProtocol.WriteQueryCommand(Connection.Fp(), Connection.FJ().FJ().w(), K);

                Writer.vQ(K.BuildRecord(0));
            }
            else
            {
                // The statement object is fetched from the connection once and cached in Context
                // for later calls. It must be a BoundStatement, or the cast on the next line
                // throws.
                if (Context == null)
                    Context = Connection.FY();
                // Requires A to exist and hold a row at index. A is created only by WriteRows when
                // it is given parameters, so a call with no prior parameter row throws here.
                PacketCodec.WriteExecuteStatementArgs(Writer, ((BoundStatement)Context).GetIndex(), Connection.FJ().FJ().w().Fp(), A.GetItem(index));

                // The unframed argument bytes are taken out of Writer first, because Writer is
                // also the target that receives the framed packet.
                byte[] packet = Writer.FW();

                Writer.Fi();
                // Writer is given FramePacket's output built from the saved bytes with a 0 byte
                // argument, so the returned Writer carries the framed form.
                Writer.vQ(PacketCodec.FramePacket(packet, (byte)0));
            }

            return Writer;
        }
    }
}

namespace Archiving
{
    internal sealed partial class PlainStorage : StorageBase<ChannelFields, ObjectInfo, RequestInfo>
    {
        /// <summary>
        /// Passes 0 to the base constructor and creates the three lists that the Get*Buffer
        /// overrides return. The sink e is set only when owner implements IDebugSink, otherwise it
        /// stays null.
        /// </summary>
        public PlainStorage(object owner, object context) : base(owner, context, 0)
        {
            j = new ObjectList();
            F = new ObjectList();
            B = new ObjectList();
            e = null;
            if (owner is IDebugSink)
                e = (IDebugSink) owner;
        }

        /// <summary>
        /// Each Create* override returns a new, empty instance on every call, so callers never
        /// share an info object through these methods.
        /// </summary>
        protected internal override ChannelFields CreateItemInfo()
        {
            ChannelFields info = new ChannelFields();
            return info;
        }

        protected internal override ObjectInfo CreateListInfo()
        {
            ObjectInfo info = new ObjectInfo();
            return info;
        }

        protected internal override RequestInfo CreateErrorInfo()
        {
            RequestInfo info = new RequestInfo();
            return info;
        }

        /// <summary>
        /// Returns the same list created in the constructor on every call, so anything the base
        /// class adds to it remains visible to later callers.
        /// </summary>
        protected internal override ObjectList GetPrimaryBuffer()
        {
            ObjectList list = j;
            return list;
        }

        protected internal override ObjectList GetSecondaryBuffer()
        {
            ObjectList list = F;
            return list;
        }

        protected internal override ObjectList GetTertiaryBuffer()
        {
            ObjectList list = B;
            return list;
        }

        /// <summary>
        /// Without an IDebugSink owner, block status events are dropped silently.
        /// </summary>
        public override void OnBlockStatus(int block, int count, bool[] flags)
        {
            if (e != null)
                e.hQ(block, count, flags);
        }

        /// <summary>
        /// The sink is cast to IStorageSession here, so an owner that implements IDebugSink but not
        /// IStorageSession makes this throw. GenericStorageAdapter implements both.
        /// </summary>
        public override void OnTransfer(int direction, string localFile, string remoteFile, long bytes, string text, string url, string message)
        {
            if (e != null)
                ((IStorageSession) e).g(direction, localFile, remoteFile, bytes, text, url, message);
        }
    }
}

namespace Archiving
{
	/// <summary>
	/// Adds nothing beyond passing host to ProviderBase. It exists for the interfaces it declares,
	/// which include the IDebugSink and IStorageSession pair that PlainStorage needs for event
	/// forwarding.
	/// </summary>
	internal sealed class GenericStorageAdapter : ProviderBase<ChannelFields, ObjectInfo, RequestInfo>, IDebugSink, IStorageSession, IProgressSink, IBlobRequestTarget, ISecureClient
	{
        public GenericStorageAdapter(IStorageHost host) : base(host)
        {
        }
    }
}
namespace Archiving
{
	/// <summary>
	/// Declares IS3Sink together with IStorageSession, the pair S3StorageBase needs when it
	/// forwards block and transfer events to its owner.
	/// </summary>
	internal sealed class DeleteCapableAdapter : ProviderBase<ChannelFields, ObjectInfo, RequestInfo>, IS3Sink, IStorageSession, IProgressSink, IBlobRequestTarget, ISecureClient
	{
        public DeleteCapableAdapter(IStorageHost host) : base(host)
        {
        }
    }
}
namespace Archiving
{
	/// <summary>
	/// Unlike the other adapters, this one does not declare IStorageSession, so a storage class
	/// that casts its sink to that interface would throw with this owner.
	/// </summary>
	internal sealed class AzureStorageAdapter : ProviderBase<ChannelFields, ObjectInfo, RequestInfo>, IAzureSink, IProgressSink, IBlobRequestTarget, ISecureClient
	{
        public AzureStorageAdapter(IStorageHost host) : base(host)
        {
        }
    }
}
namespace Archiving
{
	/// <summary>
	/// Declares IIbmSink together with IStorageSession, the pair IbmStorageBase looks for on its
	/// owner before forwarding events.
	/// </summary>
	internal sealed class CloudSinkAdapter : ProviderBase<ChannelFields, ObjectInfo, RequestInfo>, IIbmSink, IStorageSession, IProgressSink, IBlobRequestTarget, ISecureClient
	{
        public CloudSinkAdapter(IStorageHost host) : base(host)
        {
        }
    }
}
namespace Archiving
{
	/// <summary>
	/// Declares ILinodeSink together with IStorageSession, the pair LinodeStorageBase uses as its
	/// event sink.
	/// </summary>
	internal sealed class SwiftStorageAdapter : ProviderBase<ChannelFields, ObjectInfo, RequestInfo>, ILinodeSink, IStorageSession, IProgressSink, IBlobRequestTarget, ISecureClient
	{
        public SwiftStorageAdapter(IStorageHost host) : base(host)
        {
        }
    }
}
namespace Archiving
{
	/// <summary>
	/// Declares IWasabiSink together with IStorageSession, the pair WasabiStorage casts its owner
	/// to when forwarding events.
	/// </summary>
	internal sealed class WasabiStorageAdapter : ProviderBase<ChannelFields, ObjectInfo, RequestInfo>, IWasabiSink, IStorageSession, IProgressSink, IBlobRequestTarget, ISecureClient
	{
        public WasabiStorageAdapter(IStorageHost host) : base(host)
        {
        }
    }
}

namespace Archiving
{
    internal partial class GoogleStorageBase : StorageBase<ChannelFields, ObjectInfo, RequestInfo>
    {
        /// <summary>
        /// Passes 2 to the base constructor. This class keeps no event sink; instead it sets up a
        /// TextBuffer for its own base path and an AuthSession that is given this instance.
        /// </summary>
        public GoogleStorageBase(object owner, object context) : base(owner, context, 2)
        {
            m = new ObjectList();
            d = new ObjectList();
            W = new ObjectList();
            evo = new TextBuffer();
            // evn is created before any config call, which ReadConfig, Refresh and WriteChunk
            // depend on, since they call it without a prior setup step.
            evn = new AuthSession(null, context, this);

            // Set the scopes to match GoogleCloudStorage.
            evn.e("https://accounts.google.com/o/oauth2/auth",
                  "https://accounts.google.com/o/oauth2/token",
                  "https://www.googleapis.com/auth/cloud-platform");
        }

        protected internal override ChannelFields CreateItemInfo()
        {
            ChannelFields info = new ChannelFields();
            return info;
        }

        protected internal override ObjectInfo CreateListInfo()
        {
            ObjectInfo info = new ObjectInfo();
            return info;
        }

        protected internal override RequestInfo CreateErrorInfo()
        {
            RequestInfo info = new RequestInfo();
            return info;
        }

        protected internal override ObjectList GetPrimaryBuffer()
        {
            ObjectList list = m;
            return list;
        }

        protected internal override ObjectList GetSecondaryBuffer()
        {
            ObjectList list = d;
            return list;
        }

        protected internal override ObjectList GetTertiaryBuffer()
        {
            ObjectList list = W;
            return list;
        }

        /// <summary>
        /// Keeps its own copy of the path in evo and also passes it to the base class. WriteChunk
        /// reads evo to decide whether the auth session may supply a path.
        /// </summary>
        public override void SetBasePath(string path)
        {
            evo.dRo(path);
            base.SetBasePath(path);
        }

        /// <summary>
        /// Reads evo rather than the base class. A path set through base.SetBasePath by Refresh or
        /// WriteChunk is therefore not reflected here.
        /// </summary>
        public override string GetBasePath()
        {
            string path = evo.y();
            return path;
        }

        /// <summary>
        /// Returns whatever evn.c() yields; no token handling happens in this class.
        /// </summary>
        public AuthResult GetCredentials()
        {
            AuthResult result = evn.c();
            return result;
        }

        /// <summary>
        /// The base state is reset first, then evo.D() runs, then the auth endpoints and scope are
        /// passed to evn.e again. These three strings must stay identical to the ones in the
        /// constructor.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            evo.D();
            evn.e("https://accounts.google.com/o/oauth2/auth",
                  "https://accounts.google.com/o/oauth2/token",
                  "https://www.googleapis.com/auth/cloud-platform");
        }

        /// <summary>
        /// Resolves names in a fixed order: AccessKey, SecretKey, a rejected list, names evn.b
        /// accepts, LogLevel, then the base class. For the two key names, dlz() true returns the
        /// stored value; otherwise the value from dSd() is stored and the method returns an empty
        /// string.
        /// </summary>
        protected internal override string ReadConfig(ConfigItem item)
        {
            if (item.dCh("AccessKey"))
            {
                if (item.dlz())
                {
                    return U();
                }
                V(item.dSd());
            }
            else
            {
                if (item.dCh("SecretKey"))
                {
                    if (item.dlz())
                    {
                        return pt();
                    }
                    nK(item.dSd());
                }
                else
                {
                    // These 17 names are refused with error 202, reporting the name from dSm().
                    // This happens before evn or the base class can see them.
                    if (item.dCh("CopyPartRange") || item.dCh("EnableTransferAcceleration") || item.dCh("IncludePartMD5") || item.dCh("MaxParts") || item.dCh("PartNumberMarker") || item.dCh("ProductToken") || item.dCh("ResponseCacheControl") || item.dCh("ResponseContentDisposition") || item.dCh("ResponseContentEncoding") || item.dCh("ResponseContentLanguage") || item.dCh("ResponseContentType") || item.dCh("ResponseExpires") || item.dCh("SessionToken") || item.dCh("SimpleUploadLimit") || item.dCh("UserToken") || item.dCh("UseServerSideEncryption") || item.dCh("UseTransferAcceleration"))
                    {
                        throw new EdiException(202, "Unknown config property name \"" + item.dSm() + "\".");
                    }
                    else
                    {
                        // The auth session gets the first chance at any remaining name. If evn.b
                        // accepts LogLevel, the LogLevel branch below is not reached.
                        if ((evn != null) && evn.b(item))
                        {
                            return evn.K(item);
                        }
                        // For LogLevel, a dlz() false call passes the item to evn.K first and then
                        // to the base class, so both receive the value. A dlz() true call goes
                        // only to the base class.
                        if (item.dCh("LogLevel"))
                        {
                            if (item.dlz())
                            {
                                return base.ReadConfig(item);
                            }
                            evn.K(item);
                            return base.ReadConfig(item);
                        }
                        return base.ReadConfig(item);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Calls evn.f with true, then hands evn.I() to base.SetBasePath directly. Because the base
        /// method is called, evo is left unchanged and GetBasePath still returns the earlier value.
        /// </summary>
        public void Refresh()
        {
            evn.f(true);
            base.SetBasePath(evn.I());
        }

        /// <summary>
        /// Before delegating, the path may come from the auth session. This happens only when
        /// evn.j() holds and evo.j() is 0; otherwise a path set via SetBasePath is kept as is.
        /// </summary>
        protected internal override void WriteChunk(string name, int offset, byte[] data, int length, bool last)
        {
            if (evn.j() && (evo.j() == 0))
            {
                // evn.f is called with false only when evn.O() is true, unlike Refresh, which
                // always passes true.
                if (evn.O())
                    evn.f(false);
                
                base.SetBasePath(evn.I());
            }
            base.WriteChunk(name, offset, data, length, last);
        }

        /// <summary>
        /// Empty override, so progress events for this backend are discarded here.
        /// </summary>
        public override void OnProgress(int direction, string localFile, string remoteFile, long bytes, string text, string url, string message)
        {
        }
    }
}

namespace Archiving
{
	internal sealed partial class GoogleStorage : GoogleStorageBase
	{
        /// <summary>
        /// Only stores host in D; all storage setup happens in GoogleStorageBase.
        /// </summary>
        public GoogleStorage(object owner, object context, IStorageHost host) : base(owner, context)
        {
            D = host;
        }

        /// <summary>
        /// Treats any EdiException from nb as "not present". Exceptions of other types are not
        /// caught and propagate to the caller.
        /// </summary>
        private bool ItemExists(string name)
        {
            try
            {
                nb(name);
                return true;
            }
            catch (EdiException)
            {
                return false;
            }
        }

        /// <summary>
        /// A bucket whose j() is 0 stops the operation with error 604 before any call is made with
        /// the key. Otherwise the bucket text is passed to U.
        /// </summary>
        private void SetRemotePath(TextBuffer bucket)
        {
            if (bucket.j() == 0)
                throw new EdiException(604, "RemotePath must be specified.");
            
            U(bucket.y());
        }

        /// <summary>
        /// The bucket must be non-empty. The key is passed to nj unchanged, with no trailing "/"
        /// added.
        /// </summary>
        public void DeleteFile(string path)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            nj(key.y());
        }

        /// <summary>
        /// Same path handling as DeleteFile, but the key goes to na.
        /// </summary>
        public void DeleteFolder(string path)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            na(key.y());
        }

        /// <summary>
        /// With no bucket, only UH() runs. Otherwise the bucket, an optional "/" value for f when
        /// not recursive, and an optional prefix are set before the paging loop. All of them are
        /// cleared in the finally block.
        /// </summary>
        public void ListFiles(string path, bool recursive)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer prefix = new TextBuffer();
            BlobClientCore.M(path, bucket, prefix, true);
            if (bucket.j() == 0)
            {
                UH();
            }
            else
            {
                U(bucket.y());
                if (!recursive)
                    base.f("/");
                
                if (prefix.j() > 0)
                {
                    // A prefix such as logs is passed on as logs/, so a prefix that already ends
                    // in "/" is not doubled.
                    if (!prefix.dTg("/"))
                        prefix.dRu("/");
                    
                    b(prefix.y());
                    nO(true);
                }

                try
                {
                    // Ug runs at least once and repeats while b(e()) is positive, so a single pass
                    // happens even when that check is 0 at the start.
                    do
                    {
                        Ug();
                    }
                    while (((AuthenticatorBase)this).b(e()) > 0);
                }
                finally
                {
                    // Runs on normal exit and on exceptions. It passes empty strings and false to
                    // the same calls set before the loop, so those settings don't carry over into
                    // the next operation.
                    base.f("");
                    b("");
                    j("");
                    nO(false);
                }
            }
        }

        /// <summary>
        /// An empty key calls Uw() for the bucket itself. Otherwise the key gets a trailing "/"
        /// before nf, so folder keys always end in "/".
        /// </summary>
        public void CreateDirectory(string path)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            if (key.j() == 0)
            {
                Uw();
            }
            else
            {
                if (!key.dTg("/"))
                    key.dRu("/");
                
                nf(key.y());
            }
        }

        public void DeleteAll(string path)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            int i;
            // With no key, every object of every listing page is deleted, and
            // then the bucket. With a key, only the single "/" object is removed, not the objects
            // under it.
            if (key.j() == 0)
            {
                do
                {
                    Ug();
                    // Count is re-read on each pass and each entry is cast to ObjectInfo, so the
                    // secondary buffer must hold only ObjectInfo items. The value each one passes
                    // to nj is its ContentLanguage().
                    for (i = 0; i < GetSecondaryBuffer().Count; i++)
                    {
                        nj(((ObjectInfo) GetSecondaryBuffer()[i]).ContentLanguage());
                    }
                }
                while (((AuthenticatorBase)this).b(e()) > 0);
                // UK runs only after the paging loop ends without an exception; a failure inside
                // the loop skips it.
                UK();
            }
            else
            {
                if (!key.dTg("/"))
                    key.dRu("/");
                
                nj(key.y());
            }
        }

        /// <summary>
        /// Always throws error 601, whatever the arguments.
        /// </summary>
        public void RenameFile(string path, string newName)
        {
            throw new EdiException(601, "RenameFile is not supported for GoogleStorage.");
        }

        public void CreateFile(string path, bool overwrite)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            // Reads as "not overwrite and the item exists". With overwrite true, ItemExists is not
            // called at all due to short-circuiting. With overwrite false and nb succeeding, error
            // 608 is thrown before nf.
            if (!(overwrite || !ItemExists(key.y())))
            {
                throw new EdiException(608, "Item with the same name already exists.");
            }
            nf(key.y());
        }

        public void MoveFile(string source, string destination)
        {
            TextBuffer sourceBucket = new TextBuffer();
            TextBuffer sourceKey = new TextBuffer();
            TextBuffer destinationBucket = new TextBuffer();
            TextBuffer destinationKey = new TextBuffer();
            BlobClientCore.M(source, sourceBucket, sourceKey, true);
            BlobClientCore.M(destination, destinationBucket, destinationKey, true);
            // Both buckets are checked, so either one being empty gives error 604. The source
            // bucket is passed to U last, so it is the value in effect when H runs. H receives the
            // source key plus the destination bucket and key.
            SetRemotePath(destinationBucket);
            SetRemotePath(sourceBucket);
            H(sourceKey.y(), destinationBucket.y(), destinationKey.y());
        }
    }
}

namespace Archiving
{
    internal partial class IbmStorageBase : StorageBase<ChannelFields, ObjectInfo, RequestInfo>
    {
        /// <summary>
        /// Passes 7 to the base constructor. The sink l is set only when owner implements IIbmSink.
        /// </summary>
        public IbmStorageBase(object owner, object context) : base(owner, context, 7)
        {
            n = new ObjectList();
            Y = new ObjectList();
            o = new ObjectList();
            l = null;
            if (owner is IIbmSink)
                l = (IIbmSink) owner;
        }

        protected internal override ChannelFields CreateItemInfo()
        {
            ChannelFields info = new ChannelFields();
            return info;
        }

        protected internal override ObjectInfo CreateListInfo()
        {
            ObjectInfo info = new ObjectInfo();
            return info;
        }

        protected internal override RequestInfo CreateErrorInfo()
        {
            RequestInfo info = new RequestInfo();
            return info;
        }

        protected internal override ObjectList GetPrimaryBuffer()
        {
            ObjectList list = n;
            return list;
        }

        protected internal override ObjectList GetSecondaryBuffer()
        {
            ObjectList list = Y;
            return list;
        }

        protected internal override ObjectList GetTertiaryBuffer()
        {
            ObjectList list = o;
            return list;
        }

        protected internal override string ReadConfig(ConfigItem item)
        {
            string value;
            // These five names are refused with error 202 before the base class sees them; every
            // other name goes to base.ReadConfig.
            if (item.dCh("EnableTransferAcceleration") || item.dCh("UseTransferAcceleration") || item.dCh("ProductToken") || item.dCh("UserToken") || item.dCh("UseServerSideEncryption"))
            {
                throw new EdiException(202, "Unknown config property name \"" + item.dSm() + "\".");
            }
            value = base.ReadConfig(item);
            return value;
        }

        public override void OnBlockStatus(int block, int count, bool[] flags)
        {
            if (l != null)
                l.hQ(block, count, flags);
        }

        public override void OnTransfer(int direction, string localFile, string remoteFile, long bytes, string text, string url, string message)
        {
            // The IIbmSink owner must also implement IStorageSession, or this cast throws.
            // CloudSinkAdapter implements both.
            if (l != null)
                ((IStorageSession) l).g(direction, localFile, remoteFile, bytes, text, url, message);
        }
    }
}

namespace Archiving
{
	internal sealed partial class IbmStorage : IbmStorageBase
	{
        /// <summary>
        /// Only stores host in evz; setup happens in IbmStorageBase.
        /// </summary>
        public IbmStorage(object owner, object context, IStorageHost host) : base(owner, context)
        {
            evz = host;
        }

        /// <summary>
        /// Any EdiException from nb counts as "not present"; other exception types propagate.
        /// </summary>
        private bool ItemExists(string name)
        {
            try
            {
                nb(name);
                return true;
            }
            catch (EdiException)
            {
                return false;
            }
        }

        /// <summary>
        /// Error 604 when the bucket's j() is 0; otherwise the bucket text goes to U.
        /// </summary>
        private void SetRemotePath(TextBuffer bucket)
        {
            if (bucket.j() == 0)
                throw new EdiException(604, "RemotePath must be specified.");
            
            U(bucket.y());
        }

        public void DeleteFile(string path)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            nj(key.y());
        }

        public void DeleteFolder(string path)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            na(key.y());
        }

        /// <summary>
        /// Despite the parameters, the body runs the paging sequence: UH() when there is no bucket,
        /// otherwise bucket, optional "/" for f, prefix with a trailing "/", and Ug repeated while
        /// b(e()) is positive. The settings are cleared in finally.
        /// </summary>
        public void CreateFile(string path, bool recursive)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer prefix = new TextBuffer();
            BlobClientCore.M(path, bucket, prefix, true);
            if (bucket.j() == 0)
            {
                UH();
            }
            else
            {
                U(bucket.y());
                if (!recursive)
                    base.f("/");
                
                if (prefix.j() > 0)
                {
                    if (!prefix.dTg("/"))
                        prefix.dRu("/");
                    
                    b(prefix.y());
                    nO(true);
                }

                try
                {
                    do
                    {
                        Ug();
                    }
                    while (((AuthenticatorBase)this).b(e()) > 0);
                }
                finally
                {
                    base.f("");
                    b("");
                    j("");
                    nO(false);
                }
            }
        }

        /// <summary>
        /// Runs the Uw/nf sequence: an empty key calls Uw(), and any other key gets a trailing "/"
        /// before nf. No paging loop runs here.
        /// </summary>
        public void ListFiles(string path)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            if (key.j() == 0)
            {
                Uw();
            }
            else
            {
                if (!key.dTg("/"))
                    key.dRu("/");
                
                nf(key.y());
            }
        }

        /// <summary>
        /// An empty key pages through Ug, calls nj with each ObjectInfo's ContentLanguage(), then
        /// calls UK. A non-empty key gets a trailing "/" and goes to nj once, so objects under it
        /// are not visited.
        /// </summary>
        public void DeleteAll(string path)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            int i;
            if (key.j() == 0)
            {
                do
                {
                    Ug();
                    for (i = 0; i < GetSecondaryBuffer().Count; i++)
                    {
                        nj(((ObjectInfo) GetSecondaryBuffer()[i]).ContentLanguage());
                    }
                }
                while (((AuthenticatorBase)this).b(e()) > 0);
                UK();
            }
            else
            {
                if (!key.dTg("/"))
                    key.dRu("/");
                
                nj(key.y());
            }
        }

        public void RenameFile(string path, string newName)
        {
            // Always throws error 601, whatever the arguments.
            throw new EdiException(601, "RenameFile is not supported for IBMStorage.");
        }

        /// <summary>
        /// Error 608 only when overwrite is false and nb succeeds for the key. With overwrite true
        /// the existence check is skipped, and nf is called in every non-throwing case.
        /// </summary>
        public void CreateFileChecked(string path, bool overwrite)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            if (!(overwrite || !ItemExists(key.y())))
            {
                throw new EdiException(608, "Item with the same name already exists.");
            }
            nf(key.y());
        }

        /// <summary>
        /// The destination bucket is checked first and the source bucket last, so U holds the
        /// source bucket when H receives the source key and destination bucket and key.
        /// </summary>
        public void MoveFile(string source, string destination)
        {
            TextBuffer sourceBucket = new TextBuffer();
            TextBuffer sourceKey = new TextBuffer();
            TextBuffer destinationBucket = new TextBuffer();
            TextBuffer destinationKey = new TextBuffer();
            BlobClientCore.M(source, sourceBucket, sourceKey, true);
            BlobClientCore.M(destination, destinationBucket, destinationKey, true);
            SetRemotePath(destinationBucket);
            SetRemotePath(sourceBucket);
            H(sourceKey.y(), destinationBucket.y(), destinationKey.y());
        }
    }
}

namespace Archiving
{
    internal partial class LinodeStorageBase : StorageBase<ChannelFields, ObjectInfo, RequestInfo>
    {
        /// <summary>
        /// Passes 9 to the base constructor. The sink l is set only when owner implements
        /// ILinodeSink.
        /// </summary>
        public LinodeStorageBase(object owner, object context) : base(owner, context, 9)
        {
            f = new ObjectList();
            b = new ObjectList();
            p = new ObjectList();
            l = null;
            if (owner is ILinodeSink)
                l = (ILinodeSink) owner;
        }

        protected internal override ChannelFields CreateItemInfo()
        {
            ChannelFields info = new ChannelFields();
            return info;
        }

        protected internal override ObjectInfo CreateListInfo()
        {
            ObjectInfo info = new ObjectInfo();
            return info;
        }

        protected internal override RequestInfo CreateErrorInfo()
        {
            RequestInfo info = new RequestInfo();
            return info;
        }

        protected internal override ObjectList GetPrimaryBuffer()
        {
            ObjectList list = f;
            return list;
        }

        protected internal override ObjectList GetSecondaryBuffer()
        {
            ObjectList list = b;
            return list;
        }

        protected internal override ObjectList GetTertiaryBuffer()
        {
            ObjectList list = p;
            return list;
        }

        protected internal override string ReadConfig(ConfigItem item)
        {
            string value;
            // The same five names as in IbmStorageBase are refused with error 202; everything else
            // goes to the base class.
            if (item.dCh("EnableTransferAcceleration") || item.dCh("UseTransferAcceleration") || item.dCh("ProductToken") || item.dCh("UserToken") || item.dCh("UseServerSideEncryption"))
            {
                throw new EdiException(202, "Unknown config property name \"" + item.dSm() + "\".");
            }
            value = base.ReadConfig(item);
            return value;
        }

        public override void OnBlockStatus(int block, int count, bool[] flags)
        {
            if (l != null)
                l.hQ(block, count, flags);
        }

        public override void OnTransfer(int direction, string localFile, string remoteFile, long bytes, string text, string url, string message)
        {
            // The ILinodeSink owner must also implement IStorageSession, or this cast throws.
            // SwiftStorageAdapter implements both.
            if (l != null)
                ((IStorageSession) l).g(direction, localFile, remoteFile, bytes, text, url, message);
        }
    }
}

namespace Archiving
{
	internal sealed partial class LinodeStorage : LinodeStorageBase
	{
        /// <summary>
        /// Only stores host in p; setup happens in LinodeStorageBase.
        /// </summary>
        public LinodeStorage(object owner, object context, IStorageHost host) : base(owner, context)
        {
            p = host;
        }

        private bool ItemExists(string name)
        {
            try
            {
                nb(name);
                return true;
            }
            catch (EdiException)
            {
                return false;
            }
        }

        private void SetRemotePath(TextBuffer bucket)
        {
            if (bucket.j() == 0)
                throw new EdiException(604, "RemotePath must be specified.");
            
            U(bucket.y());
        }

        public void DeleteFile(string path)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            nj(key.y());
        }

        public void DeleteFolder(string path)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            na(key.y());
        }

        /// <summary>
        /// Same steps as GoogleStorage.ListFiles. Here f is called without base., and the finally
        /// block passes empty values and false to f, b, j and nO on every exit path.
        /// </summary>
        public void ListFiles(string path, bool recursive)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer prefix = new TextBuffer();
            BlobClientCore.M(path, bucket, prefix, true);
            if (bucket.j() == 0)
            {
                UH();
            }
            else
            {
                U(bucket.y());
                if (!recursive)
                    f("/");
                
                if (prefix.j() > 0)
                {
                    if (!prefix.dTg("/"))
                        prefix.dRu("/");
                    
                    b(prefix.y());
                    nO(true);
                }

                try
                {
                    do
                    {
                        Ug();
                    }
                    while (((AuthenticatorBase)this).b(e()) > 0);
                }
                finally
                {
                    f("");
                    b("");
                    j("");
                    nO(false);
                }
            }
        }

        /// <summary>
        /// An empty key calls Uw(). Otherwise a trailing "/" is added when missing, so a key such
        /// as docs is passed to nf as docs/.
        /// </summary>
        public void CreateDirectory(string path)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            if (key.j() == 0)
            {
                Uw();
            }
            else
            {
                if (!key.dTg("/"))
                    key.dRu("/");
                
                nf(key.y());
            }
        }

        /// <summary>
        /// An empty key pages through Ug, calls nj with each ObjectInfo's ContentLanguage() and
        /// then UK. A non-empty key results in a single nj call with its "/"-terminated form.
        /// </summary>
        public void DeleteAll(string path)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            int i;
            if (key.j() == 0)
            {
                do
                {
                    Ug();
                    for (i = 0; i < GetSecondaryBuffer().Count; i++)
                    {
                        nj(((ObjectInfo) GetSecondaryBuffer()[i]).ContentLanguage());
                    }
                }
                while (((AuthenticatorBase)this).b(e()) > 0);
                UK();
            }
            else
            {
                if (!key.dTg("/"))
                    key.dRu("/");
                
                nj(key.y());
            }
        }

        public void RenameFile(string path, string newName)
        {
            // Always throws error 601, whatever the arguments.
            throw new EdiException(601, "RenameFile is not supported for Linode.");
        }

        /// <summary>
        /// Error 608 only when overwrite is false and nb succeeds for the key; otherwise nf is
        /// called with the key unchanged.
        /// </summary>
        public void CreateFile(string path, bool overwrite)
        {
            TextBuffer bucket = new TextBuffer();
            TextBuffer key = new TextBuffer();
            BlobClientCore.M(path, bucket, key, true);
            SetRemotePath(bucket);
            if (!(overwrite || !ItemExists(key.y())))
            {
                throw new EdiException(608, "Item with the same name already exists.");
            }
            nf(key.y());
        }

        /// <summary>
        /// Both buckets must be non-empty. The source bucket is set last before H receives the
        /// source key and destination bucket and key.
        /// </summary>
        public void MoveFile(string source, string destination)
        {
            TextBuffer sourceBucket = new TextBuffer();
            TextBuffer sourceKey = new TextBuffer();
            TextBuffer destinationBucket = new TextBuffer();
            TextBuffer destinationKey = new TextBuffer();
            BlobClientCore.M(source, sourceBucket, sourceKey, true);
            BlobClientCore.M(destination, destinationBucket, destinationKey, true);
            SetRemotePath(destinationBucket);
            SetRemotePath(sourceBucket);
            H(sourceKey.y(), destinationBucket.y(), destinationKey.y());
        }
    }
}

namespace Archiving
{
    internal sealed partial class S3StorageBase : StorageBase<ChannelFields, ObjectInfo, RequestInfo>
    {
        /// <summary>
        /// Passes 1 to the base constructor. The sink c is set only when owner implements IS3Sink.
        /// </summary>
        public S3StorageBase(object owner, object context) : base(owner, context, 1)
        {
            Q = new ObjectList();
            T = new ObjectList();
            J = new ObjectList();
            c = null;
            if (owner is IS3Sink)
                c = (IS3Sink) owner;
        }

        protected internal override ChannelFields CreateItemInfo()
        {
            ChannelFields info = new ChannelFields();
            return info;
        }

        protected internal override ObjectInfo CreateListInfo()
        {
            ObjectInfo info = new ObjectInfo();
            return info;
        }

        protected internal override RequestInfo CreateErrorInfo()
        {
            RequestInfo info = new RequestInfo();
            return info;
        }

        protected internal override ObjectList GetPrimaryBuffer()
        {
            ObjectList list = Q;
            return list;
        }

        protected internal override ObjectList GetSecondaryBuffer()
        {
            ObjectList list = T;
            return list;
        }

        protected internal override ObjectList GetTertiaryBuffer()
        {
            ObjectList list = J;
            return list;
        }

        protected internal override string ReadConfig(ConfigItem item)
        {
            string value;
            // Six names are refused with error 202; unlike the IBM and Linode lists, StorageClass
            // is one of them. Everything else goes to the base class.
            if (item.dCh("EnableTransferAcceleration") || item.dCh("UseTransferAcceleration") || item.dCh("StorageClass") || item.dCh("ProductToken") || item.dCh("UserToken") || item.dCh("UseServerSideEncryption"))
            {
                throw new EdiException(202, "Unknown config property name \"" + item.dSm() + "\".");
            }
            value = base.ReadConfig(item);
            return value;
        }

        public override void OnBlockStatus(int block, int count, bool[] flags)
        {
            if (c != null)
                c.hQ(block, count, flags);
        }

        public override void OnTransfer(int direction, string localFile, string remoteFile, long bytes, string text, string url, string message)
        {
            // The IS3Sink owner must also implement IStorageSession, or this cast throws.
            // DeleteCapableAdapter implements both.
            if (c != null)
                ((IStorageSession) c).g(direction, localFile, remoteFile, bytes, text, url, message);
        }
    }
}

namespace Archiving
{
	internal sealed partial class WasabiStorage : StorageBase<ChannelFields, ObjectInfo, RequestInfo>
	{
        /// <summary>
        /// Passes 3 to the base constructor. Besides the three lists it creates a BucketCache and
        /// an ObjectStateTracker, and then applies the default options.
        /// </summary>
        public WasabiStorage(object owner, object context) : base(owner, context, 3)
        {
            fbp = new ObjectList();
            p = new ObjectList();
            U = new ObjectList();
            f = new BucketCache();
            fbq = new ObjectStateTracker();
            C = null;
            if (owner is IWasabiSink)
                C = (IWasabiSink) owner;
            // Must run after f and fbq are assigned, because ResetOptions calls methods on both.
            ResetOptions();
        }

        /// <summary>
        /// Sets the defaults shared by construction and Reset: the overwrite flag A is true, and
        /// f.D() and fbq.G() are called.
        /// </summary>
        private void ResetOptions()
        {
            A = true;
            f.D();
            fbq.G();
        }

        protected internal override ChannelFields CreateItemInfo()
        {
            ChannelFields info = new ChannelFields();
            return info;
        }

        protected internal override ObjectInfo CreateListInfo()
        {
            ObjectInfo info = new ObjectInfo();
            return info;
        }

        protected internal override RequestInfo CreateErrorInfo()
        {
            RequestInfo info = new RequestInfo();
            return info;
        }

        protected internal override ObjectList GetPrimaryBuffer()
        {
            ObjectList list = fbp;
            return list;
        }

        protected internal override ObjectList GetSecondaryBuffer()
        {
            ObjectList list = p;
            return list;
        }

        protected internal override ObjectList GetTertiaryBuffer()
        {
            ObjectList list = U;
            return list;
        }

        public override void Reset()
        {
            base.Reset();
            // Runs after base.Reset, so A returns to true and the cache and tracker calls are
            // repeated on every reset.
            ResetOptions();
        }

        protected internal override string ReadConfig(ConfigItem item)
        {
            // OverwriteOnRename is handled here and never reaches the base class. A read returns
            // the flag through bool's string form, True or False. A write stores dSi() in A and
            // returns an empty string.
            if (item.dCh("OverwriteOnRename"))
            {
                if (item.dlz())
                {
                    return "" + A;
                }
                A = item.dSi();
            }
            else
            {
                // The same six names as in S3StorageBase, StorageClass included, are refused with
                // error 202.
                if (item.dCh("EnableTransferAcceleration") || item.dCh("UseTransferAcceleration") || item.dCh("StorageClass") || item.dCh("ProductToken") || item.dCh("UserToken") || item.dCh("UseServerSideEncryption"))
                {
                    throw new EdiException(202, "Unknown config property name \"" + item.dSm() + "\".");
                }
                return base.ReadConfig(item);
            }
            return "";
        }

        public void CopyObject(string source, string destination)
        {
            // Passes false for the prefix flag, so the X-Wasabi-Prefix pair is not added on this
            // path.
            CopyObjectCore(source, destination, false);
        }

        /// <summary>
        /// Starts with JH, builds the request target into url from base.g and source, then passes
        /// name/value pairs to yr: Destination always, Overwrite only while A is true, and the
        /// prefix pair only when prefix is true. Finally it calls b with url, 8 and an empty
        /// string.
        /// </summary>
        private void CopyObjectCore(string source, string destination, bool prefix)
        {
            JH();
            TextBuffer url = new TextBuffer();
            this.O(base.g.y(), source, url);
            yr("Destination", destination);
            // A is true by default and after Reset, so the Overwrite pair is included unless
            // OverwriteOnRename was set to false.
            if (A)
                yr("Overwrite", "true");
            
            if (prefix)
                yr("X-Wasabi-Prefix", "true");
            
            b(url.y(), 8, "");
        }

        public override void OnBlockStatus(int block, int count, bool[] flags)
        {
            if (C != null)
                C.hQ(block, count, flags);
        }

        public override void OnTransfer(int direction, string localFile, string remoteFile, long bytes, string text, string url, string message)
        {
            // The IWasabiSink owner must also implement IStorageSession, or this cast throws.
            // WasabiStorageAdapter implements both.
            if (C != null)
                ((IStorageSession) C).g(direction, localFile, remoteFile, bytes, text, url, message);
        }
    }
}
