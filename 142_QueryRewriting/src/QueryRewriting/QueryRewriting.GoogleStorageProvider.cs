/*
 * Implements the Google Storage provider on StorageBase. The constructor creates three lists that
 * serve as the pending, item and error lists, a TextBuffer h that holds the secret, and a
 * DiagnosticsLogger s set up with Google's OAuth authorization and token endpoints and the
 * cloud-platform scope. ResolveConfig handles the key options itself, rejects names this provider
 * does not accept, and lets s answer the options it recognises before falling back to the base.
 * UploadPart takes a secret from s when none was set directly. GoogleStorageFileSystem splits each
 * path into bucket and key, selects the bucket, then runs one base operation on the key.
 */
namespace QueryRewriting
{
internal partial class GoogleStorageProvider: StorageBase<ObjectRequest, ObjectItem, ObjectEvent>
{
    /// <summary>
    /// The literal 2 is passed to StorageBase unchanged; the three lists are owned here and handed
    /// out by the Get*List overrides below.
    /// </summary>
    public GoogleStorageProvider(object owner, object settings): base(owner, settings, 2)
    {
        j = new ObjectList();
        T = new ObjectList();
        O = new ObjectList();
        h = new TextBuffer();
        // s is created here and must exist before ResolveConfig, UploadPart or Reset use it; the
        // provider itself is passed as its third argument.
        s = new DiagnosticsLogger(null, settings, this);
        s.D("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
    }

    protected internal override ObjectRequest CreateRequestInfo()
    {
        ObjectRequest request = new ObjectRequest();
        return request;
    }

    protected internal override ObjectItem CreateItemInfo()
    {
        ObjectItem item = new ObjectItem();
        return item;
    }

    protected internal override ObjectEvent CreateEventInfo()
    {
        ObjectEvent info = new ObjectEvent();
        return info;
    }

    protected internal override ObjectList GetPendingQueue()
    {
        ObjectList list = j;
        return list;
    }

    protected internal override ObjectList GetItemList()
    {
        ObjectList list = T;
        return list;
    }

    protected internal override ObjectList GetErrorList()
    {
        ObjectList list = O;
        return list;
    }

    /// <summary>
    /// Keeps a copy in h as well as in the base; UploadPart treats an empty h as meaning that no
    /// secret was set.
    /// </summary>
    public override void SetSecret(string secret)
    {
        h.U(secret);
        base.SetSecret(secret);
    }
    /// <summary>
    /// Reads back h, not the base value, so a secret that UploadPart gives to the base is not
    /// returned here.
    /// </summary>
    public override string GetSecret()
    {
        string secret = h.L();
        return secret;
    }

    /// <summary>
    /// Brings h and s back to their constructor setup after the base reset; the D call matches the
    /// one in the constructor.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        h.i();
        s.D("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
    }

    /// <summary>
    /// The order of checks matters: AccessKey and SecretKey come first, then the rejected names,
    /// then any option s claims through j, then LogLevel, then the base. For the two keys,
    /// option.T() being true returns the current value from K or cc; otherwise the value from
    /// option.h() is stored and control falls through to the empty-string return.
    /// </summary>
    protected internal override string ResolveConfig(OptionReader option)
    {
        if (option.D("AccessKey"))
        {
            if (option.T())
            {
                return K();
            }
            b(option.h());
        }
        else if (option.D("SecretKey"))
        {
            if (option.T())
            {
                return cc();
            }
            bm(option.h());
        }
        else if (option.D("CopyPartRange") || option.D("EnableTransferAcceleration") || option.D("IncludePartMD5") || option.D("MaxParts") || option.D("PartNumberMarker") || option.D("ProductToken") || option.D("ResponseCacheControl") || option.D("ResponseContentDisposition") || option.D("ResponseContentEncoding") || option.D("ResponseContentLanguage") || option.D("ResponseContentType") || option.D("ResponseExpires") || option.D("SessionToken") || option.D("SimpleUploadLimit") || option.D("UserToken") || option.D("UseServerSideEncryption") || option.D("UseTransferAcceleration"))
        {
            throw new InteropException(202, "Unknown config property name \"" + option.e() + "\".");
        }
        else if (s != null && s.j(option))
        {
            return s.i(option);
        }
        else if (option.D("LogLevel"))
        {
            if (option.T())
            {
                return base.ResolveConfig(option);
            }
            s.i(option);
            return base.ResolveConfig(option);
        }
        else
        {
            return base.ResolveConfig(option);
        }
        // Reached only after a setter branch stores a value, so setting AccessKey or SecretKey
        // returns an empty string.
        return "";
    }

    /// <summary>
    /// When s.b() holds and h is empty, s.m(false) runs if s.A() is true, and s.h() is given to the
    /// base secret only. Because h stays empty, this check repeats before every part until
    /// SetSecret stores a secret.
    /// </summary>
    protected internal override void UploadPart(string path, int index, byte[] buffer, int count, bool final)
    {
        if (s.b() && h.K() == 0)
        {
            if (s.A())
                s.m(false);
            base.SetSecret(s.h());
        }
        base.UploadPart(path, index, buffer, count, final);
    }

    /// <summary>
    /// Events are dropped, because this provider keeps no owner reference to forward them to.
    /// </summary>
    public override void Dispatch(int code, string name, string path, long size, string source, string target, string message)
    {
    }
}

internal sealed partial class GoogleStorageFileSystem: GoogleStorageProvider
{
    /// <summary>
    /// Stores the handler in a after the provider constructor has set up the lists, h and s.
    /// </summary>
    public GoogleStorageFileSystem(object owner, object settings, RequestHandler handler): base(owner, settings)
    {
        a = handler;
    }

    /// <summary>
    /// Probes the key with bf; any InteropException, not only one for a missing object, yields
    /// false.
    /// </summary>
    bool ItemExists(string name)
    {
        try
        {
            bf(name);
            return true;
        }
        catch (InteropException)
        {
        }
        return false;
    }
    /// <summary>
    /// Throws 604 when the parsed bucket is empty; otherwise makes it the active bucket for the
    /// call that follows.
    /// </summary>
    void SelectRemotePath(TextBuffer bucket)
    {
        if (bucket.K() == 0)
        {
            throw new InteropException(604, "RemotePath must be specified.");
        }
        base.S(bucket.L());
    }

    /// <summary>
    /// ChunkedUploadBase.K splits path into bucket and key; the key is used as given, with no
    /// trailing slash added.
    /// </summary>
    public void UploadFile(string path)
    {
        TextBuffer bucket, key;
        bucket = new TextBuffer();
        key = new TextBuffer();
        ChunkedUploadBase.K(path, bucket, key, true);
        SelectRemotePath(bucket);
        bl(key.L());
    }

    public void DownloadFile(string path)
    {
        TextBuffer bucket, key;
        bucket = new TextBuffer();
        key = new TextBuffer();
        ChunkedUploadBase.K(path, bucket, key, true);
        SelectRemotePath(bucket);
        bO(key.L());
    }

    /// <summary>
    /// An empty bucket runs co() instead of a listing. Otherwise a non-recursive call sets bq to
    /// "/", and a prefix such as "docs" becomes "docs/" before bx and by(true). cL repeats while
    /// T(b()) is positive, and the finally block clears bq, bx, bt and by even if a page throws, so
    /// later calls start without these settings.
    /// </summary>
    public void ListRecursive(string path, bool recursive)
    {
        TextBuffer bucket, prefix;
        bucket = new TextBuffer();
        prefix = new TextBuffer();
        ChunkedUploadBase.K(path, bucket, prefix, true);
        if (bucket.K() == 0)
        {
            co();
        }
        else
        {
            base.S(bucket.L());
            if (!recursive)
            {
                bq("/");
            }
            if (prefix.K() > 0)
            {
                if (!prefix.rK("/"))
                    prefix.L("/");
                bx(prefix.L());
                by(true);
            }
            try
            {
                do
                {
                    cL();
                } while (((StringUtil)this).T(b()) > 0);
            }
            finally
            {
                bq("");
                bx("");
                bt("");
                by(false);
            }
        }
    }

    /// <summary>
    /// An empty key means the bucket itself, which ca() handles; otherwise the key gets a trailing
    /// slash, e.g. "photos" becomes "photos/", before bd.
    /// </summary>
    public void CreateFolder(string path)
    {
        TextBuffer bucket, key;
        bucket = new TextBuffer();
        key = new TextBuffer();
        ChunkedUploadBase.K(path, bucket, key, true);
        SelectRemotePath(bucket);
        if (key.K() == 0)
        {
            ca();
        }
        else
        {
            if (!key.rK("/"))
                key.L("/");
            bd(key.L());
        }
    }

    /// <summary>
    /// With no key, every page from cL is walked and bl is called with w() of each listed item,
    /// repeating while T(b()) is positive, and ch() then runs once. With a key, only that key plus
    /// a trailing slash is passed to bl.
    /// </summary>
    public void ListItems(string path)
    {
        TextBuffer bucket, key;
        bucket = new TextBuffer();
        key = new TextBuffer();
        ChunkedUploadBase.K(path, bucket, key, true);
        SelectRemotePath(bucket);
        if (key.K() == 0)
        {
            do
            {
                cL();
                for (int i = 0; i < GetItemList().Count; i++)
                    bl(((ObjectItem)GetItemList()[i]).w());
            } while (((StringUtil)this).T(b()) > 0);
            this.ch();
        }
        else
        {
            if (!key.rK("/"))
                key.L("/");
            bl(key.L());
        }
    }

    /// <summary>
    /// Always throws 601 without touching any state.
    /// </summary>
    public void RenameFile(string source, string destination)
    {
        throw new InteropException(601, "RenameFile is not supported for GoogleStorage.");
    }

    /// <summary>
    /// When overwrite is false, the existence probe costs an extra request and a hit throws 608
    /// before bd runs; when overwrite is true, bd runs directly.
    /// </summary>
    public void WriteIfMissing(string path, bool overwrite)
    {
        TextBuffer bucket, key;
        bucket = new TextBuffer();
        key = new TextBuffer();
        ChunkedUploadBase.K(path, bucket, key, true);
        SelectRemotePath(bucket);
        if (!overwrite && this.ItemExists(key.L()))
        {
            throw new InteropException(608, "Item with the same name already exists.");
        }
        bd(key.L());
    }

    /// <summary>
    /// Both paths are parsed and both buckets are checked for emptiness before anything is sent.
    /// The target bucket is selected first and the source bucket last, so the source is active when
    /// L runs, and L gets the target bucket explicitly.
    /// </summary>
    public void CopyItem(string source, string destination)
    {
        TextBuffer sourceBucket, sourceKey, targetBucket, targetKey;
        sourceBucket = new TextBuffer();
        sourceKey = new TextBuffer();
        targetBucket = new TextBuffer();
        targetKey = new TextBuffer();
        ChunkedUploadBase.K(source, sourceBucket, sourceKey, true);
        ChunkedUploadBase.K(destination, targetBucket, targetKey, true);
        SelectRemotePath(targetBucket);
        SelectRemotePath(sourceBucket);
        L(sourceKey.L(), targetBucket.L(), targetKey.L());
    }
}
}
