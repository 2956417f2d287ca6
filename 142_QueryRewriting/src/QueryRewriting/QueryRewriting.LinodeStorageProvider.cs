/*
 * Implements the Linode provider on StorageBase. The constructor creates the pending, item and
 * error lists and keeps the owner as fco when it implements ILinodeStorage; ApplyFlags and
 * Dispatch reach that owner through Mr and d and do nothing without it. ResolveConfig rejects five
 * names and defers the rest to the base. LinodeStorageFileSystem maps each path to a bucket and
 * key, requires a bucket, selects it and issues one base call, paging list calls while T(b()) is
 * positive.
 */
namespace QueryRewriting
{
internal partial class LinodeStorageProvider: StorageBase<ObjectRequest, ObjectItem, ObjectEvent>
{
    /// <summary>
    /// The literal 9 is passed to StorageBase unchanged; fco stays null unless the owner implements
    /// ILinodeStorage.
    /// </summary>
    public LinodeStorageProvider(object owner, object settings): base(owner, settings, 9)
    {
        L = new ObjectList();
        r = new ObjectList();
        f = new ObjectList();
        fco = null;
        if (owner is ILinodeStorage)
            fco = (ILinodeStorage)owner;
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
        ObjectList list = L;
        return list;
    }

    protected internal override ObjectList GetItemList()
    {
        ObjectList list = r;
        return list;
    }

    protected internal override ObjectList GetErrorList()
    {
        ObjectList list = f;
        return list;
    }

    /// <summary>
    /// The five names throw 202 naming the option, whether read or set; StorageClass and every
    /// other name go to the base.
    /// </summary>
    protected internal override string ResolveConfig(OptionReader option)
    {
        string result;
        if (option.D("EnableTransferAcceleration") || option.D("UseTransferAcceleration") || option.D("ProductToken") || option.D("UserToken") || option.D("UseServerSideEncryption"))
        {
            throw new InteropException(202, "Unknown config property name \"" + option.e() + "\".");
        }
        result = base.ResolveConfig(option);
        return result;
    }

    /// <summary>
    /// The flags are dropped when there is no ILinodeStorage owner.
    /// </summary>
    public override void ApplyFlags(int index, int count, bool[] flags)
    {
        if (fco != null)
            fco.Mr(index, count, flags);
    }

    public override void Dispatch(int code, string name, string path, long size, string source, string target, string message)
    {
        if (fco != null)
            fco.d(code, name, path, size, source, target, message);
    }
}

internal sealed partial class LinodeStorageFileSystem: LinodeStorageProvider
{
    /// <summary>
    /// The handler is assigned after the provider constructor has run.
    /// </summary>
    public LinodeStorageFileSystem(object owner, object settings, RequestHandler handler): base(owner, settings)
    {
        L = handler;
    }

    /// <summary>
    /// Uses bf as a probe; any InteropException counts as "not there", not only a missing object.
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
    /// Throws 604 for an empty bucket; otherwise S makes it the active bucket.
    /// </summary>
    void SelectRemotePath(TextBuffer bucket)
    {
        if (bucket.K() == 0)
        {
            throw new InteropException(604, "RemotePath must be specified.");
        }
        this.S(bucket.L());
    }

    /// <summary>
    /// The key from K goes to bl exactly as parsed.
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
    /// With no bucket, co() runs instead of a listing. Otherwise "/" goes to bq unless recursive,
    /// and a prefix such as "img" is sent to bx as "img/"; cL pages while T(b()) is positive, and
    /// finally resets bq, bx, bt and by even when a page fails.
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
            this.S(bucket.L());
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
                } while (T(b()) > 0);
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
    /// An empty key goes to ca(); any other key gets a trailing slash, e.g. "x" becomes "x/",
    /// before bd.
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
    /// Without a key, each page's items are passed one by one to bl through w(), then ch() runs
    /// once; with a key, only the key with a trailing slash reaches bl.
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
            } while (T(b()) > 0);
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
    /// Always throws 601; nothing is sent.
    /// </summary>
    public void RenameFile(string source, string destination)
    {
        throw new InteropException(601, "RenameFile is not supported for Linode.");
    }

    /// <summary>
    /// When overwrite is false, an extra bf probe runs first and a hit throws 608 before bd.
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
    /// Both buckets are validated before any request; the source bucket is selected last and stays
    /// active for L, while the target bucket is passed as an argument.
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
