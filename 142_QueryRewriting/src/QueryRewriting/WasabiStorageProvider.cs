/*
 * Implements the Wasabi provider on StorageBase, passing 3 to the base. The constructor creates
 * the three lists, a TokenCache and a SessionCache, records an IWasabiStorage owner for forwarding
 * flags and events, and applies defaults that Reset reapplies. The OverwriteOnRename option reads
 * and sets E, which decides whether copy requests carry an Overwrite header.
 */
namespace QueryRewriting
{
internal sealed partial class WasabiStorageProvider : StorageBase<ObjectRequest, ObjectItem, ObjectEvent>
{
    public WasabiStorageProvider(object owner, object settings): base(owner, settings, 3)
    {
        c = new ObjectList();
        P = new ObjectList();
        fiu = new ObjectList();
        a = new TokenCache();
        U = new SessionCache();
        L = null;
        if (owner is IWasabiStorage)
            L = (IWasabiStorage)owner;
        InitializeDefaults();
    }

    /// <summary>
    /// Shared by the constructor and Reset; E starts true, so copies send Overwrite: true until
    /// OverwriteOnRename is set to false.
    /// </summary>
    void InitializeDefaults()
    {
        E = true;
        a.L();
        U.L();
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
        ObjectList list = c;
        return list;
    }

    protected internal override ObjectList GetItemList()
    {
        ObjectList list = P;
        return list;
    }

    protected internal override ObjectList GetErrorList()
    {
        ObjectList list = fiu;
        return list;
    }
    public override void Reset()
    {
        base.Reset();
        InitializeDefaults();
    }

    /// <summary>
    /// A read of OverwriteOnRename returns E.ToString(), "True" or "False"; a set stores option.L()
    /// and falls through to return an empty string. The six listed names throw 202, and all others
    /// go to the base.
    /// </summary>
    protected internal override string ResolveConfig(OptionReader option)
    {
        if (option.D("OverwriteOnRename"))
        {
            if (option.T())
            {
                return E.ToString();
            }
            E = option.L();
        }
        else if (option.D("EnableTransferAcceleration") || option.D("UseTransferAcceleration") || option.D("StorageClass") || option.D("ProductToken") || option.D("UserToken") || option.D("UseServerSideEncryption"))
        {
            throw new InteropException(202, "Unknown config property name \"" + option.e() + "\".");
        }
        else
        {
            return base.ResolveConfig(option);
        }
        return "";
    }

    public void CopyItem(string source, string destination)
    {
        SendCopyRequest(source, destination, false);
    }

    /// <summary>
    /// KK() runs before the request is built, and m fills target from H.L() and source. With E
    /// false no Overwrite header is sent at all, rather than one set to false; X-Wasabi-Prefix is
    /// never sent through CopyItem, which passes false.
    /// </summary>
    void SendCopyRequest(string source, string destination, bool usePrefix)
    {
        KK();
        TextBuffer target;
        target = new TextBuffer();
        m(base.H.L(), source, target);
        A("Destination", destination);
        
        if (E)
        {
            A("Overwrite", "true");
        }

        if (usePrefix)
        {
            A("X-Wasabi-Prefix", "true");
        }

        X(target.L(), 8, "");
    }

    public override void ApplyFlags(int index, int count, bool[] flags)
    {
        if (L != null)
            L.Mr(index, count, flags);
    }

    public override void Dispatch(int code, string name, string path, long size, string source, string target, string message)
    {
        if (L != null)
            L.d(code, name, path, size, source, target, message);
    }
}
}
