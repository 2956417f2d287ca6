/*
 * Implements the S3 provider on StorageBase, passing 1 to the base. The constructor creates the
 * pending, item and error lists and keeps the owner as r when it implements IS3Storage.
 * ResolveConfig rejects six option names, StorageClass among them, and defers everything else to
 * the base. ApplyFlags and Dispatch forward to r's Mr and d and do nothing without such an owner.
 */
namespace QueryRewriting
{
internal sealed partial class S3StorageProvider: StorageBase<ObjectRequest, ObjectItem, ObjectEvent>
{
    public S3StorageProvider(object owner, object settings): base(owner, settings, 1)
    {
        u = new ObjectList();
        E = new ObjectList();
        q = new ObjectList();
        r = null;
        if (owner is IS3Storage)
            r = (IS3Storage)owner;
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
        ObjectList list = u;
        return list;
    }

    protected internal override ObjectList GetItemList()
    {
        ObjectList list = E;
        return list;
    }

    protected internal override ObjectList GetErrorList()
    {
        ObjectList list = q;
        return list;
    }

    /// <summary>
    /// Any listed name throws 202 with the option's name, whether it is read or set; other names go
    /// to the base.
    /// </summary>
    protected internal override string ResolveConfig(OptionReader option)
    {
        string result;
        if (option.D("EnableTransferAcceleration") || option.D("UseTransferAcceleration") || option.D("StorageClass") || option.D("ProductToken") || option.D("UserToken") || option.D("UseServerSideEncryption"))
        {
            throw new InteropException(202, "Unknown config property name \"" + option.e() + "\".");
        }
        result = base.ResolveConfig(option);
        return result;
    }

    public override void ApplyFlags(int index, int count, bool[] flags)
    {
        if (r != null)
            r.Mr(index, count, flags);
    }

    /// <summary>
    /// The seven event arguments pass to r.d unchanged.
    /// </summary>
    public override void Dispatch(int code, string name, string path, long size, string source, string target, string message)
    {
        if (r != null)
            r.d(code, name, path, size, source, target, message);
    }
}
}
